using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Controller.Constants;
using Controller.Helpers;
using Controller.Printing.Barcode_Printing.Services;
using Controller.Printing.DTOs;
using Domain.DTOs;
using Presentation.Commands;

namespace Presentation.ViewModels.Barcode_Printing
{
    /// <summary>
    /// The barcode grid: one row per label line with the number of labels to print. Three flows: label rows
    /// already built (printing from vouchers), the item master with a pre-selection (master mode, choosing items
    /// for a report option section), or one voucher whose format and unit are picked here.
    /// </summary>
    public class FrmBCGridViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>The grid is done (saved or quit).</summary>
        public event EventHandler CloseRequested;
        /// <summary>The column list changed (another format picked in the voucher flow).</summary>
        public event EventHandler ColumnsRebuildRequested;

        private void onPropertyChanged([CallerMemberName] string name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        private List<BCDataDTO> _bcData;
        private readonly List<BCItemDetDTO> _itemDet;
        private readonly long _vchCode;
        private int _barcodeType;
        private string _formatName;

        public ObservableCollection<BCGridItem> Items { get; } = new ObservableCollection<BCGridItem>();
        public ObservableCollection<BCGridColumnDef> Columns { get; } = new ObservableCollection<BCGridColumnDef>();
        public ObservableCollection<string> BCFormatList { get; } = new ObservableCollection<string>();
        public ObservableCollection<string> BCUnitList { get; } = new ObservableCollection<string>();

        /// <summary>Choosing items from the item master (no printing from here).</summary>
        public bool MasterMode { get; }
        /// <summary>Opened for one voucher: format and unit are picked on this screen.</summary>
        public bool IsVchCodeFlow { get; }
        public bool EntryDone { get; private set; }
        /// <summary>What the report option screen prints, set on save outside master mode.</summary>
        public BCPrintRequestDTO BCPrintRequest { get; private set; }
        /// <summary>The items picked with their label quantities, set on save in master mode.</summary>
        public List<BCItemDetDTO> ModifiedItemDet { get; private set; }

        public ICommand SaveCommand { get; }
        public ICommand QuitCommand { get; }

        private bool _selectQtyForAll;
        /// <summary>One label quantity (QtyForAll) for every row; the quantity cells are then read-only.</summary>
        public bool SelectQtyForAll
        {
            get => _selectQtyForAll;
            set { if (_selectQtyForAll == value) return; _selectQtyForAll = value; onPropertyChanged(); applyQtyForAll(); }
        }

        private string _qtyForAll = "1";
        public string QtyForAll
        {
            get => _qtyForAll;
            set { _qtyForAll = value; onPropertyChanged(); applyQtyForAll(); }
        }

        private string _searchText;
        public string SearchText
        {
            get => _searchText;
            set { _searchText = value; onPropertyChanged(); }
        }

        private string _selectedBCFormat;
        public string SelectedBCFormat
        {
            get => _selectedBCFormat;
            set { if (_selectedBCFormat == value) return; _selectedBCFormat = value; onPropertyChanged(); if (IsVchCodeFlow) loadVoucherRows(); }
        }

        private string _selectedBCUnit = "Main Unit";
        public string SelectedBCUnit
        {
            get => _selectedBCUnit;
            set { if (_selectedBCUnit == value) return; _selectedBCUnit = value; onPropertyChanged(); if (IsVchCodeFlow) loadVoucherRows(); }
        }

        /// <summary>Label rows already built (from vouchers) for the format.</summary>
        public FrmBCGridViewModel(List<BCDataDTO> bcData, int barcodeType, string formatName)
            : this()
        {
            _bcData = bcData ?? new List<BCDataDTO>();
            _barcodeType = barcodeType;
            _formatName = formatName ?? "";
            buildColumns();
            fillFromData();
        }

        /// <summary>The item master, with the items picked before ticked and their quantities.</summary>
        public FrmBCGridViewModel(List<BCItemDetDTO> itemDet, int barcodeType, List<BCItemDetDTO> preSelected)
            : this()
        {
            MasterMode = true;
            _itemDet = itemDet ?? new List<BCItemDetDTO>();
            _barcodeType = barcodeType;
            buildColumns();
            int sn = 0;
            foreach (var item in _itemDet)
            {
                var picked = preSelected?.FirstOrDefault(p => p != null && p.Item_ID == item.Item_ID);
                Items.Add(new BCGridItem
                {
                    SNo = (++sn).ToString(),
                    ItemName = item.Item_Name,
                    BarCodeNo = item.BarCode,
                    IsSelected = picked != null,
                    Qty = (picked != null && picked.barcodeQty > 0 ? picked.barcodeQty : 1).ToString(CultureInfo.InvariantCulture)
                });
            }
        }

        /// <summary>One voucher: formats and units are listed, the rows follow the picked format and unit.</summary>
        public FrmBCGridViewModel(int vchCode)
            : this()
        {
            IsVchCodeFlow = true;
            _vchCode = vchCode;
            var svc = new BarCodeService();
            foreach (string f in svc.getAllFormatNames() ?? new List<string>()) BCFormatList.Add(f);
            BCUnitList.Add("Main Unit");
            if (CompSettings.AlternateUnit) BCUnitList.Add("Alt. Unit");
            BCUnitList.Add("Tran. Unit");
            _barcodeType = 1;
            buildColumns();
            _selectedBCFormat = BCFormatList.FirstOrDefault();
            loadVoucherRows();
        }

        private FrmBCGridViewModel()
        {
            SaveCommand = new RelayCommand(_ => save());
            QuitCommand = new RelayCommand(_ => quit());
        }

        /// <summary>The first row whose item name starts with the text (else contains it), case ignored; null when none.</summary>
        public BCGridItem findFirstItemNameMatch(string text)
        {
            string t = (text ?? "").Trim();
            if (t.Length == 0) return null;
            return Items.FirstOrDefault(i => (i.ItemName ?? "").StartsWith(t, StringComparison.OrdinalIgnoreCase))
                ?? Items.FirstOrDefault(i => (i.ItemName ?? "").IndexOf(t, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        // Columns by the format's barcode type: 2/5 batches, 3/6 serial numbers, 4/7/8 parameters.
        private void buildColumns()
        {
            Columns.Clear();
            Columns.Add(new BCGridColumnDef { Header = "S.No.", BindingPath = nameof(BCGridItem.SNo), Width = "50" });
            Columns.Add(new BCGridColumnDef { Header = "Item Name", BindingPath = nameof(BCGridItem.ItemName), Width = "*" });
            Columns.Add(new BCGridColumnDef { Header = "No. of Labels", BindingPath = nameof(BCGridItem.Qty), Width = "100", IsEditable = true });
            switch (_barcodeType)
            {
                case 2:
                case 5:
                    Columns.Add(new BCGridColumnDef { Header = "Batch No.", BindingPath = nameof(BCGridItem.BatchNo), Width = "120" });
                    Columns.Add(new BCGridColumnDef { Header = "MRP", BindingPath = nameof(BCGridItem.BatchMRP), Width = "90" });
                    break;
                case 3:
                case 6:
                    Columns.Add(new BCGridColumnDef { Header = "Serial No.", BindingPath = nameof(BCGridItem.SerialNo), Width = "140" });
                    break;
                case 4:
                case 7:
                case 8:
                    Columns.Add(new BCGridColumnDef { Header = "Parameter 1", BindingPath = nameof(BCGridItem.Param1), Width = "100" });
                    Columns.Add(new BCGridColumnDef { Header = "Parameter 2", BindingPath = nameof(BCGridItem.Param2), Width = "100" });
                    Columns.Add(new BCGridColumnDef { Header = "Parameter 3", BindingPath = nameof(BCGridItem.Param3), Width = "100" });
                    break;
            }
            Columns.Add(new BCGridColumnDef { Header = "Barcode", BindingPath = nameof(BCGridItem.BarCodeNo), Width = "140" });
        }

        private void fillFromData()
        {
            Items.Clear();
            int sn = 0;
            foreach (var d in _bcData)
            {
                Items.Add(new BCGridItem
                {
                    SNo = (++sn).ToString(),
                    ItemName = d.ItemName,
                    Qty = Math.Max(d.barcodeQty, 0).ToString(CultureInfo.InvariantCulture),
                    BatchNo = d.BatchNo,
                    BatchMRP = d.MRP != 0 ? d.MRP.ToString(CultureInfo.InvariantCulture) : "",
                    SerialNo = d.CartoonRangeSerialNos?.Count > 0 ? Convert.ToString(d.CartoonRangeSerialNos[0]) : "",
                    Param1 = d.ParamValue1?.FirstOrDefault(),
                    Param2 = d.ParamValue2?.FirstOrDefault(),
                    Param3 = d.ParamValue3?.FirstOrDefault(),
                    BarCodeNo = d.BarCode
                });
            }
            applyQtyForAll();
        }

        private static int unitToIUT(string unitName)
        {
            switch (unitName)
            {
                case "Alt. Unit": return 1;
                case "Tran. Unit": return 3;
                default: return 0;
            }
        }

        // Voucher flow: the format's barcode type decides the columns; the rows are the voucher's items.
        private void loadVoucherRows()
        {
            try
            {
                var svc = new BarCodeService();
                _formatName = SelectedBCFormat ?? "";
                int type = string.IsNullOrWhiteSpace(_formatName) ? 1 : (svc.loadFormat(_formatName)?.PaperConfig?.BarcodeType ?? 1);
                if (type <= 0) type = 1;
                if (type != _barcodeType || Columns.Count == 0)
                {
                    _barcodeType = type;
                    buildColumns();
                    ColumnsRebuildRequested?.Invoke(this, EventArgs.Empty);
                }
                _bcData = svc.getBCPrintDataForVch(new List<int> { (int)_vchCode }, new BCVchReqDTO { allItems = true }, unitToIUT(SelectedBCUnit));
                fillFromData();
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("FrmBCGridViewModel.loadVoucherRows", "error : " + ex.Message, ex);
            }
        }

        private void applyQtyForAll()
        {
            if (!SelectQtyForAll) return;
            foreach (var row in Items) row.Qty = QtyForAll;
        }

        private static int labels(string qty) => int.TryParse((qty ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int n) && n > 0 ? n : 0;

        private void save()
        {
            if (MasterMode)
            {
                ModifiedItemDet = new List<BCItemDetDTO>();
                for (int i = 0; i < Items.Count && i < _itemDet.Count; i++)
                {
                    if (!Items[i].IsSelected) continue;
                    _itemDet[i].barcodeQty = Math.Max(labels(Items[i].Qty), 1);
                    ModifiedItemDet.Add(_itemDet[i]);
                }
                BCPrintRequest = new BCPrintRequestDTO { ItemList = ModifiedItemDet };
            }
            else
            {
                var rows = new List<BCDataDTO>();
                for (int i = 0; i < Items.Count && i < _bcData.Count; i++)
                {
                    int n = labels(Items[i].Qty);
                    if (n == 0) continue;
                    _bcData[i].barcodeQty = n;
                    rows.Add(_bcData[i]);
                }
                if (rows.Count == 0)
                {
                    System.Windows.MessageBox.Show("Specify the number of labels for at least one item.", "No Labels", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    return;
                }
                BCPrintRequest = new BCPrintRequestDTO { BCDataDtoList = rows, FormatName = _formatName };
            }
            EntryDone = true;
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private void quit()
        {
            EntryDone = false;
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
