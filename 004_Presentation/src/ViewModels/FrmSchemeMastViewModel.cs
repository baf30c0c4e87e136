/*
 * Backs the scheme master form for both creating a scheme (mode 1) and modifying a stored one
 * (mode 2). It holds the header fields, party range, eleven voucher-type toggles with their series
 * mode, and a four-step configuration cascade whose option lists UpdateState rebuilds after each
 * accepted change. The view supplies the public delegates so this class can read, fill and
 * validate the date and detail grids without holding them. Saving runs ValidateHeaderEntries, then
 * ValidateBeforeSave, then buildDto and the create or modify service call. Loading maps the stored
 * integer codes back to option strings while a flag suppresses the clear-grid prompt the
 * configuration setters would otherwise show.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Controller.Constants;
using Controller.DTOs;
using Controller.Services;
using Controller.Registry;
using Domain.Users.Policies;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
    public partial class FrmSchemeMastViewModel : INotifyPropertyChanged, IKeyHandler
    {
        /// <summary>
        /// Compared against 1 and 2 throughout: 2 loads by name, saves through modifySchemeMast and
        /// enables copy, previous and next; any other value saves through createSchemeMast.
        /// </summary>
        private int _mode = 1;
        public int Mode => _mode;

        /// <summary>
        /// Set only from dto.tmpCode when a DTO is loaded in modify mode; while it is 0, delete,
        /// previous, next and the constructor's transaction check all do nothing.
        /// </summary>
        private long _schemeCode;
        public long SchemeCode => _schemeCode;
        private string _modifyName;
        /// <summary>
        /// Name of the loaded master, set only in modify mode. Unlike SchemeName it does not follow
        /// the user's edits, so it stays the lookup key for modify saves, rights checks, copy and
        /// previous/next navigation.
        /// </summary>
        private string _oldName;
        /// <summary>
        /// Captured once at construction; after a successful create, the saved name is passed to
        /// it, and a true result sends navigation back instead of showing the success popup.
        /// </summary>
        private readonly Action<string> _masterReturn = MasterFormHelper.CaptureReturnCallback();
        private string _selectPartyLabel = "Select Party";
        /// <summary>
        /// Text behind the add-rows popup; addRowsExecute resets it to "0" on each open and
        /// addRowsOkExecute parses it.
        /// </summary>
        private string _addRowsInput = "0";

        private readonly MasterValidatorService _validatorService = new();
        /// <summary>
        /// Starts true; the constructor turns it off in modify mode when transactions already exist
        /// for this scheme.
        /// </summary>
        private bool _filterOnTimeEditable = true;

        /// <summary>
        /// These delegates are assigned by the view and are null-checked at every use: a missing
        /// validator returns null and so passes, and a missing collector yields an empty list,
        /// which ValidateBeforeSave then rejects as "Specify scheme details.".
        /// </summary>
        public Func<List<DateRangeDTO>> CollectDateRanges;
        public Func<List<SchemeDetailDTO>> CollectDetailRows;
        public Func<int, List<string>> GetSelectedSeriesNames;
        public Func<string> ValidateDetailGrid;
        public Action<int, List<string>> ApplySelectedSeries;
        public Func<string> ValidateTimeGrid;
        /// <summary>
        /// Passed as the close callback of every validation warning in saveExecute, so the view can
        /// read FailedField and focus the control that failed.
        /// </summary>
        public Action FocusFailedField;
        public Action<List<DateRangeDTO>> ApplyDateRanges;
        public Action<List<SchemeDetailDTO>> ApplyDetailRows;
        /// <summary>
        /// The DTO last passed to loadFieldsFromDTO. In modify mode buildDto edits and returns this
        /// same instance, so fields buildDto never assigns keep their stored values; RefreshGrids
        /// replays its grids and series.
        /// </summary>
        private SchemeMasterDTO _loadedDto;
        /// <summary>
        /// True only inside loadFieldsFromDTO; it makes confirmClearGridOnSchemeChange accept every
        /// configuration change without prompting.
        /// </summary>
        private bool _loadingFromDto;

        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the name when called from a setter; computed properties and
        /// SetField pass names explicitly.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string? propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// Built in the constructor: one entry whose title depends on the mode and whose back
        /// command runs backCommandExecute.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public ObservableCollection<string> SeriesList { get; set; }
        public ObservableCollection<string> PartyRangeList { get; set; }
        public ObservableCollection<string> PartyList { get; set; }
        public ObservableCollection<string> SchemeAppliedOnList { get; set; }
        public ObservableCollection<string> ApplicableForList { get; set; }
        public ObservableCollection<string> SchemeBasisList { get; set; }
        public ObservableCollection<string> SchemeTypeList { get; set; }

        private SchemeMastService _schemeService;
        private string _schemeName;
        private string _printName;
        private string _alias;
        private bool _filterOnTime;
        private bool _salesEnabled;
        private string _salesSeries;
        private bool _purchaseEnabled;
        private string _purchaseSeries;
        private bool _salesOrderEnabled;
        private string _salesOrderSeries;
        private bool _salesQuotationEnabled;
        private string _salesQuotationSeries;
        private bool _materialIssueEnabled;
        private string _materialIssueSeries;
        private bool _salesReturnEnabled;
        private string _salesReturnSeries;
        private bool _purchaseReturnEnabled;
        private string _purchaseReturnSeries;
        private bool _purchaseOrderEnabled;
        private string _purchaseOrderSeries;
        private bool _purchaseQuotationEnabled;
        private string _purchaseQuotationSeries;
        private bool _materialReceiptEnabled;
        private string _materialReceiptSeries;
        private bool _stockTransferEnabled;
        private string _stockTransferSeries;
        private string _party;
        private string _selectParty;
        private bool _isSelectPartyEnabled;

        /// <summary>
        /// Re-entrancy guards shared by the four configuration setters: while either flag is set,
        /// any write to SchemeAppliedOn, ApplicableFor, SchemeBasis or SchemeType is ignored, so
        /// property notifications raised during the prompt or the revert cannot restart the cycle.
        /// </summary>
        private bool _revertingChange;
        private bool _confirmingSchemeChange;

        // Scheme Config - Step 1
        private string _schemeAppliedOn;

        // Scheme Config - Step 2/3
        private string _applicableFor;
        private bool _isApplicableForEnabled;
        private bool _isSelectFieldEnabled;
        private bool _isSchemeBasisEnabled;
        private bool _isSchemeTypeEnabled;
        /// <summary>
        /// Set for the whole of UpdateState: a nested UpdateState call returns at once, and
        /// confirmClearGridOnSchemeChange returns true without prompting while lists are rebuilt.
        /// </summary>
        private bool _updatingState;

        // Scheme Config - dependent
        private string _selectField;
        private string _schemeBasis;
        private string _schemeType;

        public string SchemeName
        {
            get => _schemeName;
            set
            {
                // The old value is kept before overwriting so the print-name comparison below can
                // still see it.
                var oldName = _schemeName;
                _schemeName = value;
                OnPropertyChanged();

                // Auto-set print name if it was empty or matching the (now-changing) scheme name.
                if (string.IsNullOrWhiteSpace(_printName) ||
                    string.Equals((_printName ?? "").Trim(), (oldName ?? "").Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    // Goes through the PrintName setter so the view is notified. Example: name
                    // "Diwali" with print name " diwali" renamed to "Festive" moves the print name
                    // to "Festive"; a print name of "Offer" stays as it is.
                    PrintName = value;
                }
            }
        }

        public string PrintName
        {
            get => _printName;
            set { _printName = value; OnPropertyChanged(); }
        }

        public string Alias
        {
            get => _alias;
            set { _alias = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// FilterOnTimeVisibility is computed from this flag, so its change is raised here as well.
        /// </summary>
        public bool FilterOnTime
        {
            get => _filterOnTime;
            set { _filterOnTime = value; OnPropertyChanged(); OnPropertyChanged(nameof(FilterOnTimeVisibility)); }
        }

        /// <summary>
        /// Collapsed, not Hidden, when the filter is off, so the time section takes no layout
        /// space.
        /// </summary>
        public Visibility FilterOnTimeVisibility => FilterOnTime ? Visibility.Visible : Visibility.Collapsed;

        public bool FilterOnTimeEditable
        {
            get => _filterOnTimeEditable;
            set { _filterOnTimeEditable = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Read straight from company settings on every get; no change notification is raised for
        /// them.
        /// </summary>
        public bool SalesQuotationAllowed => CompSettings.EnableSaleQuotation;
        public bool PurchaseQuotationAllowed => CompSettings.EnablePurchaseQuotation;
        public bool SalesOrderAllowed => CompSettings.OrderProcessing;
        public bool PurchaseOrderAllowed => CompSettings.OrderProcessing;

        /// <summary>
        /// Each of the eleven voucher toggles follows this pattern: turning it on sets its series
        /// text to "All Series", turning it off empties it. Any "Selected" mode is lost on each
        /// toggle, which is why applyVouchersFromDto sets the toggle first and only then the series
        /// mode.
        /// </summary>
        public bool SalesEnabled
        {
            get => _salesEnabled;
            set
            {
                _salesEnabled = value;
                OnPropertyChanged();
                SalesSeries = value ? "All Series" : string.Empty;
            }
        }

        public string SalesSeries
        {
            get => _salesSeries;
            set { _salesSeries = value; OnPropertyChanged(); }
        }

        public bool PurchaseEnabled
        {
            get => _purchaseEnabled;
            set
            {
                _purchaseEnabled = value;
                OnPropertyChanged();
                PurchaseSeries = value ? "All Series" : string.Empty;
            }
        }

        public string PurchaseSeries
        {
            get => _purchaseSeries;
            set { _purchaseSeries = value; OnPropertyChanged(); }
        }

        public bool SalesOrderEnabled
        {
            get => _salesOrderEnabled;
            set
            {
                _salesOrderEnabled = value;
                OnPropertyChanged();
                SalesOrderSeries = value ? "All Series" : string.Empty;
            }
        }

        public string SalesOrderSeries
        {
            get => _salesOrderSeries;
            set { _salesOrderSeries = value; OnPropertyChanged(); }
        }

        public bool SalesQuotationEnabled
        {
            get => _salesQuotationEnabled;
            set
            {
                _salesQuotationEnabled = value;
                OnPropertyChanged();
                SalesQuotationSeries = value ? "All Series" : string.Empty;
            }
        }

        public string SalesQuotationSeries
        {
            get => _salesQuotationSeries;
            set { _salesQuotationSeries = value; OnPropertyChanged(); }
        }

        public bool MaterialIssueEnabled
        {
            get => _materialIssueEnabled;
            set
            {
                _materialIssueEnabled = value;
                OnPropertyChanged();
                MaterialIssueSeries = value ? "All Series" : string.Empty;
            }
        }

        public string MaterialIssueSeries
        {
            get => _materialIssueSeries;
            set { _materialIssueSeries = value; OnPropertyChanged(); }
        }

        public bool SalesReturnEnabled
        {
            get => _salesReturnEnabled;
            set
            {
                _salesReturnEnabled = value;
                OnPropertyChanged();
                SalesReturnSeries = value ? "All Series" : string.Empty;
            }
        }

        public string SalesReturnSeries
        {
            get => _salesReturnSeries;
            set { _salesReturnSeries = value; OnPropertyChanged(); }
        }

        public bool PurchaseReturnEnabled
        {
            get => _purchaseReturnEnabled;
            set
            {
                _purchaseReturnEnabled = value;
                OnPropertyChanged();
                PurchaseReturnSeries = value ? "All Series" : string.Empty;
            }
        }

        public string PurchaseReturnSeries
        {
            get => _purchaseReturnSeries;
            set { _purchaseReturnSeries = value; OnPropertyChanged(); }
        }

        public bool PurchaseOrderEnabled
        {
            get => _purchaseOrderEnabled;
            set
            {
                _purchaseOrderEnabled = value;
                OnPropertyChanged();
                PurchaseOrderSeries = value ? "All Series" : string.Empty;
            }
        }

        public string PurchaseOrderSeries
        {
            get => _purchaseOrderSeries;
            set { _purchaseOrderSeries = value; OnPropertyChanged(); }
        }

        public bool PurchaseQuotationEnabled
        {
            get => _purchaseQuotationEnabled;
            set
            {
                _purchaseQuotationEnabled = value;
                OnPropertyChanged();
                PurchaseQuotationSeries = value ? "All Series" : string.Empty;
            }
        }

        public string PurchaseQuotationSeries
        {
            get => _purchaseQuotationSeries;
            set { _purchaseQuotationSeries = value; OnPropertyChanged(); }
        }

        public bool MaterialReceiptEnabled
        {
            get => _materialReceiptEnabled;
            set
            {
                _materialReceiptEnabled = value;
                OnPropertyChanged();
                MaterialReceiptSeries = value ? "All Series" : string.Empty;
            }
        }

        public string MaterialReceiptSeries
        {
            get => _materialReceiptSeries;
            set { _materialReceiptSeries = value; OnPropertyChanged(); }
        }

        public bool StockTransferEnabled
        {
            get => _stockTransferEnabled;
            set
            {
                _stockTransferEnabled = value;
                OnPropertyChanged();
                StockTransferSeries = value ? "All Series" : string.Empty;
            }
        }

        public string StockTransferSeries
        {
            get => _stockTransferSeries;
            set { _stockTransferSeries = value; OnPropertyChanged(); }
        }

        // Scheme Configuration - Party

        public string Party
        {
            get => _party;
            set
            {
                _party = value;
                OnPropertyChanged();
                // Every party-range change recomputes the label and enabled state of the
                // select-party control.
                UpdatePartySelection();
            }
        }

        public string SelectParty
        {
            get => _selectParty;
            set { _selectParty = value; OnPropertyChanged(); }
        }

        public string SelectPartyLabel
        {
            get => _selectPartyLabel;
            set { _selectPartyLabel = value; OnPropertyChanged(); }
        }

        public bool IsSelectPartyEnabled
        {
            get => _isSelectPartyEnabled;
            set { _isSelectPartyEnabled = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// "Group of Party" relabels the selector "Select Group"; "One Party" keeps "Select Party";
        /// any other value, including "All Parties" and null, disables it. SelectParty is not
        /// cleared here, but buildDto reads it only for the first two ranges.
        /// </summary>
        private void UpdatePartySelection()
        {
            if (_party == "Group of Party")
            {
                SelectPartyLabel = "Select Group";
                IsSelectPartyEnabled = true;
            }
            else if (_party == "One Party")
            {
                SelectPartyLabel = "Select Party";
                IsSelectPartyEnabled = true;
            }
            else
            {
                SelectPartyLabel = "Select Party";
                IsSelectPartyEnabled = false;
            }
        }

        /// <summary>
        /// Raised with the property name after the user refuses a configuration change, so the view
        /// can return focus to that control.
        /// </summary>
        public event Action<string> RequestRefocus;

        // ==================== Scheme Config - Step 1 (Radio) ====================

        public string SchemeAppliedOn
        {
            get => _schemeAppliedOn;
            set
            {
                // Writes arriving while another configuration change is being confirmed or
                // reverted are dropped.
                if (_revertingChange || _confirmingSchemeChange) return;
                // A binding rewriting the same value must not prompt or rebuild.
                if (_schemeAppliedOn == value) return;
                var previous = _schemeAppliedOn;
                // The new value is committed and announced before the prompt, so the control
                // already shows it while the user decides.
                _schemeAppliedOn = value;
                OnPropertyChanged();
                // The flag spans the prompt, during which confirmClearGridOnSchemeChange may push
                // empty rows into the grid.
                _confirmingSchemeChange = true;
                var ok = confirmClearGridOnSchemeChange();
                _confirmingSchemeChange = false;
                // On refusal the previous value is restored and announced again so the control
                // reverts; the reverting flag blocks the binding's echo from re-entering this
                // setter.
                if (!ok)
                {
                    _revertingChange = true;
                    _schemeAppliedOn = previous;
                    OnPropertyChanged();
                    _revertingChange = false;
                    RequestRefocus?.Invoke(nameof(SchemeAppliedOn));
                    return;
                }
                // Only an accepted change rebuilds the dependent lists.
                UpdateState();
            }
        }

        // ==================== Scheme Config - Step 2/3 (Radio inside GroupBox) ====================

        public string ApplicableFor
        {
            get => _applicableFor;
            set
            {
                // Same confirm-then-revert sequence as SchemeAppliedOn; the accepted value is kept
                // only if the list rebuilt by UpdateState still contains it.
                if (_revertingChange || _confirmingSchemeChange) return;
                if (_applicableFor == value) return;
                var previous = _applicableFor;
                _applicableFor = value;
                OnPropertyChanged();
                _confirmingSchemeChange = true;
                var ok = confirmClearGridOnSchemeChange();
                _confirmingSchemeChange = false;
                if (!ok)
                {
                    _revertingChange = true;
                    _applicableFor = previous;
                    OnPropertyChanged();
                    _revertingChange = false;
                    RequestRefocus?.Invoke(nameof(ApplicableFor));
                    return;
                }
                UpdateState();
            }
        }

        public bool IsApplicableForEnabled
        {
            get => _isApplicableForEnabled;
            set { _isApplicableForEnabled = value; OnPropertyChanged(); }
        }

        public bool IsSelectFieldEnabled
        {
            get => _isSelectFieldEnabled;
            set { _isSelectFieldEnabled = value; OnPropertyChanged(); }
        }

        public bool IsSchemeBasisEnabled
        {
            get => _isSchemeBasisEnabled;
            set { _isSchemeBasisEnabled = value; OnPropertyChanged(); }
        }

        public bool IsSchemeTypeEnabled
        {
            get => _isSchemeTypeEnabled;
            set { _isSchemeTypeEnabled = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Recomputes the cascade from the four current choices. Example: "Clubbed on" with "Item
        /// Group" and "Quantity" enables ApplicableFor and SchemeBasis, disables and clears
        /// SelectField, and offers Discount, Free Qty - Least Value and Free/Discounted - Diff
        /// Item. Switching step 1 to "Voucher" then clears ApplicableFor and SchemeBasis, offers
        /// the three voucher types and clears a "Discount" selection because it is no longer
        /// listed.
        /// </summary>
        private void UpdateState()
        {
            if (_updatingState) return;
            // The finally block always resets the flag, even if a step throws.
            _updatingState = true;
            try
            {
                bool applyingOnItem = SchemeAppliedOn == "Individual Item";
                bool applyingOnClubbed = SchemeAppliedOn == "Clubbed on";
                bool applyingOnVoucher = SchemeAppliedOn == "Voucher";

                // Step 2: ApplicableFor
                IsApplicableForEnabled = applyingOnItem || applyingOnClubbed;
                // Individual Item gets fixed options, Clubbed on gets options that depend on item
                // master configuration, and Voucher gets none.
                RebuildList(ApplicableForList,
                    applyingOnItem ? new[] { "Item-wise", "Item Group-wise" } :
                    applyingOnClubbed ? getApplicableForClubbedOptions() : Array.Empty<string>());
                // Stale choices are cleared through SetField, which writes the backing field
                // directly and so skips the confirm prompt and the recursion in the public setter.
                if (!IsApplicableForEnabled || !ApplicableForList.Contains(_applicableFor))
                    SetField(ref _applicableFor, string.Empty, nameof(ApplicableFor));

                // SelectField — only for Clubbed on with Item Optional Field
                IsSelectFieldEnabled = applyingOnClubbed && _applicableFor == "Item Optional Field";
                // Cleared whenever disabled, so a later switch back to the optional-field option
                // starts empty.
                if (!IsSelectFieldEnabled)
                    SetField(ref _selectField, string.Empty, nameof(SelectField));

                // Step 3: SchemeBasis
                bool basisEnabled = applyingOnClubbed && (_applicableFor == "Item Group" || _applicableFor == "Item Optional Field");
                // Basis is offered only for Clubbed on combined with "Item Group" or "Item
                // Optional Field".
                IsSchemeBasisEnabled = basisEnabled;
                RebuildList(SchemeBasisList, basisEnabled ? new[] { "Quantity", "Amount" } : Array.Empty<string>());
                if (!IsSchemeBasisEnabled || !SchemeBasisList.Contains(_schemeBasis))
                    SetField(ref _schemeBasis, string.Empty, nameof(SchemeBasis));

                // Step 4: SchemeType
                string[] typeItems;
                // Branches are tried in order. Individual Item yields types only after "Item-wise"
                // or "Item Group-wise" is chosen, and Clubbed on only after a basis is chosen;
                // until then the list stays empty and SchemeType is disabled.
                if (applyingOnVoucher)
                    typeItems = new[] { "Discount (Bill Sundry)", "Discount (Item wise)", "Free/Discounted Item" };
                else if (applyingOnItem && (_applicableFor == "Item-wise" || _applicableFor == "Item Group-wise"))
                    typeItems = new[] { "Price", "Discount", "Free/Discounted - Same Item", "Free/Discounted - Diff Item" };
                else if (basisEnabled && _schemeBasis == "Quantity")
                    typeItems = new[] { "Discount", "Free Qty - Least Value", "Free/Discounted - Diff Item" };
                else if (basisEnabled && _schemeBasis == "Amount")
                    typeItems = new[] { "Discount", "Free/Discounted - Diff Item" };
                else
                    typeItems = Array.Empty<string>();

                // SchemeType is enabled exactly when at least one type is offered.
                IsSchemeTypeEnabled = typeItems.Length > 0;
                RebuildList(SchemeTypeList, typeItems);
                if (!IsSchemeTypeEnabled || !SchemeTypeList.Contains(_schemeType))
                    SetField(ref _schemeType, string.Empty, nameof(SchemeType));
            }
            finally
            {
                _updatingState = false;
            }
        }

        /// <summary>
        /// Updates a backing field and raises a notification only on a real change, bypassing the
        /// guarded public setters.
        /// </summary>
        private void SetField(ref string field, string value, string propName)
        {
            if (field == value) return;
            field = value;
            OnPropertyChanged(propName);
        }

        /// <summary>
        /// Leaves the collection untouched when it already holds the same strings in the same
        /// order, so no Reset or Add notifications reach the bound control.
        /// </summary>
        private static void RebuildList(ObservableCollection<string> list, string[] items)
        {
            if (list.Count == items.Length)
            {
                bool same = true;
                for (int i = 0; i < items.Length; i++)
                {
                    if (list[i] != items[i]) { same = false; break; }
                }
                if (same) return;
            }
            // Any difference in length or in any position replaces the whole contents.
            list.Clear();
            foreach (var it in items) list.Add(it);
        }

        /// <summary>
        /// Plain setter: unlike the other configuration choices it neither prompts nor runs
        /// UpdateState.
        /// </summary>
        public string SelectField
        {
            get => _selectField;
            set { _selectField = value; OnPropertyChanged(); }
        }

        public string SchemeBasis
        {
            get => _schemeBasis;
            set
            {
                // Same guarded sequence as SchemeAppliedOn; an accepted basis changes which scheme
                // types UpdateState offers (Quantity offers three, Amount offers two).
                if (_revertingChange || _confirmingSchemeChange) return;
                if (_schemeBasis == value) return;
                var previous = _schemeBasis;
                _schemeBasis = value;
                OnPropertyChanged();
                _confirmingSchemeChange = true;
                var ok = confirmClearGridOnSchemeChange();
                _confirmingSchemeChange = false;
                if (!ok)
                {
                    _revertingChange = true;
                    _schemeBasis = previous;
                    OnPropertyChanged();
                    _revertingChange = false;
                    RequestRefocus?.Invoke(nameof(SchemeBasis));
                    return;
                }
                UpdateState();
            }
        }

        public string SchemeType
        {
            get => _schemeType;
            set
            {
                // Same guarded sequence; the chosen type, paired with SchemeAppliedOn, is what
                // schemeTypeToInt turns into the stored code.
                if (_revertingChange || _confirmingSchemeChange) return;
                if (_schemeType == value) return;
                var previous = _schemeType;
                _schemeType = value;
                OnPropertyChanged();
                _confirmingSchemeChange = true;
                var ok = confirmClearGridOnSchemeChange();
                _confirmingSchemeChange = false;
                if (!ok)
                {
                    _revertingChange = true;
                    _schemeType = previous;
                    OnPropertyChanged();
                    _revertingChange = false;
                    RequestRefocus?.Invoke(nameof(SchemeType));
                    return;
                }
                UpdateState();
            }
        }

        // Popup properties

        private bool _isPopupOverlayOpen;
        public bool IsPopupOverlayOpen
        {
            get => _isPopupOverlayOpen;
            set { _isPopupOverlayOpen = value; OnPropertyChanged(); }
        }

        private object? _currentPopupPage;
        public object? CurrentPopupPage
        {
            get => _currentPopupPage;
            set { _currentPopupPage = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Closes the overlay and drops its page, so IsPopupOpen reports false unless the add-rows
        /// popup is open.
        /// </summary>
        public void ClosePopup()
        {
            IsPopupOverlayOpen = false;
            CurrentPopupPage = null;
        }

        public ICommand SaveCommand { get; set; }
        /// <summary>
        /// Raised with the confirmed row count from the add-rows popup; the view handling it adds
        /// the rows.
        /// </summary>
        public event EventHandler<int> AddRowsConfirmed;

        // Add-Rows popup
        public ICommand AddRowsCommand { get; set; }
        public ICommand AddRowsOkCommand { get; set; }
        public ICommand AddRowsCancelCommand { get; set; }

        private bool _isAddRowsPopupOpen;
        public bool IsAddRowsPopupOpen
        {
            get => _isAddRowsPopupOpen;
            set { _isAddRowsPopupOpen = value; OnPropertyChanged(); }
        }

        public string AddRowsInput
        {
            get => _addRowsInput;
            set { _addRowsInput = value; OnPropertyChanged(); }
        }

        private bool _isGridActive;
        public bool IsGridActive
        {
            get => _isGridActive;
            // AddRowsCommand's predicate reads this flag, so the command is told to re-query it on
            // each change.
            set
            {
                if (_isGridActive == value) return;
                _isGridActive = value;
                OnPropertyChanged();
                (AddRowsCommand as RelayCommand)?.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// The guard repeats the command predicate for calls that reach this method without passing
        /// CanExecute.
        /// </summary>
        private void addRowsExecute(object obj)
        {
            if (!IsGridActive) return;
            AddRowsInput = "0";
            IsAddRowsPopupOpen = true;
        }

        private void addRowsOkExecute(object obj)
        {
            // Only a positive integer raises the event: "5" adds five rows, while "0", "-2" or
            // "abc" add nothing; the popup closes in every case.
            if (int.TryParse(AddRowsInput, out int n) && n > 0)
                AddRowsConfirmed?.Invoke(this, n);
            IsAddRowsPopupOpen = false;
        }

        private void addRowsCancelExecute(object obj)
        {
            IsAddRowsPopupOpen = false;
        }

        /// <summary>
        /// Parameterless form opens in create mode with no name to load.
        /// </summary>
        public FrmSchemeMastViewModel() : this(1, "") { }

        /// <summary>
        /// Lists and commands are created before any load, because loadFieldsFromDTO sets the
        /// configuration properties and UpdateState then calls RebuildList on those collections.
        /// </summary>
        public FrmSchemeMastViewModel(int mode, string name = "")
        {
            _mode = mode;
            _modifyName = name;
            _schemeService = new SchemeMastService();

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = _mode == 2 ? "Modify Scheme Master" : "Scheme Master",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };

            initializeLists();
            initializeCommands();

            // In modify mode the named master is loaded; if the service returns null, _schemeCode
            // stays 0 and the check below is skipped.
            if (_mode == 2 && !string.IsNullOrEmpty(name))
            {
                loadFieldsFromDTO(name);
            }

            // The time filter becomes read-only once the service reports transactions for this
            // scheme; the message text filled into tmpStr is not used here.
            if (_mode == 2 && _schemeCode > 0)
            {
                string tmpStr = "";
                bool tranExists = new MasterService().isTranExistForMaster((int)_schemeCode, MasterConstants.SCHEME_MAST, ref tmpStr);
                FilterOnTimeEditable = !tranExists;
            }
        }

        /// <summary>
        /// Initial contents only: any accepted configuration change lets UpdateState replace the
        /// ApplicableFor, SchemeBasis and SchemeType lists.
        /// </summary>
        private void initializeLists()
        {
            SeriesList = new ObservableCollection<string>
            {
                "All Series", "Selected"
            };

            PartyRangeList = new ObservableCollection<string>
            {
                "All Parties", "Group of Party", "One Party"
            };

            PartyList = new ObservableCollection<string>
            {
                "Party 1", "Party 2", "Party 3"
            };

            SchemeAppliedOnList = new ObservableCollection<string>
            {
                "Individual Item", "Clubbed on", "Voucher"
            };

            ApplicableForList = new ObservableCollection<string>
            {
                "Item-wise", "Item Group-wise"
            };

            SchemeBasisList = new ObservableCollection<string>
            {
                "Quantity", "Amount", "Percentage"
            };

            SchemeTypeList = new ObservableCollection<string>
            {
                "Price", "Discount", "Free/Discounted - Same Item", "Free/Discounted - Diff Item"
            };
        }

        /// <summary>
        /// Only AddRowsCommand has a CanExecute predicate; the others always run.
        /// </summary>
        private void initializeCommands()
        {
            SaveCommand = new RelayCommand(saveExecute);
            AddRowsCommand    = new RelayCommand(addRowsExecute,    _ => IsGridActive);
            AddRowsOkCommand  = new RelayCommand(addRowsOkExecute);
            AddRowsCancelCommand = new RelayCommand(addRowsCancelExecute);
        }

        // ==================== Save ====================

        public event EventHandler? SaveCompleted;

        /// <summary>
        /// The steps run in a fixed order, and each check returns before anything is saved.
        /// buildDto can show a name-change prompt, so that prompt appears only after both
        /// validation stages have passed.
        /// </summary>
        private void saveExecute(object? obj)
        {
            // Header failures show a warning whose close callback runs FocusFailedField, after
            // fail() has recorded which field failed.
            string headerError = ValidateHeaderEntries();
            if (!string.IsNullOrEmpty(headerError))
            {
                PopupService.Instance.ShowWarning("Validation Error", headerError, FocusFailedField);
                return;
            }

            string error = ValidateBeforeSave();
            if (!string.IsNullOrEmpty(error))
            {
                PopupService.Instance.ShowWarning("Validation Error", error, FocusFailedField);
                return;
            }

            // In modify mode a refusal from the rights helper ends the save here without any
            // further message from this method.
            if (_mode == 2 && !HoBoMasterRights.canSaveModify(MasterConstants.SCHEME_MAST, _oldName)) return;

            var dto = buildDto();
            string msg = "";
            // The service fills msg by reference; modify passes the stored name so a renamed
            // master is still located.
            bool success = _mode == 2
                ? _schemeService.modifySchemeMast(_oldName, dto, ref msg)
                : _schemeService.createSchemeMast(dto, ref msg);

            if (success)
            {
                // In create mode, when the captured callback accepts the new name, the form
                // navigates back without the success popup; otherwise SaveCompleted is raised from
                // the success popup's close callback.
                if (_mode == 1 && MasterFormHelper.InvokeMasterCreatedCallback(_masterReturn, dto.Name))
                {
                    NavigationService.Instance.GoBack();
                }
                else
                {
                    PopupService.Instance.ShowSuccess("Success", "Scheme saved successfully!", () => SaveCompleted?.Invoke(this, EventArgs.Empty));
                }
            }
            else
            {
                // Falls back to a generic message when the service gives no text.
                PopupService.Instance.ShowError("Save Failed", string.IsNullOrWhiteSpace(msg) ? "Could not save the scheme." : msg);
            }
        }

        private SchemeMasterDTO buildDto()
        {
            bool applyingOnItem = SchemeAppliedOn == "Individual Item";
            bool applyingOnClubbed = SchemeAppliedOn == "Clubbed on";
            bool applyingOnVoucher = SchemeAppliedOn == "Voucher";

            // In modify mode the loaded instance is reused, so stored fields that are not assigned
            // below survive the save; the resets that follow keep old routing values from
            // surviving too.
            var dto = _mode == 2 && _loadedDto != null ? _loadedDto : new SchemeMasterDTO();
            // Reset party / item / basis / club / voucher-amt routing fields before re-applying.
            dto.PartyName = null;
            dto.PartyGrpName = null;
            dto.tmpPartyCode = 0;
            // Codes are zeroed along with names, so a modified scheme moved from One Party to All
            // Parties carries neither the old name nor the old code.
            dto.tmpPartyGrpCode = 0;
            dto.ItemWise = false;
            dto.IGRPWise = false;
            dto.Basis = 0;
            dto.ClubbedOn = 0;
            dto.OFNo = 0;
            dto.tmpOFName = null;
            dto.VchAmtType = 0;
            // A fresh list, rebuilt from the toggles below, so voucher types turned off are not
            // kept from the loaded DTO.
            dto.VchDetails = new List<VchDetDTO>();

            dto.Name = SchemeName?.Trim();

            // A rename counts only when the trimmed names differ ignoring case: "Diwali" to
            // "DIWALI" does not ask, while "Diwali" to "Holi" asks whether to reflect the change
            // in other financial years, and only when such years exist.
            if (_mode == 2 && !string.Equals((_oldName ?? "").Trim(), (dto.Name ?? ""), StringComparison.OrdinalIgnoreCase))
            {
                var comp = new CompanyService();
                if (comp.checkIfOtherFinYearsExist())
                    dto.ChangeNameInOtherFY = PopupService.Instance.ToChangeName(
                        "Name of this master has been changed. Do you want this change to be reflected in other financial years also?",
                        "Reflect Name Change?");
                else
                    dto.ChangeNameInOtherFY = false;
            }
            else
            {
                dto.ChangeNameInOtherFY = false;
            }

            // Alias and print name are saved trimmed; null stays null.
            dto.Alias = Alias?.Trim();
            dto.PrintName = PrintName?.Trim();
            // Uses the same pair-to-code table that ValidateBeforeSave stamps on the rows; an
            // unmatched pair gives 0.
            dto.SchemeType = schemeTypeToInt();
            dto.ApplyScheme = 0;

            // New masters are saved exclusive of VAT; a modified master keeps its stored value.
            if (_mode != 2)
                dto.InclusiveOfVAT = false;

            // Party range is stored as 1 for One Party, 2 for Group of Party and 3 otherwise.
            // ValidateBeforeSave has already rejected a zero code for the first two ranges.
            if (Party == "One Party")
            {
                dto.PartyRange = 1;
                dto.PartyName = SelectParty?.Trim();
                dto.tmpPartyCode = Controller.Helpers.MasterHelper.masterName2CodeIfExist(dto.PartyName, (int)MasterType.PARTY);
            }
            else if (Party == "Group of Party")
            {
                dto.PartyRange = 2;
                dto.PartyGrpName = SelectParty?.Trim();
                dto.tmpPartyGrpCode = Controller.Helpers.MasterHelper.masterName2CodeIfExist(dto.PartyGrpName, Controller.Constants.MasterConstants.AGRP_MAST);
            }
            else // "All Parties"
            {
                dto.PartyRange = 3;
            }

            // Individual Item records which grouping was chosen through one of two flags; neither
            // is set if ApplicableFor is empty.
            if (applyingOnItem)
            {
                if (ApplicableFor == "Item-wise") dto.ItemWise = true;
                else if (ApplicableFor == "Item Group-wise") dto.IGRPWise = true;
            }

            if (applyingOnClubbed)
            {
                dto.Basis = SchemeBasis == "Amount" ? 4 : 3; // 4=Amount, 3=Quantity
                // Optional-field clubbing stores ClubbedOn 2 with the field name and its 1-based
                // field number; group clubbing stores ClubbedOn 1.
                if (ApplicableFor == "Item Optional Field")
                {
                    dto.ClubbedOn = 2;
                    dto.tmpOFName = SelectField?.Trim();
                    dto.OFNo = getOFNoFromName(dto.tmpOFName);
                }
                else
                {
                    dto.ClubbedOn = 1;
                }
            }

            if (applyingOnVoucher)
            {
                dto.VchAmtType = 2;
            }

            // Voucher details — one row per enabled voucher type.
            foreach (var (enabled, mode, vchType) in voucherToggles())
            {
                // Disabled voucher types produce no row. An enabled type in "All Series" mode gets
                // a row with an empty series list. Example: Sales in "Selected" mode with "Main"
                // and "Retail" picked gives one Sales row holding two series entries.
                if (!enabled) continue;
                var vd = new VchDetDTO { VchType = vchType, VchSeries = new List<VchSeriesDTO>() };
                if (mode == "Selected")
                {
                    // Without the delegate no names come back, and the row is saved with an empty
                    // series list.
                    var picked = GetSelectedSeriesNames?.Invoke(vchType) ?? new List<string>();
                    foreach (var sname in picked)
                    {
                        // Each series name is first turned into a master name for its voucher type
                        // and then looked up as a series master to get its code.
                        int vchSeriesCode = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(
                            Controller.Helpers.MasterHelper.series2MasterName(vchType, sname),
                            (int)MasterType.MB_SERIES);
                        vd.VchSeries.Add(new VchSeriesDTO
                        {
                            SeriesName = sname,
                            VchType = vchType,
                            VchSeriesCode = vchSeriesCode
                        });
                    }
                }
                dto.VchDetails.Add(vd);
            }

            // Both grids are read at build time through the view's delegates; a missing delegate
            // saves an empty list.
            dto.DateRanges = CollectDateRanges?.Invoke() ?? new List<DateRangeDTO>();
            dto.Details = CollectDetailRows?.Invoke() ?? new List<SchemeDetailDTO>();

            // Each detail row carries the master's scheme type.
            foreach (var d in dto.Details) d.SchemeType = dto.SchemeType;

            // Runs last, so the tag is added to an otherwise complete DTO.
            tagMasterSeriesGroup(dto);

            return dto;
        }

        // When master series tagging is enabled for this master type, stamps the current
        // user's master series group names on a newly created master.
        private void tagMasterSeriesGroup(SchemeMasterDTO dto)
        {
            // Uses late-bound company objects. Every step is inside the try, and any exception,
            // including a failed dynamic call, ends tagging and leaves MasterSeriesGroup as it
            // was.
            if (!CompSettings.EnableMasterSeriesGroup) return;

            try
            {
                dynamic os = Controller.BusyObjects.BusyObj.os;
                dynamic ms = Controller.BusyObjects.BusyObj.ms;

                if (!Convert.ToBoolean(os.IfMasterSeriesTaggingEnableInMasterType(32)))
                    return;

                long code = Convert.ToInt64(ms.GetMasterSeriesGrpCodeForCurUser());
                // A zero group code for the current user means nothing is stamped.
                if (code == 0) return;

                if (_mode != 1) // inherit the existing master's tag on modify; don't retag
                    return;

                // The collection is read from index 1 to Count. Each group code is resolved to a
                // name and blank names are dropped. Example: codes resolving to "North" and ""
                // give "North"; "North" and "South" give "North;South".
                dynamic raw = ms.TagMasterSeriesGrpCodeForCurUser;
                var codes = new List<string>();
                if (raw != null)
                {
                    int count = (int)raw.Count;
                    for (int idx = 1; idx <= count; idx++)
                    {
                        long grpCode = Convert.ToInt64(raw.Item(idx));
                        string name = Convert.ToString(ms.MasterCode2NameIfExist(grpCode)) ?? "";
                        if (!string.IsNullOrWhiteSpace(name)) codes.Add(name.Trim());
                    }
                }

                dto.MasterSeriesGroup = string.Join(";", codes);
            }
            catch
            {
                // never block master save over tagging resolution
            }
        }

        // ==================== Private Helpers ====================

        private string[] getApplicableForClubbedOptions()
        {
            // Offer the optional-field option only when the item master has optional fields configured.
            bool hasItemFields = false;
            try
            {
                // The optional-field option appears only when the item master configuration
                // reports at least one field; a missing repository, missing config, zero count or
                // any exception leaves just "Item Group".
                var configRepo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IMastConfigRepository>();
                var cfg = configRepo?.LoadConfig((int)MastConfigs.MATERIAL_MAST);
                hasItemFields = cfg != null && cfg.NoOfFld > 0;
            }
            catch { /* fail safe: hide the option */ }

            return hasItemFields
                ? new[] { "Item Group", "Item Optional Field" }
                : new[] { "Item Group" };
        }

        /// <summary>
        /// Maps an optional field name to its 1-based position among the item master's first ten
        /// field names, ignoring case and surrounding spaces. Example: OF[2] = " Colour " matched
        /// with "colour" returns 3. A blank name, missing config, no match or any exception,
        /// including indexing past a shorter array, returns 0.
        /// </summary>
        private int getOFNoFromName(string? ofName)
        {
            if (string.IsNullOrWhiteSpace(ofName)) return 0;
            try
            {
                var cfgRepo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IMastConfigRepository>();
                var cfg = cfgRepo?.LoadConfig((int)MastConfigs.MATERIAL_MAST);
                if (cfg?.OF != null)
                {
                    var trimmed = ofName!.Trim();
                    for (int i = 0; i < 10; i++)
                    {
                        if (string.Equals((cfg.OF[i] ?? "").Trim(), trimmed, StringComparison.OrdinalIgnoreCase))
                            return i + 1; // field numbers are 1-based
                    }
                }
            }
            catch { /* fall through */ }
            return 0;
        }

        /// <summary>
        /// The table of stored scheme-type codes. applySchemeTypeFromDto holds the reverse mapping,
        /// and ValidateBeforeSave and validateDetailRows branch on these numbers, so all of them
        /// must change together. Example: ("Clubbed on", "Discount") gives 5; any unlisted pair
        /// gives 0.
        /// </summary>
        private int schemeTypeToInt()
        {
            return (SchemeAppliedOn, SchemeType) switch
            {
                ("Individual Item", "Free/Discounted - Same Item") => 1,
                ("Individual Item", "Free/Discounted - Diff Item") => 2,
                ("Individual Item", "Discount") => 3,
                ("Individual Item", "Price") => 4,

                ("Clubbed on", "Discount") => 5,
                ("Clubbed on", "Free Qty - Least Value") => 6,
                ("Clubbed on", "Free/Discounted - Diff Item") => 7,

                ("Voucher", "Free/Discounted Item") => 8,
                ("Voucher", "Discount (Bill Sundry)") => 9,
                ("Voucher", "Discount (Item wise)") => 10,

                _ => 0
            };
        }

        /// <summary>
        /// Lazily yields the current toggle, series text and voucher code for all eleven voucher
        /// types; this order sets the order of VchDetails in the saved DTO.
        /// </summary>
        private IEnumerable<(bool enabled, string mode, int vchType)> voucherToggles()
        {
            yield return (SalesEnabled,             SalesSeries,             (int)VoucherConstants.SALE);
            yield return (PurchaseEnabled,          PurchaseSeries,          (int)VoucherConstants.PURCHASE);
            yield return (SalesOrderEnabled,        SalesOrderSeries,        (int)VoucherConstants.SALE_ORDER);
            yield return (SalesQuotationEnabled,    SalesQuotationSeries,    (int)VoucherConstants.SALE_QUOTATION);
            yield return (MaterialIssueEnabled,     MaterialIssueSeries,     (int)VoucherConstants.MATERIAL_ISSUE);
            yield return (SalesReturnEnabled,       SalesReturnSeries,       (int)VoucherConstants.SALE_RETURN);
            yield return (PurchaseReturnEnabled,    PurchaseReturnSeries,    (int)VoucherConstants.PURCHASE_RETURN);
            yield return (PurchaseOrderEnabled,     PurchaseOrderSeries,     (int)VoucherConstants.PURCHASE_ORDER);
            yield return (PurchaseQuotationEnabled, PurchaseQuotationSeries, (int)VoucherConstants.PURCHASE_QUOTATION);
            yield return (MaterialReceiptEnabled,   MaterialReceiptSeries,   (int)VoucherConstants.MATERIAL_RECEIPT);
            yield return (StockTransferEnabled,     StockTransferSeries,     (int)VoucherConstants.STOCK_TRANSFER);
        }

        // ==================== Validation ====================

        public SchemeField FailedField { get; private set; }

        /// <summary>
        /// Records the failing field for FocusFailedField and returns the message unchanged, so
        /// callers can write "return fail(...)".
        /// </summary>
        private string fail(SchemeField field, string message)
        {
            FailedField = field;
            return message;
        }

        public string? ValidateSchemeName()
        {
            // Whitespace-only names count as missing.
            if (string.IsNullOrWhiteSpace(SchemeName))
                return fail(SchemeField.SchemeName, "Scheme Name is required.");
            return null;
        }

        /// <summary>
        /// A blank alias passes. Otherwise the trimmed alias and name are compared ignoring case:
        /// "Gold" with alias " gold " fails.
        /// </summary>
        public  string? ValidateAlias()
        {
            if (!string.IsNullOrWhiteSpace(Alias))
            {
                if (string.Equals(SchemeName?.Trim(), Alias.Trim(), StringComparison.OrdinalIgnoreCase))
                    return fail(SchemeField.Alias, "Scheme Name and Alias cannot be the same.");
            }
            return null;
        }

        public string? ValidateVoucherSelected()
        {
            // At least one of the eleven voucher types must be enabled.
            bool anyVoucherSelected = SalesEnabled || PurchaseEnabled || SalesOrderEnabled || SalesQuotationEnabled ||
                                      MaterialIssueEnabled || SalesReturnEnabled || PurchaseReturnEnabled ||
                                      PurchaseOrderEnabled || PurchaseQuotationEnabled || MaterialReceiptEnabled ||
                                      StockTransferEnabled;

            if (!anyVoucherSelected)
                return fail(SchemeField.Voucher, "Specify voucher type.");
            return null;
        }

        // Header checks: name/alias, time grid, voucher selection and scheme type.
        public string? ValidateHeaderEntries()
        {
            // The first failure wins, in this order: name, alias, time grid, voucher selection,
            // scheme type. Time-grid messages come from the view and are tagged here as TimeGrid
            // failures.
            string? error = ValidateSchemeName() ?? ValidateAlias();
            if (error != null) return error;

            error = ValidateTimeGrid?.Invoke();
            if (error != null) return fail(SchemeField.TimeGrid, error);

            error = ValidateVoucherSelected();
            if (error != null) return error;

            // UpdateState offers scheme types only after the earlier steps are complete, so an
            // empty SchemeType also catches an unfinished configuration.
            if (string.IsNullOrWhiteSpace(SchemeType))
                return fail(SchemeField.SchemeConfig, "Specify scheme details.");

            return null;
        }

        /// <summary>
        /// Second-stage checks, run only after the header passes: name uniqueness, the party
        /// lookup, the discount-type setting, the view's grid validator, a non-empty row list, the
        /// pairwise row checks and finally create or modify rights.
        /// </summary>
        public string? ValidateBeforeSave()
        {
            // The validator receives the old name and the mode along with the new name; a false
            // result with no message falls back to "Scheme Name already exists.".
            if (_validatorService.validateMasterName((int)MasterType.SCHEME_MAST, SchemeName?.Trim(), _oldName, _mode, 0, out var nameMsg, "Scheme Name") == false)
                return fail(SchemeField.SchemeName, string.IsNullOrEmpty(nameMsg) ? "Scheme Name already exists." : nameMsg);

            // The chosen party or group must resolve to a nonzero code under the same lookups
            // buildDto uses.
            if (Party == "One Party")
            {
                var partyCode = Controller.Helpers.MasterHelper.masterName2CodeIfExist(SelectParty?.Trim(), (int)MasterType.PARTY);
                if (partyCode == 0) return fail(SchemeField.SelectParty, "Invalid Party name.");
            }

            if (Party == "Group of Party")
            {
                var grpCode = Controller.Helpers.MasterHelper.masterName2CodeIfExist(SelectParty?.Trim(), Controller.Constants.MasterConstants.AGRP_MAST);
                if (grpCode == 0) return fail(SchemeField.SelectParty, "Invalid Party group name.");
            }

            // Discount-type gate runs before the detail-row checks.
            int cmpTypeIn = schemeTypeToInt();
            // When the company discount setting equals 3, the discount scheme codes are blocked: 3
            // (Individual Item Discount), 5 (Clubbed on Discount), 9 and 10 (the two voucher
            // discounts).
            if (Controller.Constants.CompSettings.ItemWiseDiscountType == 3 &&
                (cmpTypeIn == 3 || cmpTypeIn == 5 || cmpTypeIn == 9 || cmpTypeIn == 10))
            {
                return fail(SchemeField.None, "Enable discount type in Feature and Options.");
            }

            var gridError = ValidateDetailGrid?.Invoke();
            if (!string.IsNullOrEmpty(gridError))
                return fail(SchemeField.DetailGrid, gridError);

            // Rows are collected again from the view, separately from buildDto's own collection.
            var rows = CollectDetailRows?.Invoke() ?? new List<SchemeDetailDTO>();
            if (rows.Count == 0)
                return fail(SchemeField.DetailGrid, "Specify scheme details.");

            // The code is stamped on every row because validateDetailRows reads each row's
            // SchemeType to choose its branch.
            int cmpType = schemeTypeToInt();
            foreach (var r in rows) r.SchemeType = cmpType;

            var fObj = validateDetailRows(rows);
            if (fObj != null) return fail(SchemeField.DetailGrid, fObj);

            // Each policy call returns a check that is invoked at once by the trailing
            // parentheses.
            if (!(_mode == 2 ? MasterPolicy.canModify((int)MasterType.SCHEME_MAST)() : MasterPolicy.canCreate((int)MasterType.SCHEME_MAST)()))
                return fail(SchemeField.None, "You don't have rights to save this master.");

            return null;
        }

        // Pair-wise duplicate / overlap check over every (i, j) pair of detail rows;
        // returns the first "Duplicate Entry" or "Invalid Entry" message found.
        private string? validateDetailRows(List<SchemeDetailDTO> rows)
        {
            // The ApplicableFor choice decides which row field is the key. "Item Group" compares
            // IGRPName, while the remaining clubbed case compares OFValue.
            bool applyingOnItem = ApplicableFor == "Item-wise";
            bool applyingOnGroup = ApplicableFor == "Item Group-wise";
            bool groupFromField = ApplicableFor == "Item Group";
            bool basisIsQty = SchemeBasis == "Quantity";

            // Pre-resolve item group codes once for the clubbed-on group case.
            long[] igrpCodes = new long[rows.Count];
            // Group codes are resolved only when clubbing on item group. Otherwise they stay 0,
            // which makes childParentOverlap return false.
            if (groupFromField)
            {
                for (int k = 0; k < rows.Count; k++)
                    igrpCodes[k] = Controller.Helpers.MasterHelper.masterName2CodeIfExist(rows[k].IGRPName?.Trim(), (int)MasterType.ITEM_GROUPS);
            }

            // Every ordered pair (i, j) with i different from j is visited, so each pair is
            // checked in both directions and the first hit ends the scan. With zero or one row
            // nothing is compared.
            for (int i = 0; i < rows.Count; i++)
            {
                var ri = rows[i];

                for (int j = 0; j < rows.Count; j++)
                {
                    if (i == j) continue;
                    var rj = rows[j];

                    // After stamping all rows share one type; row i's value picks the rule set.
                    int type = ri.SchemeType;
                    bool vsItemBasis = type == 1 || type == 2 || type == 3 || type == 4;
                    bool vsParentBasis = type == 5 || type == 6 || type == 7;
                    bool vsVoucher = type == 8 || type == 9 || type == 10;

                    // Duplicate checks (direction 1 → row i vs row j)
                    if (vsItemBasis && applyingOnItem)
                    {
                        // Example: rows "Soap, 12, Pcs" and "soap, 12, pcs" give "Duplicate Entry
                        // at S.N. 1 & 2."; the same item in different units is a duplicate when
                        // the converted quantities match.
                        if (eqName(ri.ItemName, rj.ItemName) &&
                            ((ri.Qty == rj.Qty && eqName(ri.Unit, rj.Unit)) || equivalentQtyAcrossUnits(ri, rj)))
                            return dupMsg(i, j);
                    }
                    else if (vsVoucher)
                    {
                        // Voucher schemes treat equal Basis and Amount as a duplicate.
                        if (ri.Basis == rj.Basis && ri.Amount == rj.Amount)
                            return dupMsg(i, j);
                    }
                    else if (vsItemBasis && applyingOnGroup)
                    {
                        if (eqName(ri.IGRPName, rj.IGRPName) &&
                            ((ri.Qty == rj.Qty && eqName(ri.Unit, rj.Unit)) || equivalentQtyAcrossUnits(ri, rj)))
                            return dupMsg(i, j);
                    }
                    else if (vsParentBasis)
                    {
                        // For clubbed types the key is the group name or the option-field value. A
                        // duplicate needs an equal key and equal Value, plus an equal UnitType
                        // when the basis is Quantity; type 7 also needs equal Basis. Failing that,
                        // a parent/child group relation between the rows also counts as a
                        // duplicate.
                        string? vi = groupFromField ? ri.IGRPName : ri.OFValue;
                        string? vj = groupFromField ? rj.IGRPName : rj.OFValue;
                        if (eqName(vi, vj) && ri.Value == rj.Value && (!basisIsQty || ri.UnitType == rj.UnitType))
                        {
                            // Type 7 also requires the same basis.
                            if (type != 7 || ri.Basis == rj.Basis)
                                return dupMsg(i, j);
                        }
                        else if (childParentOverlap(igrpCodes, i, j, groupFromField))
                        {
                            return dupMsg(i, j);
                        }
                    }

                    // Cross-row overlap checks
                    if (ri.Basis == 5 && rj.Basis == 5)
                    {
                        // Both rows use Basis 5 and the Qty..Qty1 range. Identical bounds on the
                        // same key are a duplicate. Otherwise the pair is invalid when j's lower
                        // bound falls inside i's range (example: i 10..20 and j 15..30 report row
                        // j), or when i starts at or after j's upper bound while i's upper bound
                        // is below j's.
                        if (type == 3 || type == 4)
                        {
                            bool sameKey = (applyingOnItem && eqName(ri.ItemName, rj.ItemName)) || (applyingOnGroup && eqName(ri.IGRPName, rj.IGRPName));
                            if (sameKey && ri.Qty == rj.Qty && ri.Qty1 == rj.Qty1) return dupMsg(i, j);
                            if (sameKey && ((ri.Qty <= rj.Qty && ri.Qty1 >= rj.Qty) || (ri.Qty >= rj.Qty1 && ri.Qty1 < rj.Qty1))) return invMsg(j);
                        }
                        else if (type == 5)
                        {
                            // The same range rules applied to Value..Value1 on the group or
                            // option-field key, with a parent/child group relation reported as a
                            // duplicate.
                            string? vi = groupFromField ? ri.IGRPName : ri.OFValue;
                            string? vj = groupFromField ? rj.IGRPName : rj.OFValue;
                            if (eqName(vi, vj) && ri.Value == rj.Value && ri.Value1 == rj.Value1) return dupMsg(i, j);
                            if (childParentOverlap(igrpCodes, i, j, groupFromField)) return dupMsg(i, j);
                            if (eqName(vi, vj) && ((ri.Value <= rj.Value && ri.Value1 >= rj.Value) || (ri.Value >= rj.Value1 && ri.Value1 < rj.Value1))) return invMsg(j);
                        }
                    }
                    else if (ri.Basis == 6 && rj.Basis == 5)
                    {
                        // Row i has Basis 6 and row j Basis 5: i's Qty matching either bound of j
                        // reports both rows. Example: i Qty 20 against j 10..20 reports both; i
                        // Qty 15 against j 10..20, or j starting at or above i's Qty, reports j.
                        if (type == 3 || type == 4)
                        {
                            bool sameKey = (applyingOnItem && eqName(ri.ItemName, rj.ItemName)) || (applyingOnGroup && eqName(ri.IGRPName, rj.IGRPName));
                            if (sameKey && (rj.Qty == ri.Qty || rj.Qty1 == ri.Qty)) return invBothMsg(i, j);
                            if (sameKey && ((rj.Qty <= ri.Qty && rj.Qty1 >= ri.Qty) || (rj.Qty >= ri.Qty && rj.Qty1 >= ri.Qty))) return invMsg(j);
                        }
                        else if (type == 5)
                        {
                            string? vi = groupFromField ? ri.IGRPName : ri.OFValue;
                            string? vj = groupFromField ? rj.IGRPName : rj.OFValue;
                            // Only the group key also checks parent/child groups; the option-field
                            // key compares values alone.
                            if (groupFromField)
                            {
                                if (eqName(vi, vj) && (rj.Value == ri.Value || rj.Value1 == ri.Value)) return invBothMsg(i, j);
                                if (childParentOverlap(igrpCodes, i, j, groupFromField)) return dupMsg(i, j);
                                if (eqName(vi, vj) && rj.Value <= ri.Value && rj.Value1 >= ri.Value) return invMsg(j);
                            }
                            else
                            {
                                if (eqName(vi, vj) && (rj.Value == ri.Value || rj.Value1 == ri.Value)) return invBothMsg(i, j);
                                if (eqName(vi, vj) && rj.Value <= ri.Value && rj.Value1 >= ri.Value) return invMsg(j);
                            }
                        }
                    }
                    else if (ri.Basis == 5 && rj.Basis == 6)
                    {
                        // Mirror of the case above with the roles swapped: j's Qty is tested
                        // against i's Qty..Qty1 range.
                        if (type == 3 || type == 4)
                        {
                            bool sameKey = (applyingOnItem && eqName(ri.ItemName, rj.ItemName)) || (applyingOnGroup && eqName(ri.IGRPName, rj.IGRPName));
                            if (sameKey && (ri.Qty == rj.Qty || ri.Qty1 == rj.Qty)) return invBothMsg(i, j);
                            if (sameKey && ri.Qty <= rj.Qty && ri.Qty1 >= rj.Qty) return invMsg(j);
                        }
                        else if (type == 5)
                        {
                            string? vi = groupFromField ? ri.IGRPName : ri.OFValue;
                            string? vj = groupFromField ? rj.IGRPName : rj.OFValue;
                            if (groupFromField)
                            {
                                if (eqName(vi, vj) && (ri.Value == rj.Value || ri.Value1 == rj.Value)) return invBothMsg(i, j);
                                if (childParentOverlap(igrpCodes, i, j, groupFromField)) return dupMsg(i, j);
                                if (eqName(vi, vj) && ri.Value <= rj.Value && ri.Value1 >= rj.Value) return invMsg(j);
                            }
                            else
                            {
                                if (eqName(vi, vj) && (ri.Value == rj.Value || ri.Value1 == rj.Value)) return invBothMsg(i, j);
                                if (eqName(vi, vj) && ri.Value <= rj.Value && ri.Value1 >= rj.Value) return invMsg(j);
                            }
                        }
                    }
                    else if (ri.Basis == 6 && rj.Basis == 6)
                    {
                        // When both rows use Basis 6, any two rows sharing a key are duplicates
                        // for types 3 and 4; for type 5 they must also share UnitType.
                        if (type == 3 || type == 4)
                        {
                            bool sameKey = (applyingOnItem && eqName(ri.ItemName, rj.ItemName)) || (applyingOnGroup && eqName(ri.IGRPName, rj.IGRPName));
                            if (sameKey) return dupMsg(i, j);
                        }
                        else if (type == 5)
                        {
                            string? vi = groupFromField ? ri.IGRPName : ri.OFValue;
                            string? vj = groupFromField ? rj.IGRPName : rj.OFValue;
                            if (groupFromField)
                            {
                                if (eqName(vi, vj) && ri.UnitType == rj.UnitType) return dupMsg(i, j);
                            }
                            else
                            {
                                if (eqName(vi, vj) && ri.UnitType == rj.UnitType) return dupMsg(i, j);
                            }
                        }
                    }
                    else if (ri.Basis == 2 && rj.Basis == 1)
                    {
                        // Basis 2 against Basis 1 is invalid when j's amount is larger. Example: i
                        // amount 500 and j amount 800 report row j; the reverse pairing below
                        // reports j when its amount is smaller.
                        if (rj.Amount > ri.Amount) return invMsg(j);
                    }
                    else if (ri.Basis == 1 && rj.Basis == 2)
                    {
                        if (rj.Amount < ri.Amount) return invMsg(j);
                    }
                }
            }
            // No pair matched any rule.
            return null;
        }

        // True when either row's item group is a child of the other's (checked both ways).
        private static bool childParentOverlap(long[] igrpCodes, int i, int j, bool clubbedOnGroup)
        {
            // Applies only when clubbing on item group.
            if (!clubbedOnGroup) return false;
            long codeI = igrpCodes[i];
            long codeJ = igrpCodes[j];
            // An unresolved group (code 0) or the same group on both rows is left to the name
            // comparisons.
            if (codeI == 0 || codeJ == 0 || codeI == codeJ) return false;
            return Controller.Helpers.CommonFnc.IfChildInGrpCol(codeI, codeJ, Controller.Helpers.CommonFnc.g_Igrps)
                || Controller.Helpers.CommonFnc.IfChildInGrpCol(codeJ, codeI, Controller.Helpers.CommonFnc.g_Igrps);
        }

        // True when two rows use different units whose quantities are equivalent after
        // applying the first row's conversion factor.
        private static bool equivalentQtyAcrossUnits(SchemeDetailDTO? a, SchemeDetailDTO? b)
        {
            // Decides whether two rows in different units hold the same amount, using only a's
            // conversion factor. Example: a Qty 1 with factor 12 and type not 1 gives 12, so b Qty
            // 12 matches; with type 1, a Qty 24 and factor 12 give 2. Because the pair loop also
            // runs (j, i), b's factor is tried too.
            if (a == null || b == null) return false;
            // Same-unit pairs are left to the exact quantity comparison.
            if (eqName(a.Unit, b.Unit)) return false;          // same unit → handled by exact match
            // A zero factor would divide by zero in the type-1 case.
            if (a.tmpConFactor == 0) return false;
            double normalised = a.tmpConFactorType == 1 ? 1.0 / a.tmpConFactor : a.tmpConFactor;
            // The tolerance absorbs floating-point error from the conversion.
            return Math.Abs(b.Qty - a.Qty * normalised) < 1e-4;
        }

        /// <summary>
        /// Null, empty and whitespace names all compare equal, and comparison ignores case.
        /// </summary>
        private static bool eqName(string? x, string? y)
            => string.Equals((x ?? "").Trim(), (y ?? "").Trim(), StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Row positions are shown 1-based: rows 0 and 1 appear as "S.N. 1 &amp; 2".
        /// </summary>
        private static string dupMsg(int i, int j) => $"Duplicate Entry at S.N. {i + 1} & {j + 1}.";
        private static string invMsg(int j)        => $"Invalid Entry at S.N. {j + 1}.";
        private static string invBothMsg(int i, int j) => $"Invalid Entry at S.N. {i + 1} & {j + 1}.";

        /// <summary>
        /// Runs the header checks as one chain and shows the first message without a focus
        /// callback. A time-grid error here does not call fail(), so FailedField keeps its previous
        /// value.
        /// </summary>
        private bool validateInputs()
        {
            string? error = ValidateSchemeName() ?? ValidateAlias() ?? ValidateTimeGrid?.Invoke() ?? ValidateVoucherSelected();
            if (!string.IsNullOrEmpty(error))
            {
                PopupService.Instance.ShowWarning("Validation Error", error);
                return false;
            }
            return true;
        }

        // ==================== Back ====================

        private void backCommandExecute(object? obj)
        {
            // The command parameter must be an element of the form: if its frame can go back it
            // does, otherwise the window holding it closes. Any other parameter does nothing.
            if (obj is DependencyObject depObj)
            {
                var nav = System.Windows.Navigation.NavigationService.GetNavigationService(depObj);
                if (nav?.CanGoBack == true)
                {
                    nav.GoBack();
                }
                else
                {
                    var window = Window.GetWindow(depObj);
                    window?.Close();
                }
            }
        }

        // ==================== IKeyHandler ====================

        public event EventHandler RequestClose;

        public string FormTag => "MASTER";
        public int FormState => 0;
        /// <summary>
        /// Reports the key-handler input mode from _mode: modify for 2, create for anything else.
        /// </summary>
        int IKeyHandler.InputMode => _mode == 2 ? (int)Controller.Constants.INPUT_MODE.MODIFY : (int)Controller.Constants.INPUT_MODE.CREATE;
        bool _keyPressed;
        public bool KeyPressed { get => _keyPressed; set => _keyPressed = value; }

        /// <summary>
        /// Copy, previous and next exist only for a loaded master.
        /// </summary>
        public bool AllowCopyRec => _mode == 2;
        public bool AllowPrevRec => _mode == 2;
        public bool AllowNextRec => _mode == 2;
        public bool AllowPrintRec => false;
        /// <summary>
        /// The host treats the form as busy while either popup is open.
        /// </summary>
        public bool IsPopupOpen => IsPopupOverlayOpen || IsAddRowsPopupOpen;

        public void saveRec() => saveExecute(null);

        /// <summary>
        /// Asks before closing only when there are unsaved edits. A create form with a typed name
        /// counts as edited, as does any form whose KeyPressed flag has been set. Refusing keeps
        /// the form open. Accepting suppresses the navigation service's next quit prompt so the
        /// user is not asked twice, then raises RequestClose.
        /// </summary>
        public void quitRec()
        {
            bool isDirty = false;
            if (_mode == 1 && !string.IsNullOrWhiteSpace(_schemeName))
            {
                isDirty = true;
            }
            else if (KeyPressed)
            {
                isDirty = true;
            }

            if (isDirty)
            {
                if (!PopupService.Instance.ToQuitMaster("Do you want to quit?", "Quit?"))
                {
                    return;
                }
                Presentation.Services.NavigationService.Instance.SuppressNextQuitPrompt();
            }
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        public void printRec() { }

        /// <summary>
        /// Checks run in this order, each stopping the delete: delete policy, the HO/BO rights
        /// helper, modify mode with a loaded code, and existing transactions. Only then is the user
        /// asked to confirm.
        /// </summary>
        public void deleteRec()
        {
            if (!MasterPolicy.canDelete((int)MasterType.SCHEME_MAST)())
            {
                PopupService.Instance.ShowError("Can't Proceed !!", "You are not allowed to delete this master.");
                return;
            }

            if (!HoBoMasterRights.canDelete(MasterConstants.SCHEME_MAST, _oldName))
            {
                return;
            }

            if (_mode != 2 || _schemeCode <= 0)
            {
                return;
            }

            string tmpStr = "";
            bool tranExists = new MasterService().isTranExistForMaster((int)_schemeCode, MasterConstants.SCHEME_MAST, ref tmpStr);
            if (tranExists)
            {
                // Shows the service's transaction message when it supplies one.
                PopupService.Instance.ShowError("Cannot Delete", string.IsNullOrEmpty(tmpStr) ? "Transactions exist for this master." : tmpStr);
                return;
            }

            PopupService.Instance.ShowMessageWithResult(MessageBoxType.Attention, "Delete ?", "Delete this master ?", "Yes", "No", (result) => {
                // Only a result of 1 deletes. After a successful delete, the success popup's close
                // callback raises RequestClose.
                if (result == 1)
                {
                    string msg = "";
                    bool success = new MasterService().deleteMasterByCode((int)_schemeCode, ref msg);
                    if (success)
                    {
                        PopupService.Instance.ShowSuccess("Deleted", "Scheme deleted successfully.", () => RequestClose?.Invoke(this, EventArgs.Empty));
                    }
                    else
                    {
                        PopupService.Instance.ShowError("Delete Failed", msg);
                    }
                }
            });
        }

        /// <summary>
        /// Copies the stored version of the current master, not unsaved edits. Codes from 1 to 999
        /// are refused with the pre-defined-master message.
        /// </summary>
        public void copyRec()
        {
            if (_mode != 2 || string.IsNullOrEmpty(_oldName))
            {
                return;
            }

            long masterCode = Controller.Helpers.CommonFnc.masterName2Code(_oldName, (int)Controller.Constants.MasterType.SCHEME_MAST);
            if (masterCode > 0 && masterCode < 1000)
            {
                PopupService.Instance.ShowError("Can't Duplicate !", "Pre-defined masters can not be copied.");
                return;
            }

            var dto = _schemeService.getSchemeMastByName(_oldName);
            if (dto != null)
            {
                // The copy gets a fresh create-mode form. Loading in mode 1 sets neither
                // _schemeCode nor _oldName, so saving it creates a new master.
                var frmCopy = new Presentation.Views.FrmSchemeMast(1, "");
                var copyVM = (FrmSchemeMastViewModel)frmCopy.DataContext;
                copyVM.loadFieldsFromDTO(dto);
                // Setting SchemeName first lets its setter move a matching print name; the
                // explicit PrintName assignment then fixes it either way.
                copyVM.SchemeName = "Duplicate of " + _oldName;
                copyVM.PrintName = "Duplicate of " + _oldName;
                // Going back before navigating makes the copy replace the current form instead of
                // stacking on it.
                NavigationService.Instance.GoBack();
                NavigationService.Instance.NavigateTo(frmCopy);
            }
        }

        public void prevRec()
        {
            if (_mode != 2 || _schemeCode <= 0) return;
            
            // The neighbour is found from the stored name. The record is reloaded into this same
            // view model, which updates _schemeCode and _oldName, and a zero code shows a warning
            // instead.
            long resultCode = new Controller.Services.MasterService().getPrevMaster(_oldName, (short)Controller.Constants.MasterType.SCHEME_MAST);
            if (resultCode != 0)
            {
                string prevName = Controller.Helpers.CommonFnc.masterCode2Name((int)resultCode);
                if (!string.IsNullOrEmpty(prevName))
                {
                    loadFieldsFromDTO(prevName);
                }
            }
            else
            {
                PopupService.Instance.ShowWarning("Navigation", "No more previous records.");
            }
        }

        public void nextRec()
        {
            if (_mode != 2 || _schemeCode <= 0) return;
            
            // Mirror of prevRec in the other direction.
            long resultCode = new Controller.Services.MasterService().getNextMaster(_oldName, (short)Controller.Constants.MasterType.SCHEME_MAST);
            if (resultCode != 0)
            {
                string nextName = Controller.Helpers.CommonFnc.masterCode2Name((int)resultCode);
                if (!string.IsNullOrEmpty(nextName))
                {
                    loadFieldsFromDTO(nextName);
                }
            }
            else
            {
                PopupService.Instance.ShowWarning("Navigation", "No more next records.");
            }
        }

        public void RefreshGrids()
        {
            // Replays the loaded DTO's date ranges, detail rows and selected series into the view;
            // before any load it does nothing.
            if (_loadedDto != null)
            {
                ApplyDateRanges?.Invoke(_loadedDto.DateRanges ?? new List<Controller.DTOs.DateRangeDTO>());
                ApplyDetailRows?.Invoke(_loadedDto.Details ?? new List<Controller.DTOs.SchemeDetailDTO>());
                restoreSelectedSeries(_loadedDto);
            }
        }

        private void restoreSelectedSeries(SchemeMasterDTO dto)
        {
            // Only voucher types that stored specific series are pushed back to the view; nothing
            // happens without the delegate.
            if (dto.VchDetails == null || ApplySelectedSeries == null) return;
            foreach (var vd in dto.VchDetails)
            {
                if (vd.VchSeries != null && vd.VchSeries.Count > 0)
                {
                    var names = new List<string>();
                    foreach (var sr in vd.VchSeries)
                        names.Add(sr.SeriesName);
                    ApplySelectedSeries(vd.VchType, names);
                }
            }
        }

        // ==================== Load Fields (Modify Mode) ====================

        public void loadFieldsFromDTO(string name)
        {
            // A name the service cannot find leaves every field unchanged.
            var dto = _schemeService.getSchemeMastByName(name);
            if (dto == null) return;
            loadFieldsFromDTO(dto);
        }

        /// <summary>
        /// Fills the form from a DTO. PrintName is assigned after SchemeName, so the stored print
        /// name overrides the auto-follow in the SchemeName setter. The configuration is applied
        /// before the grids, so the detail rows arrive after any clear-grid step.
        /// </summary>
        public void loadFieldsFromDTO(SchemeMasterDTO dto)
        {
            if (dto == null) return;

            // While this flag is set the configuration setters change without prompting; the
            // finally block always clears it.
            _loadingFromDto = true;
            try
            {
            _loadedDto = dto;
            // Only modify mode adopts the DTO's identity; a copy loaded in create mode stays a new
            // record.
            if (_mode == 2)
            {
                _schemeCode = dto.tmpCode;
                _oldName = dto.Name;
            }

            SchemeName = dto.Name;
            Alias = dto.Alias;
            PrintName = dto.PrintName;

            applyPartyFromDto(dto);
            applySchemeTypeFromDto(dto);
            applyVouchersFromDto(dto);

            ApplyDateRanges?.Invoke(dto.DateRanges ?? new List<DateRangeDTO>());
            ApplyDetailRows?.Invoke(dto.Details ?? new List<SchemeDetailDTO>());
            }
            finally
            {
                _loadingFromDto = false;
            }
        }

        /// <summary>
        /// Decides whether a configuration change may proceed. During a load or a cascade rebuild
        /// it always may. Otherwise the user is asked only if some row has an item, group or field
        /// value, or a nonzero Qty, Value or Amount; grids with only blank rows change silently.
        /// </summary>
        private bool confirmClearGridOnSchemeChange()
        {
            if (_loadingFromDto || _updatingState) return true;

            var rows = CollectDetailRows?.Invoke();
            bool hasData = false;
            if (rows != null)
            {
                foreach (var d in rows)
                {
                    if (!string.IsNullOrWhiteSpace(d.ItemName) ||
                        !string.IsNullOrWhiteSpace(d.IGRPName) ||
                        !string.IsNullOrWhiteSpace(d.OFValue) ||
                        d.Qty != 0 || d.Value != 0 || d.Amount != 0)
                    {
                        hasData = true;
                        break;
                    }
                }
            }

            if (!hasData) return true;

            // Returns 1 for "Proceed"; any other answer refuses the change, and the calling setter
            // then reverts it.
            int ans = PopupService.Instance.GetOption2(
                "Existing values will be removed. Do you want to proceed?",
                "Proceed", "Cancel", "Change Scheme Type !!");
            if (ans == 1)
            {
                // Details are cleared in the loaded DTO as well, so a later RefreshGrids cannot
                // bring the old rows back.
                if (_loadedDto != null) _loadedDto.Details = new List<SchemeDetailDTO>();
                ApplyDetailRows?.Invoke(new List<SchemeDetailDTO>());
                return true;
            }
            return false;
        }

        private void applyPartyFromDto(SchemeMasterDTO dto)
        {
            // Reverses buildDto's party codes; any range other than 1 or 2 becomes All Parties.
            // The Party setter updates the selector label before SelectParty is filled.
            if (dto.PartyRange == 1)
            {
                Party = "One Party";
                SelectParty = dto.PartyName;
            }
            else if (dto.PartyRange == 2)
            {
                Party = "Group of Party";
                SelectParty = dto.PartyGrpName;
            }
            else
            {
                Party = "All Parties";
            }
        }

        /// <summary>
        /// Assignment order matters: each configuration setter runs UpdateState, which rebuilds the
        /// next list and clears any value it does not contain, so step 1 comes first, then
        /// ApplicableFor, then basis and type. A code outside 1 to 10 leaves the configuration
        /// unchanged.
        /// </summary>
        private void applySchemeTypeFromDto(SchemeMasterDTO dto)
        {
            // SchemeType int → which UI combo state to set.
            // 1/2/3/4 = Individual Item, 5/6/7 = Clubbed on, 8/9/10 = Voucher
            switch (dto.SchemeType)
            {
                // For codes 1 to 4, IGRPWise picks Item Group-wise and otherwise Item-wise,
                // matching the flags buildDto writes.
                case 1: SchemeAppliedOn = "Individual Item"; ApplicableFor = dto.IGRPWise ? "Item Group-wise" : "Item-wise"; SchemeType = "Free/Discounted - Same Item"; break;
                case 2: SchemeAppliedOn = "Individual Item"; ApplicableFor = dto.IGRPWise ? "Item Group-wise" : "Item-wise"; SchemeType = "Free/Discounted - Diff Item"; break;
                case 3: SchemeAppliedOn = "Individual Item"; ApplicableFor = dto.IGRPWise ? "Item Group-wise" : "Item-wise"; SchemeType = "Discount"; break;
                case 4: SchemeAppliedOn = "Individual Item"; ApplicableFor = dto.IGRPWise ? "Item Group-wise" : "Item-wise"; SchemeType = "Price"; break;
                // SelectField is assigned after ApplicableFor because UpdateState clears it unless
                // "Item Optional Field" is already in place. A Basis of 4 maps back to Amount and
                // anything else to Quantity.
                case 5:
                    SchemeAppliedOn = "Clubbed on";
                    if (dto.ClubbedOn == 2)
                    {
                        ApplicableFor = "Item Optional Field";
                        SelectField = dto.tmpOFName;
                    }
                    else ApplicableFor = "Item Group";
                    SchemeBasis = dto.Basis == 4 ? "Amount" : "Quantity";
                    SchemeType = "Discount";
                    break;
                case 6:
                    SchemeAppliedOn = "Clubbed on";
                    if (dto.ClubbedOn == 2) { ApplicableFor = "Item Optional Field"; SelectField = dto.tmpOFName; }
                    else ApplicableFor = "Item Group";
                    SchemeBasis = dto.Basis == 4 ? "Amount" : "Quantity";
                    SchemeType = "Free Qty - Least Value";
                    break;
                case 7:
                    SchemeAppliedOn = "Clubbed on";
                    if (dto.ClubbedOn == 2) { ApplicableFor = "Item Optional Field"; SelectField = dto.tmpOFName; }
                    else ApplicableFor = "Item Group";
                    SchemeBasis = dto.Basis == 4 ? "Amount" : "Quantity";
                    SchemeType = "Free/Discounted - Diff Item";
                    break;
                // Voucher codes set only the applied-on choice and the type, since UpdateState
                // disables ApplicableFor and basis for Voucher.
                case 8:  SchemeAppliedOn = "Voucher"; SchemeType = "Free/Discounted Item"; break;
                case 9:  SchemeAppliedOn = "Voucher"; SchemeType = "Discount (Bill Sundry)"; break;
                case 10: SchemeAppliedOn = "Voucher"; SchemeType = "Discount (Item wise)"; break;
            }
        }

        /// <summary>
        /// Turns on each stored voucher type, which sets its series to "All Series", then switches
        /// it to "Selected" when specific series were stored; reversing these steps would lose the
        /// "Selected" mode.
        /// </summary>
        private void applyVouchersFromDto(SchemeMasterDTO dto)
        {
            if (dto.VchDetails == null) return;
            foreach (var vd in dto.VchDetails)
            {
                switch (vd.VchType)
                {
                    case (int)VoucherConstants.SALE:          SalesEnabled             = true; break;
                    case (int)VoucherConstants.PURCHASE:      PurchaseEnabled          = true; break;
                    case (int)VoucherConstants.SALE_ORDER:    SalesOrderEnabled        = true; break;
                    case (int)VoucherConstants.SALE_QUOTATION:     SalesQuotationEnabled    = true; break;
                    case (int)VoucherConstants.MATERIAL_ISSUE:MaterialIssueEnabled     = true; break;
                    case (int)VoucherConstants.SALE_RETURN:   SalesReturnEnabled       = true; break;
                    case (int)VoucherConstants.PURCHASE_RETURN: PurchaseReturnEnabled  = true; break;
                    case (int)VoucherConstants.PURCHASE_ORDER:PurchaseOrderEnabled     = true; break;
                    case (int)VoucherConstants.PURCHASE_QUOTATION: PurchaseQuotationEnabled = true; break;
                    case (int)VoucherConstants.MATERIAL_RECEIPT: MaterialReceiptEnabled = true; break;
                    case (int)VoucherConstants.STOCK_TRANSFER: StockTransferEnabled    = true; break;
                }
                // The series names themselves are pushed later by restoreSelectedSeries through
                // RefreshGrids.
                if (vd.VchSeries != null && vd.VchSeries.Count > 0)
                {
                    setSeriesModeText(vd.VchType, "Selected");
                }
            }
        }

        /// <summary>
        /// Voucher codes not in the eleven known types are ignored.
        /// </summary>
        private void setSeriesModeText(int vchType, string text)
        {
            switch (vchType)
            {
                case (int)VoucherConstants.SALE:             SalesSeries             = text; break;
                case (int)VoucherConstants.PURCHASE:         PurchaseSeries          = text; break;
                case (int)VoucherConstants.SALE_ORDER:       SalesOrderSeries        = text; break;
                case (int)VoucherConstants.SALE_QUOTATION:        SalesQuotationSeries    = text; break;
                case (int)VoucherConstants.MATERIAL_ISSUE:   MaterialIssueSeries     = text; break;
                case (int)VoucherConstants.SALE_RETURN:      SalesReturnSeries       = text; break;
                case (int)VoucherConstants.PURCHASE_RETURN:  PurchaseReturnSeries    = text; break;
                case (int)VoucherConstants.PURCHASE_ORDER:   PurchaseOrderSeries     = text; break;
                case (int)VoucherConstants.PURCHASE_QUOTATION:    PurchaseQuotationSeries = text; break;
                case (int)VoucherConstants.MATERIAL_RECEIPT: MaterialReceiptSeries   = text; break;
                case (int)VoucherConstants.STOCK_TRANSFER:   StockTransferSeries     = text; break;
            }
        }
    }
}
