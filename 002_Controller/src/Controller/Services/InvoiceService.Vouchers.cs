using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Controller.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Controller.Services
{
    /// <summary>
    /// Saving and reading whole vouchers through IInvoiceRepository (its createInvoice and
    /// getInvoiceByCode), which keep them in the company's voucher tables and pass them as the JSON
    /// of an InvoiceDTO. The DTO names the same lines twice (ItemEntries / ItemDets, AccEntries /
    /// AccDets, MasterName1 / PartyName): the screens use the first names, the print and import
    /// code the second, so both are made to name the same data here.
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
            if (dto == null) return null;
            if (dto.VchType == 0) dto.VchType = vchType;
            // The untyped lists come back as JSON objects: the screens look for their own types.
            dto.ItemEntries1 = (dto.ItemEntries1 ?? new List<object>()).Select(o => o is JObject j ? j.ToObject<ItemDetail>() : o).ToList<object>();
            foreach (var a in dto.AccEntries ?? new List<AccDetail>())
                if (a.BillRefs != null) a.BillRefs = a.BillRefs.Select(o => o is JObject j ? j.ToObject<ReferenceDTO>() : o).ToList();
            sameLines(dto);
            return dto;
        }

        /// <summary>Makes the DTO's two names for its party, item lines and account lines name the same data.</summary>
        private static void sameLines(InvoiceDTO dto)
        {
            if ((dto.ItemEntries == null || dto.ItemEntries.Count == 0) && dto.ItemDets?.Count > 0) dto.ItemEntries = dto.ItemDets;
            else dto.ItemDets = dto.ItemEntries ?? new List<ItemDetail>();
            if ((dto.AccEntries == null || dto.AccEntries.Count == 0) && dto.AccDets?.Count > 0) dto.AccEntries = dto.AccDets;
            else dto.AccDets = dto.AccEntries ?? new List<AccDetail>();
            if (string.IsNullOrWhiteSpace(dto.MasterName1)) dto.MasterName1 = dto.PartyName;
            else dto.PartyName = dto.MasterName1;
        }

        /// <summary>A voucher of an earlier financial year (fyYear), read from that year's data.</summary>
        public InvoiceDTO getInvoiceFromOtherFY(long vchCode, int vchType, int fyYear)
            => invoiceFromJson(Repo.getInvoiceXmlFromOtherFY(vchCode, fyYear), vchType);

        /// <summary>
        /// Saves the voucher through IInvoiceRepository.createInvoice: a new one (vchCode gets its
        /// code) or, with isModify, the voucher vchCode, which is replaced as a whole. modifyMode is
        /// the voucher screens' modify mode (5, the whole voucher); the repository has no other, so
        /// every modify replaces the voucher. fyCode (0: the open year) is the financial year whose data
        /// it is saved in. False with the reason in errorMessage when it is refused.
        /// </summary>
        public bool createInvoice(InvoiceDTO dto, ref string errorMessage, bool isModify, int modifyMode, ref long vchCode, int fyCode = 0)
        {
            if (dto == null) { errorMessage = "No voucher to save."; return false; }
            sameLines(dto);
            string json = JsonConvert.SerializeObject(dto, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
            long code = isModify ? vchCode : 0L;
            errorMessage = errorMessage ?? "";
            if (!Repo.createInvoice(json, dto.VchType, ref errorMessage, isModify, dto.tmpVchSeriesCode, ref code, fyCode))
            {
                if (string.IsNullOrEmpty(errorMessage)) errorMessage = "The voucher could not be saved.";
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
