/*
 * Holds data for a status table: each row has a report name, its index and an observable
 * collection of cells, and each cell is addressed by month and report index. Cells raise
 * PropertyChanged whenever their status text, date text or colour is assigned, so bound controls
 * refresh as values are filled in.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Media;

namespace Presentation.ViewModels
{
    public class GSTRStatusRow
    {
        public string ReportName { get; set; }
        public int ReportIndex { get; set; }
        /// <summary>
        /// Starts as an empty collection so cells can be added straight away, and adds and removals
        /// notify bindings through ObservableCollection.
        /// </summary>
        public ObservableCollection<GSTRStatusCell> Cells { get; set; } = new ObservableCollection<GSTRStatusCell>();
    }

    public class GSTRStatusCell : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public int MonthIndex { get; set; }
        public int ReportIndex { get; set; }

        private string _statusText = "";
        public string StatusText
        {
            get => _statusText;
            set
            {
                _statusText = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(StatusText)));
                // HasStatus is computed from _statusText, so it must be announced here too, or
                // bindings to it would keep showing the old value.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HasStatus)));
            }
        }

        /// <summary>
        /// Whitespace counts as no status, so " " gives false.
        /// </summary>
        public bool HasStatus => !string.IsNullOrWhiteSpace(_statusText);

        private string _dateText = "";
        public string DateText
        {
            get => _dateText;
            set
            {
                _dateText = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DateText)));
            }
        }

        private Brush _statusColor;
        public Brush StatusColor
        {
            get => _statusColor;
            set
            {
                _statusColor = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(StatusColor)));
            }
        }
    }
}
