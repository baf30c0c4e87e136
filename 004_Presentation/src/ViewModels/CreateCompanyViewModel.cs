/*
 * Backs a WPF form that creates a company or, in mode 2, edits the open company or the current
 * user's branch record. Bound properties raise PropertyChanged through Set, and some setters start
 * more work: a country change reapplies the field rules and clears the location fields, a
 * 15-character GSTIN queues an online lookup that can fill in name, address, state, city and PAN,
 * and the company name carries the print name along while the two match. Saving goes through
 * onSaveCompanyAsync, which validates the fields, asks the standard-format question in edit mode
 * and runs saveRec on a worker thread. After a successful create it switches the global company
 * state to the new company, copies from a chosen source company if one was picked, registers the
 * company against the licence and navigates on. Edit mode compares the saved values with those
 * captured in loadCompanyDetails to decide whether standard printing formats are rewritten.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Controller;
using Controller.Services;
using Controller.Constants;
using Controller.Helpers;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Printing.Services;
using Controller.Registry;
using System.Xml.Linq;
using Heimdall.Licensing;
using Presentation.Helpers;
using Presentation.Commands;
using Presentation.DatabaseInitializer;
using Presentation.Services;
using Presentation.Views;
using System.Globalization;
namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for CreateCompany.xaml
    /// </summary>
    public class CreateCompanyViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised once per save attempt that passes validation, with an expected duration: 30
        /// seconds when GlobalVars.provider is 2 and 10 otherwise. CompleteProgressRequested is
        /// raised in the finally block of the same attempt, so each start a listener sees is
        /// followed by a completion.
        /// </summary>
        public event Action<TimeSpan>? StartProgressRequested;
        public event Action? CompleteProgressRequested;
        public event PropertyChangedEventHandler? PropertyChanged;
        public event Action? RequestClose;
        public event Action? NavigateToSelectCompany;
        /// <summary>
        /// Returns true only when the value really changed. Setters that chain further work
        /// (country rules, GSTIN lookup, print-name mirroring) therefore run once per real change
        /// and not when the same value is assigned again. Equality uses object.Equals, which for
        /// strings is an ordinal, case-sensitive comparison.
        /// </summary>
        protected bool Set<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        {
            if (Equals(field, value))
                return false;

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Set supplies the caller's property name through CallerMemberName. WPF treats a null name
        /// as a change to every property.
        /// </summary>
        protected void OnPropertyChanged(string? propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        #region Fields

        /// <summary>
        /// 2 means edit and 1 means create. The code tests only _mode == 2 or _mode != 2, so any
        /// other value behaves like create.
        /// </summary>
        private int _mode;
        /// <summary>
        /// Set around each validation popup so that a save attempt made while a warning is showing
        /// does not stack a second warning. It is cleared as soon as the popup call returns.
        /// </summary>
        private bool _isShowingMessage = false;
        private bool _isCreatingCompany = false;
        /// <summary>
        /// True while an automatic GSTIN lookup is queued or running. tryAutoValidateGSTIN returns
        /// early while it is set, so GSTIN changes made during that lookup do not start another
        /// one.
        /// </summary>
        private bool _isAutoValidatingGSTIN = false;
        private bool _fyCanBeChanged = true;
        private string _gstin = "";
        /// <summary>
        /// The GSTIN as loaded in edit mode or as last saved there. ValidateGSTINEntry skips the
        /// online lookup when the entry matches it case-insensitively, and a failed lookup in edit
        /// mode puts Gstin back to this value.
        /// </summary>
        private string _savedGstin = "";
        /// <summary>
        /// The trimmed, upper-cased GSTIN most recently sent for lookup, kept so the same value is
        /// not looked up twice. It is reset to empty whenever the GSTIN is not 15 characters long,
        /// so retyping a value lets it be checked again.
        /// </summary>
        private string _lastAutoValidatedGstin = "";
        private string _companyName = "";
        private string _address = "";
        private string _pinCode = "";
        private string _city = "";
        private string _selectedCountry = "";
        private string? _selectedState = "";
        private bool _isStateEnabled = true;
        private bool _isCityEnabled = true;
        private bool _isPincodeEnabled = true;
        private bool _isCINEnabled = true;
        private string _selectedFinancialYear = "";
        private string _printName = "";
        private string _shortName = "";
        private string _cin = "";
        private string _itPan = "";
        private string _booksFy = "";
        private string _email = "";
        private string _mobile = "";
        private string _selectedMsmeType = "";
        /// <summary>
        /// Set from the lookup's taxpayer type: 1 when that type is Composition, otherwise 0.
        /// saveRec writes 1 as "Composition" and any other value as "Regular".
        /// </summary>
        private int _dealerTypeCode = 0;
        private bool _isMsmeNoEnabled = false;
        private string _msmeNo = "";
        private bool _showMoreDetails = false;
        private string _gstinLabel = "GSTIN";
        private string _stateLabel = "State";
        /// <summary>
        /// Backing field for States. Assigning it through Set raises a change notification.
        /// applyCountryRules instead clears and refills this same instance.
        /// </summary>
        public ObservableCollection<string> _states;
        /// <summary>
        /// Created lazily on the first save in create mode, and loadCompRep runs once at that
        /// point. After a successful create its setDbConfig is called with the new company's code,
        /// so it must exist by then.
        /// </summary>
        private DbConfigSetter dbConfigSetter;
        /// <summary>
        /// Holds the answer to the standard-format question. It is reset to false at the start of
        /// every save, and updateStandardFormatsOnCompanyEdit does nothing unless it is true.
        /// </summary>
        private bool _updateStdFormatsConfirmed;

        // Print name and address as they stood when the dialog was opened (edit mode).
        private string _origPrintNameForStdFmt = "";
        /// <summary>
        /// The raw stored address lines, with null turned into empty. They are combined for the
        /// comparison made before saving against the edited Address text, and compared line by line
        /// against CompSettings after the save.
        /// </summary>
        private string _origAddr1ForStdFmt = "";
        private string _origAddr2ForStdFmt = "";
        private string _origAddr3ForStdFmt = "";
        private string _origAddr4ForStdFmt = "";
        // ---- Label properties used by XAML labels (float-up animation) ----
        public string CompanyNameLabel { get; set; } = "Company Name";
        public string AddressLabel { get; set; } = "Address";
        public string PinCodeLabel { get; set; } = "PIN Code";
        public string CountryLabel { get; set; } = "Country";
        public string CityLabel { get; set; } = "City";
        public string FinancialYearLabel { get; set; } = "Financial Year";
        public string PrintNameLabel { get; set; } = "Print Name";
        public string ShortNameLabel { get; set; } = "Short Name";
        public string CinLabel { get; set; } = "CIN";
        public string ItPanLabel { get; set; } = "IT PAN";
        public string BooksFyLabel { get; set; } = "Books F.Y.";
        public string EmailLabel { get; set; } = "Email";
        public string MobileLabel { get; set; } = "Mobile";
        public string MsmeTypeLabel { get; set; } = "MSME Type";
        public string MsmeNoLabel { get; set; } = "MSME No.";
        // ---- Hint properties used by XAML TextBlock hints ----
        public string CompanyNameHint { get; set; } = "Enter company name";
        public string AddressHint { get; set; } = "Enter complete address";
        /// <summary>
        /// The hints that have backing fields are the ones applyCountryRules rewrites for each
        /// country, so they raise PropertyChanged. The plain auto-property hints keep their initial
        /// text and do not notify.
        /// </summary>
        private string _gstinHint = "Enter GSTIN";
        private string _pinCodeHint = "Enter PIN code";
        private string _stateHint = "Select state";
        private string _cityHint = "Enter city";
        public string CountryHint { get; set; } = "Enter Country";
        public string FinancialYearHint { get; set; } = "DD-MM-YYYY";
        public string PrintNameHint { get; set; } = "Enter Print name";
        public string ShortNameHint { get; set; } = "Enter Short name";
        private string _cinHint = "Enter CIN";
        public string ItPanHint { get; set; } = "Enter PAN";
        public string BooksFyHint { get; set; } = "DD-MM-YYYY";
        public string EmailHint { get; set; } = "Enter email";
        public string MobileHint { get; set; } = "Enter mobile";
        public string MsmeTypeHint { get; set; } = "Select type";
        public string MsmeNoHint { get; set; } = "Enter MSME no";
        private string _saveBtn = "Save Company";

        #endregion

        #region Properties

        public int Mode { get => _mode; set => Set(ref _mode, value); }

        public bool FYCanBeChanged { get => _fyCanBeChanged; set => Set(ref _fyCanBeChanged, value); }

        /// <summary>
        /// Also serves as the guard against a second save: onSaveCompanyAsync returns at once while
        /// it is true. Only a real change touches the sidebar, turning it off while a save runs and
        /// back on when the flag returns to false. If the main window or its sidebar is missing,
        /// the flag still changes.
        /// </summary>
        public bool IsCreatingCompany
        {
            get => _isCreatingCompany;
            set
            {
                if (Set(ref _isCreatingCompany, value))
                {
                    var sideBar = MainWindowViewModel.Instance?.sideBarViewModel;
                    if (sideBar != null)
                        sideBar.IsSidebarEnabled = !value;
                }
            }
        }

        /// <summary>
        /// Every real change calls tryAutoValidateGSTIN, which acts only once the trimmed value is
        /// 15 characters. This includes assignments made in code, such as loading details in edit
        /// mode or putting back the saved GSTIN after a failed lookup.
        /// </summary>
        public string Gstin
        {
            get => _gstin;
            set
            {
                if (Set(ref _gstin, value))
                    tryAutoValidateGSTIN();
            }
        }

        /// <summary>
        /// oldName is captured before Set, so the mirroring test compares against the previous
        /// name. With CompanyName "Acme" and PrintName "Acme", typing "Acme Ltd" also makes
        /// PrintName "Acme Ltd". Once PrintName is edited to something else, it stops following.
        /// </summary>
        public string CompanyName
        {
            get => _companyName;
            set
            {
                string oldName = _companyName;
                if (Set(ref _companyName, value))
                {
                    // Keep the print name in step while it still mirrors the company name.
                    if (string.IsNullOrEmpty(_printName) || _printName == oldName)
                        PrintName = value;
                }
            }
        }

        public string Address { get => _address; set => Set(ref _address, value); }
        public string PinCode { get => _pinCode; set => Set(ref _pinCode, value); }
        public string City { get => _city; set => Set(ref _city, value); }

        /// <summary>
        /// A real change calls countryChanged, which clears state, city, PIN and CIN. Any code that
        /// sets the country and also those fields must set the country first, as the constructor
        /// and loadCompanyDetails do.
        /// </summary>
        public string SelectedCountry
        {
            get => _selectedCountry;
            set
            {
                if (Set(ref _selectedCountry, value))
                    countryChanged();
            }
        }

        public string? SelectedState { get => _selectedState; set => Set(ref _selectedState, value); }
        public bool IsStateEnabled { get => _isStateEnabled; set => Set(ref _isStateEnabled, value); }
        public bool IsCityEnabled { get => _isCityEnabled; set => Set(ref _isCityEnabled, value); }
        public bool IsPincodeEnabled { get => _isPincodeEnabled; set => Set(ref _isPincodeEnabled, value); }
        public bool IsCINEnabled { get => _isCINEnabled; set => Set(ref _isCINEnabled, value); }
        public string SelectedFinancialYear { get => _selectedFinancialYear; set => Set(ref _selectedFinancialYear, value); }
        public string PrintName { get => _printName; set => Set(ref _printName, value); }
        public string ShortName { get => _shortName; set => Set(ref _shortName, value); }
        public string Cin { get => _cin; set => Set(ref _cin, value); }
        public string ItPan { get => _itPan; set => Set(ref _itPan, value); }
        public string BooksFy { get => _booksFy; set => Set(ref _booksFy, value); }
        public string Email { get => _email; set => Set(ref _email, value); }
        public string Mobile { get => _mobile; set => Set(ref _mobile, value); }

        /// <summary>
        /// MSME number entry is enabled for any type that is not blank and not "None". Picking
        /// "Micro" enables it; picking "None" or blank disables it, and MsmeNo keeps whatever text
        /// it already had.
        /// </summary>
        public string SelectedMsmeType
        {
            get => _selectedMsmeType;
            set
            {
                if (Set(ref _selectedMsmeType, value))
                    IsMsmeNoEnabled = !string.IsNullOrWhiteSpace(value) && value != "None";
            }
        }

        /// <summary>
        /// Read from a feature flag each time it is evaluated. It raises no change notification, so
        /// a binding keeps the value it read first.
        /// </summary>
        public bool ShowMsme => FeatureGate.IsEnabled("BMG_UDYAM_MSME_TYPE");

        public bool IsMsmeNoEnabled { get => _isMsmeNoEnabled; set => Set(ref _isMsmeNoEnabled, value); }
        public string MsmeNo { get => _msmeNo; set => Set(ref _msmeNo, value); }
        public bool ShowMoreDetails { get => _showMoreDetails; set => Set(ref _showMoreDetails, value); }
        public string GstinLabel { get => _gstinLabel; set => Set(ref _gstinLabel, value); }
        public string StateLabel { get => _stateLabel; set => Set(ref _stateLabel, value); }
        public string GstinHint { get => _gstinHint; set => Set(ref _gstinHint, value); }
        public string PinCodeHint { get => _pinCodeHint; set => Set(ref _pinCodeHint, value); }
        public string StateHint { get => _stateHint; set => Set(ref _stateHint, value); }
        public string CityHint { get => _cityHint; set => Set(ref _cityHint, value); }
        public string CinHint { get => _cinHint; set => Set(ref _cinHint, value); }

        public ObservableCollection<string> Countries { get; set; }
        /// <summary>
        /// applyCountryRules clears and refills the existing instance instead of assigning a new
        /// one, so bindings see item changes, not a replaced collection.
        /// </summary>
        public ObservableCollection<string> States { get => _states; set => Set(ref _states, value); }
        public ObservableCollection<string> FinancialYears { get; set; }
        public ObservableCollection<string> MsmeTypes { get; set; }
        /// <summary>
        /// Invoked after a new company has been created, switched to and logged into, and before
        /// the default messaging configuration is saved and navigation happens.
        /// </summary>
        public Action? OnCompanySelectedCallback { get; set; }
        public bool IsFormClosing { get; set; }

        #endregion

        //mode 1 for create, 2 for edit; default is 1
        public CreateCompanyViewModel() : this(1)
        {
        }


        /// <summary>
        /// Display windows name goes here.
        /// </summary>
        public string CompanyTitle { get; set; }  = "Create Company";
        public string OverlayText { get; set; } = "Creating Company...";
        

        /// <summary>
        /// Create Company View Model
        /// </summary>
        /// <param name="mode">
        /// 1 for create company
        /// 2 means edit company. 
        /// </param>
        public CreateCompanyViewModel(int mode)
        {
            // Assigned before the property setters below run. The SelectedCountry setter applies
            // the country rules, and the mode-2 block depends on this value.
            _mode = mode;
            Countries = CommonFnc.getCountryList();
            States = new ObservableCollection<string>();
            MsmeTypes = new ObservableCollection<string> { "Micro", "Small", "Medium", "None" };
            // Setting the country runs applyCountryRules, which fills States and clears
            // SelectedState. The default state is therefore assigned after it; swapping these two
            // lines would leave the state blank.
            SelectedCountry = "India";
            SelectedState = "Delhi";
            // Starts blank, so a save in create mode fails the financial-year check until the user
            // enters a date.
            SelectedFinancialYear = "";
            IsFormClosing = false;

            // The command calls an async void handler, so Execute returns at the handler's first
            // await. Re-entry is blocked by IsCreatingCompany, not by the command.
            SaveCompanyCommand = new RelayCommand(onSaveCompanyAsync);
            MoreDetailsCommand = new RelayCommand(onMoreDetails);

            if (_mode == 2)
            {
                CompanyTitle = "Edit Company";
                OverlayText = "Updating company...";

                // A branch user edits their own branch record instead of the company record.
                long userCode = MasterHelper.getBranchCodeForCurUser();
                // A branch code of 0 means the user has no branch. Otherwise the branch record is
                // fetched by name. If getBranch yields null, IsBranchUserModify stays false and
                // the form edits the company record.
                if (userCode != 0)
                {
                    var branchSvc = new BranchService();
                    string branchName = MasterHelper.masterCode2NameIfExist(userCode);
                    _userBranchDet = branchSvc.getBranch(branchName);
                }

                // Called after _userBranchDet is resolved, because loadCompanyDetails lays the
                // branch values over the company values.
                loadCompanyDetails();
            }
        }
        /// <summary>
        /// Non-null only in edit mode for a branch user whose branch record was found. It makes
        /// saveRec call modifyBranch instead of modifyCompany, skips the company-name uniqueness
        /// check, and controls which values loadCompanyDetails shows.
        /// </summary>
        private BranchDTO _userBranchDet = null;
        /// <summary>
        /// Whether the current user is a branch user with an existing branch record.
        /// </summary>
        public bool IsBranchUserModify => _userBranchDet != null;
        /// <summary>
        /// Display existing company and BranchDTO details as is. 
        /// </summary>
        private void loadCompanyDetails()
        {
            var _companyService = new CompanyService();

            // Load basic details
            CompanyName = GlobalVars.compName;
            ShortName = CompSettings.CompanyShortName;
            // Set after CompanyName so the stored print name replaces whatever the CompanyName
            // setter mirrored into PrintName.
            PrintName = CompSettings.CompanyPrintName;
            Address = CommonFunctions.combineAddress(CompSettings.Address1, CompSettings.Address2, CompSettings.Address3, CompSettings.Address4);
            Gstin = CompSettings.GSTNo;
            // Assigned right after Gstin. The lookup that the Gstin setter queued runs later on
            // the dispatcher at Background priority, finds the value equal to this saved one in
            // edit mode, and returns without going online.
            _savedGstin = CompSettings.GSTNo ?? "";

            // Load location details - need to resolve master codes to display names
            SelectedCountry = CommonFnc.countryCode2Name(CompSettings.Country);
            // The country is set first because its setter clears state, city, PIN and CIN. Each of
            // those is then restored only if the new country enables the field, so for a company
            // outside India those fields show empty.
            if (IsStateEnabled) { SelectedState = CommonFnc.stateCode2Name(CompSettings.State); }
            if (IsCityEnabled) { City = CompSettings.City; }
            if (IsPincodeEnabled) { PinCode = CompSettings.CompPincode; }

            // Load contact details
            ItPan = CompSettings.ITPAN;
            Mobile = CompSettings.TelNo;
            Email = CompSettings.EMail;

            // Load other details
            if (IsCINEnabled) { Cin = CompSettings.CINNo; }
            // The MSME type setter enables or disables MsmeNo, so the type is set before the
            // number is filled in.
            SelectedMsmeType = CommonFnc.getMSMETypeInt2Str(CompSettings.MSMEType);
            MsmeNo = CompSettings.UdyamNo;

            // Load financial year details
            SelectedFinancialYear = CompSettings.BegFY.ToString("dd-MM-yyyy");
            // Both dates are shown as dd-MM-yyyy, the shape that getFY and AutoCompleteYear
            // expect, with the year in the last four characters.
            BooksFy = CompSettings.BooksStart.ToString("dd-MM-yyyy");

            // A branch user sees their branch record, not the company info.
            if (_userBranchDet != null)
            {
                // Name, print name and short name replace the company values only when the branch
                // has them. Address, phone, email and PAN always replace them, including blank
                // values, with null turned into empty.
                if (!CommonFnc.blankStr(_userBranchDet.CompName)) { CompanyName = _userBranchDet.CompName; }
                if (!CommonFnc.blankStr(_userBranchDet.PrintName)) { PrintName = _userBranchDet.PrintName; }
                if (!CommonFnc.blankStr(_userBranchDet.ShortName)) { ShortName = _userBranchDet.ShortName; }
                Address = CommonFunctions.combineAddress(_userBranchDet.Address1, _userBranchDet.Address2, _userBranchDet.Address3, _userBranchDet.Address4);
                Mobile = _userBranchDet.TelNo ?? "";
                Email = _userBranchDet.Email ?? "";
                ItPan = _userBranchDet.ITPAN ?? "";
                // The GSTIN is taken from the branch only when ConfigureVAT is set. _savedGstin
                // follows it, so an unchanged branch GSTIN is not looked up again.
                if (_userBranchDet.ConfigureVAT)
                {
                    Gstin = _userBranchDet.GST ?? "";
                    _savedGstin = Gstin ?? "";
                }
                // The branch state replaces the company state only when it resolves to a non-blank
                // name and the state field is enabled for the current country.
                string branchStateName = CommonFnc.stateCode2Name(_userBranchDet.StateCode);
                if (IsStateEnabled && !CommonFnc.blankStr(branchStateName)) { SelectedState = branchStateName; }
            }


            // Capture the print name (empty → company name) and address as they stood when
            // the dialog was opened, so saving can tell whether they changed.
            string origPrint = (_printName ?? "").Trim();
            // A blank print name is recorded as the company name, matching what saving writes.
            // With a stored print name of "" and company "Acme", "Acme" is recorded, so leaving
            // the print name blank does not count as a change.
            _origPrintNameForStdFmt = string.IsNullOrEmpty(origPrint) ? (_companyName ?? "").Trim() : origPrint;
            _origAddr1ForStdFmt = CompSettings.Address1 ?? "";
            _origAddr2ForStdFmt = CompSettings.Address2 ?? "";
            _origAddr3ForStdFmt = CompSettings.Address3 ?? "";
            _origAddr4ForStdFmt = CompSettings.Address4 ?? "";
        }

        /// <summary>
        /// Trims both sides, treats null as empty and ignores case. For example, " Acme " equals
        /// "ACME" and null equals "". Used to decide whether the print name or the address changed.
        /// </summary>
        private static bool sameByVb6CompareStr(string a, string b)
        {
            return string.Equals((a ?? "").Trim(), (b ?? "").Trim(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Whether another company with the same name already exists.
        /// In edit mode the company being edited is not counted.
        /// </summary>
        public bool IsCompanyNameExists(string companyName)
        {
            try
            {
                // When GlobalVars.provider is 0, setBusyEnv is called before the company list is
                // read, as in HasExistingCompanies.
                if(GlobalVars.provider == 0)
                    CommonFnc.setBusyEnv();
                var companyService = new CompanyService();
                var companies = companyService.getCompanyList(GlobalVars.dataPath,false);
                // A null company list counts as no duplicate.
                if (companies == null)
                    return false;
                var trimmed = (companyName ?? "").Trim();
                var currentName = (GlobalVars.compName ?? "").Trim();
                // Compares trimmed names case-insensitively. In edit mode, a row whose name equals
                // the open company's name is excluded, so keeping or re-casing the current name
                // passes. Editing "Acme" and saving as "ACME" matches only itself and returns
                // false, while "Beta" returns true if a company Beta exists.
                return companies.Any(c =>
                    string.Equals((c.Name ?? "").Trim(), trimmed, StringComparison.OrdinalIgnoreCase)
                    && (_mode != 2 || !string.Equals((c.Name ?? "").Trim(), currentName, StringComparison.OrdinalIgnoreCase)));
            }
            catch
            {
                // Any failure while reading the list reports no duplicate, so the save goes ahead.
                return false;
            }
        }

        /// <summary>
        /// Whether any company exists in the data path.
        /// </summary>
        public bool HasExistingCompanies()
        {
            try
            {
                if (GlobalVars.provider == 0)
                    CommonFnc.setBusyEnv();
                var companies = new CompanyService().getCompanyList(GlobalVars.dataPath, false);
                // A null list and an exception both count as no companies.
                return companies != null && companies.Count > 0;
            }
            catch
            {
                return false;
            }
        }

        #region Commands
        public string SaveBtn { get => _saveBtn; set => Set(ref _saveBtn, value); }
        // Properties
        public ICommand SaveCompanyCommand { get; }
        public ICommand MoreDetailsCommand { get; }

        // Copy-from-existing (create mode only). CopySourceCompCode null/empty means
        // a plain blank company.
        public string? CopySourceCompCode { get; set; }
        public string? CopySourceCompName { get; set; }
        /// <summary>
        /// Used twice after a create: it is passed to copyFromExistingCompany, and after the new
        /// company's configuration is loaded it also triggers a separate copyUsers call.
        /// </summary>
        public bool CopyUsers { get; set; }
        public bool CopyOnlyConfig { get; set; }

        /// <summary>
        /// Runs on the UI thread as an async void command handler. The order is: data-path checks
        /// for provider 1, then field validations in a fixed order, each of which shows one warning
        /// and returns, then the standard-format question, then the busy flag and progress, the
        /// licence capacity check, saveRec on a worker thread, and the create or edit follow-up.
        /// </summary>
        private async void onSaveCompanyAsync(object obj)
        {
            //Startup
            if (IsCreatingCompany)
                return;
            
            //Base initialistaions
            CommonFnc.setBusyEnv();
            // These checks run only when GlobalVars.provider is 1. A blank path, a missing
            // directory or a lack of full access each stop the save with an error before any field
            // is checked.
            if (GlobalVars.provider == 1)
            {
                if (CommonFnc.blankStr(GlobalVars.dataPath))
                {
                    PopupService.Instance.ShowError("Error !", "Data Directory Not Specified!");
                    return;
                }
                if (!Directory.Exists(GlobalVars.dataPath))
                {
                    PopupService.Instance.ShowError("Error !", "Data directory does not exists.");
                    return;
                }
                if (!CommonFnc.hasFullAccessOnDataPath(GlobalVars.dataPath))
                {
                    PopupService.Instance.ShowError("Access Denied !", "You do not have 'Full Access' on specified data directory.");
                    return;
                }
            }

            // Every validation shows one message and stops; the data is kept so the
            // user can correct it and save again.
            if (!IsValidGSTIN(Gstin))
            {
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    PopupService.Instance.ShowWarning("Validation Error", "GSTIN must be exactly 15 characters.");
                    _isShowingMessage = false;
                }
                return;
            }
            // A GSTIN of the right length then goes to ValidateGSTINEntry with p_OnSaving true. In
            // create mode for India this returns true without going online, because the lookup ran
            // while typing. In edit mode, a changed GSTIN not already looked up is checked now,
            // and a failed lookup stops the save.
            if (!string.IsNullOrWhiteSpace(Gstin))
            {
                bool valid = ValidateGSTINEntry(true);
                if (!valid)
                    return;
            }

            // PIN code validation (only if PIN is enabled).
            if (IsPincodeEnabled && !IsValidPinCode(PinCode))
            {
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    PopupService.Instance.ShowWarning("Validation Error", "PIN Code must be exactly 6 digits.");
                    _isShowingMessage = false;
                }
                return;
            }

            // Email validation.
            if (!IsValidEmail(Email))
            {
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    PopupService.Instance.ShowWarning("Validation Error", "Invalid email format. Please enter a valid email address.");
                    _isShowingMessage = false;
                }
                return;
            }

            // PAN validation.
            if (!IsValidPAN(ItPan))
            {
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    PopupService.Instance.ShowWarning("Validation Error", "Invalid PAN format. Expected format: ABCDE1234F (5 letters, 4 digits, 1 letter)");
                    _isShowingMessage = false;
                }
                return;
            }

            // Books F.Y. validation.
            if (!IsValidBooksFy(BooksFy))
            {
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    PopupService.Instance.ShowWarning("Validation Error", "Invalid Books F.Y. format. If only numbers, max 8 digits. Otherwise, must contain separator (., /, -).");
                    _isShowingMessage = false;
                }
                return;
            }

            // Company name is mandatory.
            if (string.IsNullOrWhiteSpace(CompanyName))
            {
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    PopupService.Instance.ShowWarning("Validation Error", "Company Name is required.");
                    _isShowingMessage = false;
                }
                return;
            }

            // Company name uniqueness check (skip for branch company save).
            if (_userBranchDet == null &&   IsCompanyNameExists(CompanyName))
            {
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    PopupService.Instance.ShowWarning("Invalid Data !", "This company already exist.");
                    _isShowingMessage = false;
                }
                return;
            }

            // Country name is mandatory.
            if (string.IsNullOrWhiteSpace(SelectedCountry))
            {
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    PopupService.Instance.ShowWarning("Validation Error", "Country is required.");
                    _isShowingMessage = false;
                }
                return;
            }

            // State name is mandatory only if state field is enabled.
            if (IsStateEnabled && string.IsNullOrWhiteSpace(SelectedState))
            {
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    PopupService.Instance.ShowWarning("Validation Error", "State is required.");
                    _isShowingMessage = false;
                }
                return;
            }

            // Financial year only configurable in create mode.
            if (_mode != 2 && !string.IsNullOrWhiteSpace(SelectedFinancialYear))
            {
                // In create mode a day-month entry such as "01-04" is completed with a year before
                // validation. If the entry is not yet a valid date, AutoCompleteYear falls back to
                // the current financial year: with the clock in May of year Y it becomes
                // "01-04-Y"; in February of year Y it becomes "01-04-(Y-1)".
                SelectedFinancialYear = AutoCompleteYear(SelectedFinancialYear);
            }

            // Finanacial year cannot be blank.
            if (string.IsNullOrWhiteSpace(SelectedFinancialYear) && !CommonFnc.ifDateIsValid(SelectedFinancialYear) && _mode != 2)
            {
                // Only a blank financial year in create mode reaches this warning. A filled but
                // invalid entry is reported by the next check instead.
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    PopupService.Instance.ShowWarning("Validation Error", "Financial Year is required.");
                    _isShowingMessage = false;
                }
                return;
            }
            // Finanacial year should be valid.
            if (!CommonFnc.ifDateIsValid(SelectedFinancialYear) && _mode != 2)
            {
                // Edit mode skips both financial-year checks, because the start comes from
                // CompSettings.BegFY and not from the form.
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    PopupService.Instance.ShowWarning("Validation Error", "Financial Year start date is not valid.");
                    _isShowingMessage = false;
                }
                return;
            }

            // Books start date must fall within its financial year.
            if (!string.IsNullOrWhiteSpace(BooksFy) && BooksFy != "DD-MM-YYYY")
            {
                // Auto-complete year before validating.
                BooksFy = AutoCompleteYear(BooksFy);

                // The completion just before this takes its year from SelectedFinancialYear when
                // DateTime.TryParse reads that value, so "15-06" gets the year of the
                // financial-year start rather than the clock's year.
                if (!CommonFnc.ifDateIsValid(BooksFy))
                {
                    if (!_isShowingMessage)
                    {
                        _isShowingMessage = true;
                        PopupService.Instance.ShowWarning("Validation Error", "Books Commencing From date is not valid.");
                        _isShowingMessage = false;
                    }
                    return;
                }

                // The financial-year bounds come from the stored BegFY in edit mode and from the
                // form in create mode.
                string fyDate = _mode == 2
                    ? CompSettings.BegFY.ToString("dd-MM-yyyy")
                    : SelectedFinancialYear;

                // If fyDate does not validate, the range check is skipped and the books date is
                // accepted as entered.
                if (CommonFnc.ifDateIsValid(fyDate))
                {
                    // The allowed window is one year less a day. A start of 01-04-Y gives an end
                    // of 31-03-(Y+1), so a books date of 31-03-(Y+1) passes and 01-04-(Y+1) is
                    // rejected.
                    DateTime ficalStart = getBegFY(fyDate);
                    DateTime ficalEnd   = ficalStart.AddYears(1).AddDays(-1);
                    DateTime nvb        = CommonFnc.str2Date(BooksFy);

                    if (nvb < ficalStart || nvb > ficalEnd)
                    {
                        if (!_isShowingMessage)
                        {
                            _isShowingMessage = true;
                            PopupService.Instance.ShowWarning("Validation Error",
                                $"Books Commencing From date must fall within the Financial Year " +
                                $"({ficalStart:dd-MM-yyyy} to {ficalEnd:dd-MM-yyyy}).");
                            _isShowingMessage = false;
                        }
                        return;
                    }
                }
            }


            // Ask the question before the slow save/copy work so it doesn't interrupt
            // the progress bar.
            await askStdFormatUpdateUpfrontAsync();

            // From here on the busy flag is set. Every later path, including the early returns and
            // exceptions, reaches the finally block that clears the flag and completes the
            // progress.
            IsCreatingCompany = true;
            if(GlobalVars.provider == 2)
                StartProgressRequested?.Invoke(TimeSpan.FromSeconds(30));
            else
                StartProgressRequested?.Invoke(TimeSpan.FromSeconds(10));
                
            try
            {
                try
                {
                    // Only create mode needs the setter, and it is built once per viewmodel, so
                    // repeated create attempts reuse it.
                    if (dbConfigSetter == null && _mode != 2)
                    {
                        dbConfigSetter = new DbConfigSetter();
                        dbConfigSetter.loadCompRep();
                    }

                    // Short yield so the progress overlay paints before the slow work below.
                    await Task.Delay(50);

                    // Licence capacity check before creating a new company.
                    bool limitExceeded = false;
                    string? limitMessage = null;
                    // A demo copy, a missing licence or a blank serial number skips the capacity
                    // check and leaves limitExceeded false.
                    bool noLicence = GlobalVars.DEMO_COPY || GlobalVars.LicenseInfo == null || string.IsNullOrWhiteSpace(GlobalVars.LicenseInfo.SerialNo);
                    if (_mode != 2 && !noLicence)
                    {
                        var (backend, connectionString) = CompInfoConnectionResolver.Resolve();
                        var claimService = new CompanyClaimService(AppDomain.CurrentDomain.BaseDirectory, new LicenseApiClient(null), backend, connectionString);
                        // The check runs before saving but does not stop the save. When capacity
                        // is refused, the company is still created and the message replaces
                        // opening it.
                        CompanyClaimResult capacity = await claimService.CheckCapacityFreshAsync(GlobalVars.LicenseInfo.SerialNo);
                        if (!capacity.Allowed)
                        {
                            limitExceeded = true;
                            limitMessage = capacity.ErrorMessage ?? "You have exceeded the company limit on your licence.";
                        }
                    }

                    string errStr = "";
                    // saveRec runs on a thread-pool thread. errStr is filled through the captured
                    // out variable and read after the await. saveRec sends its main-window refresh
                    // back to the UI dispatcher itself.
                    var resultSave = await Task.Run(() => saveRec(out errStr));

                    if (resultSave)
                    {
                        // Cleared after any successful create, including one that goes over the
                        // licence limit.
                        if (_mode != 2)
                            GlobalVars.showCompSize = false;

                        if (_mode == 2)
                        {
                            // Keep _savedGstin current so a subsequent save with the same
                            // GSTIN doesn't trigger re-validation.
                            _savedGstin = Gstin ?? "";
                            PopupService.Instance.ShowSuccess("Success", "Company has been modified successfully.");
                        }
                        else if (limitExceeded)
                        {
                            // The new company is left unopened. The user is told and sent to the
                            // company list, and the switch, copy, licence registration and login
                            // steps below are skipped.
                            PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Warning, "Company Limit Exceeded",
                                $"Company '{CompanyName}' has been created.\n\n{limitMessage}\n\nYou will not be able to open this company until your licence is upgraded. Please contact your administrator. You can continue working with your other companies.",
                                "OK", "Close", false);
                            NavigationService.Instance.NavigateTo(new SelectCompany(NavigationService.Instance));
                            return;
                        }
                        else
                        {
                            var companyService = new CompanyService();

                            // Find the newly created company by name (highest code wins, in case of duplicates).
                            var allComps = companyService.getCompanyList(GlobalVars.dataPath, false);
                            // Matches the exact, case-sensitive name against CompanyName, which
                            // saveRec has already trimmed. If several rows match, the highest code
                            // is used; if none match, the user is sent to the company list
                            // instead.
                            var newComp = allComps
                                .OrderByDescending(c => c.Code)
                                .FirstOrDefault(c => c.Name == CompanyName);

                            if (newComp != null)
                            {
                                // The year number is the last four characters of the
                                // financial-year start, so "01-04-Y" gives Y. It is passed to
                                // SetCurYearToReg and setDbConfig and becomes GlobalVars.curFy.
                                string fyDate = getBegFY(_selectedFinancialYear).ToString("dd-MM-yyyy");
                                int newFy = getFY(fyDate);

                                CommonFunctions.SetCurYearToReg(newComp.Name, newFy);
                                dbConfigSetter.setDbConfig(newComp.Code, newFy, GlobalVars.dataPath);
                                // The globals switch to the new company before the copy, the
                                // configuration load and the user copy that follow.
                                GlobalVars.compName = newComp.Name;
                                GlobalVars.curFy = newFy;
                                GlobalVars.compCode = newComp.Code;

                                // Copy from the selected existing company, best-effort.
                                if (!string.IsNullOrEmpty(CopySourceCompCode))
                                {
                                    OverlayText = "Copying configuration from existing company...";
                                    string copyErr = "";
                                    // The copy runs after the switch, so its rows land in the
                                    // new company's database, before its config is loaded.
                                    bool copied = await Task.Run(() =>
                                        companyService.copyFromExistingCompany(CopySourceCompCode, CopyUsers, CopyOnlyConfig, ref copyErr));
                                    if (!copied)
                                    {
                                        // The company was created either way; this is informational only.
                                        PopupService.Instance.ShowWarning("Copy Incomplete",
                                            $"The company was created, but copying from '{CopySourceCompName}' did not fully succeed:\n\n{copyErr}");
                                    }
                                }

                                // Configuration and settings are loaded after the copy, so they
                                // include whatever the copy brought over.
                                companyService.loadCompanyConfig();
                                companyService.loadCompSettings();

                                // Copy users after switching to the new company, so the rows land in its database.
                                if (!string.IsNullOrEmpty(CopySourceCompCode) && CopyUsers)
                                {
                                    string userCopyErr = "";
                                    // A failed user copy only warns. The company and whatever the
                                    // earlier copy brought in stay as they are.
                                    if (!companyService.copyUsers(CopySourceCompCode, ref userCopyErr))
                                    {
                                        PopupService.Instance.ShowWarning("Users Not Copied",
                                            $"The company and its masters/configuration were created successfully, but copying users from '{CopySourceCompName}' did not succeed (the users were rolled back — masters and configuration are unaffected):\n\n{userCopyErr}");
                                    }
                                }

                                // Register the new company against the licence.
                                await RegisterNewCompanyAgainstLicenseAsync();

                                // Runs after registration, once the globals already point at the
                                // new company.
                                companyService.updateLastLogin(DateTime.Now);

                                // The new company is entered as the user "User", with the login
                                // context built according to whether authorisation is enabled in
                                // it.
                                var userSvc = new Controller.Authorization.AuthServices.UserService();
                                bool authEnabled = userSvc.checkIfAuthEnabledInBusy();
                                var loginSvc = new Controller.Authorization.AuthServices.LoginService();
                                loginSvc.loadUserContext("User", authEnabled);
                                GlobalVars.currUser = "User";
                                GlobalVars.userLoggedIn = true;

                                // The host's callback runs after login. The navigation check below
                                // then depends on which page the callback leaves current.
                                OnCompanySelectedCallback?.Invoke();

                                // Default WhatsApp messaging configuration for the new company.
                                try
                                {
                                    // The default is saved only when the service returns details
                                    // and a repository is registered, with the API name and a
                                    // message length of 500 set first. Each outcome, including an
                                    // exception, is only logged, because the company already
                                    // exists.
                                    SmsApiDTO whatsAppApi = await new BWSService().getFreeWhatsAppAPIDet();
                                    bool repoRegistered = ServiceRegistry.IsRegistered<ISmsApiConfigRepository>();
                                    if (whatsAppApi != null && repoRegistered)
                                    {
                                        whatsAppApi.apiName = "WhatsApp API";
                                        whatsAppApi.smsLength = 500;
                                        string saveErr = "";
                                        // The second argument is passed as 1, and the outcome and
                                        // error text are written to the log either way.
                                        bool saved = ServiceRegistry.Resolve<ISmsApiConfigRepository>().SaveSmsApiConfig(whatsAppApi, 1, ref saveErr);
                                        CommonFnc.logErrorToFile("DEFAULT WHATSAPP SMS CONFIG",
                                            $"saved={saved} apiName='{whatsAppApi.apiName}' smsApiSet={!string.IsNullOrEmpty(whatsAppApi.smsApi)} err='{saveErr}'");
                                    }
                                    else
                                    {
                                        CommonFnc.logErrorToFile("DEFAULT WHATSAPP SMS CONFIG",
                                            $"NOT SAVED — dtoNull={whatsAppApi == null}, repoRegistered={repoRegistered}");
                                    }
                                }
                                catch (Exception ex)
                                {
                                    CommonFnc.logErrorToFile("DEFAULT WHATSAPP SMS CONFIG", "FAILED: " + ex.Message, ex);
                                }

                                // At start the callback leaves the company list for the user to choose the new
                                // company from (its login pipeline then runs); from the list it has already run.
                                if (!NavigationService.Instance.IsCurrentPage(typeof(SelectCompany)))
                                {
                                    NavigationService.Instance.NavigateTo(new frmDashBoard());
                                    MainWindow.FocusSidebarOnInvoice();
                                }
                            }
                            else
                            {
                                // Reached when no company with the entered name is found after a
                                // successful save.
                                NavigationService.Instance.NavigateTo(new SelectCompany(NavigationService.Instance));
                            }
                        }
                    }
                    else
                    {
                        // For both modes, the error text from saveRec takes priority over the
                        // generic message.
                        if (_mode == 2)
                        {
                            if (!CommonFnc.blankStr(errStr))
                                PopupService.Instance.ShowError("Failed to modify company", errStr);
                            else
                                PopupService.Instance.ShowError("Error", "Failed to modify company. Please try again.");
                        }
                        else if (!CommonFnc.blankStr(errStr))
                        {
                            PopupService.Instance.ShowError("Failed to create company", errStr);
                        }
                        else
                        {
                            PopupService.Instance.ShowError("Error", "Failed to create company. Please try again.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the capacity check, saveRec's task or the follow-up steps
                    // ends here. A company that was already created stays created.
                    PopupService.Instance.ShowError("Error", "Error creating company: " + ex.Message);
                }
            }
            finally
            {
                // Clearing the flag also re-enables the sidebar through the IsCreatingCompany
                // setter.
                IsCreatingCompany = false;
                CompleteProgressRequested?.Invoke();
            }
        }

        /// <summary>
        /// Opening the extra details fills a blank print name from the company name. Closing them
        /// leaves every value as it is.
        /// </summary>
        private void onMoreDetails(object obj)
        {
            ShowMoreDetails = !ShowMoreDetails;
            if (ShowMoreDetails && string.IsNullOrWhiteSpace(PrintName) && !string.IsNullOrWhiteSpace(CompanyName))
                PrintName = CompanyName;
        }

        #endregion

        #region Save

        /// <summary>
        /// In edit mode, asks whether standard printing formats should be updated when the
        /// print name or address has changed. Asked before the save starts.
        /// </summary>
        private async Task askStdFormatUpdateUpfrontAsync()
        {
            // Reset first, so that create mode, an unchanged edit, or any failure below leaves the
            // formats untouched.
            _updateStdFormatsConfirmed = false;
            if (_mode != 2)
                return;

            try
            {
                // A blank print name falls back to the company name, as in loadCompanyDetails and
                // saveRec, so leaving it blank compares as the company name.
                string printName = (_printName ?? "").Trim();
                if (string.IsNullOrEmpty(printName))
                    printName = (_companyName ?? "").Trim();

                // The original four lines are combined into one text to match the edited Address
                // box. The update later runs only if the answer here is yes and saveRec's own
                // line-by-line comparison after saving also finds a change.
                string origAddress = CommonFunctions.combineAddress(_origAddr1ForStdFmt, _origAddr2ForStdFmt, _origAddr3ForStdFmt, _origAddr4ForStdFmt);
                if (sameByVb6CompareStr(_origPrintNameForStdFmt, printName) && sameByVb6CompareStr(origAddress, _address))
                    return;

                // The lookup runs on a worker thread. With no standard format at all, no question
                // is asked and the flag stays false.
                bool anyStdFormat = await Task.Run(() => new PrintingService().checkIfAnyStdFormatExist());
                if (!anyStdFormat)
                {
                    CommonFnc.logErrorToFile("CreateCompanyViewModel.askStdFormatUpdateUpfrontAsync",
                        "no standard format exists (CheckIfAnyStdFormatExist = false) — prompt intentionally not shown");
                    return;
                }

                // Asked on the UI thread before the busy flag and progress start, so the dialog
                // does not interrupt the progress overlay.
                _updateStdFormatsConfirmed = PopupService.Instance.AskYesNo("Do you wish to update Standard Document/Voucher Printing Formats also ?", "Update Standard Printing Formats !");
            }
            catch (Exception ex)
            {
                // Failing to ask counts as no, and the formats are left unchanged.
                _updateStdFormatsConfirmed = false;
                CommonFnc.logErrorToFile("CreateCompanyViewModel.askStdFormatUpdateUpfrontAsync",
                    "could not raise the standard-format prompt before saving; formats were left unchanged : " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Writes the new print name and address into every existing standard printing format,
        /// if the user confirmed it.
        /// </summary>
        private void updateStandardFormatsOnCompanyEdit(string printName)
        {
            try
            {
                // Called from saveRec only after a successful company edit whose print name or
                // address changed. This line adds the user's answer as a further condition.
                if (!_updateStdFormatsConfirmed)
                    return;

                var printingService = new PrintingService();
                // Each id is tried in turn. Ids without a standard format, or whose format fails
                // to load, are skipped, and a failure on one id is logged without stopping the
                // rest.
                int[] reportIds = { 1, 2, 9, 10, 6, 11, 7, 8, 13, 3, 12, 4, 5, 14, 15, 16, 17, 18, 19, 602, 607, 23, 705, 706, 707, 708, 709, 710, 701, 702, 703, 704, 24 };
                // The address is read from CompSettings, the same values saveRec compared with the
                // originals, and folded into two lines by makeAddressIn2Lines.
                PrintingService.makeAddressIn2Lines(CompSettings.Address1, CompSettings.Address2, CompSettings.Address3, CompSettings.Address4, out string addressLine1, out string addressLine2);

                foreach (int reportId in reportIds)
                {
                    try
                    {
                        if (!printingService.checkIfStdFormatExisits(reportId))
                            continue;

                        // The same large-format flag is used for loading and for saving, so a
                        // format is written back in the form it was read.
                        bool isLargeFormat = !RepIDs.isSmallDocFormat(reportId);
                        bool loadFailed = false;
                        var stdConfig = printingService.loadStdConfigDTO(reportId, ref loadFailed, isLargeFormat);
                        if (stdConfig == null || loadFailed)
                            continue;

                        stdConfig.CompName = printName;
                        stdConfig.Address1 = addressLine1;
                        stdConfig.Address2 = addressLine2;
                        // The signature line becomes "For " plus the print name, for example "For
                        // Acme".
                        stdConfig.Sign1 = "For " + printName;

                        // Landscape mode and the extra flags are read before saving so the finally
                        // block can write them back. landscapeNotFound means there was no
                        // landscape setting to restore.
                        bool landscapeNotFound = false;
                        bool landscape = printingService.getLandscapeMode(reportId, ref landscapeNotFound);
                        var additionalFields = printingService.getAdditionalFldsForSyteRia(reportId);
                        try
                        {
                            printingService.saveStdConfigDTO(stdConfig, reportId, isLargeFormat);
                        }
                        finally
                        {
                            // Saving the format resets these settings, so put them back.
                            try
                            {
                                if (!landscapeNotFound)
                                    printingService.saveLandscapeMode(reportId, landscape, false, false);
                                // Only the three flags are written back; the last two arguments
                                // are passed as null.
                                if (additionalFields != null)
                                    printingService.saveAdditionalFldsForSyteRia(reportId, additionalFields.PrintHeaderOnEveryPage, additionalFields.PrintFooterOnEveryPage, additionalFields.PrintPartyBalance, null, null);
                            }
                            catch (Exception ex)
                            {
                                CommonFnc.logErrorToFile("CreateCompanyViewModel.updateStandardFormatsOnCompanyEdit",
                                    $"prid={reportId} : landscape/optional-field restore FAILED after saveStdConfigDTO — this format's landscape mode and print-header/footer-on-every-page flags may have been cleared : {ex.Message}", ex);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        CommonFnc.logErrorToFile("CreateCompanyViewModel.updateStandardFormatsOnCompanyEdit",
                            $"prid={reportId} : standard-format update skipped : {ex.Message}", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached only if setting up the service or folding the address fails. Failures on
                // individual formats are caught inside the loop.
                CommonFnc.logErrorToFile("CreateCompanyViewModel.updateStandardFormatsOnCompanyEdit",
                    "standard-format propagation aborted before completing — the operator had already confirmed the update, so formats may still hold the old address : " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Save Company.
        /// </summary>
        private bool saveRec(out string p_ErrStr)
        {
            // The create path and the company-edit path return this value. The branch path returns
            // its own result earlier.
            bool result = true;
            // The trimmed values are written back through the setters, so the form shows what was
            // saved. This runs on the worker thread started by onSaveCompanyAsync.
            CompanyName = (_companyName ?? "").Trim();
            ShortName = (_shortName ?? "").Trim();
            PrintName = (_printName ?? "").Trim();
            PinCode = (_pinCode ?? "").Trim();
            MsmeNo = (_msmeNo ?? "").Trim();

            // Fills a blank data path for provider 1 before the save uses it.
            if (GlobalVars.provider == 1 && string.IsNullOrWhiteSpace(GlobalVars.dataPath))
                GlobalVars.dataPath = CommonFnc.getAccessDataPath();

            if (_mode != 2)
            {
                // For a financial year of "01-04-Y", begFy is "01-04-Y" and fy is Y. The books
                // start falls back to begFy when it is blank or still holds the placeholder.
                string begFy = getBegFY(_selectedFinancialYear).ToString("dd-MM-yyyy");
                int fy = getFY(begFy);
                string booksStart = !string.IsNullOrWhiteSpace(_booksFy) && _booksFy != "DD-MM-YYYY" ? _booksFy : begFy;
                int countryCode = CommonFnc.countryName2Code(_selectedCountry);
                // VAT/GST reporting is turned off for these five country codes and on for every
                // other code.
                bool enableVatGstRep = !(countryCode == 14 || countryCode == 20 || countryCode == 31 || countryCode == 33 || countryCode == 34);
                string companyName = (_companyName ?? "").Trim();
                string printName = (_printName ?? "").Trim();
                if (string.IsNullOrEmpty(printName))
                    printName = companyName;

                // Country and State are written by display name, not code. GSTNo and UdyamNo are
                // upper-cased, CurFY repeats BegFY, and the address goes in as one text.
                string companyXml = new XDocument(
                    new XElement("Company",
                        new XElement("CompanyInfo",
                            new XElement("CompanyName", companyName),
                            new XElement("ShortName", (_shortName ?? "").Trim()),
                            new XElement("PrintName", printName),
                            new XElement("BegFY", begFy),
                            new XElement("CurFY", begFy),
                            new XElement("BooksStart", booksStart),
                            new XElement("DateType", "1"),
                            new XElement("ITPAN", (_itPan ?? "").Trim()),
                            new XElement("ITWard", ""),
                            new XElement("Address", (_address ?? "").Trim()),
                            new XElement("TelNo", (_mobile ?? "").Trim()),
                            new XElement("Fax", ""),
                            new XElement("Email", (_email ?? "").Trim()),
                            new XElement("Country", _selectedCountry),
                            new XElement("State", _selectedState),
                            new XElement("City", _city ?? ""),
                            new XElement("Pincode", (_pinCode ?? "").Trim()),
                            new XElement("CINNo", (_cin ?? "").Trim())),
                        new XElement("VatGst",
                            new XElement("EnableVatGstRep", enableVatGstRep),
                            new XElement("SalesTaxType", "GST"),
                            new XElement("TypeOfDealer", _dealerTypeCode == 1 ? "Composition" : "Regular"),
                            new XElement("GSTNo", (_gstin ?? "").ToUpper())),
                        new XElement("Accounts",
                            new XElement("MSMEType", CommonFnc.getMSMETypeStr2Int(_selectedMsmeType)),
                            new XElement("UdyamNo", (_msmeNo ?? "").ToUpper())))).ToString();

                p_ErrStr = "";
                // The third argument is true for every provider except 1.
                result = new CompanyService().saveCompany(companyXml, ref p_ErrStr, GlobalVars.provider != 1, fy, GlobalVars.dataPath);
                // Cloud sync runs only after a successful save. Its errors are swallowed, so a
                // sync failure never turns a saved company into a failed save.
                if (result && CompSettings.EnableCloudSync)
                {
                    try
                    {
                        string stateJson = CompanyService.GetStateJSON();
                        string syncErr = "";
                        CommonFnc.SaveVchMastDataForCloudSync(1, 0, 0L, 1, false, stateJson, ref syncErr, 2, "", true);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            else
            {
                if (_userBranchDet != null)
                {
                    // The single Address text is split by splitAddress with the arguments 40 and
                    // 4, and the next lines read indices 0 to 3 of the result.
                    string[] addressLines = CommonFnc.splitAddress(_address ?? "", 40, 4);
                    _userBranchDet.Address1 = addressLines[0];
                    _userBranchDet.Address2 = addressLines[1];
                    _userBranchDet.Address3 = addressLines[2];
                    _userBranchDet.Address4 = addressLines[3];
                    _userBranchDet.TelNo = _mobile ?? "";
                    _userBranchDet.Email = _email ?? "";
                    _userBranchDet.ITPAN = _itPan ?? "";
                    p_ErrStr = "";
                    // Only the address, phone, email and PAN from the form reach the branch record
                    // on this path. It returns before the standard-format update, the cloud sync
                    // and the main-window refresh that follow a company edit.
                    bool updated = new BranchService().modifyBranch(_userBranchDet.BranchName, _userBranchDet, ref p_ErrStr);
                    if (updated)
                        new CompanyService().loadCompSettings();
                    return updated;
                }

                string companyName = (_companyName ?? "").Trim();
                string printName = (_printName ?? "").Trim();
                if (string.IsNullOrEmpty(printName))
                    printName = companyName;

                // The print name falls back to the company name here as well, so the stored print
                // name is never blank.
                var company = new CompanyDTO();
                company.CompanyName = companyName;
                company.PrintName = printName;
                company.GSTNo = _gstin ?? "";
                company.Address = _address ?? "";
                company.Country = _selectedCountry;
                company.State = _selectedState;
                company.City = _city ?? "";
                company.PinCode = (_pinCode ?? "").Trim();
                company.ShortName = (_shortName ?? "").Trim();
                company.TelNo = _mobile ?? "";
                company.Email = _email ?? "";
                company.ITPAN = _itPan ?? "";
                company.CIN = _cin ?? "";
                // The books start uses the entered date when present, otherwise the stored one. A
                // parse result of DateTime.MinValue also falls back, so an unreadable entry keeps
                // the stored date.
                company.BooksStart = !string.IsNullOrWhiteSpace(_booksFy) && _booksFy != "DD-MM-YYYY"
                    ? CommonFnc.str2Date(_booksFy)
                    : CompSettings.BooksStart;
                if (company.BooksStart == DateTime.MinValue)
                    company.BooksStart = CompSettings.BooksStart;
                // The MSME type is passed as its display string here, whereas the create XML
                // converts it to a number with getMSMETypeStr2Int.
                company.MSMEType = _selectedMsmeType;
                company.UdyamNo = (_msmeNo ?? "").Trim();
                company.DateType = 1;

                p_ErrStr = "";
                result = new CompanyService().modifyCompany(company, ref p_ErrStr, GlobalVars.provider != 1, GlobalVars.dataPath);
                if (result)
                {
                    // Updated only after modifyCompany succeeds, so IsCompanyNameExists treats the
                    // new name as the open company from then on.
                    GlobalVars.compName = _companyName;

                    // Compares the captured originals with the current CompSettings lines, one by
                    // one. A change in any one of the five values calls the standard-format
                    // update, which still does nothing unless the user said yes before saving.
                    bool compInfoChanged = !sameByVb6CompareStr(_origPrintNameForStdFmt, printName)
                        || !sameByVb6CompareStr(_origAddr1ForStdFmt, CompSettings.Address1)
                        || !sameByVb6CompareStr(_origAddr2ForStdFmt, CompSettings.Address2)
                        || !sameByVb6CompareStr(_origAddr3ForStdFmt, CompSettings.Address3)
                        || !sameByVb6CompareStr(_origAddr4ForStdFmt, CompSettings.Address4);
                    if (compInfoChanged)
                        updateStandardFormatsOnCompanyEdit(printName);
                    else
                        CommonFnc.logErrorToFile("CreateCompanyViewModel.saveRec",
                            "print name and address unchanged (VB6 CheckIfCompInfoChanged = False) — standard-format prompt intentionally not shown");

                    if (CompSettings.EnableCloudSync)
                    {
                        try
                        {
                            string stateJson = CompanyService.GetStateJSON();
                            string syncErr = "";
                            // The same call as after a create, except that the fourth argument is
                            // 2 here and 1 there.
                            CommonFnc.SaveVchMastDataForCloudSync(1, 0, 0L, 2, false, stateJson, ref syncErr, 2, "", true);
                        }
                        catch (Exception)
                        {
                        }
                    }

                    // saveRec runs off the UI thread, so the main-window refresh is sent to the
                    // dispatcher. Invoke blocks the worker until the refresh finishes.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        ((Application.Current.MainWindow as MainWindow)?.DataContext as MainWindowViewModel)?.RefreshAfterUserSwitch();
                    }));
                }
            }
            return result;
        }

        /// <summary>
        /// Registers the newly created company against the current licence. Failures are logged only.
        /// </summary>
        private async Task RegisterNewCompanyAgainstLicenseAsync()
        {
            try
            {
                // A demo copy, a missing licence or a blank serial skips registration, matching
                // the capacity check skipped before saving.
                if (GlobalVars.DEMO_COPY || GlobalVars.LicenseInfo == null || string.IsNullOrWhiteSpace(GlobalVars.LicenseInfo.SerialNo))
                    return;

                // Registration needs the company GUID from the loaded configuration.
                // onSaveCompanyAsync calls this method after loadCompanyConfig.
                string compGuid = CompanyConfig.compGUID;
                if (string.IsNullOrWhiteSpace(compGuid))
                    return;

                var (backend, connectionString) = CompInfoConnectionResolver.Resolve();
                var claimService = new CompanyClaimService(AppDomain.CurrentDomain.BaseDirectory, new LicenseApiClient(null), backend, connectionString);
                CompanyClaimResult claim = await claimService.EnsureCompanyRegisteredAsync(compGuid, _companyName, _gstin);
                // A refusal is shown but does not undo the create. The caller goes on to log in
                // and navigate.
                if (!claim.Allowed)
                {
                    PopupService.Instance.ShowError("Company Restricted", claim.ErrorMessage ?? "This company could not be registered against the current licence.");
                }
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("RegisterNewCompanyAgainstLicenseAsync", ex.Message, ex, "RegisterNewCompanyAgainstLicenseAsync");
            }
        }

        private DateTime getBegFY(string p_FYDate)
        {
            // Read as CommonFnc.ifDateIsValid reads it, so every date the form accepts parses. If
            // parsing fails, the result is DateTime.MinValue (01-01-0001) with no error, so
            // callers depend on the input having been validated first.
            return CommonFnc.str2Date(p_FYDate);
        }

        /// <summary>
        /// Reads the last four characters as the year, so "01-04-Y" gives Y and a non-numeric tail
        /// gives 0. Callers pass a date already formatted as dd-MM-yyyy.
        /// </summary>
        private int getFY(string fy)
        {
            if (!int.TryParse(fy.Substring(fy.Length - 4), out int year))
                return 0;
            return year;
        }

        #endregion

        #region Validation

        /// <summary>
        /// Validate email format using regex
        /// </summary>
        /// <param name="email">Email address to validate</param>
        /// <returns>True if valid email format, false otherwise</returns>
        public bool IsValidEmail(string email)
        {
            // Empty email is optional
            if (string.IsNullOrWhiteSpace(email))
                return true;

            // Simple regex for email validation
            string pattern = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";
            return Regex.IsMatch(email, pattern);
        }

        /// <summary>
        /// Validate mobile number format (10 digits)
        /// </summary>
        /// <param name="mobile">Mobile number to validate</param>
        /// <returns>True if valid mobile format, false otherwise</returns>
        public bool IsValidMobile(string mobile)
        {
            // Empty mobile is optional
            if (string.IsNullOrWhiteSpace(mobile))
                return true;

            // 10 digits only
            string pattern = @"^\d{10}$";
            // Exactly ten digits and nothing else, so spaces, "+" or a country prefix fail.
            return Regex.IsMatch(mobile, pattern);
        }

        /// <summary>
        /// Validate PAN format
        /// </summary>
        /// <param name="pan">PAN to validate</param>
        /// <returns>True if valid PAN format, false otherwise</returns>
        public bool IsValidPAN(string pan)
        {
            // Empty PAN is optional
            if (string.IsNullOrWhiteSpace(pan))
                return true;

            // The value is upper-cased before matching, so a lower-case entry passes. The ItPan
            // property itself is not changed here.
            pan = pan.Trim().ToUpper();
            // PAN format: AAAAA9999A (5 letters, 4 digits, 1 letter)
            string pattern = @"^[A-Z]{5}[0-9]{4}[A-Z]{1}$";
            return Regex.IsMatch(pan, pattern);
        }

        /// <summary>
        /// Validate GSTIN format
        /// </summary>
        /// <param name="gstin">GSTIN to validate</param>
        /// <returns>True if valid GSTIN format, false otherwise</returns>
        public bool IsValidGSTIN(string gstin)
        {
            // Empty GSTIN is optional
            if (string.IsNullOrWhiteSpace(gstin))
                return true;

            // Only the trimmed length is checked; the contents are checked by the online lookup.
            gstin = gstin.Trim();

            // GSTIN must be exactly 15 characters
            if (gstin.Length != 15)
                return false;

            return true;
        }

        /// <summary>
        /// Validate PIN Code format (6 digits)
        /// </summary>
        /// <param name="pinCode">PIN Code to validate</param>
        /// <returns>True if valid PIN Code format, false otherwise</returns>
        public bool IsValidPinCode(string pinCode)
        {
            // Empty PIN is optional
            if (string.IsNullOrWhiteSpace(pinCode))
                return true;

            // 6 digits
            string pattern = @"^\d{6}$";
            // Exactly six digits with no spaces. This check runs on save only when the PIN field
            // is enabled.
            return Regex.IsMatch(pinCode, pattern);
        }
        /// <summary>
        /// Validate Books F.Y. format: blank is allowed; otherwise it must contain a
        /// separator (., /, -) and be at most 11 characters long.
        /// </summary>
        /// <param name="booksFy"></param>
        /// <returns></returns>
        public bool IsValidBooksFy(string booksFy)
        {
            // The placeholder text counts as blank.
            if (string.IsNullOrWhiteSpace(booksFy) || booksFy == "DD-MM-YYYY")
                return true;

            // Any of ".", "/" or "-" satisfies the separator rule. "1-4" passes here and is
            // completed by AutoCompleteYear, while "01042024" fails because it has no separator.
            bool hasSeparator = booksFy.Contains(".") || booksFy.Contains("/") || booksFy.Contains("-");
            if (!hasSeparator)
                return false;

            return booksFy.Length <= 11;
        }

        #endregion

        #region Country

        /// <summary>
        /// Proper initialization of the form after the countries selector change in createcompany host file.
        /// </summary>
        public void countryChanged()
        {
            // Public entry point that the SelectedCountry setter calls on every real change.
            applyCountryRules();
        }

        /// <summary>
        /// Proper initialization of the form after the countries selector change in createcompany host file.
        /// - Country India(1) or UAE(13): state enabled
        /// - India: city, PIN, CIN enabled
        /// - Others: disabled
        /// - GSTIN label: country codes 1, 12, 2, 50, 11 → "GSTIN"; others → "TIN"
        /// </summary>
        private void applyCountryRules()
        {
            // An unknown country name yields whatever code countryName2Code returns, which then
            // matches none of the codes tested below, so every optional field is disabled.
            int countryCode = CommonFnc.countryName2Code(_selectedCountry);

            bool isIndia      = countryCode == 1;
            bool isUAE        = countryCode == 13;
            bool stateEnabled = isIndia || isUAE;   // India or UAE

            // Five codes, 1 among them, label the tax number "GSTIN"; every other code labels it
            // "TIN".
            bool isGstCountry = isIndia || countryCode == 12 || countryCode == 2 ||
                                countryCode == 50 || countryCode == 11;

            IsStateEnabled   = stateEnabled;
            IsCityEnabled    = isIndia;
            IsPincodeEnabled = isIndia;
            IsCINEnabled     = isIndia;

            // Code 13 renames the state field to "Emirates" while keeping it enabled.
            StateLabel  = isUAE ? "Emirates"         : "State";
            GstinLabel  = isGstCountry ? "GSTIN"     : "TIN";

            // Hints shown while the field is disabled read "NA".
            StateHint   = stateEnabled ? "Select state"  : "NA";
            CityHint    = isIndia      ? "Enter city"    : "NA";
            PinCodeHint = isIndia      ? "Enter PIN code": "NA";
            CinHint     = isIndia      ? "Enter CIN"     : "NA";
            GstinHint   = isGstCountry ? "Enter GSTIN"   : "Enter TIN";

            // Repopulate state list after country change
            States.Clear();
            // The state list is filled only for the two countries with an enabled state field; for
            // any other country it stays empty.
            if (stateEnabled)
            {
                foreach (var s in CommonFnc.getStatesList(countryCode))
                    States.Add(s);
            }
            // The location fields are cleared on every country change, including in edit mode,
            // which is why callers restore them after setting the country.
            SelectedState = "";
            City     = "";
            PinCode  = "";
            Cin      = "";
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Auto-complete date year: if the date only has d-m format, append the
        /// year from the selected financial year date.
        /// </summary>
        private string AutoCompleteYear(string dateStr)
        {
            if (string.IsNullOrWhiteSpace(dateStr))
                return dateStr;
            // Determine year to use
            int yr = 0;
            // The year comes from SelectedFinancialYear only when ifDateIsValid accepts it and
            // DateTime.TryParse reads it. A failed parse leaves DateTime.MinValue, and the
            // fallback below is used.
            if (!string.IsNullOrWhiteSpace(SelectedFinancialYear) &&
                CommonFnc.ifDateIsValid(SelectedFinancialYear))
            {
                DateTime.TryParse(SelectedFinancialYear, out DateTime fyDate);
                if (fyDate != DateTime.MinValue)
                    yr = fyDate.Year;
            }
            // Before April the previous calendar year is used; from April on, the current one.
            if (yr == 0)
                yr = DateTime.Now.Month < 4 ? DateTime.Now.Year - 1 : DateTime.Now.Year;

            // Split on any separator (/ . -) — preserve that separator in recombined string
            string sep = dateStr.Contains("/") ? "/" : dateStr.Contains(".") ? "." : "-";
            // The separator kept is "/" if present, else ".", else "-", so "5.6" becomes "5.6.Y".
            // Empty parts are dropped, so "05--06" also counts as two parts.
            string[] parts = dateStr.Split(new[] { '-', '/', '.' }, StringSplitOptions.RemoveEmptyEntries);
            // Only two-part input is completed, and only when the result validates. A full date,
            // or anything that does not validate, is returned unchanged.
            if (parts.Length == 2)
            {
                string candidate = parts[0] + sep + parts[1] + sep + yr;
                if (CommonFnc.ifDateIsValid(candidate))
                    return candidate;
            }
            return dateStr;
        }

        #endregion

        #region GSTIN

        /// <summary>
        /// Validates a complete 15-character GSTIN as soon as it is entered, in the background.
        /// </summary>
        private void tryAutoValidateGSTIN()
        {
            // Keeps a lookup from starting while another is queued or running, including the Gstin
            // changes a failed lookup makes.
            if (_isAutoValidatingGSTIN)
                return;

            string gstin = (_gstin ?? string.Empty).Trim().ToUpper();
            // Any length other than 15 forgets the last looked-up value, so typing the same GSTIN
            // again later is checked again.
            if (gstin.Length != 15)
            {
                _lastAutoValidatedGstin = "";
                return;
            }
            // The value was already sent for lookup, so it is not looked up again.
            if (gstin == _lastAutoValidatedGstin)
                return;

            _isAutoValidatingGSTIN = true;
            // With no application dispatcher, the lookup runs synchronously inside the setter and
            // the flag is cleared afterwards.
            Dispatcher dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null)
            {
                try
                {
                    ValidateGSTINEntry(false);
                }
                finally
                {
                    _isAutoValidatingGSTIN = false;
                }
                return;
            }

            // Otherwise the lookup is queued at Background priority, so the setter returns and the
            // typed text renders first. The lookup then runs on the UI thread under a wait cursor,
            // and the previous cursor is restored afterwards.
            dispatcher.BeginInvoke(new Action(() =>
            {
                Cursor previousCursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    ValidateGSTINEntry(false);
                }
                finally
                {
                    Mouse.OverrideCursor = previousCursor;
                    _isAutoValidatingGSTIN = false;
                }
            }), DispatcherPriority.Background);
        }

        /// <summary>
        /// Validates the GSTIN online (Indian companies only) and fills in the company details.
        /// </summary>
        /// <param name="p_OnSaving"></param>
        /// <returns></returns>
        public bool ValidateGSTINEntry(bool p_OnSaving = false)
        {
            // Skip if GSTIN is empty (not required)
            if (string.IsNullOrWhiteSpace(Gstin))
                return true;

            // In edit mode an unchanged GSTIN is not validated again.
            if (_mode == 2)
            {
                // An unchanged GSTIN in edit mode is accepted without going online, whether typed
                // or saved.
                if (string.Equals(Gstin?.Trim(), _savedGstin?.Trim(), StringComparison.OrdinalIgnoreCase))
                    return true;
            }

            // Only validate GSTIN if country is India
            if (CommonFnc.countryName2Code(SelectedCountry) == 1)
            {
                // Outside India, no lookup happens and the GSTIN is accepted. While typing, and on
                // save in edit mode, a value not already looked up is checked online. On save in
                // create mode the lookup is skipped, because it already ran while typing.
                if (!p_OnSaving || _mode == 2)
                {
                    string gstin = (Gstin ?? string.Empty).Trim().ToUpper();
                    if (gstin == _lastAutoValidatedGstin)
                        return true;
                    // Recorded before the lookup, so a value that fails is not looked up again
                    // until the GSTIN changes.
                    _lastAutoValidatedGstin = gstin;
                    return UpdateCompanyDets4GSTNo();
                }
            }
            return true;
        }

        private bool UpdateCompanyDets4GSTNo()
        {
            try
            {
                string gstin = "";
                Microsoft.VisualBasic.Collection addressCol = null;
                string responseJson = "";
                string tradeName = "";
                var oCol = new Microsoft.VisualBasic.Collection();
                bool proceed = true;

                // Reads the property as typed, without trimming or upper-casing, and that is the
                // value passed to CheckGSTIN1.
                gstin = Gstin;
                if (!string.IsNullOrWhiteSpace(gstin))
                {
                    var bwsService = new BWSService();
                    // Running the check through Task.Run before Wait keeps its continuation off
                    // the UI thread, so waiting here does not deadlock, although the UI is held
                    // until it finishes.
                    Task<bool> internetCheck = Task.Run(async () => await bwsService.isInternetAvailable());
                    internetCheck.Wait();
                    if (!internetCheck.Result)
                    {
                        PopupService.Instance.ShowWarning("Internet Connection Error !", "Internet Connection is not available. Please connect your machine to the internet.");
                        return false;
                    }

                    // CheckGSTIN1 fills responseJson, addressCol and tradeName through ref and
                    // adds items to oCol. A false result is treated as an invalid GSTIN.
                    if (new GSTFunc().CheckGSTIN1(gstin, ref responseJson, ref addressCol, ref tradeName, false, oCol))
                    {
                        // The first item of oCol is shown as the GSTIN's status. Any status other
                        // than "Active" asks before filling details, and answering no still
                        // returns true, so the GSTIN itself is accepted.
                        if (oCol.Count > 0 && CommonFnc.compareStr((string)oCol[1], "Active") != 0)
                        {
                            proceed = PopupService.Instance.AskYesNo($"GSTIN specified is '{((string)oCol[1]).ToLower()}'. " +
                                $"Do you want to update the company details?", $"{(string)oCol[1]} GSTIN !!");
                        }
                        if (proceed)
                            SetCompanyDets4GSTNo(gstin, responseJson, addressCol, tradeName, oCol);
                        return true;
                    }

                    PopupService.Instance.ShowWarning("Invalid GSTIN !!", "GSTIN specified is Invalid.");
                    // In edit mode Gstin goes back to the saved value; any lookup this triggers
                    // finds it equal to _savedGstin and returns without going online. In create
                    // mode the fields a lookup would fill are cleared, but Gstin keeps the
                    // rejected value.
                    if (_mode == 2)
                    {
                        // Restore saved GSTIN so the operator keeps their valid value
                        Gstin = _savedGstin;
                    }
                    else
                    {
                        // Clear stale company data when GSTIN is invalid/not found.
                        CompanyName = string.Empty;
                        Address = string.Empty;
                        PinCode = string.Empty;
                        City = string.Empty;
                        SelectedState = string.Empty;
                        ItPan = string.Empty;
                    }
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                // Any exception, including one from the internet check, becomes a yes/no question.
                // Answering yes accepts the GSTIN without filling in any details.
                return PopupService.Instance.AskYesNo("Unable to verify GSTIN online. Do you want to continue with the entered GSTIN?","GSTIN Verification Failed");
            }
        }

        /// <summary>
        /// Fills in the company details returned by the GSTIN lookup.
        /// </summary>
        /// <param name="p_GSTNo"></param>
        /// <param name="p_ResponseJson"></param>
        /// <param name="p_AddressCol"></param>
        /// <param name="p_TradeName"></param>
        /// <param name="p_OCol"></param>
        private void SetCompanyDets4GSTNo(string p_GSTNo, string p_ResponseJson, Microsoft.VisualBasic.Collection p_AddressCol,
            string p_TradeName, Microsoft.VisualBasic.Collection p_OCol)
        {
            // Any exception while reading the collections is swallowed. Fields already set before
            // the failure keep their new values.
            try
            {
                string panNo = "";
                // A taxpayer type that blanks state and city and gets no PAN.
                string nonResidentType = "Non-Resident Online Services Provider and/or Non-Resident Online Money Gaming Supplier";

                // Set first. Through the CompanyName setter, the print name follows when it was
                // blank or matched the old name.
                CompanyName = p_TradeName;

                // Build the full company address from the address collection (indices 1..4)
                if (p_AddressCol != null && p_AddressCol.Count >= 4)
                {
                    // Microsoft.VisualBasic.Collection is indexed from 1. Blank lines among items
                    // 1 to 4 are dropped and the rest are joined with newlines.
                    var lines = new List<string>();
                    if (!string.IsNullOrWhiteSpace((string)p_AddressCol[1])) lines.Add((string)p_AddressCol[1]);
                    if (!string.IsNullOrWhiteSpace((string)p_AddressCol[2])) lines.Add((string)p_AddressCol[2]);
                    if (!string.IsNullOrWhiteSpace((string)p_AddressCol[3])) lines.Add((string)p_AddressCol[3]);
                    if (!string.IsNullOrWhiteSpace((string)p_AddressCol[4])) lines.Add((string)p_AddressCol[4]);
                    Address = string.Join("\n", lines);
                }

                // Item 11 is taken as the PIN code when the collection has that many items.
                if (p_AddressCol != null && p_AddressCol.Count >= 11)
                    PinCode = (string)p_AddressCol[11];

                // The country is switched to India before state and city are set, because a
                // country change clears them. State and city are assigned below so they survive.
                if (CommonFnc.countryName2Code(SelectedCountry) != 1)
                    SelectedCountry = "India";

                // State (index 10) and city (index 9), unless the taxpayer is outside the states.
                if (p_AddressCol != null && p_AddressCol.Count >= 10 && p_OCol != null && p_OCol.Count >= 2)
                {
                    // Item 10 is the state and item 9 the city. "Other Territory", or the
                    // non-resident taxpayer type, clears both instead.
                    string stateName = (string)p_AddressCol[10];
                    string taxPayerType = (string)p_OCol[2];
                    if (CommonFnc.compareStr(stateName, "Other Territory") != 0 && CommonFnc.compareStr(taxPayerType, nonResidentType) != 0)
                    {
                        SelectedState = stateName;
                        if (p_AddressCol.Count >= 9)
                            City = (string)p_AddressCol[9];
                    }
                    else
                    {
                        SelectedState = "";
                        City = "";
                    }
                }

                // PAN is derived from the GSTIN except for taxpayer types that have none.
                if (!string.IsNullOrWhiteSpace(Gstin) && p_OCol != null && p_OCol.Count >= 2)
                {
                    string taxPayerType = (string)p_OCol[2];
                    if (CommonFnc.compareStr(taxPayerType, "Tax Deductor") != 0
                        && CommonFnc.compareStr(taxPayerType, "Consulate or Embassy of Foreign Country") != 0
                        && CommonFnc.compareStr(taxPayerType, nonResidentType) != 0
                        && Gstin.Length >= 12)
                    {
                        // The PAN is the ten characters at positions 3 to 12 of the GSTIN, after
                        // the two-character prefix. The length check keeps Substring within range.
                        panNo = Gstin.Substring(2, 10);
                    }
                }
                // Assigned even when empty, so for the excluded taxpayer types any PAN shown
                // before is cleared.
                ItPan = panNo;

                if (p_OCol != null && p_OCol.Count >= 2)
                {
                    string taxPayerType = (string)p_OCol[2];
                    // Only the taxpayer type "Composition" gives 1. Any other type resets the code
                    // to 0, so a later lookup can change a Composition result back to Regular.
                    _dealerTypeCode = CommonFnc.compareStr(taxPayerType, "Composition") == 0 ? 1 : 0;
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
