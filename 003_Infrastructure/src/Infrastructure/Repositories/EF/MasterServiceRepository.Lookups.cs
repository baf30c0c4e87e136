using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Domain.Entities;
using Infrastructure.Repositories.EF.Helpers;
using Newtonsoft.Json;
using MC = Controller.Constants.MasterConstants;

namespace Infrastructure.Repositories.EF;

/// <summary>
/// The master lookups of IMasterServiceRepository as LINQ over Master1 and the rows hung on it:
/// names and aliases compare trimmed and case-insensitively, master type 0 means any type; a state or
/// country master keeps its TIN digit in Alias (as ShortMasterRepository saves it), a voucher series is
/// a SERIES_MAST master (Option1 = voucher type, ParentGroupCode = series group), a material centre
/// an MC_MAST master (BranchCode = its branch).
/// </summary>
public partial class MasterServiceRepository
{
    private static string key(string text) => (text ?? string.Empty).Trim().ToUpperInvariant();

    private List<Master1Entity> ofType(int mastType)
        => (mastType == 0 ? oDbcontext.Master1Set : oDbcontext.Master1Set.Where(m => m.MasterType == mastType)).ToList();

    private Master1Entity byName(string name, int mastType) => ofType(mastType).OrderBy(m => m.Code).FirstOrDefault(m => key(m.Name) == key(name));

    private Master1Entity byAlias(string alias, int mastType)
        => string.IsNullOrWhiteSpace(alias) ? null : ofType(mastType).OrderBy(m => m.Code).FirstOrDefault(m => m.Alias != null && key(m.Alias) == key(alias));

    private Master1Entity byCode(long code)
    {
        int c = (int)code;
        return oDbcontext.Master1Set.FirstOrDefault(m => m.Code == c);
    }

    public bool masterNameExists(int mastType, string name) => byName(name, mastType) != null;

    /// <summary>
    /// A master of the type other than ignoreAliasCode has the text as its name or alias.
    /// </summary>
    public bool nameOrAliasExists(int mastType, string name, long ignoreAliasCode)
        => ofType(mastType).Any(m => m.Code != ignoreAliasCode && (key(m.Name) == key(name) || (m.Alias != null && key(m.Alias) == key(name))));

    public string getMasterName(long mastCode) => byCode(mastCode)?.Name ?? "";

    public int getMasterCode(string name, int mastType) => byName(name, mastType)?.Code ?? 0;

    public int getParentGrp(int mastCode) => byCode(mastCode)?.ParentGroupCode ?? 0;

    public long getParentGrp(long mastCode) => byCode(mastCode)?.ParentGroupCode ?? 0;

    public (int, string) getMasterCodeAndNameByAlias(string alias, int mastType)
    {
        var m = byAlias(alias, mastType);
        return m == null ? (0, "") : (m.Code, m.Name);
    }

    public int getMasterCodeByNameOrAlias(string nameOrAlias, int mastType) => (byName(nameOrAlias, mastType) ?? byAlias(nameOrAlias, mastType))?.Code ?? 0;

    /// <summary>
    /// The stored name of the master with this name (or, with checkAlias, this alias); "" when none.
    /// </summary>
    public string resolveMasterActualName(string name, int mastType, bool checkAlias)
        => (byName(name, mastType) ?? (checkAlias ? byAlias(name, mastType) : null))?.Name ?? "";

    public long getMasterLastCode() => oDbcontext.Master1Set.Select(m => (int?)m.Code).Max() ?? 0;

    public string getMasterPrintName(string name, int mastType)
    {
        var m = byName(name, mastType);
        return m == null ? "" : (string.IsNullOrWhiteSpace(m.PrintName) ? m.Name : m.PrintName);
    }

    public string masterName2Alias(string name, int mastType) => byName(name, mastType)?.Alias ?? "";

    public string masterAlias2Name(string alias, int mastType) => byAlias(alias, mastType)?.Name ?? "";

    public int masterAlias2Code(string alias, int mastType) => byAlias(alias, mastType)?.Code ?? 0;

