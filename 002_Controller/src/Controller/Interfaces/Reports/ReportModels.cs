using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Controller.Interfaces.Reports
{
    /// <summary>
    /// Represents a display option for the UI (this is lightweight, UI-specific)
    /// </summary>
    public class DisplayOption : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Each setter raises PropertyChanged even when the value is unchanged, so bound UI can
        /// redraw needlessly.
        /// </summary>
        private string _text;
        private string _value;
        private bool _isSelected;
        private string _color;
        private List<string> _secondaryTexts;
        
        /// <summary>
        /// Raised after a field is set; handlers read the new value from the property.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public string Text
        {
            get { return _text; }
            set { _text = value; OnPropertyChanged(nameof(Text)); }
        }

        public string Value
        {
            get { return _value; }
            set { _value = value; OnPropertyChanged(nameof(Value)); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; OnPropertyChanged(nameof(IsSelected)); }
        }

        public string Color
        {
            get { return _color; }
            set { _color = value; OnPropertyChanged(nameof(Color)); }
        }

        /// <summary>
        /// Replacing the list raises PropertyChanged, but Add or Remove on the list does not
        /// notify.
        /// </summary>
        public List<string> SecondaryTexts
        {
            get { return _secondaryTexts; }
            set { _secondaryTexts = value; OnPropertyChanged(nameof(SecondaryTexts)); }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // The ?. call skips the raise when no handler is attached.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Text alignment within a column cell
    /// </summary>
    public enum ColumnAlignment
    {
        /// <summary>Align text to the left</summary>
        Left = 0,
        
        /// <summary>Center text</summary>
        Center = 1,
        
        /// <summary>Align text to the right</summary>
        Right = 2
    }

    /// <summary>
    /// Data type of a report column
    /// </summary>
    public enum ReportColumnDataType
    {
        /// <summary>
        /// Stored values 0 to 5; changing them alters any saved column settings.
        /// </summary>
        Text = 0,
        Double = 1,
        Date = 2,
        Long = 3,
        DateTime = 4,
        /// <summary>
        /// Balance sets a column apart from plain Double amounts.
        /// </summary>
        Balance = 5
    }

    /// <summary>
    /// Column definition of a report
    /// </summary>
    public class ReportColumn
    {
        /// <summary>
        /// Key identifies the column in the data; Header is only the shown text.
        /// </summary>
        public string Key { get; set; }
        public string Header { get; set; }
        /// <summary>
        /// Width is a double, in whatever unit the UI uses.
        /// </summary>
        public double Width { get; set; }
        public string Format { get; set; }
        public ColumnAlignment Alignment { get; set; }
        public ReportColumnDataType DataType { get; set; }
        public bool IsVisible { get; set; }
        public bool IsSortable { get; set; }
        /// <summary>
        /// Marks a column that gets a total.
        /// </summary>
        public bool IsTotal { get; set; }
    }

    /// <summary>
    /// Item detail row of a ledger voucher
    /// </summary>
    public class LedgerItemDetailDTO
    {
        public int VchCode { get; set; }
        public short RowNumber { get; set; }
        public int ItemCode { get; set; }
        public int UnitCode { get; set; }
        public double Qty { get; set; }
        public double Rate { get; set; }
        public double Amount { get; set; }
    }

    /// <summary>
    /// Bill reference row of a ledger voucher
    /// </summary>
    public class LedgerBillRefDTO
    {
        public int VchCode { get; set; }
        public short RowNumber { get; set; }
        /// <summary>
        /// RefType is a short code whose values are not set out in this file.
        /// </summary>
        public short RefType { get; set; }
        public string RefNo { get; set; }
        public double Amount { get; set; }
        public int MasterCode { get; set; }
    }

    /// <summary>
    /// Narration of a ledger voucher
    /// </summary>
    public class LedgerNarrationDTO
    {
        public int VchCode { get; set; }
        public string ShortNarration { get; set; }
        public string LongNarration { get; set; }
    }
}
