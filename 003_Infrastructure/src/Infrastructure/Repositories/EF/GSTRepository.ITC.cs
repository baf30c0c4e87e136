using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Controller.Helpers;
using Domain.Entities;
using Newtonsoft.Json;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// The ITC tagging of purchase vouchers and the IMS actions on the company's invoices.
    /// A voucher's ITC tag is a Config row RECTYPE_VCH_ITC_TAG (Code = the voucher code, the JSON of a
    /// VchITCTag: the ITC status 0 pending, 1 claimed, 2..6 the ineligible kinds, GSTFunc's list; the
    /// financial month it was claimed in; the GSTR-2B status, 1 found, and its month and year); the lines of
    /// the voucher's GST summary (InvoiceRepository.RECTYPE_VCH_GST_SUM) carry the same status and month. A
    /// pending entry carried in from an earlier year (GSTITCPendingVchDet, ITCPendingRepository) keeps its
    /// tag in its own row. An IMS action is an IMSInfo row (buyer and supplier GSTIN, invoice, section).
    /// </summary>
    public partial class GSTRepository
    {
        public const short RECTYPE_VCH_ITC_TAG = 252;

        public class VchITCTag
        {
            public short Status { get; set; }
            public short Month { get; set; }
            public short GSTR2BStatus { get; set; }
            public short GSTR2BMonth { get; set; }
            public short GSTR2BYear { get; set; }
        }

        /// <summary>The voucher's ITC tag; null when it was never tagged (its ITC is pending).</summary>
        public VchITCTag getVchITCTag(long vchCode)
        {
            string json = config(RECTYPE_VCH_ITC_TAG, (int)vchCode)?.Value;
            return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<VchITCTag>(json);
        }

        private void tagVch(int vchCode, Action<VchITCTag> change)
        {
            var tag = getVchITCTag(vchCode) ?? new VchITCTag();
            change(tag);
            var sumRow = config(InvoiceRepository.RECTYPE_VCH_GST_SUM, vchCode);
            var sum = string.IsNullOrEmpty(sumRow?.Value) ? null : JsonConvert.DeserializeObject<VchGstSumDTO>(sumRow.Value);
            if (sum?.ItemGstDet != null && sum.ItemGstDet.Count > 0)
            {
                foreach (var line in sum.ItemGstDet)
                {
                    line.ITCClaimedStatus = tag.Status;
                    line.ITCClaimedMonth = tag.Month;
                    line.GSTR2BStatus = tag.GSTR2BStatus;
                    line.GSTR2BMonth = tag.GSTR2BMonth;
                    line.GSTR2BYear = tag.GSTR2BYear;
                }
                sumRow.Value = JsonConvert.SerializeObject(sum);
            }
            upsert(RECTYPE_VCH_ITC_TAG, vchCode, JsonConvert.SerializeObject(tag));
        }

        /// <summary>The carried pending entry of the voucher of an earlier year (finYear "2024", "2024-25" ...); null when none.</summary>
        private GSTITCPendingVchDetEntity carriedEntry(long vchCode, string finYear)
        {
            string digits = new string((finYear ?? "").Trim().TakeWhile(char.IsDigit).ToArray());
            if (digits.Length != 4) return null;
            int code = (int)vchCode, year = int.Parse(digits);
            return oDbcontext.GSTITCPendingVchDetSet.FirstOrDefault(r => r.Number1 == code && r.Number2 == year);
        }

        /// <summary>
        /// The GSTR-2 invoice tagging: the ITC status of the voucher (vchCode; of an earlier year carried in
        /// when finYear names that year) and its claimed financial month, the GSTR-2B status and its month and
        /// year. errorMessage is "" when tagged, else why not.
        /// </summary>
        public void updateITCClaimedStatusInTable(bool purchaseSide, int vchType, long vchCode, string prefSuf, DateTime vchDate, string finYear, DateTime gstr2bPeriodDate, int itcStatus, int itcMonth, bool sameMonth, int gstr2bStatus, int gstr2bMonth, int gstr2bYear, out string errorMessage)
        {
            errorMessage = "";
            var carried = carriedEntry(vchCode, finYear);
            if (carried != null)
            {
                carried.OptionalShort1 = (short)itcStatus;
                carried.OptionalShort2 = (short)itcMonth;
                carried.OptionalShort3 = (short)gstr2bStatus;
                carried.OptionalShort4 = (short)gstr2bMonth;
                carried.OptionalNumber1 = gstr2bYear;
                oDbcontext.SaveChanges();
                return;
            }
            if (header(vchCode) == null)
            {
                errorMessage = "Voucher not found.";
                return;
            }
            tagVch((int)vchCode, t =>
            {
                t.Status = (short)itcStatus;
                t.Month = (short)itcMonth;
                t.GSTR2BStatus = (short)gstr2bStatus;
                t.GSTR2BMonth = (short)gstr2bMonth;
                t.GSTR2BYear = (short)gstr2bYear;
            });
        }

        /// <summary>
        /// The IMS tagging: the ITC status and claimed month of the voucher (vchCode), or, when an earlier
        /// year's voucher no. is given, of its carried pending entry (of that date when given).
        /// </summary>
        public void updateITCStatusMonthInTable(bool salesSide, int vchType, string vchNo, int itcStatus, int itcMonth, long vchCode, string prevYrVchNo = null, DateTime? prevYrVchDate = default)
        {
            if (!string.IsNullOrWhiteSpace(prevYrVchNo))
            {
                string key = prevYrVchNo.Trim();
                foreach (var r in oDbcontext.GSTITCPendingVchDetSet.ToList().Where(r => string.Equals((r.Text2 ?? "").Trim(), key, StringComparison.OrdinalIgnoreCase)
                                                                                       && (prevYrVchDate == null || r.Date1?.Date == prevYrVchDate.Value.Date)))
                {
                    r.OptionalShort1 = (short)itcStatus;
                    r.OptionalShort2 = (short)itcMonth;
                }
                oDbcontext.SaveChanges();
                return;
            }
            if (header(vchCode) == null) return;
            tagVch((int)vchCode, t => { t.Status = (short)itcStatus; t.Month = (short)itcMonth; });
        }

        private AccountDTO accountDto(int code)
        {
            string json = config(AccountRepository.RECTYPE_ACCOUNT_DTO, code)?.Value;
            return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<AccountDTO>(json);
        }

        /// <summary>
        /// The ITC input type of the voucher (1 section 17(5), 4 section 16(4), 5 place-of-supply rules, 0
        /// eligible): the first its GST summary lines name, else that of its purchase account, else of the
        /// first other account of its lines that names one.
        /// </summary>
        public int getInputTypeFromVchCode(long vchCode)
        {
            var vch = header(vchCode);
            if (vch == null) return 0;
            string json = config(InvoiceRepository.RECTYPE_VCH_GST_SUM, vch.VchCode)?.Value;
            var sum = string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<VchGstSumDTO>(json);
            int fromLines = (sum?.ItemGstDet ?? new List<ItemGstDetDTO>()).Select(l => (int)l.ITCEligibility).FirstOrDefault(t => t != 0);
            if (fromLines != 0) return fromLines;
            var accounts = new List<int> { vch.MasterCode3 };
            accounts.AddRange(oDbcontext.Tran2Set.Where(t => t.VchCode == vch.VchCode && t.RecType == Controller.Constants.VoucherConstants.T2_ACC_DATA)
                .OrderBy(t => t.SrNo).Select(t => t.MasterCode1 ?? 0).ToList().Where(c => c != vch.MasterCode1));
            return accounts.Where(c => c > 0).Select(c => accountDto(c)?.InputType ?? 0).FirstOrDefault(t => t != 0);
        }

        #region IMS

        private static string gstinKey(string gstin) => (gstin ?? "").Trim().ToUpperInvariant();

        /// <summary>
        /// Keeps the IMS action (status: A, P, R or N) on the company's invoice invoiceNo of the supplier
        /// (partyGstin) in the IMS section (1 B2B .. 8 ECOMA).
        /// </summary>
        public void updateIMSStatusInTable(string status, string invoiceNo, string partyGstin, int section)
        {
            string buyer = gstinKey(Controller.Constants.CompSettings.GSTNo), party = gstinKey(partyGstin), inv = (invoiceNo ?? "").Trim();
            var row = oDbcontext.IMSInfoSet.ToList().FirstOrDefault(r => r.BuyerGstin == buyer && r.PartyGstin == party && r.Section == section
                                                                          && string.Equals(r.InvoiceNo, inv, StringComparison.OrdinalIgnoreCase));
            DateTime now = DateTime.Now;
            if (row == null)
                oDbcontext.IMSInfoSet.Add(row = new IMSInfoEntity
                {
                    BuyerGstin = buyer, PartyGstin = party, InvoiceNo = inv, Section = (short)section,
                    InstallDate = now, ExpiryDate = now, CreatedOn = now
                });
            row.Action = (status ?? "").Trim().ToUpperInvariant();
            row.ModifiedOn = now;
            oDbcontext.SaveChanges();
        }

        /// <summary>The summary's transaction type of an IMS section: 1 invoices, 2 credit notes, 3/4 their amendments, 5/6 debit notes and amendments, 7/8 e-commerce.</summary>
        private static readonly int[] tranTypeOfSection = { 0, 1, 3, 5, 6, 2, 4, 7, 8 };

        /// <summary>
        /// Counts of the buyer's (gstin) invoices by IMS action, per transaction type: of the section, action
        /// and party (by its GSTIN) asked for ("All": any), of the return period asked for (a month, or a
        /// quarter when ReportDateMode is not 1; with ShowNextPeriodData, later ones too; invoices whose
        /// period is not known always count).
        /// </summary>
        public List<IMSSummaryDTO> getIMSSummaryData(IMSSummaryInputDTO input, string gstin)
        {
            input = input ?? new IMSSummaryInputDTO();
            string buyer = gstinKey(gstin);
            bool all(string s) => string.IsNullOrWhiteSpace(s) || string.Equals(s.Trim(), "All", StringComparison.OrdinalIgnoreCase);
            int section = all(input.SectionStr) ? 0 : GSTFunc.GetSecStr2ValForIMS(input.SectionStr);
            string action = all(input.IMSStatusStr) ? null : GSTFunc.GetIMSStatusStr2Val(input.IMSStatusStr).ToUpperInvariant();
            string party = input.FilterOnParty ? gstinKey(new AccountRepository(oDbcontext).getGSTINForPartyCode(input.PartyCode)) : null;
            bool inPeriod(short month)
            {
                if (month <= 0 || input.ReturnPrdMonth <= 0) return true;
                int period = input.ReportDateMode == 1 ? month : (month - 1) / 3 + 1;
                return input.ShowNextPeriodData ? period >= input.ReturnPrdMonth : period == input.ReturnPrdMonth;
            }
            return oDbcontext.IMSInfoSet.ToList()
                .Where(r => r.BuyerGstin == buyer && r.Section >= 1 && r.Section < tranTypeOfSection.Length && (section == 0 || r.Section == section)
                            && (action == null || r.Action == action) && (party == null || r.PartyGstin == party) && inPeriod(r.ReturnMonth))
                .GroupBy(r => tranTypeOfSection[r.Section]).OrderBy(g => g.Key)
                .Select(g => new IMSSummaryDTO
                {
                    TranType = g.Key, NoActionCount = g.Count(r => r.Action == "N"), AcceptCount = g.Count(r => r.Action == "A"),
                    RejectCount = g.Count(r => r.Action == "R"), PendingCount = g.Count(r => r.Action == "P")
                }).ToList();
        }

        #endregion
    }
}
