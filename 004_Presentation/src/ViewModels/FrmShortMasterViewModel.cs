/*
 * Runs one add-or-modify form that serves many small lookup masters, FAQ groups and transporter
 * details, and picks its behaviour from MasterType and RecType. The constructor builds the
 * services, the commands and the top menu, then initializeForm sets captions, visibility, title
 * and hints, and either loads the record for m_Code (input mode 2) or clears the fields. Save,
 * delete, previous and next arrive through the ICommand properties or the IKeyHandler members, and
 * they share m_InputMode, m_Code and m_OldMasterName. Plain masters go through ShortMasterDTO and
 * ShortMasterService, FAQ groups through FAQGroupDTO and FAQGroupService, and transporters through
 * saveTransporter. Each write is validated first, and results are reported through PopupService
 * popups.
 */
using System; using System.Collections.ObjectModel; using System.Text.RegularExpressions; using System.Windows.Input; using Controller.Constants; using Controller.DTOs; using Controller.Helpers; using Controller.Interfaces; using Controller.Registry; using Controller.Services; using Domain.Users.Policies; using Presentation.Commands; using Presentation.Helpers; using Presentation.Services; using Presentation.Views;
namespace Presentation.ViewModels{public class FrmShortMasterViewModel : ViewModelBase,IKeyHandler{private readonly ShortMasterService _shortMasterService;private readonly FAQGroupService _faqGroupService;private readonly MasterService _masterService;private bool _isShowingMessage;
// logic fields
private string m_OldMasterName; private bool m_KeyPressed;
/// <summary>
/// Code of the record being shown, used to load, navigate and delete; 0 in add mode or after
/// resetToAddMode.
/// </summary>
private long m_Code;
/// <summary>
/// 1 means add and 2 means modify; loadVars runs only for 2, and several checks (duplicate name,
/// code derivation, NotifyMasterCreated) branch on these two values.
/// </summary>
private int m_InputMode;
private bool m_GettingLocks;
/// <summary>
/// When set, a successful save closes the form instead of clearing it for the next entry.
/// </summary>
private bool m_QuitAfterSaving;
private string m_StrError;
/// <summary>
/// Trimmed name of the last successfully saved record, exposed through GetLastAdded.
/// </summary>
private string m_LastAdded;
private string m_TitleStr;
private ShortMasterDTO m_SMast;
private FAQGroupDTO m_udtFAQGrpMast;
/// <summary>
/// Snapshot of the FAQ group as loaded; its Name and Code are the old key passed to
/// validateFAQGroup and saveFAQGroup, and in add mode they keep the defaults of a fresh DTO.
/// </summary>
private FAQGroupDTO m_udtOldFAQGrpMast;
// UI backing fields
private string _name;
private string _code;
private string _transporterID;
private bool _isCodeVisible;
private bool _isTransporterIDVisible;
private bool _isValidateVisible;
private bool _isCallSubStatusRadioVisible;
private bool _isCallSubStatusSuccess;
private bool _isCallSubStatusFailure;
private string _lblNameCaption;
private string _lblCodeCaption;
private string _nameHint="Enter name";
private string _codeHint="Enter code";
private bool _isNoteVisible;
private bool _isPopupMode;
private bool _isCompactLayout;
private string _noteText;
private string _titleText;
private int _nameMaxLength;
public event EventHandler CloseRequested;
public event Action RequestValidation;
public short MasterType{get;set;}
public int RecType{get;set;}
public int FormState{get;set;}
public bool AllowCopyRec{get;set;}
public bool AllowPrevRec{get;set;}
public bool AllowNextRec{get;set;}
public bool AllowPasteRec{get;set;}
public ObservableCollection<TopBarMenuMasterViewModel> TopMenu{get;set;}
public string Name{get=>_name;set=>SetProperty(ref _name,value);}
/// <summary>
/// Values longer than two characters are ignored and the previous code stays, so "123" leaves Code
/// unchanged; null and short strings are stored.
/// </summary>
public string Code{get=>_code;set{if(value==null||value.Length<=2)SetProperty(ref _code,value);}}
/// <summary>
/// The ID is stored upper-cased, and any real change drops the cached TransporterDet; typing "ab"
/// over "AB" compares equal after upper-casing, so the details are kept.
/// </summary>
public string TransporterID{get=>_transporterID;set{var v=value?.ToUpper();if(!string.Equals(_transporterID,v,StringComparison.Ordinal))TransporterDet=null;SetProperty(ref _transporterID,v);}}
public bool IsCodeVisible{get=>_isCodeVisible;set=>SetProperty(ref _isCodeVisible,value);}
public bool IsTransporterIDVisible{get=>_isTransporterIDVisible;set=>SetProperty(ref _isTransporterIDVisible,value);}
public bool IsValidateVisible{get=>_isValidateVisible;set=>SetProperty(ref _isValidateVisible,value);}
public TransporterDetDTO TransporterDet{get;set;}
public bool IsCallSubStatusRadioVisible{get=>_isCallSubStatusRadioVisible;set=>SetProperty(ref _isCallSubStatusRadioVisible,value);}
public bool IsCallSubStatusSuccess{get=>_isCallSubStatusSuccess;set=>SetProperty(ref _isCallSubStatusSuccess,value);}
public bool IsCallSubStatusFailure{get=>_isCallSubStatusFailure;set=>SetProperty(ref _isCallSubStatusFailure,value);}
public string LblNameCaption{get=>_lblNameCaption;set=>SetProperty(ref _lblNameCaption,value);}
public string LblCodeCaption{get=>_lblCodeCaption;set=>SetProperty(ref _lblCodeCaption,value);}
public string NameHint{get=>_nameHint;set=>SetProperty(ref _nameHint,value);}
public string CodeHint{get=>_codeHint;set=>SetProperty(ref _codeHint,value);}
public bool IsNoteVisible{get=>_isNoteVisible;set=>SetProperty(ref _isNoteVisible,value);}
public bool IsPopupMode{get=>_isPopupMode;set=>SetProperty(ref _isPopupMode,value);}
public bool IsNotPopupMode => !_isPopupMode;
/// <summary>
/// IsNotCompactLayout has no field of its own, so its change is raised here whenever the layout
/// flag really changes.
/// </summary>
public bool IsCompactLayout{get=>_isCompactLayout;set{if(SetProperty(ref _isCompactLayout,value))OnPropertyChanged(nameof(IsNotCompactLayout));}}
public bool IsNotCompactLayout => !_isCompactLayout;
public string NoteText{get=>_noteText;set=>SetProperty(ref _noteText,value);}
/// <summary>
/// The title is mirrored into the first top-menu entry only when the value changes and the menu
/// already exists.
/// </summary>
public string TitleText{get=>_titleText;set{if(SetProperty(ref _titleText,value)&&TopMenu!=null&&TopMenu.Count>0)TopMenu[0].TitleText=value;}}
public int NameMaxLength{get=>_nameMaxLength;set=>SetProperty(ref _nameMaxLength,value);}
public ICommand SaveCommand{get;}
public ICommand DeleteCommand{get;}
public ICommand PrevCommand{get;}
public ICommand NextCommand{get;}
public ICommand ListCommand{get;}
public ICommand ValidateCommand{get;}
/// <summary>
/// Parameterless form opens in add mode (input mode 1) for master type 55 with record type 0.
/// </summary>
public FrmShortMasterViewModel():this(55,0,1){}
/// <summary>
/// TopMenu is created before initializeForm runs, because the TitleText setter copies the title
/// into TopMenu[0] only when that entry exists.
/// </summary>
public FrmShortMasterViewModel(short masterType,int recType,int inputMode,long code=0){MasterType=masterType;RecType=recType;m_InputMode=inputMode;m_Code=code;_shortMasterService=new ShortMasterService();_faqGroupService=new FAQGroupService();_masterService=ServiceRegistry.Resolve<MasterService>();SaveCommand=new RelayCommand(_=>saveRec());DeleteCommand=new RelayCommand(_=>deleteRec());PrevCommand=new RelayCommand(_=>prevRec());NextCommand=new RelayCommand(_=>nextRec());ListCommand=new RelayCommand(_=>listRec());ValidateCommand=new RelayCommand(_=>RequestValidation?.Invoke());TopMenu=new ObservableCollection<TopBarMenuMasterViewModel>{new TopBarMenuMasterViewModel{TitleText="",UsedForListing=false,StarSource=ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),BackCommandSource=ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),SettingSource=ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),BackCommand=new RelayCommand(backCommandExecute)}};initializeForm();}
// ===== LOGIC METHODS =====
private void initializeForm()
{
// Success is the default sub-status choice; loadVars may switch it to failure from the stored
// AddInfo.
m_TitleStr="";IsCallSubStatusSuccess=true;
LblNameCaption="Name";LblCodeCaption="Code";
// The success/failure radio pair is shown only for the call-close sub-status master, whose choice
// is saved as AddInfo.
IsCallSubStatusRadioVisible=MasterType==MasterConstants.CALL_CLOSE_SUB_STATUS_MAST;
IsCompactLayout=MasterType==MasterConstants.COUNTRY_MAST||MasterType==MasterConstants.STATE_MAST;
// For India, Code field visible for State (56)
if(MasterType==MasterConstants.STATE_MAST&&CompSettings.Country==1)IsCodeVisible=true;
// For India, Country (55) Code is visible if EInvoice is required
if(MasterType==MasterConstants.COUNTRY_MAST&&CompSettings.Country==1&&CompSettings.EInvoiceReq){IsCodeVisible=true;LblCodeCaption="Country Code";}
// Initialize master DTO
if(MasterType!=MasterConstants.FAQ_GRP_ENQUIRY_MAST&&MasterType!=MasterConstants.FAQ_GRP_SUPPORT_MAST)m_SMast=new ShortMasterDTO{MasterType=MasterType};
else{m_udtFAQGrpMast=new FAQGroupDTO{MasterType=MasterType};m_udtOldFAQGrpMast=new FAQGroupDTO();}
// setFormTitle must run before the hints are built, because both the hints and TitleText are
// derived from m_TitleStr.
m_LastAdded="";
setInputControls();
setFormTitle();
// Hints come from the title with " Master" and " Details" removed and lower-cased, so "Country
// Master" gives "Enter country name" and "Enter country code".
var ContextStr=m_TitleStr.Replace(" Master","").Replace(" Details","").Trim().ToLower();
NameHint="Enter "+ContextStr+" name";
CodeHint="Enter "+ContextStr+" code";
TitleText=m_InputMode==1?m_TitleStr+" - Add":m_TitleStr+" - Modify";
// Any mode other than 2 starts with blank fields, although only mode 1 gets the " - Add" title.
if(m_InputMode==2)loadVars();else initVars();
}

