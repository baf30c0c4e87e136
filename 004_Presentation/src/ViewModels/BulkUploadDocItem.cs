/*
 * Holds one row of the bulk upload list: display text for date, type, number, series, party and
 * status, plus numeric voucher codes read back from the repository. Only IsSelected raises
 * PropertyChanged, so a bound view sees check-box changes made in code but not later changes to
 * Status.
 */
using System.ComponentModel;

namespace Presentation.ViewModels
{
    public class BulkUploadDocItem : INotifyPropertyChanged
    {
        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }

        public string Date { get; set; }

        public string VchType { get; set; }

        public string VchNo { get; set; }

        public string Series { get; set; }

        public string Party { get; set; }

        public string Status { get; set; }

        public long VchCode { get; set; }

        public long VchSeriesCode { get; set; }

        public int VchTypeCode { get; set; }

        public long MasterCode1 { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
