/*
 * Holds a branch group id, a selected web id, three independent sync-right flags and two lists of
 * SyncRightDTO, each behind a plain property with no checks.
 */
using System.Collections.Generic;

namespace Controller.DTOs
{
public class BranchMasterState
{
long groupId;
public long GroupId { get { return this.groupId; } set { this.groupId = value; } }
/// <summary>
/// selectedWebId is backed by the field webId; callers reach it only by the property name.
/// </summary>
long webId;
public long selectedWebId { get { return this.webId; } set { this.webId = value; } }
bool viewSyncRight;
public bool ViewSyncRight { get { return this.viewSyncRight; } set { this.viewSyncRight = value; } }
bool editSyncRight;
public bool EditSyncRight { get { return this.editSyncRight; } set { this.editSyncRight = value; } }
bool saveSyncRight;
public bool SaveSyncRight { get { return this.saveSyncRight; } set { this.saveSyncRight = value; } }
/// <summary>
/// lstSyncRights and IpDomainList share the element type SyncRightDTO but are separate lists, and
/// each is null until set.
/// </summary>
System.Collections.Generic.List<SyncRightDTO> syncRights;
public System.Collections.Generic.List<SyncRightDTO> lstSyncRights { get { return this.syncRights; } set { this.syncRights = value; } }
System.Collections.Generic.List<SyncRightDTO> ipDomainList;
public System.Collections.Generic.List<SyncRightDTO> IpDomainList { get { return this.ipDomainList; } set { this.ipDomainList = value; } }
}
}
