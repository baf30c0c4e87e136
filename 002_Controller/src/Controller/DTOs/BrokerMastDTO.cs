/*
 * Holds one broker's master record: codes, type, flags, commission settings, a nested AddressDTO
 * and an ApprovalDetailsDTO. Each sits behind a plain property over one field with no checks, and
 * the nested objects are null until set.
 */
using Domain;
using Domain.Enums;

namespace Controller.DTOs
{
public partial class BrokerMastDTO
{
string brokerName;
public string BROKERNAME { get { return this.brokerName; } set { this.brokerName = value; } }
string brokerCode;
public string BROKERCODE { get { return this.brokerCode; } set { this.brokerCode = value; } }
string brokerType;
public string BROKERTYPE { get { return this.brokerType; } set { this.brokerType = value; } }
bool isActive;
public bool ISACTIVE { get { return this.isActive; } set { this.isActive = value; } }
string costCenter;
public string COSTCENTER { get { return this.costCenter; } set { this.costCenter = value; } }
/// <summary>
/// ADDRID and ADDRESS are stored separately; setting ADDRESS does not update ADDRID, or the
/// reverse, so code that saves both must keep them matched.
/// </summary>
long addrId;
public long ADDRID { get { return this.addrId; } set { this.addrId = value; } }
AddressDTO address;
public AddressDTO ADDRESS { get { return this.address; } set { this.address = value; } }
/// <summary>
/// The properties DEFAULT and LOCK are backed by isDefault and isLocked; upper-case DEFAULT is an
/// ordinary identifier in C#, unlike the lower-case keyword default.
/// </summary>
bool isDefault;
public bool DEFAULT { get { return this.isDefault; } set { this.isDefault = value; } }
bool isDelete;
public bool ISDELETE { get { return this.isDelete; } set { this.isDelete = value; } }
/// <summary>
/// ROUNDOFF is an int and CREDITCARDCHRGS a double; neither has a range check, so zero or negative
/// values are kept.
/// </summary>
int roundOff;
public int ROUNDOFF { get { return this.roundOff; } set { this.roundOff = value; } }
double creditCardCharges;
public double CREDITCARDCHRGS { get { return this.creditCardCharges; } set { this.creditCardCharges = value; } }
long commRecAcCode;
public long COMMRECACCODE { get { return this.commRecAcCode; } set { this.commRecAcCode = value; } }
bool isLocked;
public bool LOCK { get { return this.isLocked; } set { this.isLocked = value; } }
int broCommOp;
public int BROCOMM_OP { get { return this.broCommOp; } set { this.broCommOp = value; } }
int broCommOg;
public int BROCOMM_OG { get { return this.broCommOg; } set { this.broCommOg = value; } }
string googleLoc;
public string GOOGLELOC { get { return this.googleLoc; } set { this.googleLoc = value; } }
string brokerDesc;
public string BROKERDESC { get { return this.brokerDesc; } set { this.brokerDesc = value; } }
string appEmailId;
public string APPEMAILID { get { return this.appEmailId; } set { this.appEmailId = value; } }
/// <summary>
/// WAIVERRECVCOMMCATEGORY is kept even when WAIVERRECVCOMM is false; nothing here clears it.
/// </summary>
bool waiverRecvComm;
public bool WAIVERRECVCOMM { get { return this.waiverRecvComm; } set { this.waiverRecvComm = value; } }
string waiverRecvCommCategory;
public string WAIVERRECVCOMMCATEGORY { get { return this.waiverRecvCommCategory; } set { this.waiverRecvCommCategory = value; } }
bool isDealerAppUser;
public bool ISDEALERAPPUSER { get { return this.isDealerAppUser; } set { this.isDealerAppUser = value; } }
ApprovalDetailsDTO approval;
public ApprovalDetailsDTO APPROVAL { get { return this.approval; } set { this.approval = value; } }
}
}
