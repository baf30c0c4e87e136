/*
 * Builds and persists per-voucher-series restrictions on which masters (accounts, items, cost
 * centres, warehouses, bill sundries, sale/purchase types) a voucher may use, shown as a fixed set
 * of rows chosen by voucher type. Construction resolves the series, builds the rows, fills each
 * row's master dropdown and then loads any stored settings into them. Saving validates the active
 * rows and then takes one of two paths: standalone mode maps rows by visible position into a
 * ControlMastersInVchDTO and saves it through VchSeriesConfigService, while dictionary mode writes
 * a UserMasterControlsDTO into a caller-supplied dictionary keyed by series code. Either path ends
 * by closing, through RequestClose when it has a subscriber, otherwise through page navigation or
 * the owning window.
 */
using Controller;
using Controller.Authorization.UserDTOs;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Entities;
using Domain.Enums;
using Microsoft.Win32;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;

namespace Presentation.ViewModels
{
    public class FrmVchConfigControlMasterViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        #region Fields

        /// <summary>
        /// Voucher type that drives the row layout, the title and several validation rules; it
        /// starts as the constructor argument and is replaced by the series' own type when the
        /// series lookup succeeds.
        /// </summary>
        private int _vchType;
        /// <summary>
        /// Keeps the constructor's voucher type unchanged; collectDataIntoDictionary writes this
        /// value, not _vchType, into the dictionary entry.
        /// </summary>
        private int _currentVchType;
        /// <summary>
        /// Holds per-series controls keyed by series code; when the caller passes a dictionary this
        /// field refers to that same instance, so collectDataIntoDictionary's write is visible to
        /// the caller after the screen closes.
        /// </summary>
        private Dictionary<int, UserMasterControlsDTO> _masterControlInnerDictionary;
        private bool _isLoading;
        /// <summary>
        /// Selects the load and save path: true reads and writes through the service, false reads
        /// and writes the dictionary.
        /// </summary>
        private bool _standaloneMode;
        public bool accGrpListInItem = false;

        private ObservableCollection<MasterControlRowDTO> _rows;
        private string _mainTitle = "Masters Controls";
        private string _subTitleText;

        // Service
        private readonly VchSeriesConfigService _service;

        // Config
        private readonly int _seriesCode;

        // Named constant — avoids magic strings sprinkled through row buildup
        private const string CC_CAPTION = "Cost Centre";

        // Events
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// When anything subscribes, ExecuteBackCommand closes through this event and skips the
        /// navigation and window fallbacks.
        /// </summary>
        public event EventHandler RequestClose;

        /// <summary>
        /// Raises RequestClose directly, with no validation or saving first.
        /// </summary>
        public void RequestCloseFromView()
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Properties – standalone panel mode

        /// <summary>True when the configuration is saved straight through the service.</summary>
        public bool StandaloneMode => _standaloneMode;

        /// <summary>Back button and header are hidden in standalone (panel) mode.</summary>
        public bool ShowTopBar => !_standaloneMode;

        #endregion
        /// <summary>
        /// True only for PhysicalStock and MaterialInward, the same pair for which validateInputs
        /// skips the name check on sale/purchase type rows.
        /// </summary>
        public bool IsPureInventory => _vchType == (int)EnumVchType.PhysicalStock ||
                                   _vchType == (int)EnumVchType.MaterialInward;
        #region Properties

        public ObservableCollection<MasterControlRowDTO> Rows
        {
            get => _rows;
            set
            {
                _rows = value;
                OnPropertyChanged(nameof(Rows));
            }
        }

