using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
    /// <summary>
    /// View model for the save-return page; it raises PropertyChanged by hand from each bound
    /// setter. One instance owns all state for one opened screen: record type, mode, per-period
    /// status arrays and the rows bound to the grid. CloseRequested tells the hosting view to
    /// leave.
    /// </summary>
    public class SaveGSTR2AViewModel : INotifyPropertyChanged
    {
        // ---- Popup overlay state ----
        private bool _isPopupOverlayOpen;
        public bool IsPopupOverlayOpen
        {
            get => _isPopupOverlayOpen;
            set { _isPopupOverlayOpen = value; OnPropertyChanged(nameof(IsPopupOverlayOpen)); }
        }

        private object? _currentPopupPage;
        public object? CurrentPopupPage
        {
            get => _currentPopupPage;
            set { _currentPopupPage = value; OnPropertyChanged(nameof(CurrentPopupPage)); }
        }

        /// <summary>
        /// Shows a page inside this view's overlay. OpenPopup and ClosePopup are handed to
        /// PopupService.GetGSTR2AOTP as callbacks, so the OTP entry page is hosted in this screen's
        /// overlay.
        /// </summary>
        public void OpenPopup(Page page)
        {
            CurrentPopupPage = page;
            IsPopupOverlayOpen = true;
        }

        /// <summary>
        /// Clears both the overlay flag and the page, so the next OpenPopup starts from an empty
        /// state.
        /// </summary>
        public void ClosePopup()
        {
            IsPopupOverlayOpen = false;
            CurrentPopupPage = null;
        }

        // ---- Constants ----
        private const int MODE_AUTO = 0;
        /// <summary>
        /// m_mode holds MODE_AUTO (download from the service) or MODE_MANUAL (pick local JSON
        /// files). It decides which row controls show, which quarter status array is used and which
        /// verb the status label offers.
        /// </summary>
        private const int MODE_MANUAL = 1;
        /// <summary>
        /// Per-period states kept in m_status, m_statusQtr and m_statusManualQtr. STATUS_NOT_EXIST
        /// means nothing is saved and allows download or browse. STATUS_SAVED is set by loadVars or
        /// updateStatusAndDate. STATUS_CHANGED marks a period re-downloaded or re-picked after it
        /// was saved. The status-label handlers only react to the last two.
        /// </summary>
        private const int STATUS_NOT_EXIST = 0;
        private const int STATUS_SAVED = 1;
        private const int STATUS_CHANGED = 2;

        /// <summary>
        /// Record-type codes passed to the repository, the GWS service calls and
        /// SaveGSTReturnFiles. m_recType is compared against them to pick heading, report name,
        /// validation rules, download branch and save flags. RECTYPE_GWSCONFIG is only sent to
        /// getGSTConfigFromGWS before a batch download.
        /// </summary>
        private const int RECTYPE_GSTR2A = 135;
        private const int RECTYPE_GSTR1 = 136;
        private const int RECTYPE_GSTR3B = 138;
        private const int RECTYPE_GSTR2B = 143;
        private const int RECTYPE_GSTR4A = 144;
        private const int RECTYPE_GSTR9TABLE8A = 175;
        private const int RECTYPE_IMS = 176;
        private const int RECTYPE_GWSCONFIG = 177;
        private const int RECTYPE_GSTR1A = 180;
        private const int RECTYPE_GSTR4ANNUAL = 186;
        private const int RECTYPE_TDSTCSCREDIT = 191;
        private const int RECTYPE_GSTR9 = 192;

        /// <summary>
        /// Set once from the constructor argument and not reassigned, so every branch keyed on it
        /// behaves the same for the life of the screen.
        /// </summary>
        private int m_recType;
        /// <summary>
        /// Current saving mode, switched by optAutoDownload_Click and optManual_Click through
        /// SelectedSavingMode. Each switch reruns the visibility setup and loadVars, because saved
        /// records are loaded per mode.
        /// </summary>
        private int m_mode;
        /// <summary>
        /// Outcome of the last download. It is set true only after SaveGSTReturnFiles succeeds
        /// inside a download handler, and false on the error paths. After awaiting a download, the
        /// status-label re-download and the batch loop read it to decide whether to mark the row
        /// changed or to stop.
        /// </summary>
        private bool m_downloaded;
        /// <summary>
        /// True while a download, save or removal runs. cmdQuit_Click, backCmdExecute and Esc in
        /// handleKeyDown refuse to close the screen while it is set.
        /// </summary>
        private bool m_processing;
        /// <summary>
        /// Set only during cmdDownloadPend_Click. While it is true, the download handlers skip
        /// their own success popups, and cmdDownload_ClickAsync leaves m_processing set on success,
        /// so the screen stays busy until the whole batch ends.
        /// </summary>
        private bool m_downloadAll;
        private bool m_quarterly;
        /// <summary>
        /// True only while checkIfGSTReturnExistsInGWS feeds a response from GWS into a download
        /// handler. saveDetailsInGWS checks it so data just read from GWS is not posted back to it.
        /// </summary>
        private bool m_savingDataFromGWS;
        /// <summary>
        /// Gate for saveDetailsInGWS. The download methods set it when the period check finds the
        /// return filed or when the record type always counts as filed, and reset it to false at
        /// the start of each download.
        /// </summary>
        private bool m_returnIsFiled;
        /// <summary>
        /// Records whether m_otp was typed by the user. The download handlers use it to tell a
        /// wrong OTP, which brings up the re-enter or regenerate choice, from a first OTP request.
        /// </summary>
        private bool m_otpEntered;

        /// <summary>
        /// Reference "today" for all period checks. It is the local clock, read once in FormLoad,
        /// so a screen left open keeps the date it was opened with; updateStatusAndDate also stamps
        /// newly saved rows with it.
        /// </summary>
        private DateTime m_serverDate;
        /// <summary>
        /// Download route chosen per download. Value 1 sends the request through
        /// getGSTRetDetFromGWS; any other value calls the GSP directly through checkAuthourization
        /// (code 3) or checkAuthourizationWithGSTCafe (code 4).
        /// </summary>
        private int m_repAPIVersion;
        /// <summary>
        /// Index 0 is empty so a calendar month number from 1 to 12 can index the array directly.
        /// </summary>
        private static readonly string[] MonthNames = { "", "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" };
        /// <summary>
        /// Both quarter tables follow financial quarters starting in April. Row index 0 is Apr-Jun
        /// with last month 6, and row index 3 is Jan-Mar with last month 3.
        /// </summary>
        private static readonly string[] QuarterNames = { "Apr-Jun", "Jul-Sep", "Oct-Dec", "Jan-Mar" };
        private static readonly int[] QuarterLastMonth = { 6, 9, 12, 3 };

        // Month-indexed arrays (indices 1 to 12 hold the calendar months)
        int[] m_status = new int[13];
        /// <summary>
        /// m_date and m_path hold the saved date and stored file path for each calendar month;
        /// m_path also gives the browse dialog its start folder. Slot 0 of the month arrays is not
        /// reached by the indexToMonth mapping.
        /// </summary>
        DateTime[] m_date = new DateTime[13];
        string[] m_path = new string[13];

        // Quarterly financial quarter-indexed arrays
        int[] m_statusQtr = new int[5];
        /// <summary>
        /// Auto-mode quarter state, indexed 1 to 4 by financial quarter (row index plus one); slot
        /// 0 is unused. enableDisableForm and cmdDownloadQtr_Click read only these arrays.
        /// </summary>
        DateTime[] m_dateQtr = new DateTime[5];
        string[] m_pathQtr = new string[5];

        // Quarterly manual row index arrays
        int[] m_statusManualQtr = new int[5];
        /// <summary>
        /// Manual-mode quarter state, kept apart from the auto arrays so saved records of the two
        /// modes never share a slot. lblStatusManualQtr_Click and the manual branch of loadVars use
        /// these.
        /// </summary>
        DateTime[] m_dateManualQtr = new DateTime[5];
        string[] m_pathManualQtr = new string[5];

        /// <summary>
        /// Last OTP the user supplied. It is passed to every later download, so once it is accepted
        /// the user is not asked again until the server requests a new one.
        /// </summary>
        private string m_otp = "";
        private string m_changeStr = "";
        /// <summary>
        /// Error text of the most recent failed step. cmdDownloadPend_Click searches it for "API
        /// Access" or "internet connection" to stop the batch and skip its closing message.
        /// </summary>
        private string m_errMsg = "";
        /// <summary>
        /// Set when the user declines to give an OTP. cmdDownload_ClickAsync returns before logging
        /// when it is not empty, and the batch loop stops on it. Both download handlers clear it on
        /// entry.
        /// </summary>
        private string m_errMsg1 = "";
        /// <summary>
        /// Section JSON captured as a side effect by the convertJsonStrToErr helpers and passed as
        /// the last argument to SaveGSTReturnFiles. It must therefore be filled before the save
        /// call in the same handler.
        /// </summary>
        private string m_b2bStr = "";
        /// <summary>
        /// Short report name for messages. FormLoad sets it by record type, and
        /// hideControlsForAnnualReturn then overrides it for the annual types.
        /// </summary>
        private string m_reportName = "";

        /// <summary>
        /// Stays null when no IGSTRepository is registered. loadVars then shows no saved periods,
        /// and deletes are skipped through the null-conditional calls.
        /// </summary>
        private Controller.Interfaces.IGSTRepository? gstRepository;
        private Controller.Services.GWSService gwsService;
        private Controller.Services.BWSService bwsService;

        public Action<string>? RequestFocusField { get; set; }

        // ---- ViewModel Properties ----
        private string _heading = "Save GSTR-2A Data";
        public string Heading
        {
            get => _heading;
            set { _heading = value; OnPropertyChanged(nameof(Heading)); }
        }

        private string _gstinDisplay = "";
        public string GSTINDisplay
        {
            get => _gstinDisplay;
            set { _gstinDisplay = value; OnPropertyChanged(nameof(GSTINDisplay)); }
        }

        private string _gspDisplay = "";
        public string GSPDisplay
        {
            get => _gspDisplay;
            set { _gspDisplay = value; OnPropertyChanged(nameof(GSPDisplay)); }
        }

        private bool _isGSPVisible;
        public bool IsGSPVisible
        {
            get => _isGSPVisible;
            set { _isGSPVisible = value; OnPropertyChanged(nameof(IsGSPVisible)); }
        }

        private string _selectedSavingMode = "Automatic";
        public string SelectedSavingMode
        {
            get => _selectedSavingMode;
            set
            {
                // The equality guard stops a rebind of the same value from rerunning the mode
                // handlers. FormLoad writes the backing field directly for the same reason, so
                // construction does not trigger optManual_Click or optAutoDownload_Click.
                if (_selectedSavingMode == value) return;
                _selectedSavingMode = value;
                OnPropertyChanged(nameof(SelectedSavingMode));

                // Only these two strings, matching SavingModeList, switch the mode; any other
                // value is stored and changes nothing.
                if (value == "Manual") optManual_Click();
                else if (value == "Automatic") optAutoDownload_Click();
            }
        }

        private bool _isAutoMode = true;
        /// <summary>
        /// IsManualMode is computed from the same field, so the setter also raises its change. The
        /// mode handlers write the field directly and raise both names themselves.
        /// </summary>
        public bool IsAutoMode
        {
            get => _isAutoMode;
            set { _isAutoMode = value; OnPropertyChanged(nameof(IsAutoMode)); OnPropertyChanged(nameof(IsManualMode)); }
        }
        public bool IsManualMode => !_isAutoMode;

        private bool _isQuarterlyMode;
        /// <summary>
        /// Also raises IsMonthlyMode and MonthColumnHeader, which are computed from this field:
        /// true gives the header "Quarter" and false gives "Month".
        /// </summary>
        public bool IsQuarterlyMode
        {
            get => _isQuarterlyMode;
            set { _isQuarterlyMode = value; OnPropertyChanged(nameof(IsQuarterlyMode)); OnPropertyChanged(nameof(IsMonthlyMode)); OnPropertyChanged(nameof(MonthColumnHeader)); }
        }
        public bool IsMonthlyMode => !_isQuarterlyMode;
        public string MonthColumnHeader => _isQuarterlyMode ? "Quarter" : "Month";

        private bool _isMonthColumnVisible = true;
        public bool IsMonthColumnVisible
        {
            get => _isMonthColumnVisible;
            set { _isMonthColumnVisible = value; OnPropertyChanged(nameof(IsMonthColumnVisible)); }
        }
        
        private bool _isSavingModeVisible = true;
        public bool IsSavingModeVisible
        {
            get => _isSavingModeVisible;
            set { _isSavingModeVisible = value; OnPropertyChanged(nameof(IsSavingModeVisible)); }
        }

        private bool _isFilingTypeVisible;
        public bool IsFilingTypeVisible
        {
            get => _isFilingTypeVisible;
            set { _isFilingTypeVisible = value; OnPropertyChanged(nameof(IsFilingTypeVisible)); }
        }

        private bool _isSaveButtonVisible = true;
        public bool IsSaveButtonVisible
        {
            get => _isSaveButtonVisible;
            set { _isSaveButtonVisible = value; OnPropertyChanged(nameof(IsSaveButtonVisible)); }
        }

        private bool _isDownloadPendVisible;
        public bool IsDownloadPendVisible
        {
            get => _isDownloadPendVisible;
            set { _isDownloadPendVisible = value; OnPropertyChanged(nameof(IsDownloadPendVisible)); }
        }

        private bool _isDownloadPendEnabled = true;
        public bool IsDownloadPendEnabled
        {
            get => _isDownloadPendEnabled;
            set { _isDownloadPendEnabled = value; OnPropertyChanged(nameof(IsDownloadPendEnabled)); }
        }

        private bool _isRemoveAllVisible;
        public bool IsRemoveAllVisible
        {
            get => _isRemoveAllVisible;
            set { _isRemoveAllVisible = value; OnPropertyChanged(nameof(IsRemoveAllVisible)); }
        }

        private bool _isRemoveAllEnabled = true;
        public bool IsRemoveAllEnabled
        {
            get => _isRemoveAllEnabled;
            set { _isRemoveAllEnabled = value; OnPropertyChanged(nameof(IsRemoveAllEnabled)); }
        }

        private string _subscriptionText = "";
        public string SubscriptionText
        {
            get => _subscriptionText;
            set { _subscriptionText = value; OnPropertyChanged(nameof(SubscriptionText)); }
        }

        private bool _isSubscriptionVisible;
        public bool IsSubscriptionVisible
        {
            get => _isSubscriptionVisible;
            set { _isSubscriptionVisible = value; OnPropertyChanged(nameof(IsSubscriptionVisible)); }
        }

        private string _financialYearText = "";
        public string FinancialYearText
        {
            get => _financialYearText;
            set { _financialYearText = value; OnPropertyChanged(nameof(FinancialYearText)); }
        }

        private bool _isFinancialYearVisible;
        public bool IsFinancialYearVisible
        {
            get => _isFinancialYearVisible;
            set { _isFinancialYearVisible = value; OnPropertyChanged(nameof(IsFinancialYearVisible)); }
        }

        private bool _isFormEnabled = true;
        public bool IsFormEnabled
        {
            get => _isFormEnabled;
            set { _isFormEnabled = value; OnPropertyChanged(nameof(IsFormEnabled)); }
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; } = null!;
        /// <summary>
        /// MonthRows holds twelve rows ordered April to March and QuarterRows holds four. Many
        /// methods index them directly as 0 to 11 and 0 to 3, so the counts must stay fixed.
        /// </summary>
        public ObservableCollection<MonthRowViewModel> MonthRows { get; set; } = null!;
        public ObservableCollection<MonthRowViewModel> QuarterRows { get; set; } = null!;
        public ObservableCollection<string> SavingModeList { get; set; } = null!;

        private string _statusBarText = "F2=> Save  Esc => Quit";
        public string StatusBarText { get => _statusBarText; set { _statusBarText = value; OnPropertyChanged(nameof(StatusBarText)); } }

        private string _footerNote = "*(Click on status to change already saved files.)";
        public string FooterNote { get => _footerNote; set { _footerNote = value; OnPropertyChanged(nameof(FooterNote)); } }

        // Form Actions
        public ICommand SaveCommand { get; set; } = null!;
        public ICommand QuitCommand { get; set; } = null!;
        public ICommand DownloadAllPendingCommand { get; set; } = null!;
        public ICommand RemoveAllDownloadedCommand { get; set; } = null!;

        /// <summary>
        /// Asks the hosting view to close. It fires on Quit, Back and Esc when idle, and after a
        /// successful manual save.
        /// </summary>
        public event EventHandler? CloseRequested;

        /// <summary>
        /// Order matters. The status arrays are reset first, then the services are created, then
        /// the row collections are built, because FormLoad and everything it calls index MonthRows
        /// and QuarterRows.
        /// </summary>
        public SaveGSTR2AViewModel(int recType, string mode = "Automatic")
        {
            m_recType = recType;
            // Init arrays
            for (int i = 1; i <= 12; i++) { m_status[i] = STATUS_NOT_EXIST; m_path[i] = ""; }
            for (int i = 1; i <= 4; i++) { m_statusQtr[i] = STATUS_NOT_EXIST; m_pathQtr[i] = ""; m_statusManualQtr[i] = STATUS_NOT_EXIST; m_pathManualQtr[i] = ""; }

            // The repository is optional; when it is absent, loading shows nothing and delete
            // calls do nothing.
            if (ServiceRegistry.IsRegistered<IGSTRepository>())
                gstRepository = ServiceRegistry.Resolve<IGSTRepository>();
            gwsService = new Controller.Services.GWSService();
            bwsService = new Controller.Services.BWSService();

            InitializeTopMenu();
            InitializeLists();
            InitializeCommands();
            InitializeMonthRows();
            InitializeQuarterRows();

            // mode is the launch mode string; only "Manual" selects manual mode, and any other
            // value gives automatic.
            FormLoad(mode);
        }

        /// <summary>
        /// Builds the single top bar entry whose back arrow runs backCmdExecute; FormLoad later
        /// copies Heading into its TitleText.
        /// </summary>
        private void InitializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Save GST Return Data",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCmdExecute)
                }
            };
        }

        private void InitializeLists()
        {
            SavingModeList = new ObservableCollection<string> { "Automatic", "Manual" };
        }

        /// <summary>
        /// All four handlers receive the command parameter but do not use it.
        /// </summary>
        private void InitializeCommands()
        {
            SaveCommand = new RelayCommand(cmdSave_Click);
            QuitCommand = new RelayCommand(cmdQuit_Click);
            DownloadAllPendingCommand = new RelayCommand(cmdDownloadPend_Click);
            RemoveAllDownloadedCommand = new RelayCommand(cmdRemoveAllDownloaded_Click);
        }

        /// <summary>
        /// Builds twelve rows in financial order: row index i shows calendar month indexToMonth(i),
        /// so index 0 is month 4 and index 11 is month 3. All rows share one purple month brush,
        /// and each row gets its own red status brush.
        /// </summary>
        private void InitializeMonthRows()
        {
            MonthRows = new ObservableCollection<MonthRowViewModel>();
            var purpleBrush = new SolidColorBrush(Color.FromRgb(128, 0, 128));
            for (int i = 0; i < 12; i++)
            {
                // Copy of the loop variable for the lambdas below. A for-loop variable is shared
                // by all iterations, so capturing i directly would make every command run with
                // index 12.
                int idx = i;
                int mNo = indexToMonth(i);
                var row = new MonthRowViewModel
                {
                    Index = i,
                    MonthNo = mNo,
                    MonthName = MonthNames[mNo],
                    StatusColor = new SolidColorBrush(Colors.Red),
                    MonthColor = purpleBrush,
                    DownloadCommand = new RelayCommand(obj => cmdDownload_Click(idx)),
                    BrowseCommand = new RelayCommand(obj => cmdBrowse_Click(idx)),
                    StatusClickCommand = new RelayCommand(obj => lblStatusMonth_Click(indexToMonth(idx)))
                };
                MonthRows.Add(row);
            }
        }

        /// <summary>
        /// Builds four quarter rows, hidden by default, that the visibility helpers show only in
        /// quarterly mode. MonthNo holds the quarter's last calendar month from QuarterLastMonth.
        /// </summary>
        private void InitializeQuarterRows()
        {
            QuarterRows = new ObservableCollection<MonthRowViewModel>();
            var purpleBrush = new SolidColorBrush(Color.FromRgb(128, 0, 128));
            for (int i = 0; i < 4; i++)
            {
                // Per-iteration copy for the same closure reason as in InitializeMonthRows;
                // capturing i would give index 4 to every command.
                int idx = i;
                var row = new MonthRowViewModel
                {
                    Index = i,
                    MonthNo = QuarterLastMonth[i],
                    MonthName = QuarterNames[i],
                    StatusColor = new SolidColorBrush(Colors.Red),
                    MonthColor = purpleBrush,
                    IsRowVisible = false,
                    DownloadCommand = new RelayCommand(obj => cmdDownloadQtr_Click(idx)),
                    BrowseCommand = new RelayCommand(obj => cmdBrowseQtr_Click(idx)),
                    StatusClickCommand = new RelayCommand(obj =>
                    {
                        // The mode is read when the label is clicked, not when the row is built,
                        // so the handler follows later mode switches.
                        if (m_mode == MODE_AUTO) lblStatusQtr_Click(idx);
                        else lblStatusManualQtr_Click(idx);
                    })
                };
                QuarterRows.Add(row);
            }
        }

        /// <summary>
        /// Sets up the form in a fixed order: mode and quarterly flag, header texts, headings by
        /// type, annual overrides, the GSP label, then the row visibility helpers, and finally
        /// loadVars. loadVars must come last, because it turns off controls on saved rows after the
        /// helpers have turned them on.
        /// </summary>
        private void FormLoad(string mode)
        {
            // Captured once here; every period check during later downloads compares against this
            // value.
            m_serverDate = DateTime.Now;
            m_quarterly = false;

            // Only GSTR-4A starts in quarterly mode; all other types open with the month grid.
            if (m_recType == RECTYPE_GSTR4A)
                m_quarterly = true;

            // Set mode from launch mode
            if (m_recType == RECTYPE_GSTR1)
            {
                m_mode = (mode == "Manual") ? MODE_MANUAL : MODE_AUTO;
            }
            else if (m_recType == RECTYPE_GSTR4A)
            {
                m_mode = (mode == "Manual") ? MODE_MANUAL : MODE_AUTO;
                m_quarterly = true;
            }
            else
            {
                m_mode = (mode == "Manual") ? MODE_MANUAL : MODE_AUTO;
            }

            // Sync the radio button binding so XAML shows the correct initial selection
            _isAutoMode = m_mode == MODE_AUTO;
            _selectedSavingMode = m_mode == MODE_AUTO ? "Automatic" : "Manual";

            // Build GSTIN display
            string gstinStr = $"GSTIN - {CompSettings.GSTNo}";
            // Each optional contact detail is appended only when it is not blank. The line can
            // therefore range from "GSTIN - x" alone to all four parts joined by " ,".
            if (!string.IsNullOrWhiteSpace(CompSettings.VATPersonName))
                gstinStr += $" ,Name - {CompSettings.VATPersonName}";
            if (!string.IsNullOrWhiteSpace(CompSettings.VATMobileNo))
                gstinStr += $" ,Mobile No. - {CompSettings.VATMobileNo}";
            if (!string.IsNullOrWhiteSpace(CompSettings.VATEmailID))
                gstinStr += $" ,Email - {CompSettings.VATEmailID}";

            GSTINDisplay = gstinStr;

            IsDownloadPendVisible = false;
            IsRemoveAllVisible = false;
            m_reportName = "";

            // Saving mode controls are shown by default
            IsSavingModeVisible = true;
            IsFilingTypeVisible = false;

            // Chooses heading and report name by record type. GSTR-2A, GSTR-2B, GSTR-1 and GSTR-4A
            // keep the Automatic/Manual choice visible; the others hide it and stay in the mode
            // passed in. A type not listed keeps the default heading and an empty report name.
            if (m_recType == RECTYPE_GSTR2A)
            {
                Heading = "Save GSTR-2A Data";
                m_reportName = "GSTR2A";
            }
            else if (m_recType == RECTYPE_GSTR2B)
            {
                Heading = "Save GSTR-2B Data";
                m_reportName = "GSTR2B";
            }
            else if (m_recType == RECTYPE_GSTR1)
            {
                Heading = "Save GSTR-1 Data";
                m_reportName = "GSTR1";
            }
            else if (m_recType == RECTYPE_GSTR3B)
            {
                Heading = "Save GSTR-3B Data";
                IsSavingModeVisible = false;
                m_reportName = "GSTR3B";
            }
            else if (m_recType == RECTYPE_GSTR4A)
            {
                Heading = "Save GSTR-4A Data";
                IsSavingModeVisible = true;
                m_reportName = "GSTR4A";
            }
            else if (m_recType == RECTYPE_GSTR1A)
            {
                Heading = "Save GSTR-1A Data";
                IsSavingModeVisible = false;
                m_reportName = "GSTR1A";
            }
            else if (m_recType == RECTYPE_TDSTCSCREDIT)
            {
                Heading = "Save TDS & TCS Credit Received Data";
                IsSavingModeVisible = false;
                m_reportName = "TDSTCSCredit";
            }
            else if (m_recType == RECTYPE_GSTR9TABLE8A)
            {
                Heading = "Save GSTR-9 Table-8A Data";
                IsSavingModeVisible = false;
                m_reportName = "GSTR9Table8A";
            }
            else if (m_recType == RECTYPE_IMS)
            {
                Heading = "Save IMS Data";
                IsSavingModeVisible = false;
                m_reportName = "IMS";
            }
            else if (m_recType == RECTYPE_GSTR4ANNUAL)
            {
                Heading = "Save GSTR-4 Annual Data";
                IsSavingModeVisible = false;
                m_reportName = "GSTR4Annual";
            }
            else if (m_recType == RECTYPE_GSTR9)
            {
                Heading = "Save GSTR-9 Annual Data";
                IsSavingModeVisible = false;
                m_reportName = "GSTR9";
            }

            // Hide quarterly rows for non-quarterly return types
            if (m_recType != RECTYPE_GSTR1 &&
                m_recType != RECTYPE_GSTR4A)
            {
                // Repeats the hidden state from InitializeQuarterRows for types other than GSTR-1
                // and GSTR-4A; setFormForQuarterlyGSTR1Saving below sets the final visibility from
                // m_quarterly.
                foreach (var r in QuarterRows)
                    r.IsRowVisible = false;
            }

            // Hide general month/quarter UI controls for annual returns (IMS, GSTR-4 Annual, GSTR-9, GSTR-9 Table-8A)
            hideControlsForAnnualReturn();

            // m_changeStr is the verb offered on saved rows: "Re-Download" in auto mode and
            // "Change" in manual mode. The status handlers append "ed" or "d" to it for the row
            // label.
            if (m_mode == MODE_AUTO)
            {
                m_changeStr = "Re-Download";
                IsSubscriptionVisible = true;
            }
            else
            {
                m_changeStr = "Change";
                IsSubscriptionVisible = false;
            }

            // Load GSP
            loadGSPSelection();

            // Set visibility
            setSavingMode();
            
            // Initialize quarterly/monthly visibility
            setFormForQuarterlyGSTR1Saving(m_quarterly);
            
            // Initial downloads visibility
            downloadBtnVisibility();

            // Runs after all visibility calls, so saved periods end up with their download or
            // browse controls disabled.
            loadVars();

            // Sync header
            if (TopMenu.Count > 0) TopMenu[0].TitleText = Heading;
            SubscriptionText = "";

            // Full month name for main rows
            if (CompSettings.DateType == 2)
            {
                // Date type 2 switches the month labels to the alternate calendar names from
                // getFullMonthStr; for any other date type the English names set in
                // InitializeMonthRows stay.
                foreach (var row in MonthRows)
                {
                    row.MonthName = getFullMonthStr(row.MonthNo, CompSettings.DateType);
                }
            }

            // Notify all computed properties so XAML bindings update
            OnPropertyChanged(nameof(IsAutoMode));
            // These fields were written directly above without notification, so their bindings are
            // refreshed here in one go.
            OnPropertyChanged(nameof(IsManualMode));
            OnPropertyChanged(nameof(IsQuarterlyMode));
            OnPropertyChanged(nameof(IsMonthlyMode));
            OnPropertyChanged(nameof(SelectedSavingMode));
        }

        /// <summary>
        /// FormLoad does not await this method, so the GSP label appears once the lookup finishes.
        /// Any failure, including in the security check, simply hides the label.
        /// </summary>
        private async void loadGSPSelection()
        {
            try
            {
                bool gstSecVerApi = false;
                try
                {
                    // Reading this flag can throw; a failure counts as false and hides the GSP
                    // label.
                    gstSecVerApi = Controller.BusyObjects.BusyObj.fi1.CheckCLNetSecurityFile;
                }
                catch { }

                if (!gstSecVerApi)
                {
                    IsGSPVisible = false;
                    return;
                }

                // Only GSP codes 3 and 4 are mapped to a display name; any other code shows "GSP :
                // " with nothing after it.
                var gspSelection = await new Controller.Services.GWSService().gspSelectionService(m_recType, withMessage: true);
                string gspName = "";
                if (gspSelection == 3) gspName = "Webtel";
                else if (gspSelection == 4) gspName = "GST Cafe";

                GSPDisplay = $"GSP : {gspName}";
                IsGSPVisible = true;
            }
            catch
            {
                IsGSPVisible = false;
            }
        }

        /// <summary>
        /// Resets every row for the current mode. Auto shows download buttons on the month rows, or
        /// on the quarter rows when quarterly; manual shows path boxes and browse buttons on the
        /// same split. Status and date texts are cleared, so loadVars has to run afterwards to show
        /// saved periods again.
        /// </summary>
        private void setSavingMode()
        {
            if (m_mode == MODE_AUTO)
            {
                m_changeStr = "Re-Download";
                foreach (var row in MonthRows)
                {
                    row.IsFilePathVisible = false;
                    row.IsBrowseVisible = false;
                    row.IsDownloadVisible = !m_quarterly;
                    row.StatusText = "";
                    row.DateText = "";
                }
                foreach (var row in QuarterRows)
                {
                    row.IsFilePathVisible = false;
                    row.IsBrowseVisible = false;
                    row.IsDownloadVisible = m_quarterly;
                    row.StatusText = "";
                    row.DateText = "";
                }
                IsSaveButtonVisible = false;
                IsSubscriptionVisible = true;
            }
            else
            {
                m_changeStr = "Change";
                foreach (var row in MonthRows)
                {
                    row.IsFilePathVisible = !m_quarterly;
                    row.IsBrowseVisible = !m_quarterly;
                    row.IsDownloadVisible = false;
                    row.StatusText = "";
                    row.DateText = "";
                }
                foreach (var row in QuarterRows)
                {
                    row.IsFilePathVisible = m_quarterly;
                    row.IsBrowseVisible = m_quarterly;
                    row.IsDownloadVisible = false;
                    row.StatusText = "";
                    row.DateText = "";
                }
                IsSaveButtonVisible = true;
                IsSubscriptionVisible = false;
            }

            // Raises the quarterly bindings even when m_quarterly has not changed.
            IsQuarterlyMode = m_quarterly;
            
            // reset statuses
            for(int i = 0; i < 4; i++)
            {
                QuarterRows[i].StatusText = "";
                QuarterRows[i].DateText = "";
            }
        }

        /// <summary>
        /// Set when the repository throws while loading statuses. No code in the class clears it,
        /// and it is public so callers can read it after construction.
        /// </summary>
        public bool HasLoadError { get; private set; }

        /// <summary>
        /// Rebuilds saved-period state from the repository for the current mode and record type.
        /// Statuses are reset to not-existing, then each returned record marks its period with a
        /// green "(Saved)", its date and its stored path. It also disables that row's download
        /// (auto) or browse and path (manual). On a repository error it shows a message and leaves
        /// every period unsaved.
        /// </summary>
        private void loadVars()
        {
            // Only the status arrays are reset; dates and paths from earlier loads remain until a
            // record overwrites them.
            for (int i = 1; i <= 12; i++) m_status[i] = STATUS_NOT_EXIST;
            for (int i = 1; i <= 4; i++) { m_statusQtr[i] = STATUS_NOT_EXIST; m_statusManualQtr[i] = STATUS_NOT_EXIST; }

            List<GeneralDTO> loadData;
            try
            {
                // Each returned GeneralDTO is read with I1 as the financial month, Date1 as the
                // save date and S1 as the stored path.
                loadData = gstRepository?.loadGSTR2AFile(m_mode, m_recType, true) ?? new List<GeneralDTO>();
            }
            catch (Exception)
            {
                HasLoadError = true;
                PopupService.Instance.ShowMessageWithResultSync(
                    MessageBoxType.Attention, "Error !!",
                    "Cannot load return status. The required database table may be missing or corrupted.",
                    "OK", "", false);
                return;
            }

            var greenBrush = new SolidColorBrush(Color.FromRgb(0, 185, 0));

            foreach (var item in loadData)
            {
                int finMonth = item.I1;
                DateTime date = item.Date1;

                if (m_quarterly)
                {
                    int quarterIdx = 0;
                    // Only the quarter-end financial months 3, 6, 9 and 12 are accepted: financial
                    // month 3 goes to quarter slot 1 and row 0, and 12 goes to slot 4 and row 3.
                    // Any other month is skipped.
                    switch (finMonth)
                    {
                        case 3: quarterIdx = 1; break;
                        case 6: quarterIdx = 2; break;
                        case 9: quarterIdx = 3; break;
                        case 12: quarterIdx = 4; break;
                        default: continue;
                    }

                    int gridIdx = quarterIdx - 1;
                    // Auto and manual records make the row look the same, but they write to
                    // different arrays: m_statusQtr or m_statusManualQtr.
                    if (m_mode == MODE_AUTO)
                    {
                        QuarterRows[gridIdx].StatusText = "(Saved)";
                        QuarterRows[gridIdx].StatusColor = greenBrush;
                        m_dateQtr[quarterIdx] = date;
                        QuarterRows[gridIdx].DateText = date.ToString("dd-MM-yyyy");
                        QuarterRows[gridIdx].IsDownloadEnabled = false;
                        m_pathQtr[quarterIdx] = item.S1;
                        m_statusQtr[quarterIdx] = STATUS_SAVED;
                    }
                    else if (m_mode == MODE_MANUAL)
                    {
                        QuarterRows[gridIdx].StatusText = "(Saved)";
                        QuarterRows[gridIdx].StatusColor = greenBrush;
                        m_dateManualQtr[quarterIdx] = date;
                        QuarterRows[gridIdx].DateText = date.ToString("dd-MM-yyyy");
                        QuarterRows[gridIdx].IsBrowseEnabled = false;
                        QuarterRows[gridIdx].IsFilePathVisible = false;
                        m_pathManualQtr[quarterIdx] = item.S1;
                        m_statusManualQtr[quarterIdx] = STATUS_SAVED;
                    }
                }
                else
                {
                    // Month records are converted to a calendar month, and anything outside 1 to
                    // 12 is ignored. The row is then found by MonthNo rather than by index,
                    // because the rows are ordered from April.
                    int actualMonth = CommonFnc.Fin2ActualMonth(finMonth, CompSettings.BegFY, CompSettings.DateType);
                    if (actualMonth >= 1 && actualMonth <= 12)
                    {
                        // Find the month row
                        MonthRowViewModel? row = null;
                        foreach(var r in MonthRows) if (r.MonthNo == actualMonth) { row = r; break; }
                        if (row != null)
                        {
                            row.StatusText = "(Saved)";
                            row.StatusColor = greenBrush;
                            m_date[actualMonth] = date;
                            row.DateText = date.ToString("dd-MM-yyyy");

                            // Saved months hide the path box and lock browse in manual mode, or
                            // lock download in auto mode, so they can only be changed through the
                            // status label.
                            if (m_mode == MODE_MANUAL)
                            {
                                row.IsFilePathVisible = false;
                                row.IsBrowseEnabled = false;
                            }
                            else if (m_mode == MODE_AUTO)
                            {
                                row.IsDownloadEnabled = false;
                            }

                            m_path[actualMonth] = item.S1;
                            m_status[actualMonth] = STATUS_SAVED;
                        }
                    }
                }
            }
        }

        // ---- Helpers ----
        private static int indexToMonth(int index)
        {
            // Maps a row index from 0 to 11 to its calendar month, starting at April: index 0
            // gives 4, index 8 gives 12, and index 9 gives 13 - 12 = 1. It is the single rule
            // linking MonthRows positions to the month-indexed arrays.
            return index + 4 > 12 ? index + 4 - 12 : index + 4;
        }

        /// <summary>
        /// For date type 2 returns the alternate calendar name for months 1 to 12, and two spaces
        /// for any other number. For every other date type it returns the English name from
        /// MonthNames.
        /// </summary>
        private static string getFullMonthStr(int monthNo, int dateType)
        {
            if (dateType == 2)
            {
                switch (monthNo)
                {
                    case 1: return "Vaishakh";
                    case 2: return "Jyeshtha";
                    case 3: return "Aashaad";
                    case 4: return "Shrawan";
                    case 5: return "Bhadra";
                    case 6: return "Aashivan";
                    case 7: return "Kartik";
                    case 8: return "Marg";
                    case 9: return "Paush";
                    case 10: return "Maagh";
                    case 11: return "Falgun";
                    case 12: return "Chaitra";
                    default: return "  ";
                }
            }
            return MonthNames[monthNo];
        }

        /// <summary>
        /// Builds the financial year label from CompSettings.CurFY. If its month is 1 the label is
        /// the single year; otherwise it is the year and the next one, so year Y in month 4 gives
        /// "F.Y. Y-(Y+1)".
        /// </summary>
        private static string getFinYrStr()
        {
            int yearEnd = CompSettings.CurFY.Month;
            int yearEndYr = CompSettings.CurFY.Year;

            if (yearEnd == 1)
                return $"F.Y. {yearEndYr}";
            else
                return $"F.Y. {yearEndYr}-{yearEndYr + 1}";
        }

        // ---- Command handlers ----
        private async void cmdDownload_Click(int index)
        {
            // Entry point for a row's Download button. A month that is saved or changed is refused
            // with a hint to use the status label, so only months with STATUS_NOT_EXIST reach the
            // actual download.
            int monthNo = indexToMonth(index);
            if (m_status[monthNo] != STATUS_NOT_EXIST)
            {
                PopupService.Instance.ShowMessageWithResultSync(
                    MessageBoxType.Information, "Already Downloaded !!",
                    $"{m_reportName} for the month of '{MonthNames[monthNo]}' has already been downloaded. To re-download, click on the saved label.",
                    "OK", "");
                return;
            }

            await cmdDownload_ClickAsync(index);
        }

        /// <summary>
        /// Downloads one month for the given row index. It checks GSTIN and portal user name,
        /// blocks the form, checks the connection, then picks a route. Annual types and TDS/TCS
        /// credit go straight to getGSTRetDetFromGWS. GSTR-1 and GSTR-3B are first looked up in
        /// GWS. Other types pass a period check and then use the route set by m_repAPIVersion.
        /// Success shows only through m_downloaded and the row state set by the save handlers.
        /// </summary>
        private async Task cmdDownload_ClickAsync(int index)
        {
            bool retVal = false;
            string errStr = "", errMsg = "", tmpMsg = "";
            bool proceed = false;
            bool doNotShowGWSErr = false;
            bool returnExistInGWS = false;

            int monthNo = 0, finMonth = 0;
            int chkTmpMonthNo = 0;
            int gspCode = 0;
            string jsonStr = "";
            // Reset on every call so values from an earlier period cannot carry into this one;
            // m_downloaded is not reset here and is set only by the handlers.
            m_returnIsFiled = false;
            m_b2bStr = "";
            m_errMsg = "";
            m_errMsg1 = "";

            try
            {
                if (!string.IsNullOrWhiteSpace(CompSettings.GSTNo))
                {
                    if (!string.IsNullOrWhiteSpace(CompSettings.GSTR2AUserName))
                    {
                        m_processing = true;
                        // Disables unsaved rows and the batch buttons while the download runs;
                        // each exit inside the connection branch, and the catch, re-enables the
                        // form.
                        enableDisableForm(false);

                        bool internetAvailable = false;
                        // A failed connectivity check counts the same as no connection.
                        try { internetAvailable = await bwsService.isInternetAvailable(); } catch { }

                        if (internetAvailable)
                        {
                            // GSTR-9 and Table-8A, like IMS and GSTR-4 Annual below, are
                            // single-period returns. They always request the period of
                            // CompSettings.MonthOfMar, count as filed and use API version 1.
                            if (m_recType == RECTYPE_GSTR9TABLE8A ||
                                m_recType == RECTYPE_GSTR9)
                            {
                                m_returnIsFiled = true;
                                m_repAPIVersion = 1;
                                gspCode = await gwsService.gspSelectionService(m_recType, withMessage: true);
                                (retVal, errStr, doNotShowGWSErr) = await getGSTRetDetFromGWS(CompSettings.MonthOfMar, gspCode, m_otp);
                                if (!retVal)
                                {
                                    m_downloaded = false;
                                    m_errMsg = errStr;
                                    if (!doNotShowGWSErr)
                                    {
                                        PopupService.Instance.FieldInvalidMsg(m_errMsg, "Error returned from Server !!");
                                    }
                                    m_processing = false;
                                }
                            }
                            else if (m_recType == RECTYPE_IMS ||
                                     m_recType == RECTYPE_GSTR4ANNUAL)
                            {
                                m_returnIsFiled = true;
                                m_repAPIVersion = 1;
                                gspCode = await gwsService.gspSelectionService(m_recType, withMessage: true);
                                (retVal, errStr, doNotShowGWSErr) = await getGSTRetDetFromGWS(CompSettings.MonthOfMar, gspCode, m_otp);
                                if (!retVal)
                                {
                                    m_downloaded = false;
                                    m_errMsg = errStr;
                                    if (!doNotShowGWSErr)
                                    {
                                        PopupService.Instance.FieldInvalidMsg(m_errMsg, "Error returned from Server !!");
                                    }
                                    m_processing = false;
                                }
                            }
                            else if (m_recType == RECTYPE_TDSTCSCREDIT)
                            {
                                m_returnIsFiled = true;
                                m_repAPIVersion = 1;
                                gspCode = await gwsService.gspSelectionService(m_recType, withMessage: true);

                                // TDS/TCS credit is monthly but skips the existence and period
                                // checks; it requests the row's calendar month through the GWS
                                // route.
                                chkTmpMonthNo = indexToMonth(index);
                                (retVal, errStr, doNotShowGWSErr) = await getGSTRetDetFromGWS(chkTmpMonthNo, gspCode, m_otp);
                                if (!retVal)
                                {
                                    m_downloaded = false;
                                    m_errMsg = errStr;
                                    if (!doNotShowGWSErr)
                                    {
                                        PopupService.Instance.FieldInvalidMsg(m_errMsg, "Error returned from Server !!");
                                    }
                                    m_processing = false;
                                }
                            }
                            else
                            {
                                // For GSTR-1 and GSTR-3B, GWS may already hold the return. In that
                                // case checkIfGSTReturnExistsInGWS saves it and returns true, and
                                // no portal download happens. For other types it returns false
                                // without making a call.
                                chkTmpMonthNo = indexToMonth(index);
                                (returnExistInGWS, errStr, int returnDataStatusCode, doNotShowGWSErr) = await checkIfGSTReturnExistsInGWS(chkTmpMonthNo);

                                // Status code 5 from GWS means the stored credentials or OTP were
                                // rejected. The method stops here, without the period checks and
                                // without the activity log.
                                if (returnDataStatusCode == 5)
                                {
                                    // Invalid Username/Password/OTP
                                    m_downloaded = false;
                                    if (!doNotShowGWSErr)
                                    {
                                        m_errMsg = errStr;
                                        PopupService.Instance.FieldInvalidMsg(m_errMsg, "Invalid Data !!");
                                    }
                                    m_processing = false;
                                    enableDisableForm(true);
                                    return;
                                }

                                if (!returnExistInGWS)
                                {
                                    // Period rules for auto-mode GSTR-1, GSTR-2B and GSTR-3B. A
                                    // month whose financial month has not yet ended is refused.
                                    // Otherwise a download is allowed outright in the month right
                                    // after it (January for month 12). Any later request goes
                                    // through Check2DownloadReturn4Month, whose result also sets
                                    // m_returnIsFiled.
                                    if (m_mode == MODE_AUTO &&
                                        (m_recType == RECTYPE_GSTR1 ||
                                         m_recType == RECTYPE_GSTR2B ||
                                         m_recType == RECTYPE_GSTR3B))
                                    {
                                        monthNo = indexToMonth(index);
                                        // monthNo is the calendar month and finMonth its position
                                        // in the financial year; the server date is compared with
                                        // the end date from GetFinMonthStartDateEndDate.
                                        finMonth = CommonFnc.Actual2FinMonth(monthNo, CompSettings.CurFY, 0);
                                        CommonFnc.GetFinMonthStartDateEndDate(finMonth, CompSettings.CurFY, out DateTime dtFinMonStart, out DateTime dtFinMonEnd);

                                        if (m_serverDate < dtFinMonEnd)
                                        {
                                            proceed = false;
                                            errMsg = "Return for this period does not exist.";
                                        }
                                        else if (monthNo == 12)
                                        {
                                            // Month 12 is followed by January of the next calendar
                                            // year, so the allowed case is server month 1 with a
                                            // server year no later than CurFY.Year + 1.
                                            if (m_serverDate.Month == 1 && CompSettings.CurFY.Year + 1 >= m_serverDate.Year)
                                            {
                                                proceed = true;
                                                var chkRetSavedAndFiled12 = CommonFnc.Check2DownloadReturn4Month(
                                                    CompSettings.GSTNo, CompSettings.CurFY,
                                                    m_quarterly, finMonth, m_reportName, m_recType);

                                                m_returnIsFiled = chkRetSavedAndFiled12.proceed;
                                            }
                                            else
                                            {
                                                var chkRetSavedAndFiled = CommonFnc.Check2DownloadReturn4Month(
                                                    CompSettings.GSTNo, CompSettings.CurFY,
                                                    m_quarterly, finMonth, m_reportName, m_recType);

                                                proceed = chkRetSavedAndFiled.proceed;
                                                m_returnIsFiled = proceed;
                                                if (!proceed)
                                                {
                                                    errMsg = chkRetSavedAndFiled.errMsg;
                                                }
                                            }
                                        }
                                        else if (m_serverDate.Month == monthNo + 1 &&
                                                 !(monthNo > 1 && CompSettings.CurFY.Year + 1 < m_serverDate.Year) &&
                                                 (monthNo <= 3 || CompSettings.CurFY.Year >= m_serverDate.Year))
                                        {
                                            // The month just after monthNo, for example monthNo 5
                                            // with server month 6. The year tests require a server
                                            // year no later than CurFY.Year for months 4 to 11,
                                            // and no later than CurFY.Year + 1 for months 2 and 3.
                                            // Here only the filed flag comes from the check.
                                            proceed = true;
                                            var chkRetSavedAndFiled12 = CommonFnc.Check2DownloadReturn4Month(
                                                CompSettings.GSTNo, CompSettings.CurFY,
                                                m_quarterly, finMonth, m_reportName, m_recType);

                                            m_returnIsFiled = chkRetSavedAndFiled12.proceed;
                                        }
                                        else
                                        {
                                            // Outside the month-after window,
                                            // Check2DownloadReturn4Month decides. If it allows the
                                            // download the return is taken as filed; otherwise its
                                            // errMsg is shown.
                                            var chkRetSavedAndFiled = CommonFnc.Check2DownloadReturn4Month(
                                                CompSettings.GSTNo, CompSettings.CurFY,
                                                m_quarterly, finMonth, m_reportName, m_recType);

                                            proceed = chkRetSavedAndFiled.proceed;
                                            m_returnIsFiled = proceed;
                                            if (!proceed)
                                            {
                                                errMsg = chkRetSavedAndFiled.errMsg;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Other types in auto mode only need the financial month
                                        // to have ended, and are then treated as filed; manual
                                        // mode proceeds without any check.
                                        if (m_mode == MODE_AUTO)
                                        {
                                            monthNo = indexToMonth(index);
                                            finMonth = CommonFnc.Actual2FinMonth(monthNo, CompSettings.CurFY, 0);
                                            CommonFnc.GetFinMonthStartDateEndDate(finMonth, CompSettings.CurFY, out DateTime dtFinMonStart, out DateTime dtFinMonEnd);

                                            if (m_serverDate < dtFinMonEnd)
                                            {
                                                proceed = false;
                                                errMsg = "Return for this period does not exist.";
                                            }
                                            else
                                            {
                                                proceed = true;
                                                m_returnIsFiled = true;
                                            }
                                        }
                                        else
                                        {
                                            proceed = true;
                                        }
                                    }

                                    if (proceed)
                                    {
                                        // The GSP code and API version are fetched for each
                                        // download; GSTR-1A is always handled as API version 1
                                        // without asking.
                                        gspCode = await gwsService.gspSelectionService(m_recType, withMessage: true);
                                        // check if user's GST Return API Version is 1.0
                                        if (m_recType == RECTYPE_GSTR1A)
                                        {
                                            m_repAPIVersion = 1;
                                        }
                                        else
                                        {
                                            m_repAPIVersion = await gwsService.getReportAPIVersionFromGWS(m_recType, withMessage: true);
                                        }

                                        monthNo = indexToMonth(index);
                                        // Version 1 goes through GWS; otherwise the GSP code picks
                                        // the direct call. With a version other than 1 and a code
                                        // other than 3 or 4, retVal stays false and errStr stays
                                        // empty.
                                        if (m_repAPIVersion == 1)
                                        {
                                            (retVal, errStr, doNotShowGWSErr) = await getGSTRetDetFromGWS(monthNo, gspCode, m_otp);
                                        }
                                        else if (gspCode == 3)
                                        {
                                            (retVal, errStr) = await checkAuthourization(monthNo, m_otp);
                                        }
                                        else if (gspCode == 4)
                                        {
                                            (retVal, errStr) = await checkAuthourizationWithGSTCafe(monthNo, m_otp);
                                        }

                                        // retVal is false here only when the call threw or GWS
                                        // refused the request. Errors inside the response are
                                        // reported by the download handlers, which set
                                        // m_downloaded themselves.
                                        if (!retVal)
                                        {
                                            m_downloaded = false;
                                            m_errMsg = errStr;
                                            if (!doNotShowGWSErr)
                                            {
                                                PopupService.Instance.FieldInvalidMsg(m_errMsg, "Error returned from Server !!");
                                            }
                                            m_processing = false;
                                        }
                                    }
                                    else
                                    {
                                        m_downloaded = false;
                                        if (!string.IsNullOrWhiteSpace(errMsg))
                                        {
                                            PopupService.Instance.FieldInvalidMsg(errMsg, "Invalid Data !!");
                                        }
                                        m_processing = false;
                                    }
                                }
                            }

                            // In batch mode m_processing stays set, so the screen cannot be closed
                            // between periods; cmdDownloadPend_Click clears it when the loop ends.
                            if (!m_downloadAll)
                            {
                                m_processing = false;
                            }

                            enableDisableForm(true);
                        }
                        else
                        {
                            m_downloaded = false;
                            m_errMsg = "Check your internet connection.";
                            PopupService.Instance.FieldInvalidMsg(m_errMsg, "Invalid Data !!");
                            m_processing = false;
                            enableDisableForm(true);
                        }
                    }
                    else
                    {
                        // Without a portal user name, the user can jump to the GST configuration
                        // page, but only if ChkUserRightsForGSTConfiguration allows it; errors
                        // while checking rights are ignored.
                        if (PopupService.Instance.AskYesNo($"'GST Portal User Name' is not specified in GST configuration to download {m_reportName} File from portal. Do you want to configure now ?", "Invalid UserName !!"))
                        {
                            // Launch VATGSTPage
                            try
                            {
                                if ((bool)Controller.BusyObjects.BusyObj.fi1.ChkUserRightsForGSTConfiguration)
                                {
                                    Services.NavigationService.Instance.NavigateTo(new Presentation.Views.CreateVATGSTPage());
                                }
                            }
                            catch { }
                        }
                    }
                }
                else
                {
                    if (PopupService.Instance.AskYesNo($"'GST No.' is not specified in GST configuration to download {m_reportName} File from portal. Do you want to configure now ?", "Invalid GSTIN !!"))
                    {
                        try
                        {
                            if ((bool)Controller.BusyObjects.BusyObj.fi1.ChkUserRightsForGSTConfiguration)
                            {
                                Services.NavigationService.Instance.NavigateTo(new Presentation.Views.CreateVATGSTPage());
                            }
                        }
                        catch { }
                    }
                }
            }
            catch (Exception ex)
            {
                // An unexpected exception re-enables the form and clears the busy flag, so the
                // screen stays usable.
                m_downloaded = false;
                m_errMsg = ex.Message;
                PopupService.Instance.ShowError("Error !!", $"An error occurred while downloading {m_reportName} data: {ex.Message}");
                m_processing = false;
                enableDisableForm(true);
            }

            // Skips the activity log when the user declined to give an OTP.
            if (!string.IsNullOrWhiteSpace(m_errMsg1)) return;

            // Message for the log, in priority order: the period-check error, then the request
            // error, then the last handler error.
            if (!string.IsNullOrWhiteSpace(errMsg)) tmpMsg = errMsg;
            else if (!string.IsNullOrWhiteSpace(errStr)) tmpMsg = errStr;
            else if (!string.IsNullOrWhiteSpace(m_errMsg)) tmpMsg = m_errMsg;

            // The proceed argument is forced true when GWS already held the return, because that
            // path never runs the period checks. chkTmpMonthNo stays 0 for GSTR-9, Table-8A, IMS
            // and GSTR-4 Annual, which never set it.
            saveActivityLog(chkTmpMonthNo, returnExistInGWS ? true : proceed, retVal, tmpMsg, jsonStr, gspCode);
        }

        private async void cmdDownloadQtr_Click(int index)
        {
            // Checked against the auto-mode array only; slot index + 1 is the financial quarter.
            if (m_statusQtr[index + 1] != STATUS_NOT_EXIST)
            {
                string[] qNames = { "First", "Second", "Third", "Fourth" };
                PopupService.Instance.ShowMessageWithResultSync(
                    MessageBoxType.Information, "Already Downloaded !!",
                    $"{m_reportName} for the '{qNames[index]}' Quarter has already been downloaded. To re-download, click on the saved label.",
                    "OK", "");
                return;
            }
            await cmdDownloadQtr_ClickAsync(index);
        }

        /// <summary>
        /// Quarter version of cmdDownload_ClickAsync, with the same configuration, connection and
        /// route logic; the period is the quarter's last calendar month. Only auto-mode GSTR-1 gets
        /// a period check, and every other case proceeds and counts as filed. Unlike the monthly
        /// version it does not reset m_errMsg or m_errMsg1 on entry, and it writes no activity log.
        /// </summary>
        private async Task cmdDownloadQtr_ClickAsync(int index)
        {
            bool retVal = false;
            string errStr = "", errMsg = "";
            bool proceed = false;
            bool doNotShowGWSErr = false;

            int qtrMonth = 0;
            int gspCode = 0;
            m_returnIsFiled = false;
            m_b2bStr = "";

            // Last month of the quarter: index 0 -> 6, 1 -> 9, 2 -> 12, 3 -> 3
            if (index * 3 + 2 + 4 <= 12)
                qtrMonth = index * 3 + 2 + 4;
            else
                qtrMonth = index * 3 + 2 + 4 - 12;

            try
            {
                if (!string.IsNullOrWhiteSpace(CompSettings.GSTNo))
                {
                    if (!string.IsNullOrWhiteSpace(CompSettings.GSTR2AUserName))
                    {
                        m_processing = true;
                        enableDisableForm(false);

                        bool internetAvailable = false;
                        try { internetAvailable = await bwsService.isInternetAvailable(); } catch { }

                        if (internetAvailable)
                        {
                            if (m_mode == MODE_AUTO && m_recType == RECTYPE_GSTR1)
                            {
                                var finMonth = CommonFnc.Actual2FinMonth(qtrMonth, CompSettings.CurFY, 0);
                                // getQuarterNo numbers financial quarters from April. The current
                                // quarter is compared with index + 1 (the row's own quarter) and
                                // index + 2 (the quarter after it).
                                var currQuarter = getQuarterNo(m_serverDate);

                                // Example: a server date in August gives quarter 2, which allows
                                // rows 0 and 1 without the filed check. The year tests keep
                                // quarters 1 to 3 within CurFY.Year and quarter 4 within
                                // CurFY.Year + 1.
                                if ((currQuarter == index + 1 || currQuarter == index + 2) &&
                                    (currQuarter == 4 || CompSettings.CurFY.Year >= m_serverDate.Year) &&
                                    (currQuarter != 4 || CompSettings.CurFY.Year + 1 >= m_serverDate.Year))
                                {
                                    proceed = true;
                                }
                                else
                                {
                                    var chkRetSavedAndFiled = CommonFnc.Check2DownloadReturn4Month(
                                        CompSettings.GSTNo, CompSettings.CurFY,
                                        m_quarterly, finMonth, m_reportName, m_recType);

                                    proceed = chkRetSavedAndFiled.proceed;
                                    if (proceed)
                                    {
                                        m_returnIsFiled = true;
                                    }
                                    else
                                    {
                                        errMsg = chkRetSavedAndFiled.errMsg;
                                    }
                                }
                            }
                            else
                            {
                                proceed = true;
                                m_returnIsFiled = true;
                            }

                            if (proceed)
                            {
                                gspCode = await gwsService.gspSelectionService(m_recType, withMessage: true);
                                // Unlike the monthly path, the API version is always fetched from
                                // GWS here.
                                m_repAPIVersion = await gwsService.getReportAPIVersionFromGWS(m_recType, withMessage: true);

                                if (m_repAPIVersion == 1)
                                {
                                    (retVal, errStr, doNotShowGWSErr) = await getGSTRetDetFromGWS(qtrMonth, gspCode, m_otp);
                                }
                                else if (gspCode == 3)
                                {
                                    (retVal, errStr) = await checkAuthourization(qtrMonth, m_otp);
                                }
                                else if (gspCode == 4)
                                {
                                    (retVal, errStr) = await checkAuthourizationWithGSTCafe(qtrMonth, m_otp);
                                }

                                if (!retVal)
                                {
                                    m_downloaded = false;
                                    m_errMsg = errStr;
                                    if (!doNotShowGWSErr)
                                    {
                                        PopupService.Instance.FieldInvalidMsg(m_errMsg, "Error returned from Server !!");
                                    }
                                    m_processing = false;
                                }
                            }
                            else
                            {
                                m_downloaded = false;
                                if (!string.IsNullOrWhiteSpace(errMsg))
                                {
                                    PopupService.Instance.FieldInvalidMsg(errMsg, "Invalid Data !!");
                                }
                                m_processing = false;
                            }

                            if (!m_downloadAll)
                            {
                                m_processing = false;
                            }
                            enableDisableForm(true);
                            return;
                        }
                        else
                        {
                            m_downloaded = false;
                            m_errMsg = "Check your internet connection.";
                            PopupService.Instance.FieldInvalidMsg(m_errMsg, "Invalid Data !!");
                            m_processing = false;
                            enableDisableForm(true);
                            return;
                        }
                    }
                    else
                    {
                        if (PopupService.Instance.AskYesNo($"'GST Portal User Name' is not specified in GST configuration to download {m_reportName} File from portal. Do you want to configure now ?", "Invalid UserName !!"))
                        {
                            try
                            {
                                if ((bool)Controller.BusyObjects.BusyObj.fi1.ChkUserRightsForGSTConfiguration)
                                {
                                    Services.NavigationService.Instance.NavigateTo(new Presentation.Views.CreateVATGSTPage());
                                }
                            }
                            catch { }
                        }
                        return;
                    }
                }
                else
                {
                    // For GSTR-4A the message names the return explicitly; otherwise the text is
                    // the same.
                    string msg = m_recType == RECTYPE_GSTR4A
                        ? $"'GST No.' is not specified in GST configuration to download GSTR-4A File from portal. Do you want to configure now ?"
                        : $"'GST No.' is not specified in GST configuration to download {m_reportName} File from portal. Do you want to configure now ?";

                    if (PopupService.Instance.AskYesNo(msg, "Invalid GSTIN !!"))
                    {
                        try
                        {
                            if ((bool)Controller.BusyObjects.BusyObj.fi1.ChkUserRightsForGSTConfiguration)
                            {
                                Services.NavigationService.Instance.NavigateTo(new Presentation.Views.CreateVATGSTPage());
                            }
                        }
                        catch { }
                    }
                    return;
                }
            }
            catch (Exception ex)
            {
                // The exception path re-enables the form but leaves m_downloaded and m_errMsg as
                // they were.
                PopupService.Instance.ShowError("Error !!", $"An error occurred while downloading {m_reportName} data: {ex.Message}");
                m_processing = false;
                enableDisableForm(true);
            }
        }

        /// <summary>
        /// Downloads every period not yet saved, in row order. It first asks GWS for the
        /// configuration and stops if that reports failure. It then sets the batch flags, awaits
        /// each download in turn and stops early on an access, connection or missing-OTP error. The
        /// closing message is skipped for access or connection errors; otherwise it says either
        /// that nothing was pending or that data was saved.
        /// </summary>
        private async void cmdDownloadPend_Click(object? parameter)
        {
            try
            {
                // An exception here is swallowed and the batch continues, whereas an explicit
                // failure returns before any flag is set.
                var gwsConfig = await gwsService.getGSTConfigFromGWS(RECTYPE_GWSCONFIG);
                if (!gwsConfig.success)
                {
                    if (!string.IsNullOrWhiteSpace(gwsConfig.errMsg))
                    {
                        PopupService.Instance.FieldInvalidMsg(gwsConfig.errMsg, "Invalid Data !!");
                    }
                    return;
                }
            }
            catch { }

            m_processing = true;
            m_downloadAll = true;

            bool downloadChk = false;

            if (m_quarterly)
            {
                for (int i = 0; i < 4; i++)
                {
                    // Quarter rows are checked against the auto-mode array whatever m_mode is.
                    if (m_statusQtr[i + 1] == STATUS_NOT_EXIST)
                    {
                        await cmdDownloadQtr_ClickAsync(i);
                        downloadChk = true;
                    }
                    // The stop test runs after every row, saved ones included, and reads m_errMsg
                    // and m_errMsg1 as the most recent download left them.
                    if (!m_downloaded && (m_errMsg.IndexOf("API Access", StringComparison.OrdinalIgnoreCase) >= 0 || m_errMsg.IndexOf("internet connection", StringComparison.OrdinalIgnoreCase) >= 0)
                      || (!m_downloaded && m_errMsg1.IndexOf("You have not entered OTP.", StringComparison.OrdinalIgnoreCase) >= 0))
                    {
                        break;
                    }
                }
            }
            else
            {
                for (int idx = 0; idx < 12; idx++)
                {
                    int monthNo = indexToMonth(idx);
                    if (m_status[monthNo] == STATUS_NOT_EXIST)
                    {
                        await cmdDownload_ClickAsync(idx);
                        downloadChk = true;
                    }
                    if (!m_downloaded && (m_errMsg.IndexOf("API Access", StringComparison.OrdinalIgnoreCase) >= 0 || m_errMsg.IndexOf("internet connection", StringComparison.OrdinalIgnoreCase) >= 0)
                        || (!m_downloaded && m_errMsg1.IndexOf("You have not entered OTP.", StringComparison.OrdinalIgnoreCase) >= 0))
                    {
                        break;
                    }
                }
            }

            // downloadChk is set as soon as any download has been started; when none was started,
            // the user is told nothing is pending.
            if ((m_errMsg.IndexOf("API Access", StringComparison.OrdinalIgnoreCase) >= 0 || m_errMsg.IndexOf("internet connection", StringComparison.OrdinalIgnoreCase) >= 0) == false)
            {
                if (!downloadChk)
                {
                    PopupService.Instance.FieldInvalidMsg("No more files are available to download for current period.", "File Not Found!!");
                }
                else
                {
                    PopupService.Instance.ShowMessageWithResultSync(
                        MessageBoxType.Success, "Saved !!",
                        $"{m_reportName} saved successfully.",
                        "OK", "");
                }
            }

            // Both batch flags are cleared only here, after the whole loop.
            m_processing = false;
            m_downloadAll = false;
        }

        /// <summary>
        /// Manual save. It collects rows with a visible, filled path and validates every file
        /// first; only if all pass does it save them, so one bad file stops the whole save with
        /// nothing written. On success it shows a message and asks the view to close.
        /// </summary>
        private void saveRec()
        {
            var filesCol = getFileCol();

            // With nothing to save, the user gets a prompt by type; types without their own text
            // get the generic one.
            if (filesCol.Count == 0)
            {
                string errStr = "";
                if (m_recType == RECTYPE_GSTR2A)
                    errStr = "Kindly specify file path to save GSTR-2A data.";
                else if (m_recType == RECTYPE_GSTR2B)
                    errStr = "Kindly specify file path to save GSTR-2B data.";
                else if (m_recType == RECTYPE_GSTR1)
                    errStr = "Kindly specify file path to save GSTR-1 data.";
                else if (m_recType == RECTYPE_GSTR3B)
                    errStr = "Kindly specify file path to save GSTR-3B data.";
                else if (m_recType == RECTYPE_GSTR4A)
                    errStr = "Kindly specify file path to save GSTR-4A data.";
                else
                    errStr = "Kindly specify file path to save data.";

                PopupService.Instance.FieldInvalidMsg(errStr, "Invalid File Path !!");
                return;
            }

            // First pass — validate all JSON files before saving anything
            foreach (var col in filesCol)
            {
                string jsonStr;
                try
                {
                    // The text is read only for validation, and a read failure aborts before
                    // anything is saved; the save call later receives the paths, not this text.
                    jsonStr = File.ReadAllText(col.filePath);
                }
                catch (Exception ex)
                {
                    PopupService.Instance.FieldInvalidMsg(
                        $"Unable to read file: {col.filePath}\n{ex.Message}", "Invalid File !!");
                    return;
                }
                if (!validateGSTR2AFile(jsonStr, col.finMonth, out string valErr))
                {
                    PopupService.Instance.FieldInvalidMsg(valErr, "Invalid File !!");
                    return;
                }
            }

            // Second pass — all files are valid, now save
            bool retVal = false;
            m_processing = true;
            // Months and paths are passed as two parallel object arrays in the order getFileCol
            // returned them, and element 0 of the result is the success flag. The source argument
            // 0 differs from the 3 and 4 used by the download handlers.
            try
            {
                // Bridging to BusyObjects method via dynamic call
                retVal = Convert.ToBoolean(BusyObj.fi1.SaveGSTReturnFiles(
                    filesCol.Select(x => (object)x.finMonth).ToArray(),
                    filesCol.Select(x => (object)x.filePath).ToArray(),
                    m_recType, false, m_quarterly, 0)[0]);
            }
            catch (Exception)
            {
            }

            m_processing = false;
            // A save that fails or throws shows nothing here and keeps the screen open with the
            // paths still filled.
            if (retVal)
            {
                PopupService.Instance.ShowMessageWithResultSync(
                    MessageBoxType.Success, "Saved !!",
                    $"{m_reportName} saved successfully.",
                    "OK", "");
                CloseRequested?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Checks a picked JSON file against the screen before saving. The text must parse, match
        /// the record type by marker strings, carry the company's GSTIN, and have a return period
        /// inside the current financial year that matches the target month. On failure errMsg holds
        /// the message and false is returned.
        /// </summary>
        private bool validateGSTR2AFile(string jsonStr, int finMonth, out string errMsg)
        {
            errMsg = "";
            string retPeriod = "";
            string gstin = "";
            string compGSTIN = "";
            string fileType;

            try
            {
                var jobj = JObject.Parse(jsonStr);
                if (m_recType == RECTYPE_GSTR2B)
                {
                    // GSTR-2B files carry period and GSTIN under data.rtnprd and data.gstin, and
                    // these are read only when the text contains "docdata"; other types use the
                    // top-level fp and gstin.
                    if (jsonStr.Contains("docdata"))
                    {
                        var dataNode = jobj["data"];
                        retPeriod = dataNode?["rtnprd"]?.ToString() ?? "";
                        gstin = dataNode?["gstin"]?.ToString() ?? "";
                    }
                }
                else
                {
                    retPeriod = jobj["fp"]?.ToString() ?? "";
                    gstin = jobj["gstin"]?.ToString() ?? "";
                }
            }
            catch
            {
                errMsg = "Invalid JSON file.";
                return false;
            }

            // determine file type
            if (m_recType == RECTYPE_GSTR2A)
                fileType = "GSTR-2A";
            else if (m_recType == RECTYPE_GSTR2B)
                fileType = "GSTR-2B";
            else if (m_recType == RECTYPE_GSTR4A)
                fileType = "GSTR-4A";
            else
                fileType = "GSTR-1";

            // Marker tests on the raw text. "filing_typ" is required for GSTR-1 and "docdata" for
            // GSTR-2B, while GSTR-2A and GSTR-4A files must contain neither. Other record types
            // have no marker test.
            bool isGSTR2AFile = jsonStr.Contains("filing_typ");
            bool isGSTR2BFile = jsonStr.Contains("docdata");

            if (m_recType == RECTYPE_GSTR2A ||
                m_recType == RECTYPE_GSTR4A)
            {
                if (isGSTR2AFile || isGSTR2BFile)
                {
                    errMsg = $"JSON File does not belong to {fileType}.";
                    return false;
                }
            }
            if (m_recType == RECTYPE_GSTR1)
            {
                if (!isGSTR2AFile)
                {
                    errMsg = $"JSON File does not belong to {fileType}.";
                    return false;
                }
            }
            if (m_recType == RECTYPE_GSTR2B)
            {
                if (!isGSTR2BFile)
                {
                    errMsg = $"JSON File does not belong to {fileType}.";
                    return false;
                }
            }

            // finMonth is converted back to a calendar month, so both the messages and the period
            // comparison work in calendar months.
            int actualMonthNo = CommonFnc.Fin2ActualMonth(finMonth, CompSettings.CurFY, 0);
            string actualMonthStr = getFullMonthStr(actualMonthNo, CompSettings.DateType);

            compGSTIN = CompSettings.GSTNo;
            if (CommonFnc.CompareStr(compGSTIN, gstin, false) != 0)
            {
                errMsg = $"{fileType} belongs to other Company(GSTIN - {gstin}) for the month '{actualMonthStr}'";
                return false;
            }

            // The period is read as MMYYYY: the first two characters are the month and the last
            // four the year, so "05" followed by year Y gives month 5 and year Y. A period shorter
            // than six characters skips the period checks.
            if (retPeriod.Length >= 6)
            {
                int month;
                int year;
                month = int.TryParse(retPeriod.Substring(0, 2), out int m) ? m : 0;
                year = int.TryParse(retPeriod.Substring(retPeriod.Length - 4), out int y) ? y : 0;

                var date = new DateTime(year, month, 1);
                var yearLastDate = CommonFnc.GetYearLastDate();

                // Out of range means before the start of CurFY or after GetYearLastDate. For the
                // message, months up to the year-end month are moved back one year; for example,
                // month 2 with a year-end month of 3 reports year Y - 1.
                if (date < CompSettings.CurFY || date > yearLastDate)
                {
                    if (month <= yearLastDate.Month)
                        year--;

                    errMsg = $"{fileType} for {actualMonthStr} belong to F.Y - {year}";
                    return false;
                }

                // Within the right year, the file's month must equal the row's month; otherwise
                // the message names both months.
                if (month != actualMonthNo)
                {
                    string retPeri = getFullMonthStr(month, CompSettings.DateType);
                    errMsg = $"{fileType} for '{retPeri}' has been specified in '{actualMonthStr}'";
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds the (financial month, path) pairs to save. A row counts only if its path box is
        /// visible and filled. loadVars hides the box on saved rows, so they are left out until the
        /// status label reopens them.
        /// </summary>
        private List<(int finMonth, string filePath)> getFileCol()
        {
            var result = new List<(int, string)>();
            if (m_quarterly)
            {
                int[] quarterLastMonths = { 6, 9, 12, 3 };
                for (int k = 0; k < 4; k++)
                {
                    if (!string.IsNullOrWhiteSpace(QuarterRows[k].FilePath) && QuarterRows[k].IsFilePathVisible)
                    {
                        // Quarter rows are keyed by the quarter's last calendar month, converted
                        // to a financial month.
                        int finMonth = CommonFnc.Actual2FinMonth(quarterLastMonths[k], CompSettings.CurFY, 0);
                        result.Add((finMonth, QuarterRows[k].FilePath));
                    }
                }
            }
            else
            {
                for (int k = 0; k < 12; k++)
                {
                    int mNo = indexToMonth(k);
                    if (!string.IsNullOrWhiteSpace(MonthRows[k].FilePath) && MonthRows[k].IsFilePathVisible)
                    {
                        int finMonth = CommonFnc.Actual2FinMonth(mNo, CompSettings.CurFY, 0);
                        result.Add((finMonth, MonthRows[k].FilePath));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Opens a file dialog for one month row. The start folder is the folder of that month's
        /// stored path, or else of the last path saved for this GSTIN in the registry; if it cannot
        /// be derived, the dialog keeps its default. A chosen file fills the row's path and becomes
        /// the new registry default.
        /// </summary>
        private void cmdBrowse_Click(int index)
        {
            int mNo = indexToMonth(index);
            var initialPath = string.IsNullOrWhiteSpace(m_path[mNo]) ? getPath() : m_path[mNo];

            var dlg = new OpenFileDialog
            {
                Filter = "DATA File (*.txt,*.Json)|*.txt;*.Json|All Files (*.*)|*.*",
                Title = $"Select File for {MonthNames[mNo]}"
            };
            if (!string.IsNullOrWhiteSpace(initialPath))
            {
                try { dlg.InitialDirectory = Path.GetDirectoryName(initialPath); }
                catch { }
            }

            if (dlg.ShowDialog() == true)
            {
                MonthRows[index].FilePath = dlg.FileName;
                save2Registry(dlg.FileName);
            }
        }

        private void cmdBrowseQtr_Click(int index)
        {
            // Same as cmdBrowse_Click but for a quarter row; in either mode it takes the start
            // folder from the auto-mode stored path m_pathQtr.
            var initialPath = string.IsNullOrWhiteSpace(m_pathQtr[index + 1]) ? getPath() : m_pathQtr[index + 1];

            var dlg = new OpenFileDialog
            {
                Filter = "DATA File (*.txt,*.Json)|*.txt;*.Json|All Files (*.*)|*.*",
                Title = $"Select File for {QuarterNames[index]}"
            };
            if (!string.IsNullOrWhiteSpace(initialPath))
            {
                try { dlg.InitialDirectory = Path.GetDirectoryName(initialPath); }
                catch { }
            }

            if (dlg.ShowDialog() == true)
            {
                QuarterRows[index].FilePath = dlg.FileName;
                save2Registry(dlg.FileName);
            }
        }

        /// <summary>
        /// Handles a click on a month's status label, and only saved or changed months react. A
        /// three-button dialog offers Remove (result 1), the mode verb (result 2) or Cancel. The
        /// verb reopens browse in manual mode or re-downloads in auto mode; on success the row is
        /// labelled "(Changed)" or "(Re-Downloaded)" in blue with STATUS_CHANGED. Remove asks once
        /// more and then deletes.
        /// </summary>
        private void lblStatusMonth_Click(int monthNo)
        {
            int index = 0;
            // Finds the row index for the calendar month by inverting indexToMonth; for example,
            // month 1 gives index 9.
            for (int i = 0; i < 12; i++) if (indexToMonth(i) == monthNo) { index = i; break; }

            if (m_status[monthNo] == STATUS_SAVED || m_status[monthNo] == STATUS_CHANGED)
            {
                // DateTime.MinValue means no date was ever stored, and it is shown as blank.
                string dateStr = m_date[monthNo] != DateTime.MinValue ? m_date[monthNo].ToString("dd-MM-yyyy") : "";
                string msg;
                // Annual types phrase the question by financial year and IMS generically, instead
                // of by month.
                if (m_recType == RECTYPE_GSTR9TABLE8A ||
                    m_recType == RECTYPE_GSTR9 ||
                    m_recType == RECTYPE_GSTR4ANNUAL)
                {
                    msg = $"File for the Financial year of  {getFinYrStr()} was last saved on {dateStr} . Do you want {m_changeStr} existing file?";
                }
                else if (m_recType == RECTYPE_IMS)
                {
                    msg = $"IMS downloaded file was last saved on {dateStr} . Do you want {m_changeStr} existing file?";
                }
                else
                {
                    msg = $"File for the month of '{MonthNames[monthNo]}' was last saved on {dateStr}. Do you want {m_changeStr} existing file?";
                }

                PopupService.Instance.ShowMessage3WithResult(
                    MessageBoxType.Warning, "Overwrite !!", msg, "Remove", m_changeStr, "Cancel",
                    async (chs) =>
                    {
                        if (chs == 2)
                        {
                            if (m_mode == MODE_MANUAL)
                            {
                                MonthRows[index].IsFilePathVisible = true;
                                MonthRows[index].IsBrowseEnabled = true;
                                cmdBrowse_Click(index);
                                // The row is marked changed only if the path box holds a file
                                // after the dialog; a cancelled dialog with an empty box leaves
                                // the status as it was.
                                if (!string.IsNullOrWhiteSpace(MonthRows[index].FilePath))
                                {
                                    MonthRows[index].StatusText = $"({m_changeStr}d)";
                                    MonthRows[index].StatusColor = new SolidColorBrush(Colors.Blue);
                                    m_status[monthNo] = STATUS_CHANGED;
                                }
                            }
                            else
                            {
                                // Calls the async download directly, which bypasses the
                                // already-downloaded guard in cmdDownload_Click, and sets the
                                // label from m_downloaded once the download completes.
                                await cmdDownload_ClickAsync(index);
                                if (m_downloaded)
                                {
                                    MonthRows[index].StatusText = $"({m_changeStr}ed)";
                                    MonthRows[index].StatusColor = new SolidColorBrush(Colors.Blue);
                                    m_status[monthNo] = STATUS_CHANGED;
                                }
                            }
                        }
                        else if (chs == 1)
                        {
                            if (PopupService.Instance.AskYesNo("Do you want to delete the file ?", "Delete !!"))
                            {
                                deleteAllDownloadedJSONFile(monthNo);
                            }
                        }
                    });
            }
        }

        /// <summary>
        /// Auto-mode quarter version of lblStatusMonth_Click. Remove passes the quarter's last
        /// calendar month to deleteAllDownloadedJSONFile, which converts it to the financial month.
        /// </summary>
        private void lblStatusQtr_Click(int index)
        {
            string[] qNames = { "First", "Second", "Third", "Fourth" };
            if (m_statusQtr[index + 1] == STATUS_SAVED || m_statusQtr[index + 1] == STATUS_CHANGED)
            {
                string dateStr = m_dateQtr[index + 1] != DateTime.MinValue ? m_dateQtr[index + 1].ToString("dd-MM-yyyy") : "";
                string msg = $"File for the '{qNames[index]}' Quarter was last saved on {dateStr}. Do you want {m_changeStr} existing file?";
                PopupService.Instance.ShowMessage3WithResult(
                    MessageBoxType.Warning, "Overwrite !!", msg, "Remove", m_changeStr, "Cancel",
                    async (chs) =>
                    {
                        if (chs == 2)
                        {
                            if (m_mode == MODE_MANUAL)
                            {
                                QuarterRows[index].IsBrowseEnabled = true;
                                cmdBrowseQtr_Click(index);
                                if (!string.IsNullOrWhiteSpace(QuarterRows[index].FilePath))
                                {
                                    QuarterRows[index].StatusText = $"({m_changeStr}d)";
                                    QuarterRows[index].StatusColor = new SolidColorBrush(Colors.Blue);
                                    m_statusQtr[index + 1] = STATUS_CHANGED;
                                }
                            }
                            else
                            {
                                await cmdDownloadQtr_ClickAsync(index);
                                if (m_downloaded)
                                {
                                    QuarterRows[index].StatusText = $"({m_changeStr}ed)";
                                    QuarterRows[index].StatusColor = new SolidColorBrush(Colors.Blue);
                                    m_statusQtr[index + 1] = STATUS_CHANGED;
                                }
                            }
                        }
                        else if (chs == 1)
                        {
                            if (PopupService.Instance.AskYesNo("Do you want to delete the file ?", "Delete !!"))
                            {
                                int monthNo = QuarterLastMonth[index];
                                deleteAllDownloadedJSONFile(monthNo);
                            }
                        }
                    });
            }
        }

        /// <summary>
        /// Manual-mode quarter version: the change option only reopens browse. Remove deletes the
        /// repository record itself, converting the quarter's last month to a financial month, then
        /// resets the row and m_statusManualQtr.
        /// </summary>
        private void lblStatusManualQtr_Click(int index)
        {
            string[] qNames = { "Ist", "IInd", "IIIrd", "IVth" };
            if (m_statusManualQtr[index + 1] == STATUS_SAVED || m_statusManualQtr[index + 1] == STATUS_CHANGED)
            {
                string dateStr = m_dateManualQtr[index + 1] != DateTime.MinValue ? m_dateManualQtr[index + 1].ToString("dd-MM-yyyy") : "";
                string msg = $"File for the '{qNames[index]}' Quarter was last saved on {dateStr}. Do you want {m_changeStr} existing file?";
                PopupService.Instance.ShowMessage3WithResult(
                    MessageBoxType.Warning, "Overwrite !!", msg, "Remove", m_changeStr, "Cancel",
                    (chs) =>
                    {
                        if (chs == 2)
                        {
                            QuarterRows[index].IsBrowseEnabled = true;
                            cmdBrowseQtr_Click(index);
                            if (!string.IsNullOrWhiteSpace(QuarterRows[index].FilePath))
                            {
                                QuarterRows[index].StatusText = $"({m_changeStr}d)";
                                QuarterRows[index].StatusColor = new SolidColorBrush(Colors.Blue);
                                m_statusManualQtr[index + 1] = STATUS_CHANGED;
                            }
                        }
                        else if (chs == 1)
                        {
                            if (PopupService.Instance.AskYesNo("Do you want to delete the file ?", "Delete !!"))
                            {
                                int monthNo = CommonFnc.Actual2FinMonth(QuarterLastMonth[index], CompSettings.CurFY, 0);
                                gstRepository?.deleteGSTR2AFile(monthNo, m_mode, m_recType);
                                QuarterRows[index].StatusText = "";
                                QuarterRows[index].DateText = "";
                                QuarterRows[index].IsFilePathVisible = true;
                                QuarterRows[index].IsBrowseEnabled = true;
                                m_statusManualQtr[index + 1] = STATUS_NOT_EXIST;
                            }
                        }
                    });
            }
        }

        /// <summary>
        /// Marks a period saved after a successful download or save, stamping it with m_serverDate.
        /// In quarterly mode the calendar month picks the row and slot: 6 gives row 0 slot 1, 9 row
        /// 1 slot 2, 12 row 2 slot 3, and 3 row 3 slot 4; other months change nothing. In monthly
        /// mode the row is found by MonthNo.
        /// </summary>
        private void updateStatusAndDate(int monthNo)
        {
            var greenBrush = new SolidColorBrush(Color.FromRgb(0, 185, 0));
            string dateStr = m_serverDate.ToString("dd-MM-yyyy");

            if (m_quarterly)
            {
                int qIdx = -1;
                int finQIdx = -1;
                switch (monthNo)
                {
                    case 3: qIdx = 3; finQIdx = 4; break;
                    case 6: qIdx = 0; finQIdx = 1; break;
                    case 9: qIdx = 1; finQIdx = 2; break;
                    case 12: qIdx = 2; finQIdx = 3; break;
                }
                if (qIdx >= 0)
                {
                    QuarterRows[qIdx].StatusText = "(Saved)";
                    QuarterRows[qIdx].StatusColor = greenBrush;
                    QuarterRows[qIdx].DateText = dateStr;
                    QuarterRows[qIdx].IsStatusEnabled = true;

                    // Auto saves lock the download button and write the auto arrays; manual saves
                    // write only the manual arrays.
                    if (m_mode == MODE_AUTO)
                    {
                        QuarterRows[qIdx].IsDownloadEnabled = false;
                        m_statusQtr[finQIdx] = STATUS_SAVED;
                        m_dateQtr[finQIdx] = m_serverDate;
                    }
                    else
                    {
                        m_statusManualQtr[finQIdx] = STATUS_SAVED;
                        m_dateManualQtr[finQIdx] = m_serverDate;
                    }
                }
            }
            else
            {
                // Status and date are written before the row search, so the arrays update even if
                // no row matches.
                m_status[monthNo] = STATUS_SAVED;
                m_date[monthNo] = m_serverDate;

                for (int k = 0; k < 12; k++)
                {
                    if (MonthRows[k].MonthNo == monthNo)
                    {
                        MonthRows[k].StatusText = "(Saved)";
                        MonthRows[k].StatusColor = greenBrush;
                        MonthRows[k].DateText = dateStr;
                        // enableDisableForm(false) turns off every month's status label during a
                        // download, so the saved row's label is switched back on here.
                        MonthRows[k].IsStatusEnabled = true;

                        if (m_mode == MODE_AUTO)
                        {
                            MonthRows[k].IsDownloadEnabled = false;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the stored record for a calendar month and resets the matching row to its
        /// unsaved look. The month is converted to a financial month for the repository. The
        /// quarter mapping is the same as in updateStatusAndDate, and the array cleared is the one
        /// for the current mode.
        /// </summary>
        private void deleteAllDownloadedJSONFile(int monthNo)
        {
            int finMonth = CommonFnc.Actual2FinMonth(monthNo, CompSettings.CurFY, 0);
            gstRepository?.deleteGSTR2AFile(finMonth, m_mode, m_recType);

            if (m_quarterly)
            {
                int qIdx = -1;
                int finQIdx = -1;
                switch (monthNo)
                {
                    case 3: qIdx = 3; finQIdx = 4; break;
                    case 6: qIdx = 0; finQIdx = 1; break;
                    case 9: qIdx = 1; finQIdx = 2; break;
                    case 12: qIdx = 2; finQIdx = 3; break;
                }
                if (qIdx >= 0)
                {
                    if (m_mode == MODE_AUTO)
                    {
                        QuarterRows[qIdx].StatusText = "";
                        QuarterRows[qIdx].DateText = "";
                        QuarterRows[qIdx].IsDownloadEnabled = true;
                        m_statusQtr[finQIdx] = STATUS_NOT_EXIST;
                    }
                    else
                    {
                        QuarterRows[qIdx].StatusText = "";
                        QuarterRows[qIdx].DateText = "";
                        QuarterRows[qIdx].IsFilePathVisible = true;
                        QuarterRows[qIdx].IsBrowseEnabled = true;
                        m_statusManualQtr[finQIdx] = STATUS_NOT_EXIST;
                    }
                }
            }
            else
            {
                for (int k = 0; k < 12; k++)
                {
                    if (MonthRows[k].MonthNo == monthNo)
                    {
                        MonthRows[k].StatusText = "";
                        MonthRows[k].DateText = "";

                        // Manual mode reopens the path box and browse, and auto mode re-enables
                        // download.
                        if (m_mode == MODE_MANUAL)
                        {
                            MonthRows[k].IsFilePathVisible = true;
                            MonthRows[k].IsBrowseEnabled = true;
                        }
                        else
                        {
                            MonthRows[k].IsDownloadEnabled = true;
                        }
                        m_status[monthNo] = STATUS_NOT_EXIST;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Removes every saved period after one confirmation. Quarterly mode checks the array for
        /// the current mode, and monthly mode checks m_status. A message says so when nothing was
        /// saved.
        /// </summary>
        private void cmdRemoveAllDownloaded_Click(object? parameter)
        {
            // Set before the confirmation, so Quit and Esc are blocked while the question is open.
            m_processing = true;
            bool deleteChk = false;

            if (PopupService.Instance.AskYesNo("Do you want to Remove all saved JSON file ?", "Remove !!"))
            {
                if (m_quarterly)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        int state = m_mode == MODE_AUTO ? m_statusQtr[i + 1] : m_statusManualQtr[i + 1];
                        if (state != STATUS_NOT_EXIST)
                        {
                            deleteAllDownloadedJSONFile(QuarterLastMonth[i]);
                            deleteChk = true;
                        }
                    }
                }
                else
                {
                    for (int idx = 0; idx < 12; idx++)
                    {
                        int monthNo = indexToMonth(idx);
                        if (m_status[monthNo] != STATUS_NOT_EXIST)
                        {
                            deleteAllDownloadedJSONFile(monthNo);
                            deleteChk = true;
                        }
                    }
                }
                if (!deleteChk)
                {
                    PopupService.Instance.FieldInvalidMsg("No more files are available to delete for current period.", "File Not Found!!");
                }
            }
            m_processing = false;
        }

        /// <summary>
        /// Enables or disables the form around work. Download buttons are toggled only on rows
        /// whose period is not saved, so saved rows stay locked after enableDisableForm(true);
        /// month status labels are toggled on every row.
        /// </summary>
        private void enableDisableForm(bool enable)
        {
            IsFormEnabled = enable;

            if (m_quarterly)
            {
                for (int qtrIndex = 1; qtrIndex <= 4; qtrIndex++)
                {
                    // Quarter rows follow the auto-mode array here in both modes.
                    if (m_statusQtr[qtrIndex] == STATUS_NOT_EXIST)
                    {
                        QuarterRows[qtrIndex - 1].IsDownloadEnabled = enable;
                    }
                }
            }

            for (int idx = 0; idx < 12; idx++)
            {
                int monthNo = indexToMonth(idx);
                if (m_status[monthNo] == STATUS_NOT_EXIST)
                {
                    MonthRows[idx].IsDownloadEnabled = enable;
                }
                MonthRows[idx].IsStatusEnabled = enable;
            }

            IsDownloadPendEnabled = enable;
            IsRemoveAllEnabled = enable;
        }

        /// <summary>
        /// Handles the single-period types GSTR-9, Table-8A, IMS and GSTR-4 Annual. It hides the
        /// mode and filing-type choices and overrides heading and report name. It also hides every
        /// month row except the one for CompSettings.MonthOfMar and shows the financial year line.
        /// That row alone keeps a download button, and its month name is blanked.
        /// </summary>
        private void hideControlsForAnnualReturn()
        {
            if (m_recType == RECTYPE_GSTR9TABLE8A ||
                m_recType == RECTYPE_IMS ||
                m_recType == RECTYPE_GSTR4ANNUAL ||
                m_recType == RECTYPE_GSTR9)
            {
                IsFilingTypeVisible = false;
                IsSavingModeVisible = false;

                // IMS additionally hides the month column.
                if (m_recType == RECTYPE_IMS)
                {
                    m_reportName = "IMS";
                    Heading = "Save IMS Data";
                    IsMonthColumnVisible = false;
                }
                else if (m_recType == RECTYPE_GSTR4ANNUAL)
                {
                    m_reportName = "GSTR-4 Annual";
                    Heading = "Save GSTR-4 Annual Data";
                }
                else if (m_recType == RECTYPE_GSTR9)
                {
                    m_reportName = "GSTR-9";
                    Heading = "Save GSTR-9 Data";
                }
                else
                {
                    m_reportName = "GSTR-9 Table8A";
                    Heading = "Save Table-8A of GSTR-9";
                }

                // Hide download buttons for all month rows for single-period returns (GSTR-4 Annual, GSTR-9, GSTR-9 Table 8A, IMS)
                for (int idx = 0; idx < 12; idx++)
                {
                    int mNo = indexToMonth(idx);
                    MonthRows[idx].IsDownloadVisible = false;
                    // Only the March row stays visible for annual returns
                    if (mNo != CompSettings.MonthOfMar)
                        MonthRows[idx].IsRowVisible = false;
                }

                // Show Financial Year text
                IsFinancialYearVisible = true;
                FinancialYearText = "Financial Year :  " + getFinYrStr();

                // March row is the single active period row
                for (int idx = 0; idx < 12; idx++)
                {
                    // The row matching MonthOfMar is shown again with its download button; the
                    // first loop already hid all the others.
                    if (MonthRows[idx].MonthNo == CompSettings.MonthOfMar)
                    {
                        MonthRows[idx].IsRowVisible = true;
                        MonthRows[idx].IsDownloadVisible = true;
                        MonthRows[idx].MonthName = "";
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Switches to auto mode: hides Remove All, rebuilds row visibility and reloads saved
        /// periods for auto mode, because loadVars reads records per mode.
        /// </summary>
        private void optAutoDownload_Click()
        {
            m_mode = MODE_AUTO;
            _isAutoMode = true;
            OnPropertyChanged(nameof(IsAutoMode));
            OnPropertyChanged(nameof(IsManualMode));
            IsRemoveAllVisible = false;
            setSavingMode();
            setFormForQuarterlyGSTR1Saving(m_quarterly);
            downloadBtnVisibility();
            loadVars();
        }

        /// <summary>
        /// Manual counterpart of optAutoDownload_Click; it leaves Remove All visibility as it is.
        /// </summary>
        private void optManual_Click()
        {
            m_mode = MODE_MANUAL;
            _isAutoMode = false;
            OnPropertyChanged(nameof(IsAutoMode));
            OnPropertyChanged(nameof(IsManualMode));
            setSavingMode();
            setFormForQuarterlyGSTR1Saving(m_quarterly);
            downloadBtnVisibility();
            loadVars();
        }

        private void optMonthly_Click()
        {
            m_quarterly = false;
            IsQuarterlyMode = false;
            setFormForQuarterlyGSTR1Saving(false);
            downloadBtnVisibility();
            loadVars();
        }

        private void optQuarterly_Click()
        {
            m_quarterly = true;
            IsQuarterlyMode = true;
            setFormForQuarterlyGSTR1Saving(true);
            downloadBtnVisibility();
            loadVars();
        }

        /// <summary>
        /// Shows the controls for the current mode on either the quarter rows or the month rows and
        /// hides them on the other set. It overlaps with setSavingMode and
        /// setFormForQuarterlyGSTR1Saving; FormLoad and the mode handlers call those two first and
        /// this one after them.
        /// </summary>
        private void downloadBtnVisibility()
        {
            if (m_mode == MODE_AUTO)
            {
                if (m_quarterly)
                {
                    foreach (var row in QuarterRows)
                    {
                        row.IsDownloadVisible = true;
                        row.IsStatusVisible = true;
                        row.IsDateVisible = true;
                        row.IsRowVisible = true;
                    }
                    foreach (var row in MonthRows)
                    {
                        row.IsDownloadVisible = false;
                    }
                }
                else
                {
                    foreach (var row in MonthRows)
                    {
                        row.IsDownloadVisible = true;
                    }
                    foreach (var row in QuarterRows)
                    {
                        row.IsDownloadVisible = false;
                        row.IsStatusVisible = false;
                        row.IsDateVisible = false;
                        row.IsRowVisible = false;
                    }
                }
            }
            else
            {
                if (m_quarterly)
                {
                    foreach (var row in QuarterRows)
                    {
                        row.IsBrowseVisible = true;
                        row.IsFilePathVisible = true;
                        row.IsStatusVisible = true;
                        row.IsDateVisible = true;
                        row.IsRowVisible = true;
                    }
                    foreach (var row in MonthRows)
                    {
                        row.IsBrowseVisible = false;
                        row.IsFilePathVisible = false;
                    }
                }
                else
                {
                    foreach (var row in QuarterRows)
                    {
                        row.IsBrowseVisible = false;
                        row.IsFilePathVisible = false;
                        row.IsStatusVisible = false;
                        row.IsDateVisible = false;
                        row.IsRowVisible = false;
                    }
                    foreach (var row in MonthRows)
                    {
                        row.IsBrowseVisible = true;
                        row.IsFilePathVisible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Switches the grid between quarter rows and month rows for the current mode. Quarterly
        /// hides all month-row controls and shows the quarter rows with download or browse. Monthly
        /// hides the quarter rows and shows month-row status, date and the controls for the mode.
        /// </summary>
        private void setFormForQuarterlyGSTR1Saving(bool quarterly)
        {
            IsQuarterlyMode = quarterly;
            if (quarterly)
            {
                foreach (var row in MonthRows)
                {
                    row.IsStatusVisible = false;
                    row.IsDateVisible = false;
                    row.IsDownloadVisible = false;
                    row.IsBrowseVisible = false;
                    row.IsFilePathVisible = false;
                }
                foreach (var row in QuarterRows)
                {
                    row.IsRowVisible = true;
                    if (m_mode == MODE_AUTO)
                    {
                        row.IsDownloadVisible = true;
                        row.IsBrowseVisible = false;
                        row.IsFilePathVisible = false;
                    }
                    else
                    {
                        row.IsDownloadVisible = false;
                        row.IsBrowseVisible = true;
                        row.IsFilePathVisible = true;
                    }
                }
            }
            else
            {
                foreach (var row in QuarterRows)
                {
                    row.IsRowVisible = false;
                }
                foreach (var row in MonthRows)
                {
                    row.IsStatusVisible = true;
                    row.IsDateVisible = true;
                    if (m_mode == MODE_AUTO)
                    {
                        row.IsDownloadVisible = true;
                        row.IsBrowseVisible = false;
                        row.IsFilePathVisible = false;
                    }
                    else
                    {
                        row.IsDownloadVisible = false;
                        row.IsBrowseVisible = true;
                        row.IsFilePathVisible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Remembers the last picked file per GSTIN under a current-user registry key, using the
        /// trimmed GSTIN as value name. Nothing is stored without a GSTIN, and registry errors are
        /// ignored.
        /// </summary>
        private void save2Registry(string path)
        {
            if (string.IsNullOrWhiteSpace(CompSettings.GSTNo)) return;
            try
            {
                string regPath = $@"Software\VB and VBA Program Settings\SaveGSTR2A\DataPath";
                using (RegistryKey? key = Registry.CurrentUser.CreateSubKey(regPath))
                {
                    key?.SetValue(CompSettings.GSTNo.Trim(), path);
                }
            }
            catch { }
        }

        /// <summary>
        /// Reads the path stored by save2Registry for the current GSTIN. It returns an empty string
        /// when there is no GSTIN, key or value, or on any error.
        /// </summary>
        private string getPath()
        {
            if (string.IsNullOrWhiteSpace(CompSettings.GSTNo)) return "";
            try
            {
                string regPath = $@"Software\VB and VBA Program Settings\SaveGSTR2A\DataPath";
                using (RegistryKey? key = Registry.CurrentUser.OpenSubKey(regPath))
                {
                    return key?.GetValue(CompSettings.GSTNo.Trim(), "")?.ToString() ?? "";
                }
            }
            catch { return ""; }
        }

        private void saveActivityLog(int chkTmpMonthNo, bool proceed, bool retVal, string tmpMsg, string jsonStr, int gspCode)
        {
            try
            {
                if (m_recType == RECTYPE_IMS ||
                    m_recType == RECTYPE_GSTR9TABLE8A ||
                    m_recType == RECTYPE_TDSTCSCREDIT)
                {
                    int finMonth = CommonFnc.Actual2FinMonth(CompSettings.MonthOfMar, CompSettings.CurFY, 0);
                    CommonFnc.GetFinMonthStartDateEndDate(finMonth, CompSettings.CurFY, out DateTime dtFinMonStart, out DateTime dtFinMonEnd);
                    string retPeriod = "03" + dtFinMonStart.Year.ToString();
                    bool saveChk = retVal;
                }
                else
                {
                    string chkTmpMonth = chkTmpMonthNo.ToString();
                    if (chkTmpMonth.Length == 1) chkTmpMonth = "0" + chkTmpMonth;
                    int finMonth = CommonFnc.Actual2FinMonth(chkTmpMonthNo, CompSettings.CurFY, 0);
                    CommonFnc.GetFinMonthStartDateEndDate(finMonth, CompSettings.CurFY, out DateTime dtFinMonStart, out DateTime dtFinMonEnd);
                    string retPeriod = chkTmpMonth + dtFinMonStart.Year.ToString();

                    bool saveChk = proceed;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Posts the downloaded response and the amounts returned by the save to GWS, but only for
        /// returns judged filed and never for data that came from GWS itself; errors are ignored.
        /// Callers do not await it.
        /// </summary>
        private async Task saveDetailsInGWS(string retPeriod, int gspCode, string responseStr, double taxableAmt = 0, double taxAmt = 0)
        {
            if (!m_savingDataFromGWS && m_returnIsFiled)
            {
                try
                {
                    await gwsService.saveGSTReturnDetInGWS(retPeriod, m_recType, "D", gspCode, responseStr, taxableAmt, taxAmt);
                }
                catch { }
            }
        }

        /// <summary>
        /// For GSTR-1 and GSTR-3B, asks GWS whether it already holds the month's return. If GWS
        /// returns data with a non-zero GSP code, the response is saved through the matching
        /// download handler and true is returned. A GWS failure passes its status code and
        /// suppression flag back, and an empty answer returns false so the caller downloads from
        /// the portal.
        /// </summary>
        private async Task<(bool success, string errStr, int returnDataStatusCode, bool doNotShowGWSErr)> checkIfGSTReturnExistsInGWS(int monthNo)
        {
            try
            {
                if (m_recType != RECTYPE_GSTR1 &&
                    m_recType != RECTYPE_GSTR3B)
                {
                    return (false, "", 0, false);
                }

                // The return period is the two-digit month followed by the calendar year in which
                // that financial month starts; for example, month 7 gives "07" plus that year.
                string retPrd = monthNo.ToString();
                if (retPrd.Length == 1) retPrd = "0" + retPrd;
                CommonFnc.GetFinMonthStartDateEndDate(
                    CommonFnc.Actual2FinMonth(monthNo, CompSettings.CurFY, 0), CompSettings.CurFY, out DateTime dtFinMonStart, out DateTime dtFinMonEnd);
                retPrd = retPrd + dtFinMonStart.Year.ToString();

                var (success, gspCode2, responseStr, errStr, returnDataStatusCode, doNotShowGWSErr) = await gwsService.getGSTReturnDetFromGWS(retPrd, m_recType, "D");

                if (!success)
                {
                    return (false, errStr ?? "", returnDataStatusCode, doNotShowGWSErr);
                }

                if (gspCode2 == 0 || string.IsNullOrWhiteSpace(responseStr))
                {
                    return (false, "", 0, false);
                }

                // Set around the handler call so saveDetailsInGWS skips posting the same data
                // back; it is cleared on both the normal and the exception path.
                m_savingDataFromGWS = true;
                bool gstr1Saving = m_recType == RECTYPE_GSTR1;
                bool gstr3BSaving = m_recType == RECTYPE_GSTR3B;

                if (gspCode2 == 3)
                {
                    download2AJSON(responseStr, retPrd, monthNo, gstr1Saving, gstr3BSaving);
                }
                else if (gspCode2 == 4)
                {
                    download2AJSONWithGSTCafe(responseStr, retPrd, monthNo, gstr1Saving, gstr3BSaving);
                }

                m_savingDataFromGWS = false;
                // True is returned once the handler has run, whatever it reported; the handler
                // shows its own messages.
                return (true, "", 0, false);
            }
            catch (Exception ex)
            {
                m_savingDataFromGWS = false;
                return (false, ex.Message, 0, false);
            }
        }

        /// <summary>
        /// Requests a calendar month's return through GWS and hands the response to the handler for
        /// the GSP code, with flags that select the record type's parsing rules. It returns false
        /// only when the GWS call reports failure or something throws. Status code 5 sets
        /// doNotShowGWSErr so the caller does not show a second message.
        /// </summary>
        private async Task<(bool success, string errStr, bool doNotShowGWSErr)> getGSTRetDetFromGWS(int monthNo, int gspCode, string otp = "")
        {
            string errStr = "";
            bool doNotShowGWSErr = false;
            string retPrd = monthNo.ToString();
            if (retPrd.Length == 1) retPrd = "0" + retPrd;
            CommonFnc.GetFinMonthStartDateEndDate(
                CommonFnc.Actual2FinMonth(monthNo, CompSettings.CurFY, 0), CompSettings.CurFY, out DateTime dtFinMonStart, out DateTime dtFinMonEnd);
            string retPeriod = retPrd + dtFinMonStart.Year.ToString();

            try
            {
                string finYr = "";
                if (m_recType == RECTYPE_GSTR9TABLE8A ||
                    m_recType == RECTYPE_GSTR9)
                {
                    // GSTR-9 and Table-8A also send a financial-year string: the start year, a
                    // hyphen and the next year's last two digits, so a start year ending in 23
                    // gives the suffix "24".
                    finYr = CompSettings.CurFY.Year.ToString() + "-" + ((CompSettings.CurFY.Year % 100) + 1).ToString("D2");
                }

                var (success, responseStr, tmpMsg, returnDataStatusCode) = await gwsService.downloadGSTReturnsFromGWS(gspCode, m_recType, retPeriod, otp, finYr);

                if (!success)
                {
                    errStr = tmpMsg ?? "";
                    if (returnDataStatusCode == 5)
                    {
                        doNotShowGWSErr = true;
                    }
                    return (false, errStr, doNotShowGWSErr);
                }

                string respStr = responseStr ?? "";

                // Code 3 responses go to download2AJSON and code 4 responses to
                // download2AJSONWithGSTCafe. The trailing boolean arguments mean, in order,
                // GSTR-1, GSTR-3B, GSTR-2B, IMS and TDS/TCS. For code 3, any type not listed,
                // GSTR-1 and GSTR-1A among them, is parsed as GSTR-1.
                if (gspCode == 3)
                {
                    if (m_recType == RECTYPE_GSTR2A)
                        download2AJSON(respStr, retPeriod, monthNo);
                    else if (m_recType == RECTYPE_GSTR2B)
                        download2AJSON(respStr, retPeriod, monthNo, false, false, true);
                    else if (m_recType == RECTYPE_GSTR3B)
                        download2AJSON(respStr, retPeriod, monthNo, false, true);
                    else if (m_recType == RECTYPE_GSTR4A)
                        download2AJSON(respStr, retPeriod, monthNo);
                    else if (m_recType == RECTYPE_IMS)
                        download2AJSON(respStr, retPeriod, monthNo, false, false, false, true);
                    else if (m_recType == RECTYPE_GSTR9TABLE8A ||
                             m_recType == RECTYPE_GSTR9)
                        download2AJSON(respStr, retPeriod, monthNo);
                    else if (m_recType == RECTYPE_GSTR4ANNUAL)
                        download2AJSON(respStr, retPeriod, monthNo);
                    else if (m_recType == RECTYPE_TDSTCSCREDIT)
                        download2AJSON(respStr, retPeriod, monthNo, false, false, false, false, true);
                    else
                        download2AJSON(respStr, retPeriod, monthNo, true);
                }
                else if (gspCode == 4)
                {
                    if (m_recType == RECTYPE_GSTR2A)
                        download2AJSONWithGSTCafe(respStr, retPeriod, monthNo);
                    else if (m_recType == RECTYPE_GSTR2B)
                        download2AJSONWithGSTCafe(respStr, retPeriod, monthNo, false, false, true);
                    else if (m_recType == RECTYPE_GSTR3B)
                        download2AJSONWithGSTCafe(respStr, retPeriod, monthNo, false, true);
                    else if (m_recType == RECTYPE_GSTR4A)
                        download2AJSONWithGSTCafe(respStr, retPeriod, monthNo);
                    else if (m_recType == RECTYPE_GSTR1 ||
                             m_recType == RECTYPE_GSTR1A)
                        download2AJSONWithGSTCafe(respStr, retPeriod, monthNo, true);
                    else if (m_recType == RECTYPE_GSTR9TABLE8A ||
                             m_recType == RECTYPE_GSTR9)
                        download2AJSONWithGSTCafe(respStr, retPeriod, monthNo);
                    else if (m_recType == RECTYPE_IMS)
                        download2AJSONWithGSTCafe(respStr, retPeriod, monthNo, false, false, false, true);
                    else if (m_recType == RECTYPE_GSTR4ANNUAL)
                        download2AJSONWithGSTCafe(respStr, retPeriod, monthNo);
                    else if (m_recType == RECTYPE_TDSTCSCREDIT)
                        download2AJSONWithGSTCafe(respStr, retPeriod, monthNo, false, false, false, false, true);
                }

                return (true, "", false);
            }
            catch (Exception ex)
            {
                return (false, ex.Message, doNotShowGWSErr);
            }
        }

        /// <summary>
        /// Direct download from the code-3 GSP. It fetches the service URL from GWS, sends a GET
        /// with GSTIN, period, user name and OTP headers, and passes the body to download2AJSON.
        /// The HTTP status is not read; the body's status_cd decides the outcome. Types other than
        /// GSTR-2A, 2B, 3B and 4A are parsed as GSTR-1.
        /// </summary>
        private async Task<(bool success, string errStr)> checkAuthourization(int monthNo, string otp = "")
        {
            try
            {
                string retPrd = monthNo.ToString();
                if (retPrd.Length == 1) retPrd = "0" + retPrd;
                CommonFnc.GetFinMonthStartDateEndDate(
                    CommonFnc.Actual2FinMonth(monthNo, CompSettings.CurFY, 0), CompSettings.CurFY, out DateTime dtFinMonStart, out DateTime dtFinMonEnd);
                string retPeriod = retPrd + dtFinMonStart.Year.ToString();

                var (urlSuccess, serviceURL) = await gwsService.getGSTServicesURLForGSPFromGWS(m_recType, "RET_D", 3, false, false, "", "", "");
                string urlStr = urlSuccess ? serviceURL : "";

                if (string.IsNullOrWhiteSpace(urlStr))
                {
                    return (false, "Unable to get GSP service URL.");
                }

                using (var httpClient = new HttpClient())
                {
                    // Waits up to 180 seconds for the response before HttpClient throws; the catch
                    // turns that into a false result.
                    httpClient.Timeout = TimeSpan.FromSeconds(180);
                    var request = new HttpRequestMessage(HttpMethod.Get, urlStr);

                    request.Headers.TryAddWithoutValidation("clientid", "YOUR_CLIENT_ID");
                    request.Headers.TryAddWithoutValidation("client-secret", "YOUR_CLIENT_SECRET");
                    request.Headers.TryAddWithoutValidation("gstin", CompSettings.GSTNo);
                    request.Headers.TryAddWithoutValidation("ret_period", retPeriod);
                    request.Headers.TryAddWithoutValidation("username", (CompSettings.GSTR2AUserName ?? "").Trim());

                    // The OTP header is sent only when an OTP is held; a status_cd of 1 in the
                    // reply makes download2AJSON ask the user for one.
                    if (!string.IsNullOrWhiteSpace(otp))
                        request.Headers.TryAddWithoutValidation("OTP", otp.Trim());

                    var response = await httpClient.SendAsync(request);
                    string responseStr = await response.Content.ReadAsStringAsync();

                    if (m_recType == RECTYPE_GSTR2A)
                        download2AJSON(responseStr, retPeriod, monthNo);
                    else if (m_recType == RECTYPE_GSTR2B)
                        download2AJSON(responseStr, retPeriod, monthNo, false, false, true);
                    else if (m_recType == RECTYPE_GSTR3B)
                        download2AJSON(responseStr, retPeriod, monthNo, false, true);
                    else if (m_recType == RECTYPE_GSTR4A)
                        download2AJSON(responseStr, retPeriod, monthNo);
                    else
                        download2AJSON(responseStr, retPeriod, monthNo, true);

                    return (true, "");
                }
            }
            catch (Exception ex)
            {
                return (false, ex.Message);
            }
        }

        /// <summary>
        /// Direct download from the code-4 GSP. The URL request includes GSTIN and period, the
        /// state-code header is the first two characters of the GSTIN, and the body goes to
        /// download2AJSONWithGSTCafe. Only GSTR-2A, 2B, 3B, 4A and GSTR-1 responses are passed on;
        /// other types return true without saving.
        /// </summary>
        private async Task<(bool success, string errStr)> checkAuthourizationWithGSTCafe(int monthNo, string otp = "")
        {
            try
            {
                string retPrd = monthNo.ToString();
                if (retPrd.Length == 1) retPrd = "0" + retPrd;
                CommonFnc.GetFinMonthStartDateEndDate(
                    CommonFnc.Actual2FinMonth(monthNo, CompSettings.CurFY, 0), CompSettings.CurFY, out DateTime dtFinMonStart, out DateTime dtFinMonEnd);
                string retPeriod = retPrd + dtFinMonStart.Year.ToString();

                var (urlSuccess, serviceURL) = await gwsService.getGSTServicesURLForGSPFromGWS(m_recType, "RET_D", 4, false, false, CompSettings.GSTNo, "", retPeriod);
                string urlStr = urlSuccess ? serviceURL : "";

                if (string.IsNullOrWhiteSpace(urlStr))
                {
                    return (false, "Unable to get GSP service URL.");
                }

                using (var httpClient = new HttpClient())
                {
                    httpClient.Timeout = TimeSpan.FromSeconds(180);
                    var request = new HttpRequestMessage(HttpMethod.Get, urlStr);

                    request.Headers.TryAddWithoutValidation("APIId", "YOUR_API_ID");
                    request.Headers.TryAddWithoutValidation("APISecret", "YOUR_API_SECRET");
                    request.Headers.TryAddWithoutValidation("CustomerID", "YOUR_CUSTOMER_ID");
                    request.Headers.TryAddWithoutValidation("clientid", "YOUR_CLIENT_ID");
                    request.Headers.TryAddWithoutValidation("client-secret", "YOUR_CLIENT_SECRET");
                    request.Headers.TryAddWithoutValidation("username", CompSettings.GSTR2AUserName);
                    request.Headers.TryAddWithoutValidation("gstin", CompSettings.GSTNo);
                    request.Headers.TryAddWithoutValidation("ret_period", retPeriod);
                    request.Headers.TryAddWithoutValidation("state-cd", CompSettings.GSTNo.Substring(0, 2));
                    request.Headers.TryAddWithoutValidation("Content-Type", "application/json");
                    request.Headers.TryAddWithoutValidation("manage-auth", "yes");

                    var response = await httpClient.SendAsync(request);
                    string responseStr = await response.Content.ReadAsStringAsync();
                    if (m_recType == RECTYPE_GSTR2A)
                        download2AJSONWithGSTCafe(responseStr, retPeriod, monthNo);
                    else if (m_recType == RECTYPE_GSTR2B)
                        download2AJSONWithGSTCafe(responseStr, retPeriod, monthNo, false, false, true);
                    else if (m_recType == RECTYPE_GSTR3B)
                        download2AJSONWithGSTCafe(responseStr, retPeriod, monthNo, false, true);
                    else if (m_recType == RECTYPE_GSTR4A)
                        download2AJSONWithGSTCafe(responseStr, retPeriod, monthNo);
                    else if (m_recType == RECTYPE_GSTR1)
                        download2AJSONWithGSTCafe(responseStr, retPeriod, monthNo, true);

                    return (true, "");
                }
            }
            catch (Exception ex)
            {
                return (false, ex.Message);
            }
        }

        /// <summary>
        /// Offered after an "Invalid Session" error when the user had already typed an OTP. Result
        /// 1 asks for a new OTP and retries with it, and result 2 clears the OTP and retries
        /// without one. Any other result records the missing OTP in m_errMsg1 so a running batch
        /// stops.
        /// </summary>
        private void invalidSessionReAuth_Webtel(int monthNo)
        {
            PopupService.Instance.ShowMessage3WithResult(
                MessageBoxType.Warning, "Invalid OTP !!",
                $"You seems to have entered wrong OTP.Do you want to re-enter OTP or Regenerate OTP ?",
                "Specify OTP", "Regenerate OTP", "Cancel",
                (chs) =>
                {
                    if (chs == 1)
                    {
                        var (newOTP, entered) = PopupService.Instance.GetGSTR2AOTP(m_recType, OpenPopup, ClosePopup);
                        m_otp = newOTP;
                        if (entered)
                        {
                            m_otpEntered = true;
                            if (m_repAPIVersion == 1)
                                getGSTRetDetFromGWS(monthNo, 3, m_otp);
                            else
                                checkAuthourization(monthNo, m_otp);
                        }
                        else
                        {
                            m_otpEntered = false;
                            PopupService.Instance.FieldInvalidMsg($"You have not entered OTP. Therefore JSON Files cannot be downloaded.", "Invalid Data !!");
                            m_errMsg1 = $"You have not entered OTP";
                        }
                    }
                    else if (chs == 2)
                    {
                        m_otp = "";
                        m_otpEntered = false;
                        if (m_repAPIVersion == 1)
                            getGSTRetDetFromGWS(monthNo, 3, m_otp);
                        else
                            checkAuthourization(monthNo, m_otp);
                    }
                    else
                    {
                        PopupService.Instance.FieldInvalidMsg($"You have not entered OTP. Therefore JSON Files cannot be downloaded.", "Invalid Data !!");
                        m_downloaded = false;
                        m_errMsg1 = $"You have not entered OTP.";
                    }
                });
        }

        /// <summary>
        /// Session handling for GSP code 4. On a first attempt the user is asked whether to
        /// generate an OTP. After a typed OTP has failed, the same three choices as the code-3
        /// dialog appear, with regenerate going through gstCafeOTPAndAuth. A refusal stores errStr
        /// in m_errMsg and sets m_errMsg1.
        /// </summary>
        private void invalidSessionReAuth_GSTCafe(int monthNo, string retPeriod, bool isFirstAttempt, string errStr = "")
        {
            if (isFirstAttempt)
            {
                if (PopupService.Instance.AskYesNo($"The session seems to be expired. Do you want to generate OTP?", "Error"))
                {
                    gstCafeOTPAndAuth(monthNo, retPeriod);
                }
                else
                {
                    PopupService.Instance.FieldInvalidMsg($"You have not entered OTP. Therefore JSON Files cannot be downloaded.", "Invalid Data !!");
                    m_downloaded = false;
                    m_errMsg = errStr;
                    m_errMsg1 = $"You have not entered OTP.";
                }
            }
            else
            {
                PopupService.Instance.ShowMessage3WithResult(
                    MessageBoxType.Warning, "Invalid OTP !!",
                    $"You seems to have entered wrong OTP.Do you want to re-enter OTP or Regenerate OTP ?",
                    "Specify OTP", "Regenerate OTP", "Cancel",
                    (chs) =>
                    {
                        if (chs == 1)
                        {
                            var (newOTP, entered) = PopupService.Instance.GetGSTR2AOTP(m_recType, OpenPopup, ClosePopup);
                            m_otp = newOTP;
                            if (entered)
                            {
                                m_otpEntered = true;
                                gstCafeAuthTokenAndDownload(monthNo, retPeriod);
                            }
                            else
                            {
                                m_otpEntered = false;
                                PopupService.Instance.FieldInvalidMsg($"You have not entered OTP. Therefore JSON Files cannot be downloaded.", "Invalid Data !!");
                                m_errMsg1 = $"You have not entered OTP";
                            }
                        }
                        else if (chs == 2)
                        {
                            gstCafeOTPAndAuth(monthNo, retPeriod);
                        }
                        else
                        {
                            PopupService.Instance.FieldInvalidMsg($"You have not entered OTP. Therefore JSON Files cannot be downloaded.", "Invalid Data !!");
                            m_downloaded = false;
                            m_errMsg = errStr;
                            m_errMsg1 = $"You have not entered OTP.";
                        }
                    });
            }
        }

        // ---- Popup Dialog Methods ----
        private async void gstCafeOTPAndAuth(int monthNo, string retPeriod)
        {
            // With API version 1 the OTP is first requested through GWS, and a failure stops here.
            // The user is then asked for the OTP and, if one is given, gstCafeAuthTokenAndDownload
            // continues the download.
            try
            {
                if (m_repAPIVersion == 1)
                {
                    var (success2, errStr2) = await gwsService.otpRequestWithGSTCafeFromGWS(retPeriod, m_recType);
                    if (!success2)
                    {
                        PopupService.Instance.FieldInvalidMsg(errStr2 ?? "OTP request failed.", "Invalid Data !!");
                        m_downloaded = false;
                        m_errMsg = errStr2 ?? "";
                        return;
                    }
                }

                var (newOTP, entered) = PopupService.Instance.GetGSTR2AOTP(m_recType, OpenPopup, ClosePopup);
                m_otp = newOTP;
                if (entered)
                {
                    m_otpEntered = true;
                    gstCafeAuthTokenAndDownload(monthNo, retPeriod);
                }
                else
                {
                    m_otpEntered = false;
                    PopupService.Instance.FieldInvalidMsg($"You have not entered OTP. Therefore JSON Files cannot be downloaded.", "Invalid Data !!");
                    m_errMsg1 = $"You have not entered OTP.";
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.FieldInvalidMsg(ex.Message, "Invalid Data !!");
                m_downloaded = false;
                m_errMsg = ex.Message;
            }
        }

        /// <summary>
        /// With API version 1, exchanges the OTP for a token through GWS and then downloads through
        /// GWS; otherwise calls the GSP directly with the OTP. A token failure sets m_downloaded
        /// false and keeps the message in m_errMsg.
        /// </summary>
        private async void gstCafeAuthTokenAndDownload(int monthNo, string retPeriod)
        {
            try
            {
                if (m_repAPIVersion == 1)
                {
                    var (success2, errStr2) = await gwsService.authTokenWithGSTCafeFromGWS(retPeriod, m_otp, m_recType);
                    if (!success2)
                    {
                        PopupService.Instance.FieldInvalidMsg(errStr2 ?? "Auth token failed.", "Invalid Data !!");
                        m_downloaded = false;
                        m_errMsg = errStr2 ?? "";
                        return;
                    }
                    getGSTRetDetFromGWS(monthNo, 4, m_otp);
                }
                else
                {
                    checkAuthourizationWithGSTCafe(monthNo, m_otp);
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.FieldInvalidMsg(ex.Message, "Invalid Data !!");
                m_downloaded = false;
                m_errMsg = ex.Message;
            }
        }

        /// <summary>
        /// Builds the success text by record type. For GSTR-4A, and for GSTR-1 in quarterly mode,
        /// the quarter-end months 6, 9, 12 and 3 are reported as quarters 1 to 4; other months use
        /// the full month name. Types not listed fall through to the GSTR-2A wording.
        /// </summary>
        private string getAutoSaveSuccessMsg(int monthNo)
        {
            string monthFullStr = getFullMonthStr(monthNo, CompSettings.DateType);

            if (m_recType == RECTYPE_GSTR2B)
            {
                return $"GSTR-2B of month '{monthFullStr}' saved successfully.";
            }
            else if (m_recType == RECTYPE_GSTR4A)
            {
                if (monthNo == 6)
                    return "GSTR-4A of Quarter 1 saved successfully.";
                else if (monthNo == 9)
                    return "GSTR-4A of Quarter 2 saved successfully.";
                else if (monthNo == 12)
                    return "GSTR-4A of Quarter 3 saved successfully.";
                else if (monthNo == 3)
                    return "GSTR-4A of Quarter 4 saved successfully.";
                else
                    return $"GSTR-4A of month '{monthFullStr}' saved successfully.";
            }
            else if (m_recType == RECTYPE_IMS)
            {
                return "IMS Data saved successfully.";
            }
            else if (m_recType == RECTYPE_GSTR9TABLE8A)
            {
                return "Table-8A of GSTR-9 saved successfully.";
            }
            else if (m_recType == RECTYPE_GSTR9)
            {
                return "GSTR-9 saved successfully.";
            }
            else if (m_recType == RECTYPE_GSTR4ANNUAL)
            {
                return "GSTR-4 Annual saved successfully.";
            }
            else if (m_recType == RECTYPE_TDSTCSCREDIT)
            {
                return $"'TDS & TCS Credit Received' of the month '{monthFullStr}' saved successfully.";
            }
            else if (m_recType == RECTYPE_GSTR1A)
            {
                return $"GSTR-1A of month '{monthFullStr}' saved successfully.";
            }
            else if (m_recType == RECTYPE_GSTR1)
            {
                if (m_quarterly)
                {
                    if (monthNo == 6)
                        return "GSTR-1 of Quarter 1 saved successfully.";
                    else if (monthNo == 9)
                        return "GSTR-1 of Quarter 2 saved successfully.";
                    else if (monthNo == 12)
                        return "GSTR-1 of Quarter 3 saved successfully.";
                    else if (monthNo == 3)
                        return "GSTR-1 of Quarter 4 saved successfully.";
                }
                return $"GSTR-1 of month '{monthFullStr}' saved successfully.";
            }
            else if (m_recType == RECTYPE_GSTR3B)
            {
                return $"GSTR-3B of month '{monthFullStr}' saved successfully.";
            }

            return $"GSTR-2A of month '{monthFullStr}' saved successfully.";
        }

        /// <summary>
        /// Parses a response from the code-3 route, reports errors and saves valid data. In order:
        /// status_cd 1 asks for an OTP and retries; status_cd 0 is turned into error text by the
        /// converter for the type; then the content must contain the expected sections. Only when
        /// no error text remains is the response saved with source 3 and the extracted section. The
        /// row is then updated, details are posted to GWS and m_downloaded is set true.
        /// </summary>
        private void download2AJSON(string responseStr, string retPeriod, int monthNo, bool gstr1Saving = false, bool gstr3BSaving = false, bool gstr2BSaving = false, bool imsSaving = false, bool tdsTcsSaving = false)
        {
            // monthNo is a calendar month, while SaveGSTReturnFiles takes the financial month.
            int finMonth = CommonFnc.Actual2FinMonth(monthNo, CompSettings.CurFY, 0);
            m_errMsg1 = "";
            string errStr = "";

            try
            {
                // Both quote styles of the status code are searched in the raw text, ignoring
                // case, before any JSON parsing.
                if (responseStr.IndexOf("'status_cd':'1'", StringComparison.OrdinalIgnoreCase) >= 0 ||
                    responseStr.IndexOf("\"status_cd\":\"1\"", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // A typed OTP that still gets status 1 is reported as wrong before the user is
                    // asked again.
                    if (m_otpEntered)
                    {
                        PopupService.Instance.FieldInvalidMsg("You have entered wrong OTP.Please enter the correct OTP to download JSON file.", "Incorrect OTP !!");
                    }
                    var (newOTP, entered) = PopupService.Instance.GetGSTR2AOTP(m_recType, OpenPopup, ClosePopup);
                    m_otp = newOTP;
                    if (entered)
                    {
                        m_otpEntered = true;
                        if (m_repAPIVersion == 1)
                            getGSTRetDetFromGWS(monthNo, 3, m_otp);
                        else
                            checkAuthourization(monthNo, m_otp);
                    }
                    else
                    {
                        m_otpEntered = false;
                        PopupService.Instance.FieldInvalidMsg($"You have not entered OTP. Therefore JSON Files cannot be downloaded.", "Invalid Data !!");
                        m_downloaded = false;
                        m_errMsg1 = $"You have not entered OTP.";
                    }
                    return;
                }

                // hasB2BSection is a plain substring test, so any occurrence of "B2B" in the text
                // counts.
                bool isInvalidTokenStatus0 = responseStr.IndexOf("'status_cd':'0'", StringComparison.OrdinalIgnoreCase) >= 0 ||
                                             responseStr.IndexOf("\"status_cd\":\"0\"", StringComparison.OrdinalIgnoreCase) >= 0;
                bool hasB2BSection = responseStr.IndexOf("B2B", StringComparison.OrdinalIgnoreCase) >= 0;

                // A status 0 response without a B2B section, other than GSTR-3B, always ends here.
                // The error is reported, or the re-authentication dialog opens for "Invalid
                // Session" after a typed OTP. If the converter returns no text, nothing is shown
                // and m_downloaded is left unchanged.
                if (isInvalidTokenStatus0 && !hasB2BSection && !gstr3BSaving)
                {
                    if (gstr2BSaving)
                        errStr = convertJsonStrToErr4GSTR2B(responseStr);
                    else
                        errStr = convertJsonStrToErr(responseStr, gstr1Saving);

                    if (m_otpEntered && errStr.IndexOf("Invalid Session", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        invalidSessionReAuth_Webtel(monthNo);
                    }
                    else if (!string.IsNullOrWhiteSpace(errStr))
                    {
                        PopupService.Instance.FieldInvalidMsg(errStr, "Invalid Data !!");
                        m_downloaded = false;
                        m_errMsg = errStr;
                    }
                    return;
                }
                else if (isInvalidTokenStatus0 && gstr3BSaving)
                {
                    // GSTR-3B with status 0 never reaches the save. If RETSUM mentions an error,
                    // the converter always yields text and it is reported. Without RETSUM, a blank
                    // converter result is replaced by a generic retry message.
                    if (responseStr.IndexOf("RETSUM", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        errStr = convertJsonStrToErr4GSTR3B(responseStr);
                        if (!string.IsNullOrWhiteSpace(errStr))
                        {
                            PopupService.Instance.FieldInvalidMsg(errStr + " for the month '" + getFullMonthStr(monthNo, CompSettings.DateType) + "'.", "Invalid Data !!");
                            m_downloaded = false;
                            m_errMsg = errStr;
                        }
                    }
                    else
                    {
                        errStr = convertJsonStrToErr4GSTR3B(responseStr);
                        if (m_otpEntered && errStr != null && errStr.IndexOf("Invalid Session", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            invalidSessionReAuth_Webtel(monthNo);
                        }
                        else if (!string.IsNullOrWhiteSpace(errStr))
                        {
                            PopupService.Instance.FieldInvalidMsg(errStr, "Invalid Data !!");
                            m_downloaded = false;
                            m_errMsg = errStr;
                        }

                        if (string.IsNullOrWhiteSpace(errStr))
                        {
                            errStr = $"GSTR-3B file for the month'{getFullMonthStr(monthNo, CompSettings.DateType)} seems to be invalid, Kindly Re-try after some time.";
                            PopupService.Instance.FieldInvalidMsg(errStr, "Invalid Data !!");
                            m_downloaded = false;
                            m_errMsg = errStr;
                        }
                    }
                    return;
                }
                else if (isInvalidTokenStatus0 && !gstr3BSaving && !gstr2BSaving && !imsSaving)
                {
                    // Status 0 with a B2B section, for GSTR-1, 2A, 4A and similar types.
                    // convertJsonStrToErr keeps only a few known messages; if it keeps none,
                    // GSTFunc.getErrStrFromGSTR1JSON is tried next. If neither yields text, the
                    // save goes ahead.
                    errStr = convertJsonStrToErr(responseStr, gstr1Saving);
                    if (string.IsNullOrWhiteSpace(errStr))
                    {
                        errStr = GSTFunc.getErrStrFromGSTR1JSON(responseStr, m_recType);
                    }
                    if (!string.IsNullOrWhiteSpace(errStr))
                    {
                        PopupService.Instance.FieldInvalidMsg(errStr + " for the month '" + getFullMonthStr(monthNo, CompSettings.DateType) + "'.", "Invalid Data !!");
                        m_downloaded = false;
                        m_errMsg = errStr;
                        return;
                    }
                }
                else if (responseStr.IndexOf("docdata", StringComparison.OrdinalIgnoreCase) >= 0 && gstr2BSaving)
                {
                    // For GSTR-2B data with docdata, the converter stores the GET2B section in
                    // m_b2bStr and normally returns no error.
                    errStr = convertJsonStrToErr4GSTR2B(responseStr);
                    if (!string.IsNullOrWhiteSpace(errStr))
                    {
                        PopupService.Instance.FieldInvalidMsg(errStr + " for the month '" + getFullMonthStr(monthNo, CompSettings.DateType) + "'.", "Invalid Data !!");
                        m_downloaded = false;
                        m_errMsg = errStr;
                        return;
                    }
                }

                bool containsCDN = responseStr.IndexOf("CDN", StringComparison.OrdinalIgnoreCase) >= 0;
                bool containsDocData = responseStr.IndexOf("docdata", StringComparison.OrdinalIgnoreCase) >= 0;

                // Content check for GSTR-1, 2A, 4A and the remaining types: a response with
                // neither "B2B" nor "CDN" is treated as an incomplete download, and the user is
                // asked to retry. The specially flagged types skip this test.
                if (!hasB2BSection && !containsCDN && string.IsNullOrWhiteSpace(errStr) && !gstr3BSaving && !gstr2BSaving && !imsSaving && !tdsTcsSaving)
                {
                    if (gstr1Saving)
                    {
                        errStr = $"GSTR-1 file for the month'{getFullMonthStr(monthNo, CompSettings.DateType)} seems to be invalid, Kindly Re-try after some time.";
                    }
                    else if (m_recType == RECTYPE_GSTR4A)
                    {
                        errStr = $"GSTR-4A file for the month'{getFullMonthStr(monthNo, CompSettings.DateType)} seems to be invalid, Kindly Re-try after some time.";
                    }
                    else
                    {
                        errStr = $"GSTR-2A file for the month'{getFullMonthStr(monthNo, CompSettings.DateType)} seems to be invalid, Kindly Re-try after some time.";
                    }
                    PopupService.Instance.FieldInvalidMsg(errStr, "Invalid Data !!");
                    m_downloaded = false;
                    m_errMsg = errStr;
                    return;
                }
                else if (!containsDocData && string.IsNullOrWhiteSpace(errStr) && gstr2BSaving)
                {
                    // GSTR-2B data must contain docdata, otherwise the user is asked to retry.
                    errStr = $"GSTR-2B file for the month'{getFullMonthStr(monthNo, CompSettings.DateType)} seems to be invalid, Kindly Re-try after some time.";
                    PopupService.Instance.FieldInvalidMsg(errStr, "Invalid Data !!");
                    m_downloaded = false;
                    m_errMsg = errStr;
                    return;
                }

                if (string.IsNullOrWhiteSpace(errStr))
                {
                    bool isSavedSuccess = false;
                    double taxableAmt = 0, taxAmt = 0;
                    try
                    {
                        // The raw response is saved with source code 3 together with m_b2bStr. The
                        // result array holds success at 0, taxable amount at 1 and tax amount at
                        // 2, and the amounts are forwarded to saveDetailsInGWS.
                        var saveResult = BusyObj.fi1.SaveGSTReturnFiles(
                            new object[] { finMonth }, new object[] { responseStr },
                            m_recType, true, m_quarterly, 3, m_b2bStr);
                        isSavedSuccess = Convert.ToBoolean(saveResult[0]);
                        taxableAmt = Convert.ToDouble(saveResult[1]);
                        taxAmt = Convert.ToDouble(saveResult[2]);
                    }
                    catch (Exception ex)
                    {
                        m_downloaded = false;
                        m_errMsg = ex.Message;
                        PopupService.Instance.FieldInvalidMsg(ex.Message, "Invalid Data !!");
                    }

                    if (isSavedSuccess)
                    {
                        updateStatusAndDate(monthNo);
                        // Not awaited: the GWS post continues while the success message shows, and
                        // saveDetailsInGWS swallows its errors.
                        _ = saveDetailsInGWS(retPeriod, 3, responseStr, taxableAmt, taxAmt);
                        if (!m_downloadAll)
                        {
                            PopupService.Instance.ShowMessageWithResultSync(
                                MessageBoxType.Success, "Saved !!",
                                getAutoSaveSuccessMsg(monthNo), "OK", "");
                        }
                        m_downloaded = true;
                    }
                }
            }
            catch (Exception ex)
            {
                m_downloaded = false;
                m_errMsg = ex.Message;
            }
        }

        /// <summary>
        /// Code-4 counterpart of download2AJSON. For GSTR-2A, the text "No document found for the
        /// provided Inputs" is not treated as an error, and such a response is saved like any
        /// other. Any other status 0 response returns after reporting its error or opening the
        /// session dialog, with !m_otpEntered as the first-attempt flag. GSTR-2B data must contain
        /// docdata, and the save uses source 4.
        /// </summary>
        private void download2AJSONWithGSTCafe(string responseStr, string retPeriod, int monthNo, bool gstr1Saving = false, bool gstr3BSaving = false, bool gstr2BSaving = false, bool imsSaving = false, bool tdsTcsSaving = false)
        {
            int finMonth = CommonFnc.Actual2FinMonth(monthNo, CompSettings.CurFY, 0);
            m_errMsg1 = "";
            string errStr = "";

            try
            {
                bool noDocForGetGSTR2A = false;
                if (m_recType == RECTYPE_GSTR2A &&
                    responseStr.IndexOf("No document found for the provided Inputs", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    noDocForGetGSTR2A = true;
                }

                bool isInvalidTokenStatus0 = responseStr.IndexOf("'status_cd':'0'", StringComparison.OrdinalIgnoreCase) >= 0 ||
                                             responseStr.IndexOf("\"status_cd\":\"0\"", StringComparison.OrdinalIgnoreCase) >= 0;

                if (isInvalidTokenStatus0 && !noDocForGetGSTR2A)
                {
                    errStr = convertJsonStrToErr(responseStr, gstr1Saving);
                    // GSTFunc.ifErrorReceived4OTPFromGSTCafe decides whether the error calls for
                    // an OTP; if so, the session dialog takes over and its own retry performs the
                    // download.
                    if (GSTFunc.ifErrorReceived4OTPFromGSTCafe(errStr))
                    {
                        invalidSessionReAuth_GSTCafe(monthNo, retPeriod, !m_otpEntered, errStr);
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(errStr))
                        {
                            PopupService.Instance.FieldInvalidMsg(errStr, "Invalid Data !!");
                        }
                        m_downloaded = false;
                        m_errMsg = errStr;
                    }
                    return;
                }
                else if (isInvalidTokenStatus0 && !gstr3BSaving && !gstr2BSaving && !noDocForGetGSTR2A && !imsSaving)
                {
                    errStr = convertJsonStrToErr(responseStr, gstr1Saving);
                    if (!string.IsNullOrWhiteSpace(errStr))
                    {
                        PopupService.Instance.FieldInvalidMsg(errStr + " for the month '" + getFullMonthStr(monthNo, CompSettings.DateType) + "'.", "Invalid Data !!");
                        m_downloaded = false;
                        m_errMsg = errStr;
                        return;
                    }
                }

                bool containsDocData = responseStr.IndexOf("docdata", StringComparison.OrdinalIgnoreCase) >= 0;
                if (!containsDocData && string.IsNullOrWhiteSpace(errStr) && gstr2BSaving)
                {
                    errStr = $"GSTR-2B file for the month'{getFullMonthStr(monthNo, CompSettings.DateType)} seems to be invalid, Kindly Re-try after some time.";
                    PopupService.Instance.FieldInvalidMsg(errStr, "Invalid Data !!");
                    m_downloaded = false;
                    m_errMsg = errStr;
                    return;
                }

                if (string.IsNullOrWhiteSpace(errStr))
                {
                    bool isSavedSuccess = false;
                    double taxableAmt = 0, taxAmt = 0;
                    try
                    {
                        var saveResult = BusyObj.fi1.SaveGSTReturnFiles(
                            new object[] { finMonth }, new object[] { responseStr },
                            m_recType, true, m_quarterly, 4, m_b2bStr);
                        isSavedSuccess = Convert.ToBoolean(saveResult[0]);
                        taxableAmt = Convert.ToDouble(saveResult[1]);
                        taxAmt = Convert.ToDouble(saveResult[2]);
                    }
                    catch (Exception ex)
                    {
                        m_downloaded = false;
                        m_errMsg = ex.Message;
                        PopupService.Instance.FieldInvalidMsg(ex.Message, "Invalid Data !!");
                    }

                    if (isSavedSuccess)
                    {
                        updateStatusAndDate(monthNo);
                        _ = saveDetailsInGWS(retPeriod, 4, responseStr, taxableAmt, taxAmt);
                        if (!m_downloadAll)
                        {
                            PopupService.Instance.ShowMessageWithResultSync(
                                MessageBoxType.Success, "Saved !!",
                                getAutoSaveSuccessMsg(monthNo), "OK", "");
                        }
                        m_downloaded = true;
                    }
                }
            }
            catch (Exception ex)
            {
                m_downloaded = false;
                m_errMsg = ex.Message;
            }
        }

        /// <summary>
        /// Extracts a user-facing error from a status 0 response. With a B2B section, the section
        /// text is kept in m_b2bStr and its error.message is filtered. For non-GSTR-1 only the
        /// too-many-invoices message (reworded) or "Invalid Return Period" survive; for GSTR-1 only
        /// the not-authorised message survives; anything else becomes blank. Without B2B it reads
        /// GSTR98A.error.message or a top-level error.message. Any parse failure gives an empty
        /// string.
        /// </summary>
        private string convertJsonStrToErr(string jsonStr, bool gstr1Saving = false)
        {
            if (string.IsNullOrWhiteSpace(jsonStr)) return "";
            string errStr = "";
            string b2bTooManyInvoicesErr = "Section B2B contains large number of invoices and this api call is not supported for large number of invoices.";

            try
            {
                if (jsonStr.IndexOf("B2B", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    var jobj = JObject.Parse(jsonStr);
                    string b2bStr = jobj["B2B"]?.ToString() ?? "";
                    b2bStr = b2bStr.Replace("\n", "").Replace("\r", "");
                    // Stored even when no error follows, because the save call later passes
                    // m_b2bStr on.
                    m_b2bStr = b2bStr;

                    if (b2bStr.IndexOf("error", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        try
                        {
                            errStr = JToken.Parse(b2bStr)?["error"]?["message"]?.ToString() ?? "";
                        }
                        catch { errStr = ""; }

                        if (!gstr1Saving)
                        {
                            if (string.Equals(b2bTooManyInvoicesErr, errStr, StringComparison.OrdinalIgnoreCase))
                            {
                                errStr = "Section B2B has too many invoices to process in one request. Please visit the portal to review and reconcile them individually";
                            }
                            else if (!string.Equals("Invalid Return Period", errStr, StringComparison.OrdinalIgnoreCase))
                            {
                                errStr = "";
                            }
                        }
                        else
                        {
                            if (!string.Equals("You are not authorized to access GSTR1 for this return period", errStr, StringComparison.OrdinalIgnoreCase))
                            {
                                errStr = "";
                            }
                        }
                    }
                }
                else
                {
                    if (jsonStr.IndexOf("GSTR98A", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        var jobj = JObject.Parse(jsonStr);
                        string gstr98AStr = jobj["GSTR98A"]?.ToString() ?? "";
                        gstr98AStr = gstr98AStr.Replace("\n", "").Replace("\r", "");
                        try
                        {
                            errStr = JToken.Parse(gstr98AStr)?["error"]?["message"]?.ToString() ?? "";
                        }
                        catch { errStr = ""; }
                    }
                    else
                    {
                        try
                        {
                            errStr = JObject.Parse(jsonStr)?["error"]?["message"]?.ToString() ?? "";
                        }
                        catch { errStr = ""; }
                    }
                }
            }
            catch
            {
                errStr = "";
            }
            return errStr;
        }

        /// <summary>
        /// GSTR-2B version. A response with docdata only stores its GET2B section in m_b2bStr and
        /// reports no error. Otherwise the message comes from GET2B.error.message or a top-level
        /// error.message, and parse failures give an empty string.
        /// </summary>
        private string convertJsonStrToErr4GSTR2B(string jsonStr)
        {
            if (string.IsNullOrWhiteSpace(jsonStr)) return "";
            string errStr = "";

            try
            {
                if (jsonStr.IndexOf("docdata", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    var jobj = JObject.Parse(jsonStr);
                    string b2bStr = jobj["GET2B"]?.ToString() ?? "";
                    b2bStr = b2bStr.Replace("\n", "").Replace("\r", "");
                    m_b2bStr = b2bStr;
                }
                else
                {
                    var jobj = JObject.Parse(jsonStr);
                    if (jsonStr.IndexOf("GET2B", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        string get2bStr = jobj["GET2B"]?.ToString() ?? "";
                        try
                        {
                            errStr = JToken.Parse(get2bStr)?["error"]?["message"]?.ToString() ?? "";
                        }
                        catch { errStr = ""; }
                    }
                    else
                    {
                        errStr = jobj["error"]?["message"]?.ToString() ?? "";
                    }
                }
            }
            catch
            {
                errStr = "";
            }
            return errStr;
        }

        /// <summary>
        /// GSTR-3B version. With a RETSUM section, its text goes to m_b2bStr; if it mentions an
        /// error, the result is the message when it contains "No data found", or else a fixed
        /// not-applicable text, so an error there never yields blank. Without RETSUM the top-level
        /// error.message is used.
        /// </summary>
        private string convertJsonStrToErr4GSTR3B(string jsonStr)
        {
            if (string.IsNullOrWhiteSpace(jsonStr)) return "";
            string errStr = "";

            try
            {
                if (jsonStr.IndexOf("RETSUM", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    var jobj = JObject.Parse(jsonStr);
                    string retSumStr = jobj["RETSUM"]?.ToString() ?? "";
                    retSumStr = retSumStr.Replace("\n", "").Replace("\r", "");
                    m_b2bStr = retSumStr;
                    if (retSumStr.IndexOf("error", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        try
                        {
                            errStr = JToken.Parse(retSumStr)?["error"]?["message"]?.ToString() ?? "";
                        }
                        catch { errStr = ""; }
                        if (errStr.IndexOf("No data found", StringComparison.OrdinalIgnoreCase) < 0)
                        {
                            errStr = "";
                        }

                        if (string.IsNullOrWhiteSpace(errStr))
                        {
                            errStr = "GSTR3B form is not applicable for given return period";
                        }
                    }
                }
                else
                {
                    try
                    {
                        errStr = JObject.Parse(jsonStr)?["error"]?["message"]?.ToString() ?? "";
                    }
                    catch { errStr = ""; }
                }
            }
            catch
            {
                errStr = "";
            }
            return errStr;
        }

        /// <summary>
        /// Financial quarter of a date, counted from April: months 4 to 6 give 1, 7 to 9 give 2, 10
        /// to 12 give 3, and 1 to 3 give 4.
        /// </summary>
        private int getQuarterNo(DateTime date)
        {
            int month = date.Month;
            if (month >= 4 && month <= 6) return 1;
            else if (month >= 7 && month <= 9) return 2;
            else if (month >= 10 && month <= 12) return 3;
            else return 4;
        }

        private void getFinQuarterStartDateEndDate(int finQuarter, out DateTime startDate, out DateTime endDate)
        {
            CommonFnc.GetQuarterStartDateEndDate(finQuarter, CompSettings.CurFY, out startDate, out endDate);
        }

        public async void downloadDataInBackGround()
        {
            // Starts the download for row index 0, the first month row, with the same checks and
            // messages as a click; annual types ignore the index and request MonthOfMar.
            await cmdDownload_ClickAsync(0);
        }

        private void cmdSave_Click(object? parameter)
        {
            saveRec();
        }

        private void cmdQuit_Click(object? parameter)
        {
            // Closing is refused while m_processing is set, so the screen stays open during a
            // download, batch or removal.
            if (!m_processing) CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private void backCmdExecute(object? obj)
        {
            if (!m_processing) CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        public void handleKeyDown(int keyCode)
        {
            // F2 saves only in manual mode and does nothing in auto mode; Esc closes only when
            // idle, like Quit.
            if (keyCode == 113) // F2
            {
                if (m_mode == MODE_MANUAL)
                {
                    saveRec();
                }
            }
            else if (keyCode == 27 && !m_processing) // Esc
            {
                CloseRequested?.Invoke(this, EventArgs.Empty);
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// CallerMemberName would fill in the name when called from a property setter, but every
        /// caller here passes it explicitly with nameof.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
