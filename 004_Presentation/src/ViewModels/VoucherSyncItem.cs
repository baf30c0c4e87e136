using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Presentation.ViewModels
{
    /// <summary>
    /// One synchronisable voucher type together with its "all series /
    /// selected series" sub-configuration.
    /// </summary>
    public class VoucherSyncItem : INotifyPropertyChanged
    {
        public string Name { get; set; }
        public int VchType { get; set; }

        private bool _isChecked;
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                OnPropertyChanged();
                // Unchecking reverts to the default all-series mode,
                // discarding any selection made while it was checked.
                if (!value)
                {
                    // Set before SeriesMode so the reset holds even if SeriesMode already reads
                    // "All Series" and so does not clear it again.
                    SelectedSeriesCodes = new List<long>();
                    SeriesMode = "All Series";
                }
            }
        }

        /// <summary>
        /// Must match SeriesOptions[0] exactly, since the setter compares by string equality; any
        /// other spelling keeps the selection.
        /// </summary>
        private string _seriesMode = "All Series";

        /// <summary>
        /// "All Series" or "Selected Series". Selecting All discards any
        /// prior selection.
        /// </summary>
        public string SeriesMode
        {
            get { return _seriesMode; }
            set
            {
                _seriesMode = value;
                OnPropertyChanged();
                // Only the exact "All Series" text clears the codes; "Selected Series" keeps
                // whatever codes are already there.
                if (value == "All Series")
                {
                    SelectedSeriesCodes = new List<long>();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// A new list is assigned rather than cleared, so a caller holding the old list reference
        /// still sees the old codes.
        /// </summary>
        public List<long> SelectedSeriesCodes { get; set; } = new List<long>();

        /// <summary>
        /// The two series options, in fixed order.
        /// </summary>
        public List<string> SeriesOptions { get; } = new List<string>
        {
            "All Series",
            "Selected Series"
        };
    }
}
