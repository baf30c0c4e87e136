using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Printing.Barcode_Printing.Services;
using Controller.Services;
using Presentation.Commands;
using Presentation.Controls;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
    /// <summary>
    /// View model of a new physical stock count: its header, the counted items of the grid (Rows) and the
    /// commands that move, load, merge and save them; the save goes through InvoiceService as a physical
    /// stock voucher (type 61).
    /// </summary>
    public partial class CreatePhysicalStockViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        private string _titleText;
        private string _vchNo;
        private string _vchDate;
        private bool _inputSubDetails;
        private string _selectedSub;
        private bool _postStockJV;
        private string _selectedSeries;
        private string _selectedWarehouse;
        private string _narration;
        private bool _scanEnabled;
        private string _selectedBasis;
        private bool _multiCopyPaste;
        private int _mode;

        /// <summary>
        /// Raised by the top bar's back arrow, so the host decides how to close the screen.
        /// </summary>
        public event EventHandler RequestClose;

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public ObservableCollection<string> SubList { get; set; }
        public ObservableCollection<string> SeriesList { get; set; }
        public ObservableCollection<string> WarehouseList { get; set; }
        public ObservableCollection<string> BasisList { get; set; }

        public string TitleText
        {
            get => _titleText;
            set { _titleText = value; OnPropertyChanged(nameof(TitleText)); }
        }

        public string VchNo
        {
            get => _vchNo;
            set { _vchNo = value; OnPropertyChanged(nameof(VchNo)); }
        }

        public string VchDate
        {
            get => _vchDate;
            set { _vchDate = value; OnPropertyChanged(nameof(VchDate)); }
        }

        public bool InputSubDetails
        {
            get => _inputSubDetails;
            set { _inputSubDetails = value; OnPropertyChanged(nameof(InputSubDetails)); }
        }

        public string SelectedSub
        {
            get => _selectedSub;
            set { _selectedSub = value; OnPropertyChanged(nameof(SelectedSub)); }
        }

        public bool PostStockJV
        {
            get => _postStockJV;
            set { _postStockJV = value; OnPropertyChanged(nameof(PostStockJV)); }
        }

        public string SelectedSeries
        {
            get => _selectedSeries;
            set { _selectedSeries = value; OnPropertyChanged(nameof(SelectedSeries)); }
        }

        public string SelectedWarehouse
        {
            get => _selectedWarehouse;
            set { _selectedWarehouse = value; OnPropertyChanged(nameof(SelectedWarehouse)); }
        }

        public string Narration
        {
            get => _narration;
            set { _narration = value; OnPropertyChanged(nameof(Narration)); }
        }

        public bool ScanEnabled
        {
            get => _scanEnabled;
            set { _scanEnabled = value; OnPropertyChanged(nameof(ScanEnabled)); }
        }

        public string SelectedBasis
        {
            get => _selectedBasis;
            set { _selectedBasis = value; OnPropertyChanged(nameof(SelectedBasis)); }
        }

        public bool MultiCopyPaste
        {
            get => _multiCopyPaste;
            set { _multiCopyPaste = value; OnPropertyChanged(nameof(MultiCopyPaste)); }
        }

        public ICommand MoveDownCommand { get; }
        public ICommand MoveUpCommand { get; }
        public ICommand LoadItemCommand { get; }
        public ICommand MergeCommand { get; }
        public ICommand SaveCommand { get; }

        public CreatePhysicalStockViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Create Physical Stock",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBackCommand)
                }
            };

            // The four options start switched on; the text fields and selections start null.
            PostStockJV = true;
            InputSubDetails = true;
            ScanEnabled = true;
            MultiCopyPaste = true;

            // The material centres and the physical stock series; no item is preselected, so each
            // Selected property stays null until the user picks one.
            SubList = new ObservableCollection<string>(OtherServices.getMasterNamesList(MasterConstants.MC_MAST, 0));
            SeriesList = new ObservableCollection<string>(new InvoiceService().GetSeriesList(VoucherConstants.PHYSICAL_STOCK) ?? new List<string>());
            WarehouseList = new ObservableCollection<string> {"Main Warehouse", "Secondary Warehouse"};
            BasisList = new ObservableCollection<string> {"FIFO", "LIFO", "Average"};

            MoveDownCommand = new RelayCommand(_ => moveRow(1));
            MoveUpCommand = new RelayCommand(_ => moveRow(-1));
            LoadItemCommand = new RelayCommand(_ => loadItems());
            MergeCommand = new RelayCommand(_ => mergeRows());
            SaveCommand = new RelayCommand(_ => save());
        }

        /// <summary>A row of the item grid: the item, the stock counted and the stock in the books, in the main and alternate unit.</summary>
        public class PhysicalStockRow
        {
            public string ItemName { get; set; }
            public double PhysicalMain { get; set; }
            public double PhysicalAlt { get; set; }
            public double BookMain { get; set; }
            public double BookAlt { get; set; }
            public double DiffMain => PhysicalMain - BookMain;
            public double DiffAlt => PhysicalAlt - BookAlt;
        }

        /// <summary>The grid's rows, in grid order.</summary>
        public ObservableCollection<PhysicalStockRow> Rows { get; } = new ObservableCollection<PhysicalStockRow>();

        /// <summary>The grid row (0-based) the cursor is on, which Move Up and Move Down move.</summary>
        public int CurrentRow { get; set; }

        /// <summary>Raised when the rows changed here (moved, loaded, merged, saved), so the grid shows them again.</summary>
        public event EventHandler RowsChanged;

        private DateTime vchDate => CommonFnc.str2Date(VchDate);

        /// <summary>
        /// Takes a cell typed in the grid (row 0-based; column 1 the item, 2 and 3 the stock counted in the main
        /// and alternate unit); an item brings its book stock at the material centre on the voucher date.
        /// </summary>
        public void setCell(int row, int col, string text)
        {
            while (Rows.Count <= row) Rows.Add(new PhysicalStockRow());
            var r = Rows[row];
            double.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out double qty);
            if (col == 1)
            {
                r.ItemName = (text ?? "").Trim();
                setBookStock(r, string.IsNullOrEmpty(r.ItemName) ? 0 : new BarCodeService().getItemStockList(SelectedSub, r.ItemName, vchDate)?.FirstOrDefault()?.PhyStock ?? 0);
            }
            else if (col == 2) r.PhysicalMain = qty;
            else if (col == 3) r.PhysicalAlt = qty;
        }

        private static void setBookStock(PhysicalStockRow r, double main)
        {
            var item = string.IsNullOrEmpty(r.ItemName) ? null : new ItemService().getItemByName(r.ItemName);
            r.BookMain = main;
            r.BookAlt = item != null && item.AltUnitReq && !CommonFnc.IfZero(item.ConFactor) ? Math.Round(main / item.ConFactor, CompSettings.QtyDecimal) : 0;
        }

        private void moveRow(int by)
        {
            int to = CurrentRow + by;
            if (CurrentRow < 0 || CurrentRow >= Rows.Count || to < 0 || to >= Rows.Count) return;
            Rows.Move(CurrentRow, to);
            CurrentRow = to;
            RowsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Adds a row for each item in stock at the material centre on the voucher date that the grid lacks, with its book stock.</summary>
        private void loadItems()
        {
            var named = Rows.Where(r => !string.IsNullOrWhiteSpace(r.ItemName)).ToList();
            foreach (var s in new BarCodeService().getItemStockList(SelectedSub, null, vchDate) ?? new List<Controller.Printing.DTOs.BCItemDetDTO>())
                if (!named.Any(r => string.Equals(r.ItemName, s.Item_Name, StringComparison.OrdinalIgnoreCase)))
                {
                    var row = new PhysicalStockRow { ItemName = s.Item_Name };
                    setBookStock(row, s.PhyStock);
                    named.Add(row);
                }
            setRows(named);
        }

        /// <summary>Rows of the same item become one, the stock counted in them added up.</summary>
        private void mergeRows()
        {
            var merged = new List<PhysicalStockRow>();
            foreach (var r in Rows.Where(r => !string.IsNullOrWhiteSpace(r.ItemName)))
            {
                var into = merged.FirstOrDefault(m => string.Equals(m.ItemName, r.ItemName, StringComparison.OrdinalIgnoreCase));
                if (into == null) merged.Add(r);
                else { into.PhysicalMain += r.PhysicalMain; into.PhysicalAlt += r.PhysicalAlt; }
            }
            setRows(merged);
        }

        private void setRows(IEnumerable<PhysicalStockRow> rows)
        {
            var list = rows.ToList();
            Rows.Clear();
            foreach (var r in list) Rows.Add(r);
            RowsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Saves the count as a physical stock voucher through InvoiceService: the series, number, date, material
        /// centre and narration, and a line for each counted item with the stock found; then the grid is emptied
        /// for the next count.
        /// </summary>
        private void save()
        {
            if (vchDate == DateTime.MinValue)
            {
                PopupService.Instance.ShowError("Invalid Data !", "Invalid Date.");
                return;
            }
            var dto = new InvoiceDTO
            {
                VchType = VoucherConstants.PHYSICAL_STOCK, VchSeriesName = SelectedSeries, VchNo = VchNo, Date = vchDate, ConMCName = SelectedSub,
                VchOtherInfoDetails = new VchOtherInfoDTO { Narration1 = Narration }
            };
            int srNo = 0;
            foreach (var r in Rows.Where(r => !string.IsNullOrWhiteSpace(r.ItemName)))
                dto.ItemEntries.Add(new ItemDetail { SrNo = ++srNo, ItemName = r.ItemName, Qty = r.PhysicalMain, QtyMainUnit = r.PhysicalMain, QtyAltUnit = r.PhysicalAlt, ItemMCName = SelectedSub });
            string err = srNo == 0 ? "No item entered." : "";
            long code = 0;
            if (srNo == 0 || !new InvoiceService().createInvoice(dto, ref err, false, 0, ref code))
            {
                PopupService.Instance.ShowError("Can't Save!", err);
                return;
            }
            VchNo = "";
            Narration = "";
            setRows(new PhysicalStockRow[0]);
            PopupService.Instance.ShowSuccess("Saved", "Physical stock voucher saved.");
        }

        /// <summary>
        /// Back closes through the host via RequestClose, not through the navigation service used
        /// by other screens.
        /// </summary>
        private void executeBackCommand(object obj)
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