private void setInputControls()
{
FormState=0;
AllowPrevRec=true;AllowNextRec=true;AllowCopyRec=false;
// Transporter ID entry and its Validate button appear only when e-way bills are required in
// company settings.
if(ifTransporterDet()){if(CompSettings.EWayBillReqd)IsTransporterIDVisible=true;IsValidateVisible=CompSettings.EWayBillReqd;}
// Max name length for reference group
if(MasterType==MasterConstants.BILL_REFGRP_MAST)NameMaxLength=10;
else if(MasterType==MasterConstants.COUNTRY_MAST||MasterType==MasterConstants.STATE_MAST||MasterType==MasterConstants.CITY_MAST||MasterType==MasterConstants.AREA_MAST||MasterType==MasterConstants.MAST_SERIES_GRP_MAST||MasterType==MasterConstants.REGION_MAST||MasterType==MasterConstants.CONT_DEPT_MAST||MasterType==MasterConstants.TRADE_MAST||MasterType==MasterConstants.ITEM_CATEGORY_MAST||MasterType==MasterConstants.ACC_CATEGORY_MAST)
NameMaxLength=40;else NameMaxLength=30;
// State master note for Others
if(MasterType==MasterConstants.STATE_MAST&&CompSettings.Country!=13&&CompSettings.Country!=16)
{IsNoteVisible=true;NoteText="For '---Others---' State Code should be 97";}
else IsNoteVisible=false;
// Runs after the defaults above so the transporter caption overrides "Name".
if(ifTransporterDet())LblNameCaption="Transporter Name";
}

