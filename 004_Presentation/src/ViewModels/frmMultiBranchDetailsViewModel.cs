/*
 * Backs the branch details form: it holds each editable field of a branch, loads them from
 * BranchService when the typed name matches a stored branch, copies them back into a BranchDTO,
 * and then creates or modifies that branch. A save runs as a chain of prompts about the voucher
 * series group, user tagging and warehouse tagging, followed by a short-name check. Any prompt can
 * open another page, and that page's return callback resumes the chain at the next step.
 * _branchMast, _branchCode and _originalBranchName are shared by load, save, delete and the GST
 * page callback. Events ask the view to close, refresh its material-centre grid or refocus the
 * branch name.
 */
#pragma warning disable CS0067

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Controller.Helpers;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.Services;
using Controller.DTOs;

namespace Presentation.ViewModels
{
    public partial class frmMultiBranchDetailsViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Appends one timestamped line (hours to milliseconds, no date) to a fixed log file. Any
        /// file error is swallowed, so logging can never break the save chain or a page return.
        /// </summary>
        internal static void tagLog(string msg)
        {
            try { System.IO.File.AppendAllText(@"C:\SyteRia\BranchTagLog.txt",
                DateTime.Now.ToString("HH:mm:ss.fff") + "  " + msg + System.Environment.NewLine); } catch { }
        }

        /// <summary>
        /// One service instance per form, used to load, create, modify, delete and check the alias
        /// of a branch.
        /// </summary>
        private readonly BranchService _branchService = new BranchService();

        /// <summary>
        /// Zero means the trimmed BranchName matched no branch master, so doActualSave creates
        /// instead of modifying and delRec does nothing. It is set by validateBranchName and
        /// recomputeBranchCode and cleared by refreshData.
        /// </summary>
        private int _branchCode = 0;
        private long _oldVchSrGrpCode = 0;
        /// <summary>
        /// Name of a series group created from this form; loadDataFromObject prefers it over the
        /// group stored on the branch.
        /// </summary>
        private string _seriesGrpName;
        /// <summary>
        /// Last warehouse created from this form; loadDataFromObject appends it to the loaded
        /// warehouse list before filtering.
        /// </summary>
        private string _mcName;
        /// <summary>
        /// DTO being edited. It is replaced on load, by the GST page callback and by refreshData,
        /// and writeData2Object fills it just before each save.
        /// </summary>
        private BranchDTO _branchMast = new BranchDTO();
        private string _strError;
        /// <summary>
        /// modifyBranch receives this as its key, so a branch renamed on the form is still found
        /// under its stored name.
        /// </summary>
        private string _originalBranchName = null; // tracks DB name before rename

        private string _branchName = "";
        private string _alias;
        private string _companyName;
        /// <summary>
        /// Set by every CompanyName assignment, including programmatic ones, and cleared only in
        /// txtCompName_MyLostFocus.
        /// </summary>
        private bool _compNameChanged = false;
        private string _printName;
        private string _shortName;
        private string _address1;
        private string _address2;
        private string _address3;
        private string _address4;
        private string _itPan;
        private string _ward;
        private string _telNo;
        private string _fax;
        private string _email;
        /// <summary>
        /// Initialised from the company's state code turned into a display name; refreshData
        /// restores the same default.
        /// </summary>
        private string _specifyState = CommonFnc.stateCode2Name(CompSettings.State);
        /// <summary>
        /// These Y/N strings bind to the form's choices, and only the exact value "Y" is treated as
        /// on.
        /// </summary>
        private string _tagVoucherSeriesGroup = "N";
        private string _voucherSeriesGroup = "";
        private string _disableVoucherSeriesGroupFilter = "N";
        private string _tagMasterSeriesGroup = "N";
        private string _masterSeriesGroup;
        private string _disableMasterSeriesGroupFilter = "N";
        private string _configureGstDetails = "N";

        // Warnings
        private bool _showNoVoucherSeriesWarning = false;
        /// <summary>
        /// Shown when the user-tag check finds no user; checkForBranchTaggedinUser keeps it
        /// opposite to ShowTaggedUsersStatus.
        /// </summary>
        private bool _showNoUserWarning = false;
        private bool _showNoMaterialCentreWarning = false;
        private string _taggedUsersText = "";
        private bool _showTaggedUsersStatus = false;

        // Popup
        private bool _isPopupOpen = false;
        /// <summary>
        /// The page shown in the popup overlay while IsPopupOpen is true; ClosePopup clears both
        /// together.
        /// </summary>
        private object _currentPopupPage = null;

        // Top menu
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // Events
        public event EventHandler RequestClose;
        /// <summary>
        /// Raised after a save, delete or popup entry so the view reloads its warehouse grid from
        /// MaterialCentreNames.
        /// </summary>
        public event EventHandler RequestMaterialCentreGridRefresh;
        public event EventHandler RequestFocusBranchName;

        /// <summary>
        /// Asks VchSeriesConfigService to reload its master context. It is called after branch
        /// saves, deletes and popup entries so that later lookups see the change.
        /// </summary>
        private void refreshBranchList()
        {
            new VchSeriesConfigService().RefreshMasterContext();
        }

