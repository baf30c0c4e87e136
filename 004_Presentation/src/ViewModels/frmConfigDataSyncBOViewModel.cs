/*
 * Holds the state of a window that configures how a branch office reaches a central head-office
 * server and when it syncs data automatically. The constructor loads the stored
 * CentralServerConfigDTO into bindable properties, unless the feature gate is off, in which case
 * every section is disabled. Property setters then switch dependent enabled and visible flags.
 * Commands first validate the entries and copy them back into the shared _udtSvrConf through
 * WriteData2Object. They then run a handshake through DataSyncBOEngine and can fetch head-office
 * creation data to create Material Centres and Voucher Series locally. _processing blocks closing
 * while read or save runs, and _loading mutes option reactions during load.
 */
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Domain.Enums;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// IDataErrorInfo is implemented, but both of its members return null, so bindings never get a
    /// validation error; every check reports through PopupService popups instead.
    /// </summary>
    public class frmConfigDataSyncBOViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// The one config object every command reads and writes. LoadDataFromObject replaces it
        /// with the stored config, WriteData2Object then changes it in place before each engine
        /// call, and SaveRec persists it.
        /// </summary>
        private CentralServerConfigDTO _udtSvrConf = new CentralServerConfigDTO();
        /// <summary>
        /// These three hold server details taken from a security file. Only
        /// ReadServerInfoFromSecFile fills them, and WriteData2Object copies them into the config
        /// when file mode is on; until a file is read they stay empty.
        /// </summary>
        private string _fileServerName = "";
        private string _fileUserName = "";
        private string _filePassword = "";

        /// <summary>
        /// This text goes into the user log entry that SaveRec writes. It is set only when master
        /// creation starts, so otherwise it stays empty.
        /// </summary>
        private string _eventLogStr = "";
        /// <summary>
        /// While true, QuitRec beeps instead of closing. Read and save set it; the connection check
        /// and the existing-data command do not.
        /// </summary>
        private bool _processing;
        /// <summary>
        /// Only the public HandShakeDone property sets this. While it is false, ValidateData and
        /// SaveRec each start their own handshake.
        /// </summary>
        private bool _handShakeDone;
        /// <summary>
        /// Set during LoadDataFromObject so the option handlers do not rearrange enabled states
        /// while fields are being filled.
        /// </summary>
        private bool _loading;
        /// <summary>
        /// The creation loops return early when this is true; ReadMCAndVCHSeriesFromHO resets it
        /// before each run.
        /// </summary>
        private bool _quit;

        /// <summary>
        /// Paired option values. The load helpers write both fields together, so after load exactly
        /// one of them is true, and manual entry is the default.
        /// </summary>
        private bool _readServerInfoFromFile;
        private bool _specifyServerInfo = true;
        private string _specifyFileName = "";
        private string _serverName = "";
        private string _userId = "";
        private string _password = "";
        private string _companyCode = "";
        private string _branchNameAlias = "";
        private string _userNameForLogin = "";

        /// <summary>
        /// Display text for the auto-sync mode. Load replaces it with the text CommonFnc gives for
        /// the stored mode, and CommonFnc.AskForSyncStr2Int turns it back into a mode.
        /// </summary>
        private string _enableAutoDataSync = "Not Required";
        private bool _autoSyncCompanyLogin;
        private bool _autoSyncCompanyClose;
        private bool _autoSyncPeriodic;
        /// <summary>
        /// Kept as text. ToInt turns it into SyncTimer, and blank or non-numeric text becomes 0.
        /// </summary>
        private string _periodicity = "";

        /// <summary>
        /// The periodicity box follows the periodic check box, but the load and clearing paths set
        /// it directly.
        /// </summary>
        private bool _periodicityVisible;
        private bool _periodicityEnabled;

        private bool _featureEnabled = true;
        private bool _serverInfoEnabled = true;
        private bool _fileNameEnabled;
        private bool _browseEnabled;
        private bool _browseVisible = true;
        /// <summary>
        /// DataSyncSettingsEnabled covers the whole sync section, while EnableDataSyncFrameEnabled
        /// covers only the trigger check boxes below the mode choice.
        /// </summary>
        private bool _dataSyncSettingsEnabled;
        private bool _enableDataSyncFrameEnabled;
        private bool _commandButtonsEnabled = true;

        /// <summary>
        /// Progress fields driven by onEngineProgress and reset by EndAnimation.
        /// </summary>
        private string _statusText = "";
        private double _progressPercentage;
        private Visibility _progressVisibility = Visibility.Collapsed;

        /// <summary>
        /// Three entries in the order NotRequired, Later, Immediately. The texts come from
        /// CommonFnc, so they match what AskForSyncStr2Int parses back.
        /// </summary>
        public ObservableCollection<string> AutoSyncOptions { get; set; }

        /// <summary>
        /// A single entry. EnableDisableCommandButton enables or disables its back button together
        /// with the other command buttons.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // Raised to close the window and to focus the file name
        public event EventHandler RequestClose;
        public event EventHandler RequestFocusFileName;

        public frmConfigDataSyncBOViewModel()
        {
            // The combo must offer the same strings that load and WriteData2Object convert, which
            // is why they are built from the enum through CommonFnc.
            AutoSyncOptions = new ObservableCollection<string>
            {
                CommonFnc.AskForSyncInt2Str((int)AskForSyncMode.NotRequired),
                CommonFnc.AskForSyncInt2Str((int)AskForSyncMode.Later),
                CommonFnc.AskForSyncInt2Str((int)AskForSyncMode.Immediately)
            };

            // Each command wraps a private handler, and none of them has a CanExecute check;
            // enabling is done through CommandButtonsEnabled instead.
            BrowseFileNameCommand = new RelayCommand(_ => cmdBrowse_Click());
            ReadHeadOfficeConfigCommand = new RelayCommand(_ => cmdReadHOConfig_Click());
            // The existing-data status command is handled by cmdCancelled_Click.
            StatusOfExistingDataCommand = new RelayCommand(_ => cmdCancelled_Click());
            CheckConnectionCommand = new RelayCommand(_ => cmdCheckConnection_Click());
            SaveCommand = new RelayCommand(_ => SaveRec());
            QuitCommand = new RelayCommand(_ => QuitRec());

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Branch Office Data Sync Configuration",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(_ => QuitRec())
                }
            };

            // Runs after the commands and the menu exist. The BrowseVisible line after it is not
            // touched by the load, so it decides visibility on its own.
            LoadDataFromObject();
            BrowseVisible = !GlobalVars.BusyOnline;   // On Busy Online, Browse is disabled & hidden
        }

        public bool HandShakeDone { get => _handShakeDone; set => _handShakeDone = value; }

        /// <summary>
        /// Only a true assignment triggers the reaction, so the false half of a radio switch does
        /// nothing; during load the handler returns at once.
        /// </summary>
        public bool ReadServerInfoFromFile
        {
            get => _readServerInfoFromFile;
            set
            {
                _readServerInfoFromFile = value;
                OnPropertyChanged(nameof(ReadServerInfoFromFile));
                if (value) optReadFromFile_Click();
            }
        }

        public bool SpecifyServerInfo
        {
            get => _specifyServerInfo;
            set
            {
                _specifyServerInfo = value;
                OnPropertyChanged(nameof(SpecifyServerInfo));
                if (value) optSpecifyHere_Click();
            }
        }

        public string SpecifyFileName
        {
            get => _specifyFileName;
            set { _specifyFileName = value; OnPropertyChanged(nameof(SpecifyFileName)); }
        }

        public string ServerName
        {
            get => _serverName;
            set { _serverName = value; OnPropertyChanged(nameof(ServerName)); }
        }

        public string UserId
        {
            get => _userId;
            set { _userId = value; OnPropertyChanged(nameof(UserId)); }
        }

        public string Password
        {
            get => _password;
            set { _password = value; OnPropertyChanged(nameof(Password)); }
        }

        public string CompanyCode
        {
            get => _companyCode;
            set { _companyCode = value; OnPropertyChanged(nameof(CompanyCode)); }
        }

        public string BranchNameAlias
        {
            get => _branchNameAlias;
            set { _branchNameAlias = value; OnPropertyChanged(nameof(BranchNameAlias)); }
        }

        public string UserNameForLogin
        {
            get => _userNameForLogin;
            set { _userNameForLogin = value; OnPropertyChanged(nameof(UserNameForLogin)); }
        }

        /// <summary>
        /// Every assignment recalculates the trigger frame. Picking the NotRequired text disables
        /// the frame and clears all three trigger check boxes. Load uses EnableAutoDataSyncSilent
        /// to skip this.
        /// </summary>
        public string EnableAutoDataSync
        {
            get => _enableAutoDataSync;
            set { _enableAutoDataSync = value; OnPropertyChanged(nameof(EnableAutoDataSync)); txtAskForSync_Change(); }
        }

        public bool AutoSyncCompanyLogin
        {
            get => _autoSyncCompanyLogin;
            set { _autoSyncCompanyLogin = value; OnPropertyChanged(nameof(AutoSyncCompanyLogin)); }
        }

        public bool AutoSyncCompanyClose
        {
            get => _autoSyncCompanyClose;
            set { _autoSyncCompanyClose = value; OnPropertyChanged(nameof(AutoSyncCompanyClose)); }
        }

        /// <summary>
        /// Every assignment shows or hides the periodicity box. Load and EnableDisableDataSyncInfo
        /// write the field directly to skip this reaction.
        /// </summary>
        public bool AutoSyncPeriodic
        {
            get => _autoSyncPeriodic;
            set { _autoSyncPeriodic = value; OnPropertyChanged(nameof(AutoSyncPeriodic)); chkPeriodic_Click(); }
        }

        public string Periodicity
        {
            get => _periodicity;
            set { _periodicity = value; OnPropertyChanged(nameof(Periodicity)); }
        }

        public bool PeriodicityVisible
        {
            get => _periodicityVisible;
            set { _periodicityVisible = value; OnPropertyChanged(nameof(PeriodicityVisible)); }
        }

        public bool PeriodicityEnabled
        {
            get => _periodicityEnabled;
            set { _periodicityEnabled = value; OnPropertyChanged(nameof(PeriodicityEnabled)); }
        }

        public bool FeatureEnabled
        {
            get => _featureEnabled;
            set { _featureEnabled = value; OnPropertyChanged(nameof(FeatureEnabled)); }
        }

        public bool ServerInfoEnabled
        {
            get => _serverInfoEnabled;
            set { _serverInfoEnabled = value; OnPropertyChanged(nameof(ServerInfoEnabled)); }
        }

        public bool FileNameEnabled
        {
            get => _fileNameEnabled;
            set { _fileNameEnabled = value; OnPropertyChanged(nameof(FileNameEnabled)); }
        }

        public bool BrowseEnabled
        {
            get => _browseEnabled;
            set { _browseEnabled = value; OnPropertyChanged(nameof(BrowseEnabled)); }
        }

        public bool BrowseVisible
        {
            get => _browseVisible;
            set { _browseVisible = value; OnPropertyChanged(nameof(BrowseVisible)); }
        }

        public bool DataSyncSettingsEnabled
        {
            get => _dataSyncSettingsEnabled;
            set { _dataSyncSettingsEnabled = value; OnPropertyChanged(nameof(DataSyncSettingsEnabled)); }
        }

        public bool EnableDataSyncFrameEnabled
        {
            get => _enableDataSyncFrameEnabled;
            set { _enableDataSyncFrameEnabled = value; OnPropertyChanged(nameof(EnableDataSyncFrameEnabled)); }
        }

        public bool CommandButtonsEnabled
        {
            get => _commandButtonsEnabled;
            set { _commandButtonsEnabled = value; OnPropertyChanged(nameof(CommandButtonsEnabled)); }
        }

        // Progress Section
        public string StatusText
        {
            get => _statusText;
            set { _statusText = value; OnPropertyChanged(nameof(StatusText)); }
        }

        public double ProgressPercentage
        {
            get => _progressPercentage;
            set { _progressPercentage = value; OnPropertyChanged(nameof(ProgressPercentage)); }
        }

        public Visibility ProgressVisibility
        {
            get => _progressVisibility;
            set { _progressVisibility = value; OnPropertyChanged(nameof(ProgressVisibility)); }
        }

        public ICommand BrowseFileNameCommand { get; }
        public ICommand ReadHeadOfficeConfigCommand { get; }
        public ICommand StatusOfExistingDataCommand { get; }
        public ICommand CheckConnectionCommand { get; }
        public ICommand SaveCommand { get; }
        public ICommand QuitCommand { get; }

        /// <summary>
        /// Order matters here. The mode text is set silently, then the frame state is chosen, then
        /// the check boxes are filled, so the stored flags survive the clearing that disabling the
        /// frame does.
        /// </summary>
        private void LoadDataFromObject()
        {
            CentralServerConfigDTO udtSvrConf;
            _loading = true;

            // When the gate is off nothing is loaded, _udtSvrConf stays the empty DTO from its
            // initializer, and every section and button is disabled.
            if (!FeatureGate.IsEnabled("BMG_HO_BO_OPTIONAL"))
            {
                EnableDisableControl(false);

                ServerInfoEnabled = false;
                FileNameEnabled = false;
                BrowseEnabled = false;
                EnableDataSyncFrameEnabled = false;
                CommandButtonsEnabled = false;

                _loading = false;
                return;
            }

            // The stored config becomes the shared object that later commands change in place.
            _udtSvrConf = DataSyncBOConfigService.LoadCentralServerConfig();
            udtSvrConf = _udtSvrConf;

            EnableDisableControl(true);

            if (udtSvrConf.ReadSvrInfoFromFile)
            {
                ReadServerInfoFromFileState(true);
                // When GlobalVars.BusyOnline is set, the file name comes from
                // GlobalVars.ExportedFilePath, or empty if that is null, instead of the saved
                // name. In file mode the manual server fields are left blank.
                SpecifyFileName = GlobalVars.BusyOnline ? (GlobalVars.ExportedFilePath ?? "") : udtSvrConf.SvrFileName;
            }
            else
            {
                ServerName = udtSvrConf.CentralSvrIP;
                UserId = udtSvrConf.SvrUserName;
                Password = udtSvrConf.SvrPassword;
                SpecifyServerInfoState(true);
            }

            BranchNameAlias = udtSvrConf.BranchCode;
            CompanyCode = udtSvrConf.CompanyCode;
            UserNameForLogin = udtSvrConf.UserName;

            // This is set from the stored mode before the normalisation below. The combo text
            // therefore keeps the stored mode even when the frame gets disabled, and the next
            // WriteData2Object writes the mode back from that text.
            EnableAutoDataSyncSilent(CommonFnc.AskForSyncInt2Str((int)udtSvrConf.AskForSyncHOData));

            // For example, with a stored mode of Later and no trigger set, the DTO mode becomes
            // NotRequired and the frame is disabled, while the combo still shows Later.
            if (!(udtSvrConf.DataSyncAtCompClose || udtSvrConf.DataSyncAtCompLogin || udtSvrConf.DataSyncPeriodic))
                udtSvrConf.AskForSyncHOData = AskForSyncMode.NotRequired;

            if (udtSvrConf.AskForSyncHOData == AskForSyncMode.NotRequired)
                EnableDisableDataSyncInfo(false);
            else
                EnableDisableDataSyncInfo(true);

            // These are assigned after the frame call, so the stored flags are shown even right
            // after EnableDisableDataSyncInfo(false) cleared them.
            AutoSyncCompanyClose = udtSvrConf.DataSyncAtCompClose;
            AutoSyncCompanyLogin = udtSvrConf.DataSyncAtCompLogin;

            // The field is written directly so chkPeriodic_Click does not run, and visibility is
            // set here explicitly. The periodicity text shows SyncTimer, or "0" when periodic sync
            // is off.
            if (udtSvrConf.DataSyncPeriodic)
            {
                _autoSyncPeriodic = true;
                OnPropertyChanged(nameof(AutoSyncPeriodic));
                PeriodicityVisible = true;
                PeriodicityEnabled = true;
                Periodicity = udtSvrConf.SyncTimer.ToString();
            }
            else
            {
                _autoSyncPeriodic = false;
                OnPropertyChanged(nameof(AutoSyncPeriodic));
                Periodicity = "0";
                PeriodicityVisible = false;
                PeriodicityEnabled = false;
            }

            // File mode passes false: the file name and Browse are enabled (Browse not under
            // GlobalVars.BusyOnline) and the manual server fields are disabled.
            EnableDisableServerInfo(!udtSvrConf.ReadSvrInfoFromFile);
            _loading = false;
        }

        /// <summary>
        /// Writes both option fields with notifications but skips the setters, so neither click
        /// handler runs and the pair stays mutually exclusive.
        /// </summary>
        private void ReadServerInfoFromFileState(bool on)
        {
            _readServerInfoFromFile = on;
            OnPropertyChanged(nameof(ReadServerInfoFromFile));
            _specifyServerInfo = !on;
            OnPropertyChanged(nameof(SpecifyServerInfo));
        }

        private void SpecifyServerInfoState(bool on)
        {
            _specifyServerInfo = on;
            OnPropertyChanged(nameof(SpecifyServerInfo));
            _readServerInfoFromFile = !on;
            OnPropertyChanged(nameof(ReadServerInfoFromFile));
        }

        /// <summary>
        /// Selecting file mode disables manual entry and enables the file controls;
        /// optSpecifyHere_Click below does the reverse.
        /// </summary>
        private void optReadFromFile_Click()
        {
            if (_loading) return;
            if (ReadServerInfoFromFile) EnableDisableServerInfo(false);
        }

        private void optSpecifyHere_Click()
        {
            if (_loading) return;
            if (SpecifyServerInfo) EnableDisableServerInfo(true);
        }

        /// <summary>
        /// Visibility and enabled state follow the check box. The periodicity text is kept, so
        /// unticking and re-ticking keeps the old value.
        /// </summary>
        private void chkPeriodic_Click()
        {
            if (AutoSyncPeriodic)
            {
                PeriodicityVisible = true;
                PeriodicityEnabled = true;
            }
            else
            {
                PeriodicityVisible = false;
                PeriodicityEnabled = false;
            }
        }

        /// <summary>
        /// The display text is turned into an int. NotRequired disables the frame and clears the
        /// triggers, and any other mode only enables the frame.
        /// </summary>
        private void txtAskForSync_Change()
        {
            if (CommonFnc.AskForSyncStr2Int(EnableAutoDataSync) == (int)AskForSyncMode.NotRequired)
                EnableDisableDataSyncInfo(false);
            else
                EnableDisableDataSyncInfo(true);
        }

        /// <summary>
        /// Updates the bound text without calling txtAskForSync_Change.
        /// </summary>
        private void EnableAutoDataSyncSilent(string value)
        {
            _enableAutoDataSync = value;
            OnPropertyChanged(nameof(EnableAutoDataSync));
        }

        private void EnableDisableControl(bool enable)
        {
            FeatureEnabled = enable;
            DataSyncSettingsEnabled = enable;
        }

        /// <summary>
        /// enable means manual entry. With enable=false and GlobalVars.BusyOnline false,
        /// FileNameEnabled and BrowseEnabled become true and ServerInfoEnabled becomes false.
        /// </summary>
        private void EnableDisableServerInfo(bool enable)
        {
            FileNameEnabled = !enable;
            BrowseEnabled = !GlobalVars.BusyOnline && !enable;   // Busy Online: never enable browse
            ServerInfoEnabled = enable;
        }

        /// <summary>
        /// Disabling clears Close and Login through their setters and clears periodic through its
        /// field, so chkPeriodic_Click is skipped; the periodicity box is hidden directly, and its
        /// text is kept.
        /// </summary>
        private void EnableDisableDataSyncInfo(bool value)
        {
            EnableDataSyncFrameEnabled = value;

            if (!value)
            {
                AutoSyncCompanyClose = false;
                AutoSyncCompanyLogin = false;

                _autoSyncPeriodic = false;
                OnPropertyChanged(nameof(AutoSyncPeriodic));
                PeriodicityVisible = false;
                PeriodicityEnabled = false;
            }
        }

        /// <summary>
        /// Locks or unlocks the sync section around long-running commands. value=false always takes
        /// the else branch, so everything is disabled whatever the mode; only PeriodicityEnabled
        /// changes when periodic is ticked. value=true with NotRequired keeps the frame disabled
        /// but unlocks the section. value=true with another mode unlocks both and re-enables
        /// periodicity only if it is ticked, otherwise hiding it.
        /// </summary>
        private void EnableDisableDataSyncInfo1(bool value)
        {
            // The mode check counts only when unlocking, because the && needs value to be true.
            if (CommonFnc.AskForSyncStr2Int(EnableAutoDataSync) == (int)AskForSyncMode.NotRequired && value)
            {
                EnableDataSyncFrameEnabled = false;
                DataSyncSettingsEnabled = true;
                PeriodicityEnabled = false;
            }
            else
            {
                EnableDataSyncFrameEnabled = value;
                DataSyncSettingsEnabled = value;

                if (AutoSyncPeriodic)
                {
                    PeriodicityEnabled = value;
                }
                else
                {
                    PeriodicityVisible = false;
                    PeriodicityEnabled = false;
                }
            }
        }

        /// <summary>
        /// The top menu's back button is switched with the other buttons; the count check covers an
        /// empty or missing menu.
        /// </summary>
        private void EnableDisableCommandButton(bool enable)
        {
            CommandButtonsEnabled = enable;
            if (TopMenu != null && TopMenu.Count > 0)
                TopMenu[0].IsBackEnabled = enable;
        }

        /// <summary>
        /// Uses the Windows Forms dialog, pre-filled with the current name. Only an OK result with
        /// a non-blank path updates the field and raises RequestFocusFileName.
        /// </summary>
        private void cmdBrowse_Click()
        {
            using (var oFD = new System.Windows.Forms.OpenFileDialog())
            {
                oFD.Title = "Select Server Info File";
                oFD.FileName = SpecifyFileName ?? "";
                oFD.Filter = "All Files (*.*)|*.*";
                if (oFD.ShowDialog() == System.Windows.Forms.DialogResult.OK &&
                    !CommonFnc.BlankStr(oFD.FileName))
                {
                    SpecifyFileName = oFD.FileName;
                    RequestFocusFileName?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Asks what to do with existing data. Returned positions 1 and 2 each run a service
        /// update, and any other value does nothing.
        /// </summary>
        private void cmdCancelled_Click()
        {
            int position = PopupService.Instance.GetOption3(
                "Existing Data to be sent to HO?",
                "Yes", "No", "Cancel",
                "Status of Existing Data !", 3);

            // Position 1 calls UpdateSyncStatusOfAllObjectsInBO(false). Position 2 calls it with
            // true and also clears the BO-to-HO sync entries.
            if (position == 1 || position == 2)
            {
                System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    EnableDisableCommandButton(false);
                    EnableDisableDataSyncInfo1(false);

                    if (position == 1)
                        DataSyncBOConfigService.UpdateSyncStatusOfAllObjectsInBO(false);
                    else
                    {
                        DataSyncBOConfigService.UpdateSyncStatusOfAllObjectsInBO(true);
                        DataSyncBOConfigService.ClearDataSyncForEntriesFromBO2HO();
                    }

                    // The wait cursor is cleared before the success popup; the finally clears it
                    // again if a service call throws.
                    Mouse.OverrideCursor = null;
                    PopupService.Instance.ShowSuccess("Status of Existing Data !",
                        "Process completed successfully.");

                    EnableDisableCommandButton(true);
                    EnableDisableDataSyncInfo1(true);
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                }
            }
        }

        /// <summary>
        /// Locks the buttons, then validates. IsValidEntry may read a security file and also writes
        /// the fields into _udtSvrConf before the engine uses it. The buttons are unlocked
        /// afterwards whether or not validation passed.
        /// </summary>
        private void cmdCheckConnection_Click()
        {
            System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;
            EnableDisableCommandButton(false);
            EnableDisableDataSyncInfo1(false);

            // A failed check with a blank message shows nothing. EndAnimation in the finally hides
            // the progress bar even if the engine throws.
            if (IsValidEntry())
            {
                DataSyncBOEngine engine = new DataSyncBOEngine();
                try
                {
                    if (engine.CheckSyncServerConnection(_udtSvrConf, out string message, onEngineProgress))
                    {
                        PopupService.Instance.ShowSuccess("Connection Succeeded !",
                            "No error found during setup connection to the Head Office.");
                    }
                    else if (!CommonFnc.BlankStr(message))
                    {
                        PopupService.Instance.FieldInvalidMsg(message, "Connection Error !");
                    }
                }
                finally
                {
                    EndAnimation();
                }
            }

            EnableDisableCommandButton(true);
            EnableDisableDataSyncInfo1(true);
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Progress callback for the engine and the creation loops. doEvents lets the bindings
        /// repaint while this work runs synchronously on the UI thread.
        /// </summary>
        private void onEngineProgress(string message, double percent)
        {
            StatusText = message;
            ProgressVisibility = Visibility.Visible;
            ProgressPercentage = percent;
            doEvents();
        }

        /// <summary>
        /// Requires both full validation and a handshake before fetching head-office data;
        /// _processing blocks closing throughout.
        /// </summary>
        private void cmdReadHOConfig_Click()
        {
            _processing = true;
            EnableDisableCommandButton(false);
            EnableDisableDataSyncInfo1(false);

            // ValidateData may already have run a handshake when _handShakeDone is false, and
            // ValidateHandShaking runs one again here.
            if (ValidateData() && ValidateHandShaking())
            {
                ReadMCAndVCHSeriesFromHO();
            }

            EnableDisableCommandButton(true);
            EnableDisableDataSyncInfo1(true);
            _processing = false;
        }

        /// <summary>
        /// Validates and writes the fields. If no handshake has been recorded it handshakes and
        /// imports head-office data, then persists the config, writes a user log entry and closes.
        /// </summary>
        public void SaveRec()
        {
            _processing = true;
            EnableDisableCommandButton(false);
            EnableDisableDataSyncInfo1(false);

            if (ValidateData())
            {
                WriteData2Object();
                bool success = true;
                // A failed handshake leaves success false, so nothing is saved and the buttons are
                // unlocked again.
                if (!_handShakeDone)
                {
                    success = ValidateHandShaking();
                    if (success) ReadMCAndVCHSeriesFromHO();
                }

                if (success)
                {
                    DataSyncBOConfigService.SaveCentralServerConfig(_udtSvrConf);
                    // A failure to write the log is ignored so the save still completes.
                    try { BusyObj.os.SaveConfigUserLog("M02-02-01", "Data Synchronization", 3, 5, _eventLogStr); }
                    catch { }

                    // Cleared before QuitRec, because QuitRec refuses to close while _processing
                    // is set. The early return skips unlocking the buttons, since the window is
                    // closing.
                    _processing = false;
                    QuitRec();
                    return;
                }

                _processing = false;
            }
            EnableDisableCommandButton(true);
            EnableDisableDataSyncInfo1(true);
            _processing = false;
        }

        // ------------------------------------ SYNC BO <-> HO ---------------------
        // Fetches the Head Office master/voucher creation data in one call, creates
        // any missing Material Centres and Voucher Series in the Branch Office after
        // confirmation and saves the HO sync configuration silently on the BO.

        private void ReadMCAndVCHSeriesFromHO()
        {
            // The creation loops check _quit, and resetting it here keeps a stale true from
            // skipping this run.
            _quit = false;

            // Refreshes _udtSvrConf from the fields so the engine sees the current entries.
            WriteData2Object();
            var engine = new DataSyncBOEngine();
            if (!engine.LoadHOCreationData(_udtSvrConf, out var data, out string message))
            {
                if (!CommonFnc.BlankStr(message))
                    PopupService.Instance.ShowError("Creation of Master  !", message);
                return;
            }

            var masterService = new MasterService();

            // The scan stops at the first missing centre. If a centre is missing, the series scan
            // is skipped, since either case leads to the same prompt.
            bool missingMC = false;
            foreach (var mc in data.MaterialCentres)
            {
                if (!masterService.masterNameExists(mc.Name, (short)MasterType.MCCentre))
                {
                    missingMC = true;
                    break;
                }
            }

            // Series are checked by the combined name from CommonMasterName, the same key used
            // when creating them and when looking up codes.
            bool missingVch = false;
            if (!missingMC)
            {
                foreach (var sr in data.VchSeries)
                {
                    if (!masterService.masterNameExists(CommonMasterName(sr), (short)MasterType.Series))
                    {
                        missingVch = true;
                        break;
                    }
                }
            }

            // When nothing is missing there is no prompt: the branch config is saved and the
            // company reloaded directly.
            if (!missingMC && !missingVch)
            {
                // Nothing to create — just persist the HO config & reload the company.
                SaveSilentAndReloadBO(data, masterService);
                return;
            }

            // Declining here returns before anything is saved or reloaded.
            if (!PopupService.Instance.AskYesNo(
                "Do you want to start the process of specified head office Material Centre and Voucher Series creation ?",
                "Creation of Master  !")) return;

            Mouse.OverrideCursor = Cursors.Wait;
            // Errors from both creation loops go to this log. _eventLogStr is set so that a later
            // SaveRec log entry records that creation happened.
            ImportErrorLogger log = new ImportErrorLogger("MastSync", " List Of Errors Encountered During Master Creation ");
            try
            {
                log.Begin();
                _eventLogStr = "Head Office Material Centre / Voucher Series creation.";

                // Every item is processed, not only the missing ones, because existing centres are
                // modified and existing series get their numbering updated.
                CreateHOMaterialCentresInBO(data, masterService, log);
                CreateHOVchSeriesInBO(data, masterService, log);

                SaveSilentAndReloadBO(data, masterService);

                Mouse.OverrideCursor = null;
                PopupService.Instance.ShowSuccess("Master Creation  !",
                    "Material Centre and Voucher Series have been created successfully.");
            }
            finally
            {
                // End reports whether any error lines were written. It runs in the finally, so the
                // offer to open the log also follows an exception.
                bool hasError = log.End(bimport: false);
                EndAnimation();
                Mouse.OverrideCursor = null;

                if (hasError && PopupService.Instance.AskYesNo(
                    "Some items could not be created. Do you want to open the log file ?",
                    "Master Creation  !"))
                {
                    try { Process.Start(log.FilePath); } catch { }
                }
            }
        }

        /// <summary>
        /// Example: with 4 centres, progress reads 1/4 to 4/4 at 25, 50, 75 and 100 percent. Each
        /// failure is logged and the loop goes on to the next centre.
        /// </summary>
        private void CreateHOMaterialCentresInBO(HOConfigCreationDataDTO data, MasterService masterService, ImportErrorLogger log)
        {
            MCMastService mcService = new MCMastService();
            int total = data.MaterialCentres.Count;
            int done = 0;
            foreach (var mc in data.MaterialCentres)
            {
                if (_quit) return;
                done++;
                onEngineProgress($"Creating Material Centre - '{mc.Name}'\n{done}/{total}", Percent(done, total));

                try
                {
                    string errMsg = "";
                    bool ok;
                    // An existing name is modified in place, and a new one is saved; both report
                    // their error text through errMsg.
                    if (masterService.masterNameExists(mc.Name, (short)MasterType.MCCentre))
                        ok = mcService.modifyMCMaster((short)MasterType.MCCentre, mc.Name, mc, ref errMsg);
                    else
                        ok = mcService.saveMCMaster(mc, ref errMsg);

                    // A false result without an exception is logged with the service's own
                    // message.
                    if (!ok) log.WriteLine($"Material Centre '{mc.Name}' : {errMsg}");
                }
                catch (Exception ex)
                {
                    log.WriteLine($"Material Centre '{mc.Name}' : {ex.Message}");
                }
            }
        }

        /// <summary>
        /// For each head-office series this finds or creates the local series, then applies its
        /// numbering to the local series code. Failures are logged per series and the loop
        /// continues.
        /// </summary>
        private void CreateHOVchSeriesInBO(HOConfigCreationDataDTO data, MasterService masterService, ImportErrorLogger log)
        {
            VchSeriesConfigService vchService = new VchSeriesConfigService();
            VoucherNumberingService vnService = new VoucherNumberingService();
            int total = data.VchSeries.Count;
            int done = 0;
            foreach (var sr in data.VchSeries)
            {
                if (_quit) return;
                done++;
                string vchName = CommonFnc.vchType2FullName(sr.VchType, 0);
                onEngineProgress($"Creating Voucher Series - {(string.IsNullOrWhiteSpace(vchName) ? "" : vchName + " - ")}'{sr.SeriesName}'\n{done}/{total}", Percent(done, total));

                try
                {
                    string masterName = CommonMasterName(sr);
                    long seriesCode;

                    // An existing series supplies its code through a name-or-alias lookup; a new
                    // series is saved and its code read back from TmpCode.
                    if (masterService.masterNameExists(masterName, (short)MasterType.Series))
                    {
                        seriesCode = masterService.getMasterCodeByNameOrAlias(masterName, (short)MasterType.Series);
                    }
                    else
                    {
                        VchSeriesIDDTO y = new VchSeriesIDDTO();
                        y.VchType = sr.VchType;
                        y.SeriesName = sr.SeriesName;
                        string errMsg = "";
                        // A failed save logs the error and continues, which skips the numbering
                        // step for that series.
                        if (!vchService.saveVchSeries(y, enumMode: 1, seriesCode: "",
                                masterType: (short)MasterType.Series, msg: ref errMsg))
                        {
                            log.WriteLine($"Voucher Series '{sr.SeriesName}' : {errMsg}");
                            continue;
                        }
                        seriesCode = y.TmpCode;
                    }

                    // Numbering is applied only when the head office sent one and a positive code
                    // was found. The code is narrowed to int for VSCode.
                    if (sr.Numbering != null && seriesCode > 0)
                    {
                        sr.Numbering.VSCode = (int)seriesCode;
                        sr.Numbering.VchType = sr.VchType;
                        string numerr = "";
                        if (!vnService.modify(sr.Numbering, ref numerr))
                            log.WriteLine($"Voucher Numbering '{sr.SeriesName}' : {numerr}");
                    }
                }
                catch (Exception ex)
                {
                    log.WriteLine($"Voucher Series '{sr.SeriesName}' : {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Repoints each series' Right at the local series code, then saves the branch sync config
        /// in its serialised form together with its EnableDataSync flag, and reloads the company so
        /// the new settings take effect.
        /// </summary>
        private void SaveSilentAndReloadBO(HOConfigCreationDataDTO data, MasterService masterService)
        {
            // Persist the HO series codes + sync-flag configuration on the BO.
            foreach (var sr in data.VchSeries)
            {
                // Series without a Right entry are skipped. The code comes from the local masters,
                // not from the head office.
                if (sr.Right != null)
                    sr.Right.SeriesCode = masterService.getMasterCodeByNameOrAlias(CommonMasterName(sr), (short)MasterType.Series);
            }
            // The config is stored as the string BOOfflineConfigCodec produces, next to the
            // separate EnableDataSync flag.
            string cfgStr = BOOfflineConfigCodec.Serialize(data.Branch.SyncConfig);
            DataSyncBOConfigService.SaveSilentHOOfflineConfig(data.Branch.SyncConfig.EnableDataSync, cfgStr);

            ReloadBOCompany();
        }

        /// <summary>
        /// Reloads the company and then its settings. Any exception, and the load message, are
        /// discarded.
        /// </summary>
        private void ReloadBOCompany()
        {
            string loadMsg = null;
            try
            {
                BusyObj.comp.load(out loadMsg);
                new CompanyService().loadCompSettings(false);
            }
            catch { }
        }

        /// <summary>
        /// Existence checks, creation and code lookups all use this one key, so they agree on which
        /// series is meant.
        /// </summary>
        private static string CommonMasterName(HOVchSeriesCreateDTO sr)
            => MasterHelper.series2MasterName(sr.VchType, sr.SeriesName);

        /// <summary>
        /// A count of zero or less gives 100, which avoids dividing by zero. For example, 3 of 8
        /// gives 37.5.
        /// </summary>
        private static double Percent(int i, int n) => n <= 0 ? 100 : (i * 100.0 / n);

        // --------------------------------- COMMON -------------------------------------------
        private bool ValidateData()
        {
            // Checks run in this order: field entries, then a handshake if none has been recorded,
            // then the trigger rules when the mode is not NotRequired. The first failing check
            // shows its popup.
            bool status = IsValidEntry();
            if (status && !_handShakeDone) status = ValidateHandShaking();
            if (status && CommonFnc.AskForSyncStr2Int(EnableAutoDataSync) != (int)AskForSyncMode.NotRequired)
            {
                if (!(AutoSyncCompanyClose || AutoSyncCompanyLogin || AutoSyncPeriodic))
                {
                    status = false;
                    PopupService.Instance.FieldInvalidMsg("Please select option for Auto Data Sync.", "Invalid Data !!");
                }

                if (status && AutoSyncPeriodic)
                    if (ToInt(Periodicity) == 0)
                    {
                        status = false;
                        PopupService.Instance.FieldInvalidMsg("Please specify periodicity for Auto Data Sync.", "Invalid Data !!");
                    }
            }
            return status;
        }

        /// <summary>
        /// Checks the fields in order and stops at the first blank or failing one with a single
        /// popup. Success ends by copying the fields into _udtSvrConf.
        /// </summary>
        private bool IsValidEntry()
        {
            string actualFileName;

            // Manual mode needs a server, user and password. File mode needs an existing file that
            // ReadServerInfoFromSecFile can read, which also fills the file-derived server
            // details.
            if (SpecifyServerInfo)
            {
                if (CommonFnc.BlankStr(ServerName))
                {
                    PopupService.Instance.FieldInvalidMsg("Central Server IP/Name can not be blank.", "Invalid Data !!");
                    return false;
                }

                if (CommonFnc.BlankStr(UserId))
                {
                    PopupService.Instance.FieldInvalidMsg("Server User ID can not be blank.", "Invalid Data !!");
                    return false;
                }

                if (CommonFnc.BlankStr(Password))
                {
                    PopupService.Instance.FieldInvalidMsg("Server Password can not be blank.", "Invalid Data !!");
                    return false;
                }
            }
            else
            {
                if (CommonFnc.BlankStr((SpecifyFileName ?? "").Trim()))
                {
                    PopupService.Instance.FieldInvalidMsg("File Name can not be blank.", "Invalid Data !!");
                    return false;
                }

                // The trimmed text is used as the path as it is; getActualFileName returns its
                // argument unchanged.
                actualFileName = getActualFileName((SpecifyFileName ?? "").Trim());
                if (!File.Exists(actualFileName))
                {
                    PopupService.Instance.FieldInvalidMsg("File specified does not exist.", "Invalid Data !!");
                    return false;
                }

                // This can prompt repeatedly for the file password; a cancel ends validation with
                // false and no further popup.
                if (!ReadServerInfoFromSecFile(actualFileName))
                    return false;
            }

            if (CommonFnc.BlankStr(BranchNameAlias))
            {
                PopupService.Instance.FieldInvalidMsg("Branch Name/Alias can not be blank.", "Invalid Data !!");
                return false;
            }

            if (CommonFnc.BlankStr(CompanyCode))
            {
                PopupService.Instance.FieldInvalidMsg("Company Code can not be blank.", "Invalid Data !!");
                return false;
            }

            if (CommonFnc.BlankStr(UserNameForLogin))
            {
                PopupService.Instance.FieldInvalidMsg("User Name can not be blank.", "Invalid Data !!");
                return false;
            }

            // Written only after every check passes, so a failed check leaves _udtSvrConf
            // unchanged.
            WriteData2Object();
            return true;
        }

        /// <summary>
        /// Writes the fields, then runs the engine handshake with progress reporting. On success it
        /// also requires DataSyncConfigGate to confirm that the configuration matches. The error
        /// title depends on saveErrorFile.
        /// </summary>
        private bool ValidateHandShaking()
        {
            WriteData2Object();

            bool status = false;
            bool saveErrorFile = false;

            System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;

            string message = null;
            try
            {
                status = new DataSyncBOEngine().HandShaking(_udtSvrConf, ref message, ref saveErrorFile, onEngineProgress);
                if (!status && !CommonFnc.BlankStr(message))
                    PopupService.Instance.ShowError(saveErrorFile ? "Data Sync Configuration !" : "Invalid Data !",
                        message);

                // Configuration-match check on top of the handshake.
                if (status)
                {
                    // The wait cursor is dropped before the gate, which can show its own dialog.
                    System.Windows.Input.Mouse.OverrideCursor = null;
                    if (!DataSyncConfigGate.EnsureConfigMatched(_udtSvrConf, "Data Sync Configuration !"))
                        status = false;
                }
            }
            finally
            {
                EndAnimation();
                Mouse.OverrideCursor = null;
                // When the handshake flagged saveErrorFile, the company is reloaded even if it
                // failed.
                if (saveErrorFile)
                    ReloadBOCompany();   // Some errors occurred while synching in BO
            }
            return status;
        }

        /// <summary>
        /// Changes _udtSvrConf in place rather than building a new object. Text fields are trimmed
        /// and null becomes "".
        /// </summary>
        private void WriteData2Object()
        {
            var udtSvrConf = _udtSvrConf;

            // File mode takes the server details from the last security file read, which are empty
            // if none was read. Manual mode clears SvrFileName.
            if (ReadServerInfoFromFile)
            {
                udtSvrConf.ReadSvrInfoFromFile = true;
                udtSvrConf.SvrFileName = getActualFileName((SpecifyFileName ?? "").Trim());
                udtSvrConf.CentralSvrIP = _fileServerName;
                udtSvrConf.SvrUserName = _fileUserName;
                udtSvrConf.SvrPassword = _filePassword;
            }
            else
            {
                udtSvrConf.ReadSvrInfoFromFile = false;
                udtSvrConf.SvrFileName = "";
                udtSvrConf.CentralSvrIP = (ServerName ?? "").Trim();
                udtSvrConf.SvrUserName = (UserId ?? "").Trim();
                udtSvrConf.SvrPassword = (Password ?? "").Trim();
            }

            udtSvrConf.BranchCode = (BranchNameAlias ?? "").Trim();
            udtSvrConf.CompanyCode = (CompanyCode ?? "").Trim();
            udtSvrConf.UserName = (UserNameForLogin ?? "").Trim();

            // Turns the display text back into the enum through CommonFnc, the reverse of what
            // load does.
            udtSvrConf.AskForSyncHOData = (AskForSyncMode)CommonFnc.AskForSyncStr2Int((EnableAutoDataSync ?? "").Trim());

            udtSvrConf.DataSyncAtCompClose = AutoSyncCompanyClose;
            udtSvrConf.DataSyncAtCompLogin = AutoSyncCompanyLogin;
            // When periodic sync is off, SyncTimer is stored as 0 whatever the periodicity text
            // holds.
            if (AutoSyncPeriodic)
            {
                udtSvrConf.DataSyncPeriodic = true;
                udtSvrConf.SyncTimer = ToInt(Periodicity);
            }
            else
            {
                udtSvrConf.DataSyncPeriodic = false;
                udtSvrConf.SyncTimer = 0;
            }
        }

        /// <summary>
        /// Hides the progress bar and pumps the dispatcher so it disappears before any following
        /// popup.
        /// </summary>
        private void EndAnimation()
        {
            StatusText = "";
            ProgressPercentage = 0;
            ProgressVisibility = Visibility.Collapsed;
            doEvents();
        }
        /// <summary>
        /// Closing is refused with a beep while read or save has _processing set; otherwise the
        /// view is asked to close through RequestClose.
        /// </summary>
        public void QuitRec()
        {
            if (_processing)
            {
                System.Media.SystemSounds.Beep.Play();
                return;
            }
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// "  15 " gives 15, while null, blank or non-numeric text gives 0.
        /// </summary>
        private static int ToInt(string s) => int.TryParse((s ?? "").Trim(), out int i) ? i : 0;
        /// <summary>
        /// A synchronous Invoke of an empty action at Background priority returns only after queued
        /// higher-priority work, such as rendering, has run.
        /// </summary>
        private static void doEvents()
        {
            // With no current Application nothing happens, and any exception is ignored.
            try { System.Windows.Application.Current?.Dispatcher.Invoke(() => { }, System.Windows.Threading.DispatcherPriority.Background); }
            catch { }
        }

        /// <summary>
        /// A mode of 0 or below reads the file with a fixed single-space password. A positive mode
        /// prompts for the password and keeps asking until the read succeeds or the prompt is
        /// cancelled. Only the server, user and password results are kept.
        /// </summary>
        private bool ReadServerInfoFromSecFile(string actual)
        {
            int iMode = SecurityFileHelper.getPasswordMode(actual);
            string sContent, srvip, uid, pwd, sMsg, sDocName;
            int salt;

            // A read failure shows the helper's message and returns false without prompting.
            if (iMode == 0 || iMode < 0)
            {
                if (!SecurityFileHelper.readSecurityFile(actual, " ", out sDocName, out srvip, out uid, out pwd,
                    out sContent, out salt, out sMsg))
                {
                    PopupService.Instance.ShowError("Error Reading Security File !", sMsg);
                    return false;
                }
                _fileServerName = srvip;
                _fileUserName = uid;
                _filePassword = pwd;
                return true;
            }

            string strPwd;
            // There is no retry limit; the loop ends only through a successful read or a cancelled
            // prompt.
            while (true)
            {
                if (!PopupService.Instance.TryGetPasswordSync("Security File Password",
                        "Please enter the security file password.", out strPwd))
                    return false;

                if (SecurityFileHelper.readSecurityFile(actual, strPwd, out sContent, out srvip, out uid, out pwd,
                        out sDocName, out salt, out sMsg))
                {
                    _fileServerName = srvip;
                    _fileUserName = uid;
                    _filePassword = pwd;
                    return true;
                }

                // Invalid password: re-prompt.
                PopupService.Instance.ShowError("Invalid Password !", "Security File Password is invalid, Please specify a valid password.");
            }
        }

        /// <summary>
        /// Returns the path unchanged.
        /// </summary>
        private static string getActualFileName(string path) => path;

        /// <summary>
        /// Null for both members means no binding ever reports a validation error.
        /// </summary>
        public string Error => null;
        public string this[string columnName] => null;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every caller here passes nameof explicitly, so CallerMemberName supplies the name only
        /// when the argument is left out.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
