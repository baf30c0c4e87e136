/*
 * Backs an item detail form for physical stock whose title, visible section and zero-quantity
 * toggle label all follow one form type. The parameterised constructors first run the default
 * constructor, which builds the top bar and fills placeholder item data. They then overwrite the
 * item fields and apply the form type through setFormType. Setting FormType resets the section
 * flags and turns on the one that matches, so at most one of ShowParameter, ShowMRP, ShowBatch and
 * ShowSerialNo is true. The OK command only raises RequestClose, while the back command itself
 * navigates back or closes the containing window.
 */
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using Controller.Enum;
using Controller.Helpers;
using Presentation.Commands;
using Presentation.Services;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    public class FrmPhyStkSubDetViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Drives both the title text and the section flags; it is only assigned through the
        /// FormType setter, so updateVisibility runs whenever it really changes.
        /// </summary>
        private PhyStkSubDetFormType _formType;
        private TopBarMenuMasterViewModel _topMenu;
        private bool _isPopupMode;
        private bool _showParameter;
        private bool _showMRP;
        private bool _showBatch;
        private bool _showSerialNo;
        private int _snNo;
        private string _itemName;
        private string _warehouse;
        private decimal _qtyAvailable;
        private string _unit;
        private decimal _totalQty;
        private bool _showZeroQty;
        private string _showZeroQtyLabel;

        /// <summary>
        /// Every other constructor chains here, so the top bar and the defaults below are in place
        /// before caller-supplied values replace them. Without a later setFormType call the form
        /// type keeps its enum default and every section flag stays false.
        /// </summary>
        public FrmPhyStkSubDetViewModel()
        {
           _topMenu = new TopBarMenuMasterViewModel
           {
               TitleText = "Item Details",
               BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
               StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
               SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png") 
           };
           _topMenu.BackCommand = new RelayCommand(backCmdExectute);

            // The can-execute predicate always returns true, so OK stays enabled whatever the
            // entered data.
            OkCommand = new RelayCommand(_ => OnOkClicked(), _ => true);

            // Default data
            _snNo = 1;
            _itemName = "XXXXXXXXX XXXXX";
            _warehouse = "Main Store";
            _qtyAvailable = 5.00m;
            _unit = "Pcs.";
            _totalQty = 0.00m;
            _showZeroQty = true;
        }

        /// <summary>
        /// Only applies the form type; the item fields keep the placeholder values set by the
        /// default constructor.
        /// </summary>
        public FrmPhyStkSubDetViewModel(PhyStkSubDetFormType formType, bool isPopupMode = false) : this()
        {
            _isPopupMode = isPopupMode;
            setFormType(formType);
        }

        /// <summary>
        /// Item values go straight into the backing fields, so no PropertyChanged is raised for
        /// them. setFormType runs last so the title and flags reflect the passed type.
        /// </summary>
        public FrmPhyStkSubDetViewModel(PhyStkSubDetFormType formType, int snNo, string itemName, string warehouse, decimal qtyAvailable, string unit, bool isPopupMode = false) : this()
        {
            _isPopupMode = isPopupMode;
            _snNo = snNo;
            _itemName = itemName;
            _warehouse = warehouse;
            _qtyAvailable = qtyAvailable;
            _unit = unit;
            setFormType(formType);
        }

        public TopBarMenuMasterViewModel TopMenu
        {
            get => _topMenu;
            set => SetProperty(ref _topMenu, value);
        }

        public bool IsPopupMode
        {
            get => _isPopupMode;
            set => SetProperty(ref _isPopupMode, value);
        }

        public PhyStkSubDetFormType FormType
        {
            get => _formType;
            set
            {
                // SetProperty returns false when the value is unchanged, so assigning the current
                // type again skips updateVisibility. On a fresh instance this includes a formType
                // equal to the enum default.
                if (SetProperty(ref _formType, value))
                {
                    updateVisibility();
                }
            }
        }

        /// <summary>
        /// FormType must be set before updateTitleText because the title switch reads _formType.
        /// The title is refreshed even when the type did not change.
        /// </summary>
        private void setFormType(PhyStkSubDetFormType formType)
        {
            FormType = formType;
            updateTitleText();
        }

        private void updateTitleText()
        {
            // Any value not listed falls back to the generic "Item Details" title, which the
            // default constructor also uses.
            switch (_formType)
            {
                case PhyStkSubDetFormType.Parameter:
                    TopMenu.TitleText = "Item-wise Parameter Details";
                    break;
                case PhyStkSubDetFormType.MRP:
                    TopMenu.TitleText = "Item-wise MRP Details";
                    break;
                case PhyStkSubDetFormType.Batch:
                    TopMenu.TitleText = "Item-wise Batch Details";
                    break;
                case PhyStkSubDetFormType.SerialNo:
                    TopMenu.TitleText = "Item-wise Serial No. Details";
                    break;
                default:
                    TopMenu.TitleText = "Item Details";
                    break;
            }
        }

        private void updateVisibility()
        {
            // Clearing all four flags first means a type change leaves at most one section
            // visible. For example, switching from MRP to Batch turns ShowMRP off before ShowBatch
            // goes on.
            ShowParameter = false;
            ShowMRP = false;
            ShowBatch = false;
            ShowSerialNo = false;

            // There is no default branch, so for an unlisted type all flags stay false and
            // ShowZeroQtyLabel keeps its previous text.
            switch (_formType)
            {
                case PhyStkSubDetFormType.Parameter:
                    ShowParameter = true;
                    ShowZeroQtyLabel = "Show 0 Qty. Param.";
                    break;
                case PhyStkSubDetFormType.MRP:
                    ShowMRP = true;
                    ShowZeroQtyLabel = "Show 0 Qty. MRP";
                    break;
                case PhyStkSubDetFormType.Batch:
                    ShowBatch = true;
                    ShowZeroQtyLabel = "Show 0 Qty. Batch";
                    break;
                case PhyStkSubDetFormType.SerialNo:
                    ShowSerialNo = true;
                    // No zero-quantity toggle for Serial No
                    ShowZeroQtyLabel = string.Empty; 
                    break;
            }
            // ShowToggleOption is computed from _formType and has no setter, so its change has to
            // be announced by hand after the flags are applied.
            OnPropertyChanged(nameof(ShowToggleOption));
        }

        public bool ShowParameter
        {
            get => _showParameter;
            set => SetProperty(ref _showParameter, value);
        }

        public bool ShowMRP
        {
            get => _showMRP;
            set => SetProperty(ref _showMRP, value);
        }

        public bool ShowBatch
        {
            get => _showBatch;
            set => SetProperty(ref _showBatch, value);
        }

        public bool ShowSerialNo
        {
            get => _showSerialNo;
            set => SetProperty(ref _showSerialNo, value);
        }

        /// <summary>
        /// True for every type except SerialNo, which matches the empty toggle label that
        /// updateVisibility sets for SerialNo.
        /// </summary>
        public bool ShowToggleOption => _formType != PhyStkSubDetFormType.SerialNo;

        public int SnNo
        {
            get => _snNo;
            set => SetProperty(ref _snNo, value);
        }

        public string ItemName
        {
            get => _itemName;
            set => SetProperty(ref _itemName, value);
        }

        public string Warehouse
        {
            get => _warehouse;
            set => SetProperty(ref _warehouse, value);
        }

        public decimal QtyAvailable
        {
            get => _qtyAvailable;
            set => SetProperty(ref _qtyAvailable, value);
        }

        public string Unit
        {
            get => _unit;
            set => SetProperty(ref _unit, value);
        }

        /// <summary>
        /// Built from SnNo, ItemName and Warehouse on each read. For example, SnNo 1, item "Bolt"
        /// and warehouse "Main Store" give "SN: 1 ; Item: Bolt ; Warehouse : Main Store". These
        /// computed properties raise no change notification of their own.
        /// </summary>
        public string HeaderLine1 => $"SN: {SnNo} ; Item: {ItemName} ; Warehouse : {Warehouse}";
        /// <summary>
        /// F2 always shows two decimals, so a quantity of 5 with unit "Pcs." renders as "Qty.
        /// Available : 5.00 Pcs.".
        /// </summary>
        public string HeaderLine2 => $"Qty. Available : {QtyAvailable:F2} {Unit}";

        public decimal TotalQty
        {
            get => _totalQty;
            set => SetProperty(ref _totalQty, value);
        }

        /// <summary>
        /// Formats TotalQty with two decimals on each read, so 0 gives "0.00".
        /// </summary>
        public string TotalQtyDisplay => TotalQty.ToString("F2");

        public bool ShowZeroQty
        {
            get => _showZeroQty;
            set => SetProperty(ref _showZeroQty, value);
        }

        public string ShowZeroQtyLabel
        {
            get => _showZeroQtyLabel;
            set => SetProperty(ref _showZeroQtyLabel, value);
        }

        public ICommand OkCommand { get; }

        public event EventHandler RequestClose;
        /// <summary>
        /// Only signals the host; closing the view and reading values back are left to the
        /// subscriber.
        /// </summary>
        private void OnOkClicked()
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// The command parameter is the element to start from, and a parameter that is not a
        /// DependencyObject makes this a no-op. With navigation history it goes back a page.
        /// Otherwise it closes the window hosting the element, if there is one.
        /// </summary>
        private void backCmdExectute(object obj)
        {
            if (obj is DependencyObject element)
            {
                // Navigate back if this is in a navigation context
                System.Windows.Navigation.NavigationService navigationService = System.Windows.Navigation.NavigationService.GetNavigationService(element);
                if (navigationService != null && navigationService.CanGoBack)
                {
                    navigationService.GoBack();
                }
                else
                {
                    // Close window if this is a popup window
                    Window parentWindow = Window.GetWindow(element);
                    parentWindow?.Close();
                }
            }

        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Compares with object.Equals, so an equal value is neither stored nor announced. The bool
        /// result lets callers such as the FormType setter run follow-up work only on a real
        /// change.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(storage, value)) return false;

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
