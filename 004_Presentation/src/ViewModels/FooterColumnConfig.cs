using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Configuration for footer total columns
    /// </summary>
    public class FooterColumnConfig : INotifyPropertyChanged
    {
        /// <summary>
        /// Only ShowTotal and TotalValue raise change notifications; the layout fields below are
        /// meant to be set before the footer is shown.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private bool _showTotal;
        public bool ShowTotal
        {
            get => _showTotal;
            set
            {
                _showTotal = value;
                onPropertyChanged();
            }
        }

        private decimal _totalValue;
        /// <summary>
        /// Decimal keeps summed money totals exact, where double could leave rounding residue such
        /// as 0.30000000000000004.
        /// </summary>
        public decimal TotalValue
        {
            get => _totalValue;
            set
            {
                _totalValue = value;
                onPropertyChanged();
            }
        }

        public int ColumnIndex { get; set; }
        public double Width { get; set; }
        /// <summary>
        /// When true, Width is read as a star proportion of the remaining space instead of a fixed
        /// size.
        /// </summary>
        public bool IsStar { get; set; }

        /// <summary>
        /// gets or sets the name of the property
        /// that contains the value we want to display.
        /// </summary>
        public string PropertyName { get; set; }
    }
}
