using System;
using System.Collections.Generic;
using System.Linq;
using VC = Controller.Constants.VoucherConstants;

namespace Controller.Services
{
    public partial class TranServices
    {
        /// <summary>
        /// Receipts (returned) and nett sales (totalSale) in the year up to date from all parties with the PAN of
        /// the account, for the TCS-on-sale threshold shown on the voucher screens, from the account lines of the
        /// year's vouchers (sales less sale returns; receipts credited to the parties). The voucher being edited is
        /// left out. isPrevYr tells that the totals are the previous year's; the year's own vouchers are read, so
        /// it stays false.
        /// </summary>
        public double getTotalSaleAndRcptDependingUponPAN(long accCode, string pan, long exclVchCode, DateTime date, ref double totalSale, ref bool isPrevYr, bool flag)
        {
            totalSale = partyTotal(accCode, pan, exclVchCode, date, VC.SALE, VC.SALE_RETURN);
            isPrevYr = false;
            return -partyTotal(accCode, pan, exclVchCode, date, VC.RECEIPT);
        }

        /// <summary>
        /// Payments (returned) and nett purchases (totalPurc) in the year up to date to all parties with the PAN of
        /// the account, for the TDS-on-purchase threshold; as above (purchases less purchase returns, payments
        /// debited to the parties).
        /// </summary>
        public double getTotalPurcAndPymtDependingUponPAN(long accCode, string pan, long exclVchCode, DateTime date, ref double totalPurc, ref bool isPrevYr, bool flag)
        {
            totalPurc = -partyTotal(accCode, pan, exclVchCode, date, VC.PURCHASE, VC.PURCHASE_RETURN);
            isPrevYr = false;
            return partyTotal(accCode, pan, exclVchCode, date, VC.PAYMENT);
        }

        /// <summary>The account lines (debit positive) of the account and the accounts with the PAN, in vouchers of the types up to date.</summary>
        private double partyTotal(long accCode, string pan, long exclVchCode, DateTime date, params int[] vchTypes)
        {
            if (tranServicesRepository == null) return 0;
            var parties = new HashSet<int>(tranServicesRepository.getMasterCodesByITPAN(pan ?? "")) { (int)accCode };
            short[] types = vchTypes.Select(t => (short)t).ToArray();
            return parties.Where(c => c > 0).Sum(c => tranServicesRepository.getTran2AccDataSum(c, date.Date.AddDays(1), exclVchCode, types, false));
        }
    }
}
