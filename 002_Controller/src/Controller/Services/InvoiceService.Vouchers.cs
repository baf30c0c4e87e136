using System;
using Controller.BusyObjects;
using Controller.DTOs;
using Controller.Services;
using Newtonsoft.Json;

namespace Controller.Services
{
    /// <summary>
    /// Saving and reading whole vouchers. The engine saves a voucher from its JSON
    /// (CProcesses.SaveVchFromJsonWrapper); the repository gives a saved voucher back as the same
    /// JSON, which is read into an InvoiceDTO.
    /// </summary>
    public partial class InvoiceService
    {
        /// <summary>Result of the blank / duplicate voucher number check of the voucher screens.</summary>
        public class DuplicateBillCheckResult
        {
            public bool IsValid { get; set; } = true;
            /// <summary>The number may be used after the user confirms ErrorMessage.</summary>
            public bool ShowWarning { get; set; }
            public string ErrorMessage { get; set; } = "";
        }

        private static InvoiceDTO invoiceFromJson(string json, int vchType)
        {
            if (string.IsNullOrWhiteSpace(json)) return null;
            var dto = JsonConvert.DeserializeObject<InvoiceDTO>(json);
            if (dto != null && dto.VchType == 0) dto.VchType = vchType;
            return dto;
        }

        /// <summary>A voucher of an earlier financial year (fyYear), read from that year's data.</summary>
        public InvoiceDTO getInvoiceFromOtherFY(long vchCode, int vchType, int fyYear)
            => invoiceFromJson(Repo.getInvoiceXmlFromOtherFY(vchCode, fyYear), vchType);

        /// <summary>
        /// Saves the voucher through the engine: a new one (vchCode gets its code) or, with
        /// isModify, the voucher vchCode; modifyMode tells the engine how the saved voucher is
        /// replaced. False with the engine's message in errorMessage when it refuses.
        /// </summary>
        public bool createInvoice(InvoiceDTO dto, ref string errorMessage, bool isModify, int modifyMode, ref long vchCode)
        {
            if (dto == null) { errorMessage = "No voucher to save."; return false; }
            string json = JsonConvert.SerializeObject(dto);
            string engineMessage = "";
            bool alreadyExist = false;
            long code = isModify ? vchCode : 0L;
            errorMessage = errorMessage ?? "";
            bool saved = (bool)BusyObj.cProcess.SaveVchFromJsonWrapper(dto.VchType, json, ref errorMessage, ref code, isModify, "", false, true, modifyMode, 0L, ref alreadyExist, ref engineMessage);
            if (!saved)
            {
                if (string.IsNullOrEmpty(errorMessage)) errorMessage = string.IsNullOrEmpty(engineMessage) ? "The voucher could not be saved." : engineMessage;
                return false;
            }
            vchCode = code;
            return true;
        }

        /// <summary>True when another voucher of the type (not exclVchCode) has the number in the series.</summary>
        public bool checkDuplicateVoucher(string seriesName, string vchNo, int vchType, long exclVchCode = 0L)
            => Repo.checkDuplicateVoucher(seriesName, vchNo, vchType, exclVchCode);

        /// <summary>
        /// Amount the account got on the day in other vouchers of the type (not exclVchCode); the
        /// part paid in cash comes back in cashAmount.
        /// </summary>
        public double getDrCrAmtIn1DayWithCash(long accCode, DateTime date, int vchType, long exclVchCode, ref double cashAmount)
            => Repo.getDrCrAmtIn1DayWithCash(accCode, date, vchType, exclVchCode, out cashAmount);

        /// <summary>
        /// Checks the voucher number against the series' numbering: a blank number or one another
        /// voucher of the series already has is refused, allowed, or allowed after a warning, as
        /// the numbering's BlankBillNo / DuplicateBillNo settings say (enuBlankActionType,
        /// enuDuplicateActionType). Series without numbering are not checked.
        /// </summary>
        public DuplicateBillCheckResult checkForBlankDuplicateVchNo(VoucherNumberingDTO numbering, long seriesCode, long vchCode, string vchNo, int inputMode, int vchType, int reserved1 = 0, int reserved2 = 0)
        {
            var result = new DuplicateBillCheckResult();
            if (numbering == null || numbering.NumberingType == (int)enuNumType.NotRequired) return result;
            string seriesName = Helpers.MasterHelper.masterCode2NameIfExist(seriesCode);
            if (string.IsNullOrWhiteSpace(vchNo))
            {
                if (numbering.BlankBillNo == (int)enuBlankActionType.Allowed) return result;
                result.ErrorMessage = "Voucher No. is blank.";
                if (numbering.BlankBillNo == (int)enuBlankActionType.ErrorIfBlank) result.ShowWarning = true;
                else result.IsValid = false;
                return result;
            }
            if (!Repo.checkDuplicateVoucherBySeriesCode((int)seriesCode, vchNo.Trim(), vchType, inputMode == 2 ? vchCode : 0L)) return result;
            if (numbering.DuplicateBillNo == (int)enuDuplicateActionType.Allowed) return result;
            result.ErrorMessage = "Voucher No. '" + vchNo.Trim() + "' already exists in Series '" + seriesName + "'.";
            if (numbering.DuplicateBillNo == (int)enuDuplicateActionType.ErrorIfDuplicated) result.ShowWarning = true;
            else result.IsValid = false;
            return result;
        }
    }
}