private void setFormTitle()
{
switch(MasterType)
{
case MasterConstants.BILL_REFGRP_MAST:m_TitleStr="Reference Group Master";break;
case MasterConstants.COUNTRY_MAST:m_TitleStr="Country Master";break;
case MasterConstants.STATE_MAST:m_TitleStr=CompSettings.Country==13?"Emirates":"State Master";break;
case MasterConstants.CITY_MAST:m_TitleStr="City Master";break;
case MasterConstants.AREA_MAST:m_TitleStr="Area Master";break;
case MasterConstants.SALUTATION_MAST:m_TitleStr="Salutation Master";break;
case MasterConstants.NEXT_ACTION_MAST:m_TitleStr="Next Action Master";break;
case MasterConstants.CALL_CLOSE_SUB_STATUS_MAST:m_TitleStr="Sub Status Close Master";break;
case MasterConstants.CALL_OPEN_SUB_STATUS_MAST:m_TitleStr="Sub Status Open Master";break;
case MasterConstants.CONT_DEPT_MAST:m_TitleStr="Cont. Dept. Master";break;
case MasterConstants.CRM_SOURCE_MAST:m_TitleStr="Source Master";break;
case MasterConstants.MAST_SERIES_GRP_MAST:m_TitleStr="Master Series Group Master";break;
case MasterConstants.REGION_MAST:m_TitleStr="Region Master";break;
case MasterConstants.CALL_CATEGORY_ENQUIRY_MAST:m_TitleStr="Enquiry Call Category";break;
case MasterConstants.CALL_CATEGORY_SUPPORT_MAST:m_TitleStr="Support Call Category";break;
case MasterConstants.FAQ_GRP_SUPPORT_MAST:m_TitleStr="Support FAQ Group";break;
case MasterConstants.FAQ_GRP_ENQUIRY_MAST:m_TitleStr="Enquiry FAQ Group";break;
case MasterConstants.TRADE_MAST:m_TitleStr="Type of Trade Master";break;
case MasterConstants.ITEM_CATEGORY_MAST:m_TitleStr=CompSettings.ItemCategoryCaption;break;
case MasterConstants.ACC_CATEGORY_MAST:m_TitleStr=CompSettings.AccCategoryCaption;break;
default:
// Six numbered ranges of ten types take their title from MasterHelper.GetOFName and 1000 to 5000
// from GetVchOFName; any other unknown type keeps the empty title set in initializeForm, which
// leaves hints such as "Enter  name".
if(MasterType>=201&&MasterType<=210
||MasterType>=251&&MasterType<=260
||MasterType>=301&&MasterType<=310
||MasterType>=351&&MasterType<=360
||MasterType>=401&&MasterType<=410
||MasterType>=451&&MasterType<=460)
{var OFName=getOFName(MasterType);m_TitleStr=OFName;}
else if(MasterType>=1000&&MasterType<=5000){var VchOFName=getVchOFName(MasterType);m_TitleStr=VchOFName;}
break;
}
// Transporter mode uses MasterType 0, which falls into the default branch above, so the title is
// replaced here last.
if(ifTransporterDet())m_TitleStr="Transporter Details";
}

