using Presentation.Commands;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Backs the barcode-from-stock screen. The warehouse, item and format lists and the item rows
    /// are filled with fixed values in the constructor.
    /// </summary>
    public class BCPrintFromStockStatusViewModel : ViewModelBase
    {
        private string _warehouse;
        private string _item;
        private string _format;
        private DateTime _date;
        private string _noOfCopies;
        private string _titleText;

        public string warehouse
        {
            get => _warehouse;
            set => SetProperty(ref _warehouse, value);
        }

        public string item
        {
            get => _item;
            set => SetProperty(ref _item, value);
        }

        public string format
        {
            get => _format;
            set => SetProperty(ref _format, value);
        }

        public DateTime date
        {
            get => _date;
            set => SetProperty(ref _date, value);
        }

        public string noOfCopies
        {
            get => _noOfCopies;
            set => SetProperty(ref _noOfCopies, value);
        }

        public string titleText
        {
            get => _titleText;
            set => SetProperty(ref _titleText, value);
        }

        public ObservableCollection<string> warehouseList { get; set; }
        public ObservableCollection<string> itemsList { get; set; }
        public ObservableCollection<string> formatList { get; set; }
        public ObservableCollection<ItemModel> itemList { get; set; }
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public ICommand printQtyCommand { get; }
        public ICommand resetQtyCommand { get; }
        public ICommand defaultQtyCommand { get; }
        public ICommand proceedCommand { get; }

        public BCPrintFromStockStatusViewModel()
        {
            // Set before TopMenu is built, because the top bar copies titleText once. A later
            // change to titleText does not reach TopMenu.
            titleText = "Print Barcode from Current Stock";

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = titleText,
                    ShowStarButton = false,
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand((_) => { })
                }
            };

            // The copy count is held as a string with no check that it is numeric, so "abc" or
            // "-3" reaches the summary unchanged.
            noOfCopies = "1";
            // Uses the local time at construction, including the time of day. The summary shows
            // that time as well, not only the date.
            date = DateTime.Now;

            warehouseList = new ObservableCollection<string>
            {
                "Main Warehouse",
                "Secondary Warehouse",
                "Storage Warehouse",
                "Retail Store 1",
                "Retail Store 2"
            };

            itemsList = new ObservableCollection<string>
            {
                "Item A - Product 001",
                "Item B - Product 002",
                "Item C - Product 003",
                "Item D - Product 004",
                "Item E - Product 005"
            };

            formatList = new ObservableCollection<string>
            {
                "Format 1 - 40x20mm",
                "Format 2 - 50x25mm",
                "Format 3 - 60x30mm",
                "Format 4 - Custom"
            };

            // Row quantities start at 0, the same value the reset command writes.
            itemList = new ObservableCollection<ItemModel>
            {
                new ItemModel
                {
                    sn = 1,
                    name = "Sample Item 1",
                    qty = 0,
                },
                new ItemModel
                {
                    sn = 2,
                    name = "Sample Item 2",
                    qty = 0,
                },
                new ItemModel()
                {
                    sn = 3,
                    name = "Sample Item 3",
                    qty = 0,
                },
            };

            printQtyCommand = new RelayCommand(parameter =>
            {
                OnPrintQty();
            });

            resetQtyCommand = new RelayCommand(parameter =>
            {
                OnResetQty();
            });

            defaultQtyCommand = new RelayCommand(parameter =>
            {
                OnDefaultQty();

            });

            proceedCommand = new RelayCommand(parameter =>
            {
                OnProceed();

            });
        }

        /// <summary>
        /// Bound to printQtyCommand. It is empty, so invoking the command has no effect.
        /// </summary>
        private void OnPrintQty()
        {
        }


        /// <summary>
        /// Sets every row to 0. Because qty raises a change through SetProperty, bound cells update
        /// without the collection being replaced. An empty itemList does nothing.
        /// </summary>
        private void OnResetQty()
        {
            foreach (var item in itemList)
            {
                item.qty = 0;
            }
        }

        /// <summary>
        /// Sets every row to 1, with the same change notification as the reset.
        /// </summary>
        private void OnDefaultQty()
        {
            foreach (var item in itemList)
            {
                item.qty = 1;
            }
        }

        /// <summary>
        /// Shows only the header choices. Per-row quantities are not included. Selections that were
        /// never made appear as blank text, because a null string interpolates as empty.
        /// </summary>
        private void OnProceed()
        {
            MessageBox.Show(
                $"Proceeding with:\nWarehouse: {warehouse}\nItem: {item}\nFormat: {format}\nDate: {date}\nCopies: {noOfCopies}",
                "Proceed", MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }

    /// <summary>
    /// One row of the quantity grid. sn is assigned by hand and is not checked for uniqueness.
    /// </summary>
    public class ItemModel : ViewModelBase
    {
        private int _sn;
        public int sn
        {
            get => _sn;
            set => SetProperty(ref _sn, value);
        }

        private string _name;
        public string name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }
        private int _qty;
        public int qty
        {
            get => _qty;
            set => SetProperty(ref _qty, value);
        }
    }
}