    public string masterCode2Alias(int mastCode, int mastType)
    {
        var m = byCode(mastCode);
        return m == null || (mastType != 0 && m.MasterType != mastType) ? "" : m.Alias ?? "";
    }

    public int getMasterTypeFromCode(long mastCode) => byCode(mastCode)?.MasterType ?? 0;

    #region States and countries

    public string stateCode2TinDigit(int stateCode)
    {
        var m = byCode(stateCode);
        return m != null && m.MasterType == MC.STATE_MAST ? m.Alias ?? "" : "";
    }

    public int tinDigit2StateCode(string tinDigit) => byAlias(tinDigit, MC.STATE_MAST)?.Code ?? 0;

    public string GetStateNameByTINDigit(string tinDigit) => byAlias(tinDigit, MC.STATE_MAST)?.Name ?? "";

    public int tinDigit2CountryCode(string tinDigit) => byAlias(tinDigit, MC.COUNTRY_MAST)?.Code ?? 0;

    public string countryCode2TinDigit(int countryCode)
    {
        var m = byCode(countryCode);
        return m != null && m.MasterType == MC.COUNTRY_MAST ? m.Alias ?? "" : "";
    }

    /// <summary>
    /// The state of the party's saved account master (AccountDTO.Address.StateCode); else the state
    /// its address row names (CSTATECODE); 0 when neither.
    /// </summary>
    public int getStateCodeFromParty(int partyCode)
    {
        string json = oDbcontext.ConfigSet.Where(c => c.RecType == AccountRepository.RECTYPE_ACCOUNT_DTO && c.Code == partyCode).Select(c => c.Value).FirstOrDefault();
        long state = string.IsNullOrEmpty(json) ? 0 : JsonConvert.DeserializeObject<AccountDTO>(json)?.Address?.StateCode ?? 0;
        if (state > 0) return (int)state;
        string id = partyCode.ToString();
        string code = oDbcontext.MasterAddressInfoSet.Where(a => a.CMASTERID == id).OrderBy(a => a.ID).Select(a => a.CSTATECODE).FirstOrDefault();
        return int.TryParse(code, out int c) ? c : 0;
    }

    public string getGSTINForPartyCode(long partyCode) => new AccountRepository(oDbcontext).getGSTINForPartyCode(partyCode);

    /// <summary>
    /// The account whose GSTIN this is; "" when none.
    /// </summary>
    public string getPartyNameByGSTIN(string gstin)
        => string.IsNullOrWhiteSpace(gstin) ? "" : new AccountRepository(oDbcontext).IsGSTINAlreadyExist(gstin.Trim()) ?? "";

    #endregion

    #region Lists and neighbours

    public List<(int, string)> listMastersByType(int mastType, string filter = null, int maxCount = 500)
        => ofType(mastType).Where(m => string.IsNullOrWhiteSpace(filter) || (m.Name ?? "").IndexOf(filter.Trim(), StringComparison.OrdinalIgnoreCase) >= 0)
            .OrderBy(m => m.Name, StringComparer.OrdinalIgnoreCase).Take(maxCount < 0 ? int.MaxValue : maxCount).Select(m => (m.Code, m.Name)).ToList();

    public List<string> getMasterList(int mastType) => ofType(mastType).Select(m => m.Name).OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToList();

    /// <summary>
    /// The master of the type just before (by name) the given one; 0 when it is the first.
    /// </summary>
    public long getPrevMaster(string name, short mastType)
        => ofType(mastType).Where(m => string.Compare(key(m.Name), key(name), StringComparison.Ordinal) < 0)
            .OrderByDescending(m => key(m.Name), StringComparer.Ordinal).Select(m => (long)m.Code).FirstOrDefault();

    public long getNextMaster(string name, short mastType)
        => ofType(mastType).Where(m => string.Compare(key(m.Name), key(name), StringComparison.Ordinal) > 0)
            .OrderBy(m => key(m.Name), StringComparer.Ordinal).Select(m => (long)m.Code).FirstOrDefault();

