using System;

namespace Controller.Services
{
    public partial class InvoiceService
    {
        /// <summary>
        /// Checks the supplier's bill number of a purchase (FrmPurchaseDetails) against the purchases already saved
        /// in the series for the party: a number another purchase (not vchCode when modifying, inputMode 2) already
        /// has is refused, allowed, or allowed after a warning, as the numbering's DuplicateBillNo setting says
        /// (enuDuplicateActionType). Series without numbering and blank numbers are not checked.
        /// </summary>
        public DuplicateBillCheckResult checkForBlankDuplicatePurcBillNo(int numberingType, int duplicateBillNo, long seriesCode,
            long vchCode, string billNo, DateTime billDate, int inputMode, long partyCode)
        {
            var result = new DuplicateBillCheckResult();
            if (numberingType == (int)enuNumType.NotRequired || string.IsNullOrWhiteSpace(billNo)) return result;
            if (duplicateBillNo == (int)enuDuplicateActionType.Allowed) return result;
            if (!Repo.purcBillNoExistInSeries(seriesCode, billNo.Trim(), out DateTime savedBillDate, out long _, out long _,
                    inputMode == 2 ? vchCode : 0L, partyCode))
                return result;
            result.ErrorMessage = "Purchase Bill No. '" + billNo.Trim() + "' dated " + savedBillDate.ToString("dd-MM-yyyy") +
                                  " already exists for this party.";
            if (duplicateBillNo == (int)enuDuplicateActionType.ErrorIfDuplicated) result.ShowWarning = true;
            else result.IsValid = false;
            return result;
        }
    }
}
