// Stand-in part, as GWSService.GSTReturns.cs: the GST web service tells which GSP service address a
// return download uses, and keeps the GST download configuration; neither that
// service's protocol nor the GSP client is in this tree. These members call nothing: they report that
// the service is not available and give no address or configuration.
using System.Threading.Tasks;

namespace Controller.Services
{
    public partial class GWSService
    {
        /// <summary>
        /// Reads the GST download configuration of the record type from the GST web service. Stand-in:
        /// fails with the "not available" reason.
        /// </summary>
        public Task<(bool success, string errMsg)> getGSTConfigFromGWS(int recType)
        {
            return Task.FromResult((false, ReturnsNotAvailable));
        }

        /// <summary>
        /// The address of the GSP's GST service for the report and action (e.g. "RET_D"). Stand-in: no
        /// address (false, "").
        /// </summary>
        public Task<(bool success, string serviceURL)> getGSTServicesURLForGSPFromGWS(int reportType, string action, int gspCode,
            bool flag1, bool flag2, string param1, string param2, string param3)
        {
            return Task.FromResult((false, string.Empty));
        }
    }
}
