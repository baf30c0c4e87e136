using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;
using Newtonsoft.Json;
using GV = Controller.Constants.GlobalVars;
using MC = Controller.Constants.MasterConstants;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// GST (and UAE VAT) advances and their adjustments. The advance lines of a voucher are one Config
    /// row (RecType RECTYPE_GST_ADVANCE, or RECTYPE_VAT_ADVANCE for the VAT system; Code = the voucher
    /// code) holding the JSON of a Record: the party, the voucher's type, date and GST record type
    /// (from its Tran1 row) and the lines (ItemGstDetDTO: OrgVchNo = the advance reference no.,
    /// AdvanceAmt = the amount). A voucher whose GST record type is an advance receipt or payment
    /// creates the references; any other voucher adjusts them.
    /// </summary>
    public class GSTAdvanceRepository : IGSTAdvanceRepository
    {
        public const short RECTYPE_GST_ADVANCE = 137;
        public const short RECTYPE_VAT_ADVANCE = 138;

        /// <summary>
        /// taxSystem of saveGSTAdvanceAdjustment / deleteGSTAdvanceAdjustment that selects the VAT rows.
        /// </summary>
        public const int TAX_SYSTEM_VAT = 2;

        private static readonly int[] advanceRecTypes = { GV.GST_RT_ADVANCE_RECEIPT, GV.GST_RT_ADVANCE_PAID_UNREG_DLR, GV.GST_RT_ADVANCE_PAYMENT };

        private readonly IMasterDbContext oDbcontext;

        public GSTAdvanceRepository(IMasterDbContext dbContext)
        {
            oDbcontext = dbContext;
        }

        private class Record
        {
            public long VchCode;
            public long PartyCode;
            public int VchType;
            public DateTime VchDate;
            public int GSTRecType;
            public List<ItemGstDetDTO> Items = new List<ItemGstDetDTO>();
            public bool IsAdvance => advanceRecTypes.Contains(GSTRecType);
        }

        private List<Record> records(short recType, long partyCode)
            => oDbcontext.ConfigSet.Where(c => c.RecType == recType).ToList()
                .Select(c => JsonConvert.DeserializeObject<Record>(c.Value ?? "{}"))
                .Where(r => r != null && r.PartyCode == partyCode).ToList();

        private static bool sameRef(string a, string b) => string.Equals((a ?? "").Trim(), (b ?? "").Trim(), StringComparison.OrdinalIgnoreCase);

        #region Existence checks

        public bool checkIfPartyPendingGSTAdvanceAdjExists(long partyCode, long exclVchCode, DateTime vchDate, int vchType, int taxType)
            => getPendingGSTAdvanceCol(partyCode, exclVchCode, vchDate, vchType, taxType).Count > 0;

        public bool ifGSTAdvanceRefAdjusted(string refNo, long partyCode, int vchType) => adjusted(RECTYPE_GST_ADVANCE, refNo, partyCode);
        public bool ifVATAdvanceRefAdjusted(string refNo, long partyCode, int vchType) => adjusted(RECTYPE_VAT_ADVANCE, refNo, partyCode);

        /// <summary>
        /// Some voucher of the party adjusts the reference.
        /// </summary>
        private bool adjusted(short recType, string refNo, long partyCode)
            => records(recType, partyCode).Any(r => !r.IsAdvance && r.Items.Any(i => sameRef(i.OrgVchNo, refNo) && i.AdvanceAmt != 0));

        public bool checkIfRefNoExistForPartyInAdvance(string refNo, long partyCode, long exclVchCode, int vchType)
            => refExists(RECTYPE_GST_ADVANCE, refNo, partyCode, exclVchCode);
        public bool checkIfRefNoExistForPartyInAdvanceVAT(string refNo, long partyCode, long exclVchCode, int vchType)
            => refExists(RECTYPE_VAT_ADVANCE, refNo, partyCode, exclVchCode);

        /// <summary>
        /// An advance voucher of the party other than exclVchCode already created the reference no.
        /// </summary>
        private bool refExists(short recType, string refNo, long partyCode, long exclVchCode)
            => records(recType, partyCode).Any(r => r.IsAdvance && r.VchCode != exclVchCode && r.Items.Any(i => sameRef(i.OrgVchNo, refNo)));

        #endregion

        #region Pending adjustments list

        public List<ItemGstDetDTO> getPendingGSTAdvanceCol(long partyCode, long exclVchCode, DateTime vchDate, int vchType, int taxType)
            => pending(RECTYPE_GST_ADVANCE, partyCode, exclVchCode, vchDate, vchType);
        public List<ItemGstDetDTO> getPendingVATAdvanceCol(long partyCode, long exclVchCode, DateTime vchDate, int vchType, int taxType)
            => pending(RECTYPE_VAT_ADVANCE, partyCode, exclVchCode, vchDate, vchType);

        /// <summary>
        /// The party's advance references dated up to vchDate (of advance vouchers of type vchType when
        /// it is given), each with the amount still unadjusted by the other vouchers (exclVchCode, the
        /// voucher being entered, left out); fully adjusted references are not listed.
        /// </summary>
        private List<ItemGstDetDTO> pending(short recType, long partyCode, long exclVchCode, DateTime vchDate, int vchType)
        {
            var all = records(recType, partyCode).Where(r => r.VchCode != exclVchCode).ToList();
            var result = new List<ItemGstDetDTO>();
            foreach (var adv in all.Where(r => r.IsAdvance && r.VchDate <= vchDate && (vchType <= 0 || r.VchType == vchType)).OrderBy(r => r.VchDate))
                foreach (var line in adv.Items.Where(i => !string.IsNullOrWhiteSpace(i.OrgVchNo)))
                {
                    double used = all.Where(r => !r.IsAdvance).SelectMany(r => r.Items).Where(i => sameRef(i.OrgVchNo, line.OrgVchNo)).Sum(i => i.AdvanceAmt);
                    double left = line.AdvanceAmt - used;
                    if (left <= Controller.Constants.VoucherConstants.ZERO_VAL) continue;
                    var copy = JsonConvert.DeserializeObject<ItemGstDetDTO>(JsonConvert.SerializeObject(line));
                    copy.AdvanceAmt = left;
                    copy.VchCode = adv.VchCode;
                    copy.OrgVchDate = adv.VchDate;
                    result.Add(copy);
                }
            return result;
        }

        #endregion

        #region Lookups

        /// <summary>
        /// The AccountDTO the account master saved (AccountRepository keeps it in Config).
        /// </summary>
        private AccountDTO accountDTO(long partyCode)
        {
            int code = (int)partyCode;
            string json = oDbcontext.ConfigSet.Where(c => c.RecType == AccountRepository.RECTYPE_ACCOUNT_DTO && c.Code == code).Select(c => c.Value).FirstOrDefault();
            return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<AccountDTO>(json);
        }

        public long getStateCodeFromPartyCode(long partyCode) => accountDTO(partyCode)?.Address?.StateCode ?? 0;

        /// <summary>
        /// The country master named in the party's address; 0 when none.
        /// </summary>
        public long getCountryCodeFromPartyCode(long partyCode)
        {
            string country = accountDTO(partyCode)?.Address?.CountryName;
            if (string.IsNullOrWhiteSpace(country)) return 0;
            return Helpers.ShortMasterStore.FindByName(oDbcontext, MC.COUNTRY_MAST, country)?.Code ?? 0;
        }

        public int getPartyTypeOfDealerGST(long partyCode) => accountDTO(partyCode)?.TypeOfDealer ?? 0;

        public int GetTypeOfDealerGSTforPartyCode(long partyCode) => getPartyTypeOfDealerGST(partyCode);

        /// <summary>
        /// The GSTIN of the party's address row, else the one its saved account master gives.
        /// </summary>
        public string GetPartyGSTINfromPartyCode(long partyCode)
        {
            string gstin = new AccountRepository(oDbcontext).getGSTINForPartyCode(partyCode);
            return !string.IsNullOrWhiteSpace(gstin) ? gstin : accountDTO(partyCode)?.Address?.GSTNo ?? "";
        }

        /// <summary>
        /// No unit column holds a UQC, so none is recorded for any unit.
        /// </summary>
        public string getUQCForUnitCode(int unitCode) => "";

        #endregion

        #region Save / Delete

        /// <summary>
        /// Replaces the voucher's advance lines (no lines: removes them). The voucher's type, date and
        /// GST record type come from its Tran1 row.
        /// </summary>
        public bool saveGSTAdvanceAdjustment(long vchCode, long partyCode, int taxSystem, List<ItemGstDetDTO> items)
        {
            short recType = taxSystem == TAX_SYSTEM_VAT ? RECTYPE_VAT_ADVANCE : RECTYPE_GST_ADVANCE;
            int code = (int)vchCode;
            var row = oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == recType && c.Code == code);
            var lines = (items ?? new List<ItemGstDetDTO>()).Where(i => i != null).ToList();
            if (lines.Count == 0)
            {
                if (row != null) oDbcontext.ConfigSet.Remove(row);
                oDbcontext.SaveChanges();
                return true;
            }
            var vch = oDbcontext.Tran1Set.FirstOrDefault(t => t.VchCode == code);
            var rec = new Record
            {
                VchCode = vchCode, PartyCode = partyCode, Items = lines,
                VchType = vch?.VchType ?? 0, VchDate = vch?.Date ?? DateTime.Today, GSTRecType = vch?.GSTRectype ?? 0
            };
            string json = JsonConvert.SerializeObject(rec);
            if (row == null) oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = recType, Code = code, Value = json });
            else row.Value = json;
            oDbcontext.SaveChanges();
            return true;
        }

        public bool deleteGSTAdvanceAdjustment(long vchCode, int taxSystem)
        {
            short recType = taxSystem == TAX_SYSTEM_VAT ? RECTYPE_VAT_ADVANCE : RECTYPE_GST_ADVANCE;
            int code = (int)vchCode;
            var row = oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == recType && c.Code == code);
            if (row == null) return false;
            oDbcontext.ConfigSet.Remove(row);
            oDbcontext.SaveChanges();
            return true;
        }

        #endregion
    }
}
