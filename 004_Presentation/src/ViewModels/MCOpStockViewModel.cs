using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Navigation;
using Controller.DTOs;
using Controller.Helpers;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
    public class MCOpStockViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        #region Private Fields

        private decimal _totalQtyMainUnit;
        private decimal _totalQtyAltUnit;
        private decimal _totalAmount;
        private string _itemInfo;
        private string _qtyInfo;
        private string _itemName;
        private string _mainUnitName;
        private string _altUnitName;
        private decimal _opStockMainUnit;
        private decimal _opStockAltUnit;
        private decimal _opAmount;
        private bool _altUnitReq;
        private double _conFactor;
        private int _cfMode;
        private bool _isPopupMode;
        private bool _isConfirmed;
        private ItemDTO _itemDTO;

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Popup window ke liye close event — host ka request lena pada
        /// </summary>
        public event EventHandler RequestClose;

        /// <summary>
        /// SetItemDTO ke baad fire hota hai — UI grid sync ke liye
        /// </summary>
        public event EventHandler AfterSetItemDTO;

        /// <summary>
        /// Save se pehle fire hota hai — Cancel=true se save rok sakta hai
        /// </summary>
        public event EventHandler<BeforeSaveEventArgs> BeforeSave;

        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion

        #region --- TOP BAR MENU ---

        // ✅ Commands
        public TopBarMenuMasterViewModel TopMenu { get; set; }

        public RelayCommand OkCommand { get; private set; }
        public RelayCommand SaveCommand { get; private set; }
        #endregion
        #region Public Properties

        public decimal TotalQtyMainUnit { get { return _totalQtyMainUnit; } set { _totalQtyMainUnit = value; onPropertyChanged(); } }
        public decimal TotalQtyAltUnit { get { return _totalQtyAltUnit; } set { _totalQtyAltUnit = value; onPropertyChanged(); } }
        public decimal TotalAmount { get { return _totalAmount; } set { _totalAmount = value; onPropertyChanged(); } }
        public string ItemInfo { get { return _itemInfo; } set { _itemInfo = value; onPropertyChanged(); } }
        public string QtyInfo { get { return _qtyInfo; } set { _qtyInfo = value; onPropertyChanged(); } }

        private double _formWidth = 750;
        public double FormWidth
        {
            get { return _formWidth; }
            set { _formWidth = value; onPropertyChanged(nameof(FormWidth)); }
        }
        public double OpStockMainUnit { get { return (double)_opStockMainUnit; } }
        public double OpStockAltUnit { get { return (double)_opStockAltUnit; } }
        public double OpAmount { get { return (double)_opAmount; } }
        public bool AltUnitReq { get { return _altUnitReq; } }
        public double ConFactor { get { return _conFactor; } }
        public int CFMode { get { return _cfMode; } }
        /// <summary>
        /// True if either unit holds a non-zero quantity, including negative values.
        /// </summary>
        public bool HasOpStock { get { return _opStockMainUnit != 0 || _opStockAltUnit != 0; } }

        public string DefaultMCName
        {
            get
            {
                // This is looked up on every read and is not cached.
                return MasterHelper.getFirstMCName();
            }
        }
        public string MainUnitName { get { return _mainUnitName?.Trim() ?? ""; } }
        public string AltUnitName { get { return _altUnitName?.Trim() ?? ""; } }

        /// <summary>
        /// True = Popup mode (AddItemMaster se open) — TopBar hidden, Back=Cancel, Ok=Save
        /// False = Page mode (routes se open) — Standalone navigation, TopBar visible
        /// </summary>
        public bool IsPopupMode
        {
            get { return _isPopupMode; }
            set
            {
                // ShowTopBar is derived from this, so its change must be raised here as well or
                // the bar's visibility binding would go stale.
                _isPopupMode = value;
                onPropertyChanged();
                onPropertyChanged(nameof(ShowTopBar));
            }
        }

        /// <summary>
        /// Popup mode mein TopBarMenu hide karo (parent already hai)
        /// </summary>
        public bool ShowTopBar { get { return !IsPopupMode; } }

        /// <summary>
        /// Popup mode mein host ka SetupSubVM se dekhne ke liye:
        /// Cancel ke baad IsConfirmed=false rehta hai
        /// Save ke baad IsConfirmed=true hota hai
        /// </summary>
        public bool IsConfirmed
        {
            get { return _isConfirmed; }
            set { _isConfirmed = value; onPropertyChanged(nameof(IsConfirmed)); }
        }

        #endregion

        #region Constructor

        public MCOpStockViewModel()
        {
            initializeTopMenu();
            initializeData();
            initializeCommands();
        }

        #endregion

        #region Initialization

        private void initializeTopMenu()
        {
            TopMenu = new TopBarMenuMasterViewModel();
            TopMenu.TitleText = "Warehouse Wise Opening Stock Details";

            TopMenu.BackCommand = new RelayCommand(param => executeBackCommand(param), null);
            TopMenu.BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png");
            TopMenu.StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png");
            TopMenu.SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png");
            TopMenu.Export1Source = ImageLoader.LoadImage("Assets/Icons/Red_Color_Icons/mail.png");
            TopMenu.Export2Source = ImageLoader.LoadImage("Assets/Icons/Blue_Color_Icons/printer.png");
            TopMenu.Export3Source = ImageLoader.LoadImage("Assets/Icons/Green_Color_Icons/download.png");
        }

        private void executeBackCommand(object obj)
        {
            // Popup mode → Cancel (history reset, no data loss)
            if (IsPopupMode)
            {
                IsConfirmed = false; // Cancel — host sees no confirmation
                RequestClose?.Invoke(this, EventArgs.Empty);
                return;
            }

            // Page mode → Navigation.GoBack or Window close
            var element = obj as DependencyObject;
            // The command parameter must be an element inside the page. Without one, nothing
            // happens. Navigation back is preferred, and the window is closed only when there is
            // no back history.
            if (element != null)
            {
                System.Windows.Navigation.NavigationService nav = System.Windows.Navigation.NavigationService.GetNavigationService(element);
                if (nav != null && nav.CanGoBack) { nav.GoBack(); return; }
                Window win = Window.GetWindow(element);
                if (win != null) win.Close();
            }
        }

        #endregion

        #region Data Loading
        /// <summary>
        /// Mehod to load data in the form
        /// </summary>
        private void initializeData()
        {
            // ⚠️ Sirf metadata initialize karo — koi COMMITTED data yahan mat daalo
            // OPStockQty/OPStockAltQty aur OPStockDetails AddItemMasterViewModel se aate hain
        }


        /// <summary>
        /// Called from AddItemMasterViewModel when Op. Stock is altered
        /// Sets item data and the item info labels
        /// </summary>
        public void setItemData(string itemName, string mainUnitName, string altUnitName,
                    decimal opStockMainUnit, decimal opStockAltUnit, decimal opAmount, bool altUnitReq)
        {
            _itemName = itemName;
            _mainUnitName = mainUnitName;
            _altUnitName = altUnitName;
            _opStockMainUnit = opStockMainUnit;
            _opStockAltUnit = opStockAltUnit;
            _opAmount = opAmount;
            _altUnitReq = altUnitReq;

            updateItemInfoLabels();
        }

        #endregion
        #region DTO Injection (AddItemMasterViewModel se sync)

        /// <summary>
        /// The DTO is kept by reference, so SetStockDetails writes the rows straight into the
        /// caller's object. A null dto throws on the next line. AfterSetItemDTO fires only after
        /// the labels are refreshed, so listeners see the updated state.
        /// </summary>
        public void SetItemDTO(ItemDTO dto)
        {
            _itemDTO = dto;
            _itemName = dto.Name;
            _mainUnitName = dto.MainUnit;
            _altUnitName = dto.AltUnit;
            _altUnitReq = dto.AltUnitReq;
            _conFactor = dto.ConversionFactor;
            _cfMode = dto.ConFactorType;

            // A failed parse leaves the value at 0, so a blank or non-numeric stock string becomes
            // zero stock instead of throwing. The double is then cast to decimal, and values
            // outside the decimal range would throw here.
            double.TryParse(dto.OPStockInMainUnit, out double mainTmp);
            double.TryParse(dto.OPStockInAltUnit, out double altTmp);
            _opStockMainUnit = (decimal)mainTmp;
            _opStockAltUnit = (decimal)altTmp;
            _opAmount = (decimal)dto.OPAmount;
            updateItemInfoLabels();
            AfterSetItemDTO?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns null when no DTO has been set yet.
        /// </summary>
        public List<OPMCStockDetail> GetStockDetails()
        {
            return _itemDTO?.OPStockDetails;
        }

        public void SetStockDetails(List<OPMCStockDetail> stockDetails)
        {
            // Without a DTO the rows are silently dropped.
            if (_itemDTO != null)
                _itemDTO.OPStockDetails = stockDetails;
        }
        #endregion

        #region Calculations
        //Public method to update totals
        /// <summary>
        /// Method to update the total ion the bottom
        /// </summary>
        /// <param name="mainQty">Sum of quantity of main unit</param>
        /// <param name="altQty">Sum of quantity of alt unit</param>
        /// <param name="amount">Amount adjusted</param>
        public void UpdateTotals(double mainQty, double altQty, double amount)
        {
            _totalQtyMainUnit = (decimal)mainQty;
            _totalQtyAltUnit = (decimal)altQty;
            _totalAmount = (decimal)amount;
            onPropertyChanged(nameof(TotalQtyMainUnit));
            onPropertyChanged(nameof(TotalQtyAltUnit));
            onPropertyChanged(nameof(TotalAmount));
        }

        /// <summary>
        /// Local method to update the grid labels as well as calculates few things
        /// </summary>
        private void updateItemInfoLabels()
        {
            // Trimming happens here and in the unit-name getters, so padded names display without
            // their spaces. A null name shows as "Item : ".
            ItemInfo = "Item : " + _itemName?.Trim();
            string qtyText = string.Format("Op. Stock : {0:N2} {1}", _opStockMainUnit, _mainUnitName?.Trim());
            // The alternate quantity appears only for items that need an alternate unit. For
            // example: "Op. Stock : 12.00 Box  ( 144.00 Pcs )  ( Rs. : 500.00 )".
            if (_altUnitReq)
                qtyText += string.Format("  ( {0:N2} {1} )", _opStockAltUnit, _altUnitName?.Trim());
            qtyText += string.Format("  ( Rs. : {0:N2} )", _opAmount);
            QtyInfo = qtyText;
        }

        #endregion

        #region Commands

        private void initializeCommands()
        {
            OkCommand = new RelayCommand(executeOkCommand);
            SaveCommand = new RelayCommand(executeSaveCommand);
        }

        private void executeOkCommand(object obj)
        {
            // Popup mode → same as Save (validate + IsConfirmed + RequestClose)
            if (IsPopupMode)
            {
                executeSaveCommand(obj);
                return;
            }

            // Page mode → Navigation.GoBack or Window close
            var element = obj as DependencyObject;
            if (element != null)
            {
                System.Windows.Navigation.NavigationService nav = System.Windows.Navigation.NavigationService.GetNavigationService(element);
                if (nav != null && nav.CanGoBack) { nav.GoBack(); return; }
                Window win = Window.GetWindow(element);
                if (win != null) win.Close();
            }
        }

        private void executeSaveCommand(object obj)
        {
            // ✅ Fire BeforeSave → listener Cancel=true se save rok sakta hai
            var args = new BeforeSaveEventArgs();
            // Listeners run before validation. Any handler that sets Cancel stops the save with no
            // message from this method, and IsConfirmed stays unchanged.
            BeforeSave?.Invoke(this, args);
            if (args.Cancel) return;

            if (!validateTotals()) return;

            // ✅ IsConfirmed set karo — host SetupViewModel check karta hai isko
            IsConfirmed = true;

            // Popup mode → close window via event
            if (IsPopupMode)
            {
                RequestClose?.Invoke(this, EventArgs.Empty);
                return;
            }

            // Page mode → Navigation.GoBack or Window close
            var element = obj as DependencyObject;
            if (element != null)
            {
                System.Windows.Navigation.NavigationService nav = System.Windows.Navigation.NavigationService.GetNavigationService(element);
                if (nav != null && nav.CanGoBack) { nav.GoBack(); return; }
                Window win = Window.GetWindow(element);
                if (win != null) win.Close();
            }
        }
        /// <summary>
        /// Blocks a save unless the warehouse rows agree with the item's opening stock. Rules are
        /// checked in order: no rows, then duplicate warehouses, then the sums. Each failure shows
        /// one popup and returns false, so only the first problem found is reported.
        /// </summary>
        private bool validateTotals()
        {
            if (_itemDTO?.OPStockDetails == null || _itemDTO.OPStockDetails.Count == 0)
            {
                // Agar _opStockMainUnit > 0 hai par details nahi → galat
                if (_opStockMainUnit != 0 || _opStockAltUnit != 0)
                {
                    PopupService.Instance.FieldInvalidMsg("No stock details entered.", "Invalid Data !!");
                    return false;
                }
                return true; // dono zero → ok
            }
            // MCName duplicate check
            for (int i = 0; i < _itemDTO.OPStockDetails.Count; i++)
            {
                for (int j = i + 1; j < _itemDTO.OPStockDetails.Count; j++)
                {
                    if (CommonFunctions.CompareStr(_itemDTO.OPStockDetails[i].MCName,
                                                  _itemDTO.OPStockDetails[j].MCName) == 0)
                    {
                        PopupService.Instance.FieldInvalidMsg(
                            $"Duplicate Warehouse - ( S.No. {i + 1} & {j + 1} )", "Invalid Data !!");
                        return false;
                    }
                }
            }

            // Sum match check
            decimal sumMain = _itemDTO.OPStockDetails.Sum(x => (decimal)x.OPStockMainUnit);
            decimal sumAlt = _itemDTO.OPStockDetails.Sum(x => (decimal)x.OPStockAltUnit);

            // A tolerance of 0.01 absorbs rounding from the double-to-decimal casts. For example,
            // rows of 3.333 + 6.667 against a stock of 10 pass, but 9.98 against 10 fails.
            if (Math.Abs(sumMain - _opStockMainUnit) > 0.01m)
            {
                PopupService.Instance.FieldInvalidMsg(
                    "Total main quantity is not equal to the quantity adjusted.", "Invalid Data !!");
                return false;
            }

            // The alternate-unit sum is enforced only when the item needs an alternate unit.
            // Otherwise alternate quantities in the rows are ignored.
            if (_altUnitReq && Math.Abs(sumAlt - _opStockAltUnit) > 0.01m)
            {
                PopupService.Instance.FieldInvalidMsg(
                    "Total alternate quantity is not equal to the quantity adjusted.", "Invalid Data !!");
                return false;
            }

            return true;
        }

        #endregion
        #region IDataErrorInfo
        /// <summary>
        /// Both return null, so bindings never show validation errors. Errors are reported only
        /// through popups in validateTotals.
        /// </summary>
        public string Error => null;
        public string this[string columnName] => null;
        #endregion
    }
}
