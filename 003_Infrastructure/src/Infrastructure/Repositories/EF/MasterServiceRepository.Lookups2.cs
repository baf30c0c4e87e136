using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Domain.Entities;
using Newtonsoft.Json;
using MC = Controller.Constants.MasterConstants;
using MH = Controller.Helpers.MasterHelper;
using TAX = Controller.Constants.TAX_TYPE;
using VC = Controller.Constants.VoucherConstants;

namespace Infrastructure.Repositories.EF;

/// <summary>
/// More master lookups over Master1 and the rows hung on it: a master is deactivated when its
/// RecordStatus is DEACTIVATE_MASTER; the multiple aliases of an account or item are those of the
/// AccountDTO / ItemDTO its master screen saved; a voucher belongs to the branch whose voucher series
/// group (getVchSeriesGrpCodeForBranch) holds its series, a master series group to the branch in its
/// BranchCode; a unit conversion is a master of the conversion type linking the two units in
/// LinkCode1 and LinkCode2; Schedule III tags are I20 (balance sheet) and I21 (profit and loss).
/// </summary>
public partial class MasterServiceRepository
{
    private ILookup<int, Master1Entity> childrenByParent()
        => oDbcontext.Master1Set.Where(m => m.ParentGroupCode != null).ToList().ToLookup(m => m.ParentGroupCode.Value);

    /// <summary>The masters under the group, of any type (sub-groups only with includeGroups).</summary>
    private List<long> descendants(long grpCode, bool includeGroups, bool directOnly = false)
    {
        var children = childrenByParent();
        var result = new List<long>();
        var seen = new HashSet<int> { (int)grpCode };
        var current = new List<int> { (int)grpCode };
        for (int depth = 0; current.Count > 0 && depth < MAX_GROUP_DEPTH; depth++)
        {
            var next = new List<int>();
            foreach (var child in current.SelectMany(g => children[g]).Where(c => seen.Add(c.Code)))
            {
                bool isGroup = children[child.Code].Any();
                if (!isGroup || includeGroups) result.Add(child.Code);
                if (isGroup && !directOnly) next.Add(child.Code);
            }
            current = next;
        }
        return result;
    }

    /// <summary>Whether a master is one of the groups or lies under one of them.</summary>
    internal Func<int, bool> underAny(params int[] groups)
    {
        var parents = oDbcontext.Master1Set.Select(m => new { m.Code, m.ParentGroupCode }).ToList().ToDictionary(m => m.Code, m => m.ParentGroupCode);
        return code =>
        {
            var seen = new HashSet<int>();
            for (int? c = code; c.HasValue && seen.Add(c.Value); c = parents.TryGetValue(c.Value, out int? p) ? p : null)
                if (groups.Contains(c.Value)) return true;
            return false;
        };
    }

    public void deleteFromHelp2(int recType1, int recType2, long recType3, string name)
    {
        foreach (var h in oDbcontext.Help2Set.Where(h => h.RecType1 == recType1 && h.RecType2 == recType2 && h.RecType3 == recType3).ToList()
                     .Where(h => key(h.Name) == key(name)).ToList())
            oDbcontext.Help2Set.Remove(h);
        oDbcontext.SaveChanges();
    }

    public string IsTin_GSTAlreadyExist(string tinOrGstin, bool isGstin, long mastCode)
        => new AccountRepository(oDbcontext).IsTin_GSTAlreadyExist(tinOrGstin, isGstin, mastCode);

    #region Multiple aliases

    private List<(int Code, AccountDTO Dto)> accountDtos()
        => oDbcontext.ConfigSet.Where(c => c.RecType == AccountRepository.RECTYPE_ACCOUNT_DTO).ToList()
            .Select(c => (c.Code, string.IsNullOrEmpty(c.Value) ? null : JsonConvert.DeserializeObject<AccountDTO>(c.Value))).Where(x => x.Item2 != null).ToList();

    private static bool hasAlias(MultipleAlias a, string alias)
        => a != null && !string.IsNullOrWhiteSpace(alias) && (key(a.AliasName) == key(alias) || key(a.Alias) == key(alias));

    private MultipleAlias accountAlias(long accCode, string alias)
        => accountDtos().Where(x => x.Code == accCode).SelectMany(x => x.Dto.MultipleAccAlias ?? new List<MultipleAlias>()).FirstOrDefault(a => hasAlias(a, alias));

    public bool checkIfMultipleAliasExistsForGivenAcc(long mastCode, string alias) => accountAlias(mastCode, alias) != null;

    public AddressDTO getDetailsFromMultipleAliasofAccount(long accCode, string alias) => accountAlias(accCode, alias);

