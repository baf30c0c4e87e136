/*
 * Holds one display row of order operation details as preformatted strings, raising change
 * notifications so a bound grid refreshes when a text column gets a different value. RefCode,
 * HasAdjustments and WarehouseCode are plain auto-properties that raise no notification, so
 * changing them after binding does not update the view.
 */
using System.ComponentModel;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Grid row for Order Operations Details. Properties set by caller.
    /// </summary>
    public class OrderOpDetGridRow : INotifyPropertyChanged
    {
        private string _sn;
        private string _refNo;
        private string _dated;
        private string _warehouse;
        private string _qty1;
        private string _qty2;
        private string _price;
        private string _amount;
        private string _dueDate;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so each setter reports itself;
        /// with no subscribers the call does nothing.
        /// </summary>
        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "") { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name)); }

        public int RefCode { get; set; }

        public bool HasAdjustments { get; set; }

        public int WarehouseCode { get; set; }

        /// <summary>
        /// String equality guards each setter: assigning "5" over "5", or null over null, raises no
        /// event.
        /// </summary>
        public string SN { get { return _sn; } set { if (_sn != value) { _sn = value; onPropertyChanged(); } } }
        public string RefNo { get { return _refNo; } set { if (_refNo != value) { _refNo = value; onPropertyChanged(); } } }
        public string Dated { get { return _dated; } set { if (_dated != value) { _dated = value; onPropertyChanged(); } } }
        public string Warehouse { get { return _warehouse; } set { if (_warehouse != value) { _warehouse = value; onPropertyChanged(); } } }
        public string Qty1 { get { return _qty1; } set { if (_qty1 != value) { _qty1 = value; onPropertyChanged(); } } }
        public string Qty2 { get { return _qty2; } set { if (_qty2 != value) { _qty2 = value; onPropertyChanged(); } } }
        public string Price { get { return _price; } set { if (_price != value) { _price = value; onPropertyChanged(); } } }
        public string Amount { get { return _amount; } set { if (_amount != value) { _amount = value; onPropertyChanged(); } } }
        public string DueDate { get { return _dueDate; } set { if (_dueDate != value) { _dueDate = value; onPropertyChanged(); } } }
    }
}
