/*
 * Holds one opening balance: a year id and currency details as strings, the balance as a double,
 * and two long ids, with no checks.
 */
namespace Controller.DTOs
{
public partial class CCOpBalDTO
{
string finYearId;
public string FINYEARID { get { return this.finYearId; } set { this.finYearId = value; } }
long ccOpId;
public long CCOPID { get { return this.ccOpId; } set { this.ccOpId = value; } }
string currencyCode;
public string CURRENCYCODE { get { return this.currencyCode; } set { this.currencyCode = value; } }
string currencyType;
public string CURRENCYTYPE { get { return this.currencyType; } set { this.currencyType = value; } }
/// <summary>
/// OPBAL has no sign rule, so negative balances are stored as given.
/// </summary>
double opBal;
public double OPBAL { get { return this.opBal; } set { this.opBal = value; } }
long docId;
public long DOCID { get { return this.docId; } set { this.docId = value; } }
}
}
