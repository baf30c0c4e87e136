using System;
using Controller.DTOs;
using Controller.Services;

namespace Controller.Helpers
{
    public partial class OtherServices
    {
        /// <summary>
        /// The ending-number limit of a series with automatic numbering (VoucherNumberingDTO: SpecifyEndingNo,
        /// EndingNo, WarningBeforeNoOfVchLeft, WarningMessage) for the voucher's automatic number: a number past the
        /// ending number cannot be saved (false with the reason); within the warning margin the save goes on with
        /// showAskYesNo set and the warning in errMsg. The ending number counts within each numbering period, so
        /// the voucher date does not change the check.
        /// </summary>
        public bool checkLimitationForAutomaticVchNo(InvoiceDTO vch, VoucherNumberingDTO numbering, out string errMsg, out bool showAskYesNo, DateTime vchDate)
        {
            errMsg = "";
            showAskYesNo = false;
            if (vch == null || numbering == null || numbering.NumberingType != (int)enuNumType.Automatic
                || !numbering.SpecifyEndingNo || numbering.EndingNo <= 0 || vch.AutoVchNo <= 0)
                return true;
            long left = numbering.EndingNo - vch.AutoVchNo;
            if (left < 0)
            {
                errMsg = "Voucher No. " + vch.AutoVchNo + " is beyond the ending number (" + numbering.EndingNo + ") of the voucher numbering of this series.";
                return false;
            }
            if (numbering.WarningBeforeNoOfVchLeft > 0 && left <= numbering.WarningBeforeNoOfVchLeft)
            {
                showAskYesNo = true;
                errMsg = string.IsNullOrWhiteSpace(numbering.WarningMessage)
                    ? "Only " + left + " voucher number(s) are left in this series."
                    : numbering.WarningMessage;
            }
            return true;
        }
    }
}