private void initVars()
{
// Clears every input and the key-pressed flag but keeps the current input mode and record code.
Name="";Code="";TransporterID="";TransporterDet=null;m_KeyPressed=false;
}

private void loadVars()
{
string FAQGrpName="";
if(MasterType!=MasterConstants.FAQ_GRP_ENQUIRY_MAST&&MasterType!=MasterConstants.FAQ_GRP_SUPPORT_MAST)
{
// The record is found by turning its code into a name and then looking the name up within this
// master type.
var TmpStr=Controller.Helpers.MasterHelper.masterCode2NameIfExist(m_Code);
m_SMast=_shortMasterService.getShortMasterByName(TmpStr,MasterType);
// When no record is found, the fields keep whatever they showed before, and m_OldMasterName is not
// updated.
if(m_SMast!=null)
{
Name=m_SMast.Name;
// For India, State Code
if(MasterType==MasterConstants.STATE_MAST&&CompSettings.Country==1)Code=m_SMast.TinDigit;
// For India, Country Code (only if EInvoice required)
if(MasterType==MasterConstants.COUNTRY_MAST&&CompSettings.Country==1&&CompSettings.EInvoiceReq)Code=m_SMast.TinDigit;
// AddInfo 1 selects failure and 0 selects success; any other value leaves the radios as they were.
if(m_SMast.AddInfo==(short)1)IsCallSubStatusFailure=true;
else if(m_SMast.AddInfo==(short)0)IsCallSubStatusSuccess=true;
// The loaded name becomes the key for modifyShortMaster and the reference for the duplicate-name
// check.
m_OldMasterName=m_SMast.Name;
}
}
else
{
// The group name returned through the ref argument is not used here; the name comes from the
// returned DTO.
m_udtFAQGrpMast=_faqGroupService.loadFAQGroup((int)m_Code,MasterType,ref FAQGrpName);
if(m_udtFAQGrpMast!=null)
{
Name=m_udtFAQGrpMast.Name;m_OldMasterName=m_udtFAQGrpMast.Name;
// A separate copy is kept so later edits to m_udtFAQGrpMast do not change the old name and code
// used when saving.
m_udtOldFAQGrpMast=new FAQGroupDTO{Code=m_udtFAQGrpMast.Code,Name=m_udtFAQGrpMast.Name,MasterType=m_udtFAQGrpMast.MasterType};
}
}
// State master Others=state 302 note
if(MasterType==MasterConstants.STATE_MAST&&m_Code==302)IsNoteVisible=true;
else if(MasterType==MasterConstants.STATE_MAST)IsNoteVisible=false;
// The form now matches the stored record, so the key-pressed flag starts false again.
m_KeyPressed=false;
}