    /// <summary>
    /// The masters under group grpCode (its sub-groups walked down to level levels, -1 = all) of the
    /// type; the sub-groups themselves too with includeGroups.
    /// </summary>
    public List<long> getAllChildArr(long grpCode, short mastType, int level = -1, bool includeGroups = false)
    {
        var all = oDbcontext.Master1Set.Where(m => m.ParentGroupCode != null).ToList().ToLookup(m => (long)m.ParentGroupCode.Value);
        var result = new List<long>();
        var seen = new HashSet<long> { grpCode };
        var current = new List<long> { grpCode };
        for (int depth = 0; current.Count > 0 && (level < 0 || depth < level) && depth < MAX_GROUP_DEPTH; depth++)
        {
            var next = new List<long>();
            foreach (long g in current)
                foreach (var child in all[g])
                {
                    if (!seen.Add(child.Code)) continue;
                    bool isGroup = all[child.Code].Any();
                    if (child.MasterType == mastType && !isGroup) result.Add(child.Code);
                    else if (isGroup)
                    {
                        if (includeGroups) result.Add(child.Code);
                        next.Add(child.Code);
                    }
                }
            current = next;
        }
        return result;
    }

    private const int MAX_GROUP_DEPTH = 64;

    #endregion

    #region Material centres

    public bool IfSingleMC() => oDbcontext.Master1Set.Count(m => m.MasterType == MC.MC_MAST) <= 1;

    public string getFirstMCName() => oDbcontext.Master1Set.Where(m => m.MasterType == MC.MC_MAST).OrderBy(m => m.Code).Select(m => m.Name).FirstOrDefault() ?? "";

    public List<long> getMCCodesForBranch(long branchCode)
    {
        int branch = (int)branchCode;
        return oDbcontext.Master1Set.Where(m => m.MasterType == MC.MC_MAST && m.BranchCode == branch).Select(m => m.Code).ToList().Select(c => (long)c).ToList();
    }

    #endregion

    #region Voucher series

    private IQueryable<Master1Entity> series => oDbcontext.Master1Set.Where(m => m.MasterType == MC.SERIES_MAST);

    /// <summary>The series of a voucher type (every type when null), each named by its series name (MasterName2Series).</summary>
    public List<VchSeriesIDDTO> loadAllVchSeries(int? vchType = null)
    {
        var repo = new VchSeriesConfigRepository(oDbcontext, this);
        var all = series.Where(m => vchType == null || m.Option1 == vchType).OrderBy(m => m.Code).Select(m => m.Code).ToList()
            .Select(c => repo.getVchSeriesByCode(c)).Where(d => d != null).ToList();
        all.ForEach(d => d.SeriesName = Controller.Helpers.MasterHelper.MasterName2Series(d.SeriesName));
        return all;
    }

    public Dictionary<int, string> getVchSeriesNameByCodeMap() => series.ToList().ToDictionary(m => m.Code, m => Controller.Helpers.MasterHelper.MasterName2Series(m.Name));

    public List<int> getVchSeriesCodesInGroup(int groupCode) => series.Where(m => m.ParentGroupCode == groupCode).OrderBy(m => m.Code).Select(m => m.Code).ToList();

    public List<int> getVchSeriesCodeCol(long groupCode) => getVchSeriesCodesInGroup((int)groupCode);

    public bool seriesExistForVch(long seriesCode, int vchType)
    {
        int code = (int)seriesCode;
        return series.Any(m => m.Code == code && m.Option1 == vchType);
    }

    public DateTime? getLastVchDate() => oDbcontext.Tran1Set.Select(t => t.Date).Max();

    #endregion

    #region Transactions of a master and deleting it

    public bool isTranExistForMaster(int mastCode, int mastType)
    {
        string message = "";
        return isTranExistForMaster(mastCode, mastType, ref message);
    }

    /// <summary>
    /// A voucher names the master (party or material centre of the header, master of a line, or party
    /// of a bill reference; the master's own opening references, voucher code 0, are none); message says so.
    /// </summary>
    public bool isTranExistForMaster(int mastCode, int mastType, ref string message)
    {
        bool used = oDbcontext.Tran1Set.Any(t => t.MasterCode1 == mastCode || t.MasterCode2 == mastCode)
            || oDbcontext.Tran2Set.Any(t => t.MasterCode1 == mastCode || t.MasterCode2 == mastCode)
            || oDbcontext.Tran3Set.Any(t => t.MasterCode1 == mastCode && t.VchCode != 0);
        if (used) message = "Transactions exist for '" + getMasterName(mastCode) + "'.";
        return used;
    }

