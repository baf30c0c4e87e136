/*
 * Holds one Pdc row for a bindable list: plain properties for bank, date, voucher, account,
 * amounts, instrument and narration, plus a selection flag.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Presentation.ViewModels
{
    public class PdcItemViewModel : INotifyPropertyChanged
    {
        private bool _isSelected;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the caller's name when none is passed, but IsSelected passes
        /// its name explicitly.
        /// </summary>
        private void onPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// Only this property raises PropertyChanged, and only on a real change; edits to the other
        /// auto-properties after binding do not reach the view.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set { if (_isSelected != value) { _isSelected = value; onPropertyChanged(nameof(IsSelected)); } }
        }

        public string BankName { get; set; }
        public DateTime? PdcDate { get; set; }
        public string Type { get; set; }
        public string VchNo { get; set; }
        public string Account { get; set; }
        public double PdcIssued { get; set; }
        public double PdcReceipt { get; set; }
        public string InstType { get; set; }
        public string InstNo { get; set; }
        public string ShortNarration { get; set; }
        public string Narration1 { get; set; }
        public string Narration2 { get; set; }
        public long VchCode { get; set; }
    }
}
