/*
 * Backs the screen for entering one item's opening stock split by MRP or sale price for one
 * warehouse. The owner passes an MrpDetInput to SetData, which derives the unit price, copies the
 * main quantity into the alternate quantity when no alternate unit is used, builds the header
 * labels, sets the read-only state and then raises AfterSetData. After that, the view reads the
 * detail list with GetData, writes it back with SetMRPStockArr and pushes running totals through
 * UpdateTotals. Save only raises BeforeSave, so the owner must validate and then call ConfirmSave,
 * which sets EntryDone and IsConfirmed and raises RequestClose. Back clears both flags and raises
 * RequestClose.
 */
using Controller;
using Constants = Controller.Constants;
using Controller.DTOs;
using Domain.Users.UserPermissions;
using Presentation.Commands;
using Presentation.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for MRP/Sale Price-Wise Opening Stock (mrp_det)
    /// </summary>
    public class MrpWiseStockViewModel : INotifyPropertyChanged
    {
        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised both by Back and by ConfirmSave, so a subscriber tells the two apart by reading
        /// IsConfirmed or EntryDone.
        /// </summary>
        public event EventHandler RequestClose;
        public event EventHandler AfterSetData;
        public event EventHandler BeforeSave;

        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }
        #endregion

        #region Properties

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand BackCommand { get; set; }

        // Data from DTO
        private MrpDetInput _inputData;
        public MrpDetInput InputData => _inputData;

        private bool _isPopupMode;
        public bool IsPopupMode
        {
            get => _isPopupMode;
            // ShowTopBar is computed from this flag, so it is notified here too; otherwise
            // bindings to ShowTopBar would keep the old value.
            set { _isPopupMode = value; OnPropertyChanged(); OnPropertyChanged("ShowTopBar"); }
        }

        public bool ShowTopBar => !IsPopupMode;

        private bool _isConfirmed;
        /// <summary>
        /// Set to true only by ConfirmSave and to false only by the back command, always together
        /// with EntryDone.
        /// </summary>
        public bool IsConfirmed
        {
            get => _isConfirmed;
            set { _isConfirmed = value; OnPropertyChanged(); }
        }

        private bool _entryDone;
        public bool EntryDone
        {
            get => _entryDone;
            set { _entryDone = value; OnPropertyChanged(); }
        }

        private bool _isGridReadOnly;
        public bool IsGridReadOnly
        {
            get => _isGridReadOnly;
            set { _isGridReadOnly = value; OnPropertyChanged(); }
        }

        private string _readOnlyMessage;
        public string ReadOnlyMessage
        {
            get => _readOnlyMessage;
            set { _readOnlyMessage = value; OnPropertyChanged(); }
        }

        private string _itemInfo;
        public string ItemInfo
        {
            get => _itemInfo;
            set { _itemInfo = value; OnPropertyChanged(); }
        }

        private string _qtyInfo;
        public string QtyInfo
        {
            get => _qtyInfo;
            set { _qtyInfo = value; OnPropertyChanged(); }
        }

        private decimal _totalQtyMainUnit;
        /// <summary>
        /// The totals are held as decimal, but UpdateTotals receives them as doubles and casts
        /// them.
        /// </summary>
        public decimal TotalQtyMainUnit
        {
            get => _totalQtyMainUnit;
            set { _totalQtyMainUnit = value; OnPropertyChanged(); }
        }

        private decimal _totalQtyAltUnit;
        public decimal TotalQtyAltUnit
        {
            get => _totalQtyAltUnit;
            set { _totalQtyAltUnit = value; OnPropertyChanged(); }
        }

        private decimal _totalAmount;
        public decimal TotalAmount
        {
            get => _totalAmount;
            set { _totalAmount = value; OnPropertyChanged(); }
        }

        // Display properties for the totals
        public string TotalQtyDisplay => TotalQtyMainUnit.ToString("N" + Constants.CompSettings.QtyDecimal);
        public string TotalQtyAltDisplay => $"( {_inputData?.AltCurUnitName?.Trim()} {TotalQtyAltUnit.ToString("N" + Constants.CompSettings.QtyDecimal)} )";
        public string TotalAmountDisplay => TotalAmount.ToString("N" + Constants.CompSettings.CurDecimal);

        // Alt qty total is shown only when an alternate unit is required
        public bool ShowAltQtyTotal => _inputData?.AltCurUnitReq ?? false;

        // Sale price column is shown only when sales price is maintained
        public bool ShowSalePriceColumn => Constants.CompSettings.MaintainSalesPriceAlso;

        /// <summary>
        /// True when no static UserProfile is set, when the user is a super user, or when
        /// HideValueOfItems is off. So non-super users see amounts hidden only if the profile was
        /// assigned beforehand.
        /// </summary>
        public bool ShowAmountColumn => (UserProfile?.isSuperUser ?? true) || !Constants.CompSettings.HideValueOfItems;

        // Config values from DTO
        public double OpQtyInMainUnit => _inputData?.OpQtyInMainUnit ?? 0;
        public double OpQtyInAltUnit => _inputData?.OpQtyInAltUnit ?? 0;
        public double OpAmount => _inputData?.OpAmount ?? 0;
        public bool AltUnitReq => _inputData?.AltCurUnitReq ?? false;
        /// <summary>
        /// ConFactor and CFMode fall back to 1 before SetData supplies input.
        /// </summary>
        public double ConFactor => _inputData?.ConFactor ?? 1;
        public int CFMode => _inputData?.CFMode ?? 1;

        // Price = OpAmount / OpQtyInMainUnit
        private double _price;
        /// <summary>
        /// Set in SetData as OpAmount divided by OpQtyInMainUnit. It is left as is when the main
        /// quantity is zero.
        /// </summary>
        public double Price => _price;

        /// <summary>
        /// Static, so one profile is shared by every instance of this view model.
        /// </summary>
        public static UserProfile UserProfile { get; set; }
        #endregion

        #region Constructor

        /// <summary>
        /// Only the menu and commands are built here; data arrives later through SetData.
        /// </summary>
        public MrpWiseStockViewModel()
        {
            initializeTopMenu();
            initializeCommands();
        }

        #endregion

        #region Initialization

        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    // The back arrow in the top bar runs the same executeBackCommand as
                    // BackCommand.
                    TitleText = "MRP/Sale Price - Wise Opening Stock",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBackCommand)
                },
            };

        }

        private void initializeCommands()
        {
            SaveCommand = new RelayCommand(executeSaveCommand);
            BackCommand = new RelayCommand(executeBackCommand);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Receives the input data for the MRP-wise opening stock
        /// </summary>
        /// <param name="inputData">DTO containing input data for MRP stock</param>
        public void SetData(MrpDetInput inputData)
        {
            // inputData must not be null, because the next line reads its fields directly.
            _inputData = inputData;
            // The zero check avoids dividing by zero. For example, OpAmount 10000 over
            // OpQtyInMainUnit 100 gives a price of 100.
            if (inputData.OpQtyInMainUnit!=0) { _price = (double)inputData.OpAmount/ (double)inputData.OpQtyInMainUnit; }
            // This changes the caller's DTO in place, so that OpQtyInAltUnit mirrors the main
            // quantity when there is no alternate unit.
            if (inputData.AltCurUnitReq==false) {  inputData.OpQtyInAltUnit = inputData.OpQtyInMainUnit; }

            // Labels and read-only state are set before AfterSetData, so its handlers see the
            // finished state.
            updateHeaderLabels();
            checkReadOnlyState();
            AfterSetData?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns the MRP stock list held in the input data
        /// </summary>
        public List<MRPDetails> GetData()
        {
            // Returns the DTO's own list, so edits made to it are seen in the input. When there is
            // no input or no list, a new empty list is returned and not stored, so additions to it
            // are kept only if passed back through SetMRPStockArr.
            return _inputData?.MRPStockArr ?? new List<MRPDetails>();
        }

        /// <summary>
        /// Writes the MRP stock list back to the input data
        /// </summary>
        public void SetMRPStockArr(List<MRPDetails> stockArr)
        {
            // Ignored before SetData has supplied an input.
            if (_inputData != null)
            {
                _inputData.MRPStockArr = stockArr;
            }
        }

        /// <summary>
        /// Update totals after grid edit
        /// </summary>
        public void UpdateTotals(double mainQty, double altQty, double amount)
        {
            // Casting a NaN or infinite double to decimal throws OverflowException.
            TotalQtyMainUnit = (decimal)mainQty;
            TotalQtyAltUnit = (decimal)altQty;
            TotalAmount = (decimal)amount;

            OnPropertyChanged(nameof(TotalQtyDisplay));
            OnPropertyChanged(nameof(TotalQtyAltDisplay));
            OnPropertyChanged(nameof(TotalAmountDisplay));
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Set item name, MC name and quantity/amount display
        /// Format: "Item : ItemName; WH Name : MCName"
        /// Qty: "Op. Stock : 100 PCS  ( 10 BOX )"
        /// Amount: "Op. Amount : 10000.00"
        /// </summary>
        private void updateHeaderLabels()
        {
            // Nothing is built before SetData has run.
            if (_inputData == null) return;

            // For example, item " Pen " in warehouse "Main" gives "Item : Pen; WH Name : Main".
            ItemInfo = $"Item : {_inputData.ItemName?.Trim()}; WH Name : {_inputData.MCName}";

            // With QtyDecimal 0, a quantity of 100 and the unit "PCS", this gives "Op. Stock : 100
            // PCS".
            string qtyInfo = $"Op. Stock : {_inputData.OpQtyInMainUnit.ToString("N" + Constants.CompSettings.QtyDecimal)} {_inputData.MainCurUnitName?.Trim()}";
            if (_inputData.AltCurUnitReq)
            {
                qtyInfo += $"  ( {_inputData.OpQtyInAltUnit.ToString("N" + Constants.CompSettings.QtyDecimal)} {_inputData.AltCurUnitName?.Trim()} )";
            }
            // Depends on the static UserProfile as it is at the moment of the call.
            if (ShowAmountColumn)
            {
                qtyInfo += $"\nOp. Amount : {_inputData.OpAmount.ToString("N" + Constants.CompSettings.CurDecimal)}";
            }
            QtyInfo = qtyInfo;
        }

        /// <summary>
        /// Sets the grid's read-only state and message
        /// </summary>
        private void checkReadOnlyState()
        {
            // The grid is left editable here; the message is still assigned so a binding has text
            // to show.
            IsGridReadOnly = false;
            ReadOnlyMessage = "Opening stock details cannot be modified in subsequent financial years.";
        }

        private void executeBackCommand(object obj)
        {
            // Clearing both flags tells the RequestClose subscriber that nothing was confirmed.
            EntryDone = false;
            IsConfirmed = false;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises BeforeSave so the caller can validate and save
        /// </summary>
        private void executeSaveCommand(object obj)
        {
            // Nothing is saved here; the subscriber must validate and then call ConfirmSave to
            // close.
            BeforeSave?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Marks the entry as confirmed and closes.
        /// Called by the form after confirming save in the parent.
        /// </summary>
        public void ConfirmSave()
        {
            // Flags are set before RequestClose, so the close handler reads them as confirmed.
            EntryDone = true;
            IsConfirmed = true;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }
        #endregion
    }
}
