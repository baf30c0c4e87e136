/*
 * Carries one branch's settings, contact details, counters and sync markers between callers as a
 * flat set of properties. Each property reads and writes exactly one private field with no
 * validation or conversion, so nulls, negatives and out-of-range numbers are stored exactly as
 * given. Nothing links one property to another: related pairs, such as a flag and its value or a
 * name and its group, must be kept in step by the code that fills the object. Unset strings and
 * lists read as null, numbers as zero and flags as false.
 */
using System.Collections.Generic;

namespace Controller.DTOs
{
public partial class BranchDTO
{
/// <summary>
/// GROUPID is a short, so it holds only -32768 to 32767; an int of 40000 assigned through an
/// explicit cast in an unchecked context arrives as -25536. BranchMasterState and BranchSyncLoadDTO
/// carry their GroupId as long, so copying from them needs such a cast.
/// </summary>
short groupId;
public short GROUPID { get { return this.groupId; } set { this.groupId = value; } }
string groupDesc;
public string GROUPDESC { get { return this.groupDesc; } set { this.groupDesc = value; } }
string groupName;
public string GROUPNAME { get { return this.groupName; } set { this.groupName = value; } }
int gstSiteCode;
public int GSTSITECODE { get { return this.gstSiteCode; } set { this.gstSiteCode = value; } }
string siteName;
public string SITENAME { get { return this.siteName; } set { this.siteName = value; } }
string hoMobileNo;
public string HOMOBILENO { get { return this.hoMobileNo; } set { this.hoMobileNo = value; } }
string hoEmail;
public string HOEMAIL { get { return this.hoEmail; } set { this.hoEmail = value; } }
string userName;
public string USERNAME { get { return this.userName; } set { this.userName = value; } }
/// <summary>
/// PASSWORD and ENCRYPTPASSWORD are separate fields with no link between them; setting one leaves
/// the other as it was, so code that changes one must set the other itself if the two are to agree.
/// </summary>
string password;
public string PASSWORD { get { return this.password; } set { this.password = value; } }
string encryptPassword;
public string ENCRYPTPASSWORD { get { return this.encryptPassword; } set { this.encryptPassword = value; } }
string phone;
public string PHONE { get { return this.phone; } set { this.phone = value; } }
string mobileNo;
public string MOBILENO { get { return this.mobileNo; } set { this.mobileNo = value; } }
string email;
public string EMAIL { get { return this.email; } set { this.email = value; } }
string branchCode;
public string BRANCHCODE { get { return this.branchCode; } set { this.branchCode = value; } }
string branchGstin;
public string BRANCHGSTIN { get { return this.branchGstin; } set { this.branchGstin = value; } }
string panNo;
public string PANNO { get { return this.panNo; } set { this.panNo = value; } }
/// <summary>
/// The seven address lines are independent strings: none is required and nothing joins them. A null
/// ADDRESS3 may sit between a set ADDRESS2 and ADDRESS4, so code that prints them in order has to
/// skip nulls itself.
/// </summary>
string address1;
public string ADDRESS1 { get { return this.address1; } set { this.address1 = value; } }
string address2;
public string ADDRESS2 { get { return this.address2; } set { this.address2 = value; } }
string address3;
public string ADDRESS3 { get { return this.address3; } set { this.address3 = value; } }
string address4;
public string ADDRESS4 { get { return this.address4; } set { this.address4 = value; } }
string address5;
public string ADDRESS5 { get { return this.address5; } set { this.address5 = value; } }
string address6;
public string ADDRESS6 { get { return this.address6; } set { this.address6 = value; } }
string address7;
public string ADDRESS7 { get { return this.address7; } set { this.address7 = value; } }
string branchType;
public string BRANCHTYPE { get { return this.branchType; } set { this.branchType = value; } }
string cityCode;
public string CITYCODE { get { return this.cityCode; } set { this.cityCode = value; } }
string stateCode;
public string STATECODE { get { return this.stateCode; } set { this.stateCode = value; } }
bool isActive;
public bool ISACTIVE { get { return this.isActive; } set { this.isActive = value; } }
bool isLocal;
public bool ISLOCAL { get { return this.isLocal; } set { this.isLocal = value; } }
/// <summary>
/// SYNCSTAMP is a long, while WWSYNCSTAMP and INVSTARTSTAMP further down are double; moving a value
/// from this one into those is implicit but exact only up to 2^53, so 9007199254740993 becomes
/// 9007199254740992.
/// </summary>
long syncStamp;
public long SYNCSTAMP { get { return this.syncStamp; } set { this.syncStamp = value; } }
string localIp;
public string LOCALIP { get { return this.localIp; } set { this.localIp = value; } }
bool hoSync;
public bool HOSYNC { get { return this.hoSync; } set { this.hoSync = value; } }
bool allowBpSec;
public bool ALLOWBPSEC { get { return this.allowBpSec; } set { this.allowBpSec = value; } }
long serverSync;
public long SERVERSYNC { get { return this.serverSync; } set { this.serverSync = value; } }
string serverIp;
public string SERVERIP { get { return this.serverIp; } set { this.serverIp = value; } }
bool cloud;
public bool CLOUD { get { return this.cloud; } set { this.cloud = value; } }
bool masterSync;
public bool MASTERSYNC { get { return this.masterSync; } set { this.masterSync = value; } }
bool recreateDb;
public bool RECREATEDB { get { return this.recreateDb; } set { this.recreateDb = value; } }
/// <summary>
/// LOGDAYS and RPTLOGDAYS accept any int, including zero and negatives; no lower or upper bound is
/// applied here, so a caller that relies on a positive count must check it.
/// </summary>
int logDays;
public int LOGDAYS { get { return this.logDays; } set { this.logDays = value; } }
int rptLogDays;
public int RPTLOGDAYS { get { return this.rptLogDays; } set { this.rptLogDays = value; } }
bool serverStop;
public bool SERVERSTOP { get { return this.serverStop; } set { this.serverStop = value; } }
bool manualSync;
public bool MANUALSYNC { get { return this.manualSync; } set { this.manualSync = value; } }
bool cloudSync;
public bool CLOUDSYNC { get { return this.cloudSync; } set { this.cloudSync = value; } }
bool manualInward;
public bool MANUALINWARD { get { return this.manualInward; } set { this.manualInward = value; } }
/// <summary>
/// The property stopinwsw is all lower case, unlike its neighbours, so code and any name-matching
/// mapping must use that exact spelling; the field behind it is stopInwSw.
/// </summary>
bool stopInwSw;
public bool stopinwsw { get { return this.stopInwSw; } set { this.stopInwSw = value; } }
bool multiRate;
public bool MULTIRATE { get { return this.multiRate; } set { this.multiRate = value; } }
bool allowStoneGst;
public bool ALLOWSTONEGST { get { return this.allowStoneGst; } set { this.allowStoneGst = value; } }
bool allowPackingDet;
public bool ALLOWPACKINGDET { get { return this.allowPackingDet; } set { this.allowPackingDet = value; } }
/// <summary>
/// SWRATETH is a double with no range check, so a negative threshold or NaN is stored as given.
/// </summary>
double swRateTh;
public double SWRATETH { get { return this.swRateTh; } set { this.swRateTh = value; } }
bool w4ow;
public bool W4OW { get { return this.w4ow; } set { this.w4ow = value; } }
bool allowModify;
public bool ALLOWMODIFY { get { return this.allowModify; } set { this.allowModify = value; } }
int allowLessDays;
public int ALLOWLESSDAYS { get { return this.allowLessDays; } set { this.allowLessDays = value; } }
string passwordTag;
public string PASSWORDTAG { get { return this.passwordTag; } set { this.passwordTag = value; } }
bool hallowEdgeChq;
public bool HALLOWEDGECHQ { get { return this.hallowEdgeChq; } set { this.hallowEdgeChq = value; } }
bool manualICodeGen;
public bool MANUALICODEGEN { get { return this.manualICodeGen; } set { this.manualICodeGen = value; } }
string pinCode;
public string PINCODE { get { return this.pinCode; } set { this.pinCode = value; } }
bool applyAddCharge;
public bool APPLYADDCHARGE { get { return this.applyAddCharge; } set { this.applyAddCharge = value; } }
string dealerCode;
public string DEALERCODE { get { return this.dealerCode; } set { this.dealerCode = value; } }
bool allowWip;
public bool ALLOWWIP { get { return this.allowWip; } set { this.allowWip = value; } }
/// <summary>
/// CREDITBALANCE and DEBITBALANCE are two separate doubles, and no net value is computed here. As
/// binary floating point they carry rounding, for example 0.1 + 0.2 gives 0.30000000000000004, so
/// exact equality checks on sums of them can fail.
/// </summary>
double creditBalance;
public double CREDITBALANCE { get { return this.creditBalance; } set { this.creditBalance = value; } }
string dealerName;
public string DEALERNAME { get { return this.dealerName; } set { this.dealerName = value; } }
double debitBalance;
public double DEBITBALANCE { get { return this.debitBalance; } set { this.debitBalance = value; } }
double wwSyncStamp;
public double WWSYNCSTAMP { get { return this.wwSyncStamp; } set { this.wwSyncStamp = value; } }
double invStartStamp;
public double INVSTARTSTAMP { get { return this.invStartStamp; } set { this.invStartStamp = value; } }
/// <summary>
/// BRANCHGGNO is an int backed by branchGroupNo, and BRANCHGID further down is a separate double,
/// so the two are not kept in step.
/// </summary>
int branchGroupNo;
public int BRANCHGGNO { get { return this.branchGroupNo; } set { this.branchGroupNo = value; } }
int loginAttempts;
public int LOGINATTEMPTS { get { return this.loginAttempts; } set { this.loginAttempts = value; } }
string buildingNo;
public string BUILDINGNO { get { return this.buildingNo; } set { this.buildingNo = value; } }
string stoneAreaPurWeight;
public string STONEAREAPURWEIGHT { get { return this.stoneAreaPurWeight; } set { this.stoneAreaPurWeight = value; } }
bool nonGmCharges;
public bool NONGMCHRGS { get { return this.nonGmCharges; } set { this.nonGmCharges = value; } }
bool nonMetalDiscItem;
public bool NONMETALDISCITEM { get { return this.nonMetalDiscItem; } set { this.nonMetalDiscItem = value; } }
double branchICode;
public double BRANCHICODE { get { return this.branchICode; } set { this.branchICode = value; } }
/// <summary>
/// AUTOLOGOUTTIME and AUTOLOGOUT are stored independently: a positive time with AUTOLOGOUT false,
/// or true with a zero time, is kept as is, so code that acts on one must read both.
/// </summary>
int autoLogoutTime;
public int AUTOLOGOUTTIME { get { return this.autoLogoutTime; } set { this.autoLogoutTime = value; } }
bool autoLogout;
public bool AUTOLOGOUT { get { return this.autoLogout; } set { this.autoLogout = value; } }
/// <summary>
/// BKUPREMINDERDAYS, BKUP and BKUPREMINDER are independent fields; the two ints take any number,
/// and the bool does not reset them.
/// </summary>
int bkupReminderDays;
public int BKUPREMINDERDAYS { get { return this.bkupReminderDays; } set { this.bkupReminderDays = value; } }
int bkup;
public int BKUP { get { return this.bkup; } set { this.bkup = value; } }
bool bkupReminder;
public bool BKUPREMINDER { get { return this.bkupReminder; } set { this.bkupReminder = value; } }
/// <summary>
/// BRANCHGID is a double here but a long on BranchHOConfigDTO. Long to double is an implicit
/// conversion, whereas double to long needs an explicit cast that drops any fraction, so 12.9
/// becomes 12.
/// </summary>
double branchGroupId;
public double BRANCHGID { get { return this.branchGroupId; } set { this.branchGroupId = value; } }
/// <summary>
/// starttds is lower case while its field is startTds; it is a double with no range check.
/// </summary>
double startTds;
public double starttds { get { return this.startTds; } set { this.startTds = value; } }
int finStartYear;
public int FINSTARTYEAR { get { return this.finStartYear; } set { this.finStartYear = value; } }
/// <summary>
/// BILLCOUNTCHECK_DATE is a bool, while BILLCOUNTCHECK further down is an int under a similar name;
/// they are separate fields, and neither is derived from the other.
/// </summary>
bool billCountCheckDate;
public bool BILLCOUNTCHECK_DATE { get { return this.billCountCheckDate; } set { this.billCountCheckDate = value; } }
bool crAdvMatured;
public bool CRADVMATURED { get { return this.crAdvMatured; } set { this.crAdvMatured = value; } }
string branchCountryCode;
public string BRANCHCOUNTRYCODE { get { return this.branchCountryCode; } set { this.branchCountryCode = value; } }
string branchCcMailId;
public string BRANCHCCMAILID { get { return this.branchCcMailId; } set { this.branchCcMailId = value; } }
string acName;
public string ACNAME { get { return this.acName; } set { this.acName = value; } }
string bankAcNo;
public string BANKACNO { get { return this.bankAcNo; } set { this.bankAcNo = value; } }
string ifscCode;
public string IFSCCODE { get { return this.ifscCode; } set { this.ifscCode = value; } }
string brCountGroupId;
public string BRCOUNTGID { get { return this.brCountGroupId; } set { this.brCountGroupId = value; } }
bool smsIncAdv;
public bool SMSINCADV { get { return this.smsIncAdv; } set { this.smsIncAdv = value; } }
int billCountCheck;
public int BILLCOUNTCHECK { get { return this.billCountCheck; } set { this.billCountCheck = value; } }
int smsDay;
public int SMSDAY { get { return this.smsDay; } set { this.smsDay = value; } }
/// <summary>
/// CHEQUEYEAR, CHEQUEMONTH and ACYEARSTARTDATE are held as strings with no parsing, so any text,
/// empty or malformed, is accepted. Only the code that reads them can turn them into numbers or
/// dates, unlike FINSTARTYEAR, which is already an int.
/// </summary>
string chequeYear;
public string CHEQUEYEAR { get { return this.chequeYear; } set { this.chequeYear = value; } }
string chequeMonth;
public string CHEQUEMONTH { get { return this.chequeMonth; } set { this.chequeMonth = value; } }
string acYearStartDate;
public string ACYEARSTARTDATE { get { return this.acYearStartDate; } set { this.acYearStartDate = value; } }
string bankAcType;
public string BANKACTYPE { get { return this.bankAcType; } set { this.bankAcType = value; } }
string text1;
string text2;
string text3;
string text4;
string text5;
string text6;
string text7;
bool smsSchemeExpiry;
public bool SMSSCHEMEEXPIRY { get { return this.smsSchemeExpiry; } set { this.smsSchemeExpiry = value; } }
bool sms24Hrs;
public bool SMS24HRS { get { return this.sms24Hrs; } set { this.sms24Hrs = value; } }
bool useRestrictIps;
public bool USERESTRICTIPS { get { return this.useRestrictIps; } set { this.useRestrictIps = value; } }
/// <summary>
/// IsMastersyncRequired and Isreindex use mixed-case names, unlike the rest of the class.
/// IsMastersyncRequired is its own field and is not tied to MASTERSYNC above.
/// </summary>
bool isMasterSyncRequired;
public bool IsMastersyncRequired { get { return this.isMasterSyncRequired; } set { this.isMasterSyncRequired = value; } }
bool isReindex;
public bool Isreindex { get { return this.isReindex; } set { this.isReindex = value; } }
bool allowHoSyncEmpTrans;
public bool ALLOWHOSYNCEMPTRANS { get { return this.allowHoSyncEmpTrans; } set { this.allowHoSyncEmpTrans = value; } }
bool smsBirthday;
public bool SMSBIRTHDAY { get { return this.smsBirthday; } set { this.smsBirthday = value; } }
bool smsGoldRate;
public bool SMSGOLDRATE { get { return this.smsGoldRate; } set { this.smsGoldRate = value; } }
bool smsInward;
public bool SMSINWARD { get { return this.smsInward; } set { this.smsInward = value; } }
bool printOldRate;
public bool PRINTOLDRATE { get { return this.printOldRate; } set { this.printOldRate = value; } }
bool budgetEnforce;
public bool BUDGETENFORCE { get { return this.budgetEnforce; } set { this.budgetEnforce = value; } }
bool smsOsAmt;
public bool SMSOSAMT { get { return this.smsOsAmt; } set { this.smsOsAmt = value; } }
/// <summary>
/// SMSOSAMTVAL is stored apart from the SMSOSAMT flag; clearing the flag leaves the amount
/// unchanged.
/// </summary>
double smsOsAmtVal;
public double SMSOSAMTVAL { get { return this.smsOsAmtVal; } set { this.smsOsAmtVal = value; } }
bool gstUpi;
public bool GST_UPI { get { return this.gstUpi; } set { this.gstUpi = value; } }
string upiFormat;
public string UPIFORMAT { get { return this.upiFormat; } set { this.upiFormat = value; } }
bool useTab;
public bool USETAB { get { return this.useTab; } set { this.useTab = value; } }
bool smsOutward;
public bool SMSOUTWARD { get { return this.smsOutward; } set { this.smsOutward = value; } }
bool smsIntroDays;
public bool SMSINTRODAYS { get { return this.smsIntroDays; } set { this.smsIntroDays = value; } }
/// <summary>
/// BRANCHGDESC and BRANCHGNAME are separate from GROUPDESC and GROUPNAME at the top of the class;
/// filling one pair does not fill the other.
/// </summary>
string branchGroupDesc;
public string BRANCHGDESC { get { return this.branchGroupDesc; } set { this.branchGroupDesc = value; } }
string branchGroupName;
public string BRANCHGNAME { get { return this.branchGroupName; } set { this.branchGroupName = value; } }
string hoTotalTag;
public string HOTOTALTAG { get { return this.hoTotalTag; } set { this.hoTotalTag = value; } }
/// <summary>
/// EMPSTAMP and HOTOTALSTAMP are longs, the same type as on BranchHOConfigDTO, so they copy across
/// with no conversion.
/// </summary>
long empStamp;
public long EMPSTAMP { get { return this.empStamp; } set { this.empStamp = value; } }
long hoTotalStamp;
public long HOTOTALSTAMP { get { return this.hoTotalStamp; } set { this.hoTotalStamp = value; } }
bool isLock;
public bool ISLOCK { get { return this.isLock; } set { this.isLock = value; } }
bool smsQueryValue;
public bool SMSQUERYVALUE { get { return this.smsQueryValue; } set { this.smsQueryValue = value; } }
/// <summary>
/// Each list property hands out and stores the list reference itself: adding to CCEMPNAMES through
/// the getter changes the list held here, and a list passed to a setter stays shared with the
/// caller. All three are null until set, so callers must check before adding.
/// </summary>
System.Collections.Generic.List<string> ccEmpNames;
public System.Collections.Generic.List<string> CCEMPNAMES { get { return this.ccEmpNames; } set { this.ccEmpNames = value; } }
System.Collections.Generic.List<long> selectedBranchGroupIds;
public System.Collections.Generic.List<long> SELECTEDBrGroupId { get { return this.selectedBranchGroupIds; } set { this.selectedBranchGroupIds = value; } }
System.Collections.Generic.List<long> selectedCostCenters;
public System.Collections.Generic.List<long> SELECTEDCOSTCENTER { get { return this.selectedCostCenters; } set { this.selectedCostCenters = value; } }
}
}
