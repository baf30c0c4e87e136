/*
 * Backs a WPF screen that downloads GST returns (GSTR-1, GSTR-2A, GSTR-2B and GSTR-3B) month by
 * month for the company's financial year, saves them through the back-end objects, and shows a
 * four-by-twelve grid of what is already stored. A run walks each ticked return and month and
 * skips cells already stored. For each remaining cell it checks the internet, tries a stored copy
 * through GWSService, and otherwise asks whether the return is filed and fetches it through a GSP.
 * The JSON reply is then classified and either saved or written to an error log. OTP prompts and
 * session retries re-enter the fetch and save methods recursively. Run state lives in shared m_
 * fields: downloadReturn resets them before each cell, and the loop reads them back afterwards to
 * decide whether to go on. The same download entry point also performs bulk deletion when the
 * delete flag is set first.
 */
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Newtonsoft.Json.Linq;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Implements INotifyPropertyChanged by hand. Most properties raise through SetProperty, but
    /// the month arrays are raised by explicit property name because several methods write the
    /// backing arrays directly.
    /// </summary>
    public class frmDownloadGSTReturnsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Cell states kept in m_status. 0 means nothing stored, 1 means stored (loaded at start or
        /// saved in this session), and 2 means re-downloaded from a status-cell click. Batch runs
        /// skip every cell whose state is not 0.
        /// </summary>
        private const int STATUS_NOT_EXIST = 0;
        private const int STATUS_SAVED = 1;
        private const int STATUS_CHANGED = 2;

        /// <summary>
        /// Parallel arrays, where index r is both the grid row and the position of the report code.
        /// Row 0 is GSTR-1 with 136, row 1 GSTR-2A with 135, row 2 GSTR-2B with 143 and row 3
        /// GSTR-3B with 138, matching getReturnName. The selected-return arrays built in
        /// downloadClick and deleteAllReturns follow the same order, so reordering one array breaks
        /// the others.
        /// </summary>
        private static readonly int[] REPORT_TYPES = { 136, 135, 143, 138 };
        private static readonly string[] REPORT_NAMES = { "GSTR-1", "GSTR-2A", "GSTR-2B", "GSTR-3B" };

        // Error strings that indicate an invalid or expired GST CAFE session
        private static readonly string[] GSTCAFE_OTP_ERROR_STRINGS =
        {
            "API Authorization Failed",
            "Auth token not present",
            "AuthToken Invalid",
            "AuthToken is invalid",
            "Invalid Auth token",
            "Invalid Session",
            "Invalid Auth token or username",
            "Missing Mandatory Params",
            "Unauthorized User",
            "Either auth-token or username is invalid.",
            "Auth token is null/empty",
            "Not a valid GSP",
            "Invalid Authentication Token",
            "API Authentication Failed"
        };

        // ═══════ Service deps ═══════
        private IGSTRepository gstRepository;
        /// <summary>
        /// Created directly in the constructor, unlike the repository, so it is never null. Every
        /// portal, stored-copy and OTP call below goes through it.
        /// </summary>
        private GWSService gwsService;

        // ═══════ State ═══════
        private int[,] m_status = new int[4, 12];
        /// <summary>
        /// Indexed [report row, display month] like m_status, which holds the STATUS_ values. It
        /// keeps the stored date for cells loaded from the repository or saved in this session.
        /// </summary>
        private DateTime[,] m_date = new DateTime[4, 12];
        private DateTime m_serverDate;
        private bool _processRunning;
        /// <summary>
        /// Wraps the running flag so that every change re-queries DownloadCommand. The Download
        /// button and the F2 path are therefore disabled during a run, because HandleKeyDown checks
        /// CanExecute. quitClick also clears this flag, and the download loop reads that as an
        /// abort request.
        /// </summary>
        private bool m_processRunning
        {
            get => _processRunning;
            set
            {
                if (_processRunning == value) return;
                _processRunning = value;
                (DownloadCommand as RelayCommand)?.RaiseCanExecuteChanged();
            }
        }
        /// <summary>
        /// Set true only when saveReturnFromJson saves a return, and reset per cell. downloadClick
        /// uses it together with m_processing to decide on the success message and log, and
        /// reDownloadStatusCell uses it to relabel the cell.
        /// </summary>
        private bool m_downloaded;
        /// <summary>
        /// True while downloadReturn works on a cell, and cleared on fetch failures and by quit.
        /// After each cell the loop ends the whole run when it is false, so one failed fetch also
        /// stops the remaining months.
        /// </summary>
        private bool m_processing;
        /// <summary>
        /// Cleared when the user declines or cancels an OTP prompt. The loop then ends the run
        /// instead of prompting again for every remaining month.
        /// </summary>
        private bool m_ifUserSessionExists;
        /// <summary>
        /// Records whether an OTP has been supplied. With it set, a repeated status_cd 1 reply is
        /// reported as a wrong OTP. For provider code 3, an 'Invalid Session' message counts as an
        /// OTP error only when this is set.
        /// </summary>
        private bool m_otpEntered;
        /// <summary>
        /// Last OTP typed, kept across cells so later months reuse it. It is sent as empty when
        /// null or after the 'Regenerate OTP' choice for provider code 3.
        /// </summary>
        private string m_otp;
        /// <summary>
        /// Section text stored by the convertJsonStrToErr helpers as a side effect and passed into
        /// SaveGSTReturnFiles. Those helpers must therefore run before the save step. It is reset
        /// to empty at the start of each cell.
        /// </summary>
        private string m_b2bStr;
        /// <summary>
        /// Message from the filed check or the server, shown or logged by downloadReturn.
        /// </summary>
        private string m_errMsg;
        /// <summary>
        /// Reset per cell. The value 5, returned by the stored-copy lookup, stops downloadReturn
        /// and ends the run in downloadClick.
        /// </summary>
        private int m_errorCode;
        /// <summary>
        /// Switches downloadClick into its delete branch. deleteAllReturnsClick sets it just before
        /// the call, and that branch clears it at its end.
        /// </summary>
        private bool m_deleteAllReturn;
        /// <summary>
        /// Set whenever a cell becomes stored. deleteAllReturnsClick recomputes it from m_status
        /// before deciding there is nothing to delete.
        /// </summary>
        private bool m_checkIfRetnExists;
        /// <summary>
        /// True only while a copy found by checkIfGSTReturnExistsInGWS is being saved. It keeps
        /// saveReturnFromJson from uploading that same data back.
        /// </summary>
        private bool m_savingDataFromGWS;
        /// <summary>
        /// Result of the filed check for the current cell. A save uploads the reply through
        /// saveGSTReturnDetInGWS only when this is true.
        /// </summary>
        private bool m_returnIsFiled;
        /// <summary>
        /// Running progress for one cell, reset to 0 per cell in downloadClick and raised in steps
        /// of 25. Several displayed values add a further offset without storing it.
        /// </summary>
        private double m_dblPercent;
        /// <summary>
        /// Return name whose header was last written to the error log. A new header is written only
        /// when the name changes, which groups consecutive months of one return.
        /// </summary>
        private string m_lastReportName;
        /// <summary>
        /// Log path filled in by the log helpers. logLinkClick opens it only when it is set and the
        /// file exists.
        /// </summary>
        private string m_logFilePath;

        // ═══════ Popup Overlay ═══════
        private bool _isPopupOverlayOpen;
        private object _currentPopupPage;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        /// <summary>
        /// Returns true only when the value actually changed. The GSTR setters rely on this to
        /// resync the select-all box only on real changes.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(storage, value)) return false;
            storage = value; OnPropertyChanged(propertyName); return true;
        }

        public bool IsPopupOverlayOpen
        {
            get => _isPopupOverlayOpen;
            set { _isPopupOverlayOpen = value; OnPropertyChanged(); }
        }
        public object CurrentPopupPage
        {
            get => _currentPopupPage;
            set { _currentPopupPage = value; OnPropertyChanged(); }
        }
        /// <summary>
        /// These two are handed to PopupService.GetGSTR2AOTP as the show and hide callbacks for its
        /// page, so the OTP prompt uses this screen's overlay properties.
        /// </summary>
        public void OpenPopup(Page page) { CurrentPopupPage = page; IsPopupOverlayOpen = true; }
        public void ClosePopup() { IsPopupOverlayOpen = false; CurrentPopupPage = null; }

        // ═══════ Top Bar ═══════
        public System.Collections.ObjectModel.ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // ═══════ GSTIN header ═══════
        private string _gstinHeader;
        public string GSTINHeader
        {
            get => _gstinHeader;
            set => SetProperty(ref _gstinHeader, value);
        }

        // ═══════ BLS text ═══════
        private string _blsText;
        public string BLSText
        {
            get => _blsText;
            set => SetProperty(ref _blsText, value);
        }

        // ═══════ Month checkboxes ═══════
        // Months: Apr(0), May(1), Jun(2), Jul(3), Aug(4), Sep(5), Oct(6), Nov(7), Dec(8), Jan(9), Feb(10), Mar(11)
        private bool[] _monthSelected = new bool[12];
        /// <summary>
        /// Both arrays use display index 0 to 11 for April to March. The calendar month is i+4 up
        /// to index 8 and i−8 after it: index 8 gives 12 and index 9 gives 1.
        /// </summary>
        private bool[] _monthEnabled = new bool[12];

        /// <summary>
        /// Unlike the GSTR setters, these always raise and resync, even when the value is
        /// unchanged.
        /// </summary>
        public bool AprSelected { get => _monthSelected[0]; set { _monthSelected[0] = value; OnPropertyChanged(); syncDownloadAllSelected(); } }
        public bool MaySelected { get => _monthSelected[1]; set { _monthSelected[1] = value; OnPropertyChanged(); syncDownloadAllSelected(); } }
        public bool JunSelected { get => _monthSelected[2]; set { _monthSelected[2] = value; OnPropertyChanged(); syncDownloadAllSelected(); } }
        public bool JulSelected { get => _monthSelected[3]; set { _monthSelected[3] = value; OnPropertyChanged(); syncDownloadAllSelected(); } }
        public bool AugSelected { get => _monthSelected[4]; set { _monthSelected[4] = value; OnPropertyChanged(); syncDownloadAllSelected(); } }
        public bool SeptSelected { get => _monthSelected[5]; set { _monthSelected[5] = value; OnPropertyChanged(); syncDownloadAllSelected(); } }
        public bool OctSelected { get => _monthSelected[6]; set { _monthSelected[6] = value; OnPropertyChanged(); syncDownloadAllSelected(); } }
        public bool NovSelected { get => _monthSelected[7]; set { _monthSelected[7] = value; OnPropertyChanged(); syncDownloadAllSelected(); } }
        public bool DecSelected { get => _monthSelected[8]; set { _monthSelected[8] = value; OnPropertyChanged(); syncDownloadAllSelected(); } }
        public bool JanSelected { get => _monthSelected[9]; set { _monthSelected[9] = value; OnPropertyChanged(); syncDownloadAllSelected(); } }
        public bool FebSelected { get => _monthSelected[10]; set { _monthSelected[10] = value; OnPropertyChanged(); syncDownloadAllSelected(); } }
        public bool MarSelected { get => _monthSelected[11]; set { _monthSelected[11] = value; OnPropertyChanged(); syncDownloadAllSelected(); } }

        /// <summary>
        /// Enabled flags are computed only by setCheckboxesForMonth, and selectEnabledMonths copies
        /// them into the selection.
        /// </summary>
        public bool AprEnabled { get => _monthEnabled[0]; set { _monthEnabled[0] = value; OnPropertyChanged(); } }
        public bool MayEnabled { get => _monthEnabled[1]; set { _monthEnabled[1] = value; OnPropertyChanged(); } }
        public bool JunEnabled { get => _monthEnabled[2]; set { _monthEnabled[2] = value; OnPropertyChanged(); } }
        public bool JulEnabled { get => _monthEnabled[3]; set { _monthEnabled[3] = value; OnPropertyChanged(); } }
        public bool AugEnabled { get => _monthEnabled[4]; set { _monthEnabled[4] = value; OnPropertyChanged(); } }
        public bool SeptEnabled { get => _monthEnabled[5]; set { _monthEnabled[5] = value; OnPropertyChanged(); } }
        public bool OctEnabled { get => _monthEnabled[6]; set { _monthEnabled[6] = value; OnPropertyChanged(); } }
        public bool NovEnabled { get => _monthEnabled[7]; set { _monthEnabled[7] = value; OnPropertyChanged(); } }
        public bool DecEnabled { get => _monthEnabled[8]; set { _monthEnabled[8] = value; OnPropertyChanged(); } }
        public bool JanEnabled { get => _monthEnabled[9]; set { _monthEnabled[9] = value; OnPropertyChanged(); } }
        public bool FebEnabled { get => _monthEnabled[10]; set { _monthEnabled[10] = value; OnPropertyChanged(); } }
        public bool MarEnabled { get => _monthEnabled[11]; set { _monthEnabled[11] = value; OnPropertyChanged(); } }

        // ═══════ GSTR type checkboxes ═══════
        private bool _gstr1Selected;
        private bool _gstr2ASelected;
        private bool _gstr2BSelected;
        private bool _gstr3BSelected;

        public bool GSTR1Selected
        {
            get => _gstr1Selected;
            set { if (SetProperty(ref _gstr1Selected, value)) syncDownloadAllSelected(); }
        }
        public bool GSTR2ASelected
        {
            get => _gstr2ASelected;
            set { if (SetProperty(ref _gstr2ASelected, value)) syncDownloadAllSelected(); }
        }
        public bool GSTR2BSelected
        {
            get => _gstr2BSelected;
            set { if (SetProperty(ref _gstr2BSelected, value)) syncDownloadAllSelected(); }
        }

        public bool GSTR3BSelected
        {
            get => _gstr3BSelected;
            set { if (SetProperty(ref _gstr3BSelected, value)) syncDownloadAllSelected(); }
        }

        private bool _downloadAllSelected;
        private bool _isUpdatingAll;

        /// <summary>
        /// Checking this selects every enabled month and all four returns, and unchecking clears
        /// everything. _isUpdatingAll is held during the bulk update because selectAllGSTRTypes
        /// goes through the GSTR setters, which call syncDownloadAllSelected. Without the guard,
        /// setting GSTR1Selected while the other three are still false would recompute false and
        /// overwrite the value just set.
        /// </summary>
        public bool DownloadAllSelected
        {
            get => _downloadAllSelected;
            set
            {
                if (SetProperty(ref _downloadAllSelected, value))
                {
                    _isUpdatingAll = true;
                    try
                    {
                        if (value)
                        {
                            selectEnabledMonths();
                            selectAllGSTRTypes();
                        }
                        else
                        {
                            clearAll();
                        }
                    }
                    finally
                    {
                        _isUpdatingAll = false;
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes the select-all flag from the individual boxes and writes the backing field
        /// directly, so the setter's bulk select or clear does not run again. Disabled months are
        /// ignored. For example, with only April to July enabled, ticking those four months and all
        /// four returns gives true.
        /// </summary>
        private void syncDownloadAllSelected()
        {
            if (_isUpdatingAll) return;

            // Check if ALL enabled months are selected
            bool anyEnabled = false;
            bool allEnabledSelected = true;
            for (int i = 0; i < 12; i++)
            {
                if (_monthEnabled[i])
                {
                    anyEnabled = true;
                    if (!_monthSelected[i])
                    {
                        allEnabledSelected = false;
                        break;
                    }
                }
            }

            // Check if ALL 4 GSTR types are selected
            bool allReturnsSelected = _gstr1Selected && _gstr2ASelected && _gstr2BSelected && _gstr3BSelected;

            // If no month is enabled, for instance when the company year lies after the current
            // one, the flag stays false.
            bool newValue = anyEnabled && allEnabledSelected && allReturnsSelected;
            if (_downloadAllSelected != newValue)
            {
                _downloadAllSelected = newValue;
                OnPropertyChanged("DownloadAllSelected");
            }
        }

        // ═══════ Status grid ═══════
        public System.Collections.ObjectModel.ObservableCollection<GSTRStatusRow> StatusRows { get; set; }

        // ═══════ Progress ═══════
        private double _progressValue;
        public double ProgressValue { get => _progressValue; set => SetProperty(ref _progressValue, value); }

        private string _progressText;
        public string ProgressText { get => _progressText; set => SetProperty(ref _progressText, value); }

        private Visibility _progressVisibility = Visibility.Collapsed;
        public Visibility ProgressVisibility { get => _progressVisibility; set => SetProperty(ref _progressVisibility, value); }

        private Visibility _logLinkVisibility = Visibility.Collapsed;
        public Visibility LogLinkVisibility { get => _logLinkVisibility; set => SetProperty(ref _logLinkVisibility, value); }

        private bool _isNotDownloading = true;
        public bool IsNotDownloading { get => _isNotDownloading; set => SetProperty(ref _isNotDownloading, value); }

        // ═══════ Commands ═══════
        public ICommand DownloadCommand { get; set; }
        public ICommand QuitCommand { get; set; }
        public ICommand DeleteAllReturnsCommand { get; set; }
        public ICommand LogLinkCommand { get; set; }
        public ICommand StatusClickCommand { get; set; }

        // ═══════ Constructor ═══════
        public frmDownloadGSTReturnsViewModel()
        {
            // Read once from the local clock. It decides which months are enabled and is the date
            // stamped on cells saved in this session.
            m_serverDate = DateTime.Now;

            // Resolve repositories via ServiceRegistry (Repository Factory Pattern)
            if (ServiceRegistry.IsRegistered<IGSTRepository>())
                gstRepository = ServiceRegistry.Resolve<IGSTRepository>();

            gwsService = new GWSService();

            // The order matters here. The grid must exist before loadVars writes into its cells,
            // and m_serverDate must be set before setCheckboxesForMonth reads it. Without a
            // registered repository, loadVars and deleteAllReturns do nothing and the grid starts
            // empty.
            initializeTopMenu();
            initializeCommands();
            initializeStatusGrid();
            setGSTINHeader();
            setBLSText();
            setCheckboxesForMonth();
            loadVars();

            m_deleteAllReturn = false;
            m_checkIfRetnExists = false;
            m_logFilePath = "";
            LogLinkVisibility = Visibility.Collapsed;
            ProgressText = "F2 => Download  Esc => Quit";
        }

        // ═══════ Top Bar ═══════
        private void initializeTopMenu()
        {
            TopMenu = new System.Collections.ObjectModel.ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Save GST Returns",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };
        }

        /// <summary>
        /// Ignored while a run is active, so back navigation cannot leave mid-download. quitClick
        /// offers the abort path instead.
        /// </summary>
        private void backCommandExecute(object obj)
        {
            if (m_processRunning) return;
            NavigationService.Instance.GoBack();
        }

        // ═══════ Commands ═══════
        private void initializeCommands()
        {
            // The async lambdas run as fire-and-forget calls, and the UI keeps handling input
            // while downloadClick awaits. That is how Esc or Quit can clear m_processRunning in
            // the middle of a run.
            DownloadCommand = new RelayCommand(async o => await downloadClick(o), canDownload);
            QuitCommand = new RelayCommand(quitClick);
            DeleteAllReturnsCommand = new RelayCommand(async o => await deleteAllReturnsClick(o));
            LogLinkCommand = new RelayCommand(logLinkClick);
            StatusClickCommand = new RelayCommand(statusCellClick);
        }

        // ═══════ Status Grid ═══════
        private void initializeStatusGrid()
        {
            // Builds four rows of twelve cells. Each cell carries its own report and month index,
            // so statusCellClick can find its m_status entry from the command parameter alone.
            StatusRows = new System.Collections.ObjectModel.ObservableCollection<GSTRStatusRow>();
            for (int r = 0; r < 4; r++)
            {
                var row = new GSTRStatusRow { ReportName = REPORT_NAMES[r], ReportIndex = r };
                for (int m = 0; m < 12; m++)
                {
                    row.Cells.Add(new GSTRStatusCell { MonthIndex = m, ReportIndex = r });
                    // Initialize m_status as not saved
                    m_status[r, m] = STATUS_NOT_EXIST;
                }
                StatusRows.Add(row);
            }
        }

        // ═══════ GSTIN Header ═══════
        private void setGSTINHeader()
        {
            // The name, mobile and email parts are appended only when non-blank, giving for
            // example 'GSTIN - X ,Name - Y' when only a name is configured.
            string gst = "GSTIN - " + CompSettings.GSTNo;
            if (!string.IsNullOrWhiteSpace(CompSettings.VATPersonName))
                gst += " ,Name - " + CompSettings.VATPersonName;
            if (!string.IsNullOrWhiteSpace(CompSettings.VATMobileNo))
                gst += " ,Mobile No. - " + CompSettings.VATMobileNo;
            if (!string.IsNullOrWhiteSpace(CompSettings.VATEmailID))
                gst += " ,Email - " + CompSettings.VATEmailID;
            GSTINHeader = gst;
        }

        // ═══════ BLS Text ═══════
        private void setBLSText()
        {
            BLSText = "*Available only with an active 'BUSY License Subscription'";
        }

        // ═══════ Checkboxes ═══════
        private void setCheckboxesForMonth()
        {
            // Finds April 1 of the financial year containing m_serverDate. A server date in August
            // of year Y gives April 1 of Y, and one in February of year Y gives April 1 of Y−1.
            DateTime curFYStartYear = m_serverDate.Month >= 4
                ? new DateTime(m_serverDate.Year, 4, 1)
                : new DateTime(m_serverDate.Year - 1, 4, 1);

            DateTime compFY = CompSettings.CurFY;

            string[] propNames = { "AprEnabled","MayEnabled","JunEnabled","JulEnabled","AugEnabled",
                "SeptEnabled","OctEnabled","NovEnabled","DecEnabled","JanEnabled","FebEnabled","MarEnabled" };

            // For any earlier company year every month is enabled, and for a later year none is.
            // For the current year, only months from April up to but not including the current
            // month are enabled. In August that gives April to July; in February it gives April to
            // January. The current-year branch is taken only when CurFY equals that April 1 value
            // exactly.
            for (int i = 0; i < 12; i++)
            {
                int actualMonth = i + 4 <= 12 ? i + 4 : i + 4 - 12;
                bool enabled = false;

                if (compFY < curFYStartYear)
                    enabled = true;
                else if (compFY == curFYStartYear && actualMonth != m_serverDate.Month)
                {
                    if (m_serverDate.Month > 3)
                        enabled = actualMonth >= 4 && actualMonth <= m_serverDate.Month;
                    else
                        enabled = (actualMonth >= 4 && actualMonth <= 12) || actualMonth <= m_serverDate.Month;
                }

                _monthEnabled[i] = enabled;
                // Written through the array rather than the properties so syncDownloadAllSelected
                // is not triggered, with the names raised by hand to refresh bindings.
                OnPropertyChanged(propNames[i]);
            }
        }

        // ═══════ Load Variables ═══════
        public bool HasLoadError { get; private set; }

        /// <summary>
        /// Reads the stored returns for each report code and marks matching cells green '(Saved)'
        /// with the stored date. Each record's I1 is a financial month, converted to a calendar
        /// month and then to a display index. Calendar 5 gives 1, calendar 2 gives 10, and a result
        /// below 1 is skipped. The first exception sets HasLoadError, shows an error and stops, so
        /// later rows are not loaded.
        /// </summary>
        private void loadVars()
        {
            if (gstRepository == null) return;

            var greenBrush = new SolidColorBrush(Color.FromRgb(0, 185, 0));

            for (int r = 0; r < 4; r++)
            {
                try
                {
                    var generalDtoLst = gstRepository.loadGSTR2AFile(0, REPORT_TYPES[r], true);

                    foreach (var generalDto in generalDtoLst)
                    {
                        int acutalMonth = CommonFnc.Fin2ActualMonth((int)generalDto.I1, CompSettings.CurFY, 0);
                        int i;
                        if (acutalMonth > 3) i = acutalMonth - 4;
                        else if (acutalMonth >= 1) i = acutalMonth + 8;
                        else continue;

                        if (i >= 0 && i <= 11)
                        {
                            var cell = StatusRows[r].Cells[i];
                            cell.StatusText = "(Saved)";
                            cell.StatusColor = greenBrush;
                            // The date is shown as day-month-year without leading zeros, and
                            // statusCellClick quotes this text in its prompt.
                            cell.DateText = generalDto.Date1.ToString("d-M-yyyy");

                            m_status[r, i] = STATUS_SAVED;
                            m_date[r, i] = generalDto.Date1;
                            m_checkIfRetnExists = true;
                        }
                    }
                }
                catch (Exception)
                {
                    HasLoadError = true;
                    PopupService.Instance.ShowMessageWithResultSync(
                        MessageBoxType.Attention, "Error !!",
                        "Cannot load " + REPORT_NAMES[r] + " return status. The required database table may be missing or corrupted.",
                        "OK", "", false);
                    break;
                }
            }
        }

        // ═══════ Select/Clear All ═══════
        private void selectEnabledMonths()
        {
            // Copies the enabled flags into the selection, so only downloadable months are ticked
            // and disabled ones are cleared.
            string[] propNames = { "AprSelected","MaySelected","JunSelected","JulSelected","AugSelected",
                "SeptSelected","OctSelected","NovSelected","DecSelected","JanSelected","FebSelected","MarSelected" };
            for (int i = 0; i < 12; i++)
            {
                _monthSelected[i] = _monthEnabled[i];
                OnPropertyChanged(propNames[i]);
            }
        }

        private void selectAllGSTRTypes()
        {
            GSTR1Selected = true;
            GSTR2ASelected = true;
            GSTR2BSelected = true;
            GSTR3BSelected = true;
        }

        private void clearAll()
        {
            string[] propNames = { "AprSelected","MaySelected","JunSelected","JulSelected","AugSelected",
                "SeptSelected","OctSelected","NovSelected","DecSelected","JanSelected","FebSelected","MarSelected" };
            for (int i = 0; i < 12; i++)
            {
                _monthSelected[i] = false;
                OnPropertyChanged(propNames[i]);
            }
            GSTR1Selected = false;
            GSTR2ASelected = false;
            GSTR2BSelected = false;
            GSTR3BSelected = false;
            // Sets the select-all field directly so it always ends false. Otherwise the GSTR
            // setters' resyncs decide it, and those are suppressed when clearAll is called from
            // the DownloadAllSelected setter.
            _downloadAllSelected = false;
            OnPropertyChanged(nameof(DownloadAllSelected));
        }

        // ═══════ Validation ═══════
        private bool chkIfMonthOrReturnSelected()
        {
            // Shows one combined message when both kinds of selection are missing, or the specific
            // message otherwise. It returns true only when at least one month and one return are
            // ticked.
            bool monthSelected = _monthSelected.Any(x => x);
            bool returnSelected = GSTR1Selected || GSTR2ASelected || GSTR2BSelected || GSTR3BSelected;

            if (!returnSelected && !monthSelected)
            {
                PopupService.Instance.FieldInvalidMsg("Please select at least one return and one month!", "Invalid Data !!");
                return false;
            }
            if (!returnSelected)
            {
                PopupService.Instance.FieldInvalidMsg("Please select at least one return!", "Invalid Data !!");
                return false;
            }
            if (!monthSelected)
            {
                PopupService.Instance.FieldInvalidMsg("Please select at least one month!", "Invalid Data !!");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Both the GSTIN and the portal user name are required. Answering Yes (result 1) opens the
        /// configuration page, and either way the download is cancelled.
        /// </summary>
        private bool isUserEligibleForDownload()
        {
            if (string.IsNullOrWhiteSpace(CompSettings.GSTNo))
            {
                int res = PopupService.Instance.ShowMessageWithResultSync(
                    MessageBoxType.Warning, "Invalid GSTIN !!",
                    "'GST No.' is not specified in GST configuration to download GST Returns File from portal. Do you want to configure now ?",
                    "Yes", "No");
                if (res == 1) NavigationService.Instance.NavigateTo(new CreateVATGSTPage());
                return false;
            }
            if (string.IsNullOrWhiteSpace(CompSettings.GSTR2AUserName))
            {
                int res = PopupService.Instance.ShowMessageWithResultSync(
                    MessageBoxType.Warning, "Invalid UserName !!",
                    "'GST Portal User Name' is not specified in GST configuration to download GST Returns File from portal. Do you want to configure now ?",
                    "Yes", "No");
                if (res == 1) NavigationService.Instance.NavigateTo(new CreateVATGSTPage());
                return false;
            }
            return true;
        }

        // ═══════ Download ═══════
        private bool canDownload(object parameter) => !m_processRunning;

        private async Task downloadClick(object parameter)
        {
            // Shared entry for Download and F2, and for bulk delete when m_deleteAllReturn was set
            // beforehand.
            if (!m_deleteAllReturn)
            {
                // Set before any check so the command is disabled at once; each early return below
                // clears it again.
                m_processRunning = true;
                m_ifUserSessionExists = true;

                if (!chkIfMonthOrReturnSelected()) { m_processRunning = false; return; }
                // The previous run's log is removed only after the selection check passes, so each
                // run's log holds only that run's messages.
                deleteExistingErrorLog();
                if (!isUserEligibleForDownload()) { m_processRunning = false; return; }

                IsNotDownloading = false;
                ProgressVisibility = Visibility.Visible;

                bool isReturnExists = false;

                // Snapshot of the four return flags in REPORT_TYPES order. Months are read live
                // from _monthSelected, so cells are visited return by return, April to March.
                bool[] reportSelected = { GSTR1Selected, GSTR2ASelected, GSTR2BSelected, GSTR3BSelected };
                for (int i = 0; i < 4; i++)
                {
                    if (!reportSelected[i]) continue;
                    for (int j = 0; j < 12; j++)
                    {
                        if (!_monthSelected[j]) continue;
                        m_dblPercent = 0;
                        m_downloaded = false;

                        updateProgress(0, "Starting Downloading Return");

                        // quitClick can clear m_processRunning while an earlier await is pending.
                        // This check turns that into an abort before the next cell starts.
                        if (!m_processRunning) { updateProgress(100, "Closing"); m_processRunning = false; IsNotDownloading = true; ProgressVisibility = Visibility.Collapsed; return; }

                        // Stored or re-downloaded cells are never fetched again by a batch run;
                        // they only make the 'Already Downloaded' message possible. Fetching them
                        // again goes through statusCellClick.
                        if (m_status[i, j] != STATUS_NOT_EXIST)
                        {
                            isReturnExists = true;
                            continue;
                        }

                        await downloadReturn(REPORT_TYPES[i], j);

                        // Any of these ends the whole run, not just this cell: an OTP was
                        // declined, the lookup returned code 5, or a failure or quit cleared
                        // m_processing. Unvisited months stay unfetched and the selection is
                        // cleared.
                        if (!m_ifUserSessionExists || m_errorCode == 5 || !m_processing)
                        {
                            updateProgress(100, "Closing");
                            clearAll();
                            m_processRunning = false;
                            IsNotDownloading = true; ProgressVisibility = Visibility.Collapsed;
                            return;
                        }
                    }
                }

                clearAll();
                m_processRunning = false;
                IsNotDownloading = true;

                // m_processing is still true after any cell that downloadReturn finished without
                // clearing it, including cells that only wrote an error log. So this branch also
                // covers runs whose cells failed, and the message directs the user to the log.
                if (m_processing || m_downloaded)
                {
                    updateProgress(100, "Download Successful");
                    createSuccessLog();
                    PopupService.Instance.ShowMessageWithResultSync(
                        MessageBoxType.Success, "Saved !!",
                        "The download process is complete. For more information or to review any issues, please see the log file.",
                        "OK", "", false);
                    LogLinkVisibility = Visibility.Visible;
                }
                else if (isReturnExists)
                {
                    PopupService.Instance.ShowMessageWithResultSync(
                        MessageBoxType.Information, "Already Downloaded !!",
                        "The return you selected has already been downloaded. To re-download, just click on the saved label.",
                        "OK", "", false);
                }

                updateProgress(100, "Closing");
                ProgressVisibility = Visibility.Collapsed;
            }
            else
            {
                // The confirmation appears only when the selection is valid, and answering Yes (1)
                // deletes the ticked cells.
                if (chkIfMonthOrReturnSelected() &&
                    PopupService.Instance.ShowMessageWithResultSync(
                        MessageBoxType.Warning, "Confirmation!",
                        "Are you sure you want to remove all the selected downloaded returns?",
                        "Yes", "No") == 1)
                {
                    deleteAllReturns();
                    PopupService.Instance.ShowMessageWithResultSync(
                        MessageBoxType.Success, "Success!!",
                        "All returns have been deleted successfully!",
                        "OK", "", false);
                    m_checkIfRetnExists = true;
                }
                // Cleared whatever the answer, so the next Download click downloads again.
                m_deleteAllReturn = false;
            }
        }

        // ═══════ downloadReturn ═══════
        private async Task downloadReturn(int reportType, int monthDisplayIndex)
        {
            // Per-cell state is reset first because these fields are shared with the helpers and
            // read by downloadClick afterwards. Values left over from the previous month could
            // otherwise end the run or carry an old section into the save.
            m_processing = true;
            m_returnIsFiled = false;
            m_b2bStr = "";
            m_errMsg = "";
            m_errorCode = 0;
            // Converts the display index to a calendar month: 0 gives 4 and 11 gives 3.
            int actualMonth = monthDisplayIndex + 4 <= 12 ? monthDisplayIndex + 4 : monthDisplayIndex + 4 - 12;

            // ─── Step 1: Check internet ───
            var server = new BWSService();
            // A missing connection shows a message and clears m_processing, which makes
            // downloadClick end the run.
            if (!await server.isInternetAvailable())
            {
                m_downloaded = false;
                m_errMsg = "Check your internet connection.";
                PopupService.Instance.FieldInvalidMsg(m_errMsg, "Invalid Data !!");
                m_processing = false;
                return;
            }

            // On the stored-copy path, progress is 25 here, 45 is shown next and 55 inside the
            // lookup. saveReturnFromJson then stores 50 and shows 70, and a successful save shows
            // 100.
            m_dblPercent += 25;
            updateProgress(m_dblPercent, "Downloading is in process");

            // ─── Step 2: Check if already exists in GWS ───
            bool checkOfReturnInGWS = await checkIfGSTReturnExistsInGWS(actualMonth, reportType);

            // Step 2 returns true when a stored copy was found and handed to saveReturnFromJson,
            // even if that save then logged an error, and step 3 is skipped in that case. Code 5
            // from the lookup stops the cell here and the run in downloadClick.
            if (m_errorCode == 5)
            {
                m_downloaded = false;
                m_processing = false;
                return;
            }

            updateProgress(m_dblPercent + 20, "Downloading is in process");

            // ─── Step 3: Download from GSP ───
            if (!checkOfReturnInGWS)
            {
                int finMonth = CommonFnc.Actual2FinMonth(actualMonth, CompSettings.CurFY, 0);
                string returnName = getReturnName(reportType);

                // Asks whether the return is filed for the financial month, using the hyphen-free
                // name from getReturnName. When it is filed and a message came back, the message
                // is only shown and the download goes ahead. When it is not filed, the message is
                // logged (createErrorLog skips a blank one) and m_processing stays true, so the
                // run moves on to the next cell.
                var (returnIsFiled4, errMsg4) = Controller.Helpers.CommonFnc.Check2DownloadReturn4Month(
                    CompSettings.GSTNo, CompSettings.CurFY, false, finMonth, returnName, reportType);

                m_returnIsFiled = returnIsFiled4;
                m_errMsg = errMsg4;

                if (!string.IsNullOrWhiteSpace(m_errMsg) && m_returnIsFiled)
                {
                    PopupService.Instance.ShowError("Error", m_errMsg);
                    m_errMsg = "";
                }

                if (m_returnIsFiled)
                {
                    // Picks the provider code used for the fetch and for the OTP handling in
                    // saveReturnFromJson; codes 3 and 4 have their own OTP paths there.
                    int gspCode = await gwsService.gspSelectionService(reportType, true);

                    bool success = await getGSTReturnDetails(actualMonth, gspCode, reportType);
                    // A failed fetch clears m_processing, so downloadClick ends the run; the
                    // server's message is shown first when there is one.
                    if (!success)
                    {
                        m_downloaded = false;
                        if (!string.IsNullOrWhiteSpace(m_errMsg))
                            PopupService.Instance.FieldInvalidMsg(m_errMsg, "Error returned from Server !!");
                        m_processing = false;
                    }
                }
                else
                {
                    createErrorLog(m_errMsg, reportType, actualMonth);
                }
            }
        }

        // ═══════ checkIfGSTReturnExistsInGWS ═══════
        private async Task<bool> checkIfGSTReturnExistsInGWS(int actualMonth, int reportType)
        {
            // Only GSTR-1 (136) and GSTR-3B (138) are looked up among stored copies, so GSTR-2A
            // and GSTR-2B always go to step 3.
            if (reportType != 136 && reportType != 138)
                return false;

            string monthStr = actualMonth.ToString("00");
            int finMonth = CommonFnc.Actual2FinMonth(actualMonth, CompSettings.CurFY, 0);
            CommonFnc.GetFinMonthStartDateEndDate(finMonth, CompSettings.CurFY, out DateTime mthStartDate, out DateTime mthEndDate);
            // The return period is the two-digit calendar month followed by the year of that
            // month's start date. Month 5 whose start falls in year Y gives '05' followed by Y.
            string retPrd = monthStr + mthStartDate.Year;

            var (isSuccess, gspCode, responseStr, errorDesc, retCode, offlnServerSelected) =
                await gwsService.getGSTReturnDetFromGWS(retPrd, reportType, "D");

            // Passes code 5 up through m_errorCode, where downloadReturn and then downloadClick
            // stop on it.
            if (retCode == 5)
            {
                m_errorCode = 5;
                return false;
            }

            // A copy is used only when the call succeeded, named a non-zero provider and returned
            // text. Otherwise this returns false and the portal path in step 3 runs.
            if (isSuccess && gspCode != 0 && !string.IsNullOrWhiteSpace(responseStr))
            {
                m_savingDataFromGWS = true;
                updateProgress(m_dblPercent + 30, "Downloading is in process");

                // Parse and save from GWS data
                await saveReturnFromJson(responseStr, retPrd, actualMonth, reportType, gspCode);

                m_savingDataFromGWS = false;
                return true;
            }
            return false;
        }

        // ═══════ getGSTReturnDetails ═══════
        private async Task<bool> getGSTReturnDetails(int actualMonth, int gspCode, int reportType)
        {
            string monthStr = actualMonth.ToString("00");
            int finMonth = CommonFnc.Actual2FinMonth(actualMonth, CompSettings.CurFY, 0);
            CommonFnc.GetFinMonthStartDateEndDate(finMonth, CompSettings.CurFY, out DateTime mthStartDate, out DateTime mthEndDate);
            string retPeriod = monthStr + mthStartDate.Year;

            // Sends the stored OTP, or an empty one, with the provider code. On success the JSON
            // goes to saveReturnFromJson and true is returned whatever that save decides; the OTP
            // handlers call this recursively and ignore the result. On failure it records the code
            // and message: a null message becomes 'No response received from server.', and a
            // successful call with blank text gets the 'Empty response' text.
            var (success, jsonStr, errStr, errorCode) = await gwsService.downloadGSTReturnsFromGWS(gspCode, reportType, retPeriod, m_otp ?? "", "");

            if (success && !string.IsNullOrWhiteSpace(jsonStr))
            {
                await saveReturnFromJson(jsonStr, retPeriod, actualMonth, reportType, gspCode);
                return true;
            }
            else
            {
                m_errorCode = errorCode;
                m_errMsg = errStr ?? "No response received from server.";
                if (success && string.IsNullOrWhiteSpace(jsonStr))
                    m_errMsg = "Empty response received from server.";
                return false;
            }
        }

        // ═══════ saveReturnFromJson ═══════
        private async Task saveReturnFromJson(string responseStr, string retPeriod, int actualMonth, int reportType, int gspCode)
        {
            // Classifies the reply with plain substring tests on the raw text before saving it.
            // The tests run in a fixed order, and the first one that fires logs or prompts and
            // then returns. A blank reply is logged and nothing is saved.
            if (string.IsNullOrWhiteSpace(responseStr))
            {
                m_downloaded = false;
                createErrorLog("Empty response received from server.", reportType, actualMonth);
                return;
            }
            int finMonth = CommonFnc.Actual2FinMonth(actualMonth, CompSettings.CurFY, 0);

            // The percentage is stored after adding 25 and shown with a further 20. Each OTP retry
            // passes through here again, and updateProgress caps the display at 100.
            m_dblPercent += 25;
            updateProgress(m_dblPercent + 20, "Downloading is in process");

            // Detect various error conditions
            if ((responseStr.IndexOf("\"status_cd\":\"1\"", StringComparison.OrdinalIgnoreCase) >= 0 ||
                responseStr.IndexOf("'status_cd':'1'", StringComparison.OrdinalIgnoreCase) >= 0) && gspCode != 4)
            {
                if (m_otpEntered)
                    PopupService.Instance.FieldInvalidMsg(
                        "You have entered wrong OTP. Please enter the correct OTP to download JSON file.",
                        "Incorrect OTP !!");

                var (otpValue, otpFlag) = PopupService.Instance.GetGSTR2AOTP(
                    reportType, p => OpenPopup(p), () => ClosePopup());

                if (otpFlag)
                {
                    m_otp = otpValue;
                    m_otpEntered = true;
                    m_ifUserSessionExists = true;
                    await getGSTReturnDetails(actualMonth, gspCode, reportType);
                }
                else
                {
                    m_otpEntered = false;
                    PopupService.Instance.FieldInvalidMsg(
                        "You have not entered OTP. Therefore JSON Files cannot be downloaded.",
                        "Invalid Data !!");
                    m_downloaded = false;
                    // Declining clears m_ifUserSessionExists, which ends the whole run after this
                    // cell.
                    m_ifUserSessionExists = false;
                }
                return;
            }

            // A GSTR-2A reply from provider 4 saying no document was found skips every error and
            // validity check below, so it reaches the save step instead of being logged.
            bool noDocFoundGstCafe = reportType == 135 && gspCode == 4 &&
                responseStr.IndexOf("No document found for the provided Inputs", StringComparison.OrdinalIgnoreCase) >= 0;

            // These are case-insensitive substring tests on the whole text, so the key or value
            // can sit anywhere in the reply, including inside longer words.
            var statusCon = (responseStr.IndexOf("\"status_cd\":\"0\"", StringComparison.OrdinalIgnoreCase) >= 0 ||
                responseStr.IndexOf("'status_cd':'0'", StringComparison.OrdinalIgnoreCase) >= 0);
            var b2bCon = responseStr.IndexOf("B2B", StringComparison.OrdinalIgnoreCase) >= 0;
            var cdnCon = responseStr.IndexOf("CDN", StringComparison.OrdinalIgnoreCase) >= 0;
            var retSumCon = responseStr.IndexOf("RETSUM", StringComparison.OrdinalIgnoreCase) >= 0;
            var docDataCon = responseStr.IndexOf("docdata", StringComparison.OrdinalIgnoreCase) >= 0;

            bool isGSTR1 = reportType == 136;
            bool isGSTR2B = reportType == 143;
            bool isGSTR3B = reportType == 138;

            // For status_cd 0 without B2B, the error text is taken with the return-specific
            // helper, which also fills m_b2bStr. Session errors go to handleInvalidSession, any
            // other non-blank message is logged, and a blank one falls through to the checks
            // below.
            if (statusCon && !b2bCon && !noDocFoundGstCafe)
            {
                string trimmedErrStr = isGSTR2B
                    ? convertJsonStrToErr4GSTR2B(responseStr)
                    : isGSTR3B
                        ? convertJsonStrToErr4GSTR3B(responseStr)
                        : convertJsonStrToErr(responseStr, isGSTR1);

                if (!string.IsNullOrEmpty(trimmedErrStr) && isOTPRelatedError(trimmedErrStr, gspCode))
                {
                    await handleInvalidSession(actualMonth, gspCode, reportType, retPeriod);
                    return;
                }

                if (!string.IsNullOrWhiteSpace(trimmedErrStr))
                {
                    m_downloaded = false;
                    m_errMsg = trimmedErrStr;
                    createErrorLog(trimmedErrStr, reportType, actualMonth);
                    return;
                }
            }

            // For GSTR-3B with status_cd 0 there are two cases. With RETSUM present, an error is
            // logged and a clean section falls through to the save. Without RETSUM the method
            // always returns, logging either the extracted message or a generic 'seems to be
            // invalid' line naming the month.
            if (statusCon && isGSTR3B)
            {
                if (retSumCon)
                {
                    string trimmedErrStr = convertJsonStrToErr4GSTR3B(responseStr);
                    if (!string.IsNullOrWhiteSpace(trimmedErrStr))
                    {
                        m_downloaded = false;
                        m_errMsg = trimmedErrStr;
                        createErrorLog(trimmedErrStr, reportType, actualMonth);
                        return;
                    }
                }
                else
                {
                    string trimmedErrStr = convertJsonStrToErr4GSTR3B(responseStr);
                    if (!string.IsNullOrWhiteSpace(trimmedErrStr))
                    {
                        m_downloaded = false;
                        m_errMsg = trimmedErrStr;
                        createErrorLog(trimmedErrStr, reportType, actualMonth);
                    }
                    if (string.IsNullOrWhiteSpace(trimmedErrStr))
                    {
                        // Formats the calendar month's full name in the current culture for the
                        // log line.
                        string mnthStr = new DateTime(2000, actualMonth, 1).ToString("MMMM");
                        trimmedErrStr = "GSTR-3B file for the month'" + mnthStr + " seems to be invalid, Kindly Re-try after some time.";
                        m_downloaded = false;
                        createErrorLog(trimmedErrStr, reportType, actualMonth);
                    }
                    return;
                }
            }

            // Second check for GSTR-1 and GSTR-2A. When the B2B-based extraction finds nothing,
            // getErrStrFromGSTR1JSON tests the GSTR-1 sections (it returns empty for any other
            // code), and any message found is logged.
            if (statusCon && !isGSTR3B && !isGSTR2B && !noDocFoundGstCafe)
            {
                string trimmedErrStr = convertJsonStrToErr(responseStr, isGSTR1);
                if (string.IsNullOrWhiteSpace(trimmedErrStr))
                    trimmedErrStr = getErrStrFromGSTR1JSON(responseStr, reportType);

                if (!string.IsNullOrWhiteSpace(trimmedErrStr))
                {
                    m_downloaded = false;
                    m_errMsg = trimmedErrStr;
                    createErrorLog(trimmedErrStr, reportType, actualMonth);
                    return;
                }
            }

            // A GSTR-2B reply with docdata goes through the 2B helper so its GET2B section lands
            // in m_b2bStr. The helper returns no message when docdata is present, so the save goes
            // ahead.
            if (docDataCon && isGSTR2B)
            {
                string trimmedErrStr = convertJsonStrToErr4GSTR2B(responseStr);
                if (!string.IsNullOrWhiteSpace(trimmedErrStr))
                {
                    m_downloaded = false;
                    m_errMsg = trimmedErrStr;
                    createErrorLog(trimmedErrStr, reportType, actualMonth);
                    return;
                }
            }

            // A GSTR-1 or GSTR-2A reply with neither B2B nor CDN is treated as an invalid file and
            // logged rather than saved.
            if (!b2bCon && !cdnCon && !isGSTR3B && !isGSTR2B && !noDocFoundGstCafe)
            {
                string returnName = isGSTR1 ? "GSTR-1" : "GSTR-2A";
                string mnthStr = new DateTime(2000, actualMonth, 1).ToString("MMMM");
                string errStr = returnName + " file for the month'" + mnthStr + " seems to be invalid, Kindly Re-try after some time.";
                m_downloaded = false;
                createErrorLog(errStr, reportType, actualMonth);
                return;
            }

            // A GSTR-2B reply without docdata is never saved. It is logged with the server's
            // message or, when there is none, a generic invalid-file line.
            if (isGSTR2B && !docDataCon)
            {
                string trimmedErrStr = convertJsonStrToErr4GSTR2B(responseStr);
                if (string.IsNullOrWhiteSpace(trimmedErrStr))
                {
                    string mnthStr = new DateTime(2000, actualMonth, 1).ToString("MMMM");
                    trimmedErrStr = "GSTR-2B file for the month'" + mnthStr + " seems to be invalid, Kindly Re-try after some time.";
                }
                m_downloaded = false;
                createErrorLog(trimmedErrStr, reportType, actualMonth);
                return;
            }

            // ─── Now save the downloaded data ───
            bool success = false;
            double dblRetStatus = 0;
            double dblRetAckNo = 0;

            try
            {
                // The back-end save is called late-bound with one-element arrays of the financial
                // month and the reply, plus the report code, the provider code and m_b2bStr. Its
                // result is read as success, return status and acknowledgement number. Any
                // exception leaves success false, so the cell is logged as 'Failed to save return
                // data.'
                object[] finMonthArr = new object[] { finMonth };
                object[] responseArr = new object[] { responseStr };
                dynamic saveResult = ((dynamic)BusyObj.fi1).SaveGSTReturnFiles(
                    finMonthArr, responseArr, reportType, true, false, gspCode, m_b2bStr ?? "");
                success = Convert.ToBoolean(saveResult[0]);
                dblRetStatus = Convert.ToDouble(saveResult[1]);
                dblRetAckNo = Convert.ToDouble(saveResult[2]);
            }
            catch (Exception) { }

            if (success)
            {
                // Update status
                int displayMonth = actualMonth > 3 ? actualMonth - 4 : actualMonth + 8;
                int index = Array.IndexOf(REPORT_TYPES, reportType);
                if (index >= 0 && displayMonth >= 0 && displayMonth < 12)
                {
                    var cell = StatusRows[index].Cells[displayMonth];
                    cell.StatusText = "(Saved)";
                    cell.StatusColor = new SolidColorBrush(Color.FromRgb(0, 185, 0));
                    cell.DateText = m_serverDate.ToString("d-M-yyyy");
                    m_status[index, displayMonth] = STATUS_SAVED;
                    m_date[index, displayMonth] = m_serverDate;
                    m_checkIfRetnExists = true;
                }

                // The saved reply is uploaded with its status and acknowledgement values only when
                // it was fetched from the portal for a filed return, never when it came from a
                // stored copy.
                if (!m_savingDataFromGWS && m_returnIsFiled)
                {
                    updateProgress(m_dblPercent + 20, "Downloading is in process");
                    await gwsService.saveGSTReturnDetInGWS(retPeriod, reportType, "D", gspCode, responseStr, dblRetStatus, dblRetAckNo);
                }

                m_downloaded = true;
                updateProgress(100, "Download Successful");
            }
            else
            {
                m_downloaded = false;
                createErrorLog("Failed to save return data.", reportType, actualMonth);
            }
        }

        // ═══════ convertJsonStrToErr ═══════
        private string convertJsonStrToErr(string jsonStr, bool gstr1Saving)
        {
            // When B2B is present, its text with line breaks removed goes to m_b2bStr. An error
            // inside it is returned only if it is the single accepted text: 'Invalid Return
            // Period' when gstr1Saving is false, or the GSTR1 authorisation message when it is
            // true. Any other B2B error gives an empty string, so the reply is treated as data.
            // Without B2B the top-level error.message is returned, and a parse failure gives an
            // empty string.
            if (string.IsNullOrWhiteSpace(jsonStr)) return "";
            string trimmedErrStr = "";
            try
            {
                if (jsonStr.IndexOf("B2B", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    string trimmedJsonStr = JObject.Parse(jsonStr)["B2B"]?.ToString() ?? "";
                    trimmedJsonStr = trimmedJsonStr.Replace("\n", "").Replace("\r", "");
                    m_b2bStr = trimmedJsonStr;
                    if (trimmedJsonStr.IndexOf("error", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        try { trimmedErrStr = JToken.Parse(trimmedJsonStr)["error"]?["message"]?.ToString() ?? ""; }
                        catch { trimmedErrStr = ""; }

                        if (!gstr1Saving)
                        {
                            if (!string.Equals("Invalid Return Period", trimmedErrStr, StringComparison.OrdinalIgnoreCase))
                                trimmedErrStr = "";
                        }
                        else
                        {
                            if (!string.Equals("You are not authorized to access GSTR1 for this return period", trimmedErrStr, StringComparison.OrdinalIgnoreCase))
                                trimmedErrStr = "";
                        }
                    }
                }
                else
                {
                    try { trimmedErrStr = JObject.Parse(jsonStr)["error"]?["message"]?.ToString() ?? ""; }
                    catch { trimmedErrStr = ""; }
                }
            }
            catch { trimmedErrStr = ""; }
            return trimmedErrStr;
        }

        // ═══════ getErrStrFromGSTR1JSON ═══════
        private string getErrStrFromGSTR1JSON(string jsonStr, int reportType)
        {
            // Only GSTR-1 replies are examined, and any other code gives an empty string.
            if (string.IsNullOrWhiteSpace(jsonStr)) return "";
            if (reportType != 136) return "";

            try
            {
                var data = JObject.Parse(jsonStr);
                bool errWasFound = false;
                // For GSTR-1, an error is reported only if every section key present in the JSON
                // has an error. A single section without an error means the data is valid and
                // nothing is returned. The message is always taken from B2B.
                string[] tags = { "B2B","B2BA","EXP","EXPA","B2CS","B2CSA","B2CL","B2CLA",
                    "NIL","HSNSUM","CDNUR","CDNR","CDNRA","AT" };

                // Sections absent from the reply are ignored, and the test is a substring search
                // for 'error' in each section's text. If only B2B and EXP are present, with an
                // error in B2B and invoices in EXP, the result is empty once EXP is reached. If
                // both hold errors, the B2B message is returned. A reply with none of these tags
                // also gives an empty string.
                foreach (var token in tags)
                {
                    var section = data.GetValue(token, StringComparison.OrdinalIgnoreCase);
                    if (section != null)
                    {
                        if (section.ToString().IndexOf("error", StringComparison.OrdinalIgnoreCase) >= 0)
                            errWasFound = true;
                        else
                            return "";
                    }
                }

                if (errWasFound)
                    return data["B2B"]?["error"]?["message"]?.ToString() ?? "";
            }
            catch { }
            return "";
        }

        // ═══════ convertJsonStrToErr4GSTR3B ═══════
        private string convertJsonStrToErr4GSTR3B(string jsonStr)
        {
            // Works like convertJsonStrToErr but on the RETSUM section, whose text goes to
            // m_b2bStr. Any error inside it gives a non-empty result: the server message when it
            // contains 'No data found', otherwise the fixed 'not applicable' text. Without RETSUM
            // the top-level error.message is returned, and parse failures give an empty string.
            if (string.IsNullOrWhiteSpace(jsonStr)) return "";
            string trimmedErrStr = "";
            try
            {
                if (jsonStr.IndexOf("RETSUM", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    string trimmedJsonStr = JObject.Parse(jsonStr)["RETSUM"]?.ToString() ?? "";
                    trimmedJsonStr = trimmedJsonStr.Replace("\n", "").Replace("\r", "");
                    m_b2bStr = trimmedJsonStr;
                    if (trimmedJsonStr.IndexOf("error", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        try { trimmedErrStr = JToken.Parse(trimmedJsonStr)["error"]?["message"]?.ToString() ?? ""; }
                        catch { trimmedErrStr = ""; }

                        if (trimmedErrStr.IndexOf("No data found", StringComparison.OrdinalIgnoreCase) < 0)
                            trimmedErrStr = "";

                        if (string.IsNullOrWhiteSpace(trimmedErrStr))
                            trimmedErrStr = "GSTR3B form is not applicable for given return period";
                    }
                }
                else
                {
                    try { trimmedErrStr = JObject.Parse(jsonStr)["error"]?["message"]?.ToString() ?? ""; }
                    catch { trimmedErrStr = ""; }
                }
            }
            catch { trimmedErrStr = ""; }
            return trimmedErrStr;
        }

        // ═══════ convertJsonStrToErr4GSTR2B ═══════
        private string convertJsonStrToErr4GSTR2B(string jsonStr)
        {
            // When docdata is present, the GET2B section is copied to m_b2bStr and no message is
            // returned. Otherwise the message comes from GET2B.error.message when 'GET2B' appears
            // anywhere in the text, else from the top-level error.message. Parse failures give an
            // empty string.
            if (string.IsNullOrWhiteSpace(jsonStr)) return "";
            string trimmedErrStr = "";
            try
            {
                if (jsonStr.IndexOf("docdata", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    string trimmedJsonStr = JObject.Parse(jsonStr)["GET2B"]?.ToString() ?? "";
                    trimmedJsonStr = trimmedJsonStr.Replace("\n", "").Replace("\r", "");
                    m_b2bStr = trimmedJsonStr;
                }
                else
                {
                    var data = JObject.Parse(jsonStr);
                    if (jsonStr.IndexOf("GET2B", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        string trimmedJsonStr = data["GET2B"]?.ToString() ?? "";
                        try { trimmedErrStr = JToken.Parse(trimmedJsonStr)["error"]?["message"]?.ToString() ?? ""; }
                        catch { trimmedErrStr = ""; }
                    }
                    else
                    {
                        trimmedErrStr = data["error"]?["message"]?.ToString() ?? "";
                    }
                }
            }
            catch { trimmedErrStr = ""; }
            return trimmedErrStr;
        }

        // ═══════ handleInvalidSession (GST CAFE) ═══════
        private async Task handleInvalidSession(int actualMonth, int gspCode, int reportType, string retPeriod)
        {
            // Only provider codes 3 and 4 are handled; for any other code this returns without
            // doing anything.
            if (gspCode == 3)
            {
                // For code 3 there are three choices. 1 takes a new OTP and fetches again. 2
                // clears the stored OTP and fetches again with an empty one. Anything else cancels
                // and ends the run through m_ifUserSessionExists.
                int res = PopupService.Instance.ShowMessage3WithResultSync(
                    MessageBoxType.Warning, "Invalid OTP !!",
                    "You seems to have entered wrong OTP. Do you want to re-enter OTP or Regenerate OTP?",
                    "Specify OTP", "Regenerate OTP", "Cancel");

                if (res == 1)
                {
                    var (otpValue, otpFlag) = PopupService.Instance.GetGSTR2AOTP(
                        reportType, p => OpenPopup(p), () => ClosePopup());
                    if (otpFlag)
                    {
                        m_otp = otpValue;
                        m_otpEntered = true;
                        m_ifUserSessionExists = true;
                        await getGSTReturnDetails(actualMonth, 3, reportType);
                    }
                    else
                    {
                        m_otpEntered = false;
                        PopupService.Instance.FieldInvalidMsg(
                            "You have not entered OTP. Therefore JSON Files cannot be downloaded.",
                            "Invalid Data !!");
                        m_ifUserSessionExists = false;
                    }
                }
                else if (res == 2)
                {
                    m_otp = "";
                    await getGSTReturnDetails(actualMonth, 3, reportType);
                }
                else
                {
                    PopupService.Instance.FieldInvalidMsg(
                        "You have not entered OTP. Therefore JSON Files cannot be downloaded.",
                        "Invalid Data !!");
                    m_downloaded = false;
                    m_ifUserSessionExists = false;
                }
            }
            else if (gspCode == 4)
            {
                // For code 4, a failure before any OTP was entered offers to request one. After an
                // OTP has been used, the three-way choice is shown instead: 1 takes an OTP for the
                // existing request and 2 requests a new one.
                if (!m_otpEntered)
                {
                    bool res = PopupService.Instance.AskYesNo(
                        "The session seems to be expired. Do you want to generate OTP?",
                        "Error");
                    if (res)
                        await gstCafeOTPAndReDownload(actualMonth, retPeriod, reportType);
                    else
                    {
                        PopupService.Instance.FieldInvalidMsg(
                            "You have not entered OTP. Therefore JSON Files cannot be downloaded.",
                            "Invalid Data !!");
                        m_downloaded = false;
                        m_ifUserSessionExists = false;
                    }
                }
                else
                {
                    int res = PopupService.Instance.ShowMessage3WithResultSync(
                        MessageBoxType.Warning, "Invalid OTP !!",
                        "You seems to have entered wrong OTP. Do you want to re-enter OTP or Regenerate OTP?",
                        "Specify OTP", "Regenerate OTP", "Cancel");

                    if (res == 1)
                        await gstCafeReEnterOTPAndReDownload(actualMonth, retPeriod, reportType);
                    else if (res == 2)
                        await gstCafeOTPAndReDownload(actualMonth, retPeriod, reportType);
                    else
                    {
                        PopupService.Instance.FieldInvalidMsg(
                            "You have not entered OTP. Therefore JSON Files cannot be downloaded.",
                            "Invalid Data !!");
                        m_downloaded = false;
                        m_ifUserSessionExists = false;
                    }
                }
            }
        }

        /// <summary>
        /// Takes a new OTP, exchanges it for an auth token for the return period, and only then
        /// fetches with provider code 4. Declining the prompt ends the run. A failed token call
        /// shows the service's message but leaves m_processing set, so the run moves on to the next
        /// cell.
        /// </summary>
        private async Task gstCafeReEnterOTPAndReDownload(int actualMonth, string retPeriod, int reportType)
        {
            var (otp, otpFlag) = PopupService.Instance.GetGSTR2AOTP(
                reportType, p => OpenPopup(p), () => ClosePopup());
            if (!otpFlag)
            {
                m_otpEntered = false;
                PopupService.Instance.FieldInvalidMsg("You have not entered OTP. Therefore JSON Files cannot be downloaded.", "Invalid Data !!");
                m_ifUserSessionExists = false;
                return;
            }
            m_otp = otp;
            m_otpEntered = true;
            m_ifUserSessionExists = true;

            var (isSuccess, errorDesc) = await gwsService.authTokenWithGSTCafeFromGWS(retPeriod, m_otp, reportType);
            if (!isSuccess)
            {
                PopupService.Instance.FieldInvalidMsg(errorDesc, "Invalid Data !!");
                m_downloaded = false;
                return;
            }
            await getGSTReturnDetails(actualMonth, 4, reportType);
        }

        /// <summary>
        /// Same sequence as gstCafeReEnterOTPAndReDownload, but it first asks the service to send
        /// an OTP. A failure at that request stops before any prompt appears.
        /// </summary>
        private async Task gstCafeOTPAndReDownload(int actualMonth, string retPeriod, int reportType)
        {
            var (isSuccess, errorDesc) = await gwsService.otpRequestWithGSTCafeFromGWS(retPeriod, reportType);
            if (!isSuccess)
            {
                PopupService.Instance.FieldInvalidMsg(errorDesc, "Invalid Data !!");
                m_downloaded = false;
                return;
            }

            var (otp, otpFlag) = PopupService.Instance.GetGSTR2AOTP(
                reportType, p => OpenPopup(p), () => ClosePopup());
            if (!otpFlag)
            {
                m_otpEntered = false;
                PopupService.Instance.FieldInvalidMsg("You have not entered OTP. Therefore JSON Files cannot be downloaded.", "Invalid Data !!");
                m_ifUserSessionExists = false;
                return;
            }
            m_otp = otp;
            m_otpEntered = true;
            m_ifUserSessionExists = true;

            var (isSuccess2, errorDesc2) = await gwsService.authTokenWithGSTCafeFromGWS(retPeriod, m_otp, reportType);
            if (!isSuccess2)
            {
                PopupService.Instance.FieldInvalidMsg(errorDesc2, "Invalid Data !!");
                m_downloaded = false;
                return;
            }
            await getGSTReturnDetails(actualMonth, 4, reportType);
        }

        // ═══════ Delete All Returns ═══════
        private async Task deleteAllReturnsClick(object parameter)
        {
            // Scans m_status for any stored cell; the break leaves only the inner loop, and once
            // the flag is true it stays true. With nothing stored it reports and stops. Otherwise
            // it arms the delete branch of downloadClick, which asks for confirmation.
            m_checkIfRetnExists = false;
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 12; j++)
                    if (m_status[i, j] != STATUS_NOT_EXIST) { m_checkIfRetnExists = true; break; }

            if (!m_checkIfRetnExists)
            {
                PopupService.Instance.FieldInvalidMsg("No Return available to delete!", "Error!");
                return;
            }

            m_deleteAllReturn = true;
            await downloadClick(null);
        }

        private void deleteAllReturns()
        {
            // Nothing happens at all without a repository. Otherwise it deletes every cell whose
            // return and month are both ticked, stored or not, converting the display index to a
            // financial month as downloadReturn does. Each cell is blanked and reset to not-stored
            // so a later run fetches it again, and the selection is cleared at the end.
            if (gstRepository == null) return;
            bool[] reportSelected = { GSTR1Selected, GSTR2ASelected, GSTR2BSelected, GSTR3BSelected };
            for (int i = 0; i < 4; i++)
            {
                if (!reportSelected[i]) continue;
                for (int j = 0; j < 12; j++)
                {
                    if (!_monthSelected[j]) continue;
                    int acutalMonth = j + 4 <= 12 ? j + 4 : j + 4 - 12;
                    int finMonth = CommonFnc.Actual2FinMonth(acutalMonth, CompSettings.CurFY, 0);
                    gstRepository.deleteGSTR2AFile(finMonth, 0, REPORT_TYPES[i]);
                    StatusRows[i].Cells[j].StatusText = "";
                    StatusRows[i].Cells[j].DateText = "";
                    StatusRows[i].Cells[j].StatusColor = null;
                    m_status[i, j] = STATUS_NOT_EXIST;
                }
            }
            clearAll();
        }

        // ═══════ Status Cell Click (re-download / overwrite) ═══════
        private async void statusCellClick(object parameter)
        {
            // Ignored during a run and for empty cells. Result 1 is Remove and 2 is Re-Download;
            // any other result does nothing.
            if (m_processRunning) return;
            var cell = parameter as GSTRStatusCell;
            if (cell == null) return;

            int r = cell.ReportIndex;
            int j = cell.MonthIndex;
            if (m_status[r, j] == STATUS_NOT_EXIST) return;

            string dateStr = cell.DateText;
            int result = PopupService.Instance.ShowMessage3WithResultSync(
                MessageBoxType.Warning, "Overwrite !!",
                "File for the month was last saved on " + dateStr + " . Do you want Re-Download existing file?",
                "Remove", "Re-Download", "Cancel");

            if (result == 2)
            {
                await reDownloadStatusCell(cell, r, j);
            }
            else if (result == 1)
            {
                int acutalMonth = j + 4 <= 12 ? j + 4 : j + 4 - 12;
                int finMonth = CommonFnc.Actual2FinMonth(acutalMonth, CompSettings.CurFY, 0);
                // The stored return is deleted only when a repository exists, but the cell is
                // blanked and reset either way.
                gstRepository?.deleteGSTR2AFile(finMonth, 0, REPORT_TYPES[r]);
                cell.StatusText = "";
                cell.DateText = "";
                cell.StatusColor = null;
                m_status[r, j] = STATUS_NOT_EXIST;
            }
        }

        /// <summary>
        /// Fetches one cell outside the batch loop, so none of the loop's stop checks apply. A
        /// successful save first marks the cell '(Saved)' with m_serverDate. This method then
        /// relabels it '(Re-Downloaded)' in blue with STATUS_CHANGED, and batch runs still skip
        /// that state.
        /// </summary>
        private async Task reDownloadStatusCell(GSTRStatusCell cell, int r, int j)
        {
            m_processRunning = true;
            ProgressVisibility = Visibility.Visible;
            m_downloaded = false;

            await downloadReturn(REPORT_TYPES[r], j);

            if (m_downloaded)
            {
                cell.StatusText = "(Re-Downloaded)";
                cell.StatusColor = new SolidColorBrush(Color.FromRgb(0, 122, 255));
                m_status[r, j] = STATUS_CHANGED;
                m_checkIfRetnExists = true;
            }

            m_processRunning = false;
            ProgressVisibility = Visibility.Collapsed;
        }

        // ═══════ Error Logging ═══════
        private void deleteExistingErrorLog()
        {
            // Resolves the export folder, showing a warning for any problem it reports, and
            // deletes the previous run's log. Exceptions are ignored, so a missing folder or file
            // does not stop the download.
            try
            {
                string appPath = Controller.Helpers.GSTFunc.GetAppPathForExport(out string errStr);
                if (!string.IsNullOrEmpty(errStr))
                {
                    PopupService.Instance.ShowWarning("Export Path", errStr);
                }
                m_logFilePath = Path.Combine(appPath, "DownloadedGSTReturns_error_log.txt");
                if (File.Exists(m_logFilePath))
                    File.Delete(m_logFilePath);
            }
            catch { }
        }

        /// <summary>
        /// Writes the success line only when no error log exists, so after a run the file holds
        /// either the logged errors or this single line.
        /// </summary>
        private void createSuccessLog()
        {
            try
            {
                string appPath = Controller.Helpers.GSTFunc.GetAppPathForExport(out string errStr);
                if (!string.IsNullOrEmpty(errStr))
                {
                    PopupService.Instance.ShowWarning("Export Path", errStr);
                }
                m_logFilePath = Path.Combine(appPath, "DownloadedGSTReturns_error_log.txt");
                if (!File.Exists(m_logFilePath))
                    File.WriteAllText(m_logFilePath, "ALL GST RETURNS HAVE BEEN SUCCESSFULLY DOWNLOADED \r\n");
            }
            catch { }
        }

        /// <summary>
        /// Appends one entry per month, reopening the file on each call. Suppose errors come for
        /// GSTR1 April, GSTR1 May and then GSTR2A April. The log gets one GSTR1 header with two
        /// month entries, then a separator line, a GSTR2A header and its entry. Blank messages are
        /// not logged.
        /// </summary>
        private void createErrorLog(string errStr, int reportType, int actualMonth)
        {
            if (string.IsNullOrWhiteSpace(errStr)) return;
            try
            {
                string appPath = Controller.Helpers.GSTFunc.GetAppPathForExport(out string errStr2);
                if (!string.IsNullOrEmpty(errStr2))
                {
                    PopupService.Instance.ShowWarning("Export Path", errStr2);
                }
                m_logFilePath = Path.Combine(appPath, "DownloadedGSTReturns_error_log.txt");

                string returnName = getReturnName(reportType);
                string mnthStr = new DateTime(2000, actualMonth, 1).ToString("MMMM");
                string strErr = "=> Month: " + mnthStr + "\r\n" + errStr + "\r\n";

                using (StreamWriter sw = new StreamWriter(m_logFilePath, true))
                {
                    if (returnName != m_lastReportName)
                    {
                        if (!string.IsNullOrWhiteSpace(m_lastReportName))
                            sw.WriteLine("-------------------------------------------------");
                        sw.WriteLine("----------------------" + returnName + "---------------------");
                    }
                    sw.WriteLine(strErr);
                }
                m_lastReportName = returnName;
            }
            catch { }
        }

        /// <summary>
        /// Opens the log with the shell's default handler for its file type, and any error is
        /// ignored.
        /// </summary>
        private void logLinkClick(object parameter)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(m_logFilePath) && File.Exists(m_logFilePath))
                    Process.Start(new ProcessStartInfo(m_logFilePath) { UseShellExecute = true });
            }
            catch { }
        }

        // ═══════ Quit ═══════
        private void quitClick(object parameter)
        {
            // During a run, answering Yes clears both flags. The run stops when the loop next
            // checks them, that is, after the pending await of the current cell or before the next
            // cell begins. Outside a run this navigates back.
            if (m_processRunning)
            {
                if (PopupService.Instance.ShowMessageWithResultSync(
                    MessageBoxType.Warning, "Quit !!", "Do you want to abort this operation?",
                    "Yes", "No") == 1)
                {
                    m_processRunning = false;
                    m_processing = false;
                }
            }
            else
            {
                NavigationService.Instance.GoBack();
            }
        }

        // ═══════ Progress Helpers ═══════
        private void updateProgress(double percent, string text)
        {
            // Caps the display at 100 because callers add offsets to m_dblPercent, and repeated
            // OTP retries keep adding 25.
            ProgressValue = Math.Min(percent, 100);
            ProgressText = text;
        }

        private string getReturnName(int reportType)
        {
            // Returns hyphen-free names, used for the filed check and the log headers and
            // different from the REPORT_NAMES shown in the grid. An unknown code gives an empty
            // string.
            switch (reportType)
            {
                case 136: return "GSTR1";
                case 135: return "GSTR2A";
                case 143: return "GSTR2B";
                case 138: return "GSTR3B";
                default: return "";
            }
        }

        // ═══════ Keyboard Handler ═══════
        public void HandleKeyDown(int keyCode)
        {
            // F2 goes through CanExecute, so it does nothing while a run is active. Esc always
            // reaches quitClick, which then asks to abort or navigates back.
            if (keyCode == 113) // F2
            {
                if (DownloadCommand != null && DownloadCommand.CanExecute(null))
                    DownloadCommand.Execute(null);
            }
            else if (keyCode == 27) // Esc
                quitClick(null);
        }

        private bool isOTPRelatedError(string errStr, int gspCode)
        {
            // For provider 3, only 'Invalid Session' after an OTP has been entered counts, so that
            // message before any OTP is simply logged as an error. For provider 4, any listed text
            // found as a case-insensitive substring counts. For any other provider nothing counts.
            if (string.IsNullOrWhiteSpace(errStr)) return false;

            if (gspCode == 3)
                return m_otpEntered && errStr.IndexOf("Invalid Session", StringComparison.OrdinalIgnoreCase) >= 0;

            // GST CAFE (gspCode == 4): check against all known session error strings
            if (gspCode == 4)
            {
                foreach (string known in GSTCAFE_OTP_ERROR_STRINGS)
                    if (errStr.IndexOf(known, StringComparison.OrdinalIgnoreCase) >= 0)
                        return true;
            }

            return false;
        }
    }
}
