/*
 * Drives a data-freezing settings screen with three modes: freezing all data up to a date,
 * freezing per voucher type by date or by selected series, and freezing by account balance. The
 * constructor builds the voucher rows and account master lists, reloads the stored freeze
 * configuration and picks the starting mode from it. On save, the date text is validated and the
 * path is chosen by the mode flags, checked in the order full, partial, account balance. Each path
 * asks for confirmation when the stored freeze level differs, then queues the repository writes
 * through runSaveWithProgress and reloads the configuration. The hosting view supplies the
 * account-balance grid through the AccBalRows delegates and listens to the progress, close and
 * add-rows events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Presentation.Services;
using Controller.DTOs;
using Controller.Interfaces;
using Presentation.Commands;
using Presentation.Views;
using Presentation.Helpers;
using Controller.Constants;
using Constants = Controller.Constants;
using Registry = Controller.Registry;
using FreezingService = Controller.Services.FreezingService;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Implements IDataErrorInfo, but the indexer checks only FreezeDate, so other bound fields
    /// never show validation errors.
    /// </summary>
    public class FrmDataFreezingViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        private bool _freezeData;
        private string _freezeDate;
        /// <summary>
        /// Mode flags. The load methods set all three together, but each public setter changes only
        /// its own flag, so the view must clear the other two.
        /// </summary>
        private bool _isFullDataFreezing;
        private bool _isPartialDataFreezing;
        private bool _isAccountBalanceFreezing;
        private bool _freezeAccountsOpeningBalance;
        private bool _freezeItemsOpeningBalance;
        private bool _freezeCostCentresOpeningBalance;
        private bool _freezeCurrencyConversion;
        private bool _freezeVatJournal;
        private bool _isSaving;

        public event PropertyChangedEventHandler PropertyChanged;

        private bool _isPopupOpen;
        /// <summary>
        /// Paired with CurrentPopupPage: OpenSelectedSeriesPopup sets the page before opening, and
        /// ClosePopup closes before clearing the page.
        /// </summary>
        public bool IsPopupOpen
        {
            get { return _isPopupOpen; }
            set { _isPopupOpen = value; onPropertyChanged(nameof(IsPopupOpen)); }
        }

        private object _currentPopupPage;
        public object CurrentPopupPage
        {
            get { return _currentPopupPage; }
            set { _currentPopupPage = value; onPropertyChanged(nameof(CurrentPopupPage)); }
        }

        public void ClosePopup()
        {
            IsPopupOpen = false;
            CurrentPopupPage = null;
        }

        /// <summary>
        /// Shows the series picker for one voucher row inside this screen's popup rather than a
        /// separate window. The close handler is wired only when the page's DataContext is the
        /// expected view model. If it is not, the page still opens, but nothing here closes it.
        /// </summary>
        public void OpenSelectedSeriesPopup(PartialFreezeRow row)
        {
            if (row == null) return;

            var selectedPage = new frmDataFreezeSelected(
                row.Name,
                row.VchType,
                row.FrzeCol);

            if (selectedPage.DataContext is frmDataFreezeSelectedViewModel vm)
            {
                vm.IsPopupMode = true;
                selectedPage.Title = vm.TitleText;
                // Runs for both outcomes. The row's series list and summary are replaced only when
                // the picker reports a save, and the popup closes in either case.
                vm.CloseRequested += (s, saved) =>
                {
                    if (saved)
                    {
                        var data = selectedPage.GetSelectedSeriesData();
                        // Reuses the returned collection when it is already a List and otherwise
                        // copies it, because FrzeCol holds a List.
                        row.FrzeCol = data as List<SeriesWiseFrzeDTO> ?? new List<SeriesWiseFrzeDTO>(data);
                        row.SelectedSeriesSummary = selectedPage.GetSelectedSeriesSummary();
                    }
                    ClosePopup();
                };
            }

            // The page is assigned only after the handler is attached, so a close raised from the
            // page always reaches ClosePopup.
            CurrentPopupPage = selectedPage;
            IsPopupOpen = true;
        }

        public bool IsSaving
        {
            get => _isSaving;
            set
            {
                _isSaving = value;
                onPropertyChanged(nameof(IsSaving));
            }
        }

        /// <summary>
        /// StartProgressRequested carries the expected duration, which runSaveWithProgress passes
        /// as 10 seconds. CompleteProgressRequested fires from its finally block. RequestClose
        /// fires only after the user dismisses the success popup.
        /// </summary>
        public event Action<TimeSpan> StartProgressRequested;
        public event Action CompleteProgressRequested;
        public event Action RequestClose;

        /// <summary>
        /// Both dates start empty. The FreezeCurrencyConversion and FreezeVatJournal setters fill
        /// them with CurFY when switched on while still blank.
        /// </summary>
        private string _currencyConversionDate = string.Empty;
        private string _vatJournalDate = string.Empty;

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>
        /// The order of steps matters. SeriesOptions must exist before buildVoucherRows hands it to
        /// every row, and VoucherRows must exist before loadCurrentFreezeState walks it.
        /// </summary>
        public FrmDataFreezingViewModel()
        {
            SaveCommand = new RelayCommand(executeSave, canExecuteSave);
            QuitCommand = new RelayCommand(executeQuit, canExecuteQuit);
            AddRowsCommand = new RelayCommand(executeAddRows);
            AddRowsOkCommand = new RelayCommand(executeAddRowsOk);
            AddRowsCancelCommand = new RelayCommand(executeAddRowsCancel);

            // These two strings are also the values loadCurrentFreezeState writes into each row's
            // SeriesSelection, so their text must not change independently.
            SeriesOptions = new ObservableCollection<string>
            {
                "All Series",
                "Selected Series",
            };
            buildVoucherRows();

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Data Freezing",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBackCommand)
                }
            };

            // Full mode is the default. selectModeFromPersistedState below overrides it only when
            // a stored freeze matches one of its branches.
            _freezeData = false;
            _freezeDate = string.Empty;
            _isFullDataFreezing = true;

            loadAccBalMasterLists();

            // Both calls write backing fields directly rather than going through the setters. This
            // means the IsAccountBalanceFreezing setter's grid load does not run here. It would
            // return early anyway, because AccBalRowsWriter is still null during construction.
            loadCurrentFreezeState();
            selectModeFromPersistedState();

            // The mode fields were set without notification, so bindings are told about all three
            // once the final values are known.
            onPropertyChanged(nameof(IsFullDataFreezing));
            onPropertyChanged(nameof(IsPartialDataFreezing));
            onPropertyChanged(nameof(IsAccountBalanceFreezing));
        }

        /// <summary>
        /// Chooses the starting mode with partial first, then full, then the account-level flag.
        /// For example, a stored full freeze wins even when DataFreezed4Account is also true. When
        /// none matches, the flags are left as they are.
        /// </summary>
        private void selectModeFromPersistedState()
        {
            var cfg = Constants.CompSettings.FreezConfig;
            if (cfg != null && cfg.DataFreezed && cfg.FreezeType == FreezeType.Partial)
            {
                _isFullDataFreezing = false;
                _isPartialDataFreezing = true;
                _isAccountBalanceFreezing = false;
            }
            else if (cfg != null && cfg.DataFreezed && cfg.FreezeType == FreezeType.Full)
            {
                _isFullDataFreezing = true;
                _isPartialDataFreezing = false;
                _isAccountBalanceFreezing = false;
            }
            else if (Constants.CompSettings.DataFreezed4Account)
            {
                _isFullDataFreezing = false;
                _isPartialDataFreezing = false;
                _isAccountBalanceFreezing = true;
            }
        }

        /// <summary>
        /// Reloads the stored configuration so Constants.CompSettings.FreezConfig is current, then
        /// copies it into the screen. A full freeze fills the checkbox and the date text. A partial
        /// freeze fills the matching voucher rows and the opening-balance and currency flags. Any
        /// other state, or any exception, leaves the full-freeze checkbox off and its date empty.
        /// </summary>
        private void loadCurrentFreezeState()
        {
            try
            {
                FreezingService.ReloadFreezeConfig();
                FreezeConfigDTO cfg = Constants.CompSettings.FreezConfig;
                if (cfg != null && cfg.DataFreezed && cfg.FreezeType == FreezeType.Full)
                {
                    _freezeData = true;
                    _freezeDate = cfg.FreezeDate.ToString("dd-MM-yyyy");
                }
                else if (cfg != null && cfg.DataFreezed && cfg.FreezeType == FreezeType.Partial)
                {
                    _isFullDataFreezing = false;
                    _isPartialDataFreezing = true;
                    _isAccountBalanceFreezing = false;

                    // Rows are matched to stored entries by VchType. A row with no entry, a null
                    // entry or an unfrozen entry keeps the defaults it was built with.
                    foreach (PartialFreezeRow view in VoucherRows)
                    {
                        FreezeVchConfigDTO inRow;
                        if (cfg.PartialFreezConfig != null
                            && cfg.PartialFreezConfig.TryGetValue(view.VchType, out inRow)
                            && inRow != null
                            && inRow.Frze)
                        {
                            view.Freeze = true;
                            // Only SeriesWise maps to "Selected Series". Every other stored type
                            // shows as "All Series".
                            view.SeriesSelection = inRow.FrzeType == PartialFreezeMode.SeriesWise ? "Selected Series" : "All Series";
                            // DateTime.MinValue is the stored marker for "no date" and is shown as
                            // empty text. tryParseDateOrMinValue turns empty text back into
                            // MinValue on save.
                            view.FreezeDate = inRow.FrzeDate == DateTime.MinValue ? string.Empty : inRow.FrzeDate.ToString("dd-MM-yyyy");
                            view.FrzeCol = inRow.FrzeCol ?? new List<SeriesWiseFrzeDTO>();
                            view.SelectedSeriesSummary = buildSeriesSummary(view.FrzeCol);
                        }
                    }

                    _freezeAccountsOpeningBalance = cfg.OpAccountBal;
                    _freezeItemsOpeningBalance = cfg.OpItemBal;
                    _freezeCostCentresOpeningBalance = cfg.OpCostCentreBal;
                    _freezeCurrencyConversion = cfg.CurrencyCon;
                    _currencyConversionDate = cfg.CurrencyConDate == DateTime.MinValue
                        ? string.Empty
                        : cfg.CurrencyConDate.ToString("dd-MM-yyyy");
                    // Partial mode and the full-freeze checkbox are exclusive on load, so the full
                    // date is cleared here.
                    _freezeData = false;
                    _freezeDate = string.Empty;
                }
                else
                {
                    _freezeData = false;
                    _freezeDate = string.Empty;
                }
            }
            catch
            {
                _freezeData = false;
                _freezeDate = string.Empty;
            }
        }

        /// <summary>
        /// Joins the non-blank series names with ", " for display. For example, names "A", null, "
        /// " and "B" give "A, B". A null or empty list gives an empty string.
        /// </summary>
        private static string buildSeriesSummary(List<SeriesWiseFrzeDTO> col)
        {
            if (col == null || col.Count == 0) return string.Empty;
            var names = new List<string>();
            foreach (var s in col)
            {
                if (!string.IsNullOrWhiteSpace(s?.VchSeriesName)) names.Add(s.VchSeriesName);
            }
            return string.Join(", ", names);
        }

        /// <summary>
        /// Each row gets a display name, the shared series options, whether the row is enabled, a
        /// voucher type code and a final false argument. The code is the key used in
        /// PartialFreezConfig on both load and save. Order, stock-transfer and quotation rows are
        /// enabled only when the matching company setting is on.
        /// </summary>
        private void buildVoucherRows()
        {
            bool orderProcessingEnabled = Constants.CompSettings.OrderProcessing;
            bool multiGodownEnabled = Constants.CompSettings.MultiGodown;
            bool saleQuotationEnabled = Constants.CompSettings.EnableSaleQuotation;
            bool purchaseQuotationEnabled = Constants.CompSettings.EnablePurchaseQuotation;

            VoucherRows = new ObservableCollection<PartialFreezeRow>
            {
                new PartialFreezeRow("Sales Order",        SeriesOptions, orderProcessingEnabled,   12, false),
                new PartialFreezeRow("Purchase Order",     SeriesOptions, orderProcessingEnabled,   13, false),
                new PartialFreezeRow("Sales",              SeriesOptions, true,                     9,  false),
                new PartialFreezeRow("Purchase",           SeriesOptions, true,                     2,  false),
                new PartialFreezeRow("Sales Return",       SeriesOptions, true,                     3,  false),
                new PartialFreezeRow("Purchase Return",    SeriesOptions, true,                     10, false),
                new PartialFreezeRow("Material Issue",     SeriesOptions, true,                     11, false),
                new PartialFreezeRow("Material Receipt",   SeriesOptions, true,                     4,  false),
                new PartialFreezeRow("Stock Transfer",     SeriesOptions, multiGodownEnabled,       5,  false),
                new PartialFreezeRow("Stock Journal",      SeriesOptions, true,                     8,  false),
                new PartialFreezeRow("Payment",            SeriesOptions, true,                     19, false),
                new PartialFreezeRow("Receipt",            SeriesOptions, true,                     14, false),
                new PartialFreezeRow("Journal",            SeriesOptions, true,                     16, false),
                new PartialFreezeRow("Contra",             SeriesOptions, true,                     15, false),
                new PartialFreezeRow("Debit Note",         SeriesOptions, true,                     17, false),
                new PartialFreezeRow("Credit Note",        SeriesOptions, true,                     18, false),
                new PartialFreezeRow("Sales Quotation",    SeriesOptions, saleQuotationEnabled,     26, false),
                new PartialFreezeRow("Purchase Quotation", SeriesOptions, purchaseQuotationEnabled, 27, false)
            };
        }

        public bool IsFullDataFreezing
        {
            get => _isFullDataFreezing;
            set
            {
                _isFullDataFreezing = value;
                onPropertyChanged(nameof(IsFullDataFreezing));
            }
        }

        public bool IsPartialDataFreezing
        {
            get => _isPartialDataFreezing;
            set
            {
                _isPartialDataFreezing = value;
                onPropertyChanged(nameof(IsPartialDataFreezing));
            }
        }

        public bool IsAccountBalanceFreezing
        {
            get => _isAccountBalanceFreezing;
            set
            {
                _isAccountBalanceFreezing = value;
                onPropertyChanged(nameof(IsAccountBalanceFreezing));
                // Switching this mode on reloads the account-balance grid from the repository.
                // Switching it off leaves the grid as it is.
                if (value) LoadAccountBalFreezeState();
            }
        }

        public ObservableCollection<PartialFreezeRow> VoucherRows { get; private set; }
        public ObservableCollection<string> SeriesOptions { get; }

        /// <summary>
        /// "Acc.Group" must match the text that MapAccBalType and MapAccBalTypeText compare
        /// against.
        /// </summary>
        public ObservableCollection<string> AccBalTypeOptions { get; } = new ObservableCollection<string>
        {
            "Acc.Group",
            "Account"
        };

        /// <summary>
        /// The option lists feed the grid's pickers. The two maps translate a chosen name back to
        /// its master code, ignoring case.
        /// </summary>
        public List<string> AccountGroupOptions { get; private set; } = new List<string>();
        public List<string> AccountOptions { get; private set; } = new List<string>();

        public IDictionary<string, int> AccountGroupNameToCode { get; private set; }
            = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        public IDictionary<string, int> AccountNameToCode { get; private set; }
            = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        public void ReloadAccBalMasterLists()
        {
            loadAccBalMasterLists();
        }

        /// <summary>
        /// Fetches account groups and accounts from the master service. The first argument, 1 or 2,
        /// is the same value MapAccBalType returns for "Acc.Group" and "Account". If the service
        /// cannot be resolved, the existing lists stay. Exceptions are swallowed, so a failure
        /// after the group step leaves new group lists and old account lists.
        /// </summary>
        private void loadAccBalMasterLists()
        {
            try
            {
                var svc = Registry.ServiceRegistry.Resolve<IMasterServiceRepository>();
                if (svc == null) return;

                var groups = svc.getMastersNameList(1, 0, 0, 0) ?? new List<(string MastName, int MastCode)>();
                // The option list keeps names that differ only by case, but the map keeps one
                // entry per name, using the first code. For example, ("Cash", 5) and ("CASH", 7)
                // give both names in the list and "Cash" → 5 in the map.
                AccountGroupOptions = groups.Where(g => !string.IsNullOrEmpty(g.Item1)).Select(g => g.Item1).ToList();
                AccountGroupNameToCode = groups
                    .Where(g => !string.IsNullOrEmpty(g.Item1))
                    .GroupBy(g => g.Item1, StringComparer.OrdinalIgnoreCase)
                    .ToDictionary(g => g.Key, g => g.First().Item2, StringComparer.OrdinalIgnoreCase);

                var accounts = svc.getMastersNameList(2, 0, 0, 0) ?? new List<(string MastName, int MastCode)>();
                AccountOptions = accounts.Where(a => !string.IsNullOrEmpty(a.Item1)).Select(a => a.Item1).ToList();
                AccountNameToCode = accounts
                    .Where(a => !string.IsNullOrEmpty(a.Item1))
                    .GroupBy(a => a.Item1, StringComparer.OrdinalIgnoreCase)
                    .ToDictionary(a => a.Key, a => a.First().Item2, StringComparer.OrdinalIgnoreCase);
            }
            catch { }
        }

        /// <summary>
        /// Only "Acc.Group", ignoring case, maps to 1. Any other text, including null or empty,
        /// maps to 2.
        /// </summary>
        public static int MapAccBalType(string typeText)
        {
            return string.Equals(typeText, "Acc.Group", StringComparison.OrdinalIgnoreCase) ? 1 : 2;
        }

        /// <summary>
        /// Only MasterConstants.AGRP_MAST maps to "Acc.Group". Every other code shows as "Account".
        /// </summary>
        public static string MapAccBalTypeText(int masterType)
        {
            return masterType == MasterConstants.AGRP_MAST ? "Acc.Group" : "Account";
        }

        /// <summary>
        /// The view sets these. The reader returns the grid's entries, the writer fills the grid,
        /// and the skip validator returns the 1-based number of a blank row, or zero or less when
        /// there is none.
        /// </summary>
        public Func<IList<AccountFreezeEntryDTO>> AccBalRowsReader { get; set; }
        public Action<IList<AccountFreezeEntryDTO>> AccBalRowsWriter { get; set; }
        public Func<int> AccBalSkipRowValidator { get; set; }

        /// <summary>
        /// -1 means no row is requested. Setting a value notifies the view so it can move to the
        /// offending grid row.
        /// </summary>
        private int _requestedAccBalErrorRow = -1;
        public int RequestedAccBalErrorRow
        {
            get => _requestedAccBalErrorRow;
            set { _requestedAccBalErrorRow = value; onPropertyChanged(nameof(RequestedAccBalErrorRow)); }
        }

        /// <summary>
        /// Fills the grid with the stored account-freeze entries. It does nothing when no writer is
        /// attached or the repository cannot be resolved. A null result is written as an empty
        /// list, which clears the grid. Exceptions are swallowed.
        /// </summary>
        public void LoadAccountBalFreezeState()
        {
            if (AccBalRowsWriter == null) return;
            try
            {
                var repo = Registry.ServiceRegistry.Resolve<IFreezingRepository>();
                if (repo == null) return;
                IList<AccountFreezeEntryDTO> rows = repo.LoadAccountFreezeRows() ?? new List<AccountFreezeEntryDTO>();
                AccBalRowsWriter(rows);
            }
            catch { }
        }

        /// <summary>
        /// Raised only with a positive row count. Adding the rows is left to the subscriber.
        /// </summary>
        public event System.EventHandler<int> AddRowsConfirmed;

        public ICommand AddRowsCommand { get; }
        public ICommand AddRowsOkCommand { get; }
        public ICommand AddRowsCancelCommand { get; }

        private bool _isAddRowsPopupOpen;
        public bool IsAddRowsPopupOpen
        {
            get { return _isAddRowsPopupOpen; }
            set { _isAddRowsPopupOpen = value; onPropertyChanged(nameof(IsAddRowsPopupOpen)); }
        }

        private string _addRowsInput = "0";
        public string AddRowsInput
        {
            get { return _addRowsInput; }
            set { _addRowsInput = value; onPropertyChanged(nameof(AddRowsInput)); }
        }

        /// <summary>
        /// Resets the input to "0" each time, so a value from an earlier use never carries over.
        /// </summary>
        private void executeAddRows(object parameter)
        {
            AddRowsInput = "0";
            IsAddRowsPopupOpen = true;
        }

        /// <summary>
        /// Only text that parses to a positive integer raises the event. For example, "5" raises it
        /// with 5, while "0", "-3" or "abc" just close the popup.
        /// </summary>
        private void executeAddRowsOk(object parameter)
        {
            int rowsToAdd;
            if (int.TryParse(AddRowsInput, out rowsToAdd) && rowsToAdd > 0)
            {
                AddRowsConfirmed?.Invoke(this, rowsToAdd);
            }
            IsAddRowsPopupOpen = false;
        }

        private void executeAddRowsCancel(object parameter)
        {
            IsAddRowsPopupOpen = false;
        }

        public bool FreezeAccountsOpeningBalance
        {
            get => _freezeAccountsOpeningBalance;
            set { _freezeAccountsOpeningBalance = value; onPropertyChanged(nameof(FreezeAccountsOpeningBalance)); }
        }

        public bool FreezeItemsOpeningBalance
        {
            get => _freezeItemsOpeningBalance;
            set { _freezeItemsOpeningBalance = value; onPropertyChanged(nameof(FreezeItemsOpeningBalance)); }
        }

        public bool FreezeCostCentresOpeningBalance
        {
            get => _freezeCostCentresOpeningBalance;
            set { _freezeCostCentresOpeningBalance = value; onPropertyChanged(nameof(FreezeCostCentresOpeningBalance)); }
        }

        public bool FreezeCurrencyConversion
        {
            get => _freezeCurrencyConversion;
            set
            {
                _freezeCurrencyConversion = value;
                // Seeds the date with CurFY only when it is blank. Switching the flag off keeps
                // whatever date text is there.
                if (value && string.IsNullOrWhiteSpace(_currencyConversionDate))
                {
                    _currencyConversionDate = Constants.CompSettings.CurFY.ToString("dd-MM-yyyy");
                    onPropertyChanged(nameof(CurrencyConversionDate));
                }
                onPropertyChanged(nameof(FreezeCurrencyConversion));
            }
        }

        public string CurrencyConversionDate
        {
            get => _currencyConversionDate;
            set { _currencyConversionDate = value; onPropertyChanged(nameof(CurrencyConversionDate)); }
        }

        public bool FreezeVatJournal
        {
            get => _freezeVatJournal;
            set
            {
                _freezeVatJournal = value;
                // Follows the same pattern as currency conversion: a blank VAT journal date is
                // seeded from CurFY when switched on.
                if (value && string.IsNullOrWhiteSpace(_vatJournalDate))
                {
                    _vatJournalDate = Constants.CompSettings.CurFY.ToString("dd-MM-yyyy");
                    onPropertyChanged(nameof(VatJournalDate));
                }
                onPropertyChanged(nameof(FreezeVatJournal));
            }
        }

        public string VatJournalDate
        {
            get => _vatJournalDate;
            set { _vatJournalDate = value; onPropertyChanged(nameof(VatJournalDate)); }
        }

        /// <summary>
        /// These flags follow the company settings and control which options the view shows. The
        /// VAT journal option shows only when SalesTaxType is 0.
        /// </summary>
        public bool ShowCostCentresOpeningBalance => Constants.CompSettings.CostCentres;
        public bool ShowCurrencyConversion => Constants.CompSettings.MultiCurrency;
        public bool ShowVatJournal => Constants.CompSettings.SalesTaxType == 0;

        public bool FreezeData
        {
            get => _freezeData;
            set
            {
                _freezeData = value;
                // A blank full-freeze date is seeded with CurFY when the checkbox is ticked. The
                // date is notified before the flag, so its validation error updates first.
                if (value && string.IsNullOrWhiteSpace(_freezeDate))
                {
                    _freezeDate = Constants.CompSettings.CurFY.ToString("dd-MM-yyyy");
                    onPropertyChanged(nameof(FreezeDate));
                }
                onPropertyChanged(nameof(FreezeData));
            }
        }

        /// <summary>
        /// Reads the live settings rather than a field. It is refreshed only by the explicit
        /// notification after a full-freeze save.
        /// </summary>
        public string FreezeStatusText
        {
            get
            {
                var cfg = Constants.CompSettings.FreezConfig;
                if (cfg != null && cfg.DataFreezed && cfg.FreezeType == FreezeType.Full)
                {
                    return $"( Data currently frozen upto {cfg.FreezeDate:dd-MM-yyyy} )";
                }
                return "( Data currently not frozen )";
            }
        }

        public string FreezeDate
        {
            get => _freezeDate;
            set { _freezeDate = value; onPropertyChanged(nameof(FreezeDate)); }
        }

        public ICommand SaveCommand { get; }
        public ICommand QuitCommand { get; }

        /// <summary>
        /// Null here means there is no object-level error. All messages come from the per-property
        /// indexer.
        /// </summary>
        public string Error => null;

        /// <summary>
        /// Uses the same two rules as executeSave: a date is required when freezing is on, and any
        /// non-blank date must match dd-MM-yyyy. Text with slashes or a single-digit day therefore
        /// shows the format error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string error = null;
                if (columnName == nameof(FreezeDate))
                {
                    if (FreezeData && string.IsNullOrWhiteSpace(FreezeDate))
                    {
                        error = "Date is required when freezing data.";
                    }
                    else if (!string.IsNullOrWhiteSpace(FreezeDate) && !isValidDateFormat(FreezeDate))
                    {
                        error = "Date must be in DD-MM-YYYY format.";
                    }
                }
                return error;
            }
        }

        /// <summary>
        /// The exact pattern with the invariant culture accepts only dash-separated, two-digit day
        /// and month values, whatever the machine's regional settings.
        /// </summary>
        private bool isValidDateFormat(string dateString)
        {
            if (string.IsNullOrWhiteSpace(dateString))
                return false;

            DateTime result;
            return DateTime.TryParseExact(dateString, "dd-MM-yyyy",
                CultureInfo.InvariantCulture, DateTimeStyles.None, out result);
        }

        private void onPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private bool canExecuteSave(object parameter)
        {
            return true;
        }

        private bool canExecuteQuit(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Goes back through the application's navigation service, unlike the top-bar back command,
        /// which uses the WPF frame of the element passed in.
        /// </summary>
        private void executeQuit(object parameter)
        {
            NavigationService.Instance.GoBack();
        }

        /// <summary>
        /// These two checks run before the mode is looked at, so they apply to the full-freeze date
        /// text in every mode.
        /// </summary>
        private void executeSave(object parameter)
        {
            if (FreezeData && string.IsNullOrWhiteSpace(FreezeDate))
            {
                PopupService.Instance.ShowWarning("Validation Error", "Date is required when freezing data.");
                return;
            }

            if (!string.IsNullOrWhiteSpace(FreezeDate) && !isValidDateFormat(FreezeDate))
            {
                PopupService.Instance.ShowWarning("Validation Error", "Date must be in DD-MM-YYYY format.");
                return;
            }

            saveDataFreezing();
        }

        /// <summary>
        /// Exactly one path runs, tested in the order full, partial, account balance. If no flag is
        /// set, nothing is saved and no message is shown.
        /// </summary>
        private void saveDataFreezing()
        {
            if (_isFullDataFreezing)
            {
                saveFullFreezePath();
                return;
            }
            if (_isPartialDataFreezing)
            {
                savePartialFreezePath();
                return;
            }
            if (_isAccountBalanceFreezing)
            {
                saveAccountBalFreezePath();
                return;
            }
        }

        /// <summary>
        /// Marks the screen as saving and starts the progress display. It then queues the work at
        /// Background priority, so the UI can render the progress state before the synchronous work
        /// runs on the UI thread. Because the work runs later, its exceptions are caught here, not
        /// in the caller's try block. The finally block always clears IsSaving and ends the
        /// progress.
        /// </summary>
        private void runSaveWithProgress(Action work, string successMsg, string debugTag)
        {
            IsSaving = true;
            StartProgressRequested?.Invoke(TimeSpan.FromSeconds(10));
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Background,
                new System.Action(delegate()
                {
                    try
                    {
                        work();
                        // The screen closes only after the user dismisses the success message.
                        PopupService.Instance.ShowSuccess("Data Freezing", successMsg, delegate { RequestClose?.Invoke(); });
                    }
                    catch (System.Exception ex)
                    {
                        // Shows the outer message and, when the exception is wrapped, the
                        // innermost type and message. For example, an outer update error wrapping
                        // an InvalidOperationException adds "[Inner] InvalidOperationException: …"
                        // after a blank line.
                        System.Exception root = ex;
                        while (root.InnerException != null) root = root.InnerException;
                        string label = ex.Message;
                        if (!object.ReferenceEquals(root, ex))
                            label = label + System.Environment.NewLine + System.Environment.NewLine + "[Inner] " + root.GetType().Name + ": " + root.Message;
                        PopupService.Instance.ShowError("Data Freezing", "Failed to save: " + label);
                    }
                    finally
                    {
                        IsSaving = false;
                        CompleteProgressRequested?.Invoke();
                    }
                }));
        }

        /// <summary>
        /// Validates the full-freeze date, asks before replacing a partial or account-level freeze,
        /// then queues the write. The catch below covers only the steps before queuing.
        /// </summary>
        private void saveFullFreezePath()
        {
            try
            {
                IFreezingRepository repo = Registry.ServiceRegistry.Resolve<IFreezingRepository>();
                if (repo == null)
                {
                    PopupService.Instance.ShowWarning("Data Freezing", "Freezing service is not available. Please restart and try again.");
                    return;
                }

                // A missing configuration is replaced by a new instance, so the flag checks below
                // need no null test.
                FreezeConfigDTO compSettingsFrzCfg = Constants.CompSettings.FreezConfig ?? new FreezeConfigDTO();
                bool currentlyPartiallyFrozen = compSettingsFrzCfg.DataFreezed && compSettingsFrzCfg.FreezeType == FreezeType.Partial;
                bool currentlyAccountFrozen = Constants.CompSettings.DataFreezed4Account;
                string menuKey = "M02-04-01";

                // Stays MinValue when freezing is being turned off. In that case writeDate is
                // derived from BegFY instead.
                DateTime freezeUpTo = DateTime.MinValue;
                if (_freezeData)
                {
                    if (!DateTime.TryParseExact(_freezeDate, "dd-MM-yyyy",
                        CultureInfo.InvariantCulture, DateTimeStyles.None, out freezeUpTo))
                    {
                        PopupService.Instance.ShowWarning("Validation Error", "Date must be in DD-MM-YYYY format.");
                        return;
                    }
                    string fyErr;
                    // The date must pass the current financial-year check and must also not fall
                    // before BegFY.
                    if (!FreezingService.ValidDateInCurFY(freezeUpTo, "Date", out fyErr))
                    {
                        PopupService.Instance.ShowWarning("Validation Error", fyErr);
                        return;
                    }
                    if (freezeUpTo < Constants.CompSettings.BegFY)
                    {
                        PopupService.Instance.ShowWarning("Validation Error", "Freezing date should not be before the begining F.Y.");
                        return;
                    }

                    // Confirmation is asked only when another level is in place. A partial freeze
                    // is checked before the account-level flag, so at most one question is asked.
                    if (currentlyPartiallyFrozen)
                    {
                        if (!PopupService.Instance.AskYesNo("The Data has already been frozen Partially. Do you want to change the Data freezing Level ?", "Continue ?"))
                            return;
                    }
                    else if (currentlyAccountFrozen)
                    {
                        if (!PopupService.Instance.AskYesNo("The Data has already been frozen at Account level. Do you want to change the Data freezing Level ?", "Continue ?"))
                            return;
                    }
                }
                else
                {
                    if (currentlyPartiallyFrozen)
                    {
                        if (!PopupService.Instance.AskYesNo("The Data had already been frozen Partially. Do you want to Remove Data freezing ?", "Continue ?"))
                            return;
                    }
                    else if (currentlyAccountFrozen)
                    {
                        if (!PopupService.Instance.AskYesNo("The Data had already been frozen at Account level. Do you want to Remove Data freezing ?", "Continue ?"))
                            return;
                    }
                }

                bool enabling = _freezeData;
                // Removing the freeze writes the day before BegFY, which lies before any date in
                // the financial year.
                DateTime writeDate = enabling ? freezeUpTo : Constants.CompSettings.BegFY.AddDays(-1);

                runSaveWithProgress(delegate()
                {
                    repo.UpdateFullFreeze(writeDate, enabling, 0);
                    // The account-level freeze data is deleted on every full save, whether
                    // freezing is being turned on or off.
                    repo.DeleteData4AccountFreezing();

                    var log = new Controller.Services.UserLogService();
                    log.writeUtilitiesLog(menuKey, enabling
                        ? "Full freeze enabled upto " + writeDate.ToString("dd-MM-yyyy")
                        : "Full freeze removed");

                    // The cache is flushed before the reload, so FreezConfig, and the status text
                    // built from it, reflect what was just written.
                    repo.FlushDbContextCache();
                FreezingService.ReloadFreezeConfig();
                onPropertyChanged(nameof(FreezeStatusText));
                }, "Data freezing settings saved successfully.", "FREEZE-SAVE");
            }
            catch (Exception ex)
            {
                Exception root = ex;
                while (root.InnerException != null) root = root.InnerException;
                string label = ex.Message;
                if (!ReferenceEquals(root, ex))
                    label += Environment.NewLine + Environment.NewLine + "[Inner] " + root.GetType().Name + ": " + root.Message;
                PopupService.Instance.ShowError("Data Freezing", "Failed to save: " + label);
            }
        }

        /// <summary>
        /// Builds a fresh partial configuration from the voucher rows and flags, validates it, asks
        /// before replacing a full freeze, then queues the write. Nothing is asked or written when
        /// validation fails.
        /// </summary>
        private void savePartialFreezePath()
        {
            try
            {
                IFreezingRepository repo = Registry.ServiceRegistry.Resolve<IFreezingRepository>();
                if (repo == null)
                {
                    PopupService.Instance.ShowWarning("Data Freezing", "Freezing service is not available. Please restart and try again.");
                    return;
                }

                FreezeConfigDTO compSettingsFrz = Constants.CompSettings.FreezConfig ?? new FreezeConfigDTO();
                bool currentlyFullyFrozen = compSettingsFrz.DataFreezed && compSettingsFrz.FreezeType == FreezeType.Full;
                string menuKey = "M02-04-01";

                FreezeConfigDTO dto = new FreezeConfigDTO();
                dto.DataFreezed = true;
                dto.FreezeType = FreezeType.Partial;
                dto.OpAccountBal = _freezeAccountsOpeningBalance;
                dto.OpItemBal = _freezeItemsOpeningBalance;
                // Cost-centre and currency flags are saved as on only when the matching company
                // feature is also enabled.
                dto.OpCostCentreBal = _freezeCostCentresOpeningBalance && Constants.CompSettings.CostCentres;
                dto.CurrencyCon = _freezeCurrencyConversion && Constants.CompSettings.MultiCurrency;

                foreach (PartialFreezeRow view in VoucherRows)
                {
                    // Rows with VchType 0 are left out of the saved map. Every other row is
                    // written, even when not frozen, so its settings are kept.
                    if (view.VchType == 0) continue;
                    FreezeVchConfigDTO row = new FreezeVchConfigDTO();
                    row.VchType = view.VchType;
                    // A row disabled by company settings is saved unfrozen, even if its checkbox
                    // is ticked.
                    row.Frze = view.IsRowEnabled && view.Freeze;
                    // ApplyToAllOnly forces date-wise freezing. Otherwise "Selected Series" gives
                    // series-wise and anything else gives date-wise.
                    row.FrzeType = view.ApplyToAllOnly ? PartialFreezeMode.DateWise
                        : view.IsSelectedSeries ? PartialFreezeMode.SeriesWise
                        : PartialFreezeMode.DateWise;
                    // Blank or unparseable text becomes MinValue, which validatePartialDto rejects
                    // for a frozen date-wise row.
                    row.FrzeDate = tryParseDateOrMinValue(view.FreezeDate);
                    row.FrzeCol = view.FrzeCol ?? new List<SeriesWiseFrzeDTO>();
                    dto.PartialFreezConfig[view.VchType] = row;
                }
                dto.CurrencyConDate = tryParseDateOrMinValue(_currencyConversionDate);

                string validationErr = validatePartialDto(dto);
                if (validationErr != null)
                {
                    PopupService.Instance.ShowWarning("Validation Error", validationErr);
                    return;
                }

                if (currentlyFullyFrozen)
                {
                    if (!PopupService.Instance.AskYesNo("The Data has already been frozen Fully. Do you want to change the Data freezing Level ?", "Continue ?"))
                        return;
                }

                // The finished configuration is captured in a local for the queued work.
                FreezeConfigDTO cfgToSave = dto;
                runSaveWithProgress(delegate()
                {
                    repo.UpdatePartialFreeze(cfgToSave);

                    var log = new Controller.Services.UserLogService();
                    log.writeUtilitiesLog(menuKey, "Partial freeze saved (" + countActivePartialRows(cfgToSave) + " voucher types configured)");

                    repo.FlushDbContextCache();
                FreezingService.ReloadFreezeConfig();
                }, "Partial data freezing settings saved successfully.", "FREEZE-SAVE-PARTIAL");
            }
            catch (Exception ex)
            {
                Exception root = ex;
                while (root.InnerException != null) root = root.InnerException;
                string label = ex.Message;
                if (!ReferenceEquals(root, ex))
                    label += Environment.NewLine + Environment.NewLine + "[Inner] " + root.GetType().Name + ": " + root.Message;
                PopupService.Instance.ShowError("Data Freezing", "Failed to save: " + label);
            }
        }

        /// <summary>
        /// Returns the first error message found, or null when the configuration is valid. Only
        /// enabled rows with a frozen entry are checked. For example, a frozen date-wise Sales row
        /// with an empty date returns "Freezing date not specified for Sales.". The currency date
        /// is checked after all rows, only when currency conversion is on.
        /// </summary>
        private string validatePartialDto(FreezeConfigDTO cfg)
        {
            foreach (PartialFreezeRow row in VoucherRows)
            {
                FreezeVchConfigDTO dtoRow;
                bool hasRow = cfg.PartialFreezConfig.TryGetValue(row.VchType, out dtoRow);
                if (!row.IsRowEnabled || !hasRow || dtoRow == null || !dtoRow.Frze) continue;

                if (dtoRow.FrzeType == PartialFreezeMode.None)
                    return "Freezing type for " + row.Name + " is not defined.";
                if (dtoRow.FrzeType == PartialFreezeMode.SeriesWise)
                {
                    if (dtoRow.FrzeCol == null || dtoRow.FrzeCol.Count == 0)
                        return row.Name + " Series are not configured for freezing.";
                }
                if (dtoRow.FrzeType == PartialFreezeMode.DateWise)
                {
                    if (dtoRow.FrzeDate == DateTime.MinValue)
                        return "Freezing date not specified for " + row.Name + ".";
                    string fyErr;
                    if (!FreezingService.ValidDateInCurFY(dtoRow.FrzeDate, "Date", out fyErr))
                        return fyErr;
                }
            }

            if (cfg.CurrencyCon)
            {
                if (cfg.CurrencyConDate == DateTime.MinValue)
                    return "Freezing date not specified for Currency Conversion.";
                string fyErr;
                if (!FreezingService.ValidDateInCurFY(cfg.CurrencyConDate, "Date", out fyErr))
                    return fyErr;
            }

            return null;
        }

        /// <summary>
        /// Returns MinValue, the "no date" marker, for blank input or anything not in dd-MM-yyyy
        /// form.
        /// </summary>
        private static DateTime tryParseDateOrMinValue(string s)
        {
            if (string.IsNullOrWhiteSpace(s)) return DateTime.MinValue;
            DateTime d;
            return DateTime.TryParseExact(s, "dd-MM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out d)
                ? d : DateTime.MinValue;
        }

        /// <summary>
        /// Counts the frozen entries for the log message. For example, 18 saved rows with 3 frozen
        /// give "3 voucher types configured".
        /// </summary>
        private static int countActivePartialRows(FreezeConfigDTO cfg)
        {
            int count = 0;
            foreach (KeyValuePair<int, FreezeVchConfigDTO> kv in cfg.PartialFreezConfig)
            {
                if (kv.Value != null && kv.Value.Frze) count++;
            }
            return count;
        }

        /// <summary>
        /// Goes back within the page's navigation frame when it can, and otherwise closes the
        /// window holding the element. A parameter that is not a DependencyObject does nothing.
        /// </summary>
        private void executeBackCommand(object parameter)
        {
            if (parameter is DependencyObject depObj)
            {
                System.Windows.Navigation.NavigationService navService = System.Windows.Navigation.NavigationService.GetNavigationService(depObj);
                if (navService != null && navService.CanGoBack)
                {
                    navService.GoBack();
                }
                else
                {
                    Window window = Window.GetWindow(depObj);
                    window?.Close();
                }
            }
        }

        /// <summary>
        /// The steps run in this order: grid delegate present, confirmation when a full freeze
        /// exists, blank-row check, reading the entries, then either confirming an empty save or
        /// validating the entries. The repository is resolved only after all of that, just before
        /// the write is queued.
        /// </summary>
        private void saveAccountBalFreezePath()
        {
            try
            {
                if (AccBalRowsReader == null)
                {
                    PopupService.Instance.ShowWarning("Data Freezing", "Account-Balance grid is not initialised. Please reopen the form.");
                    return;
                }

                FreezeConfigDTO compSettingsFrzCfg = Constants.CompSettings.FreezConfig;
                bool currentlyFrozen = compSettingsFrzCfg != null
                    && compSettingsFrzCfg.DataFreezed
                    && compSettingsFrzCfg.FreezeType == FreezeType.Full;

                if (currentlyFrozen)
                {
                    if (!PopupService.Instance.AskYesNo("The Data has already been frozen Fully. Do you want to change the Data freezing Level ?", "Continue ?"))
                        return;
                }

                if (AccBalSkipRowValidator != null)
                {
                    int skipRow = AccBalSkipRowValidator();
                    if (skipRow > 0)
                    {
                        PopupService.Instance.ShowWarning("Invalid Data !", "Row No. - " + skipRow + " is blank.");
                        // The skip validator reports a 1-based row, while the view expects a
                        // zero-based index, so 1 is subtracted. The service's error row below is
                        // passed through unchanged.
                        RequestedAccBalErrorRow = skipRow - 1;
                        return;
                    }
                }

                IList<AccountFreezeEntryDTO> entriesToSave = AccBalRowsReader() ?? new List<AccountFreezeEntryDTO>();

                // An empty grid is not rejected, because saving it is confirmed with the user
                // instead. Validation runs only when there are entries.
                if (entriesToSave.Count == 0)
                {
                    if (!PopupService.Instance.AskYesNo("No data has been entered. Do you still want to continue ?", "Continue ?"))
                        return;
                }
                else
                {
                    string accErr = null;
                    int accErrRow = 0;
                    if (!FreezingService.ValidateAccountBalanceFreeze(entriesToSave, ref accErr, ref accErrRow))
                    {
                        PopupService.Instance.ShowWarning("Invalid Data !!", accErr);
                        RequestedAccBalErrorRow = accErrRow;
                        return;
                    }
                }

                IFreezingRepository repo = Registry.ServiceRegistry.Resolve<IFreezingRepository>();
                if (repo == null)
                {
                    PopupService.Instance.ShowWarning("Data Freezing", "Freezing service is not available. Please restart and try again.");
                    return;
                }

                // When a full freeze was active, the queued work first turns it off using the same
                // before-BegFY date as the full path. Only then are the account entries written.
                bool clearMaster = currentlyFrozen;

                runSaveWithProgress(delegate ()
                {
                    if (clearMaster)
                    {
                        repo.UpdateFullFreeze(Constants.CompSettings.BegFY.AddDays(-1), false, 0);
                    }
                    repo.SaveAccountBalanceFreeze(entriesToSave, 0);

                    var log = new Controller.Services.UserLogService();
                    log.writeUtilitiesLog("M02-04-01",
                        "Account-balance freeze saved (" + entriesToSave.Count + " entries)");

                    repo.FlushDbContextCache();
                FreezingService.ReloadFreezeConfig();
                }, "Account-Balance data freezing settings saved successfully.", "FREEZE-SAVE-ACCBAL");
            }
            catch (Exception ex)
            {
                Exception root = ex;
                while (root.InnerException != null) root = root.InnerException;
                string label = ex.Message;
                if (!ReferenceEquals(root, ex))
                    label += Environment.NewLine + Environment.NewLine + "[Inner] " + root.GetType().Name + ": " + root.Message;
                PopupService.Instance.ShowError("Data Freezing", "Failed to save: " + label);
            }
        }
    }
}
