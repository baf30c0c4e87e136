/*
 * Holds one Barcode Printing grid row, with every data column as a string plus a selection flag.
 * Each setter raises PropertyChanged only when the new value differs from the stored one.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Presentation.ViewModels.Barcode_Printing
{
    // Observable model for one row of the Barcode Printing grid (selection, item,
    // QTY, batch and parameter columns). Raises INotifyPropertyChanged so the grid
    // UI can two-way bind cells and IsSelected.
    public class BCGridItem : INotifyPropertyChanged
    {
        // raise() notifies the grid UI a column value changed (no-op
        // when the handler is null).
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the calling property's name, so each setter raises its own
        /// name without passing it.
        /// </summary>
        private void raise([CallerMemberName] string name = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        // Whether the row is selected in the grid. Default false.
        private bool _isSelected;
        /// <summary>
        /// Because of the equality check, assigning the same value again raises no event, which
        /// avoids redundant refreshes and back-and-forth updates through two-way bindings.
        /// </summary>
        public bool IsSelected { get => _isSelected; set { if (_isSelected != value) { _isSelected = value; raise(); } } }

        private string _sNo;
        /// <summary>
        /// Quantity and MRP columns are strings too, so nothing here parses or validates numbers.
        /// String inequality compares content, so switching between null and empty still raises an
        /// event.
        /// </summary>
        public string SNo { get => _sNo; set { if (_sNo != value) { _sNo = value; raise(); } } }
        private string _itemName;
        public string ItemName { get => _itemName; set { if (_itemName != value) { _itemName = value; raise(); } } }
        private string _qty;
        public string Qty { get => _qty; set { if (_qty != value) { _qty = value; raise(); } } }

        private string _batchNo;
        public string BatchNo { get => _batchNo; set { if (_batchNo != value) { _batchNo = value; raise(); } } }
        private string _batchQty;
        public string BatchQty { get => _batchQty; set { if (_batchQty != value) { _batchQty = value; raise(); } } }
        private string _batchMRP;
        public string BatchMRP { get => _batchMRP; set { if (_batchMRP != value) { _batchMRP = value; raise(); } } }
        private string _serialNo;
        public string SerialNo { get => _serialNo; set { if (_serialNo != value) { _serialNo = value; raise(); } } }
        private string _defaultQty;
        public string DefaultQty { get => _defaultQty; set { if (_defaultQty != value) { _defaultQty = value; raise(); } } }
        private string _srNoMRP;
        public string SrNoMRP { get => _srNoMRP; set { if (_srNoMRP != value) { _srNoMRP = value; raise(); } } }

        private string _param1;
        /// <summary>
        /// The five ParamN properties follow the same change-check pattern and have no link to each
        /// other or to ParameterQty.
        /// </summary>
        public string Param1 { get => _param1; set { if (_param1 != value) { _param1 = value; raise(); } } }
        private string _param2;
        public string Param2 { get => _param2; set { if (_param2 != value) { _param2 = value; raise(); } } }
        private string _param3;
        public string Param3 { get => _param3; set { if (_param3 != value) { _param3 = value; raise(); } } }
        private string _param4;
        public string Param4 { get => _param4; set { if (_param4 != value) { _param4 = value; raise(); } } }
        private string _param5;
        public string Param5 { get => _param5; set { if (_param5 != value) { _param5 = value; raise(); } } }
        private string _parameterQty;
        public string ParameterQty { get => _parameterQty; set { if (_parameterQty != value) { _parameterQty = value; raise(); } } }
        private string _paramMRP;
        public string ParamMRP { get => _paramMRP; set { if (_paramMRP != value) { _paramMRP = value; raise(); } } }
        private string _barCodeNo;
        public string BarCodeNo { get => _barCodeNo; set { if (_barCodeNo != value) { _barCodeNo = value; raise(); } } }
    }
}
