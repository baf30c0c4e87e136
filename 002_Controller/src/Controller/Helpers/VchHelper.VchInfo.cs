using System;
using Controller.Constants;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Helpers
{
    public static partial class VchHelper
    {
        /// <summary>
        /// Type, number and date of the voucher with this code in the current year's data;
        /// false when no such voucher exists (e.g. deleted since a list was loaded).
        /// </summary>
        public static bool getVchTypeNoDateFromVchCode(long vchCode, ref int vchType, ref string vchNo, ref DateTime vchDate)
        {
            var repo = ServiceRegistry.Resolve<IInvoiceRepository>();
            if (!repo.getVchTypeAndDateForYear(vchCode, GlobalVars.curFy, out int type, out DateTime date))
                return false;
            vchType = type;
            vchDate = date;
            vchNo = repo.getVchNoFromVchCode(vchCode) ?? "";
            return true;
        }

        /// <summary>The last voucher of a series (null when the series has none).</summary>
        public static DTOs.InvoiceDTO getLastVchInSeries(int seriesCode, bool includeCashBills, bool includeCreditBills) =>
            ServiceRegistry.Resolve<IInvoiceRepository>().getLastVchInSeries(seriesCode, includeCashBills, includeCreditBills);
    }
}
