/*
 * Backs a WPF window that adds or renames a branch master and, on request, also creates a matching
 * voucher series group, branch user and material centre, all named after the branch. The host
 * calls setData to choose add or modify mode. SaveCommand then runs save, which validates the name
 * and saves the branch through BranchService. It then runs each optional step whose Y/N flag is
 * set, and finally writes the new series group and material centre links back onto the branch
 * record. Progress is reported through SaveProgressChanged, RequestClose tells the view to close,
 * and EntryDone shows whether a branch was saved.
 */
using Controller.Authorization.AuthServices;
using Controller.Authorization.UserDTOs;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Domain.Users.Policies;
using Presentation.Commands;
using Presentation.Services;
using Presentation.Views;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace Presentation.ViewModels
{
    public class frmVchSeriesViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        // -----------------------------------------------------------------------
        // Private backing fields
        // -----------------------------------------------------------------------
        private int _code;
        private bool _saving;
        private string _branchName;
        private readonly BranchService _branchService = new BranchService();

        /// <summary>
        /// _inputMode is 1 for add and 2 for modify; only setData changes it, and both save and
        /// validateBeforeSave branch on it.
        /// </summary>
        private int _inputMode = 1;
        /// <summary>
        /// Name the branch had when the form opened in modify mode; it keys the lookup and update
        /// of the stored record even after the user renames the branch.
        /// </summary>
        private string _originalBranchName = "";
        private string _titleText = "Branch Master - Add";

        /// <summary>
        /// Option flags hold "Y" or "N" strings; save acts on a step only when its flag equals
        /// exactly "Y".
        /// </summary>
        private string _createVoucherSeriesGrp = "N";
        private string _createUser = "N";
        private string _createMC = "N";

        // -----------------------------------------------------------------------
        // Constructor
        // -----------------------------------------------------------------------
        public frmVchSeriesViewModel()
        {
            SaveCommand = new RelayCommand(save);
            QuitCommand = new RelayCommand(quit);
        }

        // -----------------------------------------------------------------------
        // setData
        // -----------------------------------------------------------------------
        public string TitleText { get => _titleText; private set { _titleText = value; OnPropertyChanged(nameof(TitleText)); } }

        /// <summary>
        /// Only mode 2 changes anything here; any other mode leaves the add-mode defaults. Call it
        /// before the first save so that the mode and original name used by save are set.
        /// </summary>
        public void setData(int inputMode, string branchName)
        {
            _inputMode = inputMode;
            if (inputMode == 2)
            {
                TitleText = "Branch Master - Modify";
                BranchName = branchName;
                _originalBranchName = branchName;
                _code = MasterHelper.MasterName2CodeIfExist(branchName ?? "", MasterConstants.BRANCH_MAST);
            }
        }

        // True after a successful save
        public bool EntryDone { get; private set; }

        // Fired to close the window
        public event EventHandler RequestClose;

        // -----------------------------------------------------------------------
        // Properties
        // -----------------------------------------------------------------------
        public string BranchName
        {
            get => _branchName;
            set
            {
                _branchName = value;
                OnPropertyChanged(nameof(BranchName));
            }
        }

        public string CreateVoucherSeriesGrp
        {
            get => _createVoucherSeriesGrp;
            set { _createVoucherSeriesGrp = value; OnPropertyChanged(nameof(CreateVoucherSeriesGrp)); }
        }

        public string CreateUser
        {
            get => _createUser;
            set
            {
                // When the policy reports no user, the flag is forced back to "N" and the change
                // is announced even if the field already held "N". A bound checkbox that showed
                // "Y" is then re-read and snaps back, and the user may choose to open the super
                // user form.
                if (value == "Y" && UserPolicy.isNoUserExists()())
                {
                    _createUser = "N";
                    OnPropertyChanged(nameof(CreateUser));
                    if (PopupService.Instance.AskYesNo(
                            "No user is available. Please create a Super User first. Do you want to create one now?",
                            "User Not Created"))
                    {
                        NavigationService.Instance.NavigateTo(new FrmSuperUser(0, ""));
                    }
                    return;
                }

                _createUser = value;
                OnPropertyChanged(nameof(CreateUser));
            }
        }

        public string CreateMC
        {
            get => _createMC;
            set { _createMC = value; OnPropertyChanged(nameof(CreateMC)); }
        }

        // -----------------------------------------------------------------------
        // Commands
        // -----------------------------------------------------------------------
        public ICommand SaveCommand { get; }
        public ICommand QuitCommand { get; }

        // Save progress in percent; -1 when finished
        public event Action<int> SaveProgressChanged;

        /// <summary>
        /// Raising the event and then invoking an empty action at ContextIdle priority on the
        /// current dispatcher lets queued higher-priority work, such as rendering the progress
        /// change, run first. This matters because save runs synchronously on the UI thread.
        /// </summary>
        private void progress(int percent)
        {
            SaveProgressChanged?.Invoke(percent);
            System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                           System.Windows.Threading.DispatcherPriority.ContextIdle, new Action(() => { }));
        }
        private void showInvalid(string message)
        {
            // Hides the progress indicator before the modal message appears.
            progress(-1);
            PopupService.Instance.FieldInvalidMsg(message, "Invalid Data !!");
        }
        // -----------------------------------------------------------------------
        // Save logic
        // -----------------------------------------------------------------------
        private void save(object parameter)
        {
            // Guards against re-entry: progress pumps the dispatcher, so a second Save click can
            // be handled while this one is still running.
            if (_saving) return;
            _saving = true;
            progress(10);
            try
            {
                // Early returns still pass through finally, which clears _saving and sends -1.
                if (!validateBeforeSave())
                {
                    return;
                }

                // The trimmed name is used for every later step, so surrounding spaces never reach
                // any saved record.
                string branchName = (BranchName ?? "").Trim();
                string msg = "";
                bool ok;

                // Step 1 — save the branch
                if (_inputMode == 1)
                {
                    var dto = new BranchDTO
                    {
                        MasterType = MasterConstants.BRANCH_MAST,
                        BranchName = branchName,
                        StateCode = CompSettings.State,
                        ITCTaggingReq = true
                    };
                    // New branches take the state code from the company settings and always have
                    // ITC tagging switched on.
                    ok = _branchService.createBranch(dto, ref msg);
                }
                else
                {
                    // The stored record is fetched by its original name so that fields not edited
                    // here are kept; if none is found, a blank DTO is sent instead.
                    var existing = _branchService.getBranch(_originalBranchName) ?? new BranchDTO();
                    existing.MasterType = MasterConstants.BRANCH_MAST;
                    existing.BranchName = branchName;
                    ok = _branchService.modifyBranch(_originalBranchName, existing, ref msg);
                }

                if (!ok)
                {
                    // Falls back to a generic message when the service returned none.
                    showInvalid(string.IsNullOrWhiteSpace(msg) ? "Branch could not be saved." : msg);
                    return;
                }

                // EntryDone is set as soon as the branch itself is saved, so it stays true
                // whatever the optional steps do.
                EntryDone = true;
                progress(35);

                // Refresh master context
                new VchSeriesConfigService().RefreshMasterContext();

                // These flags record that a step ran, not what the service reported; they decide
                // whether the extra refresh and the branch link update happen.
                bool seriesGrpCreated = false;
                bool mcCreated = false;

                // Step 2 — optional: create voucher series group
                if (CreateVoucherSeriesGrp == "Y")
                {
                    progress(50);
                    createVchSeriesGrp(branchName);
                    seriesGrpCreated = true;
                    new VchSeriesConfigService().RefreshMasterContext();
                }

                // Step 3 — optional: create user
                if (CreateUser == "Y" && !string.Equals(branchName, superUserName(), StringComparison.OrdinalIgnoreCase))
                {
                    // The step is skipped when the branch name matches the super user name
                    // case-insensitively, for example branch "ADMIN" with super user "admin". If
                    // that name can't be read, superUserName returns "", and since the name is
                    // never blank here, the user is created.
                    progress(70);
                    createUser(branchName);
                }

                // Step 4 — optional: create material centre
                if (CreateMC == "Y")
                {
                    progress(85);
                    createMC(branchName);
                    // Set even when createMC returned early because a material centre with this
                    // name already existed, so the branch is still linked to it.
                    mcCreated = true;
                }

                if (seriesGrpCreated || mcCreated)
                    new VchSeriesConfigService().RefreshMasterContext();

                // Step 5 — update only what actually changed
                if (seriesGrpCreated || mcCreated)
                {
                    progress(95);
                    // The branch is looked up under its new name, since step 1 already saved it
                    // under that name.
                    modifyBranchLinks(branchName, seriesGrpCreated, mcCreated);
                }
                // Close is requested only on success; validation and branch-save failures return
                // before this line and leave the window open.
                RequestClose?.Invoke(this, EventArgs.Empty);
            }
            finally
            {
                _saving = false;
                progress(-1);
            }
        }

        // -----------------------------------------------------------------------
        // Quit logic
        // -----------------------------------------------------------------------
        private void quit(object parameter)
        {
            // Clears EntryDone so the caller sees that no entry was made through this close.
            EntryDone = false;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        // -----------------------------------------------------------------------
        // Helper methods
        // -----------------------------------------------------------------------
        private void createVchSeriesGrp(string branchName)
        {
            var dto = new VchSeriesMultipleCreationDTO
            {
                SeriesGroupName = branchName,
                CreateVchSeriesGroup = true,
                SeparateNumericSeries = false,
            };

            // Every voucher type name is mapped to its code, and names that map to zero or less
            // are skipped.
            foreach (var vchName in CommonFnc.getAllVoucherTypesList(true))
            {
                int typeCode = CommonFnc.fullName2VchType(vchName);
                if (typeCode > 0) dto.VchTypes.Add(typeCode);
            }

            // Answers every prompt from the service with (false, false), so the batch save runs
            // without asking the user anything.
            Func<string, string, (bool, bool)> askYesNo = (msg, title) => (false, false);
            string err = "", doneMsg = "";
            new VchSeriesConfigService().SaveSeriesForMultipleVouchers(dto, askYesNo, ref err, ref doneMsg);
        }

        private void createUser(string branchName)
        {
            var userService = new UserService();

            // Load existing sub-user record if it exists; otherwise start from default rights template
            string err = "";
            var userData = userService.loadSubUserConfiguration(branchName, ref err);
            // A sub-user with this name counts as existing only when a profile with a positive
            // userId comes back; a null result or an id of 0 starts a new user.
            bool isExisting = userData?.userProfile != null && userData.userProfile.userId > 0;

            if (!isExisting)
            {
                // A fresh configuration with empty permission collections, which is then handed to
                // buildDefaultRights.
                userData = new UserConfigurationDTO
                {
                    userProfile = new UserProfileDTO { userId = 0, isSuperUser = false, userName = branchName, password = branchName.ToUpper() },
                    generalPermissions = new UserGeneralPermissionsDTO(),
                    menuPermissions = new List<UserMenuPermissionsDTO>(),
                    voucherPermissions = new List<UserVchPermissionsDTO>(),
                    masterPermissions = new List<UserMasterPermissionsDTO>(),
                    reportPermissions = new List<UserReportPermissionsDTO>(),
                    configPermissions = new List<UserConfigPermissionsDTO>(),
                    backDatePermissions = new Dictionary<int, Dictionary<int, UserBackDateDTO>>(),
                    masterControlPermisssions = new Dictionary<int, Dictionary<int, UserMasterControlsDTO>>(),
                    loginSchedule = new List<UserLoginScheduleDTO>()
                };
                userService.buildDefaultRights(userData);
            }

            // Guarantees a general permissions object, creating and attaching one when the loaded
            // record lacks it, so the settings below always have a target.
            var gen = userData.generalPermissions ?? (userData.generalPermissions = new UserGeneralPermissionsDTO());

            // Link voucher series group if it exists
            if (MasterHelper.MasterName2CodeIfExist(branchName, MasterConstants.VCH_SERIES_GRP_MAST) != 0)
            {
                // The series group is linked only when a group named after the branch exists, as
                // it does after step 2; otherwise these fields keep their loaded values.
                gen.specifyVchSeriesGrp = true;
                gen.vchSeriesGrpName = branchName;
            }

            // Fixed settings for branch-specific users
            gen.specifyBranch = true;
            gen.branchName = branchName;
            gen.allowExport = true;
            gen.restrictBackDateEntries = true;
            gen.allowEmail = true;
            gen.allowSms = true;
            gen.hideValOfItemsInReports = false;
            gen.allowRePrintingOfDocs = true;
            gen.allowPrintingOfDocs = true;
            gen.allowPrintingOfVch = true;

            // A new user is saved with mode 1 and the setup trigger on; an existing one is updated
            // with mode 2 and no trigger.
            bool triggerUserSetup = !isExisting;
            int mode = isExisting ? 2 : 1;

            userService.createSubUser(
                userData.userProfile,
                gen,
                userData.voucherPermissions,
                userData.masterPermissions,
                userData.reportPermissions,
                userData.configPermissions,
                userData.menuPermissions,
                userData.loginSchedule,
                userData.backDatePermissions,
                userData.masterControlPermisssions,
                triggerUserSetup,
                mode,
                userData,
                branchName.ToUpper(),
                true,
                ref err);
        }

        private void createMC(string branchName)
        {
            // Nothing is created when a material centre with the branch name already exists.
            if (MasterHelper.MasterName2CodeIfExist(branchName, MasterConstants.MC_MAST) != 0) return;

            int curStockGrp = 0;
            // Any failure while reading the code falls back to 0, which leaves ParentGroup empty.
            try { curStockGrp = Convert.ToInt32(Controller.BusyObjects.BusyObj.os.GetFirstMasterCode((short)10)); } catch { curStockGrp = 0; }

            string curStockGrpStr = curStockGrp != 0
                ? MasterHelper.masterCode2NameIfExist(curStockGrp)
                : "";

            var mcDto = new MCMastDTO
            {
                MasterType = MasterConstants.MC_MAST,
                Code = 0,
                Name = branchName,
                Alias = "",
                PrintName = branchName,
                ParentGroup = curStockGrpStr,
                StockBelongsToYou = true,
                StockAccount = MasterHelper.masterCode2NameIfExist(3),
                SalesAccount = MasterHelper.masterCode2NameIfExist(4),
                PurchaseAccount = MasterHelper.masterCode2NameIfExist(5),
                Address = new AddressDTO(),
            };

            string err = "";
            if (new MCMastService().saveMCMaster(mcDto, ref err))
            {
                // Multi-godown is switched on and the company settings are saved only after the
                // material centre save succeeds.
                CompSettings.MultiGodown = true;
                string msg = "";
                new CompanyService().saveCompSettings(ref msg);
            }
        }

        // Only updates the series group link and MC list on the branch record.
        // Does NOT rewrite series group contents, user details, or ITC flag.
        private void modifyBranchLinks(string branchName, bool seriesGrpCreated, bool mcCreated)
        {
            var branch = _branchService.getBranch(branchName);
            // If no branch is found under this name, no links are written.
            if (branch == null) return;

            branch.MasterType = MasterConstants.BRANCH_MAST;

            if (seriesGrpCreated)
            {
                branch.SpecifyVchSeriesGrp = true;
                branch.VchSeriesGrpName = branchName;
                branch.VchSeriesGrpCode = MasterHelper.MasterName2CodeIfExist(branchName, MasterConstants.VCH_SERIES_GRP_MAST);
            }

            if (mcCreated)
            {
                if (branch.MCNameCol == null) branch.MCNameCol = new List<string>();
                // Appends to whatever list the stored record already holds, creating the list
                // first when it is null.
                branch.MCNameCol.Add(branchName);
            }

            string msg = "";
            _branchService.modifyBranch(branchName, branch, ref msg);
        }

        private bool validBranchName(string name, ref string errMsg)
        {
            // The name check is delegated to ValidMasterName, and its error text is passed back
            // through errMsg; any exception counts as a valid name.
            try
            {
                string err = "";
                bool valid = BusyObj.ms.ValidMasterName(
                    24,
                    name,
                    "",
                    1,
                    0,
                    ref err);
                errMsg = err;
                return valid;
            }
            catch
            {
                return true;
            }
        }
        private string superUserName()
        {
            try
            {
                // The dynamic result is converted to string by the return, still inside the try,
                // so any exception, including a failed conversion, yields "".
                dynamic ret = BusyObj.os.GetSuperUserName();
                return ret;
            }
            catch
            {
                return "";
            }
        }
        public bool validateBranchName()
        {
            if (string.IsNullOrWhiteSpace(BranchName))
            {
                showInvalid("Branch Name can not be blank.");
                return false;
            }

            // The trimmed name must consist only of printable ASCII, codes 0x20 to 0x7E:
            // "Delhi-01" passes, while "Café" fails because é lies outside that range.
            if (!Regex.IsMatch(BranchName.Trim(), @"^[\x20-\x7E]+$"))
            {
                PopupService.Instance.FieldInvalidMsg(
                    "Branch Name cannot contain emojis or special unicode characters.",
                    "Invalid Data !!");
                return false;
            }

            return true;
        }
        public bool validateBeforeSave()
        {
            if (!validateBranchName())
            {
                return false;
            }

            string branchName = (BranchName ?? "").Trim();
            // The uniqueness check runs for every add, and in modify mode only when the name
            // really changed. For example, renaming "Delhi" to " delhi " trims and compares
            // case-insensitively as equal, so the unchanged name is not checked again.
            if (_inputMode != 2
                || !string.Equals(branchName, (_originalBranchName ?? "").Trim(), StringComparison.OrdinalIgnoreCase))
            {
                string errMsg = "";
                if (!validBranchName(branchName, ref errMsg))
                {
                    showInvalid(errMsg);
                    return false;
                }
            }

            return true;
        }

        // -----------------------------------------------------------------------
        // Validation  (IDataErrorInfo)
        // -----------------------------------------------------------------------
        public string Error => null;

        /// <summary>
        /// Binding validation is never used: both members return null, so no field shows an error,
        /// and all checks run in validateBeforeSave when saving.
        /// </summary>
        public string this[string columnName]
        {
            get { return null; }
        }

        // -----------------------------------------------------------------------
        // INotifyPropertyChanged
        // -----------------------------------------------------------------------
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the caller's name when no argument is given; the setters here
        /// pass nameof explicitly.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
