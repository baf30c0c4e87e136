/*
 * Drives a checkbox preference screen that edits the mobile-access switches of one
 * CloudSyncUserDTO, laying out up to eleven generic item slots according to a mode fixed at
 * construction. The constructor sets the title, labels and visibility once; SetData then works out
 * which slots are enabled, applies default ticks and finally overwrites them from the DTO. Each
 * slot's label text is the key that ties it to a DTO property, both when reading and when writing,
 * so labels must match exactly across all the lookup methods. OK writes the visible slots back
 * into the DTO and marks the entry done, Back only closes, and a SelectAll flag is kept in step
 * with the individual ticks through a shared re-entrancy guard.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows;
using Controller.DTOs;
using Presentation.Commands;
using Presentation.Helpers;
using Controller;
using Controller.Constants;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Implements IDataErrorInfo only to satisfy binding; the two members at the end report no
    /// errors, so no input is ever flagged as invalid.
    /// </summary>
    public class MobileUserPreferenceViewModel : System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.IDataErrorInfo
    {
        #region PubSub
        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters can call this with no
        /// argument; callers outside a setter, such as updateSelectAll, must pass the name
        /// explicitly.
        /// </summary>
        protected void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] String? propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The DTO being edited, stored by SetData; it stays null until SetData runs, and loadVars
        /// and saveRec both return early while it is null.
        /// </summary>
        CloudSyncUserDTO m_Config;
        /// <summary>
        /// Set to true only by saveRec after a non-null DTO has been written, and reset to false by
        /// SetData and the Back command; the caller reads it through EntryDone to tell a saved exit
        /// from a cancelled one.
        /// </summary>
        bool m_Done = false;

        /// <summary>
        /// Supplied by the hosting window; both OK and Back call it only when it has been set, so a
        /// view model without it simply never closes anything.
        /// </summary>
        public Action? CloseAction { get; set; }
        public bool EntryDone
        {
            get { return m_Done; }
        }

        public TopBarMenuMasterViewModel TopMenu { get; set; }
        #endregion

        #region Enhanced Mode Support
        /// <summary>
        /// Chosen in the constructor and never changed afterwards, so the slot layout and the
        /// meaning of the "Purchase" label stay fixed for the life of the instance.
        /// </summary>
        private MobileUserPreferenceMode _currentMode;

        // Dynamic labels for all possible items
        private string _item1Label;
        private string _item2Label;
        private string _item3Label;
        private string _item4Label;
        private string _item5Label;
        private string _item6Label;
        private string _item7Label;
        private string _item8Label;
        private string _item9Label;
        private string _item10Label;
        private string _item11Label;

        // Visibility controls
        private Visibility _item1Visibility;
        private Visibility _item2Visibility;
        private Visibility _item3Visibility;
        private Visibility _item4Visibility;
        private Visibility _item5Visibility;
        private Visibility _item6Visibility;
        private Visibility _item7Visibility;
        private Visibility _item8Visibility;
        private Visibility _item9Visibility;
        private Visibility _item10Visibility;
        private Visibility _item11Visibility;

        /// <summary>
        /// Enabled flags start true so every slot is clickable until SetData runs setInputControls
        /// and switches off those whose company feature is off.
        /// </summary>
        private bool _item1Enabled = true;
        private bool _item2Enabled = true;
        private bool _item3Enabled = true;
        private bool _item4Enabled = true;
        private bool _item5Enabled = true;
        private bool _item6Enabled = true;
        private bool _item7Enabled = true;
        private bool _item8Enabled = true;
        private bool _item9Enabled = true;
        private bool _item10Enabled = true;
        private bool _item11Enabled = true;

        // Dynamic properties for all possible items
        private bool _item1;
        private bool _item2;
        private bool _item3;
        private bool _item4;
        private bool _item5;
        private bool _item6;
        private bool _item7;
        private bool _item8;
        private bool _item9;
        private bool _item10;
        private bool _item11;
        /// <summary>
        /// Mirrors whether every visible, enabled slot is ticked; updateSelectAll writes this field
        /// directly rather than through the SelectAll setter so that a recomputed value does not
        /// push itself back onto the items.
        /// </summary>
        private bool _selectAll;
        /// <summary>
        /// Guard shared by setAllItems and updateSelectAll: while true, item setters skip
        /// recomputing SelectAll and SelectAll changes skip pushing values down, which stops the
        /// two from calling each other in a loop.
        /// </summary>
        private bool _isUpdatingSelectAll = false;

        /// <summary>
        /// Chains to the mode constructor with AccountBookConfiguration, so a parameterless
        /// creation shows the account book layout.
        /// </summary>
        public MobileUserPreferenceViewModel() : this(MobileUserPreferenceMode.AccountBookConfiguration)
        {
            // Default constructor - keeps backward compatibility
        }

        /// <summary>
        /// The mode must be stored first because both the title and the label layout are derived
        /// from it; OkCommand is created here while the Back command is created inside
        /// initializeTopMenu.
        /// </summary>
        public MobileUserPreferenceViewModel(MobileUserPreferenceMode mode)
        {
            _currentMode = mode;
            initializeTopMenu();
            initializeLabelsAndVisibility();

            OkCommand = new RelayCommand(executeOkCommand);
        }

        /// <summary>
        /// Builds the top bar with the mode-specific title and its three icons, and routes its back
        /// button to executeBackCommand.
        /// </summary>
        private void initializeTopMenu()
        {
            var title = getTitleForMode(_currentMode);
            TopMenu = new TopBarMenuMasterViewModel
            {
                TitleText = title,
                UsedForListing = false,
                StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                BackCommand = new RelayCommand(executeBackCommand)
            };
        }

        /// <summary>
        /// Any mode value not listed here falls through to the generic "Configuration" title.
        /// </summary>
        private string getTitleForMode(MobileUserPreferenceMode mode)
        {
            switch (mode)
            {
                case MobileUserPreferenceMode.AccountBookConfiguration:
                    return "Account Book Configuration";
                case MobileUserPreferenceMode.OutstandingAnalysisReport:
                    return "Outstanding Analysis Report";
                case MobileUserPreferenceMode.InventoryBook:
                    return "Inventory Book";
                case MobileUserPreferenceMode.TopReportsConfiguration:
                    return "Top Reports Configuration";
                case MobileUserPreferenceMode.VoucherListingRightsConfiguration:
                    return "Voucher Listing Rights Configuration";
                case MobileUserPreferenceMode.OtherReportsConfiguration:
                    return "Other Reports Configuration";
                default:
                    return "Configuration";
            }
        }

        /// <summary>
        /// Collapses every slot first so that only the slots a mode names become visible; a mode
        /// not covered by the switch leaves all eleven hidden and all labels null.
        /// </summary>
        private void initializeLabelsAndVisibility()
        {
            // Set all visibility to collapsed initially
            Item1Visibility = Visibility.Collapsed;
            Item2Visibility = Visibility.Collapsed;
            Item3Visibility = Visibility.Collapsed;
            Item4Visibility = Visibility.Collapsed;
            Item5Visibility = Visibility.Collapsed;
            Item6Visibility = Visibility.Collapsed;
            Item7Visibility = Visibility.Collapsed;
            Item8Visibility = Visibility.Collapsed;
            Item9Visibility = Visibility.Collapsed;
            Item10Visibility = Visibility.Collapsed;
            Item11Visibility = Visibility.Collapsed;

            // None of the six cases shows Item10 or Item11, and Item8 appears only in the account
            // book layout; the chosen slot numbers are what the view lays out.
            switch (_currentMode)
            {
                case MobileUserPreferenceMode.AccountBookConfiguration:
                    Item1Label = "Day Book";
                    Item2Label = "Sales";
                    Item3Label = "Account Ledger";
                    Item4Label = "Payment";
                    Item5Label = "Trial Balance";
                    Item6Label = "Receipt";
                    Item7Label = "Cash Balance";
                    Item8Label = "Purchase";
                    Item9Label = "Bank Balance";
                    Item1Visibility = Visibility.Visible;
                    Item2Visibility = Visibility.Visible;
                    Item3Visibility = Visibility.Visible;
                    Item4Visibility = Visibility.Visible;
                    Item5Visibility = Visibility.Visible;
                    Item6Visibility = Visibility.Visible;
                    Item7Visibility = Visibility.Visible;
                    Item8Visibility = Visibility.Visible;
                    Item9Visibility = Visibility.Visible;
                    break;

                // This layout uses only odd slots, 1, 3, 5 and 7, leaving the even ones collapsed.
                case MobileUserPreferenceMode.OutstandingAnalysisReport:
                    Item1Label = "Amount Receivable";
                    Item3Label = "Amount Payable";
                    Item5Label = "Bill Receivable";
                    Item7Label = "Bill Payable";
                    Item1Visibility = Visibility.Visible;
                    Item3Visibility = Visibility.Visible;
                    Item5Visibility = Visibility.Visible;
                    Item7Visibility = Visibility.Visible;
                    break;

                case MobileUserPreferenceMode.InventoryBook:
                    Item1Label = "Stock Ledger";
                    Item3Label = "Quotation/Challan/Order";
                    Item5Label = "Stock Status/Stock Group";
                    Item1Visibility = Visibility.Visible;
                    Item3Visibility = Visibility.Visible;
                    Item5Visibility = Visibility.Visible;
                    break;

                case MobileUserPreferenceMode.TopReportsConfiguration:
                    Item1Label = "Customers";
                    Item2Label = "Item Purchase by Qty";
                    Item3Label = "Suppliers";
                    Item5Label = "Item Sold by Value";
                    Item7Label = "Item Sold by Qty";
                    Item9Label = "Item Purchase by Value";
                    Item1Visibility = Visibility.Visible;
                    Item2Visibility = Visibility.Visible;
                    Item3Visibility = Visibility.Visible;
                    Item5Visibility = Visibility.Visible;
                    Item7Visibility = Visibility.Visible;
                    Item9Visibility = Visibility.Visible;
                    break;

                // "Purchase" is also used as a label in the account book layout, so the load and
                // save lookups check the mode to decide which DTO property this slot maps to.
                case MobileUserPreferenceMode.VoucherListingRightsConfiguration:
                    Item1Label = "Sales Order";
                    Item2Label = "Sales Return";
                    Item3Label = "Sales Quotation";
                    Item4Label = "Purchase";
                    Item5Label = "Sales Invoice";
                    Item6Label = "Purchase Return";
                    Item7Label = "Receipt List";
                    Item9Label = "Payment List";
                    Item1Visibility = Visibility.Visible;
                    Item2Visibility = Visibility.Visible;
                    Item3Visibility = Visibility.Visible;
                    Item4Visibility = Visibility.Visible;
                    Item5Visibility = Visibility.Visible;
                    Item6Visibility = Visibility.Visible;
                    Item7Visibility = Visibility.Visible;
                    Item9Visibility = Visibility.Visible;
                    break;

                // Only two slots, 1 and 3, are shown for this mode.
                case MobileUserPreferenceMode.OtherReportsConfiguration:
                    Item1Label = "Inactive Item";
                    Item3Label = "Inactive Customer";

                    Item1Visibility = Visibility.Visible;
                    Item3Visibility = Visibility.Visible;
                    break;
            }
        }

        // Label properties
        public string Item1Label { get => _item1Label; set { _item1Label = value; onPropertyChanged(); } }
        /// <summary>
        /// Label setters always raise a change notification, even when the new text equals the old,
        /// because there is no equality check.
        /// </summary>
        public string Item2Label { get => _item2Label; set { _item2Label = value; onPropertyChanged(); } }
        public string Item3Label { get => _item3Label; set { _item3Label = value; onPropertyChanged(); } }
        public string Item4Label { get => _item4Label; set { _item4Label = value; onPropertyChanged(); } }
        public string Item5Label { get => _item5Label; set { _item5Label = value; onPropertyChanged(); } }
        public string Item6Label { get => _item6Label; set { _item6Label = value; onPropertyChanged(); } }
        public string Item7Label { get => _item7Label; set { _item7Label = value; onPropertyChanged(); } }
        public string Item8Label { get => _item8Label; set { _item8Label = value; onPropertyChanged(); } }
        public string Item9Label { get => _item9Label; set { _item9Label = value; onPropertyChanged(); } }
        public string Item10Label { get => _item10Label; set { _item10Label = value; onPropertyChanged(); } }
        public string Item11Label { get => _item11Label; set { _item11Label = value; onPropertyChanged(); } }

        // Visibility properties
        public Visibility Item1Visibility { get => _item1Visibility; set { _item1Visibility = value; onPropertyChanged(); } }
        /// <summary>
        /// Visibility decides far more than display: initVars, loadVars and saveRec touch only
        /// visible slots, and SelectAll logic counts only visible ones.
        /// </summary>
        public Visibility Item2Visibility { get => _item2Visibility; set { _item2Visibility = value; onPropertyChanged(); } }
        public Visibility Item3Visibility { get => _item3Visibility; set { _item3Visibility = value; onPropertyChanged(); } }
        public Visibility Item4Visibility { get => _item4Visibility; set { _item4Visibility = value; onPropertyChanged(); } }
        public Visibility Item5Visibility { get => _item5Visibility; set { _item5Visibility = value; onPropertyChanged(); } }
        public Visibility Item6Visibility { get => _item6Visibility; set { _item6Visibility = value; onPropertyChanged(); } }
        public Visibility Item7Visibility { get => _item7Visibility; set { _item7Visibility = value; onPropertyChanged(); } }
        public Visibility Item8Visibility { get => _item8Visibility; set { _item8Visibility = value; onPropertyChanged(); } }
        public Visibility Item9Visibility { get => _item9Visibility; set { _item9Visibility = value; onPropertyChanged(); } }
        public Visibility Item10Visibility { get => _item10Visibility; set { _item10Visibility = value; onPropertyChanged(); } }
        public Visibility Item11Visibility { get => _item11Visibility; set { _item11Visibility = value; onPropertyChanged(); } }

         // Enabled properties
        public bool Item1Enabled { get => _item1Enabled; set { _item1Enabled = value; onPropertyChanged(); } }
        /// <summary>
        /// These setters are not used by setInputControls, which writes the backing fields by
        /// reference and then raises the notifications itself.
        /// </summary>
        public bool Item2Enabled { get => _item2Enabled; set { _item2Enabled = value; onPropertyChanged(); } }
        public bool Item3Enabled { get => _item3Enabled; set { _item3Enabled = value; onPropertyChanged(); } }
        public bool Item4Enabled { get => _item4Enabled; set { _item4Enabled = value; onPropertyChanged(); } }
        public bool Item5Enabled { get => _item5Enabled; set { _item5Enabled = value; onPropertyChanged(); } }
        public bool Item6Enabled { get => _item6Enabled; set { _item6Enabled = value; onPropertyChanged(); } }
        public bool Item7Enabled { get => _item7Enabled; set { _item7Enabled = value; onPropertyChanged(); } }
        public bool Item8Enabled { get => _item8Enabled; set { _item8Enabled = value; onPropertyChanged(); } }
        public bool Item9Enabled { get => _item9Enabled; set { _item9Enabled = value; onPropertyChanged(); } }
        public bool Item10Enabled { get => _item10Enabled; set { _item10Enabled = value; onPropertyChanged(); } }
        public bool Item11Enabled { get => _item11Enabled; set { _item11Enabled = value; onPropertyChanged(); } }

        // Boolean properties
        public bool Item1 { get => _item1; set { _item1 = value; onPropertyChanged(); updateSelectAll(); } }
        /// <summary>
        /// Each tick raises its own change and then recomputes SelectAll, so ticking the last
        /// unticked visible, enabled item turns SelectAll on.
        /// </summary>
        public bool Item2 { get => _item2; set { _item2 = value; onPropertyChanged(); updateSelectAll(); } }
        public bool Item3 { get => _item3; set { _item3 = value; onPropertyChanged(); updateSelectAll(); } }
        public bool Item4 { get => _item4; set { _item4 = value; onPropertyChanged(); updateSelectAll(); } }
        public bool Item5 { get => _item5; set { _item5 = value; onPropertyChanged(); updateSelectAll(); } }
        public bool Item6 { get => _item6; set { _item6 = value; onPropertyChanged(); updateSelectAll(); } }
        public bool Item7 { get => _item7; set { _item7 = value; onPropertyChanged(); updateSelectAll(); } }
        public bool Item8 { get => _item8; set { _item8 = value; onPropertyChanged(); updateSelectAll(); } }
        public bool Item9 { get => _item9; set { _item9 = value; onPropertyChanged(); updateSelectAll(); } }
        public bool Item10 { get => _item10; set { _item10 = value; onPropertyChanged(); updateSelectAll(); } }
        public bool Item11 { get => _item11; set { _item11 = value; onPropertyChanged(); updateSelectAll(); } }

        /// <summary>
        /// Assigning the same value it already holds does nothing, so no notification and no
        /// cascade happen in that case.
        /// </summary>
        public bool SelectAll
        {
            get => _selectAll;
            set
            {
                if (_selectAll != value)
                {
                    _selectAll = value;
                    onPropertyChanged();
                    // When the change comes from updateSelectAll the guard is set, so the new
                    // value is only displayed and not pushed down to the items.
                    if (!_isUpdatingSelectAll)
                    {
                        setAllItems(value);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the value only to visible, enabled slots; disabled slots keep whatever they had,
        /// for example a Bill Receivable box switched off by company settings keeps its loaded tick
        /// when SelectAll is cleared.
        /// </summary>
        private void setAllItems(bool value)
        {
            // Raising the guard makes each item setter's call to updateSelectAll return at once,
            // so SelectAll is not recomputed part way through the sweep.
            _isUpdatingSelectAll = true;
            if (Item1Visibility == Visibility.Visible && Item1Enabled) Item1 = value;
            if (Item2Visibility == Visibility.Visible && Item2Enabled) Item2 = value;
            if (Item3Visibility == Visibility.Visible && Item3Enabled) Item3 = value;
            if (Item4Visibility == Visibility.Visible && Item4Enabled) Item4 = value;
            if (Item5Visibility == Visibility.Visible && Item5Enabled) Item5 = value;
            if (Item6Visibility == Visibility.Visible && Item6Enabled) Item6 = value;
            if (Item7Visibility == Visibility.Visible && Item7Enabled) Item7 = value;
            if (Item8Visibility == Visibility.Visible && Item8Enabled) Item8 = value;
            if (Item9Visibility == Visibility.Visible && Item9Enabled) Item9 = value;
            if (Item10Visibility == Visibility.Visible && Item10Enabled) Item10 = value;
            if (Item11Visibility == Visibility.Visible && Item11Enabled) Item11 = value;
            _isUpdatingSelectAll = false;
        }

        /// <summary>
        /// Derives SelectAll from the slots: it starts as true and any visible, enabled slot that
        /// is unticked makes it false, so with no such slots at all it stays true.
        /// </summary>
        private void updateSelectAll()
        {
            // Returns immediately while setAllItems is sweeping, or while this method is itself
            // running, so the guard also blocks re-entry.
            if (_isUpdatingSelectAll) return;
            
            _isUpdatingSelectAll = true;
            bool allTicked = true;

            // Check all visible and enabled items
            if (Item1Visibility == Visibility.Visible && Item1Enabled && !Item1) allTicked = false;
            if (Item2Visibility == Visibility.Visible && Item2Enabled && !Item2) allTicked = false;
            if (Item3Visibility == Visibility.Visible && Item3Enabled && !Item3) allTicked = false;
            if (Item4Visibility == Visibility.Visible && Item4Enabled && !Item4) allTicked = false;
            if (Item5Visibility == Visibility.Visible && Item5Enabled && !Item5) allTicked = false;
            if (Item6Visibility == Visibility.Visible && Item6Enabled && !Item6) allTicked = false;
            if (Item7Visibility == Visibility.Visible && Item7Enabled && !Item7) allTicked = false;
            if (Item8Visibility == Visibility.Visible && Item8Enabled && !Item8) allTicked = false;
            if (Item9Visibility == Visibility.Visible && Item9Enabled && !Item9) allTicked = false;
            if (Item10Visibility == Visibility.Visible && Item10Enabled && !Item10) allTicked = false;
            if (Item11Visibility == Visibility.Visible && Item11Enabled && !Item11) allTicked = false;

            // Written to the field and announced by name, bypassing the setter so that setAllItems
            // is not triggered by a recomputation.
            _selectAll = allTicked;
            onPropertyChanged(nameof(SelectAll));
            _isUpdatingSelectAll = false;
        }

        /// <summary>
        /// Bound to the OK button; it saves and then closes.
        /// </summary>
        public ICommand OkCommand { get; }
        #endregion

        #region Commands + Methods
        /// <summary>
        /// saveRec does nothing when no DTO was supplied, yet CloseAction still runs, so the window
        /// closes with EntryDone left false.
        /// </summary>
        private void executeOkCommand(object obj)
        {
            saveRec();
            if (null != CloseAction) CloseAction();
        }

        /// <summary>
        /// Clears the done flag before closing so the caller treats leaving by the back button as
        /// cancelled, even after an earlier save.
        /// </summary>
        private void executeBackCommand(object obj)
        {
            m_Done = false;
            if (null != CloseAction) CloseAction();
        }

        /// <summary>
        /// The order matters: enabled flags are set before any tick is assigned so SelectAll is
        /// computed over the right slots, and defaults are applied before loadVars so the stored
        /// values win whenever a DTO is present.
        /// </summary>
        public void SetData(CloudSyncUserDTO config)
        {
            m_Config = config;
            m_Done = false;
            // Runs before the tick assignments because updateSelectAll and setAllItems both read
            // the enabled flags.
            setInputControls();
            initVars();
            loadVars();
        }

        /// <summary>
        /// Returns what SetData stored, including any values saveRec has written into it since.
        /// </summary>
        public CloudSyncUserDTO GetData()
        {
            return m_Config;
        }

        /// <summary>
        /// Only visible slots are touched; hidden ones keep their previous tick, which is false for
        /// a new instance.
        /// </summary>
        private void initVars()
        {
            // Initialize with default values
            if (Item1Visibility == Visibility.Visible) Item1 = isDefaultChecked(Item1Label);
            if (Item2Visibility == Visibility.Visible) Item2 = isDefaultChecked(Item2Label);
            if (Item3Visibility == Visibility.Visible) Item3 = isDefaultChecked(Item3Label);
            if (Item4Visibility == Visibility.Visible) Item4 = isDefaultChecked(Item4Label);
            if (Item5Visibility == Visibility.Visible) Item5 = isDefaultChecked(Item5Label);
            if (Item6Visibility == Visibility.Visible) Item6 = isDefaultChecked(Item6Label);
            if (Item7Visibility == Visibility.Visible) Item7 = isDefaultChecked(Item7Label);
            if (Item8Visibility == Visibility.Visible) Item8 = isDefaultChecked(Item8Label);
            if (Item9Visibility == Visibility.Visible) Item9 = isDefaultChecked(Item9Label);
            if (Item10Visibility == Visibility.Visible) Item10 = isDefaultChecked(Item10Label);
            if (Item11Visibility == Visibility.Visible) Item11 = isDefaultChecked(Item11Label);
        }

        /// <summary>
        /// Matches on label text, so a default only applies where a visible slot carries exactly
        /// one of these labels; renaming a label silently drops its default.
        /// </summary>
        private bool isDefaultChecked(string label)
        {
            // Default checked items
            return label == "Sales" || label == "Bill Receivable" || label == "Amount Receivable" || 
                   label == "Payment" || label == "Account Ledger" || label == "Stock Status/Stock Group" ||
                   label == "Inactive Item" || label == "Customers" || label == "Item Sold by Value" || 
                   label == "Item Sold by Qty";
        }

        /// <summary>
        /// With a non-null DTO this overwrites every visible slot, so the defaults from initVars
        /// only remain when SetData was given null.
        /// </summary>
        private void loadVars()
        {
            // A null DTO leaves the default ticks in place rather than failing.
            if (m_Config == null) return;

            if (Item1Visibility == Visibility.Visible) Item1 = getConfigValueForLabel(Item1Label);
            if (Item2Visibility == Visibility.Visible) Item2 = getConfigValueForLabel(Item2Label);
            if (Item3Visibility == Visibility.Visible) Item3 = getConfigValueForLabel(Item3Label);
            if (Item4Visibility == Visibility.Visible) Item4 = getConfigValueForLabel(Item4Label);
            if (Item5Visibility == Visibility.Visible) Item5 = getConfigValueForLabel(Item5Label);
            if (Item6Visibility == Visibility.Visible) Item6 = getConfigValueForLabel(Item6Label);
            if (Item7Visibility == Visibility.Visible) Item7 = getConfigValueForLabel(Item7Label);
            if (Item8Visibility == Visibility.Visible) Item8 = getConfigValueForLabel(Item8Label);
            if (Item9Visibility == Visibility.Visible) Item9 = getConfigValueForLabel(Item9Label);
            if (Item10Visibility == Visibility.Visible) Item10 = getConfigValueForLabel(Item10Label);
            if (Item11Visibility == Visibility.Visible) Item11 = getConfigValueForLabel(Item11Label);
        }

        /// <summary>
        /// Returns false for any label with no match, including a null label; each check is
        /// independent, so at most one property is read for a real label.
        /// </summary>
        private bool getConfigValueForLabel(string label)
        {
            var value = false;
            // Distinguishes the two meanings of "Purchase": dashboard turnover in the account book
            // layout and listing rights in the voucher listing layout.
            bool isVoucherListing = _currentMode == MobileUserPreferenceMode.VoucherListingRightsConfiguration;
            if (label == "Sales") value = m_Config.DashboardSalesTurnover;
            if (label == "Purchase" && !isVoucherListing) value = m_Config.DashboardPurchaseTurnover;
            if (label == "Receipt") value = m_Config.DashboardReceipt;
            if (label == "Payment") value = m_Config.DashboardPayment;
            if (label == "Cash Balance") value = m_Config.DashboardCashBalance;
            if (label == "Bank Balance") value = m_Config.DashboardBankBalance;
            if (label == "Bill Receivable") value = m_Config.DashboardBillReceivable;
            if (label == "Bill Payable") value = m_Config.DashboardBillPayable;
            if (label == "Amount Receivable") value = m_Config.DashboardAmountReceivable;
            if (label == "Amount Payable") value = m_Config.DashboardAmountPayable;
            if (label == "Day Book") value = m_Config.AccDayBook;
            if (label == "Account Ledger") value = m_Config.AccountLedger;
            if (label == "Trial Balance") value = m_Config.TrialBalance;
            if (label == "Inactive Customer") value = m_Config.InactiveCustomers;
            if (label == "Stock Ledger") value = m_Config.StockLedger;
            if (label == "Inactive Item") value = m_Config.InactiveItems;
            if (label == "Stock Status/Stock Group") value = m_Config.StockStatus;
            // Loaded as ticked only if the stored flag is on and at least one of the four company
            // features is on; with OrderProcess true but all four features off the box shows
            // unticked, is disabled by setEnabledForLabel, and saving then writes false back.
            if (label == "Quotation/Challan/Order") value = m_Config.OrderProcess &&
                (Controller.Constants.CompSettings.OrderProcessing ||
                 Controller.Constants.CompSettings.EnableChallan ||
                 Controller.Constants.CompSettings.EnableSaleQuotation ||
                 Controller.Constants.CompSettings.EnablePurchaseQuotation);
            if (label == "Customers") value = m_Config.TopCustomerlist;
            if (label == "Suppliers") value = m_Config.TopSupplierlist;
            if (label == "Item Sold by Value") value = m_Config.TopItemSoldbyValue;
            if (label == "Item Sold by Qty") value = m_Config.TopItemSoldbyQty;
            if (label == "Item Purchase by Value") value = m_Config.TopItemPurchasebyValue;
            if (label == "Item Purchase by Qty") value = m_Config.TopItemPurchasebyQty;
            if (label == "Sales Invoice") value = m_Config.SalesListingRights;
            if (label == "Sales Order") value = m_Config.SOListingRights;
            if (label == "Sales Quotation") value = m_Config.SQListingRights;
            if (label == "Payment List") value = m_Config.PaymentListingRights;
            if (label == "Receipt List") value = m_Config.ReceiptListingRights;
            if (label == "Sales Return") value = m_Config.SRListingRights;
            if (label == "Purchase" && isVoucherListing) value = m_Config.PurcListingRights;
            if (label == "Purchase Return") value = m_Config.PRListingRights;
            
            return value;
        }

        /// <summary>
        /// Writes back only visible slots, so DTO properties belonging to other modes are left as
        /// they were loaded.
        /// </summary>
        private void saveRec()
        {
            if (m_Config == null) return;
            
            // Set before writing because the caller reads EntryDone after CloseAction; the flag is
            // never set when the DTO is null.
            m_Done = true;
            if (Item1Visibility == Visibility.Visible) setConfigValueForLabel(Item1Label, Item1);
            if (Item2Visibility == Visibility.Visible) setConfigValueForLabel(Item2Label, Item2);
            if (Item3Visibility == Visibility.Visible) setConfigValueForLabel(Item3Label, Item3);
            if (Item4Visibility == Visibility.Visible) setConfigValueForLabel(Item4Label, Item4);
            if (Item5Visibility == Visibility.Visible) setConfigValueForLabel(Item5Label, Item5);
            if (Item6Visibility == Visibility.Visible) setConfigValueForLabel(Item6Label, Item6);
            if (Item7Visibility == Visibility.Visible) setConfigValueForLabel(Item7Label, Item7);
            if (Item8Visibility == Visibility.Visible) setConfigValueForLabel(Item8Label, Item8);
            if (Item9Visibility == Visibility.Visible) setConfigValueForLabel(Item9Label, Item9);
            if (Item10Visibility == Visibility.Visible) setConfigValueForLabel(Item10Label, Item10);
            if (Item11Visibility == Visibility.Visible) setConfigValueForLabel(Item11Label, Item11);
        }

        /// <summary>
        /// Mirror of getConfigValueForLabel, with the same label keys and the same mode check for
        /// "Purchase"; a label added to one of the two must be added to the other, or it will load
        /// without saving or the reverse.
        /// </summary>
        private void setConfigValueForLabel(string label, bool value)
        {
            bool isVoucherListing = _currentMode == MobileUserPreferenceMode.VoucherListingRightsConfiguration;
            if (label == "Sales") m_Config.DashboardSalesTurnover = value;
            if (label == "Purchase" && !isVoucherListing) m_Config.DashboardPurchaseTurnover = value;
            if (label == "Receipt") m_Config.DashboardReceipt = value;
            if (label == "Payment") m_Config.DashboardPayment = value;
            if (label == "Cash Balance") m_Config.DashboardCashBalance = value;
            if (label == "Bank Balance") m_Config.DashboardBankBalance = value;
            if (label == "Bill Receivable") m_Config.DashboardBillReceivable = value;
            if (label == "Bill Payable") m_Config.DashboardBillPayable = value;
            if (label == "Amount Receivable") m_Config.DashboardAmountReceivable = value;
            if (label == "Amount Payable") m_Config.DashboardAmountPayable = value;
            if (label == "Day Book") m_Config.AccDayBook = value;
            if (label == "Account Ledger") m_Config.AccountLedger = value;
            if (label == "Trial Balance") m_Config.TrialBalance = value;
            if (label == "Inactive Customer") m_Config.InactiveCustomers = value;
            if (label == "Stock Ledger") m_Config.StockLedger = value;
            if (label == "Inactive Item") m_Config.InactiveItems = value;
            if (label == "Stock Status/Stock Group") m_Config.StockStatus = value;
            // Unlike loading, the checkbox value is stored as it stands, without combining it with
            // the company settings.
            if (label == "Quotation/Challan/Order") m_Config.OrderProcess = value;
            if (label == "Customers") m_Config.TopCustomerlist = value;
            if (label == "Suppliers") m_Config.TopSupplierlist = value;
            if (label == "Item Sold by Value") m_Config.TopItemSoldbyValue = value;
            if (label == "Item Sold by Qty") m_Config.TopItemSoldbyQty = value;
            if (label == "Item Purchase by Value") m_Config.TopItemPurchasebyValue = value;
            if (label == "Item Purchase by Qty") m_Config.TopItemPurchasebyQty = value;
            if (label == "Sales Invoice") m_Config.SalesListingRights = value;
            if (label == "Sales Order") m_Config.SOListingRights = value;
            if (label == "Sales Quotation") m_Config.SQListingRights = value;
            if (label == "Payment List") m_Config.PaymentListingRights = value;
            if (label == "Receipt List") m_Config.ReceiptListingRights = value;
            if (label == "Sales Return") m_Config.SRListingRights = value;
            if (label == "Purchase" && isVoucherListing) m_Config.PurcListingRights = value;
            if (label == "Purchase Return") m_Config.PRListingRights = value;
        }
        #endregion

        /// <summary>
        /// Evaluates every slot, hidden ones included; hidden slots have null labels and fall into
        /// the default branch, so they end up enabled.
        /// </summary>
        private void setInputControls()
        {
            // Set enabled to true by default, only disable if feature is not available
            setEnabledForLabel(ref _item1Enabled, Item1Label);
            setEnabledForLabel(ref _item2Enabled, Item2Label);
            setEnabledForLabel(ref _item3Enabled, Item3Label);
            setEnabledForLabel(ref _item4Enabled, Item4Label);
            setEnabledForLabel(ref _item5Enabled, Item5Label);
            setEnabledForLabel(ref _item6Enabled, Item6Label);
            setEnabledForLabel(ref _item7Enabled, Item7Label);
            setEnabledForLabel(ref _item8Enabled, Item8Label);
            setEnabledForLabel(ref _item9Enabled, Item9Label);
            setEnabledForLabel(ref _item10Enabled, Item10Label);
            setEnabledForLabel(ref _item11Enabled, Item11Label);

            // Notify bindings
            onPropertyChanged(nameof(Item1Enabled));
            // Notifications are raised by hand because the flags were written through their
            // fields, which bypasses the property setters.
            onPropertyChanged(nameof(Item2Enabled));
            onPropertyChanged(nameof(Item3Enabled));
            onPropertyChanged(nameof(Item4Enabled));
            onPropertyChanged(nameof(Item5Enabled));
            onPropertyChanged(nameof(Item6Enabled));
            onPropertyChanged(nameof(Item7Enabled));
            onPropertyChanged(nameof(Item8Enabled));
            onPropertyChanged(nameof(Item9Enabled));
            onPropertyChanged(nameof(Item10Enabled));
            onPropertyChanged(nameof(Item11Enabled));
        }

        /// <summary>
        /// Reads company settings from CompSettings; each rule replaces the flag outright, so a
        /// slot disabled by an earlier SetData is enabled again if the setting is now on.
        /// </summary>
        private void setEnabledForLabel(ref bool enabled, string label)
        {
            // Configure enabled state based on company settings and module availability
            if (label == "Quotation/Challan/Order")
            {
                enabled = Controller.Constants.CompSettings.OrderProcessing ||
                         Controller.Constants.CompSettings.EnableChallan ||
                         Controller.Constants.CompSettings.EnableSaleQuotation ||
                         Controller.Constants.CompSettings.EnablePurchaseQuotation;
            }
            // For "Sales Order" - enable based on OrderProcessing setting
            else if (label == "Sales Order")
            {
                // Only order processing counts for this label, unlike the combined label above,
                // which accepts any of four features.
                enabled = Controller.Constants.CompSettings.OrderProcessing;
            }
            // For "Sales Quotation" - enable based on EnableSaleQuotation setting
            else if (label == "Sales Quotation")
            {
                enabled = Controller.Constants.CompSettings.EnableSaleQuotation;
            }
            // For Bill Receivable, Bill Payable - enable based on BillByBill setting
            else if (label == "Bill Receivable" || label == "Bill Payable")
            {
                // One setting governs both bill slots; it affects only whether the box can be
                // clicked, not the value loadVars shows.
                enabled = Controller.Constants.CompSettings.BillByBill;
            }
            else
            {
                // Every other label, and a null label, is always enabled.
                enabled = true; // Default enabled for all other items
            }
        }

        /// <summary>
        /// Null tells the binding that the object as a whole has no error.
        /// </summary>
        public string Error => null;
        /// <summary>
        /// Returns null for every property name, so no field is ever marked invalid.
        /// </summary>
        public string this[string columnName] => null;
    }
}
