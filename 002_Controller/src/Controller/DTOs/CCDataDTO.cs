/*
 * Holds one row of invoice, cashier, amount and cheque data, each a plain property over one field
 * with no checks.
 */
using System;

namespace Controller.DTOs
{
public partial class CCDataDTO
{
/// <summary>
/// DELDATE is a non-nullable DateTime, so an unset date reads as DateTime.MinValue, not null.
/// </summary>
DateTime delDate;
public DateTime DELDATE { get { return this.delDate; } set { this.delDate = value; } }
int invType;
public int INVTYPE { get { return this.invType; } set { this.invType = value; } }
string invNo;
public string INVNO { get { return this.invNo; } set { this.invNo = value; } }
int tranType;
public int TRANTYPE { get { return this.tranType; } set { this.tranType = value; } }
string empStatus;
public string EMPSTATUS { get { return this.empStatus; } set { this.empStatus = value; } }
string cashierName;
public string CASHIERNAME { get { return this.cashierName; } set { this.cashierName = value; } }
double amount;
public double AMOUNT { get { return this.amount; } set { this.amount = value; } }
string chqDetails;
public string CHQDETAILS { get { return this.chqDetails; } set { this.chqDetails = value; } }
string planCode;
public string PLANCODE { get { return this.planCode; } set { this.planCode = value; } }
int invCtrlType;
public int INVCTRLTYPE { get { return this.invCtrlType; } set { this.invCtrlType = value; } }
/// <summary>
/// METALCHARGES and METALCALTYPE are longs: a double assigned through an explicit cast loses its
/// fraction, so 12.9 becomes 12, while AMOUNT keeps fractions as a double.
/// </summary>
long metalCharges;
public long METALCHARGES { get { return this.metalCharges; } set { this.metalCharges = value; } }
long metalCalType;
public long METALCALTYPE { get { return this.metalCalType; } set { this.metalCalType = value; } }
/// <summary>
/// CHQID is a long and CHQNO a separate string; neither is derived from the other.
/// </summary>
long chqId;
public long CHQID { get { return this.chqId; } set { this.chqId = value; } }
string chqNo;
public string CHQNO { get { return this.chqNo; } set { this.chqNo = value; } }
long chqOpId;
public long CHQOPID { get { return this.chqOpId; } set { this.chqOpId = value; } }
}
}
