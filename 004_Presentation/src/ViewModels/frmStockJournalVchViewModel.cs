/*
 * Runs the stock journal voucher entry screen. The screen has two item grids, generated output
 * items and consumed input items, each with its own material centre and footer totals, and it also
 * holds the series, date, voucher number and narration. The constructor loads the series and
 * material-centre lists and defaults the date and store. It loads repeat data and then assigns
 * SeriesName, whose setter runs series validation; that validation loads the series configuration
 * and numbering, refreshes the auto number and asks the view to reload items. Date changes all go
 * through setDate, which refreshes the weekday text and the auto number. Popups are shown in an
 * overlay, and OpenPopupModal blocks in a nested dispatcher frame until ClosePopup runs its
 * callback. SaveCommand reads IsSaveEnabled, which setCmdSaveEnableDisable computes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Enums;
using Domain.Users.Core;
using Domain.Users.Policies;
using Presentation.Commands;
using Presentation.Services;
using Presentation.Views;

namespace Presentation.ViewModels
{
    public partial class frmStockJournalVchViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Backing field for SeriesName. Assigning through the property re-runs series validation,
        /// but assigning this field directly does not.
        /// </summary>
        private string? seriesName;
        private DateTime? date;
        private string? vchNumber;
        private string matCentreGenerated = string.Empty;
        private string matCentreConsumed = string.Empty;
        private string narration = string.Empty;
        private string dayOfWeekText = string.Empty;
        private double qtyTotalGenerated;
        private double amountTotalGenerated;
        private double qtyTotalConsumed;
        private double amountTotalConsumed;
        private double mainQtyTotalGenerated;
        private double altQtyTotalGenerated;
        private double mainQtyTotalConsumed;
        private double altQtyTotalConsumed;
        private bool _saveDisabled;
        public const int STOCK_TRANSFER_OFFSET = 1000;
        private bool _repeatDataLoaded;
        private long _autoVchNo;
        /// <summary>
        /// Numbering settings of the current series. When it is null, the voucher number is visible
        /// and editable and txtVchNo_ValidateEntry skips its checks.
        /// </summary>
        private VoucherNumberingDTO? m_udtVchNum;
        private bool m_Consolidation;
        internal bool m_MCAtItemLevel;
        internal bool m_ShowSerialNo;
        internal WarningAlarmDTO? m_WarningAlarms;
        private double _extraExpense;
        internal bool m_LoadingDataFromDB;
        private int m_GrdTopVal;
        private bool m_CheckSetGrid;
        /// <summary>
        /// Voucher loaded for modification. It supplies the external-data edit lock used by
        /// setCmdSaveEnableDisable and the original series code passed to the sync entitlement
        /// check.
        /// </summary>
        private InvoiceDTO? _loadedDto;
        /// <summary>
        /// Series code held just before the latest series switch. It is 0 when no series had been
        /// committed yet, and in that case other-field values are not compared.
        /// </summary>
        private int m_OldVchSeriesCode;
        internal long m_OldGenMCCode;
        internal long m_OldConMCCode;
        /// <summary>
        /// Codes of the generated and consumed material centres. The constructor fills these and
        /// their old counterparts only when the default store name resolves to a non-zero master
        /// code.
        /// </summary>
        internal long m_GenMCCode;
        internal long m_ConMCCode;
        private InvoiceDTO? _oldVchData;
        private double m_OldAmt;
        private double m_OldAmtRM;
        private bool _isCancelledVoucher;
        private bool _isVoucherImageInDb;
        private long _savePerfLastMs;
        private const string STK_LOG_DIR = "C:\\SyteRia\\BusyTimeLogs\\SyteRiaLogs";
        private const string STK_LOG_PATH = "C:\\SyteRia\\BusyTimeLogs\\SyteRiaLogs\\StkJrnlSaveTiming.log";
        private bool _isUserDetailsVisible;

        #region Properties
        /// <summary>
        /// Date rendered as day-month-year with two-digit day and month, or an empty string when no
        /// date is set. The VchDate getter returns this text.
        /// </summary>
        private string vchDate => Date?.ToString("dd-MM-yyyy") ?? string.Empty;
        public bool IsSaving => _isSaving;
        public short VchType => _vchType;
        public long VchSeriesCode => _vchSeriesCode;
        /// <summary>
        /// Returns true when printing may proceed, and sets message to the reason when it may not.
        /// An unsaved voucher with code 0 or less is printable without any lookup. For a saved
        /// voucher, the approval lookup is asked with the current user name, and a false second
        /// tuple item means the voucher is still awaiting approval.
        /// </summary>
        public bool canPrintCurrentVoucher(out string? message)
        {
            message = null;
            try
            {
                if (_vchCode <= 0L) return true;
                Controller.Interfaces.IMasterServiceRepository? voucherSvc;
                try { voucherSvc = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IMasterServiceRepository>(); }
                catch { return true; }
                if (voucherSvc is null) return true;
                // Uses the session profile's user name once the session is initialized, and the
                // global current user otherwise. Either source falls back to an empty string when
                // null.
                string appUser2 = Domain.Users.Core.UserSession.isInitialized
                    ? (Domain.Users.Core.UserSession.userContext?.profile?.userName ?? "")
                    : (Controller.Constants.GlobalVars.currUser ?? "");
                var appRslt2 = voucherSvc.resolveVoucherApproval(_vchCode, _vchType, _vchSeriesCode, appUser2);
                if (!appRslt2.Item2)
                {
                    message = "This voucher is pending approval. Printing is not allowed for unapproved vouchers.";
                    return false;
                }
                return true;
            }
            catch
            {
                // Any exception raised while resolving approval makes printing fail closed with
                // this message.
                message = "The approval status of this voucher could not be determined. Printing is not allowed.";
                return false;
            }
        }
        public bool IsPrevFyView => _isPrevFyView;
        public int PrevFyYear => _prevFyYear;
        /// <summary>
        /// Hidden both in a previous-year view and when the user lacks modify rights, which matches
        /// the two conditions of blockedInPrevFyView.
        /// </summary>
        public bool ShowSaveButton => !_isPrevFyView && !NoModifyRight;
        /// <summary>True when the user may view but not modify the current
        /// voucher; hides the Save button and blocks changes.</summary>
        public bool NoModifyRight { get; set; }
        /// <summary>
        /// Returns true when changes must be refused, in a previous-year view or without modify
        /// rights. When showMsg is set, the previous-year message takes priority over the rights
        /// message if both conditions hold.
        /// </summary>
        private bool blockedInPrevFyView(bool showMsg = false)
        {
            if (!_isPrevFyView && !NoModifyRight) return false;
            if (showMsg)
                PopupService.Instance.FieldInvalidMsg(
                    _isPrevFyView
                        ? "This voucher belongs to some other F.Y. and cannot be modified."
                        : "You don't have rights to modify " + Controller.Helpers.CommonFnc.vchType2FullName(_vchType) + " voucher.",
                    "Can't Change !");
            return true;
        }
        /// <summary>
        /// Default construction opens create mode (input mode 1) for a new voucher with code 0.
        /// </summary>
        public frmStockJournalVchViewModel()
            : this(1, 0)
        { }
        /// <summary>
        /// Input mode: 1 creates a voucher and 2 modifies one. This drives the page title, the
        /// star, the date reset and the save rules.
        /// </summary>
        private int _inputMode = 1;
        private long _vchCode;
        private int _loadedStamp;
        private int _vchSeriesCode;
        private bool _quitAfterSaving = false;
        private bool _isSaving;
        private VchOtherInfoDTO _vchOtherInfo = new VchOtherInfoDTO();
        public List<ItemDetail> m_udtItemData { get; private set; } = new List<ItemDetail>();   // Generated (output) items
        public List<ItemDetail> m_udtRMData { get; private set; } = new List<ItemDetail>();   // Consumed (input) items
        public List<CCDataDTO> CCEntries { get; private set; } = new List<CCDataDTO>();
        private readonly InvoiceService? _invoiceService;
        private readonly bool _isPrevFyView = false;
        private readonly int _prevFyYear = 0;

        public StockJournalLabels Labels { get; } = new();
        private readonly short _vchType = VoucherConstants.STOCK_JOURNAL;
        bool isStarred = false;

        private string _repeatVchSeriesName = string.Empty;
        private string _repeatVchNo = string.Empty;
        private string _repeatMasterName1 = string.Empty;
        private string _repeatMasterName2 = string.Empty;
        private string _repeatMatCentreCon = string.Empty;
        private string _repeatNarration1 = string.Empty;
        private DateTime _repeatVchDate = DateTime.MinValue;
        private string _itemCurStockText = string.Empty;
        private string _itemCurStockTextRM = string.Empty;
        private string _itemCurStockText1 = string.Empty;
        public string m_OldItemName { get; set; } = "";
        private string _modifyRemarks = string.Empty;
        private List<ItemDetail> m_OldItemDataArr = new List<ItemDetail>();
        private List<ItemDetail> m_OldRMDataArr = new List<ItemDetail>();
        private string _bomName = string.Empty;
        private string m_OldBom = string.Empty;
        internal string m_OldGenMCName = string.Empty;
        internal string m_OldConMCName = string.Empty;
        private string _itemImagePath = "";
        private string _voucherImagePath = "";
        private readonly Stopwatch _savePerfSw = new Stopwatch();
        private readonly List<SavePerfRow> _savePerfRows = new List<SavePerfRow>();
        private readonly Dictionary<string, bool> _saveScopeBoolCache = new Dictionary<string, bool>(StringComparer.Ordinal);
        private readonly Dictionary<long, AccountDTO> _saveScopeAcctCache = new Dictionary<long, AccountDTO>();
        private string _userDetailsText = "";
        #endregion Properties

        /// <summary>
        /// Order matters in this constructor. The lists and default store are set up before repeat
        /// data loads, and repeat data loads before SeriesName is assigned, because the SeriesName
        /// setter validates the series and reads both.
        /// </summary>
        public frmStockJournalVchViewModel(int inputMode, long vchCode, bool isPrevFyView = false, int prevFyYear = 0)
        {
            _inputMode = inputMode;
            _vchCode = vchCode;
            // Previous-year view applies only when the flag is set, the year is positive and the
            // year differs from the current financial year. For example, passing the flag with the
            // current year opens a normal editable voucher and stores 0 as the year.
            _isPrevFyView = isPrevFyView && prevFyYear > 0
                            && prevFyYear != Controller.Constants.CompSettings.CurFY.Year;
            _prevFyYear = _isPrevFyView ? prevFyYear : 0;

            _invoiceService = new InvoiceService();

            m_MCAtItemLevel = Controller.Constants.CompSettings.MCAtItemLevel;

            // Load warning alarms configuration
            try
            {
                // If loading the alarm configuration fails, an empty DTO is stored so later reads
                // of the warning settings do not meet a null.
                m_WarningAlarms = new Controller.Services.WarningAlarmService()
                    .loadWarningAlarmConfiguration(Controller.Constants.CompSettings.Country);
            }
            catch { m_WarningAlarms = new Controller.DTOs.WarningAlarmDTO(); }

            // Initialize SeriesList from controller service
            var seriesList = _invoiceService.GetSeriesList(_vchType) ?? new List<string>();
            // Guarantees at least one series, so SeriesList[0] further down cannot throw.
            if (seriesList.Count == 0) seriesList.Add("Main");
            SeriesList = new ObservableCollection<string>(seriesList);

            // Initialize MatCentreList from master service
            List<string>? mcList = null;
            try { mcList = ServiceRegistry.Resolve<IMasterServiceRepository>().getMasterList(MasterConstants.MC_MAST); }
            catch { mcList = null; }
            // Either a lookup failure or an empty result yields the single "Main Store" entry, so
            // MatCentreList[0] is always available.
            if (mcList == null || mcList.Count == 0) mcList = new List<string> { "Main Store" };
            MatCentreList = new ObservableCollection<string>(mcList);

            ItemsGenerated = new ObservableCollection<CreateInvoiceViewModel.ItemViewModel>();
            ItemsConsumed  = new ObservableCollection<CreateInvoiceViewModel.ItemViewModel>();

            // Set initial date
            var dt = CompSettings.BegDate == DateTime.MinValue ? DateTime.Today : CompSettings.BegDate;
            date = dt;
            // Shows the first three letters of the weekday in brackets; a Wednesday becomes
            // "(Wed)".
            dayOfWeekText = $"({dt.DayOfWeek.ToString().Substring(0, 3)})";

            // Set defaults for store
            var defaultStore = MatCentreList.Contains("Main Store") ? "Main Store" : MatCentreList[0];
            matCentreConsumed  = defaultStore;
            matCentreGenerated = defaultStore;
            long defaultStoreCode = MasterHelper.masterName2CodeIfExist(defaultStore, MasterConstants.MC_MAST);
            if (defaultStoreCode != 0L)
            {
                m_GenMCCode = defaultStoreCode;
                m_ConMCCode = defaultStoreCode;
                m_OldGenMCCode = defaultStoreCode;
                m_OldConMCCode = defaultStoreCode;
                m_OldGenMCName = defaultStore;
                m_OldConMCName = defaultStore;
            }

            // Load repeat data before choosing the series, so the last-used
            // series can be pre-selected.
            loadRepeatDataByVchType();

            // Prefer the last-used series only when it exists in SeriesList;
            // otherwise fall back to "Main" or the first series.
            var preferredSeries = !string.IsNullOrWhiteSpace(_repeatVchSeriesName)
                && SeriesList.Contains(_repeatVchSeriesName)
                    ? _repeatVchSeriesName
                    : (SeriesList.Contains("Main") ? "Main" : SeriesList[0]);
            SeriesName = preferredSeries;
            // Runs after SeriesName, so it sees the series code committed by the validation that
            // the setter triggered.
            setLastVchDet();

            // SaveCommand is enabled only while IsSaveEnabled is true.
            SaveCommand = new RelayCommand(saveExecute, () => IsSaveEnabled);
            CloseCommand = new RelayCommand(closeExecute);
            AddVoucherCommand = new RelayCommand(addVoucherExecute);
            ToggleStarCommand = new RelayCommand(toggleStarExecute);

            initializeVoucherImageCommands();

            // Only input mode 2 gets the modify title. Every other mode shows the create title.
            Labels.PageTitle = _inputMode == 2
                ? "Modify Stock Journal" : "Create Stock Journal";

            // Subscribe to favorites changes to keep star state in sync with cards
            FavoritesService.FavoriteRemoved += onFavoriteRemoved;
            FavoritesService.FavoriteAdded += onFavoriteAdded;
            UpdateStarState();
        }

        public ObservableCollection<CreateInvoiceViewModel.ItemViewModel> ItemsGenerated { get; private set; }
        public ObservableCollection<CreateInvoiceViewModel.ItemViewModel> ItemsConsumed { get; private set; }
        public long VchCode => _vchCode;
        public int InputMode => _inputMode;

        /// <summary>
        /// Shows the history entries of the current voucher.
        /// </summary>
        public void showObjectHistory()
        {
            // No voucher number is passed, and a missing date falls back to the current moment.
            Services.ObjectHistoryLauncher.ShowForVoucher(
                vchCode:         _vchCode,
                vchType:         _vchType,
                vchSeriesCode:   _vchSeriesCode,
                vchNo:           "",
                vchDate:         Date ?? DateTime.Now);
        }

        /// <summary>
        /// The favourite star is offered in every mode except modify.
        /// </summary>
        public bool ShowStar => _inputMode != 2;
        public bool QuitAfterSaving { get => _quitAfterSaving; set => _quitAfterSaving = value; }
        public bool UsedForDuplicateVch { get; set; } = false;
        public event Action<short, long>? DuplicateVoucherRequested;
        public ObservableCollection<string> SeriesList { get; }
        public ObservableCollection<string> MatCentreList { get; }

        /// <summary>
        /// The setter stores and announces the new name before validating it, and it ignores the
        /// validation result. After a failed validation, the property shows the new name while
        /// _vchSeriesCode still holds the last accepted code. Assigning the same name again skips
        /// validation.
        /// </summary>
        public string? SeriesName
        {
            get => seriesName;
            set
            {
                if (seriesName == value) return;
                seriesName = value;
                raisePropertyChanged(nameof(SeriesName));
                txtVchSeries_ValidateEntry();
            }
        }

        public string VchDate
        {
            get => vchDate;
            // Text from the view is parsed. Blank or unparsable text yields null, which clears the
            // date.
            set => setDate(parseDateStable(value));
        }

        public DateTime? Date
        {
            get => date;
            set => setDate(value);
        }
        /// <summary>
        /// A third binding name over the same date field. It shares setDate, so all three names
        /// stay in step.
        /// </summary>
        public DateTime? SelectedDate { get => date; set => setDate(value); }
        /// <summary>
        /// Has no equality check, so every assignment, even of the same date, raises all three
        /// notifications and recalculates the weekday and the auto voucher number.
        /// </summary>
        private void setDate(DateTime? value)
        {
            date = value;
            raisePropertyChanged(nameof(VchDate));
            raisePropertyChanged(nameof(Date));
            raisePropertyChanged(nameof(SelectedDate));
            updateDayOfWeek();
            updateAutoVchNoOnDateChange();
        }

        // Parses "dd-MM-yyyy" using InvariantCulture to avoid locale mismatch
        private static DateTime? parseDateStable(string? s)
        {
            if (string.IsNullOrWhiteSpace(s)) return null;
            s = s.Trim();
            if (DateTime.TryParseExact(s, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.None, out var d1))
                return d1;
            if (DateTime.TryParse(s, out var d2)) return d2;
            return null;
        }

        public string? VchNumber
        {
            get => vchNumber;
            set { vchNumber = value; raisePropertyChanged(nameof(VchNumber)); }
        }
        // Voucher number is hidden for numbering type 3 and read-only for
        // numbering type 1.
        public bool IsVchNoVisible => m_udtVchNum == null || m_udtVchNum.NumberingType != 3;
        public bool IsVchNoEditable => m_udtVchNum == null || m_udtVchNum.NumberingType != 1;

        /// <summary>
        /// Returns false only after showing an error or after the user declines a warning, and in
        /// both cases it asks the view to focus the number field. Check results marked ShowWarning
        /// let the user accept a questionable number with Yes. If the service throws, the number is
        /// accepted.
        /// </summary>
        internal bool txtVchNo_ValidateEntry()
        {
            // Rejects a blank or duplicate voucher number; numbering type 3
            // needs no check.
            if (m_udtVchNum == null || m_udtVchNum.NumberingType == 3) return true;
            try
            {
                var check = _invoiceService!.checkForBlankDuplicateVchNo(
                    m_udtVchNum,
                    _vchSeriesCode,
                    _vchCode,
                    vchNumber ?? string.Empty,
                    _inputMode,
                    (int)_vchType);
                if (!check.IsValid)
                {
                    PopupService.Instance.FieldInvalidMsg(check.ErrorMessage, "Invalid Data !!");
                    RequestFocusOnVchNo?.Invoke(this, EventArgs.Empty);
                    return false;
                }
                if (check.ShowWarning)
                {
                    bool ok = PopupService.Instance.AskYesNo(check.ErrorMessage, "Invalid Data !!");
                    if (!ok)
                    {
                        RequestFocusOnVchNo?.Invoke(this, EventArgs.Empty);
                        return false;
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return true;
            }
        }
        internal void checkVchNoAndLabel()
        {
            if (m_udtVchNum != null && m_udtVchNum.NumberingType == 3)
            {
                // Sets the field directly and then raises the notification, so the setter's own
                // logic is bypassed.
                vchNumber = string.Empty;
                raisePropertyChanged(nameof(VchNumber));
            }
            raisePropertyChanged(nameof(IsVchNoVisible));
            raisePropertyChanged(nameof(IsVchNoEditable));
        }

        /// <summary>
        /// Validates the series text and commits it. Blank text fails without a message, and a
        /// previous-year view accepts the series without reloading anything. An unknown series
        /// fails with a message, and re-selecting the current code is a no-op. A new series is
        /// committed only after the sync entitlement check and the configuration load have both
        /// passed.
        /// </summary>
        internal bool txtVchSeries_ValidateEntry()
        {
            var trimmed = (seriesName ?? string.Empty).Trim();
            if (CommonFnc.BlankStr(trimmed)) return false;
            if (_isPrevFyView) { return true; }
            int code = Controller.Helpers.MasterHelper.masterName2CodeIfExist(
                Controller.Helpers.MasterHelper.series2MasterName(_vchType, trimmed), MasterConstants.SERIES_MAST);
            if (code == 0)
            {
                PopupService.Instance.FieldInvalidMsg("Invalid Voucher Series.", "Invalid Data !!");
                return false;
            }
            if (code == _vchSeriesCode) return true;

            // Per-voucher sync entitlement re-check on series change.
            if (CompSettings.EnableDataSyncToHO || CompSettings.EnableDataSyncToBO)
            {
                // Create mode checks the create action against a new voucher, with code 0 and no
                // original series. Modify mode passes the voucher code and the series it was
                // loaded under.
                SyncAction saSJ = _inputMode == 1 ? SyncAction.Create : SyncAction.Modify;
                long _nVchCode = (_inputMode == 1) ? 0L : _vchCode;
                long _orig = (_inputMode != 1) ? (_loadedDto?.tmpVchSeriesCode ?? 0) : 0;
                bool _deny = !new VoucherSyncEntitlementService().UserHasAccessToVoucherSyncAction(_vchType, saSJ, (long)code, _nVchCode, _orig, out string _smsg);
                if (_deny)
                {
                    PopupService.Instance.ShowWarning("Can't Create !", _smsg, null);
                    return false;
                }
            }

            // Pull series config BEFORE committing _vchSeriesCode, so a config-load
            // failure can cleanly revert to the previously valid series state.
            try
            {
                var udtVchConfig = new VchConfigService().Load(code);
                if (udtVchConfig == null)
                {
                    PopupService.Instance.FieldInvalidMsg("Could not load configuration for the selected series.", "Invalid Data !!");
                    return false;
                }
                m_udtVchConfig = udtVchConfig;
            }
            catch (Exception ex)
            {
                PopupService.Instance.FieldInvalidMsg($"Could not load series configuration: {ex.Message}", "Invalid Data !!");
                return false;
            }

            // Snapshot old series BEFORE overwriting — used below for OF carry-over clearing.
            m_OldVchSeriesCode = _vchSeriesCode;
            // From here the switch is committed; later steps fail softly and do not revert it.
            _vchSeriesCode = code;

            // OF carry-over: when series changes, clear an OF value whose type or
            // sub-details differ between the old and new configuration.
            if (m_OldVchSeriesCode != 0 && m_OldVchSeriesCode != _vchSeriesCode
                && _vchOtherInfo != null)
            {
                try
                {
                    var oldCfgSvc = new VchConfigService();
                    var oldCfg = oldCfgSvc.Load(m_OldVchSeriesCode);
                    var newCfg = m_udtVchConfig;
                    if (oldCfg != null && newCfg != null && oldCfg.OfDet != null && newCfg.OfDet != null)
                    {
                        while (_vchOtherInfo.OFValues.Count < 20) _vchOtherInfo.OFValues.Add("");
                        for (int i = 0; i < 20; i++)
                        {
                            // Stops at the shorter configuration. With 12 old slots and 8 new
                            // ones, only slots 0–7 are compared, and slots 8–19 keep their values.
                            if (i >= oldCfg.OfDet.Count || i >= newCfg.OfDet.Count) break;
                            bool keep = (oldCfg.OfDet[i].OFType == newCfg.OfDet[i].OFType)
                                && (oldCfg.OfDet[i].VchSubDetails == newCfg.OfDet[i].VchSubDetails);
                            if (!keep) _vchOtherInfo.OFValues[i] = "";
                        }
                    }
                }
                catch { /* non-fatal: user can clear OF values manually */ }
            }

            if (CompSettings.EnableSerialNoTracking || CompSettings.BatchByBatch || CompSettings.EnableMultiParamStock)
            {
                initializeSerialNumberDet();
            }

            // This first call still sees the previous series' numbering settings, because the new
            // ones are loaded below and the call is then repeated.
            checkVchNoAndLabel();

            // In modify mode the loaded voucher keeps its date. In other modes the date is reset
            // from the new series' default-date rule.
            if (_inputMode != 2)
            {
                updateTranDateSetting();
            }

            // Load the voucher numbering settings of this series.
            try
            {
                // If loading fails, the numbering is null, so the number becomes visible and
                // editable and blank/duplicate checks are skipped.
                m_udtVchNum = new VoucherNumberingService().load(code);
            }
            catch { m_udtVchNum = null; }
            checkVchNoAndLabel();
            applyVchNumberingLogic();

            // Switching series invalidates the auto-generated voucher number.
            updateAutoVchNoOnSeriesChange();

            // Refresh item list and grid dropdowns for the new series
            RequestRefreshItemList?.Invoke(this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// Does nothing until a series configuration is loaded. Default date type 1 picks today.
        /// Any other type picks the last repeat-voucher date when it is set, and the company
        /// beginning date otherwise.
        /// </summary>
        internal void updateTranDateSetting()
        {
            if (m_udtVchConfig == null) return;

            DateTime dt;
            if (m_udtVchConfig.DefaultDateType == 1)
            {
                dt = DateTime.Today;
            }
            else
            {
                if (!CommonFnc.ifZeroDate(_repeatVchDate))
                    dt = _repeatVchDate;
                else
                    dt = CompSettings.BegDate;
            }
            // Route through VchDate setter → setDate so bindings on both
            // VchDate and Date are notified.
            VchDate = dt.ToString("dd-MM-yyyy");
            // setDate has already refreshed the weekday through the VchDate setter, so this call
            // repeats that work.
            updateDayOfWeek();
        }
        public string DayOfWeekText
        {
            get => dayOfWeekText;
            set { dayOfWeekText = value; raisePropertyChanged(nameof(DayOfWeekText)); }
        }
        public string MatCentreGenerated
        {
            get => matCentreGenerated;
            set { matCentreGenerated = value; raisePropertyChanged(nameof(MatCentreGenerated)); }
        }
        public string MatCentreConsumed
        {
            get => matCentreConsumed;
            set { matCentreConsumed = value; raisePropertyChanged(nameof(MatCentreConsumed)); }
        }
        public string Narration
        {
            get => narration;
            set { narration = value; raisePropertyChanged(nameof(Narration)); }
        }

        /// <summary>Whether this voucher type is starred/favorited (shows in ribbon)</summary>
        public bool IsStarred
        {
            get => isStarred;
            set { isStarred = value; raisePropertyChanged(nameof(IsStarred)); }
        }

        // Summary footers
        public double QtyTotalGenerated
        {
            get => qtyTotalGenerated;
            set { qtyTotalGenerated = value; raisePropertyChanged(nameof(QtyTotalGenerated)); raisePropertyChanged(nameof(QtyTotalGeneratedFormatted)); }
        }
        public double AmountTotalGenerated
        {
            get => amountTotalGenerated;
            set { amountTotalGenerated = value; raisePropertyChanged(nameof(AmountTotalGenerated)); raisePropertyChanged(nameof(AmountTotalGeneratedFormatted)); }
        }
        public double QtyTotalConsumed
        {
            get => qtyTotalConsumed;
            set { qtyTotalConsumed = value; raisePropertyChanged(nameof(QtyTotalConsumed)); raisePropertyChanged(nameof(QtyTotalConsumedFormatted)); }
        }
        public double AmountTotalConsumed
        {
            get => amountTotalConsumed;
            set { amountTotalConsumed = value; raisePropertyChanged(nameof(AmountTotalConsumed)); raisePropertyChanged(nameof(AmountTotalConsumedFormatted)); }
        }

        /// <summary>
        /// Formats using the company's decimal counts. With QtyDecimal 2, a quantity total of 12.5
        /// shows as "12.50".
        /// </summary>
        public string QtyTotalGeneratedFormatted => qtyTotalGenerated.ToString("F" + CompSettings.QtyDecimal);
        public string AmountTotalGeneratedFormatted => amountTotalGenerated.ToString("F" + CompSettings.CurDecimal);
        public string QtyTotalConsumedFormatted => qtyTotalConsumed.ToString("F" + CompSettings.QtyDecimal);
        public string AmountTotalConsumedFormatted => amountTotalConsumed.ToString("F" + CompSettings.CurDecimal);

        /// <summary>
        /// Unlike the alt-quantity totals, the main-quantity totals raise no formatted-text
        /// notification.
        /// </summary>
        public double MainQtyTotalGenerated
        {
            get => mainQtyTotalGenerated;
            set { mainQtyTotalGenerated = value; raisePropertyChanged(nameof(MainQtyTotalGenerated)); }
        }
        public double AltQtyTotalGenerated
        {
            get => altQtyTotalGenerated;
            set { altQtyTotalGenerated = value; raisePropertyChanged(nameof(AltQtyTotalGenerated)); raisePropertyChanged(nameof(AltQtyTotalGeneratedFormatted)); }
        }
        public double MainQtyTotalConsumed
        {
            get => mainQtyTotalConsumed;
            set { mainQtyTotalConsumed = value; raisePropertyChanged(nameof(MainQtyTotalConsumed)); }
        }
        public double AltQtyTotalConsumed
        {
            get => altQtyTotalConsumed;
            set { altQtyTotalConsumed = value; raisePropertyChanged(nameof(AltQtyTotalConsumed)); raisePropertyChanged(nameof(AltQtyTotalConsumedFormatted)); }
        }

        /// <summary>
        /// With QtyDecimal 3 and an alt total of 4, this gives "(Alt. Qty. = 4.000)".
        /// </summary>
        public string AltQtyTotalGeneratedFormatted => "(Alt. Qty. = " + altQtyTotalGenerated.ToString("F" + CompSettings.QtyDecimal) + ")";
        public string AltQtyTotalConsumedFormatted => "(Alt. Qty. = " + altQtyTotalConsumed.ToString("F" + CompSettings.QtyDecimal) + ")";

        private bool _isPopupOpen;
        private object? _currentPopupPage;

        /// <summary>True when a full-screen popup overlay (CC, Vch Other Info, etc.) is visible.</summary>
        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set { _isPopupOpen = value; raisePropertyChanged(nameof(IsPopupOpen)); }
        }

        /// <summary>The page (Page/UserControl/Window) currently displayed in the popup overlay.</summary>
        public object? CurrentPopupPage
        {
            get => _currentPopupPage;
            set { _currentPopupPage = value; raisePropertyChanged(nameof(CurrentPopupPage)); }
        }

        // Callback fired when ClosePopup() runs — used by OpenPopupModal to resume execution
        private Action? _onPopupClosed;

        /// <summary>Hide the popup overlay.</summary>
        public void ClosePopup()
        {
            IsPopupOpen = false;
            CurrentPopupPage = null;
            var cb = _onPopupClosed;
            _onPopupClosed = null;
            cb?.Invoke();
        }

        /// <summary>Show any page/window inside the popup overlay.</summary>
        public void OpenPopup(object page, Action? onClose = null)
        {
            _onPopupClosed = onClose;
            CurrentPopupPage = page;
            IsPopupOpen = true;
        }

        /// <summary>
        /// Returns true when no allocation is needed, and otherwise returns the cost-centre
        /// service's result. Generated-item totals are passed as the asset amount and consumed-item
        /// totals as the liability amount, and the service can open showCCPopup for each account
        /// through the callback.
        /// </summary>
        private bool ShowCostCentreAllocation()
        {
            // The cost-centre popup only fires when the voucher type resolves to
            // full cost-centre allocation; otherwise saving goes on without it.
            if (Controller.Services.CostCentreService.GetModeForVchType(_vchType) != Controller.Services.CCVchMode.CC_FULL)
                return true;

            var assetGroup = sumItemAmounts(m_udtItemData, ItemsGenerated);
            var liabGroup  = sumItemAmounts(m_udtRMData,   ItemsConsumed);

            var result = Controller.Services.CostCentreService.GetCCInputForInvVch(
                CCEntries, liabGroup, assetGroup, _vchType,
                (accountName, amount, existingRows, vchType, invVch, amount2) =>
                    showCCPopup(accountName, amount, existingRows, vchType, invVch, amount2));
            return result;
        }

        /// <summary>Sums the save-time item amounts when any are present,
        /// otherwise the amounts shown in the grid.</summary>
        private static double sumItemAmounts(System.Collections.Generic.List<Controller.DTOs.ItemDetail>? saveTimeRows,
                                              System.Collections.Generic.IEnumerable<CreateInvoiceViewModel.ItemViewModel>? gridRows)
        {
            if (saveTimeRows is { Count: > 0 })
                return saveTimeRows.Sum(i => i?.Amt ?? 0.0);
            if (gridRows is null) return 0.0;
            return gridRows.Sum(i => i?.Amount ?? 0.0);
        }

        private Controller.DTOs.ControlMastersInVchDTO? _controlMastersCache;
        /// <summary>
        /// Series code the cached result belongs to. Starting at -1 makes the first call load,
        /// unless the series code is itself -1.
        /// </summary>
        private int _controlMastersCacheSeries = -1;

        /// <summary>Cached <c>getControlMastersInVch</c> result, keyed on the
        /// current voucher-series code. The cache invalidates automatically on
        /// series change via the key check.</summary>
        private Controller.DTOs.ControlMastersInVchDTO? getControlMastersInVchCached()
        {
            // A null result, including one caused by a failed load, is cached as well and is not
            // retried until the series code changes.
            if (_controlMastersCacheSeries == _vchSeriesCode)
                return _controlMastersCache;
            try { _controlMastersCache = new Controller.Services.VchSeriesConfigService().getControlMastersInVch(_vchSeriesCode); }
            catch { _controlMastersCache = null; }
            _controlMastersCacheSeries = _vchSeriesCode;
            return _controlMastersCache;
        }

        /// <summary>
        /// Shows the cost-centre page as a modal overlay. Rows come back only when the page reports
        /// that entry is done; otherwise the result is (false, null).
        /// </summary>
        private (bool saved, System.Collections.Generic.List<Controller.DTOs.CCDataDTO>? newRows)
            showCCPopup(string accountName, double amount,
                        System.Collections.Generic.List<Controller.DTOs.CCDataDTO>? existingRows,
                        int vchType, bool invVch, double amount2)
        {
            var ccPage = new Presentation.Views.FrmCCDetails();
            ccPage.SetData(accountName, amount, existingRows, vchType, invVch,
                           amount2, _vchSeriesCode, getControlMastersInVchCached());
            // The page's close request runs ClosePopup, which fires the modal callback and ends
            // the nested wait.
            ccPage.ViewModel.RequestClose += (s, e) => ClosePopup();
            bool done = OpenPopupModal(ccPage, () => ccPage.EntryDone);
            return (done, done ? ccPage.GetData() : null);
        }

        /// <summary>
        /// Opens a popup overlay and synchronously waits until it is closed before returning.
        /// Replaces <c>popup.ShowDialog()</c> for callers that need a modal UX without the
        /// full-Window overlay used by settings pages.
        /// </summary>
        public TResult? OpenPopupModal<TResult>(object page, Func<TResult> getResult)
        {
            TResult? result = default;
            var frame = new System.Windows.Threading.DispatcherFrame();
            bool resultCaptured = false;

            OpenPopup(page, () =>
            {
                if (!resultCaptured)
                {
                    result = getResult();
                    resultCaptured = true;
                }
                // Ends the frame at background priority, so work queued while closing runs before
                // control comes back to the caller.
                System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(
                    new System.Action(() => { frame.Continue = false; }),
                    System.Windows.Threading.DispatcherPriority.Background);
            });

            // Give the dispatcher one full render pass so the popup is visible before we block.
            System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Render, new System.Action(() => { }));

            System.Windows.Threading.Dispatcher.PushFrame(frame);
            return result;
        }

        // ── IsSaveEnabled / setCmdSaveEnableDisable ─────────────────────────────
        // Truth table:
        //   prev-FY view                                         → off (whole form read-only)
        //   modify mode + user lacks modify right                → off
        //   modify mode + external voucher with locked key data  → off
        //   modify mode + audited voucher (non-super user)       → off
        public bool IsSaveEnabled => !_saveDisabled;

        public void setCmdSaveEnableDisable()
        {
            // A previous-year view disables saving unconditionally and retitles the page; none of
            // the rights, external-lock or audit checks run.
            if (_isPrevFyView)
            {
                string pfyVchLabel;
                try { pfyVchLabel = new TranServices().VchType2FullName(_vchType); }
                catch { pfyVchLabel = "Stock Journal"; }
                Labels.PageTitle = $"View {pfyVchLabel}";
                _saveDisabled = true;
                raisePropertyChanged(nameof(IsSaveEnabled));
                (SaveCommand as RelayCommand)?.RaiseCanExecuteChanged();
                return;
            }

            // The policy calls return delegates, which are invoked at once here to get the current
            // user's answers.
            bool isSuperUser = Domain.Users.Policies.UserPolicy.isSuperUser()();
            bool hasModifyRight = isSuperUser || Domain.Users.Policies.VoucherPolicy.canModify(_vchType)();

            bool canEnable;
            if (_inputMode == 2 && !hasModifyRight)
                canEnable = false;
            else
                canEnable = true;

            // A loaded external voucher whose external data forbids editing key data counts as
            // locked.
            bool approvedExternal = _loadedDto != null
                && _loadedDto.External
                && _loadedDto.ExternalData != null
                && !_loadedDto.ExternalData.CanEditKeyData;
            // This replaces the value computed just above. Its condition includes the
            // missing-rights case, so the earlier result is carried forward and extended.
            if (_inputMode == 2 && (!hasModifyRight || approvedExternal))
                canEnable = false;
            else
                canEnable = true;

            // Audit gate — when voucher audit is enabled, a non-super user in
            // Modify mode cannot save an audited voucher (audit status 1) and
            // the page title changes to "View ... Voucher".
            bool auditLockedView = false;
            // The audit status is fetched only when voucher audit is enabled, the mode is modify,
            // the user is not a super user and the voucher has been saved. Status 1 locks saving
            // and switches the title to View.
            if (Controller.Constants.CompSettings.EnableVchAudit
                && _inputMode == 2
                && !isSuperUser
                && _vchCode > 0)
            {
                int auditStatus = _invoiceService!.getAuditStatus(_vchCode);
                if (auditStatus == 1)
                {
                    canEnable = false;
                    auditLockedView = true;
                }
            }
            if (Controller.Constants.CompSettings.EnableVchAudit && auditLockedView)
            {
                string auditVchLabel;
                try { auditVchLabel = new TranServices().VchType2FullName(_vchType); }
                catch { auditVchLabel = "Stock Journal"; }
                Labels.PageTitle = $"View {auditVchLabel} Voucher";
            }

            // Raising CanExecuteChanged makes the bound save button re-query the command's
            // can-execute, which reads IsSaveEnabled.
            _saveDisabled = !canEnable;
            raisePropertyChanged(nameof(IsSaveEnabled));
            (SaveCommand as RelayCommand)?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Assigned once in the constructor, with IsSaveEnabled as its can-execute check.
        /// </summary>
        public ICommand SaveCommand { get; }
    }
}