    /// <summary>
    /// The account (mastType 2) or item (6) that has the alias among its multiple aliases; 0 and ""
    /// when none has.
    /// </summary>
    public long masterMultipleAlias2CodeIfExist(string alias, int mastType, out string name)
    {
        name = "";
        if (string.IsNullOrWhiteSpace(alias)) return 0;
        var owners = (mastType == MC.ITEM_MAST ? itemDtos().Select(x => (x.Code, x.Dto.MultipleItemAliases))
                : mastType == MC.ACC_MAST ? accountDtos().Select(x => (x.Code, x.Dto.MultipleAccAlias)) : Enumerable.Empty<(int, List<MultipleAlias>)>())
            .Where(x => (x.Item2 ?? new List<MultipleAlias>()).Any(a => hasAlias(a, alias))).Select(x => x.Item1).OrderBy(c => c);
        var owner = owners.Select(c => byCode(c)).FirstOrDefault(m => m != null);
        if (owner == null) return 0;
        name = owner.Name;
        return owner.Code;
    }

    #endregion

    #region Balances by branch

    /// <summary>
    /// The account's balance on the date in the branches (negative = debit): its lines in the vouchers
    /// of the series of the branches' voucher series groups, voucher vchCode left out, unapproved
    /// lines too with includeAll. The company model keeps no opening balance by branch; with no branch
    /// (0) it is the company's balance with the opening.
    /// </summary>
    public double getAccClosingBalForBranchTransBal(int mastCode, DateTime date, bool includeAll, long vchCode, List<int> branchCodes)
    {
        var branches = (branchCodes ?? new List<int>()).Where(b => b != 0).ToList();
        if (branches.Count == 0) return new InvoiceRepository(oDbcontext).getAccountBalance(mastCode, date, vchCode);
        var series = new HashSet<int>(branches.Select(b => (int)getVchSeriesGrpCodeForBranch(b)).Where(g => g > 0).SelectMany(getVchSeriesCodesInGroup));
        int excl = (int)vchCode;
        DateTime dayAfter = date.Date.AddDays(1);
        return -oDbcontext.Tran2Set.Where(t => (t.RecType == VC.T2_ACC_DATA || includeAll && t.RecType == VC.T2_ACC_DATA_UNAPPROVED)
                && t.MasterCode1 == mastCode && t.Date < dayAfter && t.VchCode != excl).ToList()
            .Where(t => series.Contains(t.VchSeriesCode)).Sum(t => t.Value1);
    }

    /// <summary>A sub-ledger account is an account master: its balance as any account's.</summary>
    public double getSubAccClosingBalForBranchTransBal(int mastCode, DateTime date, bool includeAll, List<int> branchCodes)
        => getAccClosingBalForBranchTransBal(mastCode, date, includeAll, 0, branchCodes);

    #endregion

    #region Groups and lists

    public List<long> getAllChildsInGrpCol(long grpCode, bool includeGroups, List<string> grpList) => descendants(grpCode, includeGroups);

    public List<string> getAllMCNames() => getMasterList(MC.MC_MAST);

    /// <summary>
    /// The masters of the type under the group (every one of the type when grpCode is 0), by code.
    /// The master series group is kept with the masters' saved DTOs, so seriesGrpCode does not narrow
    /// the list (as getMastersNameList).
    /// </summary>
    public List<long> getAllMasterCode(int mastType, long grpCode, long seriesGrpCode = 0L, bool includeGroups = false)
        => grpCode > 0 ? getAllChildArr(grpCode, (short)mastType, -1, includeGroups)
            : ofType(mastType).Select(m => (long)m.Code).OrderBy(c => c).ToList();

    public List<string> getNonPartyGroupNames(int mastType)
    {
        var party = underAny(MH.GRP_SUNDRY_DEBTORS, MH.GRP_SUNDRY_CREDITORS);
        return ofType(mastType).Where(m => !party(m.Code)).Select(m => m.Name).OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToList();
    }

    /// <summary>The accounts under Sundry Debtors/Creditors, Cash-in-Hand, Bank Accounts and Bank O/D.</summary>
    public List<long> getPartyCashBankCol()
    {
        var partyCashBank = underAny(MH.GRP_SUNDRY_DEBTORS, MH.GRP_SUNDRY_CREDITORS, MH.GRP_CASH, MH.GRP_BANK, MH.GRP_BANK_OD);
        return ofType(MC.ACC_MAST).Where(m => partyCashBank(m.Code)).Select(m => (long)m.Code).OrderBy(c => c).ToList();
    }

