/*
 * Holds the bindable state of one row in a month list: its month, a status text and colour, a date
 * and a file path, flags that enable or show its download, browse, status and date parts and the
 * row itself, and the commands those parts run. Every settable property except Index, MonthNo and
 * the three commands raises PropertyChanged through OnPropertyChanged. A view bound to the row
 * therefore refreshes on each assignment.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Presentation.Commands;

namespace Presentation.ViewModels
{
    public class MonthRowViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Index and MonthNo raise no notification, so a binding does not see a later change; set
        /// them before the row is shown.
        /// </summary>
        public int Index { get; set; }
        public int MonthNo { get; set; }

        private string _monthName;
        public string MonthName
        {
            get => _monthName;
            // The event is raised on every assignment, even when the new value equals the old one.
            set { _monthName = value; OnPropertyChanged(nameof(MonthName)); }
        }

        private string _statusText = "";
        public string StatusText
        {
            get => _statusText;
            // StatusText also notifies HasStatus, because HasStatus is computed from it and has no
            // setter to raise its own change.
            set { _statusText = value; OnPropertyChanged(nameof(StatusText)); OnPropertyChanged(nameof(HasStatus)); }
        }

        /// <summary>
        /// Blank or whitespace-only text counts as no status; for example " " gives false.
        /// </summary>
        public bool HasStatus => !string.IsNullOrWhiteSpace(_statusText);

        private Brush _statusColor;
        public Brush StatusColor
        {
            get => _statusColor;
            set { _statusColor = value; OnPropertyChanged(nameof(StatusColor)); }
        }

        private string _dateText = "";
        public string DateText
        {
            get => _dateText;
            set { _dateText = value; OnPropertyChanged(nameof(DateText)); }
        }

        private string _filePath = "";
        public string FilePath
        {
            get => _filePath;
            set { _filePath = value; OnPropertyChanged(nameof(FilePath)); }
        }

        /// <summary>
        /// Download and browse start enabled but hidden, and the file path starts hidden, so none
        /// of them shows until something sets its visibility flag.
        /// </summary>
        private bool _isDownloadEnabled = true;
        public bool IsDownloadEnabled
        {
            get => _isDownloadEnabled;
            set { _isDownloadEnabled = value; OnPropertyChanged(nameof(IsDownloadEnabled)); }
        }

        private bool _isDownloadVisible;
        public bool IsDownloadVisible
        {
            get => _isDownloadVisible;
            set { _isDownloadVisible = value; OnPropertyChanged(nameof(IsDownloadVisible)); }
        }

        private bool _isBrowseEnabled = true;
        public bool IsBrowseEnabled
        {
            get => _isBrowseEnabled;
            set { _isBrowseEnabled = value; OnPropertyChanged(nameof(IsBrowseEnabled)); }
        }

        private bool _isBrowseVisible;
        public bool IsBrowseVisible
        {
            get => _isBrowseVisible;
            set { _isBrowseVisible = value; OnPropertyChanged(nameof(IsBrowseVisible)); }
        }

        private bool _isFilePathVisible;
        public bool IsFilePathVisible
        {
            get => _isFilePathVisible;
            set { _isFilePathVisible = value; OnPropertyChanged(nameof(IsFilePathVisible)); }
        }

        private Brush _monthColor;
        public Brush MonthColor
        {
            get => _monthColor;
            set { _monthColor = value; OnPropertyChanged(nameof(MonthColor)); }
        }

        /// <summary>
        /// The row, its status and its date start visible, and the status starts enabled.
        /// </summary>
        private bool _isRowVisible = true;
        public bool IsRowVisible
        {
            get => _isRowVisible;
            set { _isRowVisible = value; OnPropertyChanged(nameof(IsRowVisible)); }
        }

        private bool _isStatusEnabled = true;
        public bool IsStatusEnabled
        {
            get => _isStatusEnabled;
            set { _isStatusEnabled = value; OnPropertyChanged(nameof(IsStatusEnabled)); }
        }

        private bool _isDateVisible = true;
        public bool IsDateVisible
        {
            get => _isDateVisible;
            set { _isDateVisible = value; OnPropertyChanged(nameof(IsDateVisible)); }
        }

        private bool _isStatusVisible = true;
        public bool IsStatusVisible
        {
            get => _isStatusVisible;
            set { _isStatusVisible = value; OnPropertyChanged(nameof(IsStatusVisible)); }
        }

        // Commands
        public ICommand DownloadCommand { get; set; }
        /// <summary>
        /// The commands are plain auto-properties without notification, so they should be assigned
        /// before the view reads them.
        /// </summary>
        public ICommand BrowseCommand { get; set; }
        public ICommand StatusClickCommand { get; set; }

        /// <summary>
        /// CallerMemberName fills the name only when it is omitted; every setter here passes nameof
        /// explicitly.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