public bool validateName()
{
if(!ifTransporterDet())
{
if(MasterType!=MasterConstants.FAQ_GRP_ENQUIRY_MAST&&MasterType!=MasterConstants.FAQ_GRP_SUPPORT_MAST)
{
if(string.IsNullOrWhiteSpace(Name)){showValidationMessage("Master name is blank.");return false;}
// The duplicate check is skipped when modifying and the trimmed name equals the loaded name
// ignoring case, so renaming "Delhi" to "DELHI" passes while any other existing name fails.
if(m_InputMode!=2||!string.Equals(Name.Trim(),m_OldMasterName,StringComparison.OrdinalIgnoreCase))
{var code=Controller.Helpers.MasterHelper.masterName2CodeIfExist(Name.Trim(),MasterType);if(code!=0){showValidationMessage("Master already exists.");return false;}}
}
else
{
// FAQ groups write the trimmed name into the DTO and let the service decide validity and the error
// text.
m_udtFAQGrpMast.Name=Name.Trim();
if(!_faqGroupService.validateFAQGroup(m_udtFAQGrpMast,m_InputMode,m_udtOldFAQGrpMast.Name,ref m_StrError)){showValidationMessage(m_StrError);return false;}
}
// For India, State/Country code validation
if(MasterType==MasterConstants.STATE_MAST)
{
// In modify mode, when neither the stored TinDigit nor the Code field has a value, a code is
// derived from the name; it goes through the Code setter, so a derived value over two characters
// is not kept.
if(IsCodeVisible&&m_InputMode==2)
if(string.IsNullOrWhiteSpace(m_SMast?.TinDigit)&&string.IsNullOrWhiteSpace(Code))
Code=Controller.Helpers.CommonFnc.stateName2TinDigit(Name.Trim());
}
else if(MasterType==MasterConstants.COUNTRY_MAST&&CompSettings.Country==1&&CompSettings.EInvoiceReq)
{
if(IsCodeVisible&&m_InputMode==2)
if(string.IsNullOrWhiteSpace(m_SMast?.TinDigit)&&string.IsNullOrWhiteSpace(Code))
Code=Controller.Helpers.CommonFnc.countryName2TinDigit(Name.Trim());
}
}
else if(string.IsNullOrWhiteSpace(Name)){showValidationMessage("Transporter name cannot be blank.");return false;}
return true;
}

public bool validateCode()
{
// A blank code passes here; saveRec decides separately whether a blank code is allowed.
if(!string.IsNullOrWhiteSpace(Code))
{
if(MasterType==MasterConstants.STATE_MAST)
{
// int.TryParse accepts "07" and also surrounding spaces or a sign, but rejects letters such as
// "AB".
if(!int.TryParse(Code,out int IAscii)){showValidationMessage("State Code should be Numeric.");return false;}
}
else if(MasterType==MasterConstants.COUNTRY_MAST&&CompSettings.Country==1&&CompSettings.EInvoiceReq)
{if(!Controller.Helpers.CommonFnc.IsAlphabetic(Code)){showValidationMessage("Country Code should be alphabetic.");return false;}}
// Check for Code Duplicate in Master Table
if(!validateCodeNotDuplicate()) return false;
}
return true;
}

private bool validateCodeNotDuplicate()
{
try
{
// With no repository registered, the duplicate check is skipped and the code is accepted.
var masterSvc=ServiceRegistry.Resolve<Controller.Interfaces.IMasterServiceRepository>();
if(masterSvc==null)return true;
// Callers reach this only with a non-blank Code, so Trim cannot meet null.
var code=Code.Trim();
int existingCode=0;
// Only State codes are looked up; for any other type existingCode stays 0 and the method returns
// true.
if(MasterType==MasterConstants.STATE_MAST) existingCode=masterSvc.tinDigit2StateCode(code);
// Country master does not have tin_digit column (error 1054), skip check
if(existingCode!=0)
{
// In modify mode a match on the record's own code is not a duplicate.
if(m_InputMode==2&&existingCode==m_Code)return true;
var existingName=masterSvc.getMasterName(existingCode);
string typeName=MasterType==MasterConstants.STATE_MAST?"State":"Country";
showValidationMessage(typeName+" Code already exists in Master '"+existingName+"'.");return false;
}
}
catch{} // If check fails, allow saving to not block the user
return true;
}

public bool validateTransporterID()
{
string errorMsg;
if(!isValidTransporterID(TransporterID,out errorMsg)){showValidationMessage(errorMsg);return false;}
return true;
}

public bool isValidTransporterID(string transporterID,out string errMsg)
{
errMsg="";
// The transporter ID is optional, so a blank value is valid.
if(string.IsNullOrWhiteSpace(transporterID))return true;
var TmpStr=transporterID.Trim();
if(TmpStr.Length!=15)
{errMsg="Transporter ID/GSTIN should be of 15 characters";return false;}
// A 15-character value made only of digits, such as "123456789012345", is rejected before the
// alphanumeric test.
var NumCode=Regex.IsMatch(TmpStr,@"^\d+$");
if(NumCode)
{errMsg="Transporter ID/GSTIN could not be validated. Reason : Invalid Transporter ID/GSTIN";return false;}
var isAlphanumeric=Controller.Helpers.CommonFnc.IsAlphaNumeric(TmpStr);
if(!isAlphanumeric)
{errMsg="Only Numbers & Alphabets are allowed in Transporter ID";return false;}
return true;
}