    /// <summary>The accounts whose saved account master has a GST head as tax type, by name.</summary>
    public List<VchSeriesIDDTO> getGSTINDIAAccList()
    {
        var heads = new[] { TAX.SGST_TYPE, TAX.CGST_TYPE, TAX.IGST_TYPE, TAX.CESS_ON_GST_TYPE, TAX.ADDL_CESS_ON_GST_TYPE, TAX.CESS_STATE_TYPE };
        return accountDtos().Where(x => heads.Contains(x.Dto.TaxType)).Select(x => byCode(x.Code)).Where(m => m != null && m.MasterType == MC.ACC_MAST)
            .OrderBy(m => m.Name, StringComparer.OrdinalIgnoreCase).Select(m => new VchSeriesIDDTO { TmpCode = m.Code, tmpMasterName = m.Name }).ToList();
    }

    public long getMastSeriesGrpCodeForBranch(long branchCode)
    {
        int branch = (int)branchCode;
        return oDbcontext.Master1Set.Where(m => m.MasterType == MC.MAST_SERIES_GRP_MAST && m.BranchCode == branch).Select(m => (int?)m.Code).Min() ?? 0;
    }

    #endregion

    #region Masters

    /// <summary>The discount structure master as DSMastService reads it; null when there is none.</summary>
    public DSMastDTO getDiscStructure(long structCode)
    {
        var m = byCode(structCode);
        return m == null ? null : new DSMastDTO
        {
            Name = m.Name, TmpCode = m.Code, DSType = m.Option1 ?? 0, NoOfDisc = m.Option2 ?? 0, CalculateDiscOnAmt = m.Flag1 ?? false,
            AccinMatIssue = m.Flag2 ?? false, AccInMatRcpt = m.Flag3 ?? false, AccInStkTransfer = m.Flag4 ?? false,
            DSNatures = string.IsNullOrWhiteSpace(m.Notes1) ? new List<DSMastDTO.DSNature>() : JsonConvert.DeserializeObject<List<DSMastDTO.DSNature>>(m.Notes1)
        };
    }

    public bool getMasterDeactiveStatus(long mastCode) => byCode(mastCode)?.RecordStatus == MC.DEACTIVATE_MASTER;

    public void setDeactiveMaster(long mastCode, bool deactive)
    {
        var m = byCode(mastCode);
        if (m == null) return;
        m.RecordStatus = deactive ? (short?)MC.DEACTIVATE_MASTER : null;
        Infrastructure.Repositories.EF.Helpers.Help1Store.Keep(oDbcontext, m);
        oDbcontext.SaveChanges();
    }

    /// <summary>A voucher has sub-ledger lines of the account (as sub-ledger or as its ledger).</summary>
    public bool ifTranExistForSL(int mastCode, out string message)
    {
        bool used = oDbcontext.Tran2Set.Any(t => (t.RecType == VC.T2_SUB_ACC_DATA || t.RecType == VC.T2_SUB_ACC_DATA_UNAPPROVED || t.RecType == VC.T2_SUB_ACC_DATA_PDC)
            && (t.MasterCode1 == mastCode || t.MasterCode2 == mastCode));
        message = used ? "Sub-ledger transactions exist for '" + getMasterName(mastCode) + "'." : "";
        return used;
    }

    public bool ifUnitConExist(long itemCode, long unitCode, int conType)
    {
        int a = (int)itemCode, b = (int)unitCode;
        return oDbcontext.Master1Set.Any(m => m.MasterType == conType && (m.LinkCode1 == a && m.LinkCode2 == b || m.LinkCode1 == b && m.LinkCode2 == a));
    }

    public DateTime? getLastPDCVchDate()
        => oDbcontext.Tran2Set.Where(t => t.RecType == VC.T2_ACC_DATA_PDC || t.RecType == VC.T2_SUB_ACC_DATA_PDC).Select(t => (DateTime?)t.Date).Max();

    /// <summary>
    /// Tags the accounts and account groups under the group with the Schedule III heads: the direct
    /// ones only when the first argument (the group screen's choice) is 2, else all; untagged ones
    /// only unless overwriteExisting; clearTagging removes the tags.
    /// </summary>
    public bool updateSchedule3TaggingToAllChilds(int mode, long grpCode, int headCode, int subHeadCode, bool overwriteExisting = false, bool clearTagging = false)
    {
        if (byCode(grpCode) == null) return false;
        foreach (var m in descendants(grpCode, true, mode == 2).Select(c => byCode(c)).Where(m => m != null && (m.MasterType == MC.ACC_MAST || m.MasterType == MC.AGRP_MAST)))
        {
            if (clearTagging)
            {
                m.I20 = null;
                m.I21 = null;
                continue;
            }
            if (headCode > 0 && (overwriteExisting || (m.I20 ?? 0) == 0)) m.I20 = headCode;
            if (subHeadCode > 0 && (overwriteExisting || (m.I21 ?? 0) == 0)) m.I21 = subHeadCode;
        }
        oDbcontext.SaveChanges();
        return true;
    }

    #endregion
}