        /// <summary>
        /// Only ConfigureGSTCommand and CreateUserCommand have enable conditions; the other
        /// commands are always executable. The top-bar back button runs quit, the same as
        /// QuitCommand.
        /// </summary>
        public frmMultiBranchDetailsViewModel()
        {
            StateList = CommonFnc.getStatesList(1, false);
            MaterialCentreNames = new ObservableCollection<string>();

            AddBranchMasterCommand          = new RelayCommand(addBranchMaster);
            SelectVoucherSeriesGroupCommand = new RelayCommand(selectVoucherSeriesGroup);
            SelectMasterSeriesGroupCommand  = new RelayCommand(selectMasterSeriesGroup);
            // Enabled only while BranchName is non-blank, which the BranchName setter re-announces
            // on every change.
            ConfigureGSTCommand             = new RelayCommand(configureGst, _ => IsConfigureGSTEnabled);
            CreateSeriesGroupCommand        = new RelayCommand(o => createSeriesGroup(o));
            CreateUserCommand               = new RelayCommand(createUser, _ => IsCreateUserEnabled);
            CreateMaterialCentreCommand     = new RelayCommand(o => createMaterialCentre(o));
            SaveCommand                     = new RelayCommand(save);
            QuitCommand                     = new RelayCommand(quit);

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText          = "Branch wise Company Details",
                    UsedForListing     = false,
                    ShowStarButton     = false,
                    StarSource         = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource  = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource      = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand        = new RelayCommand(quit)
                }
            };
        }

        // --- Properties ---
        public string BranchName
        {
            get => _branchName;
            // Setting the name does not recompute _branchCode; validateBranchName or
            // recomputeBranchCode must run before the code is relied on.
            set { _branchName = value; OnPropertyChanged(); OnPropertyChanged(nameof(IsConfigureGSTEnabled)); }
        }

        public string Alias
        {
            get => _alias;
            set { _alias = value; OnPropertyChanged(); }
        }

        public string CompanyName
        {
            get => _companyName;
            // Because loads also set this, the flag can stay true after loadDataFromObject until
            // the next focus loss on the company name.
            set { _companyName = value; _compNameChanged = true; OnPropertyChanged(); }
        }

        /// <summary>
        /// Called by the view when the company name loses focus. It copies CompanyName into
        /// PrintName only if CompanyName was assigned since the last call, then clears the flag.
        /// </summary>
        public void txtCompName_MyLostFocus()
        {
            if (_compNameChanged)
            {
                PrintName = CompanyName;
            }
            _compNameChanged = false;
        }

        public string PrintName
        {
            get => _printName;
            set { _printName = value; OnPropertyChanged(); }
        }

        public string ShortName
        {
            get => _shortName;
            set { _shortName = value; OnPropertyChanged(); }
        }

        public string Address1
        {
            get => _address1;
            set { _address1 = value; OnPropertyChanged(); }
        }

        public string Address2
        {
            get => _address2;
            set { _address2 = value; OnPropertyChanged(); }
        }

        public string Address3
        {
            get => _address3;
            set { _address3 = value; OnPropertyChanged(); }
        }

        public string Address4
        {
            get => _address4;
            set { _address4 = value; OnPropertyChanged(); }
        }

        public string ITPAN
        {
            get => _itPan;
            set { _itPan = value; OnPropertyChanged(); }
        }

        public string Ward
        {
            get => _ward;
            set { _ward = value; OnPropertyChanged(); }
        }

        public string TelNo
        {
            get => _telNo;
            set { _telNo = value; OnPropertyChanged(); }
        }

        public string Fax
        {
            get => _fax;
            set { _fax = value; OnPropertyChanged(); }
        }

        public string Email
        {
            get => _email;
            set { _email = value; OnPropertyChanged(); }
        }

        public string SpecifyState
        {
            get => _specifyState;
            set { _specifyState = value; OnPropertyChanged(); }
        }

        public string TagVoucherSeriesGroup
        {
            get => _tagVoucherSeriesGroup;
            set
            {
                _tagVoucherSeriesGroup = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsVoucherSeriesGroupVisible));
                // Every change of the tag re-evaluates the "no voucher series" warning: it is
                // shown whenever the tag is not "Y".
                checkForVchSeriesGrp();
            }
        }

        public bool IsVoucherSeriesGroupVisible => _tagVoucherSeriesGroup == "Y";

        public string VoucherSeriesGroup
        {
            get => _voucherSeriesGroup;
            set { _voucherSeriesGroup = value; OnPropertyChanged(); }
        }

        public string DisableVoucherSeriesGroupFilter
        {
            get => _disableVoucherSeriesGroupFilter;
            set { _disableVoucherSeriesGroupFilter = value; OnPropertyChanged(); }
        }

        public string TagMasterSeriesGroup
        {
            get => _tagMasterSeriesGroup;
            set
            {
                _tagMasterSeriesGroup = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsMasterSeriesGroupVisible));
                // Switching the tag on takes the name from the master series group code stored in
                // _branchMast, not from an earlier pick on the form. Switching it off, or having
                // the feature disabled in company settings, clears the name.
                MasterSeriesGroup = (value == "Y" && CompSettings.EnableMasterSeriesGroup)
                    ? MasterHelper.masterCode2NameIfExist(_branchMast.MasterSeriesGrpCode) : "";
            }
        }

        public bool IsMasterSeriesGroupVisible => _tagMasterSeriesGroup == "Y" && CompSettings.EnableMasterSeriesGroup;
        public bool IsMasterSeriesGroupEnabled => CompSettings.EnableMasterSeriesGroup;

        public string MasterSeriesGroup
        {
            get => _masterSeriesGroup;
            set { _masterSeriesGroup = value; OnPropertyChanged(); }
        }

        public string DisableMasterSeriesGroupFilter
        {
            get => _disableMasterSeriesGroupFilter;
            set { _disableMasterSeriesGroupFilter = value; OnPropertyChanged(); }
        }

        public string ConfigureGSTDetails
        {
            get => _configureGstDetails;
            set { _configureGstDetails = value; OnPropertyChanged(); OnPropertyChanged(nameof(IsConfigureGSTVisible)); }
        }

        public bool IsConfigureGSTVisible => _configureGstDetails == "Y" && CompSettings.SalesTaxReports;
        /// <summary>
        /// Recomputed on each read, so it depends on the BranchName setter raising its change
        /// notice.
        /// </summary>
        public bool IsConfigureGSTEnabled => !string.IsNullOrWhiteSpace(BranchName);

        /// <summary>
        /// Visible only when the company's country setting equals 1.
        /// </summary>
        public bool IsStateVisible => CompSettings.Country == 1;
        public bool IsVatConfigVisible => CompSettings.SalesTaxReports;

        /// <summary>
        /// Warehouse names bound to the grid. The warning and save-chain checks look only at the
        /// first entry, and gridUDT2Col drops blank entries on write-back.
        /// </summary>
        public ObservableCollection<string> MaterialCentreNames { get; set; }
        public ObservableCollection<string> StateList { get; set; }

        public string TaggedUsersText
        {
            get => _taggedUsersText;
            set { _taggedUsersText = value; OnPropertyChanged(); }
        }

        public bool ShowNoVoucherSeriesWarning
        {
            get => _showNoVoucherSeriesWarning;
            set { _showNoVoucherSeriesWarning = value; OnPropertyChanged(); }
        }

        public bool ShowNoUserWarning
        {
            get => _showNoUserWarning;
            set { _showNoUserWarning = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Evaluated on each read: true only when a user session is initialised and the policy's
        /// no-user check returns false. checkForBranchTaggedinUser re-queries CreateUserCommand so
        /// the button follows this value.
        /// </summary>
        public bool IsCreateUserEnabled =>
            Domain.Users.Core.UserSession.isInitialized &&
            !Domain.Users.Policies.UserPolicy.isNoUserExists()();

        public bool ShowNoMaterialCentreWarning
        {
            get => _showNoMaterialCentreWarning;
            set { _showNoMaterialCentreWarning = value; OnPropertyChanged(); }
        }

        public bool ShowTaggedUsersStatus
        {
            get => _showTaggedUsersStatus;
            set { _showTaggedUsersStatus = value; OnPropertyChanged(); }
        }

        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set { _isPopupOpen = value; OnPropertyChanged(); }
        }

        public object CurrentPopupPage
        {
            get => _currentPopupPage;
            set { _currentPopupPage = value; OnPropertyChanged(); }
        }

        // --- Commands ---
        public ICommand AddBranchMasterCommand { get; }
        public ICommand SelectVoucherSeriesGroupCommand { get; }
        public ICommand SelectMasterSeriesGroupCommand { get; }
        public ICommand ConfigureGSTCommand { get; }
        public ICommand CreateSeriesGroupCommand { get; }
        public ICommand CreateUserCommand { get; }
        public ICommand CreateMaterialCentreCommand { get; }
        public ICommand SaveCommand { get; }
        public ICommand QuitCommand { get; }

        // --- Command implementations ---
        private void addBranchMaster(object parameter) { maintainBranchMaster(1); }

        /// <summary>
        /// Records the mode of the most recently opened branch popup so the view can read it.
        /// </summary>
        public int BranchPopupInputMode { get; private set; }

        /// <summary>
        /// Mode 1 opens an empty popup for a new branch; any other mode needs a non-blank
        /// BranchName, which is trimmed and passed to the popup. On a completed entry, every mode
        /// except 2 clears the form first. It then takes the popup's branch name, validates it so a
        /// stored branch loads, and refreshes the grid.
        /// </summary>
        public void maintainBranchMaster(int inputMode)
        {
            if (inputMode != 1 && string.IsNullOrWhiteSpace(BranchName)) { return; }

            BranchPopupInputMode = inputMode;

            var popupForm = new Views.frmVchSeries();
            var pvm = popupForm.ViewModel;
            if (inputMode != 1)
            {
                pvm.setData(inputMode, (BranchName ?? "").Trim());
            }

            // A fresh popup is built each time, so this handler is attached once per opening.
            pvm.RequestClose += (s, e) =>
            {
                ClosePopup();
                if (pvm.EntryDone)
                {
                    // Example: with mode 1 and "North" entered, refreshData empties the form,
                    // BranchName becomes "North", and validateBranchName finds its code and loads
                    // its details.
                    if (inputMode != 2)
                        refreshData();
                    refreshBranchList();
                    BranchName = pvm.BranchName;
                    validateBranchName();
                    RequestMaterialCentreGridRefresh?.Invoke(this, EventArgs.Empty);
                }
            };

            CurrentPopupPage = popupForm;
            IsPopupOpen = true;
        }

        public void ClosePopup()
        {
            IsPopupOpen = false;
            CurrentPopupPage = null;
        }

        private void selectVoucherSeriesGroup(object parameter)
        {
            // The flag lets the voucher series button take focus again when this form is loaded
            // after the config page.
            FocusVchSeriesBtnOnNextLoad = true;
            NavigationService.Instance.NavigateTo(new Views.VoucherSeriesConfig());
        }

        /// <summary>
        /// MasterFormHelper holds one shared pending callback, so only the latest opener receives
        /// the created name. The cleanup leaves alone any callback registered later by another
        /// opener.
        /// </summary>
        private void selectMasterSeriesGroup(object parameter)
        {
            FocusMasterSeriesBtnOnNextLoad = true;

            System.Action<string> onCreated = (createdName) =>
            {
                if (!string.IsNullOrWhiteSpace(createdName))
                    MasterSeriesGroup = createdName.Trim();
            };

            // Replaces any callback still pending from an earlier opener.
            MasterFormHelper.PendingMasterCallback = onCreated;
            MasterFormHelper.OpenAddMasterForm(
                MasterConstants.MAST_SERIES_GRP_MAST,
                false,
                () =>
                {
                    // Only clear if our callback is still the pending one.
                    if (ReferenceEquals(MasterFormHelper.PendingMasterCallback, onCreated))
                        MasterFormHelper.PendingMasterCallback = null;
                });
        }

        /// <summary>
        /// Each flag is set just before navigating away so the matching control can get focus back
        /// when this form loads again; this class only sets them.
        /// </summary>
        public bool FocusVchSeriesBtnOnNextLoad { get; set; } = false;
        public bool FocusMasterSeriesBtnOnNextLoad { get; set; } = false;
        public bool FocusCreateSeriesBtnOnNextLoad { get; set; } = false;
        public bool FocusCreateUserBtnOnNextLoad { get; set; } = false;
        public bool FocusCreateMcBtnOnNextLoad { get; set; } = false;
        public bool FocusVatGstOnNextLoad { get; set; } = false;

        /// <summary>
        /// Copies the current field values into _branchMast first, so the GST page edits what is on
        /// screen. The result comes back through onBranchConfigDone.
        /// </summary>
        private void configureGst(object parameter)
        {
            FocusVatGstOnNextLoad = true;
            writeData2Object();
            _branchMast.ShowBranch = true;
            var page = new Views.CreateVATGSTPage(_branchMast);
            page.BranchConfigDone += onBranchConfigDone;
            NavigationService.Instance.NavigateTo(page);
        }

        /// <summary>
        /// The series page opens preset to select and group all series, with the group name taken
        /// from the branch name. When the name is longer than 10 characters it is cut to 10 and
        /// trimmed, so "Pune City Main" becomes "Pune City".
        /// </summary>
        private void createSeriesGroup(object parameter, Action onReturn = null)
        {
            var page = new Views.FrmMultipleVchSeries();
            var vm = (FrmMultipleVchSeriesViewModel)page.DataContext;
            var branchName = BranchName;
            vm.SelectAll = true;
            vm.SpecifySeriesGroupName = branchName?.Length > 10 ? branchName.Substring(0, 10).Trim() : branchName;
            vm.GroupAllSeries = true;
            // A null onReturn means a direct button click; the save chain passes onReturn so it
            // can resume afterwards.
            if (onReturn == null)
                FocusCreateSeriesBtnOnNextLoad = true;  // only set for direct user-invoked call
            NavigationService.Instance.NavigateToAndOnReturn(page, () =>
            {
                // Nothing is tagged unless the page reports EntryDone, but onReturn still runs, so
                // a cancelled page does not stop the save chain.
                if (vm.EntryDone)
                {
                    TagVoucherSeriesGroup = "Y";
                    // The tag is set to the group name given on the page, which can differ from
                    // the branch name when that name is longer than 10 characters or was edited.
                    VoucherSeriesGroup    = vm.SpecifySeriesGroupName;
                    _seriesGrpName        = vm.SpecifySeriesGroupName;
                    checkForVchSeriesGrp();
                }
                onReturn?.Invoke();
            });
        }

        /// <summary>
        /// The series group is passed only while the tag is "Y"; otherwise the new user gets no
        /// group.
        /// </summary>
        private void createUser(object parameter) => createUserForBranch(BranchName, TagVoucherSeriesGroup == "Y" ? VoucherSeriesGroup : "");

        /// <summary>
        /// Opens a new user profile with the user name, password and confirmation all set to the
        /// branch name, and that branch assigned to the user. On return it resolves the branch code
        /// again from the name, logs whether the branch is now tagged, and refreshes the
        /// tagged-user status. That refresh checks the stored _branchCode, which is still zero for
        /// a branch not yet saved.
        /// </summary>
        private void createUserForBranch(string p_BranchName, string p_VchSeriesGrp, Action onReturn = null)
        {
            tagLog("createUserForBranch: p_BranchName='" + p_BranchName + "' p_VchSeriesGrp='" + p_VchSeriesGrp + "' (form BranchName='" + BranchName + "')");
            var page = new Views.FrmUserProfile(1, "");
            var vm = (FrmUserProfileViewModel)page.DataContext;
            vm.UserName    = p_BranchName;
            vm.Password    = p_BranchName;
            vm.RecheckPassword = p_BranchName;
            vm.SpecifyBranchForUser = true;
            vm.BranchForUser        = p_BranchName;
            if (!string.IsNullOrEmpty(p_VchSeriesGrp))
            {
                vm.VoucherSeriesGroup = true;
                vm.GrpName1           = p_VchSeriesGrp;
            }
            if (onReturn == null)
                FocusCreateUserBtnOnNextLoad = true;  // only set for direct user-invoked call
            NavigationService.Instance.NavigateToAndOnReturn(page, () =>
            {
                int rbCode = MasterHelper.MasterName2CodeIfExist((p_BranchName ?? "").Trim(), MasterConstants.BRANCH_MAST);
                bool tagged = ifBranchTaggedInAnyUser(rbCode, out string taggedUsers);
                tagLog($"createUserForBranch CLOSE: branch='{p_BranchName}' codeNow={rbCode} taggedNow={tagged} users='{taggedUsers}' formBranchName='{BranchName}'");
                // The refresh is skipped once the form's name is blank, for example after the form
                // was cleared.
                if (!string.IsNullOrWhiteSpace(BranchName))
                    checkForBranchTaggedinUser();
                onReturn?.Invoke();
            });
        }

        /// <summary>
        /// Registers onMaterialCentreCreated as the pending callback, then opens a new warehouse
        /// page with its name and print name taken from the branch. The group is the first master
        /// code of type 10 if one exists; a failed lookup counts as zero and leaves the group
        /// unset. The stock, sales and purchase accounts come from fixed master codes 3, 4 and 5.
        /// </summary>
        private void createMaterialCentre(object parameter, Action onReturn = null)
        {
            MasterFormHelper.PendingMasterCallback = onMaterialCentreCreated;

            var page = new Views.Mast_MC(1, ""); // New mode
            var vm = (Mast_MCViewModel)page.DataContext;
            vm.Name = BranchName;
            vm.PrintName = BranchName;
            vm.Alias = "";
            int defaultSchCode = 0;
            try { defaultSchCode = Convert.ToInt32(BusyObj.os.GetFirstMasterCode((short)10));
            } catch { defaultSchCode = 0; }
            if (defaultSchCode != 0)
                vm.GroupName = MasterHelper.masterCode2NameIfExist(defaultSchCode);
            vm.StockAccount    = MasterHelper.masterCode2NameIfExist(3);
            vm.SalesAccount    = MasterHelper.masterCode2NameIfExist(4);
            vm.PurchaseAccount = MasterHelper.masterCode2NameIfExist(5);

            // From the save chain the page's return continues the chain; a direct click sets the
            // focus flag and simply navigates.
            if (onReturn != null)
                NavigationService.Instance.NavigateToAndOnReturn(page, onReturn);
            else
            {
                FocusCreateMcBtnOnNextLoad = true;
                NavigationService.Instance.NavigateTo(page);
            }
        }

        private void save(object parameter) => saveRec();

        /// <summary>
        /// Writes the fields into the DTO and starts the prompt chain. Each step either continues
        /// to the next one directly or hands the next step to a page as its return callback.
        /// </summary>
        private void saveRec()
        {
            tagLog($"=== saveRec ENTER: BranchName='{BranchName}' _branchCode={_branchCode} VSG='{VoucherSeriesGroup}' TagVSG='{TagVoucherSeriesGroup}' ===");
            if (!validateVchSrGrpCodeForDataSync()) return;
            writeData2Object();
            processAtSavingSeries();
        }

        /// <summary>
        /// Creates the branch when _branchCode is zero, otherwise modifies it under
        /// _originalBranchName. On failure it shows the service's message, or a default text when
        /// none is given. On success it reloads company settings and shows a success popup whose
        /// callback clears the form and raises the refresh and focus events.
        /// </summary>
        private void doActualSave()      // inner save once flow is done
        {
            var prevCursor = System.Windows.Input.Mouse.OverrideCursor;
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            try
            {
                _strError = "";

                bool success;
                if (_branchCode == 0)
                    success = _branchService.createBranch(_branchMast, ref _strError);
                else
                    success = _branchService.modifyBranch(_originalBranchName, _branchMast, ref _strError);

                if (!success)
                {
                    // The cursor is restored before the error popup so the dialog does not show
                    // the wait cursor; the finally block restores it again if an exception
                    // escapes.
                    System.Windows.Input.Mouse.OverrideCursor = prevCursor;
                    PopupService.Instance.FieldInvalidMsg(string.IsNullOrWhiteSpace(_strError) ? "Branch could not be saved." : _strError, "Invalid Data !!");
                    return;
                }
                new CompanyService().loadCompSettings(false);
                tagLog("doActualSave DONE: branch='" + BranchName + "' saved");
                System.Windows.Input.Mouse.OverrideCursor = prevCursor;
                PopupService.Instance.ShowSuccess("Data Saved", "Branch details have been saved successfully.", () =>
                { refreshData(); refreshBranchList(); RequestMaterialCentreGridRefresh?.Invoke(this, EventArgs.Empty); RequestFocusBranchName?.Invoke(this, EventArgs.Empty); });
            }
            finally
            {
                System.Windows.Input.Mouse.OverrideCursor = prevCursor;
            }
        }

        /// <summary>
        /// Answer codes are 1 = Yes, 2 = No, 3 = Cancel. Cancel ends the whole save with nothing
        /// stored. Yes opens the series page and resumes at the user step when it returns. No, or a
        /// group already named, goes straight to the user step.
        /// </summary>
        private void processAtSavingSeries()   // Chain #1 — Series Group tagging Q
        {
            if (string.IsNullOrWhiteSpace(VoucherSeriesGroup))
            {
                int ans = PopupService.Instance.AskYesNoCancel("You have not tagged voucher series group in this branch yet.Do you want us to create ?", "Branch Information");
                tagLog($"processAtSaving SERIES-PROMPT choice={ans} (1=Yes,2=No,3=Cancel)");
                if (ans == 3) return;
                if (ans == 1) { createSeriesGroup(null, onReturn: processAtSavingUser); return; }
            }
            processAtSavingUser();
        }

        /// <summary>
        /// Asks only when user creation is allowed and no user has the branch. The check uses
        /// _branchCode, so for a branch not yet saved it asks about code zero. Yes opens a user
        /// page for the trimmed name and resumes at the warehouse step.
        /// </summary>
        private void processAtSavingUser()   // Chain #2 — User Access Q
        {
            bool alreadyTagged = ifBranchTaggedInAnyUser(_branchCode, out string _);
            tagLog($"processAtSaving USER-CHECK: branch='{BranchName}' _branchCode={_branchCode} IsCreateUserEnabled={IsCreateUserEnabled} alreadyTagged={alreadyTagged}");
            if (IsCreateUserEnabled && !alreadyTagged)
            {
                int ans = PopupService.Instance.AskYesNoCancel("This branch is not been tagged in any user(s).Do you wish to tag it now ?", "Branch Information");
                tagLog($"processAtSaving USER-PROMPT choice={ans} (1=Yes,2=No,3=Cancel)");
                if (ans == 3) return;
                if (ans == 1)
                {
                    string branchName = (BranchName ?? "").Trim();
                    string vg = TagVoucherSeriesGroup == "Y" ? (VoucherSeriesGroup ?? "") : "";
                    createUserForBranch(branchName, vg, onReturn: processAtSavingMc);
                    return;
                }
            }
            processAtSavingMc();
        }

        private void processAtSavingMc()   // Chain #3 — Material centre tagging Q
        {
            // Only the first grid entry is inspected, so an empty grid and a grid starting with a
            // blank row both count as untagged.
            if (MaterialCentreNames.Count == 0 || string.IsNullOrWhiteSpace(MaterialCentreNames[0]))
            {
                int ans = PopupService.Instance.AskYesNoCancel("No Warehouse has been tagged with this branch.Do you wish to tag it now ?", "Branch Information");
                tagLog($"processAtSaving MC-PROMPT choice={ans} (1=Yes,2=No,3=Cancel)");
                if (ans == 3) return;
                if (ans == 1) { createMaterialCentre(null, onReturn: processAtSavingFinal); return; }
            }
            processAtSavingFinal();
        }

        /// <summary>
        /// Applies the same dot rule as validateShortName and stops the save if it fails. The
        /// fields are written again because pages opened during the chain may have changed them,
        /// such as the series group set on return or a warehouse added.
        /// </summary>
        private void processAtSavingFinal()   // Chain #4 — Short Name + write-back + save
        {
            if (!string.IsNullOrEmpty(ShortName) && ShortName.Contains("."))
            {
                PopupService.Instance.FieldInvalidMsg("Special character (.)  is not allowed in the company short name.", "Invalid Data !!");
                return;
            }
            writeData2Object();
            doActualSave();
        }

        private bool validateVchSrGrpCodeForDataSync() => true;

        /// <summary>
        /// Maps form values onto _branchMast: "Y"/"N" strings become booleans, null text becomes
        /// empty, and the series group codes are resolved from their names. When a group tag is
        /// off, its code and its report-filter flag are cleared.
        /// </summary>
        private void writeData2Object()
        {
            _branchMast.MasterType        = MasterConstants.BRANCH_MAST;
            _branchMast.BranchName        = (BranchName ?? "").Trim();
            _branchMast.BranchAlias       = Alias ?? "";
            _branchMast.StateCode         = CommonFnc.stateName2Code(SpecifyState);
            _branchMast.SpecifyVchSeriesGrp   = TagVoucherSeriesGroup == "Y";
            _branchMast.SpecifyMasterSeriesGrp = TagMasterSeriesGroup == "Y";

            if (_branchMast.SpecifyVchSeriesGrp)
            {
                _branchMast.VchSeriesGrpName = VoucherSeriesGroup ?? "";
                _branchMast.VchSeriesGrpCode = MasterHelper.MasterName2CodeIfExist(VoucherSeriesGroup ?? "", MasterConstants.VCH_SERIES_GRP_MAST);
                _branchMast.DisableVchSeriesFilterOnReport = DisableVoucherSeriesGroupFilter == "Y";
            }
            else
            {
                _branchMast.VchSeriesGrpCode = 0;
                _branchMast.VchSeriesGrpName = "";
                _branchMast.DisableVchSeriesFilterOnReport = false;
            }

            if (_branchMast.SpecifyMasterSeriesGrp)
            {
                _branchMast.MasterSeriesGrpCode = MasterHelper.MasterName2CodeIfExist(MasterSeriesGroup ?? "", MasterConstants.MAST_SERIES_GRP_MAST);
                // The master group name is always stored empty; only the resolved code carries the
                // selection.
                _branchMast.MastSeriesGrpName = "";
                _branchMast.DisableMastSeriesFilterOnReport = DisableMasterSeriesGroupFilter == "Y";
            }
            else
            {
                _branchMast.MasterSeriesGrpCode = 0;
                _branchMast.DisableMastSeriesFilterOnReport = false;
            }

            _branchMast.Address1    = Address1 ?? "";
            _branchMast.Address2    = Address2 ?? "";
            _branchMast.Address3    = Address3 ?? "";
            _branchMast.Address4    = Address4 ?? "";
            _branchMast.ITPAN       = ITPAN ?? "";
            _branchMast.ITWard      = Ward ?? "";
            _branchMast.TelNo       = TelNo ?? "";
            _branchMast.Fax         = Fax ?? "";
            _branchMast.Email       = Email ?? "";
            _branchMast.ConfigureVAT = ConfigureGSTDetails == "Y";
            _branchMast.MCNameCol   = gridUDT2Col();
            // Only state code 18 keeps the state cess settings; any other state clears the flag
            // and its caption.
            if (_branchMast.StateCode != 18)
            {
                _branchMast.StateCess          = false;
                _branchMast.StateCessCaption   = "";
            }
            _branchMast.CompName    = (CompanyName ?? "").Trim();
            _branchMast.PrintName   = (PrintName ?? "").Trim();
            _branchMast.ShortName   = (ShortName ?? "").Trim();
        }

        /// <summary>
        /// Looks the branch up by trimmed name and leaves everything unchanged when none is found.
        /// The DTO becomes the edited object, and its name is recorded as the key for later
        /// modifies.
        /// </summary>
        private void loadDataFromObject()
        {
            var dto = _branchService.getBranch((BranchName ?? "").Trim());
            if (dto == null) return;

            _branchMast = dto;
            _originalBranchName = (BranchName ?? "").Trim();   // snapshot DB key before any rename
            _oldVchSrGrpCode    = dto.VchSeriesGrpCode;
            Alias      = dto.BranchAlias;
            SpecifyState = CommonFnc.stateCode2Name(dto.StateCode);
            TagMasterSeriesGroup = dto.SpecifyMasterSeriesGrp ? "Y" : "N";
            // A series group created from this form wins over the group stored on the branch, so
            // it shows up after the reload that follows its creation.
            if (!string.IsNullOrWhiteSpace(_seriesGrpName))
            {
                TagVoucherSeriesGroup = "Y";
                VoucherSeriesGroup    = _seriesGrpName;
            }
            else
            {
                TagVoucherSeriesGroup = dto.SpecifyVchSeriesGrp ? "Y" : "N";
                VoucherSeriesGroup    = MasterHelper.masterCode2NameIfExist(dto.VchSeriesGrpCode);
            }
            MasterSeriesGroup = MasterHelper.masterCode2NameIfExist(dto.MasterSeriesGrpCode);
            DisableVoucherSeriesGroupFilter = dto.DisableVchSeriesFilterOnReport ? "Y" : "N";
            DisableMasterSeriesGroupFilter  = dto.DisableMastSeriesFilterOnReport ? "Y" : "N";
            Address1    = dto.Address1;
            Address2    = dto.Address2;
            Address3    = dto.Address3;
            Address4    = dto.Address4;
            ITPAN       = dto.ITPAN;
            Ward        = dto.ITWard;
            TelNo       = dto.TelNo;
            Fax         = dto.Fax;
            Email       = dto.Email;
            ConfigureGSTDetails = dto.ConfigureVAT ? "Y" : "N";

            // A warehouse created from this form is added to the loaded list. Names that no longer
            // resolve to a warehouse master code are then dropped from the grid.
            MaterialCentreNames.Clear();
            if (!string.IsNullOrWhiteSpace(_mcName))
                dto.MCNameCol.Add(_mcName);
            foreach (var mc in dto.MCNameCol)
            {
                int mcCode = MasterHelper.MasterName2CodeIfExist(mc, MasterConstants.MC_MAST);
                if (mcCode != 0) MaterialCentreNames.Add(mc);    // filter mc that no longer exists in master
            }
            CompanyName = dto.CompName;
            PrintName   = dto.PrintName;
            ShortName   = dto.ShortName;
        }

        /// <summary>
        /// Clears all state for a new entry. Setting TagVoucherSeriesGroup to "N" turns the series
        /// warning on, but the later line turns it off, so a cleared form shows no warnings.
        /// </summary>
        private void refreshData()
        {
            _branchMast     = new BranchDTO();
            _branchCode     = 0;
            _originalBranchName = null;
            _seriesGrpName  = "";
            _mcName         = "";
            Alias   = "";
            SpecifyState = CommonFnc.stateCode2Name(CompSettings.State);
            BranchName = "";
            VoucherSeriesGroup    = "";
            MasterSeriesGroup     = "";
            TagMasterSeriesGroup  = "N";
            TagVoucherSeriesGroup = "N";
            DisableVoucherSeriesGroupFilter = "N";
            DisableMasterSeriesGroupFilter  = "N";
            Address1 = "";
            Address2 = "";
            Address3 = "";
            Address4 = "";
            ITPAN   = "";
            Ward    = "";
            TelNo   = "";
            Fax     = "";
            Email   = "";
            CompanyName = "";
            PrintName   = "";
            ShortName   = "";
            MaterialCentreNames.Clear();
            ShowNoVoucherSeriesWarning = false;
            ShowNoUserWarning          = false;
            ShowNoMaterialCentreWarning = false;
            ShowTaggedUsersStatus      = false;
        }

        /// <summary>
        /// Resolves the code from the trimmed name. A blank name only zeroes the code and leaves
        /// the warnings as they are. The tagged-user check runs before a stored branch's details
        /// are loaded, and the series and warehouse warnings are updated after.
        /// </summary>
        public void validateBranchName()
        {
            _branchCode = MasterHelper.MasterName2CodeIfExist((BranchName ?? "").Trim(), MasterConstants.BRANCH_MAST);
            if (!string.IsNullOrWhiteSpace(BranchName))
            {
                checkForBranchTaggedinUser();
                if (_branchCode != 0) loadDataFromObject();
                checkForVchSeriesGrp();
                checkForMC();
            }
        }

        /// <summary>
        /// Re-queries CreateUserCommand's enable state, then shows either the list of users that
        /// have the branch or the no-user warning.
        /// </summary>
        private void checkForBranchTaggedinUser()
        {
            (CreateUserCommand as RelayCommand)?.RaiseCanExecuteChanged();

            if (ifBranchTaggedInAnyUser(_branchCode, out string userStr))
            {
                TaggedUsersText = $"=>  This Branch is tagged in User(s) : {userStr}";
                ShowNoUserWarning = false;
                ShowTaggedUsersStatus = true;
            }
            else
            {
                ShowNoUserWarning = true;
                ShowTaggedUsersStatus = false;
            }
        }

        private void checkForVchSeriesGrp()
        {
            ShowNoVoucherSeriesWarning = TagVoucherSeriesGroup != "Y";
        }

        /// <summary>
        /// Same first-entry rule as the save chain's warehouse step.
        /// </summary>
        private void checkForMC()
        {
            ShowNoMaterialCentreWarning = MaterialCentreNames.Count == 0 ||
                                         string.IsNullOrWhiteSpace(MaterialCentreNames[0]);
        }

        /// <summary>
        /// Lets the view refresh the warning after the user edits the warehouse grid.
        /// </summary>
        public void reCheckMCWarning()
        {
            checkForMC();
        }

        /// <summary>
        /// Drops blank names so empty grid rows are never saved as warehouses.
        /// </summary>
        private List<string> gridUDT2Col()
        {
            return MaterialCentreNames
                .Where(mc => !string.IsNullOrWhiteSpace(mc))
                .ToList();
        }

        /// <summary>
        /// Leaves any blocking reason in _strError, which delRec shows when deletion is refused.
        /// </summary>
        public bool canBeDeleted()
        {
            _strError = "";
            return !ifBranchTagged(_branchCode, ref _strError);
        }

        /// <summary>
        /// Any exception counts as not tagged with an empty user list, which makes the form offer
        /// to create a user.
        /// </summary>
        private bool ifBranchTaggedInAnyUser(int branchCode, out string userStr)
        {
            userStr = "";
            try
            {
                string users = "";
                bool tagged = BusyObj.ms.IfBranchTaggedInAnyUser(branchCode, ref users);
                userStr = users;
                return tagged;
            }
            catch { return false; }
        }

        /// <summary>
        /// An exception here counts as tagged, so canBeDeleted returns false and the message is kept.
        /// </summary>
        private bool ifBranchTagged(int branchCode, ref string err)
        {
            try { return BusyObj.os.IfBranchTagged(branchCode, ref err); }
            catch (Exception ex) { err = ex.Message; return true; }
        }

        // ---- Direct ports for code-behind lost-focus / save / delete handlers ----

        public bool txtBranchCode_ValidateEntry()
        {
            // A blank alias passes without asking the service.
            if (string.IsNullOrWhiteSpace(Alias)) return true;
            _strError = "";
            // A stored branch is asked about under its stored name, so a rename keeps its own alias.
            string self = _branchCode != 0 && !string.IsNullOrEmpty(_originalBranchName) ? _originalBranchName : (BranchName ?? "").Trim();
            if (!_branchService.validBranchAlias(self, (Alias ?? "").Trim(), ref _strError))
            {
                PopupService.Instance.FieldInvalidMsg(_strError, "Invalid Data !!");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Updates only the code; unlike validateBranchName it loads nothing and leaves the
        /// warnings alone.
        /// </summary>
        public void recomputeBranchCode()
        {
            _branchCode = MasterHelper.MasterName2CodeIfExist((BranchName ?? "").Trim(), MasterConstants.BRANCH_MAST);
        }

        /// <summary>
        /// Does nothing for an unsaved branch or when the user declines. Otherwise it deletes only
        /// if canBeDeleted finds no tagging, and then clears the form.
        /// </summary>
        public void delRec()
        {
            if (_branchCode == 0) return;
            if (!PopupService.Instance.AskYesNo(
                    "Do you want to delete this Branch ?", "Delete Master !")) return;

            if (canBeDeleted())
            {
                _branchService.deleteBranch(_branchCode);
                refreshData();
                refreshBranchList();
                // After the reset cleared them, the voucher and user warnings are shown again for
                // the now-empty form.
                ShowNoVoucherSeriesWarning = true;
                ShowNoUserWarning          = true;
                ShowTaggedUsersStatus      = false;
                RequestMaterialCentreGridRefresh?.Invoke(this, EventArgs.Empty);
                RequestFocusBranchName?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                // The reason is cleared once shown so it cannot carry over into a later message.
                PopupService.Instance.ShowError("Can Not Delete !", _strError, null);
                _strError = "";
            }
        }

        public void saveRecPublic() => saveRec();

        /// <summary>
        /// The view decides what closing means; this only raises the event.
        /// </summary>
        private void quit(object parameter) => RequestClose?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// The same dot rule as the final save step, exposed so the view can check it, for example
        /// on losing focus.
        /// </summary>
        public bool validateShortName()
        {
            if (!string.IsNullOrEmpty(ShortName) && ShortName.Contains("."))
            {
                PopupService.Instance.FieldInvalidMsg("Special character (.)  is not allowed in the company short name.", "Invalid Data !!");
                return false;
            }
            return true;
        }

        // ---- IDataErrorInfo / INotifyPropertyChanged ----
        public string Error => null;
        /// <summary>
        /// Both members return null, so no binding ever gets a validation error from this class.
        /// </summary>
        public string this[string columnName] => null;

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// Takes the DTO edited on the GST page. A stored branch is saved at once under its
        /// original name, while a new branch keeps the DTO until the normal save. A later
        /// writeData2Object overwrites only the fields bound to the form, so values set only on the
        /// GST page stay.
        /// </summary>
        private void onBranchConfigDone(BranchDTO dto)
        {
            _branchMast = dto;
            if (_branchCode != 0)
            {
                string saveErr = "";
                if (!_branchService.modifyBranch(_originalBranchName, _branchMast, ref saveErr))
                    Presentation.Services.PopupService.Instance.FieldInvalidMsg(
                        string.IsNullOrWhiteSpace(saveErr) ? "Branch could not be saved." : saveErr,
                        "Invalid Data !!");
            }
        }

        /// <summary>
        /// A non-blank name is trimmed, added to the grid unless already there, remembered for the
        /// next load, and switches multi-godown on in saved company settings. A blank name only
        /// rechecks the warning.
        /// </summary>
        private void onMaterialCentreCreated(string createdName)
        {
            if (!string.IsNullOrWhiteSpace(createdName))
            {
                _mcName = createdName.Trim();
                if (!MaterialCentreNames.Contains(_mcName))             // prevent duplicate on re-trigger
                    MaterialCentreNames.Add(_mcName);
                RequestMaterialCentreGridRefresh?.Invoke(this, EventArgs.Empty);
                CompSettings.MultiGodown = true;
                string err = "";
                new CompanyService().saveCompSettings(ref err);
            }
            checkForMC();
        }

        /// <summary>
        /// Performs the same reset, list refresh and view events as the success callback in
        /// doActualSave.
        /// </summary>
        private void resetForm()  { refreshData(); refreshBranchList(); RequestMaterialCentreGridRefresh?.Invoke(this, EventArgs.Empty); RequestFocusBranchName?.Invoke(this, EventArgs.Empty); }
    }
}
