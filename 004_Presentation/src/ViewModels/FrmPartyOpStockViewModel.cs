/*
 * Models an editable grid of opening-stock rows for one party and keeps running totals of quantity
 * and amount. Each PartyOpStockItem raises PropertyChanged from every setter, and the view model
 * subscribes to each row so that edits to QtyMainUnit or Amount recompute TotalQty and TotalAmount
 * over all rows. The handler is attached only in initializeDefaults and AddNewRow, so rows must be
 * created through one of those. Save recomputes the totals and then accepts only if some row has a
 * non-blank item name with a positive quantity or amount.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    /// <summary>
    /// One grid row. Every setter raises PropertyChanged even when the new value equals the old
    /// one, so the parent recalculates on each assignment to QtyMainUnit or Amount.
    /// </summary>
    public class PartyOpStockItem : INotifyPropertyChanged
    {
        private int _sn;
        private string _item;
        private decimal _qtyMainUnit;
        private decimal _amount;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills name with the calling property's name, so each setter reports
        /// itself without a string literal.
        /// </summary>
        private void onPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public int SN
        {
            get => _sn;
            set { _sn = value; onPropertyChanged(); }
        }

        public string Item
        {
            get => _item;
            set { _item = value; onPropertyChanged(); }
        }

        public decimal QtyMainUnit
        {
            get => _qtyMainUnit;
            set { _qtyMainUnit = value; onPropertyChanged(); }
        }

        public decimal Amount
        {
            get => _amount;
            set { _amount = value; onPropertyChanged(); }
        }
    }

    public class FrmPartyOpStockViewModel : INotifyPropertyChanged
    {
        private string _partyName;
        private ObservableCollection<PartyOpStockItem> _items;
        private decimal _totalQty;
        private decimal _totalAmount;

        public event PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Built once in initializeTopMenu and carries the title, back command and icons for the
        /// top bar.
        /// </summary>
        public TopBarMenuMasterViewModel TopMenu { get; set; }
        public string PartyName
        {
            get => _partyName;
            set { _partyName = value; onPropertyChanged(); }
        }

        /// <summary>
        /// Assigning a new collection through this setter does not subscribe its rows, so their
        /// edits would not update the totals; add rows through AddNewRow.
        /// </summary>
        public ObservableCollection<PartyOpStockItem> Items
        {
            get => _items;
            set { _items = value; onPropertyChanged(); }
        }

        public decimal TotalQty
        {
            get => _totalQty;
            set { _totalQty = value; onPropertyChanged(); }
        }

        public decimal TotalAmount
        {
            get => _totalAmount;
            set { _totalAmount = value; onPropertyChanged(); }
        }

        public ICommand SaveCommand { get; set; }

        public FrmPartyOpStockViewModel()
        {
            initializeTopMenu();
            initializeCommands();
            initializeDefaults();
        }

        private void initializeTopMenu()
        {
            TopMenu = new TopBarMenuMasterViewModel();
            TopMenu.TitleText = "Material Receivable from Parties";
            TopMenu.BackCommand = new RelayCommand(_ => onBackCommand(), null);
            TopMenu.BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png");
            TopMenu.StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png");
            TopMenu.SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png");
        }

        private void onBackCommand()
        {
            
        }

        private void initializeCommands()
        {
            SaveCommand = new RelayCommand(save);
        }

        private void initializeDefaults()
        {
            // Example party
            PartyName = "XXXXXXXXXX";

            TotalQty = 0.00m;
            TotalAmount = 0.00m;

            // The four blank rows get their values from the initializers before any handler is
            // attached, so no recalculation runs here and the totals keep the zeros set just
            // above.
            Items = new ObservableCollection<PartyOpStockItem>
            {
                new PartyOpStockItem { SN = 1, Item = "", QtyMainUnit = 0, Amount = 0 },
                new PartyOpStockItem { SN = 2, Item = "", QtyMainUnit = 0, Amount = 0 },
                new PartyOpStockItem { SN = 3, Item = "", QtyMainUnit = 0, Amount = 0 },
                new PartyOpStockItem { SN = 4, Item = "", QtyMainUnit = 0, Amount = 0 },
            };

            foreach (var item in Items)
            {
                item.PropertyChanged += Item_PropertyChanged;
            }
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to SN or Item are ignored because neither contributes to a total.
            if (e.PropertyName == nameof(PartyOpStockItem.QtyMainUnit) ||
                e.PropertyName == nameof(PartyOpStockItem.Amount))
            {
                calculateTotals();
            }
        }

        /// <summary>
        /// Re-sums every row rather than adjusting incrementally, and rows with a blank name are
        /// included. For example, quantities 2 and 3.5 plus two zero rows give TotalQty 5.5.
        /// </summary>
        private void calculateTotals()
        {
            TotalQty = Items.Sum(x => x.QtyMainUnit);
            TotalAmount = Items.Sum(x => x.Amount);
        }

        private void save(object obj)
        {
           // Recomputed first so the totals shown match the rows at the moment of saving.
           calculateTotals();

            // A row counts only with a non-blank name and a positive quantity or amount. A row
            // with item "" and quantity 5 does not count, and neither does a named row with
            // quantity -2 and amount 0.
            if (!Items.Any(x => !string.IsNullOrWhiteSpace(x.Item) &&
                     (x.QtyMainUnit > 0 || x.Amount > 0)))
            {
                MessageBox.Show(
                    "Please enter at least one item with quantity or amount.",
                    "Validation",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);

                return;
            }

            MessageBox.Show("Party Opening Stock saved successfully!",
                            "Success",
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);
        }

        public void AddNewRow()
        {
            // Uses the highest SN plus one rather than the row count, so numbers never repeat
            // after gaps. For example, SNs 1, 2 and 4 give 5, and an empty list gives 1.
            var newSn = Items.Count > 0 ? Items.Max(x => x.SN) + 1 : 1;

            var newItem = new PartyOpStockItem
            {
                SN = newSn,
                Item = "",
                QtyMainUnit = 0,
                Amount = 0
            };

            // Subscribed before Add so the row is already wired when the grid shows it.
            newItem.PropertyChanged += Item_PropertyChanged;
            Items.Add(newItem);
        }
    }
}
