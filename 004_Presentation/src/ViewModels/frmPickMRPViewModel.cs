/*
 * Backs a modal for picking an item's MRP, plus a sale price when the company setting
 * MaintainSalesPriceAlso is on, next to a small editable grid of MRP rows. MRP and SalePrice are
 * held as strings and checked in three places: the Select command's can-execute predicate,
 * per-field error text through IDataErrorInfo, and popup warnings when Select runs. Editing either
 * price re-raises CanExecuteChanged so the Select button re-evaluates. A successful Select raises
 * OnSelectConfirmed. The back button and RaiseRequestClose raise RequestClose, leaving the host to
 * read the values and close the view. MRPGridRow holds one grid row as four string cells with
 * change notification.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using System.Windows.Input;
using Presentation.Commands;
using Controller.Helpers;
using Controller.Constants;
using Presentation.ViewModels;
using Presentation.Services;

namespace Presentation.ViewModels
{
   

    public class frmPickMRPViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        private string _itemName;
        private string _warehouse;
        private string _mrp;
        private string _salePrice;
        /// <summary>
        /// Holds the sum of the parsed grid quantities computed by calculateTotal; no price is
        /// applied to it.
        /// </summary>
        private double _totalAmount;

        public event PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Holds the single top bar entry built in the constructor.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public string ItemName
        {
            get => _itemName;
            set
            {
                if (_itemName != value)
                {
                    _itemName = value;
                    onPropertyChanged(nameof(ItemName));
                }
            }
        }

        public string Warehouse
        {
            get => _warehouse;
            set
            {
                if (_warehouse != value)
                {
                    _warehouse = value;
                    onPropertyChanged(nameof(Warehouse));
                }
            }
        }

        public string MRP
        {
            get => _mrp;
            set
            {
                if (_mrp != value)
                {
                    _mrp = value;
                    onPropertyChanged(nameof(MRP));
                    // Notifies the command after the new text is stored, so canExecuteSelect
                    // evaluates the current value.
                    raiseCanExecuteChanged();
                }
            }
        }

        public string SalePrice
        {
            get => _salePrice;
            set
            {
                if (_salePrice != value)
                {
                    _salePrice = value;
                    onPropertyChanged(nameof(SalePrice));
                    raiseCanExecuteChanged();
                }
            }
        }

        public double TotalAmount
        {
            get => _totalAmount;
            set
            {
                if (_totalAmount != value)
                {
                    _totalAmount = value;
                    onPropertyChanged(nameof(TotalAmount));
                    // TotalAmountFormatted is derived from TotalAmount, so it is raised here
                    // explicitly; otherwise bound text would keep showing the old total.
                    onPropertyChanged(nameof(TotalAmountFormatted));
                }
            }
        }

        public string TotalAmountFormatted
        {
            // The company's quantity decimal setting sets the precision, so QtyDecimal 3 turns
            // 12.5 into "12.500". The setting is read on every get.
            get => TotalAmount.ToString($"F{CompSettings.QtyDecimal}");
        }

        public ObservableCollection<MRPGridRow> GridData { get; set; }

        public ICommand SelectCommand { get; set; }

        public frmPickMRPViewModel(string itemName, string warehouse)
        {
            _itemName = itemName;
            _warehouse = warehouse;
            _mrp = "0.00";
            _salePrice = "0.00";
            _totalAmount = 0.0;

            GridData = new ObservableCollection<MRPGridRow>();

            // Initialize with 6 empty rows for modal purposes
            for (int i = 0; i < 6; i++)
            {
                // SN holds the 1-based row number as text, "1" to "6". The other cells start
                // empty, and calculateTotal skips them because they do not parse.
                GridData.Add(new MRPGridRow
                {
                    SN = (i + 1).ToString(),
                    ItemMRP = "",
                    SalePricePcs = "",
                    Quantity = ""
                });
            }

            // canExecuteSelect is the predicate, so the button state only refreshes when
            // raiseCanExecuteChanged is called from the MRP and SalePrice setters.
            SelectCommand = new RelayCommand(executeSelect, canExecuteSelect);
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Pick MRP",
                    UsedForListing = false,
                    StarSource = Presentation.Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = Presentation.Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = Presentation.Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand=new RelayCommand(backCommandExecute)
                }
            };
        }
        /// <summary>
        /// Only raises RequestClose; unlike Select it runs no validation and does not raise
        /// OnSelectConfirmed.
        /// </summary>
        private void backCommandExecute(object obj)
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// A parameterless notification; subscribers read MRP, SalePrice and the grid from this
        /// view model themselves.
        /// </summary>
        public event Action OnSelectConfirmed;
        public event EventHandler RequestClose;

        public void RaiseRequestClose()
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Checks again with popup warnings before confirming, so an execution that reaches here
        /// with invalid values stops at the first failing field.
        /// </summary>
        private void executeSelect(object obj)
        {
            if (!validateSelection())
                return;
                
            OnSelectConfirmed?.Invoke();
        }

        private bool canExecuteSelect(object obj)
        {
            // Can select only after MRP is validly entered
            // SalePrice validation only if CompSettings.MaintainSalesPriceAlso is true
            return isValidMRP() && isValidSalePrice();
        }

        private void raiseCanExecuteChanged()
        {
            // Only a RelayCommand exposes RaiseCanExecuteChanged here; if SelectCommand holds any
            // other ICommand this does nothing.
            if (SelectCommand is RelayCommand relayCmd)
            {
                relayCmd.RaiseCanExecuteChanged();
            }
        }

        private bool isValidMRP()
        {
            // Blank or whitespace text fails before any conversion is attempted.
            if (string.IsNullOrWhiteSpace(MRP))
                return false;

            double mrpValue = ConvertHelper.string2Double(MRP, 0.0);
            // Both tests must pass: CommonFnc.ifZero must not report zero, and the value must be
            // strictly positive. This also rejects negative input.
            return !CommonFnc.ifZero(mrpValue) && mrpValue > 0;
        }

        private bool isValidSalePrice()
        {
            // If sale price validation is not required, return true
            if (!CompSettings.MaintainSalesPriceAlso)
                return true;

            if (string.IsNullOrWhiteSpace(SalePrice))
                return false;

            double salePriceValue = ConvertHelper.string2Double(SalePrice, 0.0);
            return !CommonFnc.ifZero(salePriceValue) && salePriceValue > 0;
        }

        private bool validateSelection()
        {
            double mrpValue = ConvertHelper.string2Double(MRP, 0.0);
            // The zero check comes before the sign check, so a value that counts as zero gets the
            // "enter MRP" message rather than the positive-number one.
            if (CommonFnc.ifZero(mrpValue))
            {
                PopupService.Instance.ShowWarning(
                    "Validation Error",
                    "Please enter MRP value.");
                return false;
            }

            if (mrpValue < 0)
            {
                PopupService.Instance.ShowWarning(
                    "Validation Error",
                    "MRP must be a valid positive number.");
                return false;
            }

            // Validate SalePrice only if CompSettings.MaintainSalesPriceAlso is enabled
            if (CompSettings.MaintainSalesPriceAlso)
            {
                // Follows the same zero-then-negative order and messages as the MRP checks above.
                double salePriceValue = ConvertHelper.string2Double(SalePrice, 0.0);
                if (CommonFnc.ifZero(salePriceValue))
                {
                    PopupService.Instance.ShowWarning(
                        "Validation Error",
                        "Please enter Sale Price value.");
                    return false;
                }

                if (salePriceValue < 0)
                {
                    PopupService.Instance.ShowWarning(
                        "Validation Error",
                        "Sale Price must be a valid positive number.");
                    return false;
                }
            }

            return true;
        }

        // Public method to update grid row
        public void updateGridData(int row, int col, string value)
        {
            // Out-of-range rows are ignored without an error, so row 6 on the six-row grid does
            // nothing.
            if (row < 0 || row >= GridData.Count)
                return;

            var rowData = GridData[row];
            // Columns 0 to 3 map to SN, ItemMRP, SalePricePcs and Quantity; any other column index
            // leaves the row unchanged.
            switch (col)
            {
                case 0: rowData.SN = value; break;
                case 1: rowData.ItemMRP = value; break;
                case 2: rowData.SalePricePcs = value; break;
                case 3: rowData.Quantity = value; break;
            }
        }

        // Calculate total from grid quantities
        public void calculateTotal()
        {
            double total = 0.0;
            foreach (var row in GridData)
            {
                // Blank or non-numeric quantities are skipped, so "2", "" and "3.5" add up to 5.5.
                // double.TryParse follows the current culture's number format.
                if (double.TryParse(row.Quantity, out double qty))
                {
                    total += qty;
                }
            }
            // Assigning through the property raises change events for both TotalAmount and
            // TotalAmountFormatted when the sum differs.
            TotalAmount = total;
        }

        /// <summary>
        /// No whole-object error is reported; only the per-column indexer below yields messages.
        /// </summary>
        public string Error => null;

        public string this[string columnName]
        {
            get
            {
                string result = null;
                // Column names must match the property names exactly. Any other name returns null,
                // which means no error for that field.
                switch (columnName)
                {
                    case "MRP":
                        // Yields one of three messages (missing, zero or negative); a positive
                        // value leaves result null.
                        if (string.IsNullOrWhiteSpace(MRP))
                        {
                            result = "MRP is required.";
                        }
                        else
                        {
                            double mrpValue = ConvertHelper.string2Double(MRP, 0.0);
                            if (CommonFnc.ifZero(mrpValue))
                            {
                                result = "MRP cannot be zero.";
                            }
                            else if (mrpValue < 0)
                            {
                                result = "MRP cannot be negative.";
                            }
                        }
                        break;
                    case "SalePrice":
                        // Validate SalePrice only if CompSettings.MaintainSalesPriceAlso is enabled
                        if (CompSettings.MaintainSalesPriceAlso)
                        {
                            // Reached only with the setting on. With it off the case ends with
                            // result still null, so even blank text shows no error.
                            if (string.IsNullOrWhiteSpace(SalePrice))
                            {
                                result = "Sale Price is required.";
                            }
                            else
                            {
                                double salePriceValue = ConvertHelper.string2Double(SalePrice, 0.0);
                                if (CommonFnc.ifZero(salePriceValue))
                                {
                                    result = "Sale Price cannot be zero.";
                                }
                                else if (salePriceValue < 0)
                                {
                                    result = "Sale Price cannot be negative.";
                                }
                            }
                        }
                        break;
                }
                return result;
            }
        }
    }

    /// <summary>
    /// One grid row whose four cells are kept as text, so partial or non-numeric input can be held
    /// without parsing. Each setter notifies only when the text actually changes.
    /// </summary>
    public class MRPGridRow : INotifyPropertyChanged
    {
        private string _sn;
        private string _itemMRP;
        private string _salePricePcs;
        private string _quantity;

        public event PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public string SN
        {
            get => _sn;
            set
            {
                if (_sn != value)
                {
                    _sn = value;
                    onPropertyChanged(nameof(SN));
                }
            }
        }

        public string ItemMRP
        {
            get => _itemMRP;
            set
            {
                if (_itemMRP != value)
                {
                    _itemMRP = value;
                    onPropertyChanged(nameof(ItemMRP));
                }
            }
        }

        public string SalePricePcs
        {
            get => _salePricePcs;
            set
            {
                if (_salePricePcs != value)
                {
                    _salePricePcs = value;
                    onPropertyChanged(nameof(SalePricePcs));
                }
            }
        }

        public string Quantity
        {
            get => _quantity;
            set
            {
                if (_quantity != value)
                {
                    _quantity = value;
                    onPropertyChanged(nameof(Quantity));
                }
            }
        }
    }
}
