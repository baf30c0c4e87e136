/*
 * Holds one CCMast record with its group, code, parent code, contact details, selection flags, a
 * nested address, a list of CCOpBalDTO balances and approval details, all as plain properties with
 * no checks.
 */
using System.Collections.Generic;
using Domain;

namespace Controller.DTOs
{
public partial class CCMastDTO
{
/// <summary>
/// CCGROUP is a short, CCCODE an int and CCPARENTCODE a string, so matching a record to its parent
/// means converting between the int code and the string; nothing here does that.
/// </summary>
short ccGroup;
public short CCGROUP { get { return this.ccGroup; } set { this.ccGroup = value; } }
int ccCode;
public int CCCODE { get { return this.ccCode; } set { this.ccCode = value; } }
string ccName;
public string CCNAME { get { return this.ccName; } set { this.ccName = value; } }
string ccParentCode;
public string CCPARENTCODE { get { return this.ccParentCode; } set { this.ccParentCode = value; } }
string mobile;
public string MOBILE { get { return this.mobile; } set { this.mobile = value; } }
string email;
public string EMAIL { get { return this.email; } set { this.email = value; } }
double discPerc;
public double DISCPERC { get { return this.discPerc; } set { this.discPerc = value; } }
bool isActive;
public bool ISACTIVE { get { return this.isActive; } set { this.isActive = value; } }
string ccType;
public string CCTYPE { get { return this.ccType; } set { this.ccType = value; } }
/// <summary>
/// SELECTED, SELECTALL and PARENTSELECT are independent flags; setting SELECTALL or PARENTSELECT
/// does not change SELECTED.
/// </summary>
bool selected;
public bool SELECTED { get { return this.selected; } set { this.selected = value; } }
bool selectAll;
public bool SELECTALL { get { return this.selectAll; } set { this.selectAll = value; } }
bool parentSelect;
public bool PARENTSELECT { get { return this.parentSelect; } set { this.parentSelect = value; } }
string fromBirthDate;
public string FROMBIRTHDATE { get { return this.fromBirthDate; } set { this.fromBirthDate = value; } }
AddressDTO address;
public AddressDTO ADDRESS { get { return this.address; } set { this.address = value; } }
/// <summary>
/// OPBAL stores the list reference as given and is null until set.
/// </summary>
System.Collections.Generic.List<CCOpBalDTO> opBal;
public System.Collections.Generic.List<CCOpBalDTO> OPBAL { get { return this.opBal; } set { this.opBal = value; } }
ApprovalDetailsDTO approval;
public ApprovalDetailsDTO APPROVAL { get { return this.approval; } set { this.approval = value; } }
}
}
