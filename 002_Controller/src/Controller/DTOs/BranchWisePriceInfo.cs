/*
 * Holds one line of branch-wise sale and cost figures, together with the invoice, branch and
 * transaction identifiers that go with it. Every amount, weight and count is a plain double with
 * no check or calculation, so LineTotal, Amount and ItemTotal are stored as given and never
 * derived from the other fields here.
 */
using System;

namespace Controller.DTOs
{
public partial class BranchWisePriceInfo
{
string subItemName;
public string SubItemName { get { return this.subItemName; } set { this.subItemName = value; } }
/// <summary>
/// MapDate is a DateTime, not nullable, so an unset value reads as DateTime.MinValue rather than
/// null; callers that treat a missing date specially must compare against that.
/// </summary>
DateTime mapDate;
public DateTime MapDate { get { return this.mapDate; } set { this.mapDate = value; } }
/// <summary>
/// As binary doubles, weights and amounts carry rounding: 0.1 + 0.2 gives 0.30000000000000004, so
/// totals built from these fields can differ from hand-worked sums in the last digits.
/// </summary>
double weight;
public double Weight { get { return this.weight; } set { this.weight = value; } }
double discAmt;
public double Discamt { get { return this.discAmt; } set { this.discAmt = value; } }
double mcAmount;
public double MCAmount { get { return this.mcAmount; } set { this.mcAmount = value; } }
double otherCharges;
public double Othercharges { get { return this.otherCharges; } set { this.otherCharges = value; } }
double billDiscAmt;
public double BillDiscAmt { get { return this.billDiscAmt; } set { this.billDiscAmt = value; } }
double lineTotal;
public double LineTotal { get { return this.lineTotal; } set { this.lineTotal = value; } }
double amount;
public double Amount { get { return this.amount; } set { this.amount = value; } }
double itemTotal;
public double ItemTotal { get { return this.itemTotal; } set { this.itemTotal = value; } }
double wapPurCost;
public double WAPPURCOST { get { return this.wapPurCost; } set { this.wapPurCost = value; } }
double waCost;
public double WACOST { get { return this.waCost; } set { this.waCost = value; } }
double discWt;
public double DiscWt { get { return this.discWt; } set { this.discWt = value; } }
double oldMetalWt;
public double OldMetalWt { get { return this.oldMetalWt; } set { this.oldMetalWt = value; } }
double stoneWeight;
public double StoneWeight { get { return this.stoneWeight; } set { this.stoneWeight = value; } }
/// <summary>
/// Pieces is a double, so a fractional count is accepted.
/// </summary>
double pieces;
public double Pieces { get { return this.pieces; } set { this.pieces = value; } }
string randomNo;
public string RandomNo { get { return this.randomNo; } set { this.randomNo = value; } }
string invNo;
public string InvNo { get { return this.invNo; } set { this.invNo = value; } }
string branchName;
public string BranchName { get { return this.branchName; } set { this.branchName = value; } }
string priorities;
public string Priorities { get { return this.priorities; } set { this.priorities = value; } }
bool isCancelled;
public bool IsCancelled { get { return this.isCancelled; } set { this.isCancelled = value; } }
bool tagSale;
public bool TAGSALE { get { return this.tagSale; } set { this.tagSale = value; } }
bool wpColor;
public bool WPColor { get { return this.wpColor; } set { this.wpColor = value; } }
/// <summary>
/// Trantype is an int here, while CancelRefSendRowDTO keeps TRANTYPE as a short, so values above
/// 32767 do not fit there.
/// </summary>
int tranType;
public int Trantype { get { return this.tranType; } set { this.tranType = value; } }
long tranNo;
public long Tranno { get { return this.tranNo; } set { this.tranNo = value; } }
long vchCode;
public long VchCode { get { return this.vchCode; } set { this.vchCode = value; } }
}
}