private void saveRec()
{
// Rights are checked before any validation; the policy call returns a delegate that is invoked at
// once, and transporter entries skip both this and the head-office/branch check.
if(m_InputMode==1&&!ifTransporterDet()&&!MasterPolicy.canCreate(MasterType)()){PopupService.Instance.ShowError("Can't Proceed !!","You are not allowed to create this master.",null);return;}
if(m_InputMode==2&&!ifTransporterDet()&&!MasterPolicy.canModify(MasterType)()){PopupService.Instance.ShowError("Can't Proceed !!","You are not allowed to modify this master.",null);return;}
// HO/BO guard: block modify/save when the master's rights say read-only.
if(m_InputMode==2&&!ifTransporterDet()&&!HoBoMasterRights.canSaveModify(MasterType,m_OldMasterName))return;
if(ifTransporterDet())
{
if(!validateName())return;
if(IsTransporterIDVisible&&!validateTransporterID())return;
// A missing ID is sent as an empty string, together with the current TransporterDet, which the
// TransporterID setter clears whenever the ID changes.
bool saved=_shortMasterService.saveTransporter(Name.Trim(),TransporterID?.Trim()??"",ref m_StrError,TransporterDet);
if(!saved){showValidationMessage("Could not save: "+m_StrError);return;}
// For transporters the creation notice is sent whatever the input mode, unlike the master and FAQ
// branches below.
m_LastAdded=Name.Trim();
// Notify any in-flight Transaction popup that opened this form
// via its "+ New <X>" picker entry.
if(MasterFormHelper.NotifyMasterCreated(Name.Trim()))
{CloseRequested?.Invoke(this,EventArgs.Empty);return;}
// Without a waiting picker or quit flag, the form stays open and is cleared for the next
// transporter.
if(m_QuitAfterSaving)
{CloseRequested?.Invoke(this,EventArgs.Empty);return;}
showSuccessMessage("Transporter '"+Name.Trim()+"' saved successfully!");
// Auto-reset to add mode for next transporter entry
initVars();
return;
}
// Checked here as well as in validateName so a blank name gets this message before any lookup.
if(string.IsNullOrWhiteSpace(Name)){showValidationMessage("Name can not be blank.");return;}
if(!validateName())return;
// The code is validated only when the field is shown, which depends on master type and company
// settings set in initializeForm.
if(IsCodeVisible&&!validateCode())return;
// State Code required for India
if(MasterType==MasterConstants.STATE_MAST&&string.IsNullOrWhiteSpace(Code)&&CompSettings.Country==1)
{
// Whichever message is shown, the return that follows ends the save.
if(m_Code==302)showValidationMessage("Please specify a valid State Code (For '---Others---' State Code is '97').");
else showValidationMessage("Please specify a valid State Code.");return;
}
// Country Code required when EInvoice required in India
if(MasterType==MasterConstants.COUNTRY_MAST&&string.IsNullOrWhiteSpace(Code)&&CompSettings.Country==1&&CompSettings.EInvoiceReq)
{showValidationMessage("Please specify a valid Country Code.");return;}
if(MasterType!=MasterConstants.FAQ_GRP_ENQUIRY_MAST&&MasterType!=MasterConstants.FAQ_GRP_SUPPORT_MAST)
{
// A DTO is created when loadVars found no record, so the save still has an object to fill.
if(m_SMast==null)m_SMast=new ShortMasterDTO();
m_SMast.Name=Name.Trim();
m_SMast.MasterType=MasterType;
m_SMast.RecType=RecType;
// For India, set tin_digit for State and Country
if(MasterType==MasterConstants.STATE_MAST&&CompSettings.Country==1)m_SMast.TinDigit=Code?.Trim()??"";
if(MasterType==MasterConstants.COUNTRY_MAST&&CompSettings.Country==1&&CompSettings.EInvoiceReq)m_SMast.TinDigit=Code?.Trim()??"";
if(MasterType==MasterConstants.CALL_CLOSE_SUB_STATUS_MAST)
m_SMast.AddInfo=(short)(IsCallSubStatusFailure?1:0);
bool saved;
// Modify locates the row by the name as loaded, so a renamed record is still found.
if(m_InputMode==2)saved=_shortMasterService.modifyShortMaster(m_OldMasterName,m_SMast,ref m_StrError);
else saved=_shortMasterService.createShortMaster(m_SMast,ref m_StrError);
// FormState is reset on failure so the form leaves any in-progress state before the user retries.
if(!saved){showValidationMessage("Could not save: "+m_StrError);FormState=0;return;}
var action=m_InputMode==2?"modified":"saved";
m_LastAdded=Name.Trim();
// Notify any in-flight Transaction popup that opened this form
// via its "+ New <X>" picker entry.
if(m_InputMode==1&&MasterFormHelper.NotifyMasterCreated(Name.Trim()))
{FormState=0;CloseRequested?.Invoke(this,EventArgs.Empty);return;}
showSuccessMessage("Master '"+Name.Trim()+"' "+action+" successfully!");
// After a successful add the fields are cleared and the form stays in add mode; a modify, or an
// add with the quit flag, closes the form.
if(m_InputMode==1&&!m_QuitAfterSaving)initVars();else{FormState=0;CloseRequested?.Invoke(this,EventArgs.Empty);}
}
else
{
m_udtFAQGrpMast.Name=Name.Trim();
m_udtFAQGrpMast.MasterType=MasterType;
// validateName already ran this check; it is repeated here with the name and master type freshly
// written into the DTO.
if(!_faqGroupService.validateFAQGroup(m_udtFAQGrpMast,m_InputMode,m_udtOldFAQGrpMast.Name,ref m_StrError)){showValidationMessage("Can not save: "+m_StrError);return;}
// The old code from the snapshot tells the service which group to overwrite in modify mode.
if(!_faqGroupService.saveFAQGroup(m_InputMode,m_udtFAQGrpMast,m_udtOldFAQGrpMast.Code,ref m_StrError)){showValidationMessage("Could not save: "+m_StrError);FormState=0;return;}
m_LastAdded=Name.Trim();
// Notify any in-flight Transaction popup that opened this form
// via its "+ New <X>" picker entry.
if(m_InputMode==1&&MasterFormHelper.NotifyMasterCreated(Name.Trim()))
{FormState=0;CloseRequested?.Invoke(this,EventArgs.Empty);return;}
showSuccessMessage("FAQ Group '"+Name.Trim()+"' saved successfully!");
if(m_InputMode==1&&!m_QuitAfterSaving)initVars();else{FormState=0;CloseRequested?.Invoke(this,EventArgs.Empty);}
}
// Reached on every path that did not return early, so the form always ends a save in state 0.
FormState=0;
}

