/*
 * Backs an item price and discount form: a price, five discount inputs that each have an amount
 * and an effective price, and a total, all as bindable properties. Every setter raises
 * PropertyChanged, even when the value has not changed. Setting the price or any discount value
 * raises its notification and then calls CalculateDiscounts; the amount, effective-price and total
 * setters only notify. The constructor seeds every field, builds the OK command and then the top
 * bar, which must come after TitleText is set because the bar copies the title once. OK sets
 * IsSaved for the hosting page to read.
 */
using Controller.DTOs;
using Controller.Services;
using Presentation.Commands;
using Presentation.Services;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public class FrmItemDiscountViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills the name only when no argument is passed, and every setter in
        /// this class passes nameof explicitly.
        /// </summary>
        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }

        // TopBar
        public System.Collections.ObjectModel.ObservableCollection<TopBarMenuMasterViewModel> TopMenu
        {
            // Filled once by initializeTopMenu during construction. The auto-property raises no
            // change notification, so assigning a new collection later would not update bindings.
            get; set;
        }

        // Form fields
        private string _titleText;
        public string TitleText
        {
            get => _titleText;
            set { _titleText = value; OnPropertyChanged(nameof(TitleText)); }
        }

        private string _structure;
        public string Structure
        {
            get => _structure;
            set { _structure = value; OnPropertyChanged(nameof(Structure)); }
        }

        // Price & Discounts
        private decimal _price;
        public decimal Price
        {
            get => _price;
            // The five DiscountNValue setters follow the same pattern: store, notify, then call
            // CalculateDiscounts. The Amt and EffPrice setters do not call it, so assigning them
            // cannot re-enter it.
            set { _price = value; OnPropertyChanged(nameof(Price)); CalculateDiscounts(); }
        }

        private decimal _discount1Value;
        public decimal Discount1Value
        {
            get => _discount1Value;
            set { _discount1Value = value; OnPropertyChanged(nameof(Discount1Value)); CalculateDiscounts(); }
        }
        private decimal _discount1Amt;
        public decimal Discount1Amt
        {
            get => _discount1Amt;
            set { _discount1Amt = value; OnPropertyChanged(nameof(Discount1Amt)); }
        }
        private decimal _discount1EffPrice;
        public decimal Discount1EffPrice
        {
            get => _discount1EffPrice;
            set { _discount1EffPrice = value; OnPropertyChanged(nameof(Discount1EffPrice)); }
        }

        private decimal _discount2Value;
        public decimal Discount2Value
        {
            get => _discount2Value;
            set { _discount2Value = value; OnPropertyChanged(nameof(Discount2Value)); CalculateDiscounts(); }
        }
        private decimal _discount2Amt;
        public decimal Discount2Amt
        {
            get => _discount2Amt;
            set { _discount2Amt = value; OnPropertyChanged(nameof(Discount2Amt)); }
        }
        private decimal _discount2EffPrice;
        public decimal Discount2EffPrice
        {
            get => _discount2EffPrice;
            set { _discount2EffPrice = value; OnPropertyChanged(nameof(Discount2EffPrice)); }
        }

        private decimal _discount3Value;
        public decimal Discount3Value
        {
            get => _discount3Value;
            set { _discount3Value = value; OnPropertyChanged(nameof(Discount3Value)); CalculateDiscounts(); }
        }
        private decimal _discount3Amt;
        public decimal Discount3Amt
        {
            get => _discount3Amt;
            set { _discount3Amt = value; OnPropertyChanged(nameof(Discount3Amt)); }
        }
        private decimal _discount3EffPrice;
        public decimal Discount3EffPrice
        {
            get => _discount3EffPrice;
            set { _discount3EffPrice = value; OnPropertyChanged(nameof(Discount3EffPrice)); }
        }

        private decimal _discount4Value;
        public decimal Discount4Value
        {
            get => _discount4Value;
            set { _discount4Value = value; OnPropertyChanged(nameof(Discount4Value)); CalculateDiscounts(); }
        }
        private decimal _discount4Amt;
        public decimal Discount4Amt
        {
            get => _discount4Amt;
            set { _discount4Amt = value; OnPropertyChanged(nameof(Discount4Amt)); }
        }
        private decimal _discount4EffPrice;
        public decimal Discount4EffPrice
        {
            get => _discount4EffPrice;
            set { _discount4EffPrice = value; OnPropertyChanged(nameof(Discount4EffPrice)); }
        }

        private decimal _discount5Value;
        public decimal Discount5Value
        {
            get => _discount5Value;
            set { _discount5Value = value; OnPropertyChanged(nameof(Discount5Value)); CalculateDiscounts(); }
        }
        private decimal _discount5Amt;
        public decimal Discount5Amt
        {
            get => _discount5Amt;
            set { _discount5Amt = value; OnPropertyChanged(nameof(Discount5Amt)); }
        }
        private decimal _discount5EffPrice;
        public decimal Discount5EffPrice
        {
            get => _discount5EffPrice;
            set { _discount5EffPrice = value; OnPropertyChanged(nameof(Discount5EffPrice)); }
        }

        // Total
        private decimal _total;
        public decimal Total
        {
            get => _total;
            set { _total = value; OnPropertyChanged(nameof(Total)); }
        }

        // OK Command
        public ICommand OkCommand { get; private set; }

        public FrmItemDiscountViewModel()
        {
            // Initialize values
            TitleText = "Item Price & Discount";
            Structure = "xxxxxxx";
            // This assignment already runs CalculateDiscounts once, before any discount field is
            // seeded, and each of the five DiscountNValue assignments below runs it again.
            Price = 0.00m;
            // Total starts equal to the price, and nothing in this
            // class assigns it again afterwards.
            Total = Price;
            Discount1Value = 0.00m;
            Discount2Value = 0.00m;
            Discount3Value = 0.00m;
            Discount4Value = 0.00m;
            Discount5Value = 0.00m;
            // The amounts and effective prices are written after the discount values, so the zeros
            // set here are what stand when the constructor ends.
            Discount1Amt = 0.00m;
            Discount2Amt = 0.00m;
            Discount3Amt = 0.00m;
            Discount4Amt = 0.00m;
            Discount5Amt = 0.00m;
            Discount1EffPrice = 0.00m;
            Discount2EffPrice = 0.00m;
            Discount3EffPrice = 0.00m;
            Discount4EffPrice = 0.00m;
            Discount5EffPrice = 0.00m;

            // RelayCommand hands the command parameter through as obj; OkCommandExecute does not
            // use it.
            OkCommand = new RelayCommand(OkCommandExecute);

            // Must stay after the TitleText assignment, because the top bar copies TitleText at
            // this moment.
            initializeTopMenu();
        }

        private void initializeTopMenu()
        {
            TopMenu = new System.Collections.ObjectModel.ObservableCollection<TopBarMenuMasterViewModel>()
            {
                new TopBarMenuMasterViewModel()
                {
                    // A one-time copy of the current string; later changes to this view model's
                    // TitleText do not reach the top bar.
                    TitleText = TitleText,
                    UsedForListing = false,
                    StarSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute),
                }
            };
        }

        /// <summary>
        /// Back action for the top bar. The command parameter must be a DependencyObject inside the
        /// page; anything else is ignored. If the element sits in a navigation host with back
        /// history, it navigates back. Otherwise it closes the window that holds the element, and
        /// does nothing when there is no such window.
        /// </summary>
        private void backCommandExecute(object? obj)
        {
            if (obj is DependencyObject dependencyObject)
            {
                var navigationService = System.Windows.Navigation.NavigationService.GetNavigationService(dependencyObject);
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

        /// <summary>True once OK has been chosen (the page reads it through FrmItemDiscount.IsSaved).</summary>
        public bool IsSaved { get; private set; }

        private void OkCommandExecute(object? obj)
        {
            // Looks up the main window and discards the result; OK only marks the entry as saved
            // and closes nothing.
            _ = Application.Current.MainWindow as MainWindow;
            IsSaved = true;
        }

        private void CalculateDiscounts()
        {
        }
    }
}
