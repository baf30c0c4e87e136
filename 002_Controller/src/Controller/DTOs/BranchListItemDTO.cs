/*
 * Holds one row for a branch list: an id, a name, and the CC employee names as one string rather
 * than the List<string> that BranchDTO uses.
 */
namespace Controller.DTOs
{
public class BranchListItemDTO
{
long bid;
public long Bid { get { return this.bid; } set { this.bid = value; } }
string branchName;
public string BranchName { get { return this.branchName; } set { this.branchName = value; } }
string ccEmpNames;
public string CCEMPNAMES { get { return this.ccEmpNames; } set { this.ccEmpNames = value; } }
}
}
