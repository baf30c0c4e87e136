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
    /// Master listings over Master1, as the listing screens call them: the master type, a search
    /// over name, alias and print name, the status tab ("All", "Active", "Inactive": a master is
    /// inactive when its RecordStatus is DEACTIVATE_MASTER), a group (masters anywhere under it),
    /// groups to leave out, the sort column (a Master1 column name) and direction.
    /// Schedule III tags are I20 (balance sheet) and I21 (profit and loss). A sub-ledger is an
    /// account whose parent is an account (its general ledger) rather than a group. An account's
    /// HSN/SAC is kept in Text1 and its tax category (a TAX_CATEGORY_MAST master, whose Option1 is
    /// the tax type) in LinkCode1. Opening bill-by-bill references of a master are its Tran3 rows
    /// with no voucher (VchCode 0).
    /// </summary>
    public class MastListingRepository : IMastListingRepository
    {
        /// <summary>
        /// Config.RecType of the master export settings (one row, Code 1, JSON).
        /// </summary>
        public const short RECTYPE_MAST_EXPORT = 130;

        private readonly IMasterDbContext oDbcontext;

        public MastListingRepository(IMasterDbContext dbContext)
        {
            oDbcontext = dbContext;
        }

        private static short accType => Controller.Constants.MasterConstants.ACC_MAST;

        private static bool isInactive(Master1Entity m) => m.RecordStatus == Controller.Constants.MasterConstants.DEACTIVATE_MASTER;

        /// <summary>
        /// Codes of the group and of every group below it.
        /// </summary>
        private HashSet<int> groupAndBelow(int groupCode, List<Master1Entity> all)
        {
            var codes = new HashSet<int> { groupCode };
            bool added = true;
            while (added)
            {
                added = false;
                foreach (var m in all)
                    if (m.ParentGroupCode.HasValue && codes.Contains(m.ParentGroupCode.Value) && codes.Add(m.Code)) added = true;
            }
            return codes;
        }

        /// <summary>
        /// The masters of the type that pass the search, group and excluded-group filters (any status).
        /// The master series group (msGrpCode) is not kept with masters in this database, so it does
        /// not narrow the list.
        /// </summary>
        private List<Master1Entity> filtered(int maValuesType, string searchTerm, int? groupCode, List<int> excludingGroups)
        {
            short type = (short)maValuesType;
            var masters = oDbcontext.Master1Set.Where(m => m.MasterType == type && m.IsDeleted != true).ToList();
            if (!string.IsNullOrWhiteSpace(searchTerm))
            {
                string term = searchTerm.Trim();
                masters = masters.Where(m => contains(m.Name, term) || contains(m.Alias, term) || contains(m.PrintName, term)).ToList();
            }
            if ((groupCode ?? 0) > 0 || (excludingGroups != null && excludingGroups.Count > 0))
            {
                var all = oDbcontext.Master1Set.ToList();
                if ((groupCode ?? 0) > 0)
                {
                    var under = groupAndBelow(groupCode.Value, all);
                    masters = masters.Where(m => m.ParentGroupCode.HasValue && under.Contains(m.ParentGroupCode.Value)).ToList();
                }
                if (excludingGroups != null && excludingGroups.Count > 0)
                {
                    var excluded = new HashSet<int>();
                    foreach (int g in excludingGroups) excluded.UnionWith(groupAndBelow(g, all));
                    masters = masters.Where(m => !(m.ParentGroupCode.HasValue && excluded.Contains(m.ParentGroupCode.Value))).ToList();
                }
            }
            return masters;
        }

        private static bool contains(string text, string term) => text != null && text.IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0;

        private static List<Master1Entity> byStatus(List<Master1Entity> masters, string statusFilter)
        {
            if (string.Equals(statusFilter, "Active", StringComparison.OrdinalIgnoreCase)) return masters.Where(m => !isInactive(m)).ToList();
            if (string.Equals(statusFilter, "Inactive", StringComparison.OrdinalIgnoreCase)) return masters.Where(isInactive).ToList();
            return masters;
        }

        /// <summary>
        /// "Status" (the listing's status column) orders active masters before deactivated ones.
        /// </summary>
        private static IEnumerable<Master1Entity> sorted(IEnumerable<Master1Entity> masters, string sortColumn, bool ascending)
        {
            if (string.Equals(sortColumn?.Trim(), "Status", StringComparison.OrdinalIgnoreCase))
                return ascending ? masters.OrderBy(isInactive).ThenBy(m => m.Code) : masters.OrderByDescending(isInactive).ThenByDescending(m => m.Code);
            var prop = typeof(Master1Entity).GetProperty(string.IsNullOrWhiteSpace(sortColumn) ? "Name" : sortColumn.Trim(),
                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase)
                ?? typeof(Master1Entity).GetProperty("Name");
            Func<Master1Entity, object> key = m => prop.GetValue(m) is string s ? s.ToUpperInvariant() : prop.GetValue(m);
            return ascending ? masters.OrderBy(key).ThenBy(m => m.Code) : masters.OrderByDescending(key).ThenByDescending(m => m.Code);
        }

        /// <summary>
        /// As the listing calls it: sortColumn carries the status tab, type the group, accCodes the
        /// groups to leave out, s_CodeOrderBy the sort column, countSingleDigitCode the ascending
        /// order and ps_SelectedAcc the master series group.
        /// </summary>
        public List<Master1Entity> getMastListPaged(int maValuesType, int offset, int limit, string searchTerm = null, string sortColumn = null,
            int? type = null, List<int> accCodes = null, string s_CodeOrderBy = "Name", bool countSingleDigitCode = true, long? ps_SelectedAcc = null)
        {
            var masters = byStatus(filtered(maValuesType, searchTerm, type, accCodes), sortColumn);
            return sorted(masters, s_CodeOrderBy, countSingleDigitCode).Skip(Math.Max(0, offset)).Take(limit > 0 ? limit : int.MaxValue).ToList();
        }

        public int getMastListCount(int maValuesType, string searchTerm = null, string sortColumn = null, int? type = null, List<int> accCodes = null, long? s_SelectedAcc = null)
            => byStatus(filtered(maValuesType, searchTerm, type, accCodes), sortColumn).Count;

        public int getMastListCount(int maValuesType, string searchTerm, string sortColumn, int? typeFilter, List<int> accCodes, out int allCount, out int activeCount, long? s_SelectedAcc = null)
        {
            var masters = filtered(maValuesType, searchTerm, typeFilter, accCodes);
            allCount = masters.Count;
            activeCount = masters.Count(m => !isInactive(m));
            return byStatus(masters, sortColumn).Count;
        }

        public List<int> getAllMatchingCodes(int maValuesType, string searchTerm = null, string sortColumn = null, int? type = null, List<int> accCodes = null, long? s_SelectedAcc = null)
            => byStatus(filtered(maValuesType, searchTerm, type, accCodes), sortColumn).Select(m => m.Code).ToList();

        /// <summary>
        /// The masters to export: of the type (under the group typeFilter), created or modified within
        /// the maintenance dates when given, active only or inactive only when asked.
        /// </summary>
        public List<int> getExportMasterCodes(int maValuesType, int? typeFilter = null, DateTime? maintenanceDateFrom = null, DateTime? maintenanceDateTo = null,
            bool includeActiveOnly = false, bool includeInactiveOnly = false)
        {
            var masters = filtered(maValuesType, null, typeFilter, null);
            if (maintenanceDateFrom.HasValue || maintenanceDateTo.HasValue)
            {
                DateTime from = maintenanceDateFrom?.Date ?? DateTime.MinValue;
                DateTime to = maintenanceDateTo.HasValue ? maintenanceDateTo.Value.Date.AddDays(1) : DateTime.MaxValue;
                masters = masters.Where(m => { DateTime? d = m.ModifiedOn ?? m.CreatedOn; return d.HasValue && d.Value >= from && d.Value < to; }).ToList();
            }
            if (includeActiveOnly) masters = masters.Where(m => !isInactive(m)).ToList();
            if (includeInactiveOnly) masters = masters.Where(isInactive).ToList();
            return masters.OrderBy(m => m.Code).Select(m => m.Code).ToList();
        }

        public XMLExportImportConfigDTO loadMastExportConfig()
        {
            var row = oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == RECTYPE_MAST_EXPORT && c.Code == 1);
            return row == null || string.IsNullOrEmpty(row.Value) ? null : JsonConvert.DeserializeObject<XMLExportImportConfigDTO>(row.Value);
        }

        public void saveMastExportConfig(XMLExportImportConfigDTO exportConfigS)
        {
            string json = JsonConvert.SerializeObject(exportConfigS);
            var row = oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == RECTYPE_MAST_EXPORT && c.Code == 1);
            if (row == null) oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_MAST_EXPORT, Code = 1, Value = json });
            else row.Value = json;
            oDbcontext.SaveChanges();
        }

        public List<Master1Entity> getMastersByCodes(int maValuesType, List<int> codes)
        {
            if (codes == null || codes.Count == 0) return new List<Master1Entity>();
            short type = (short)maValuesType;
            return oDbcontext.Master1Set.Where(m => m.MasterType == type && codes.Contains(m.Code)).ToList();
        }

        /// <summary>
        /// Names and address details the listing shows beside the masters: group (parent) names,
        /// aliases, print names, address rows with their GSTIN and state and country names, opening
        /// balances (Amount1 of the master's Folio1 row), and the items', accounts' and sale/purchase types'
        /// records as their screens saved them (ItemRepository.RECTYPE_ITEM_XML, AccountRepository.RECTYPE_ACCOUNT_DTO,
        /// STPTMastRepository.RECTYPE_STPT_DTO).
        /// The units, categories and stations are read from those records, not looked up here;
        /// rateIN and vchType are left as passed.
        /// </summary>
        public MastListingBulkLookupData loadBulkLookupData(List<Master1Entity> masters, int maValuesType, ref Dictionary<long, double?> rateIN, ref Dictionary<long, int?> vchType)
        {
            var data = new MastListingBulkLookupData
            {
                GroupNames = new Dictionary<int, string>(), Aliases = new Dictionary<int, string>(), PrintNames = new Dictionary<int, string>(),
                OpeningBalances = new Dictionary<int, double>(), AddressInfos = new Dictionary<int, MasterAddressInfoEntity>(),
                StateNames = new Dictionary<string, string>(), CountryNames = new Dictionary<string, string>(), UnitNames = new Dictionary<int, string>(),
                ParentNames = new Dictionary<int, string>(), CategoryNames = new Dictionary<int, string>(), StationNames = new Dictionary<int, string>(),
                GstNumbers = new Dictionary<int, string>(), PanNumbers = new Dictionary<int, string>(), ClosingBalances = new Dictionary<int, double>(),
                Items = new Dictionary<int, ItemDTO>(), Accounts = new Dictionary<int, AccountDTO>(), SalePurcTypes = new Dictionary<int, STPTMastDTO>(),
                Brokers = new Dictionary<int, BrokerMastDTO>()
            };
            if (masters == null || masters.Count == 0) return data;
            var codes = masters.Select(m => m.Code).ToList();
            foreach (var f in oDbcontext.Folio1Set.Where(f => codes.Contains(f.Number)).ToList())
                if (f.Amount1.HasValue) data.OpeningBalances[f.Number] = f.Amount1.Value;
            var recTypes = new[] { ItemRepository.RECTYPE_ITEM_XML, AccountRepository.RECTYPE_ACCOUNT_DTO, STPTMastRepository.RECTYPE_STPT_DTO, BrokerMastRepository.RECTYPE_BROKER_DETAILS };
            foreach (var c in oDbcontext.ConfigSet.Where(c => recTypes.Contains(c.RecType) && codes.Contains(c.Code)).ToList())
            {
                if (string.IsNullOrEmpty(c.Value)) continue;
                if (c.RecType == ItemRepository.RECTYPE_ITEM_XML) data.Items[c.Code] = MasterServiceRepository.itemDtoOf(c.Value);
                else if (c.RecType == AccountRepository.RECTYPE_ACCOUNT_DTO) data.Accounts[c.Code] = JsonConvert.DeserializeObject<AccountDTO>(c.Value);
                else if (c.RecType == BrokerMastRepository.RECTYPE_BROKER_DETAILS) data.Brokers[c.Code] = JsonConvert.DeserializeObject<BrokerMastDTO>(c.Value);
                else data.SalePurcTypes[c.Code] = JsonConvert.DeserializeObject<STPTMastDTO>(c.Value);
            }
            var parentCodes = masters.Where(m => m.ParentGroupCode.HasValue).Select(m => m.ParentGroupCode.Value).Distinct().ToList();
            var parents = oDbcontext.Master1Set.Where(m => parentCodes.Contains(m.Code)).ToList().ToDictionary(m => m.Code, m => m.Name);
            var keys = masters.Select(m => m.Code.ToString()).ToList();
            var addresses = oDbcontext.MasterAddressInfoSet.Where(a => keys.Contains(a.CMASTERID)).ToList()
                .GroupBy(a => a.CMASTERID).ToDictionary(g => g.Key, g => g.OrderBy(a => a.ID).First());
            foreach (var m in masters)
            {
                if (m.ParentGroupCode.HasValue && parents.TryGetValue(m.ParentGroupCode.Value, out string parent))
                {
                    data.GroupNames[m.Code] = parent;
                    data.ParentNames[m.Code] = parent;
                }
                data.Aliases[m.Code] = m.Alias ?? "";
                data.PrintNames[m.Code] = m.PrintName ?? "";
                if (addresses.TryGetValue(m.Code.ToString(), out var address))
                {
                    data.AddressInfos[m.Code] = address;
                    data.GstNumbers[m.Code] = address.CTXREGCODE ?? "";
                    if (!string.IsNullOrEmpty(address.CSTATECODE)) data.StateNames[address.CSTATECODE] = address.CSTATENAME ?? "";
                    if (!string.IsNullOrEmpty(address.CCOUNTRYCODE)) data.CountryNames[address.CCOUNTRYCODE] = address.CCOUNTRYNAME ?? "";
                }
            }
            return data;
        }

        public Master1Entity getMaster1ByCode(int code) => oDbcontext.Master1Set.FirstOrDefault(m => m.Code == code);

        public bool updateMaster1I20I21(int code, short? i20Value, short? i21Value)
        {
            var m = getMaster1ByCode(code);
            if (m == null) return false;
            m.I20 = i20Value;
            m.I21 = i21Value;
            m.ModifiedOn = DateTime.Now;
            oDbcontext.SaveChanges();
            return true;
        }

        public List<string> getAccCodesByBSTag(int tagName)
            => oDbcontext.Master1Set.Where(m => m.MasterType == accType && m.I20 == tagName).Select(m => m.Code).ToList().Select(c => c.ToString()).ToList();

        public List<string> getAccCodesByPLTag(int tagName)
            => oDbcontext.Master1Set.Where(m => m.MasterType == accType && m.I21 == tagName).Select(m => m.Code).ToList().Select(c => c.ToString()).ToList();

        /// <summary>
        /// The accounts anywhere under the groups.
        /// </summary>
        public List<string> getAccCodesByParentGroups(List<int> parentGLs)
        {
            if (parentGLs == null || parentGLs.Count == 0) return new List<string>();
            var all = oDbcontext.Master1Set.ToList();
            var under = new HashSet<int>();
            foreach (int g in parentGLs) under.UnionWith(groupAndBelow(g, all));
            return all.Where(m => m.MasterType == accType && m.ParentGroupCode.HasValue && under.Contains(m.ParentGroupCode.Value))
                .Select(m => m.Code.ToString()).ToList();
        }

        public List<Tran3Entity> getTran3BBDetails(int objCode)
            => oDbcontext.Tran3Set.Where(t => t.MasterCode1 == objCode && t.VchCode == 0).OrderBy(t => t.No).ToList();

        /// <summary>
        /// Replaces the master's opening references with the given rows.
        /// </summary>
        public bool saveTran3BBDetails(int objCode, List<Tran3Entity> tran3Details)
        {
            foreach (var old in getTran3BBDetails(objCode)) oDbcontext.Tran3Set.Remove(old);
            int no = 0;
            foreach (var row in tran3Details ?? new List<Tran3Entity>())
            {
                row.MasterCode1 = objCode;
                row.VchCode = 0;
                row.No = ++no;
                oDbcontext.Tran3Set.Add(row);
            }
            oDbcontext.SaveChanges();
            return true;
        }

        /// <summary>
        /// The name of the voucher type's I30 setting: the voucher configuration's caption kept as
        /// Config RecType 30 under the voucher type; "" when none.
        /// </summary>
        public string getConfigI30Name(int vchType)
            => oDbcontext.ConfigSet.Where(c => c.RecType == 30 && c.Code == vchType).Select(c => c.Value).FirstOrDefault() ?? "";

        /// <summary>
        /// The general-ledger account of the sub-ledger account named SubLedgerCode; 0 when it is no
        /// sub-ledger.
        /// </summary>
        public int getGLCodeForSubLedger(string SubLedgerCode)
        {
            var sl = Helpers.ShortMasterStore.FindByName(oDbcontext, accType, SubLedgerCode);
            if (sl?.ParentGroupCode == null) return 0;
            int parent = sl.ParentGroupCode.Value;
            return oDbcontext.Master1Set.Any(m => m.Code == parent && m.MasterType == accType) ? parent : 0;
        }

        public bool IsSLExistUnderGL(long SelectedItem)
            => oDbcontext.Master1Set.Any(m => m.MasterType == accType && m.ParentGroupCode == SelectedItem);

        public bool IfAnySLExist()
        {
            var accountCodes = new HashSet<int>(oDbcontext.Master1Set.Where(m => m.MasterType == accType).Select(m => m.Code).ToList());
            return oDbcontext.Master1Set.Where(m => m.MasterType == accType && m.ParentGroupCode != null).Select(m => m.ParentGroupCode.Value).ToList().Any(accountCodes.Contains);
        }

        /// <summary>
        /// The account's tax category code, its HSN/SAC and the category's tax type (0 when the
        /// account has no tax category). fromDt and toDt bound the period the voucher lies in; the
        /// account keeps one HSN/SAC for every period.
        /// </summary>
        public (long acHDCode, string taxCatCode, int taxType) GetAccTaxCatCodeAndHSNCode(long code, DateTime fromDt, DateTime toDt)
        {
            var acc = oDbcontext.Master1Set.FirstOrDefault(m => m.Code == code);
            if (acc == null) return (0, "", 0);
            long catCode = acc.LinkCode1 ?? 0;
            int taxType = catCode > 0 ? oDbcontext.Master1Set.Where(m => m.Code == catCode).Select(m => m.Option1).FirstOrDefault() ?? 0 : 0;
            return (catCode, acc.Text1 ?? "", taxType);
        }
    }
}
