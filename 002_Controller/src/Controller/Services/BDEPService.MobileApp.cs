using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Controller.Constants;
using Controller.Helpers;

namespace Controller.Services
{
    // The mobile app configuration's BDEP calls: publishing this computer's address and checking a series.
    public partial class BDEPService
    {
        /// <summary>
        /// Publishes this computer's IPv4 address for the BDEP ID (SC_BDEP_PUBLISH_IP), so the mobile app can reach
        /// the company: success and the service's reason on failure.
        /// </summary>
        public Task<(bool success, string message)> PublishIPAddressAsync(string bdepId, string password)
            => Task.Run(() =>
            {
                string ip = Dns.GetHostAddresses(Dns.GetHostName())
                    .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a))?.ToString() ?? "";
                bool ok = ask(new { SC = BDEPConstants.SC_BDEP_PUBLISH_IP, BDEPID = (bdepId ?? "").Trim(), Pwd = password ?? "", IP = ip },
                    out _, out string err);
                return (ok, err);
            });

        /// <summary>
        /// Whether the series may be used for the voucher type in the mobile app: it must be a series of the type;
        /// in input mode 2 (a series already saved and its data sent) it can not be changed to another one.
        /// </summary>
        public bool ValidateVchSeries4CSUser(string seriesName, int vchType, int inputMode, long existingSeriesCode, out string errMessage)
        {
            errMessage = "";
            string name = (seriesName ?? "").Trim();
            if (name.Length == 0)
            {
                errMessage = "Please specify the " + CommonFnc.vchType2FullName(vchType) + " series.";
                return false;
            }
            int code = MasterHelper.MasterName2CodeIfExist(MasterHelper.series2MasterName(vchType, name), MasterConstants.SERIES_MAST);
            if (code <= 0)
            {
                errMessage = CommonFnc.vchType2FullName(vchType) + " series '" + name + "' does not exist.";
                return false;
            }
            if (inputMode == 2 && existingSeriesCode != 0 && code != existingSeriesCode)
            {
                errMessage = "The " + CommonFnc.vchType2FullName(vchType) + " series can not be changed once it is configured.";
                return false;
            }
            return true;
        }
    }
}