private void deleteRec()
{
// Delete applies the policy and head-office/branch rights before any data checks, for every master
// type including transporters.
if(!MasterPolicy.canDelete(MasterType)()){PopupService.Instance.ShowError("Can't Proceed !!","You are not allowed to delete this master.",null);return;}
if(!HoBoMasterRights.canDelete(MasterType,m_OldMasterName))return;
if(MasterType!=MasterConstants.FAQ_GRP_ENQUIRY_MAST&&MasterType!=MasterConstants.FAQ_GRP_SUPPORT_MAST)
{
string TempStr="";
// Existing transactions block deletion; the service text is shown when present, else a generic
// message.
if(_masterService.isTranExistForMaster((int)m_Code,MasterType,ref TempStr)){showValidationMessage(string.IsNullOrEmpty(TempStr)?"Transactions exist for this master.":TempStr);return;}
var TmpStr2="";
// A true result from ControlMaster also blocks deletion and shows the text it returns.
if(_masterService.ControlMaster((int)m_Code,ref TmpStr2)){showValidationMessage(TmpStr2);return;}
if(_shortMasterService.canDeleteShortMaster(m_Code,MasterType,ref m_StrError))
{
PopupService.Instance.ShowMessageWithResult(MessageBoxType.Attention,"Delete Master","Are you sure you want to delete this master?","Yes","No",result=>{
// Only a result of 1 from the Yes/No dialog deletes; the form closes only after the delete
// succeeds.
if(result==1)
{
if(!_masterService.deleteMasterByCode((int)m_Code,ref m_StrError)){showValidationMessage("Could not delete: "+m_StrError);return;}
FormState=0;CloseRequested?.Invoke(this,EventArgs.Empty);
}});
}
else showValidationMessage("Can not delete: "+m_StrError);
}
else
{
if(_faqGroupService.canDeleteFAQGroup((int)m_Code,ref m_StrError))
{
PopupService.Instance.ShowMessageWithResult(MessageBoxType.Attention,"Delete FAQ Group","Are you sure you want to delete this FAQ group?","Yes","No",result=>{
if(result==1)
{if(!_faqGroupService.deleteFAQGroup((int)m_Code,ref m_StrError)){showValidationMessage("Could not delete: "+m_StrError);return;}FormState=0;CloseRequested?.Invoke(this,EventArgs.Empty);}
});
}
else showValidationMessage("Can not delete: "+m_StrError);
}
FormState=0;
}

private void prevRec()
{
// Navigation turns the current code into a name and asks the service for the neighbouring record
// of the same type; 0 means there is none.
long prevCode=0;string tempStr;
if(MasterType!=MasterConstants.FAQ_GRP_ENQUIRY_MAST&&MasterType!=MasterConstants.FAQ_GRP_SUPPORT_MAST)
{tempStr=Controller.Helpers.MasterHelper.masterCode2NameIfExist(m_Code);prevCode=_masterService.getPrevMaster(tempStr,MasterType);}
else{tempStr=_faqGroupService.faqGroupCode2Name((int)m_Code);prevCode=_faqGroupService.getPrevFAQGroup(tempStr,MasterType);}
// On success only m_Code changes and loadVars refreshes the fields; the input mode and title stay
// as they were.
if(prevCode!=0){m_Code=prevCode;loadVars();}else showValidationMessage("No more previous records in "+m_TitleStr+".");
}

