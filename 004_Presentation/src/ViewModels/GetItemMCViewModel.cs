using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Presentation.Commands;
using System.Windows.Navigation;
using Controller.Services;
using Controller.Helpers;
using Controller.Constants;
using Controller;
using Controller.BusyObjects;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for Get Item Warehouse dialog
    /// </summary>
    public class GetItemMCViewModel : INotifyPropertyChanged
    {
        private readonly InvoiceService _invoiceService;
        private readonly MasterService _masterService;
        private string _selectedWarehouse;
        private long _selectedMCCode;
        private bool _doNotShowZeroStock;
        private ObservableCollection<string> _mcItems;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Event raised when the dialog should be closed.
        /// </summary>
        /// <remarks>
        /// Subscribers should close the dialog windows in response to this event and treat the dialog as confirmed by the user (OK pressed).
        /// </remarks>
        public event EventHandler RequestClose;

        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Command executed when the dialog confirms (OK).
        /// Exposed as a RelayCommand so the view can bind via XAML.
        /// </summary>
        public RelayCommand OkCommand { get; private set; }

        /// <summary>
        /// Currently selected warehouse (display text)
        /// </summary>
        public string SelectedWarehouse
        {
            get => _selectedWarehouse;
            set
            {
                _selectedWarehouse = value;
                onPropertyChanged(nameof(SelectedWarehouse));
                // The code is derived from the display text, so it must be recalculated after
                // every change to the selection.
                UpdateSelectedMCCode();
            }
        }

        /// <summary>
        /// Selected warehouse code
        /// </summary>
        public long SelectedMCCode
        {
            get => _selectedMCCode;
            set
            {
                _selectedMCCode = value;
                onPropertyChanged(nameof(SelectedMCCode));
            }
        }

        /// <summary>
        /// Name part of the selected warehouse (first 40 characters, trimmed)
        /// </summary>
        public string SelectedMCName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(SelectedWarehouse))
                    return string.Empty;

                // Each list line begins with the warehouse name padded to 40 characters, so the
                // first 40 characters hold the name and the rest holds the quantity and unit. A
                // name shorter than 40 characters is trimmed as it stands.
                var raw = SelectedWarehouse.Length >= 40 ? SelectedWarehouse.Substring(0, 40).Trim() : SelectedWarehouse.Trim();

                if (!string.IsNullOrWhiteSpace(raw))
                {
                    return raw;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Update SelectedMCCode based on selection
        /// </summary>
        private void UpdateSelectedMCCode()
        {
            var possibleName = SelectedMCName;
            if (!string.IsNullOrWhiteSpace(possibleName))
            {
                // The name is looked up with master type 11, the same type used to skip
                // deactivated warehouses when the list is loaded. A name that does not resolve
                // yields whatever MasterName2CodeIfExist returns for a missing master.
                SelectedMCCode = MasterHelper.MasterName2CodeIfExist(possibleName, MasterConstants.MC_MAST);
                return;

            }

            // default
            SelectedMCCode = 0L;
        }

        public bool DoNotShowZeroStock
        {
            get => _doNotShowZeroStock;
            set
            {
                _doNotShowZeroStock = value;
                onPropertyChanged(nameof(DoNotShowZeroStock));
            }
        }

        /// <summary>
        /// Collection of warehouses
        /// </summary>
        public ObservableCollection<string> MCItems
        {
            get => _mcItems;
            set
            {
                _mcItems = value;
                onPropertyChanged(nameof(MCItems));
            }
        }

        /// <summary>
        /// Item code
        /// </summary>
        public long ItemCode { get; set; }

        /// <summary>
        /// Temporary property to hold ItemName
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// Temporary property to hold balance date
        /// </summary>
        public DateTime BalDate { get; set; }

        /// <summary>
        /// Temporary property to hold voucher code
        /// </summary>
        public long VchCode { get; set; }

        /// <summary>
        /// Top menu items
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public GetItemMCViewModel()
        {
            _invoiceService = new InvoiceService();
            _masterService = new MasterService();
            _doNotShowZeroStock = false;
            _selectedWarehouse = string.Empty;
            _mcItems = new ObservableCollection<string>();

            // Initialize RelayCommand so view can bind via XAML (Command="{Binding OkCommand}")
            OkCommand = new RelayCommand(_ => executeOkCommand(null), null);

            initializeTopMenu();
        }

        /// <summary>
        /// Load warehouses with the item's closing balance
        /// </summary>
        public void LoadMCItems(bool onlyNonZero)
        {
            // The list is cleared first, so a reload replaces the lines rather than appending to
            // them.
            MCItems.Clear();

            try
            {
                // Get all existing warehouses
                long parentCode = BusyObj.ms.GetMasterSeriesGrpCodeForCurUser();
                var allWarehouseCodes = _invoiceService.GetAllMC(0, false, parentCode, 0);
                // The item is resolved by name with master type 6, so ItemName must be set before
                // loading. ItemCode is not used here.
                long selectedItemCode = MasterHelper.MasterName2CodeIfExist(ItemName, MasterConstants.ITEM_MAST);
                string itemMainUnitName = _masterService.MasterCode2Name(selectedItemCode);
                // The unit text is looked up only when the item name is non-blank. Otherwise it
                // stays empty and each line ends with a trailing space.
                string itemMainUnitCode = !CommonFnc.BlankStr(itemMainUnitName) ? BusyObj.ms.GetItemMainUnitName(itemMainUnitName) : string.Empty;

                // Add each warehouse name to the list
                foreach (long warehouseCode in allWarehouseCodes)
                {
                    var warehouseName = _masterService.MasterCode2Name(warehouseCode);
                    // Deactivated warehouses are skipped before their balance is computed, so they
                    // never appear, even when they hold stock.
                    if (BusyObj.ms.CheckIfMasterIsDeactivated(warehouseName, (short)11)) continue;

                    double ItemBalRate_Rlevant_WhereQtyNet = 0;
                    // The closing quantity is taken as of BalDate and passes VchCode. The rate
                    // returned through the ref argument is not used.
                    var WhBalQty = CommonFnc.GetItemMCClosingBals(selectedItemCode, warehouseCode, BalDate, ref ItemBalRate_Rlevant_WhereQtyNet, VchCode);

                    // Filter: Only show non-zero warehouses if checkbox is checked
                    if (onlyNonZero && CommonFnc.IfZero(WhBalQty)) continue;

                    // The 40-character name column must match the width SelectedMCName cuts back
                    // off. Changing one without the other breaks the code lookup.
                    var name = ConvertHelper.PadRight(warehouseName, 40);
                    // The quantity is right-aligned in 12 characters with CompSettings.QtyDecimal
                    // decimals, which keeps the columns aligned in a fixed-width font.
                    var balStr = ConvertHelper.PadLeft(CommonFnc.FormatNum(WhBalQty, 16, CompSettings.QtyDecimal, false, true), 12);

                    string displayItem = name + balStr + " " + itemMainUnitCode;
                    MCItems.Add(displayItem);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The event means confirmation. It is raised with no check, even when no warehouse is
        /// selected and SelectedMCCode is zero.
        /// </summary>
        private void executeOkCommand(object obj)
        {
            // Notify view to close dialog
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Specify Warehouse",
                    UsedForListing = false,
                    StarSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBackCommand, null)
                }
            };
        }

        private void executeBackCommand(object obj)
        {
            // Back uses page navigation when a back entry exists. Otherwise it closes the hosting
            // window. A parameter that is not a DependencyObject does nothing.
            if (obj is System.Windows.DependencyObject dependencyObject)
            {
                var navigationService = NavigationService.GetNavigationService(dependencyObject);
                if (navigationService != null && navigationService.CanGoBack)
                {
                    navigationService.GoBack();
                }
                else
                {
                    var window = Window.GetWindow(dependencyObject);
                    window?.Close();
                }
            }
        }
    }
}
