/*
 * Holds series and transfer flags together with an old serial number and an issue group, each a
 * plain property over one field.
 */
namespace Controller.DTOs
{
public class BranchSeriesGrpTagDTO
{
/// <summary>
/// The property multibrnhd is backed by multiBranch and bounOldSno by oldSno; callers use the
/// property spellings.
/// </summary>
bool multiBranch;
public bool multibrnhd { get { return this.multiBranch; } set { this.multiBranch = value; } }
long oldSno;
public long bounOldSno { get { return this.oldSno; } set { this.oldSno = value; } }
bool ibtStockTransfer;
public bool IBTStockTransfer { get { return this.ibtStockTransfer; } set { this.ibtStockTransfer = value; } }
bool multipleBranchIbt;
public bool MultipleBrIBT { get { return this.multipleBranchIbt; } set { this.multipleBranchIbt = value; } }
long issueGroup;
public long ISSUEGROUP { get { return this.issueGroup; } set { this.issueGroup = value; } }
bool allowModify;
public bool ALLOWMODIFY { get { return this.allowModify; } set { this.allowModify = value; } }
}
}