private void nextRec()
{
long nextCode=0;string tempStr;
if(MasterType!=MasterConstants.FAQ_GRP_ENQUIRY_MAST&&MasterType!=MasterConstants.FAQ_GRP_SUPPORT_MAST)
{tempStr=Controller.Helpers.MasterHelper.masterCode2NameIfExist(m_Code);nextCode=_masterService.getNextMaster(tempStr,MasterType);}
else{tempStr=_faqGroupService.faqGroupCode2Name((int)m_Code);nextCode=_faqGroupService.getNextFAQGroup(tempStr,MasterType);}
// Same flow as prevRec in the other direction; with no next record the current fields stay
// unchanged.
if(nextCode!=0){m_Code=nextCode;loadVars();}else showValidationMessage("No more next records in "+m_TitleStr+".");
}

private void listRec()
{
showValidationMessage("List functionality not implemented yet.");
}

/// <summary>
/// MasterType 0 together with RecType 33 switches the whole form into transporter mode: title,
/// caption, validation and save path.
/// </summary>
private bool ifTransporterDet(){return MasterType==0&&RecType==33;}
private string getOFName(short masterType){return Controller.Helpers.MasterHelper.GetOFName(masterType);}
private string getVchOFName(short masterType){return Controller.Helpers.MasterHelper.GetVchOFName(masterType);}
/// <summary>
/// While one popup is open, later validation messages are dropped; the popup's close callback
/// clears the flag again.
/// </summary>
private void showValidationMessage(string message){if(!_isShowingMessage){_isShowingMessage=true;PopupService.Instance.ShowWarning("Validation Error",message,()=>_isShowingMessage=false);}}
/// <summary>
/// Success messages are suppressed in popup mode and share the same guard flag as warnings.
/// </summary>
private void showSuccessMessage(string message){if(IsPopupMode)return;if(!_isShowingMessage){_isShowingMessage=true;PopupService.Instance.ShowSuccess("Success",message,()=>_isShowingMessage=false);}}
private void backCommandExecute(object obj){if(NavigationService.Instance.CanGoBack)NavigationService.Instance.GoBack();}

// ===== Additional methods for code-behind compatibility =====
public long GetCode(){return m_Code;}
/// <summary>
/// Changes only the field; nothing is reloaded or retitled until a later call such as loadVars or
/// navigation.
/// </summary>
public void SetCode(long code){m_Code=code;}
public string GetLastAdded(){return m_LastAdded;}
public int GetInputMode(){return m_InputMode;}
/// <summary>
/// Switching the mode here does not reload fields or change the title.
/// </summary>
public void SetInputMode(int mode){m_InputMode=mode;}
public bool GetKeyPressed(){return m_KeyPressed;}
public void SetKeyPressed(bool pressed){m_KeyPressed=pressed;}
public bool GetQuitAfterSaving(){return m_QuitAfterSaving;}
public void SetQuitAfterSaving(bool quit){m_QuitAfterSaving=quit;}
public void RequestClose(){CloseRequested?.Invoke(this,EventArgs.Empty);}

// ===== IKeyHandler implementation =====
public string FormTag => "MASTER";
/// <summary>
/// Gives the key handler the same add/modify value that the form uses internally.
/// </summary>
int IKeyHandler.InputMode => m_InputMode;
public bool KeyPressed { get => m_KeyPressed; set => m_KeyPressed = value; }
public bool AllowPrintRec => false;
public bool IsPopupOpen => false;
/// <summary>
/// Explicit interface members route keyboard actions to the same private handlers as the commands.
/// </summary>
void IKeyHandler.saveRec() => saveRec();
void IKeyHandler.deleteRec() => deleteRec();
void IKeyHandler.prevRec() => prevRec();
void IKeyHandler.nextRec() => nextRec();
public void quitRec() => RequestClose();
public void copyRec()
{
// Copying needs a loaded record, so it runs only in modify mode with a positive code.
if (m_InputMode != 2 || m_Code <= 0) return;
// The new form first loads the current record in modify mode, so its fields carry the copied
// values before it is switched to add mode.
var newVM = new FrmShortMaster(MasterType, RecType, 2, m_Code);
((FrmShortMasterViewModel)newVM.DataContext).resetToAddMode();
NavigationService.Instance.NavigateTo(newVM);
}
public void resetToAddMode()
{
// Only the mode, code and old name are reset; the loaded field values and DTO stay, so the next
// save creates a new record from them.
m_InputMode = 1;
m_Code = 0;
m_OldMasterName = "";
TitleText = m_TitleStr + " - Add";
// Also set directly because the TitleText setter updates the menu only when the title actually
// changes.
if (TopMenu != null && TopMenu.Count > 0) TopMenu[0].TitleText = TitleText;
}
/// <summary>
/// Printing does nothing on this form, matching AllowPrintRec returning false.
/// </summary>
public void printRec() { }
}}
