/*
 * Holds one branch's name, id, group id and session id, plus a sync-required flag that is false
 * until set; the strings start null.
 */
namespace Controller.DTOs
{
public class BranchSyncLoadDTO
{
string branchName;
public string BranchName { get { return this.branchName; } set { this.branchName = value; } }
bool isSyncRequired;
public bool IsSyncRequired { get { return this.isSyncRequired; } set { this.isSyncRequired = value; } }
long branchId;
public long BranchId { get { return this.branchId; } set { this.branchId = value; } }
string sessionId;
public string SessionId { get { return this.sessionId; } set { this.sessionId = value; } }
long groupId;
public long GroupId { get { return this.groupId; } set { this.groupId = value; } }
}
}
