using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Domain.Entities;
using Newtonsoft.Json;
using VC = Controller.Constants.VoucherConstants;

namespace Infrastructure.Repositories.EF;

/// <summary>
/// Approval of masters and vouchers (frmApproval). An entry is left for approval while its status
/// column (Master1.ApprovalStatus, Tran1.ApprovalStatus) holds ToBeApproved (2); approving sets
/// Approved (1). Who approved or rejected it, when and why is kept as a Config row per entry
/// (RECTYPE_APPROVAL_MASTER / RECTYPE_APPROVAL_VOUCHER, Code = the master or voucher code, Value =
/// JSON); a rejected entry stays ToBeApproved. The authorisation configuration (frmConfigAuthorisation)
/// is one Config row per kind (RECTYPE_AUTHORISATION, Code = 0 masters, 1 vouchers, Value = the rows
/// as JSON); a row's Users are the users who may approve entries of its master type, or of its
/// voucher type and series (series 0 = every series). The master and voucher saves set the status
/// through setApprovalOnSave.
/// </summary>
public partial class MasterServiceRepository
{
    public const short RECTYPE_APPROVAL_MASTER = 180;
    public const short RECTYPE_APPROVAL_VOUCHER = 181;
    public const short RECTYPE_AUTHORISATION = 182;

    private const short TO_BE_APPROVED = (short)Domain.Enums.ApprovalStatus.ToBeApproved;
    private const short APPROVED = (short)Domain.Enums.ApprovalStatus.Approved;
    private const int AUTH_MASTERS = 0;
    private const int AUTH_VOUCHERS = 1;

    private sealed class ApprovalRecord
    {
        public string ApprovedBy;
        public DateTime? ApprovedOn;
        public string Notes;
        public bool Rejected;
        public string RejectedBy;
        public DateTime? RejectedOn;
        public string Reason;
    }

    private Dictionary<int, ApprovalRecord> approvalRecords(short recType)
        => oDbcontext.ConfigSet.Where(c => c.RecType == recType).ToList()
            .ToDictionary(c => c.Code, c => JsonConvert.DeserializeObject<ApprovalRecord>(c.Value ?? "") ?? new ApprovalRecord());