    public void removeFromHelp1Db(int mastCode)
    {
        foreach (var h in oDbcontext.Help1Set.Where(h => h.Code == mastCode).ToList()) oDbcontext.Help1Set.Remove(h);
        oDbcontext.SaveChanges();
    }

    public void deleteMastFootPrint(int mastCode)
    {
        foreach (var f in oDbcontext.MastFootPrintSet.Where(f => f.MasterCode == mastCode).ToList()) oDbcontext.MastFootPrintSet.Remove(f);
        oDbcontext.SaveChanges();
    }

    public void deleteMastFootPrint(long mastCode) => deleteMastFootPrint((int)mastCode);

    /// <summary>
    /// Deletes the master with its help, foot-print and address rows, its opening balance (Folio1) and opening
    /// references and the whole record its screen kept (account, item, group, bill sundry); refused when vouchers
    /// name it or other masters hang under it.
    /// </summary>
    public bool deleteMasterByCode(int mastCode, ref string errorMsg)
    {
        var m = byCode(mastCode);
        if (m == null)
        {
            errorMsg = "Master not found.";
            return false;
        }
        if (isTranExistForMaster(mastCode, m.MasterType, ref errorMsg)) return false;
        if (oDbcontext.Master1Set.Any(c => c.ParentGroupCode == mastCode))
        {
            errorMsg = "Other masters exist under '" + m.Name + "'.";
            return false;
        }
        string id = mastCode.ToString();
        foreach (var a in oDbcontext.MasterAddressInfoSet.Where(a => a.CMASTERID == id).ToList()) oDbcontext.MasterAddressInfoSet.Remove(a);
        foreach (var h in oDbcontext.Help1Set.Where(h => h.Code == mastCode).ToList()) oDbcontext.Help1Set.Remove(h);
        foreach (var f in oDbcontext.MastFootPrintSet.Where(f => f.MasterCode == mastCode).ToList()) oDbcontext.MastFootPrintSet.Remove(f);
        foreach (var f in oDbcontext.Folio1Set.Where(f => f.Number == mastCode).ToList()) oDbcontext.Folio1Set.Remove(f);
        foreach (var t in oDbcontext.Tran3Set.Where(t => t.MasterCode1 == mastCode && t.VchCode == 0).ToList()) oDbcontext.Tran3Set.Remove(t);
        foreach (var s in oDbcontext.ItemSerialNoSet.Where(s => s.ItemCode == mastCode && s.VoucherCode == 0).ToList()) oDbcontext.ItemSerialNoSet.Remove(s);
        var kept = new short[] { AccountRepository.RECTYPE_ACCOUNT_DTO, ItemRepository.RECTYPE_ITEM_XML, GroupRepository.RECTYPE_GROUP_DTO, BSMastRepository.RECTYPE_BS_DTO, BrokerMastRepository.RECTYPE_BROKER_DETAILS };
        foreach (var c in oDbcontext.ConfigSet.Where(c => c.Code == mastCode && kept.Contains(c.RecType)).ToList()) oDbcontext.ConfigSet.Remove(c);
        oDbcontext.Master1Set.Remove(m);
        oDbcontext.SaveChanges();
        return true;
    }

    #endregion

    #region Groups and account attributes

    /// <summary>
    /// The names of the masters of the (group) master type, e.g. 1 = account groups.
    /// </summary>
    public List<string> updateGrpList(short mastType) => getMasterList(mastType);

    public List<string> updateGrpList(int mastType) => getMasterList(mastType);

    /// <summary>
    /// The group its callers pass (the parameter carries a group code) and every group under it.
    /// </summary>
    public List<int> getGroupCodeList(int mastType)
    {
        var root = byCode(mastType);
        if (root == null) return new List<int>();
        return new List<int> { root.Code }.Concat(getAllChildArr(root.Code, root.MasterType, -1, true)
            .Select(c => (int)c).Where(c => byCode(c)?.MasterType == root.MasterType)).ToList();
    }

