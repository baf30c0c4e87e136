using Presentation.Commands;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows;
using Presentation.Helpers;
using System.Linq;
using Controller.Printing.Barcode_Printing.Services;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Backs the barcode-from-stock screen: the material centres, items and saved label formats, and
    /// the item rows (the items in stock, each with its number of labels).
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
        private ObservableCollection<ItemModel> _itemList;
        public ObservableCollection<ItemModel> itemList
        {
            get => _itemList;
            set => SetProperty(ref _itemList, value);
        }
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

            // The copy count is held as a string; Proceed asks for a whole number of 1 or more.
            noOfCopies = "1";
            // Uses the local time at construction; the stock counts the whole of that day.
            date = DateTime.Now;

            warehouseList = new ObservableCollection<string>(Controller.Helpers.OtherServices.getMasterNamesList(Controller.Constants.MasterConstants.MC_MAST, 0) ?? new System.Collections.Generic.List<string>());

            itemsList = new ObservableCollection<string>((new BarCodeService().getItemList() ?? new System.Collections.Generic.List<Controller.Printing.DTOs.BCItemDetDTO>()).Select(i => i.Item_Name));

            formatList = new ObservableCollection<string>(new BarCodeService().getAllFormatNames() ?? new System.Collections.Generic.List<string>());

            // The rows start as the items in stock in every material centre today, each with its stock as its
            // number of labels.
            OnPrintQty();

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
        /// Bound to printQtyCommand: the rows become the items in stock at the chosen material centre
        /// (every centre when none is chosen) on the date, the chosen item only when one is chosen, each
        /// to print as many labels as it has in stock (rounded up).
        /// </summary>
        private void OnPrintQty()
        {
            var stock = new BarCodeService().getItemStockList(warehouse, item, date);
            if (stock == null)
            {
                Services.PopupService.Instance.ShowError("Not Found", "The material centre or item chosen does not exist.");
                return;
            }
            itemList = new ObservableCollection<ItemModel>(stock.Select((s, i) => new ItemModel { sn = i + 1, name = s.Item_Name, qty = (int)Math.Ceiling(s.PhyStock) }));
        }

        /// <summary>The row at index (0-based); rows are added up to it when the grid is filled past the list.</summary>
        public ItemModel rowAt(int index)
        {
            while (itemList.Count <= index) itemList.Add(new ItemModel { sn = itemList.Count + 1 });
            return itemList[index];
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
        /// Each row with an item and a quantity prints that many labels times the number of copies: the
        /// rows go to the print options of the barcode printing on the chosen format.
        /// </summary>
        private void OnProceed()
        {
            int copies = 0;
            string error = !formatList.Contains(format) ? "Select the label format to print on."
                : !int.TryParse(noOfCopies, out copies) || copies <= 0 ? "Enter the number of copies (1 or more)." : null;
            string missing = null;
            var rows = error != null ? null : new BarCodeService().getBCDataForItems(
                itemList.Where(r => r.qty > 0 && !string.IsNullOrWhiteSpace(r.name)).Select(r => (r.name, r.qty * copies)).ToList(), out missing);
            if (error == null && rows == null) error = $"Item '{missing}' not found.";
            else if (error == null && rows.Count == 0) error = "No row has an item with labels to print.";
            if (error != null)
            {
                Services.PopupService.Instance.ShowError("Print Barcode", error);
                return;
            }
            Services.NavigationService.Instance.NavigateTo(new Views.FrmRepoption(new Domain.DTOs.BCPrintRequestDTO { FormatName = format, BCDataDtoList = rows }));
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
