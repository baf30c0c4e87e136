/*
 * Holds one row of cancellation reference data with its transaction and invoice codes and two
 * weights, each a plain property over one field.
 */
using System;

namespace Controller.DTOs
{
public class CancelRefSendRowDTO
{
int sno;
public int SNO { get { return this.sno; } set { this.sno = value; } }
/// <summary>
/// TRANTYPE, INVGROUP and INVTYPE are shorts, limited to -32768 to 32767, while CCDataDTO keeps
/// TRANTYPE and INVTYPE as int, so copying from there needs an explicit cast.
/// </summary>
short tranType;
public short TRANTYPE { get { return this.tranType; } set { this.tranType = value; } }
short invGroup;
public short INVGROUP { get { return this.invGroup; } set { this.invGroup = value; } }
short invType;
public short INVTYPE { get { return this.invType; } set { this.invType = value; } }
/// <summary>
/// TRANDATE and CANCELREFDATE are nullable, and null means no date. Reading .Value on null throws
/// InvalidOperationException, so check HasValue first.
/// </summary>
DateTime? tranDate;
public DateTime? TRANDATE { get { return this.tranDate; } set { this.tranDate = value; } }
string cancelRefNo;
public string CANCELREFNO { get { return this.cancelRefNo; } set { this.cancelRefNo = value; } }
DateTime? cancelRefDate;
public DateTime? CANCELREFDATE { get { return this.cancelRefDate; } set { this.cancelRefDate = value; } }
string invRef;
public string INVREF { get { return this.invRef; } set { this.invRef = value; } }
string invNo;
public string INVNO { get { return this.invNo; } set { this.invNo = value; } }
double gWt;
public double G_WT { get { return this.gWt; } set { this.gWt = value; } }
double ftWt;
public double FT_WT { get { return this.ftWt; } set { this.ftWt = value; } }
}
}