    private (ConfigEntity Row, AccountDTO Dto) accountDTO(int code)
    {
        var row = oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == AccountRepository.RECTYPE_ACCOUNT_DTO && c.Code == code);
        return (row, row == null || string.IsNullOrEmpty(row.Value) ? null : JsonConvert.DeserializeObject<AccountDTO>(row.Value));
    }

    /// <summary>
    /// The tax type of the saved account master (AccountDTO.TaxType); 0 when none.
    /// </summary>
    public int getTaxTypeFromAccCode(int accCode) => accountDTO(accCode).Dto?.TaxType ?? 0;

    public int getFilingFrequencyFromPartyCode(long partyCode) => accountDTO((int)partyCode).Dto?.GSTReturnFilingPeriod ?? 0;

    /// <summary>
    /// The saved account masters of the accounts with the GSTIN (the first only unless all).
    /// </summary>
    private void updateAccountsByGstin(string gstin, bool all, System.Action<AccountDTO> change)
    {
        string wanted = key(gstin);
        if (wanted.Length == 0) return;
        var codes = oDbcontext.MasterAddressInfoSet.Where(a => a.CTXREGCODE != null).ToList().Where(a => key(a.CTXREGCODE) == wanted)
            .Select(a => int.TryParse(a.CMASTERID, out int c) ? c : 0).Where(c => c > 0).Distinct().OrderBy(c => c).ToList();
        foreach (int code in all ? codes : codes.Take(1))
        {
            var (row, dto) = accountDTO(code);
            if (row == null || dto == null) continue;
            change(dto);
            row.Value = JsonConvert.SerializeObject(dto);
        }
        oDbcontext.SaveChanges();
    }

    public void UpdateFilingFreqOfGSTIN(string gstin, int filingFreq, bool updateAll = false)
        => updateAccountsByGstin(gstin, updateAll, d => d.GSTReturnFilingPeriod = filingFreq);

    public void UpdateTypeOfDealerInAccMast(string gstin, int dealerType)
        => updateAccountsByGstin(gstin, true, d => d.TypeOfDealer = dealerType);

    #endregion

    #region More lookups

    /// <summary>
    /// The first account (by code) whose saved account master has the tax type; accName gets its
    /// name; 0 when none. The voucher side does not change which account it is.
    /// </summary>
    public long getAccCodeFromTaxType(int taxType, ref string accName, int vchType)
    {
        foreach (var row in oDbcontext.ConfigSet.Where(c => c.RecType == AccountRepository.RECTYPE_ACCOUNT_DTO).OrderBy(c => c.Code).ToList())
        {
            var dto = string.IsNullOrEmpty(row.Value) ? null : JsonConvert.DeserializeObject<AccountDTO>(row.Value);
            var m = dto?.TaxType == taxType ? byCode(row.Code) : null;
            if (m == null || m.MasterType != MC.ACC_MAST) continue;
            accName = m.Name;
            return m.Code;
        }
        return 0;
    }

    public List<long> getAllChildsFromDataBase(long grpCode, bool includeGroups, int mastType) => getAllChildArr(grpCode, (short)mastType, -1, includeGroups);

    /// <summary>
    /// (name, code) of the masters of the type, under grpCode when given and of branch branchCode when
    /// given, by name. The master series group is kept with the masters' saved DTOs, not in Master1, so
    /// seriesGrpCode does not narrow the list.
    /// </summary>
    public List<(string, int)> getMastersNameList(int mastType, int grpCode, int seriesGrpCode = 0, int branchCode = 0)
    {
        var under = grpCode > 0 ? new HashSet<long>(getAllChildArr(grpCode, (short)mastType)) : null;
        return ofType(mastType).Where(m => (under == null || under.Contains(m.Code)) && (branchCode <= 0 || m.BranchCode == branchCode))
            .OrderBy(m => m.Name, StringComparer.OrdinalIgnoreCase).Select(m => (m.Name, m.Code)).ToList();
    }

    #endregion
}
