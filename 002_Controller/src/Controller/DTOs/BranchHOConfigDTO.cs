/*
 * Carries a branch group's head-office settings: id, name, number, two stamps, a lock flag,
 * selected group ids, CC employee names and a nested HoBoSyncConfigDTO. Each property reads and
 * writes one field with no checks, and unset references read as null.
 */
using System.Collections.Generic;

namespace Controller.DTOs
{
public partial class BranchHOConfigDTO
{
/// <summary>
/// BRANCHGID is a long here but a double on BranchDTO, so copying into BranchDTO is implicit, while
/// copying back needs an explicit cast that drops any fraction.
/// </summary>
long branchGroupId;
public long BRANCHGID { get { return this.branchGroupId; } set { this.branchGroupId = value; } }
string branchGroupDesc;
public string BRANCHGDESC { get { return this.branchGroupDesc; } set { this.branchGroupDesc = value; } }
string branchGroupName;
public string BRANCHGNAME { get { return this.branchGroupName; } set { this.branchGroupName = value; } }
int branchGroupNo;
public int BRANCHGGNO { get { return this.branchGroupNo; } set { this.branchGroupNo = value; } }
long empStamp;
public long EMPSTAMP { get { return this.empStamp; } set { this.empStamp = value; } }
bool isLock;
public bool ISLOCK { get { return this.isLock; } set { this.isLock = value; } }
long hoTotalStamp;
public long HOTOTALSTAMP { get { return this.hoTotalStamp; } set { this.hoTotalStamp = value; } }
string hoTotalTag;
public string HOTOTALTAG { get { return this.hoTotalTag; } set { this.hoTotalTag = value; } }
System.Collections.Generic.List<long> selectedBranchGroupIds;
public System.Collections.Generic.List<long> SELECTEDBrGroupId { get { return this.selectedBranchGroupIds; } set { this.selectedBranchGroupIds = value; } }
System.Collections.Generic.List<string> ccEmpNames;
public System.Collections.Generic.List<string> CCEMPNAMES { get { return this.ccEmpNames; } set { this.ccEmpNames = value; } }
/// <summary>
/// HOBOSYNCCONFIG holds a reference and is null until set, so callers must check it before reading
/// through it.
/// </summary>
HoBoSyncConfigDTO hoBoSyncConfig;
public HoBoSyncConfigDTO HOBOSYNCCONFIG { get { return this.hoBoSyncConfig; } set { this.hoBoSyncConfig = value; } }
}
}