    private void saveApprovalRecord(short recType, int code, ApprovalRecord record)
    {
        var row = oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == recType && c.Code == code);
        if (row == null) oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = recType, Code = code, Value = JsonConvert.SerializeObject(record) });
        else row.Value = JsonConvert.SerializeObject(record);
    }

    private static ApprovalRecord recordOf(Dictionary<int, ApprovalRecord> records, int code)
        => records.TryGetValue(code, out var r) ? r : new ApprovalRecord();

    public bool saveAuthorisationData(List<AuthorisationRowDTO> rows, int authType)
    {
        setSetting(RECTYPE_AUTHORISATION, authType, JsonConvert.SerializeObject(rows ?? new List<AuthorisationRowDTO>()));
        return true;
    }

    public List<AuthorisationRowDTO> loadAuthorisationData(int authType)
    {
        string json = setting(RECTYPE_AUTHORISATION, authType);
        return (string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<List<AuthorisationRowDTO>>(json)) ?? new List<AuthorisationRowDTO>();
    }

    private static bool listsUser(AuthorisationRowDTO row, string userName)
        => row.Users != null && row.Users.Any(u => string.Equals((u ?? "").Trim(), (userName ?? "").Trim(), StringComparison.OrdinalIgnoreCase));

    public bool isUserAuthorisedForMaster(int mastType, string userName, bool isAdmin)
        => isAdmin || loadAuthorisationData(AUTH_MASTERS).Any(r => r.MasterType == mastType && listsUser(r, userName));

    public bool isUserAuthorisedForVoucher(int vchType, int seriesCode, string userName, bool isAdmin)
        => isAdmin || loadAuthorisationData(AUTH_VOUCHERS).Any(r => r.Type == vchType && (r.VchSeriesCode == 0 || r.VchSeriesCode == seriesCode) && listsUser(r, userName));

    /// <summary>Whether any row of the authorisation configuration (masters or vouchers) names the user as an approver.</summary>
    public bool isUserAuthorisedForAnyApproval(string userName)
        => loadAuthorisationData(AUTH_MASTERS).Concat(loadAuthorisationData(AUTH_VOUCHERS)).Any(r => listsUser(r, userName));

    private List<AuthorisationRowDTO> voucherRows(int vchType, long seriesCode)
        => loadAuthorisationData(AUTH_VOUCHERS).Where(r => r.Type == vchType && (r.VchSeriesCode == 0 || r.VchSeriesCode == seriesCode)).ToList();

    /// <summary>
    /// The status an entry gets when the signed-in user (GlobalVars.currUser) saves it: with the
    /// approval feature on (CompSettings.EnableAuthorisation) and a row of the authorisation
    /// configuration for it, Approved when the user is one of the row's approvers or the super user
    /// (a user with no profile counts as one, as on the approval screen), else ToBeApproved; 0
    /// (approval not required) otherwise.
    /// </summary>
    private short statusOnSave(Func<List<AuthorisationRowDTO>> rowsFor)
    {
        var rows = CompSettings.EnableAuthorisation ? rowsFor() : new List<AuthorisationRowDTO>();
        if (rows.Count == 0) return 0;
        return superUser(GlobalVars.currUser) || rows.Any(r => listsUser(r, GlobalVars.currUser)) ? APPROVED : TO_BE_APPROVED;
    }

    /// <summary>The super user, or a user with no profile (as the approval screen counts him).</summary>
    private bool superUser(string userName)
    {
        var profile = new UserRepository(oDbcontext).getUserProfileByUserName(userName, out _);
        return profile == null || profile.isSuperUser;
    }

    /// <summary>
    /// Gives the master being saved the status of the signed-in user's save (see statusOnSave); an
    /// approval or rejection recorded before was of the master as it was, and goes.
    /// </summary>
    public void setApprovalOnSave(Master1Entity master)
    {
        master.ApprovalStatus = statusOnSave(() => loadAuthorisationData(AUTH_MASTERS).Where(r => r.MasterType == master.MasterType).ToList());
        dropApprovalRecord(RECTYPE_APPROVAL_MASTER, master.Code);
    }

    /// <summary>As setApprovalOnSave of a master, for the voucher being saved (its type and series set).</summary>
    public void setApprovalOnSave(Tran1Entity vch)
    {
        vch.ApprovalStatus = statusOnSave(() => voucherRows(vch.VchType ?? 0, vch.VchSeriesCode ?? 0));
        dropApprovalRecord(RECTYPE_APPROVAL_VOUCHER, vch.VchCode);
    }

    private void dropApprovalRecord(short recType, int code)
    {
        var row = oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == recType && c.Code == code);
        if (row != null) oDbcontext.ConfigSet.Remove(row);
    }

    /// <summary>
    /// The voucher's approval status (0 not required, 1 approved, 2 left for approval) and whether
    /// it may be printed, e-mailed or sent by SMS: always, unless it is left for approval, a row of
    /// the authorisation configuration for its type and series restricts that
    /// (RestrictPrintEmailSMS), and the user is not one of its approvers or the super user;
    /// onMessage then hears why.
    /// </summary>
    public (int, bool) resolveVoucherApproval(long vchCode, int vchType, long seriesCode, string userName, Action<string, string> onMessage = null)
    {
        int code = (int)vchCode;
        int status = oDbcontext.Tran1Set.Where(t => t.VchCode == code).Select(t => (int?)t.ApprovalStatus).FirstOrDefault() ?? 0;
        if (status != TO_BE_APPROVED || !voucherRows(vchType, seriesCode).Any(r => r.RestrictPrintEmailSMS)
            || isUserAuthorisedForVoucher(vchType, (int)seriesCode, userName, superUser(userName)))
            return (status, true);
        onMessage?.Invoke("Voucher Approval", "This voucher is pending approval. Printing / Email / SMS is not allowed for unapproved vouchers.");
        return (status, false);
    }

    /// <summary>Whether the company keeps the check list (audit trail) of who added and changed entries.</summary>
    public bool maintainCheckList() => CompSettings.MaintainCheckList;

    public bool masterLeftForApproval(int mastType = 0)
        => oDbcontext.Master1Set.Any(m => m.ApprovalStatus == TO_BE_APPROVED && (mastType == 0 || m.MasterType == mastType));

    public bool vchLeftForApproval(int vchType = 0, long vchCode = 0L)
    {
        int code = (int)vchCode;
        return oDbcontext.Tran1Set.Any(t => t.ApprovalStatus == TO_BE_APPROVED && (vchType == 0 || t.VchType == vchType) && (code == 0 || t.VchCode == code));
    }

    private static ApprovalMasterRowDTO masterRow(Master1Entity m, ApprovalRecord r) => new ApprovalMasterRowDTO
    {
        MasterCode = m.Code, MasterTypeInt = m.MasterType, MasterName = m.Name, AddedBy = m.CreatedBy, AdditionTime = m.CreatedOn,
        ModifiedBy = m.ModifiedBy, ModificationTime = m.ModifiedOn, IsRejected = r.Rejected, RejectedBy = r.RejectedBy,
        RejectionDateTime = r.RejectedOn, RejectionReason = r.Reason
    };

    private ApprovalVoucherRowDTO voucherRow(Tran1Entity t, ApprovalRecord r)
    {
        var lines = oDbcontext.Tran2Set.Where(l => l.VchCode == t.VchCode && l.RecType == VC.T2_ACC_DATA).OrderBy(l => l.SrNo).ToList();
        return new ApprovalVoucherRowDTO
        {
            VchCode = t.VchCode, VchTypeInt = t.VchType ?? 0, VchSeriesCode = t.VchSeriesCode ?? 0, VchDate = t.Date,
            VchType = CommonFnc.vchType2FullName(t.VchType ?? 0), VchSeries = getMasterName(t.VchSeriesCode ?? 0), VchNo = t.VchNo,
            Particulars = getMasterName(t.MasterCode1 ?? 0), Amount = t.VchAmtBaseCur ?? 0, IsRejected = r.Rejected,
            RejectedBy = r.RejectedBy, RejectionDateTime = r.RejectedOn, RejectionReason = r.Reason,
            AccountLines = lines.Select(l => new ApprovalAccountLineDTO { AccountName = getMasterName(l.MasterCode1 ?? 0), Amount = l.Value1 }).ToList()
        };
    }

    /// <summary>
    /// The masters left for approval. The approval screen, the only caller, passes its Include
    /// Rejected choice as the first flag (which the interface names isAdmin) and whether the user is
    /// the super user as includeAll: the super user sees every master, another user those of the
    /// master types he may approve; rejected masters are listed only when asked for.
    /// </summary>
    public List<ApprovalMasterRowDTO> getPendingApprovalMasters(bool includeRejected, string userName, bool includeAll)
    {
        var records = approvalRecords(RECTYPE_APPROVAL_MASTER);
        return oDbcontext.Master1Set.Where(m => m.ApprovalStatus == TO_BE_APPROVED).OrderBy(m => m.MasterType).ThenBy(m => m.Name).ToList()
            .Where(m => (includeRejected || !recordOf(records, m.Code).Rejected) && isUserAuthorisedForMaster(m.MasterType, userName, includeAll))
            .Select(m => masterRow(m, recordOf(records, m.Code))).ToList();
    }

    /// <summary>
    /// The vouchers of the type and series (0 = all) dated in the range that are left for approval;
    /// the flags as in getPendingApprovalMasters.
    /// </summary>
    public List<ApprovalVoucherRowDTO> getPendingApprovalVouchers(int vchType, int seriesCode, DateTime fromDate, DateTime toDate, bool includeRejected, string userName, bool includeAll)
    {
        var records = approvalRecords(RECTYPE_APPROVAL_VOUCHER);
        return oDbcontext.Tran1Set.Where(t => t.ApprovalStatus == TO_BE_APPROVED).ToList()
            .Where(t => (vchType == 0 || t.VchType == vchType) && (seriesCode == 0 || t.VchSeriesCode == seriesCode)
                && t.Date >= fromDate.Date && t.Date <= toDate && (includeRejected || !recordOf(records, t.VchCode).Rejected)
                && isUserAuthorisedForVoucher(t.VchType ?? 0, t.VchSeriesCode ?? 0, userName, includeAll))
            .OrderBy(t => t.Date).ThenBy(t => t.VchCode).Select(t => voucherRow(t, recordOf(records, t.VchCode))).ToList();
    }

    /// <summary>
    /// The rejected masters to be reworked by the user: those he added, or whose adder is not
    /// recorded; with includeAll (the super user) every rejected master.
    /// </summary>
    public List<ApprovalMasterRowDTO> getRejectedForUserMasters(string userName, bool includeAll)
    {
        var records = approvalRecords(RECTYPE_APPROVAL_MASTER);
        return oDbcontext.Master1Set.Where(m => m.ApprovalStatus == TO_BE_APPROVED).OrderBy(m => m.MasterType).ThenBy(m => m.Name).ToList()
            .Where(m => recordOf(records, m.Code).Rejected && (includeAll || string.IsNullOrWhiteSpace(m.CreatedBy)
                || string.Equals(m.CreatedBy.Trim(), (userName ?? "").Trim(), StringComparison.OrdinalIgnoreCase)))
            .Select(m => masterRow(m, recordOf(records, m.Code))).ToList();
    }

    /// <summary>
    /// The rejected vouchers of the type and series (0 = all), with applyDate only those rejected in
    /// the range. The voucher tables record no adder, so every rejected voucher is listed.
    /// </summary>
    public List<ApprovalVoucherRowDTO> getRejectedForUserVouchers(int vchType, int seriesCode, bool applyDate, DateTime fromDate, DateTime toDate, string userName, bool includeAll)
    {
        var records = approvalRecords(RECTYPE_APPROVAL_VOUCHER);
        return oDbcontext.Tran1Set.Where(t => t.ApprovalStatus == TO_BE_APPROVED).ToList()
            .Where(t => (vchType == 0 || t.VchType == vchType) && (seriesCode == 0 || t.VchSeriesCode == seriesCode))
            .Select(t => (t, r: recordOf(records, t.VchCode)))
            .Where(x => x.r.Rejected && (!applyDate || x.r.RejectedOn >= fromDate.Date && x.r.RejectedOn <= toDate))
            .OrderBy(x => x.t.Date).ThenBy(x => x.t.VchCode).Select(x => voucherRow(x.t, x.r)).ToList();
    }

    /// <summary>Approves the masters left for approval among codes; the count approved.</summary>
    public int approveMasters(IEnumerable<int> codes, string userName, string notes)
    {
        var records = approvalRecords(RECTYPE_APPROVAL_MASTER);
        int count = 0;
        foreach (int code in (codes ?? Enumerable.Empty<int>()).Distinct())
        {
            var m = oDbcontext.Master1Set.FirstOrDefault(x => x.Code == code && x.ApprovalStatus == TO_BE_APPROVED);
            if (m == null) continue;
            m.ApprovalStatus = APPROVED;
            m.IsApproved = true;
            m.ApprovedBy = userName;
            m.ApprovedOn = DateTime.Now;
            m.ApprovalRemarks = notes;
            saveApprovalRecord(RECTYPE_APPROVAL_MASTER, code, new ApprovalRecord { ApprovedBy = userName, ApprovedOn = m.ApprovedOn, Notes = notes });
            count++;
        }
        oDbcontext.SaveChanges();
        return count;
    }

    /// <summary>Approves the vouchers left for approval among codes; the count approved.</summary>
    public int approveVouchers(IEnumerable<int> codes, string userName, string notes)
    {
        int count = 0;
        foreach (int code in (codes ?? Enumerable.Empty<int>()).Distinct())
        {
            var t = oDbcontext.Tran1Set.FirstOrDefault(x => x.VchCode == code && x.ApprovalStatus == TO_BE_APPROVED);
            if (t == null) continue;
            t.ApprovalStatus = APPROVED;
            saveApprovalRecord(RECTYPE_APPROVAL_VOUCHER, code, new ApprovalRecord { ApprovedBy = userName, ApprovedOn = DateTime.Now, Notes = notes });
            count++;
        }
        oDbcontext.SaveChanges();
        return count;
    }

    /// <summary>Rejects the masters left for approval among codes (they stay left); the count rejected.</summary>
    public int rejectMasters(IEnumerable<int> codes, string userName, string reason)
        => reject(RECTYPE_APPROVAL_MASTER, (codes ?? Enumerable.Empty<int>()).Distinct()
            .Where(c => oDbcontext.Master1Set.Any(m => m.Code == c && m.ApprovalStatus == TO_BE_APPROVED)).ToList(), userName, reason);

    /// <summary>Rejects the vouchers left for approval among codes (they stay left); the count rejected.</summary>
    public int rejectVouchers(IEnumerable<int> codes, string userName, string reason)
        => reject(RECTYPE_APPROVAL_VOUCHER, (codes ?? Enumerable.Empty<int>()).Distinct()
            .Where(c => oDbcontext.Tran1Set.Any(t => t.VchCode == c && t.ApprovalStatus == TO_BE_APPROVED)).ToList(), userName, reason);

    private int reject(short recType, List<int> codes, string userName, string reason)
    {
        foreach (int code in codes)
            saveApprovalRecord(recType, code, new ApprovalRecord { Rejected = true, RejectedBy = userName, RejectedOn = DateTime.Now, Reason = reason });
        oDbcontext.SaveChanges();
        return codes.Count;
    }
}
