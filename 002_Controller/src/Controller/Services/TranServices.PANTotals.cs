using System;
using Controller.BusyObjects;

namespace Controller.Services
{
    public partial class TranServices
    {
        /// <summary>
        /// Receipts (returned) and sales (totalSale) in the year from all parties with the PAN of the account, for the
        /// TCS-on-sale threshold shown on the voucher screens; isPrevYr tells that the threshold was already crossed in
        /// the previous year. The voucher being edited is left out. The accounting engine keeps the party-wise totals.
        /// </summary>
        public double getTotalSaleAndRcptDependingUponPAN(long accCode, string pan, long exclVchCode, DateTime date, ref double totalSale, ref bool isPrevYr, bool flag)
        {
            dynamic ts = BusyObj.ts;
            double sale = totalSale;
            bool prev = isPrevYr;
            double receipts = Convert.ToDouble(ts.GetTotalSaleAndRcptDependingUponPAN(accCode, pan, exclVchCode, date, ref sale, ref prev, flag));
            totalSale = sale;
            isPrevYr = prev;
            return receipts;
        }

        /// <summary>
        /// Payments (returned) and purchases (totalPurc) in the year to all parties with the PAN of the account, for the
        /// TDS-on-purchase threshold; isPrevYr as above. The voucher being edited is left out.
        /// </summary>
        public double getTotalPurcAndPymtDependingUponPAN(long accCode, string pan, long exclVchCode, DateTime date, ref double totalPurc, ref bool isPrevYr, bool flag)
        {
            dynamic ts = BusyObj.ts;
            double purc = totalPurc;
            bool prev = isPrevYr;
            double payments = Convert.ToDouble(ts.GetTotalPurcAndPymtDependingUponPAN(accCode, pan, exclVchCode, date, ref purc, ref prev, flag));
            totalPurc = purc;
            isPrevYr = prev;
            return payments;
        }
    }
}