        /// <summary>
        /// A plain auto-property that raises no change notification, so it has to be set before the
        /// view first binds to it; InitializeTopMenu does this from both constructors.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        private void InitializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    // The title is read from _vchType when this runs, so it follows the series'
                    // type only if the series lookup has already happened.
                    TitleText = GetTitleForType(),
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(ExecuteSave, CanExecuteSave)
                }
            };
        }

        #region Generic Functionality - Back command, property changed utility, etc...

        /// <summary>
        /// Maps the voucher type to a header caption; for example Payment gives "Voucher Config -
        /// Accounting" and PhysicalStock gives "Voucher Config - Inventory".
        /// </summary>
        private string GetTitleForType()
        {
            switch (_vchType)
            {
                case (int)EnumVchType.Sales:
                case (int)EnumVchType.DeliveryNote:
                case (int)EnumVchType.SalesQuotation:
                case (int)EnumVchType.SalesOrder:
                    return "Voucher Config - Sale";

                case (int)EnumVchType.Purchase:
                case (int)EnumVchType.Stockjournal:
                case (int)EnumVchType.PurchaseOrder:
                case (int)EnumVchType.PurchaseReturn:
                    return "Voucher Config - Purchase";

                case (int)EnumVchType.Contra:
                case (int)EnumVchType.Payment:
                case (int)EnumVchType.Receipt:
                case (int)EnumVchType.DebitNote:
                case (int)EnumVchType.CreditNote:
                case (int)EnumVchType.Journal:
                    return "Voucher Config - Accounting";

                case (int)EnumVchType.StockTransfer:
                    return "Voucher Config - Stock Transfer";

                case (int)EnumVchType.ManufacturingJournal:
                    return "Voucher Config - Stock JV";

                case (int)EnumVchType.PhysicalStock:
                case (int)EnumVchType.MaterialInward:
                    return "Voucher Config - Inventory";

                // Any type not listed above, such as GoodsReceiptNote, gets the plain caption.
                default:
                    return "Voucher Config";
            }
        }

        /// <summary>
        /// Closes the screen by the first route that applies: the RequestClose event, then going
        /// back in the hosting navigation service, then closing the owning window.
        /// </summary>
        private void ExecuteBackCommand(object parameter)
        {
            if (RequestClose != null)
            {
                RequestClose?.Invoke(this, EventArgs.Empty);
                return;
            }

            // A parameter that is not a DependencyObject gives no way to find a navigation service
            // or window, so nothing happens in that case.
            if (parameter is DependencyObject dependencyObject)
            {
                var navigationService = System.Windows.Navigation.NavigationService.GetNavigationService(dependencyObject);
                if (navigationService != null && navigationService.CanGoBack)
                {
                    navigationService.GoBack();
                }
                else
                {
                    // Reached when the element is not inside a navigation host or there is no page
                    // to go back to.
                    var window = Window.GetWindow(dependencyObject);
                    window?.Close();
                }
            }
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Stores the value and raises PropertyChanged only when it differs by the default equality
        /// comparer; for example, setting MainTitle to its current text returns false and raises no
        /// event.
        /// </summary>
        protected bool SetProperty<T>(ref T backingField, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingField, value))
                return false;

            backingField = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Together with the indexer below, reports no errors through IDataErrorInfo; checks are
        /// made only at save time in validateInputs.
        /// </summary>
        public string Error { get { return null; } }

        public string this[string columnName] { get { return null; } }

        public string MainTitle
        {
            get => _mainTitle;
            set => SetProperty(ref _mainTitle, value);
        }

        public string SubTitleText
        {
            get => _subTitleText;
            set => SetProperty(ref _subTitleText, value);
        }

        /// <summary>
        /// Runs the same ExecuteSave handler as the top bar's back arrow.
        /// </summary>
        public ICommand SaveCommand { get; }

        #endregion
        #endregion

        #region FrmVchControlMasterViewModel - Standalone constructor
        /// <summary>
        /// The chained constructor runs completely first, with an empty dictionary and standalone
        /// mode off, and only then does this body run and switch standalone mode on.
        /// </summary>
        public FrmVchConfigControlMasterViewModel(int seriesCode, int vchType) : this(seriesCode, vchType, null)
        {
            // These assignments run after the chained constructor, so _vchType returns to the
            // argument value even if that constructor's series lookup had replaced it.
            _seriesCode = seriesCode;
            _currentVchType = vchType;
            _vchType = vchType;
            _service = new VchSeriesConfigService();
            _standaloneMode = true;

            SaveCommand = new RelayCommand(ExecuteSave, CanExecuteSave);
            InitializeTopMenu();
            // Rows are rebuilt from the argument voucher type, and load then reads the service
            // because standalone mode is now on; the series lookup below runs after the rows
            // exist, so it changes _vchType and the title but not this row layout.
            initializeRows();
            load();

            // Voucher Series name - Main title display 
            VchSeriesIDDTO vchseriesdto = _service.getVchSeriesByCode(_seriesCode);
            // A series that is not found leaves the voucher type and the default title unchanged.
            if (vchseriesdto != null)
            {
                _vchType = vchseriesdto.VchType;
                MainTitle = "Set Master Control for Voucher Series :- " + CommonFnc.masterName2Series(vchseriesdto.SeriesName);
            }
        }

        #endregion
        #region FrmVchControlMasterViewModel - Standard constructor
        private IUserRepository userRepository = ServiceRegistry.Resolve<IUserRepository>();
        
        /// <summary>
        /// Dictionary mode: reads existing controls from, and saves new controls into, the
        /// dictionary passed in; a null dictionary is replaced by an empty one, so load finds no
        /// entry and every row starts with controls off.
        /// </summary>
        public FrmVchConfigControlMasterViewModel(
            int seriesCode,
            int vchType,
            Dictionary<int, UserMasterControlsDTO> existingDictionary)
        {
            _seriesCode = seriesCode;
            _currentVchType = vchType;
            _vchType = vchType;
            _service = new VchSeriesConfigService();

            // Store the existing dictionary
            _masterControlInnerDictionary = existingDictionary ?? new Dictionary<int, UserMasterControlsDTO>();

            // Initialize commands
            SaveCommand = new RelayCommand(ExecuteSave, CanExecuteSave);
            // The series lookup runs before initializeRows, so on this path the row layout and the
            // title follow the series' own voucher type rather than the argument.
            VchSeriesIDDTO vchseriesdto = _service.getVchSeriesByCode(_seriesCode);
            if (vchseriesdto != null)
            {
                _vchType = vchseriesdto.VchType;
                MainTitle = "Set Master Control for Voucher Series :- " + CommonFnc.masterName2Series(vchseriesdto.SeriesName);
            }

            // Initialize rows based on vchType
            initializeRows();
            // Runs after the series lookup, so GetTitleForType sees the series' voucher type.
            InitializeTopMenu();

            // Load existing data if available
            load();
        }

        #endregion

        #region Save Controls Validation


        private bool CanExecuteSave(object parameter) => true;

        /// <summary>
        /// Validates the rows, then either saves through the service (standalone) or writes the
        /// dictionary entry, and closes the screen only when that step completes; every failure
        /// shows a popup and keeps the screen open.
        /// </summary>
        private void ExecuteSave(object parameter)
        {
            // Process saving (validates + buildup errors)
            bool procesSuccess = processAtVchSaving(out string invalidMessage);
            // Validation stops at the first failing row, so only one message is shown per attempt.
            if (!procesSuccess)
            {
                PopupService.Instance.FieldInvalidMsg(invalidMessage, "Invalid Data !!");
                return;
            }

            var dto = new ControlMastersInVchDTO();
            populateDTO(dto);

            // SAVING PROCESS
            if (_standaloneMode)
            {
                // Standalone Mode
                if (!canBeSaved(dto, out string invalidMsg))
                {
                    PopupService.Instance.FieldInvalidMsg(invalidMsg, "Cannot Save");
                    return;
                }
                // A false result from the service keeps the screen open so the user can retry.
                if (!_service.saveControlMastersInVch(dto))
                {
                    PopupService.Instance.ShowError("Could Not Save", "Failed to save configuration.", null);
                    return;
                }
                PopupService.Instance.ShowSuccess("Success", "Configuration saved successfully!", null);
                // The command parameter is passed on so ExecuteBackCommand can find the navigation
                // service or window when no RequestClose subscriber exists.
                ExecuteBackCommand(parameter);
            }
            else
            {
                // Dictionary Collection Mode
                collectDataIntoDictionary();
                // No popup is shown on this path; the caller reads the updated dictionary after
                // the screen closes.
                ExecuteBackCommand(parameter);
            }
        }

        /// <summary>
        /// Currently only runs validateInputs, passing its message straight through.
        /// </summary>
        private bool processAtVchSaving(out string errMsg)
        {
            return validateInputs(out errMsg);
        }
        private bool canBeSaved(ControlMastersInVchDTO dto, out string invalidMsg)
        {
            invalidMsg = "";
            return true;
        }

        #endregion

        #region Initialize rows
        /// <summary>
        /// Replaces Rows with a new collection whose captions, master types and visibility depend
        /// on _vchType and on company settings, then fills each row's dropdown. Row order matters:
        /// populateDTO and loadFromControlMastersDTO map the first two visible rows by position, so
        /// reordering rows changes which DTO slot they use.
        /// </summary>
        private void initializeRows()
        {
            Rows = new ObservableCollection<MasterControlRowDTO>();

            switch (_vchType)
            {
                // ── Accounting vouchers: Row 1 = Account Debit, Row 2 = Account Credit, Row 3 = CC ──
                case (int)EnumVchType.Contra:
                case (int)EnumVchType.Payment:
                case (int)EnumVchType.Receipt:
                case (int)EnumVchType.DebitNote:
                case (int)EnumVchType.CreditNote:
                case (int)EnumVchType.Journal:
                    // The credit row carries accCredit=true, so getMasterControl and setControls
                    // route it to the accountCr slot when its master type matches their account
                    // cases, keeping it separate from the debit row.
                    Rows.Add(createRow(1, "Account Debit", 2, true, true));
                    Rows.Add(createRow(2, "Account Credit", 2, true, true, true));   // accCredit=true -> Account Credit
                    Rows.Add(createRow(3, CC_CAPTION, 4, ccRowVisible(), true));
                    break;

                // ── Stock Transfer: Target is a single warehouse (mastertype 11) ──
                case (int)EnumVchType.StockTransfer:
                    // Both warehouse rows are shown only when company setting MultiGodown is on;
                    // when it is off, Item becomes the first visible row and is therefore mapped
                    // to AccControl by populateDTO.
                    Rows.Add(createRow(1, "Source Warehouse", (int)EnumMasterTypes.MatCostCentre, CompSettings.MultiGodown, true));
                    Rows.Add(createRow(2, "Item", (int)EnumMasterTypes.CategoryCode, true, true));
                    Rows.Add(createRow(3, CC_CAPTION, 4, ccRowVisible(), true));
                    // The credit flag sends this row to targetMaterialCenter instead of
                    // materialCenter in setControls and getMasterControl.
                    Rows.Add(createRow(4, "Target Warehouse", (int)EnumMasterTypes.MatCostCentre, CompSettings.MultiGodown, true, true));
                    Rows.Add(createRow(5, "Bill Sundries", 9, true, false));
                    break;

                // ── Stock Journal: Row 1 = Item Consumed, Row 2 = Item Generated, Row 3 = CC ──
                // Item CREDIT (Row 2) propagates to ItemGenerated master control on save
                case (int)EnumVchType.ManufacturingJournal:
                    Rows.Add(createRow(1, "Item Consumed", (int)EnumMasterTypes.Item, true, true));
                    // The credit flag lets this row reach the itemsGenerated slot when its master
                    // type matches the item cases in getMasterControl and setControls.
                    Rows.Add(createRow(2, "Item Generated", (int)EnumMasterTypes.Item, true, true, true));  // accCredit=true -> Item Generated
                    Rows.Add(createRow(3, CC_CAPTION, 4, ccRowVisible(), true));
                    Rows.Add(createRow(4, "Warehouse", (int)EnumMasterTypes.MatCostCentre, CompSettings.MultiGodown, true));
                    break;

                // ── Inventory vouchers (PhysicalStock, MaterialInward) ──
                case (int)EnumVchType.PhysicalStock:
                case (int)EnumVchType.MaterialInward:
                    Rows.Add(createRow(1, "Party", (int)EnumMasterTypes.Account, true, true));
                    Rows.Add(createRow(2, "Item", (int)EnumMasterTypes.CategoryCode, true, true));
                    Rows.Add(createRow(3, CC_CAPTION, 4, ccRowVisible(), true));
                    Rows.Add(createRow(4, "Warehouse", (int)EnumMasterTypes.MatCostCentre, CompSettings.MultiGodown, true));
                    Rows.Add(createRow(5, "Bill Sundries", (int)EnumMasterTypes.BillSundry, true, false));
                    // For inventory vouchers the sixth row is Purchase Type for PhysicalStock and
                    // Sale Type for MaterialInward, and it is shown only when
                    // CompSettings.EnableChallan is on.
                    string row5TitleInventory = _vchType == (int)EnumVchType.PhysicalStock ? "Purchase Type" : "Sale Type";
                    int row5MasterTypeInventory = _vchType == (int)EnumVchType.PhysicalStock ? (int)EnumMasterTypes.PurchaseType : (int)EnumMasterTypes.SaleType;
                    Rows.Add(createRow(6, row5TitleInventory, row5MasterTypeInventory, CompSettings.EnableChallan, false));
                    break;

                // Series - 3, 9, 12, 26
                case (int)EnumVchType.Sales:
                case (int)EnumVchType.DeliveryNote:
                case (int)EnumVchType.SalesQuotation:
                case (int)EnumVchType.SalesOrder:
                // Series - 2, 10, 13, 27
                case (int)EnumVchType.Purchase:
                case (int)EnumVchType.Stockjournal:

                default:
                    // The stacked case labels above have no statements of their own and share this
                    // block with every unlisted type, so PurchaseOrder, PurchaseReturn,
                    // GoodsReceiptNote and any other type not handled earlier get this layout.
                    Rows.Add(createRow(1, "Party", (int)EnumMasterTypes.Account, true, true));
                    Rows.Add(createRow(2, "Item", (int)EnumMasterTypes.CategoryCode, true, true));
                    Rows.Add(createRow(3, CC_CAPTION, 4, ccRowVisible(), true));
                    Rows.Add(createRow(4, "Warehouse", (int)EnumMasterTypes.MatCostCentre, CompSettings.MultiGodown, true));
                    Rows.Add(createRow(5, "Bill Sundries", (int)EnumMasterTypes.BillSundry, true, false));
                    // Sale or Purchase for Row 6
                    bool isSaleRow6 = _vchType == (int)EnumVchType.Sales               // 9
                                   || _vchType == (int)EnumVchType.DeliveryNote         // 3
                                   || _vchType == (int)EnumVchType.SalesQuotation       // 12
                                   || _vchType == (int)EnumVchType.SalesOrder;          // 26
                    string row6Title = isSaleRow6 ? "Sale Type" : "Purchase Type";
                    int row6MasterType = isSaleRow6 ? (int)EnumMasterTypes.SaleType : (int)EnumMasterTypes.PurchaseType;
                    // The sale/purchase type row is shown only when CompSettings.SalesTaxReports
                    // is on.
                    Rows.Add(createRow(6, row6Title, row6MasterType, CompSettings.SalesTaxReports, false));
                    break;
            }

            // Populate the master list on the binding dropdown
            foreach (var row in Rows)
            {
                // Fills every row's dropdown, hidden rows included, because a row can be shown
                // later while keeping its list.
                refreshRowC4List(row);
            }
        }

        /// <summary>
        /// Determines whether the Cost Centre row should be visible.
        /// Hidden whenever the company-wide cost centre setting is off.
        /// Pure inventory, stock transfer and stock journal vouchers follow CCInNonAccVch;
        /// quotation and order type vouchers never show it; all others always show it.
        /// </summary>
        private bool ccRowVisible()
        {
            // With the company cost-centre setting off, the row is hidden for every voucher type.
            // With it on, for example, a StockTransfer shows the row only if CCInNonAccVch is also
            // on, while Payment always shows it.
            if (!CompSettings.CostCentres)
                return false;

            switch (_vchType)
            {
                // ALWAYS HIDDEN
                case (int)EnumVchType.SalesQuotation:       // 12
                case (int)EnumVchType.PurchaseOrder:        // 13
                case (int)EnumVchType.SalesOrder:           // 26
                case (int)EnumVchType.Stockjournal:         // 27
                    return false;

                // PURE INVENTORY
                case (int)EnumVchType.PhysicalStock:        // 4
                case (int)EnumVchType.StockTransfer:        // 5
                case (int)EnumVchType.ManufacturingJournal: // 8
                case (int)EnumVchType.MaterialInward:       // 11
                    return CompSettings.CCInNonAccVch;

                default:
                    return true;
            }
        }

        /// <summary>
        /// Factory method for building a MasterControlRowDTO.
        /// Eliminates ~50 lines of duplicated property-assignment boilerplate.
        /// </summary>
        private MasterControlRowDTO createRow(
            int rowNo,
            string rowLabel,
            int mastertype,
            bool rowVisible,
            bool c3Visible,
			bool accCredit = false)
        {
            // Passes getGrpMasterType and refreshRowC4List to the row as delegates, so the row can
            // call back into this view model to get its group type and to refill its dropdown.
            return new MasterControlRowDTO(
                mastertype,
                c3Visible,
                getGrpMasterType,               // elegant delegate — no lambda needed
                refreshRowC4List)               // UI sync delegate
            {
                rowNo = rowNo,
                c2_caption = rowLabel,
                row_visible = rowVisible,
                c1_visible = true,
                credit_acc = accCredit
            };
        }

        /// <summary>
        /// Populates row.c4_list (MasterC4 dropdown) from the master list of the row's master type.
        /// </summary>
        private void refreshRowC4List(MasterControlRowDTO row)
        {
            // Clearing first means repeated calls replace the list instead of appending
            // duplicates; when the repository returns null the list is left empty.
            row.c4_list.Clear();
            var targetList = getMasterList(row.mastertype);

            if (targetList != null)
            {
                foreach (string item in targetList) row.c4_list.Add(item);
            }
        }

        /// <summary>
        /// Resolves a master type linked masters dropDown list.
        /// </summary>
        public List<string> getMasterList(int mastertype)
        {
            // The repository is resolved on every call rather than held in a field.
            var repo = ServiceRegistry.Resolve<IMasterServiceRepository>();
            return repo.getMasterList(mastertype);
        }

        #endregion

        #region Object DTO to Field
        // Dictionary resolution to ViewModel field property
        private void loadFieldsFromDTO()
        {
            // With no entry for this series every row keeps its initial state; rows are not
            // switched off on this path.
            if (_masterControlInnerDictionary == null || !_masterControlInnerDictionary.ContainsKey(_seriesCode))
                return;

            var dinnerDict = _masterControlInnerDictionary[_seriesCode];

            foreach (var row in Rows)
            {
                // Find matching control in inner dictionary
                // Based on mastertype, try to find the corresponding control
                MasterControl control = getMasterControl(dinnerDict, row.mastertype, row.credit_acc);

                if (control != null)
                {
                    row.c1_applyControls = control.applyControlsOnMasters;

                    if (control.applyControlsOnMasters)
                    {
                        // A stored control counts as a group control when its group code is
                        // non-zero, and that choice picks both the permission field and the code
                        // to show.
                        bool isgrp = control.masterGrpCode != 0;

                        // Any stored value other than Allow is shown as Disallow; for example a
                        // group control with masterGroupAllowed set to Allow gives Allow, "Group"
                        // and the group's name.
                        row.c2_permission = isgrp
                            ? control.masterGroupAllowed == MasterControlType.Allow ? MasterControlType.Allow : MasterControlType.Disallow
                            : control.masterAllowed == MasterControlType.Allow ? MasterControlType.Allow : MasterControlType.Disallow;
                        row.c3_one_or_grp = isgrp ? "Group" : "One";
                        row.c4_masterName = isgrp
                            ? MasterHelper.masterCode2NameIfExist(control.masterGrpCode)
                            : MasterHelper.masterCode2NameIfExist(control.masterCode);
                    }
                }
                else
                {
                    // A row whose slot holds no control is shown with controls off.
                    row.c1_applyControls = false;
                }
            }
        }

        /// <summary>
        /// Returns the control for the given master type; credit rows map to their credit counterpart.
        /// </summary>
        private MasterControl getMasterControl(UserMasterControlsDTO data, int mastertype, bool accCreditMentioned = false)
        {
            // The credit checks run before the switch, so a credit row never falls through to the
            // debit slots; a credit row whose type matches none of these checks is handled by the
            // switch like an ordinary row.
            if (accCreditMentioned && (mastertype == (int)EnumMasterTypes.AccountCode || mastertype == (int)EnumMasterTypes.AccGroup))
                return data.accountCr;

            if (accCreditMentioned && (mastertype == (int)EnumMasterTypes.MatCostCentre || mastertype == (int)EnumMasterTypes.MatCostGroup))
                return data.targetMaterialCenter;

            if (accCreditMentioned && (mastertype == (int)EnumMasterTypes.CategoryCode || mastertype == (int)EnumMasterTypes.PrimaryGrp))
                return data.itemsGenerated;

            switch (mastertype)
            {
                case (int)EnumMasterTypes.AccountCode:
                case (int)EnumMasterTypes.AccGroup:
                    return data.account;

                case (int)EnumMasterTypes.PrimaryGrp:
                case (int)EnumMasterTypes.CategoryCode:
                    return data.item;

                case (int)EnumMasterTypes.CostCode:
                case (int)EnumMasterTypes.CostGroup:
                    return data.costcenter;

                case (int)EnumMasterTypes.MatCostCentre:
                case (int)EnumMasterTypes.MatCostGroup:
                    return data.materialCenter;

                case (int)EnumMasterTypes.BillSundry:
                    return data.billSundries;

                // Sale and purchase types share the single saleType slot, matching setControls.
                case (int)EnumMasterTypes.SaleType:
                case (int)EnumMasterTypes.PurchaseType:
                    return data.saleType;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Whether the master type is a group type.
        /// </summary>
        private bool ifGrp(int masterType)
        {
            // Used when saving to the dictionary and when loading service data to decide whether a
            // code is a group code; true only for the listed types.
            switch (masterType)
            {
                case (int)EnumMasterTypes.AccGroup:
                case (int)EnumMasterTypes.CostGroup:
                case (int)EnumMasterTypes.PrimaryGrp:
                case (int)EnumMasterTypes.MatCostGroup:
                case (int)EnumMasterTypes.CContraPrefix:
                case 34:
                    return true;
                default:
                    return false;
            }
        }
        #endregion

        #region Save LOGIC

        /// <summary>
        /// Validates inputs before saving
        /// </summary>
        private bool validateInputs(out string errorMessage)
        {
            // Checks only rows that are visible and have controls applied, and returns false with
            // a message at the first failing row; when every active row passes, errorMessage stays
            // empty.
            errorMessage = string.Empty;

            // Only visible rows with controls applied
            var activeRows = Rows.Where(r => r.row_visible && r.c1_applyControls).ToList();

            // For example, an active Item row with a visible range column left blank fails with
            // "Control Range has not been specified for Item".
            foreach (var row in activeRows)
            {
                // Check mandatory field
                if (row.c3_visible && string.IsNullOrWhiteSpace(row.c3_one_or_grp))
                {
                    errorMessage = $"Control Range has not been specified for {row.c2_caption}";
                    return false;
                }


                // For PhysicalStock and MaterialInward the sale/purchase type row may be saved
                // without a valid master name.
                bool ignoreSTPTValidatn = (_vchType == (int)EnumVchType.PhysicalStock || _vchType == (int)EnumVchType.MaterialInward) &&
                                               (row.mastertype == (int)EnumMasterTypes.SaleType || row.mastertype == (int)EnumMasterTypes.PurchaseType);

                if (!ignoreSTPTValidatn)
                {
                    // The one/group choice only changes the wording of the message; the lookup
                    // below uses the row's own master type either way.
                    bool isgrp = row.c3_visible ? row.c3_one_or_grp == "Group" : false;
                    string name = row.c4_masterName?.Trim() ?? "";
                    // The name must be non-blank and must resolve to a non-zero code for the row's
                    // master type; a name typed with surrounding spaces is trimmed before the
                    // lookup.
                    if (string.IsNullOrEmpty(name) || MasterHelper.masterName2CodeIfExist(name, row.mastertype) == 0)
                    {
                        errorMessage = $"Invalid {row.c2_caption} {(isgrp ? "group " : "")}name.";
                        return false;
                    }
                }
            }

            return true;
        }


        // ────────────────────────────────────────────────────────────────────
        //  ViewModel  →  DTO  (standalone save)
        // ────────────────────────────────────────────────────────────────────
        private void populateDTO(ControlMastersInVchDTO dto)
        {
            // Maps visible rows into the DTO: the first two by position, the rest by master type.
            // With Rows null only the series code is set.
            dto.VchSeriesCode = _seriesCode;

            // Populate each control field from visible rows
            var visibleRows = Rows?.Where(r => r.row_visible).ToList();
            if (visibleRows == null) return;

            // Every slot starts as an empty control so a voucher type with no row for a slot still
            // sends a non-null value.
            dto.AccControl = new ControlMasterForVchDTO();
            dto.ItemControl = new ControlMasterForVchDTO();
            dto.CcControl = new ControlMasterForVchDTO();
            dto.MCControl = new ControlMasterForVchDTO();
            dto.BSControl = new ControlMasterForVchDTO();
            dto.STPTControl = new ControlMasterForVchDTO();



            // For example, a Sales voucher with the cost-centre row hidden maps Party to
            // AccControl, Item to ItemControl, Warehouse to MCControl, Bill Sundries to BSControl
            // and, when shown, Sale Type to STPTControl.
            for (int i = 0; i < visibleRows.Count; i++)
            {
                var row = visibleRows[i];

                ControlMasterForVchDTO control = buildControlForVchDTO(row);

                // Assign to appropriate control field based on type
                if (i == 0)
                {
                    dto.AccControl = control;  // first visible row
                }
                else if (i == 1)
                {
                    dto.ItemControl = control; // second visible row
                }
                else
                {
                    // From the third visible row on, a master type that matches none of these
                    // cases leaves its slot holding the empty control created above.
                    switch (row.mastertype)
                    {
                        case (int)EnumMasterTypes.CostCode:
                        case (int)EnumMasterTypes.CostGroup:
                            dto.CcControl = control;  // Cost Centre
                            break;
                        case (int)EnumMasterTypes.MatCostCentre:
                        case (int)EnumMasterTypes.MatCostGroup:
                            dto.MCControl = control;  // Warehouse/Material Center
                            break;
                        case (int)EnumMasterTypes.BillSundry:
                            dto.BSControl = control;  // Bill Sundries
                            break;
                        case (int)EnumMasterTypes.SaleType:
                        case (int)EnumMasterTypes.PurchaseType:
                            dto.STPTControl = control;  // Sale/Purchase Type
                            break;
                    }
                }

            }
        }
        /// <summary>
        /// A row with controls off yields an empty control; otherwise the master name is turned
        /// into a code for the row's master type, and any permission text other than "Allow" is
        /// saved as Disallow.
        /// </summary>
        private ControlMasterForVchDTO buildControlForVchDTO(MasterControlRowDTO row)
        {
            if (!row.c1_applyControls)
                return new ControlMasterForVchDTO(); // Returns default unrestricted DTO;

            // An empty master name gives code 0 without a lookup.
            long masterCode = row.c1_applyControls && !string.IsNullOrEmpty(row.c4_masterName)
                ? MasterHelper.masterName2CodeIfExist(row.c4_masterName ?? "", row.mastertype)
                : 0;

            return new ControlMasterForVchDTO
            {
                Restriction = row.c1_applyControls,
                RestrictionType = row.c2_permissionString == "Allow"? (int)VchControl.Allow : (int)VchControl.Disallow,
                MastType = row.c1_applyControls ? row.mastertype : 0,
                MastCode = masterCode
            };
        }

        /// <summary>
        /// Reverses populateDTO using the same positional rule, so the two must stay in step: if a
        /// row's visibility differs between saving and loading, settings land on different rows.
        /// </summary>
        private void loadFromControlMastersDTO(ControlMastersInVchDTO dto)
        {
            if (dto == null || Rows == null) return;

            var visibleRows = Rows.Where(r => r.row_visible).ToList();

            // For example, with MultiGodown off on a Stock Transfer, Item is the first visible row
            // and therefore reads AccControl.
            for (int i = 0; i < visibleRows.Count; i++)
            {
                var row = visibleRows[i];
                ControlMasterForVchDTO dtoControl;
                if (i == 0)
                {
                    dtoControl = dto.AccControl;  // first visible row
                }
                else if (i == 1)
                {
                    dtoControl = dto.ItemControl; // second visible row
                }
                else
                {
                    switch (row.mastertype)
                    {
                        case (int)EnumMasterTypes.CostCode:
                        case (int)EnumMasterTypes.CostGroup:
                            dtoControl = dto.CcControl;  // Cost Centre
                            break;
                        case (int)EnumMasterTypes.MatCostCentre:
                        case (int)EnumMasterTypes.MatCostGroup:
                            dtoControl = dto.MCControl;  // Warehouse/Material Center
                            break;
                        case (int)EnumMasterTypes.BillSundry:
                            dtoControl = dto.BSControl;  // Bill Sundries
                            break;
                        case (int)EnumMasterTypes.SaleType:
                        case (int)EnumMasterTypes.PurchaseType:
                            dtoControl = dto.STPTControl;  // Sale/Purchase Type
                            break;
                        default:
                            dtoControl = null;
                            break;
                    }
                }

                // Apply the stored control to the row
                if (dtoControl != null && dtoControl.Restriction)
                {
                    // Only a stored control with Restriction set turns the row on; a null slot or
                    // Restriction false switches it off.
                    row.c1_applyControls = true;
                    // Any stored restriction type other than Disallow is shown as Allow.
                    row.c2_permissionString = dtoControl.RestrictionType == (int)VchControl.Disallow ? "Disallow" : "Allow";
                    // A stored code of 0 keeps the row's current range and master name, so only
                    // the permission is applied.
                    if (dtoControl.MastCode != 0)
                    {
                        // One or group is taken from the stored master type via ifGrp, not from
                        // the row's own type.
                        row.c3_one_or_grp = ifGrp(dtoControl.MastType) ? "Group" : "One";
                        row.c4_masterName = MasterHelper.masterCode2NameIfExist((int)dtoControl.MastCode);
                    }


                }
                else
                {
                    row.c1_applyControls = false;
                }
            }
        }

        /// <summary>
        /// Loads the stored controls into the rows.
        /// </summary>
        private void load()
        {
            // Standalone mode reads the series' stored controls from the service; a null result
            // leaves every row in its initial state.
            if (_standaloneMode)
            {
                var dto = _service.getControlMastersInVch(_seriesCode);
                if (dto != null)
                    loadFromControlMastersDTO(dto);
                return;
            }
            
            if (_masterControlInnerDictionary == null)
                return;

            // Dictionary mode reads the entry for this series, if present, into the rows.
            loadFieldsFromDTO();
          
        }


        /// <summary>
        /// Collects data from view fields and updates the dictionary
        /// </summary>
        private void collectDataIntoDictionary()
        {
            // Numbers the saved controls 1, 2, 3 in row order; for example, Party, Item and
            // Warehouse configured give orders 1, 2 and 3.
            int orderOfEntity = 1;

            UserMasterControlsDTO masterControlsDTO = new UserMasterControlsDTO
            {
                vchSeriesCode = _seriesCode,
                vchtype = _currentVchType
            };

            // Rows that are hidden, switched off or have no master name are left out, so their
            // slots stay unset in the new DTO.
            var configuredRows = Rows
                .Where(r => r.row_visible && r.c1_applyControls && !r.c4_masterName.Equals(""))
                .ToList();

            foreach (var row in configuredRows)
            {
                // The code is also stored back on the row as rowCode.
                row.rowCode = MasterHelper.masterName2CodeIfExist(row.c4_masterName, row.mastertype);
                // Group-ness comes from the row's master type, so a row whose type is not a group
                // type always saves through masterCode and masterAllowed.
                bool isGroup = ifGrp(row.mastertype);
                // Exactly one of the code pair and one of the permission pair carry the row's
                // values; the other of each is 0 or Disallow. For example, a non-group row set to
                // Allow gets masterAllowed Allow, masterGroupAllowed Disallow, masterCode set and
                // masterGrpCode 0.
                MasterControl masterControl = new MasterControl
                {
                    masterAllowed = (!isGroup && row.c2_permission == MasterControlType.Allow) ? MasterControlType.Allow : MasterControlType.Disallow,
                    masterGroupAllowed = (isGroup && row.c2_permission == MasterControlType.Allow) ? MasterControlType.Allow : MasterControlType.Disallow,
                    masterType = row.mastertype,
                    masterCode = !isGroup ? row.rowCode : 0,
                    masterGrpCode = isGroup ? row.rowCode : 0,
                    orderOfEntity = orderOfEntity++,
                    applyControlsOnMasters = true
                };
                // The row's credit flag decides between the debit and credit slots for account,
                // warehouse and item types.
                setControls(ref masterControlsDTO, masterControl, row.credit_acc);
            }
            // The new DTO replaces any earlier entry for this series whole, so controls that were
            // switched off or cleared are dropped rather than kept from before.
            _masterControlInnerDictionary[_seriesCode] = masterControlsDTO;
        }

        /// <summary>
        /// Sets the master control in the DTO matching the master type
        /// </summary>
        private void setControls(ref UserMasterControlsDTO masterControlsDTO, MasterControl masterControl, bool creditAccMentioned = false)
        {
            // Places the control in the slot for its master type, using the credit slot when the
            // flag is set for account, warehouse and item types; a type with no case here is not
            // stored.
            switch (masterControl.masterType)
            {
                case (int)EnumMasterTypes.AccountCode:
                case (int)EnumMasterTypes.AccGroup:
                    if (creditAccMentioned)
                        masterControlsDTO.accountCr = masterControl;
                    else
                        masterControlsDTO.account = masterControl;
                    break;

                case (int)EnumMasterTypes.MatCostCentre:
                case (int)EnumMasterTypes.MatCostGroup:
                    if (creditAccMentioned)
                        masterControlsDTO.targetMaterialCenter = masterControl;   // Stock Transfer Target
                    else
                        masterControlsDTO.materialCenter = masterControl;         // Normal Warehouse
                    break;

                case (int)EnumMasterTypes.CategoryCode:
                case (int)EnumMasterTypes.PrimaryGrp:
                    if (creditAccMentioned)
                        masterControlsDTO.itemsGenerated = masterControl;  // Stock Journal Generated Items
                    else
                        masterControlsDTO.item = masterControl;            // Normal Item
                    break;

                case (int)EnumMasterTypes.CostCode:
                case (int)EnumMasterTypes.CostGroup:
                    masterControlsDTO.costcenter = masterControl;
                    break;

                case (int)EnumMasterTypes.BillSundry:
                    masterControlsDTO.billSundries = masterControl;
                    break;

                // Sale and purchase types share one slot, so at most one of them is kept per
                // series.
                case (int)EnumMasterTypes.SaleType:
                case (int)EnumMasterTypes.PurchaseType:
                    masterControlsDTO.saleType = masterControl;
                    break;
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Maps a base master type to its group type, for example Item to PrimaryGrp and Account to
        /// AccGroup; any other type is returned unchanged.
        /// </summary>
        private int getGrpMasterType(int baseMasterType)
        {
            switch (baseMasterType)
            {
                case (int)EnumMasterTypes.Account:
                    return (int)EnumMasterTypes.AccGroup;
                case (int)EnumMasterTypes.Item:
                    return (int)EnumMasterTypes.PrimaryGrp;
                case (int)EnumMasterTypes.MatCostCentre:
                    return (int)EnumMasterTypes.MatCostGroup;
                case (int)EnumMasterTypes.CostCenter:
                    return (int)EnumMasterTypes.CostGroup;
                default:
                    return baseMasterType;
            }
        }

        /// <summary>
        /// Replaces the target list's contents with the names of masters found under the given
        /// group code, using the repository's getMasterCodesUnderGroup with the fixed arguments
        /// shown.
        /// </summary>
        public void populateFilteredSelect3List(ObservableCollection<string> targetList, int parentGrpCode)
        {
            targetList.Clear();
            var repo = ServiceRegistry.Resolve<IUserRepository>();

            // Leverage the exact same underlying query architecture natively in the backend repository
            List<int> extractedCodes = repo.getMasterCodesUnderGroup(
                  parentGrpCode,
                  (short)2,
                  false,
                  (short)1,
                  false
            );
            // Names are added in the order the repository returns their codes.
            foreach (int code in extractedCodes)
            {
                string resolvedName = MasterHelper.masterCode2NameIfExist(code);

                // Codes that do not resolve to a name are skipped, so the list can be shorter than
                // the code list.
                if (!string.IsNullOrEmpty(resolvedName))
                {
                    targetList.Add(resolvedName);
                }
            }
        }

        /// <summary>
        /// Which master type the sale/purchase type row uses for this voucher type.
        /// </summary>
        /// <returns></returns>
        private int getSTPTMastType()
        {
            // Purchase-side voucher types (those listed here) use the purchase type master; every
            // other voucher type, including any not defined, uses the sale type master.
            if (_vchType == (int)EnumVchType.PhysicalStock ||
                _vchType == (int)EnumVchType.Purchase ||
                _vchType == (int)EnumVchType.PurchaseReturn ||
                _vchType == (int)EnumVchType.PurchaseOrder ||
                _vchType == (int)EnumVchType.Stockjournal ||
                _vchType == (int)EnumVchType.GoodsReceiptNote)      // 31
            {
                return (int)EnumMasterTypes.PurchaseType;  // 14
            }
            else
            {
                return (int)EnumMasterTypes.SaleType;     // 13
            }
        }


        #endregion
    }
}
