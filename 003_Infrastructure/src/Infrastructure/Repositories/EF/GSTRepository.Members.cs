using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;
using Newtonsoft.Json;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// The GST details of vouchers as LINQ over the company context. A voucher's transport, e-way bill,
    /// e-invoice and purchase bill details are one Config row (RECTYPE_VCH_OTHER_INFO, Code = the voucher
    /// code, Value = the JSON of its VchOtherInfoDTO; the e-invoice acknowledgement no. also goes to
    /// Tran1.EInvAckNo); e-way bill cancellations are Config rows RECTYPE_EWB_CANCEL (Code = serial no.,
    /// JSON of EWayBillCancelDTO); HSN descriptions one row RECTYPE_HSN_DESC (JSON list); a voucher's GST
    /// JV details RECTYPE_GST_JV (Code = voucher code). Report notes are ReportNotes rows (FinYear = the
    /// first of the note's month).
    /// </summary>
    public partial class GSTRepository
    {
        public const short RECTYPE_VCH_OTHER_INFO = 155;
        public const short RECTYPE_EWB_CANCEL = 156;
        public const short RECTYPE_HSN_DESC = 157;
        public const short RECTYPE_GST_JV = 158;

        private readonly IMasterDbContext oDbcontext;

        public GSTRepository(IMasterDbContext dbContext, IMasterServiceRepository masterRepository = null, IAccountRepository accountRepository = null)
        {
            oDbcontext = dbContext;
            oMastRepo = masterRepository;
            oAccRepo = accountRepository;
        }

        private ConfigEntity config(short recType, int code) => oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == recType && c.Code == code);

        private void upsert(short recType, int code, string value)
        {
            var row = config(recType, code);
            if (row == null) oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = recType, Code = code, Value = value });
            else row.Value = value;
            oDbcontext.SaveChanges();
        }

        private Tran1Entity header(long vchCode)
        {
            int code = (int)vchCode;
            return oDbcontext.Tran1Set.FirstOrDefault(t => t.VchCode == code);
        }

        #region Voucher other info

        /// <summary>
        /// The voucher's saved details; a blank DTO (with the e-invoice no. of its header) when none.
        /// </summary>
        public VchOtherInfoDTO loadVchOtherInfo(long vchCode)
        {
            string json = config(RECTYPE_VCH_OTHER_INFO, (int)vchCode)?.Value;
            var dto = (string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<VchOtherInfoDTO>(json)) ?? new VchOtherInfoDTO();
            if (string.IsNullOrEmpty(dto.EInvoiceAckNo)) dto.EInvoiceAckNo = header(vchCode)?.EInvAckNo ?? "";
            return dto;
        }

        internal void saveOtherInfo(long vchCode, Action<VchOtherInfoDTO> change)
        {
            var dto = loadVchOtherInfo(vchCode);
            change(dto);
            upsert(RECTYPE_VCH_OTHER_INFO, (int)vchCode, JsonConvert.SerializeObject(dto));
        }

        public void saveVchOtherInfo(long vchCode, string transport, string grNo, DateTime grDate, int transportMode, double distance, string vehicleNo, string station, string eWayBillNo, string portCode, DateTime eWayBillDate, bool isCombined = false, bool generatedByIrn = false, string pinCode = null)
            => saveOtherInfo(vchCode, d =>
            {
                d.Transport = transport;
                d.TransportName = transport;
                d.GRNo = grNo;
                d.GrDate = grDate;
                d.TransportModeCode = transportMode;
                d.Distance = distance;
                d.VehicleNo = vehicleNo;
                d.Station = station;
                d.EWayBillNo = eWayBillNo;
                d.PortCode = portCode;
                d.EWayBillDate = eWayBillDate;
                d.CombinedEwayBillEInvoice = isCombined;
                if (pinCode != null) d.PINCode = pinCode;
            });

        public void savePurcBillDet(long vchCode, string billNo, DateTime billDate)
            => saveOtherInfo(vchCode, d => { d.PurchaseBillNo = billNo; d.PurchaseBillDate = billDate.ToString("dd-MM-yyyy"); });

        public void updateEInvDetails(long vchCode, string ackNo, DateTime ackDate, string irnNo, string signedQrCode = null)
        {
            var vch = header(vchCode);
            if (vch != null) vch.EInvAckNo = ackNo;
            saveOtherInfo(vchCode, d => { d.EInvoiceAckNo = ackNo; d.EInvoiceAckDate = ackDate; d.EInvoiceIrn = irnNo; });
            if (signedQrCode != null) upsert(RECTYPE_VCH_OTHER_INFO_SIGNED, (int)vchCode, JsonConvert.SerializeObject(new[] { signedQrCode, signedInvoiceOf(vchCode) }));
        }

        /// <summary>
        /// The signed QR code and signed invoice of a voucher's e-invoice (Config, Code = voucher code,
        /// JSON [qr, invoice]).
        /// </summary>
        public const short RECTYPE_VCH_OTHER_INFO_SIGNED = 159;

        private string[] signedOf(long vchCode)
        {
            string json = config(RECTYPE_VCH_OTHER_INFO_SIGNED, (int)vchCode)?.Value;
            var pair = string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<string[]>(json);
            return pair != null && pair.Length == 2 ? pair : new string[] { null, null };
        }

        private string signedInvoiceOf(long vchCode) => signedOf(vchCode)[1];

        public void updateEInvSignedInvoice(long vchCode, string signedInvoice)
            => upsert(RECTYPE_VCH_OTHER_INFO_SIGNED, (int)vchCode, JsonConvert.SerializeObject(new[] { signedOf(vchCode)[0], signedInvoice }));

        public void updateVchOtherInfoCombinedEwb(long vchCode, bool isCombined) => saveOtherInfo(vchCode, d => d.CombinedEwayBillEInvoice = isCombined);

        /// <summary>
        /// The acknowledgement no., its date (null when none) and the IRN.
        /// </summary>
        public (string AckNo, DateTime? AckDate, string IrnNo) loadEInvDetails(long vchCode)
        {
            var d = loadVchOtherInfo(vchCode);
            return (d.EInvoiceAckNo ?? "", d.EInvoiceAckDate == DateTime.MinValue ? (DateTime?)null : d.EInvoiceAckDate, d.EInvoiceIrn ?? "");
        }

        public bool vchCodeExist(long vchCode) => header(vchCode) != null;

        public int getVchAccCode(long vchCode) => header(vchCode)?.MasterCode1 ?? 0;

        /// <summary>The voucher's type; errorMessage is "" when the voucher exists, else why there is none.</summary>
        public int getVchTypeFromVchCode(long vchCode, out string errorMessage)
        {
            var vch = header(vchCode);
            errorMessage = vch == null ? "Voucher not found." : "";
            return vch?.VchType ?? 0;
        }

        #endregion

        #region E-way bills

        internal List<(int Code, VchOtherInfoDTO Info)> otherInfos()
            => oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_VCH_OTHER_INFO).ToList()
                .Select(c => (c.Code, JsonConvert.DeserializeObject<VchOtherInfoDTO>(c.Value ?? "{}"))).Where(x => x.Item2 != null).ToList();

        /// <summary>
        /// Clears the voucher's e-way bill no. and date; false when it has none.
        /// </summary>
        public bool DeleteEWayBillDet(long vchCode)
        {
            var d = loadVchOtherInfo(vchCode);
            if (string.IsNullOrWhiteSpace(d.EWayBillNo)) return false;
            saveOtherInfo(vchCode, x => { x.EWayBillNo = ""; x.EWayBillDate = DateTime.MinValue; x.EWayBillValidDate = DateTime.MinValue; });
            return true;
        }

        /// <summary>
        /// The voucher that carries the e-way bill no.; null when none.
        /// </summary>
        public EWayBillVchDTO getVchByEWayBillNo(string eWayBillNo)
        {
            string key = (eWayBillNo ?? "").Trim();
            if (key.Length == 0) return null;
            var found = otherInfos().FirstOrDefault(x => string.Equals((x.Info.EWayBillNo ?? "").Trim(), key, StringComparison.OrdinalIgnoreCase));
            if (found.Info == null) return null;
            var vch = header(found.Code);
            return new EWayBillVchDTO
            {
                VchCode = found.Code, VchNo = vch?.VchNo ?? "", VchDate = vch?.Date ?? DateTime.MinValue, VchTypeCode = vch?.VchType ?? 0,
                PartyName = vch?.MasterCode1 != null ? oDbcontext.Master1Set.Where(m => m.Code == vch.MasterCode1.Value).Select(m => m.Name).FirstOrDefault() : "",
                Amount = vch?.VchAmtBaseCur ?? 0, EInvAckNo = found.Info.EInvoiceAckNo, EInvIRN = found.Info.EInvoiceIrn,
                TransportName = found.Info.TransportName ?? found.Info.Transport, GRRRNo = found.Info.GRNo, Station = found.Info.Station
            };
        }

        private List<(ConfigEntity Row, EWayBillCancelDTO Info)> cancellations()
            => oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_EWB_CANCEL).OrderBy(c => c.Code).ToList()
                .Select(c => (c, JsonConvert.DeserializeObject<EWayBillCancelDTO>(c.Value ?? "{}"))).Where(x => x.Item2 != null).ToList();

        public void logEWayBillCancellation(EWayBillCancelDTO cancelInfo)
        {
            if (cancelInfo == null) return;
            if (cancelInfo.CreatedOn == DateTime.MinValue) cancelInfo.CreatedOn = DateTime.Now;
            int code = (oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_EWB_CANCEL).Select(c => (int?)c.Code).Max() ?? 0) + 1;
            oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_EWB_CANCEL, Code = code, Value = JsonConvert.SerializeObject(cancelInfo) });
            oDbcontext.SaveChanges();
        }

        /// <summary>
        /// True when a cancellation of the e-way bill of the voucher is logged: cancelDate its time,
        /// reason its message.
        /// </summary>
        public bool wasEWayBillAlreadyCancelled(long vchCode, string eWayBillNo, out DateTime cancelDate, out string reason)
        {
            var hit = cancellations().LastOrDefault(x => x.Info.MstId == vchCode && x.Info.Status == EWayBillCancelStatus.Cancelled
                && string.Equals((x.Info.EwbNumber ?? "").Trim(), (eWayBillNo ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
            cancelDate = hit.Info?.CreatedOn ?? DateTime.MinValue;
            reason = hit.Info?.ErrorMessage ?? "";
            return hit.Info != null;
        }

        /// <summary>
        /// The logged cancellations of vouchers dated fromDate..toDate, of the voucher type (all when 0)
        /// and of the parties (all when none given).
        /// </summary>
        public List<EWayBillCancelDTO> getEWayBillCancelRegister(DateTime fromDate, DateTime toDate, List<long> accCodes, int vchType)
            => cancellations().Select(x => x.Info).Where(c => c.Date >= fromDate && c.Date <= toDate && (vchType == 0 || c.VoucherTypeId == vchType)
                && (accCodes == null || accCodes.Count == 0 || accCodes.Contains(c.PartyLedgerId))).ToList();

        #endregion

        #region Masters, HSN descriptions, report notes, GST JV details

        public List<long> getAccCodesUnderGroup(long groupCode)
            => (oMastRepo ?? new MasterServiceRepository(oDbcontext)).getAllChildArr(groupCode, Controller.Constants.MasterConstants.ACC_MAST);

        public List<GeneralDTO> loadHSNCodeDesc()
        {
            string json = config(RECTYPE_HSN_DESC, 0)?.Value;
            return (string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<List<GeneralDTO>>(json)) ?? new List<GeneralDTO>();
        }

        public void saveHSNCodeDesc(List<GeneralDTO> hsnCodes) => upsert(RECTYPE_HSN_DESC, 0, JsonConvert.SerializeObject(hsnCodes ?? new List<GeneralDTO>()));

        public int getNewReportNoteID() => (oDbcontext.ReportNotesSet.Select(n => (int?)n.NoteId).Max() ?? 0) + 1;

        public void insertReportNote(int noteId, int reportId, int month, int year, string note, DateTime noteDate, string userName, DateTime modifiedOn)
        {
            oDbcontext.ReportNotesSet.Add(new ReportNotesEntity
            {
                NoteId = noteId, ReportId = (short)reportId, NoteText = note, CreatedOn = noteDate, CreatedBy = userName,
                ModifiedOn = modifiedOn, IsActive = true, FinYear = new DateTime(year, Math.Max(1, Math.Min(12, month)), 1)
            });
            oDbcontext.SaveChanges();
        }

        public void updateReportNotes(int noteId, string note, DateTime modifiedOn)
        {
            var row = oDbcontext.ReportNotesSet.FirstOrDefault(n => n.NoteId == noteId);
            if (row == null) return;
            row.NoteText = note;
            row.ModifiedOn = modifiedOn;
            oDbcontext.SaveChanges();
        }

        public void deleteReportNote(int noteId)
        {
            foreach (var row in oDbcontext.ReportNotesSet.Where(n => n.NoteId == noteId).ToList()) oDbcontext.ReportNotesSet.Remove(row);
            oDbcontext.SaveChanges();
        }

        public List<ReportNotesEntity> loadReportNotes(int reportId, int year)
            => oDbcontext.ReportNotesSet.Where(n => n.ReportId == reportId).ToList().Where(n => n.FinYear.Year == year)
                .OrderBy(n => n.FinYear).ThenBy(n => n.NoteId).ToList();

        public void saveGSTInfo(long vchCode, GstJvDTO gstInfo)
        {
            if (gstInfo == null) return;
            upsert(RECTYPE_GST_JV, (int)vchCode, JsonConvert.SerializeObject(gstInfo));
        }

        public void deleteGSTInfo(long vchCode)
        {
            var row = config(RECTYPE_GST_JV, (int)vchCode);
            if (row == null) return;
            oDbcontext.ConfigSet.Remove(row);
            oDbcontext.SaveChanges();
        }

        /// <summary>
        /// For the bulk GSTIN validation screen, with includeParties the accounts (under groupCode when
        /// given; codes fromCode..toCode when given): L1 code, S1 name, S2 GSTIN, S3 the saved portal
        /// status ("" when never validated), S4 "Yes" when validated, Date1 when, I2 the filing period
        /// (1 monthly, 2 quarterly), S5 the source, S17 the type of dealer of the saved account master.
        /// The second flag (the screen's Billing Details source) adds, after them, the GSTINs of the
        /// vouchers' billing details (BillingDet GSTNo) with their party name and type of dealer.
        /// </summary>
        public List<GeneralDTO> getGSTINDataForBulk(bool includeParties, bool portalOnly, long groupCode, long fromCode = 0L, long toCode = 0L)
        {
            var result = new List<GeneralDTO>();
            var master = oMastRepo as MasterServiceRepository ?? new MasterServiceRepository(oDbcontext);
            if (!includeParties) return portalOnly ? billingGSTINs(master) : result;
            var accounts = groupCode > 0
                ? new HashSet<long>(master.getAllChildArr(groupCode, Controller.Constants.MasterConstants.ACC_MAST))
                : null;
            var accRepo = new AccountRepository(oDbcontext);
            foreach (var m in oDbcontext.Master1Set.Where(x => x.MasterType == Controller.Constants.MasterConstants.ACC_MAST).ToList().OrderBy(x => x.Name))
            {
                if (accounts != null && !accounts.Contains(m.Code)) continue;
                if (fromCode > 0 && m.Code < fromCode || toCode > 0 && m.Code > toCode) continue;
                string gstin = accRepo.getGSTINForPartyCode(m.Code) ?? "";
                string json = oDbcontext.ConfigSet.Where(c => c.RecType == AccountRepository.RECTYPE_ACCOUNT_DTO && c.Code == m.Code).Select(c => c.Value).FirstOrDefault();
                var acc = string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<AccountDTO>(json);
                var status = master.getGSTStatusDet(gstin);
                result.Add(new GeneralDTO
                {
                    L1 = m.Code, S1 = m.Name, S2 = gstin, S3 = status?.Status ?? "", S4 = status != null ? "Yes" : "",
                    Date1 = status?.LastUpdatedDate ?? DateTime.MinValue, I2 = (short)(acc?.GSTReturnFilingPeriod ?? 0),
                    S5 = "Account Master", S17 = acc?.TypeOfDealerGST ?? ""
                });
            }
            if (portalOnly) result.AddRange(billingGSTINs(master));
            return result;
        }

        private List<GeneralDTO> billingGSTINs(MasterServiceRepository master)
            => oDbcontext.BillingDetSet.Where(b => b.GSTNo != null && b.GSTNo != "").OrderBy(b => b.PartyName).ThenBy(b => b.VchCode).ToList().Select(b =>
            {
                var status = master.getGSTStatusDet(b.GSTNo.Trim());
                return new GeneralDTO
                {
                    S1 = b.PartyName ?? "", S2 = b.GSTNo.Trim(), S3 = status?.Status ?? "", S4 = status != null ? "Yes" : "",
                    Date1 = status?.LastUpdatedDate ?? DateTime.MinValue, S5 = "Billing Details", S17 = b.TypeOfDealer > 0 ? Controller.Helpers.CommonFnc.getDealerStr(b.TypeOfDealer) : ""
                };
            }).ToList();

        #endregion
    }
}
