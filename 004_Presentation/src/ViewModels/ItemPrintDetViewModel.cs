/*
 * Backs the screen that sets how item details print in a report. It holds string fields for names,
 * widths and amounts and boolean print switches, and each setter raises PropertyChanged under its
 * own name so bound controls refresh. The constructor builds a one-entry top menu and fixed option
 * lists for three combo boxes, then wires SaveCommand. Saving only shows a confirmation box and
 * reads none of the values. Back navigates through the WPF navigation host of the element passed
 * as the command parameter, or closes that element's window when it cannot go back.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using Presentation.Commands;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Implements INotifyPropertyChanged itself instead of deriving from a shared base, so change
    /// notification comes only from OnPropertyChanged below.
    /// </summary>
    public class ItemPrintDetViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Every setter raises this without comparing old and new values, so assigning the same
        /// value still notifies.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, which is why the setters call
        /// this with no argument and renaming a property needs no string edits.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        // Properties for Top Menu
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // Collections for ComboBoxes
        public ObservableCollection<string> TypeOfDetailsList { get; set; }
        /// <summary>
        /// The selected choices are kept as plain strings in TypeOfDetails, FieldToBeUsed and
        /// AmtBasis. Nothing here checks that they come from these lists or maps them to indexes.
        /// </summary>
        public ObservableCollection<string> FieldToBeUsedList { get; set; }
        public ObservableCollection<string> AmtBasisList { get; set; }

        // Fields
        private string _typeOfDetails;
        /// <summary>
        /// Starts as null. No field in this class gets a default value, so the screen opens empty
        /// until the view or a caller sets values.
        /// </summary>
        public string TypeOfDetails
        {
            get { return _typeOfDetails; }
            set { _typeOfDetails = value; OnPropertyChanged(); }
        }

        private string _itemGrp;
        public string ItemGrp
        {
            get { return _itemGrp; }
            set { _itemGrp = value; OnPropertyChanged(); }
        }

        private string _fieldToBeUsed;
        public string FieldToBeUsed
        {
            get { return _fieldToBeUsed; }
            set { _fieldToBeUsed = value; OnPropertyChanged(); }
        }

        private string _itemMRP;
        public string ItemMRP
        {
            get { return _itemMRP; }
            set { _itemMRP = value; OnPropertyChanged(); }
        }

        private string _addField;
        public string AddField
        {
            get { return _addField; }
            set { _addField = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Quantities, prices and discounts are stored as text. No parsing or numeric check happens
        /// here, so any string the view supplies is kept as entered.
        /// </summary>
        private string _qty;
        public string Qty
        {
            get { return _qty; }
            set { _qty = value; OnPropertyChanged(); }
        }

        private string _unitName;
        public string UnitName
        {
            get { return _unitName; }
            set { _unitName = value; OnPropertyChanged(); }
        }

        private string _price;
        public string Price
        {
            get { return _price; }
            set { _price = value; OnPropertyChanged(); }
        }

        private string _qtyAltUnit;
        public string QtyAltUnit
        {
            get { return _qtyAltUnit; }
            set { _qtyAltUnit = value; OnPropertyChanged(); }
        }

        private string _unitNameAltUnit;
        public string UnitNameAltUnit
        {
            get { return _unitNameAltUnit; }
            set { _unitNameAltUnit = value; OnPropertyChanged(); }
        }

        private string _priceAltUnit;
        public string PriceAltUnit
        {
            get { return _priceAltUnit; }
            set { _priceAltUnit = value; OnPropertyChanged(); }
        }

        private string _listPrice;
        public string ListPrice
        {
            get { return _listPrice; }
            set { _listPrice = value; OnPropertyChanged(); }
        }

        private string _discPercent;
        public string DiscPercent
        {
            get { return _discPercent; }
            set { _discPercent = value; OnPropertyChanged(); }
        }

        private string _discountAmount;
        public string DiscountAmount
        {
            get { return _discountAmount; }
            set { _discountAmount = value; OnPropertyChanged(); }
        }

        private string _discountAmountPerUnit;
        public string DiscountAmountPerUnit
        {
            get { return _discountAmountPerUnit; }
            set { _discountAmountPerUnit = value; OnPropertyChanged(); }
        }

        private string _amtBasis;
        public string AmtBasis
        {
            get { return _amtBasis; }
            set { _amtBasis = value; OnPropertyChanged(); }
        }

        private string _amount;
        public string Amount
        {
            get { return _amount; }
            set { _amount = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Held as entered text. It is not computed from the other fields, and changing them does
        /// not update it.
        /// </summary>
        private string _totalWidthLeft;
        public string TotalWidthLeft
        {
            get { return _totalWidthLeft; }
            set { _totalWidthLeft = value; OnPropertyChanged(); }
        }

        // Section Right
        private string _billSundryName;
        public string BillSundryName
        {
            get { return _billSundryName; }
            set { _billSundryName = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Each right-section value has a separate ...Char property. The two are independent, so
        /// setting one never changes the other.
        /// </summary>
        private string _billSundryNameChar;
        public string BillSundryNameChar
        {
            get { return _billSundryNameChar; }
            set { _billSundryNameChar = value; OnPropertyChanged(); }
        }

        private string _billSundryShort;
        public string BillSundryShort
        {
            get { return _billSundryShort; }
            set { _billSundryShort = value; OnPropertyChanged(); }
        }

        private string _billSundryShortChar;
        public string BillSundryShortChar
        {
            get { return _billSundryShortChar; }
            set { _billSundryShortChar = value; OnPropertyChanged(); }
        }

        private string _percentage;
        public string Percentage
        {
            get { return _percentage; }
            set { _percentage = value; OnPropertyChanged(); }
        }

        private string _percentageChar;
        public string PercentageChar
        {
            get { return _percentageChar; }
            set { _percentageChar = value; OnPropertyChanged(); }
        }

        private string _amountRight;
        public string AmountRight
        {
            get { return _amountRight; }
            set { _amountRight = value; OnPropertyChanged(); }
        }

        private string _amountRightChar;
        public string AmountRightChar
        {
            get { return _amountRightChar; }
            set { _amountRightChar = value; OnPropertyChanged(); }
        }

        // Batch No details
        private string _batchNo;
        public string BatchNo
        {
            get { return _batchNo; }
            set { _batchNo = value; OnPropertyChanged(); }
        }

        private string _batchNoChar;
        public string BatchNoChar
        {
            get { return _batchNoChar; }
            set { _batchNoChar = value; OnPropertyChanged(); }
        }

        private string _expiryDate;
        public string ExpiryDate
        {
            get { return _expiryDate; }
            set { _expiryDate = value; OnPropertyChanged(); }
        }

        private string _expiryDateChar;
        public string ExpiryDateChar
        {
            get { return _expiryDateChar; }
            set { _expiryDateChar = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Like TotalWidthLeft, this is independent text that no other property updates.
        /// </summary>
        private string _totalWidthRight;
        public string TotalWidthRight
        {
            get { return _totalWidthRight; }
            set { _totalWidthRight = value; OnPropertyChanged(); }
        }

        // Section Checkboxes
        private bool _printItemWiseTax;
        /// <summary>
        /// The print switches start false, the default for bool fields, until the view sets them.
        /// </summary>
        public bool PrintItemWiseTax
        {
            get { return _printItemWiseTax; }
            set { _printItemWiseTax = value; OnPropertyChanged(); }
        }

        private bool _printItemDescription;
        public bool PrintItemDescription
        {
            get { return _printItemDescription; }
            set { _printItemDescription = value; OnPropertyChanged(); }
        }

        private bool _printZeroAmountItems;
        public bool PrintZeroAmountItems
        {
            get { return _printZeroAmountItems; }
            set { _printZeroAmountItems = value; OnPropertyChanged(); }
        }

        private bool _printZeroAmountBillSundries;
        public bool PrintZeroAmountBillSundries
        {
            get { return _printZeroAmountBillSundries; }
            set { _printZeroAmountBillSundries = value; OnPropertyChanged(); }
        }

        private bool _printNonImpactBillSundries;
        public bool PrintNonImpactBillSundries
        {
            get { return _printNonImpactBillSundries; }
            set { _printNonImpactBillSundries = value; OnPropertyChanged(); }
        }

        private bool _printTotalAmount;
        public bool PrintTotalAmount
        {
            get { return _printTotalAmount; }
            set { _printTotalAmount = value; OnPropertyChanged(); }
        }

        private bool _printTotalQty;
        public bool PrintTotalQty
        {
            get { return _printTotalQty; }
            set { _printTotalQty = value; OnPropertyChanged(); }
        }

        private bool _printTotalQtyAltUnit;
        public bool PrintTotalQtyAltUnit
        {
            get { return _printTotalQtyAltUnit; }
            set { _printTotalQtyAltUnit = value; OnPropertyChanged(); }
        }

        private bool _printItemSubTotalAmt;
        public bool PrintItemSubTotalAmt
        {
            get { return _printItemSubTotalAmt; }
            set { _printItemSubTotalAmt = value; OnPropertyChanged(); }
        }

        private bool _printItemOptionalField;
        public bool PrintItemOptionalField
        {
            get { return _printItemOptionalField; }
            set { _printItemOptionalField = value; OnPropertyChanged(); }
        }

        private bool _printItemMCName;
        public bool PrintItemMCName
        {
            get { return _printItemMCName; }
            set { _printItemMCName = value; OnPropertyChanged(); }
        }

        private bool _printHeaderForItemDetails;
        public bool PrintHeaderForItemDetails
        {
            get { return _printHeaderForItemDetails; }
            set { _printHeaderForItemDetails = value; OnPropertyChanged(); }
        }

        private bool _printBatchNoDetails;
        public bool PrintBatchNoDetails
        {
            get { return _printBatchNoDetails; }
            set { _printBatchNoDetails = value; OnPropertyChanged(); }
        }

        private bool _printSerialNoDetails;
        public bool PrintSerialNoDetails
        {
            get { return _printSerialNoDetails; }
            set { _printSerialNoDetails = value; OnPropertyChanged(); }
        }

        private bool _printParameterizedDetails;
        public bool PrintParameterizedDetails
        {
            get { return _printParameterizedDetails; }
            set { _printParameterizedDetails = value; OnPropertyChanged(); }
        }

        // Commands
        public ICommand SaveCommand { get; set; }

        /// <summary>
        /// The menu and option lists are built here in the constructor, so they exist before the
        /// view binds to them. SaveCommand is created with only an execute action, so no condition
        /// for enabling Save is attached in this class.
        /// </summary>
        public ItemPrintDetViewModel()
        {
            // Initialize Top Menu
            initializeTopMenu();

            // Initialize Collections
            initializeLists();

            // Initialize SaveCommand
            SaveCommand = new RelayCommand(save);
        }

        /// <summary>
        /// The title and icons are fixed. The back arrow runs executeBackCommand with whatever
        /// parameter the top bar's binding supplies. Icon paths are relative and are resolved by
        /// ImageLoader.
        /// </summary>
        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText       = "Item Details printing in Report",
                    UsedForListing  = false,
                    StarSource      = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand     = new RelayCommand(executeBackCommand),
                }
            };
        }

        private void initializeLists()
        {
            TypeOfDetailsList = new ObservableCollection<string>
            {
                "Print Details of Individual Item",
                "Print Grouped Summary Only"
            };

            // The order of the three choices is the order shown in the combo box; the chosen text,
            // not its position, is what FieldToBeUsed stores.
            FieldToBeUsedList = new ObservableCollection<string>
            {
                "Name",
                "Alias",
                "Print Name"
            };

            AmtBasisList = new ObservableCollection<string>
            {
                "Basic",
                "Net",
                "Gross"
            };
        }

        /// <summary>
        /// Shows a WPF MessageBox directly, ignores its parameter and reads none of the properties.
        /// </summary>
        private void save(object obj)
        {
            MessageBox.Show("Item Print Details saved successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void executeBackCommand(object obj)
        {
            // Any parameter that is not a DependencyObject, null included, makes the back command
            // do nothing.
            if (obj is DependencyObject depObj)
            {
                NavigationService navService = NavigationService.GetNavigationService(depObj);
                if (navService != null && navService.CanGoBack)
                {
                    navService.GoBack();
                }
                else
                {
                    // With no navigation host, or no history to go back to, the window containing
                    // the element is closed instead. An element outside any window leaves nothing
                    // to close.
                    Window window = Window.GetWindow(depObj);
                    if (window != null)
                        window.Close();
                }
            }
        }
    }
}
