using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.ViewModels;

namespace Presentation.ViewModels
{
    /// <summary>
    /// View model for the spreadsheet print options screen. Every numeric field is held as a
    /// string, so nothing here parses or range-checks the row, sheet or copy values.
    /// </summary>
    public class frmZALSAZOInputPrintOptViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        // -------------------------
        // Constructor
        // -------------------------
        public frmZALSAZOInputPrintOptViewModel()
        {
            // -------------------------
            // Initialize Top Menu
            // -------------------------
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel()
                {
                    TitleText = "Print Barcode from Excel Sheet",
                    ShowStarButton = false,
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCmdExecute)
                }
            };

            // -------------------------
            // Initialize Properties
            // -------------------------
            TitleText = "Print Barcode from Excel Sheet";
            // Unchecked means the copy count comes from the copies box rather than from a
            // spreadsheet column, so the copies box is shown first.
            PickCopiesFromExcel = false;          // default unchecked
            NoOfCopies = "0";
            StartingRow = "1";
            // The ending row starts at "0" and the starting row at "1"; nothing in this class
            // enforces that the ending row is not below the starting row.
            EndingRow = "0";
            SheetNo = "1";
            ExcelSheetPath = "";
            Format = "";
            ExcelColumn = "";

            // Dropdown Items
            FormatList = new ObservableCollection<string>
            { "Select", "Format 1", "Format 2", "Format 3" };

            // The first entry of each dropdown list is the text "Select" and is an ordinary list
            // item, not an empty choice.
            ExcelColumnList = new ObservableCollection<string>
            { "Select", "Column A", "Column B", "Column C", "Column D" };

            // -------------------------
            // Commands
            // -------------------------
            BrowseCommand = new RelayCommand(_ => browseExcelFile());
            OkCommand = new RelayCommand(_ => ok());
        }

        // -------------------------
        // TopMenu
        // -------------------------
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // Back Command (closes the window)
        private void backCmdExecute(object obj)
        {
            // If hosted in Frame/NavigationWindow, navigate back first (if possible)
            if (obj is DependencyObject dep)
            {
                var nav = System.Windows.Navigation.NavigationService.GetNavigationService(dep);
                // Back navigation is preferred when the view sits in a Frame or NavigationWindow
                // with history; the window is only closed when there is nothing to go back to.
                if (nav != null && nav.CanGoBack)
                {
                    nav.GoBack();
                    return;
                }

                // Otherwise, close the hosting window
                var win = Window.GetWindow(dep);
                // GetWindow can return null when the element is not inside a window, so the close
                // is skipped rather than thrown.
                win?.Close();
            }

            // Notify listeners that the view should close
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        // -------------------------
        // Form Properties
        // -------------------------

        private string _titleText;
        public string TitleText
        {
            get => _titleText;
            set => setProperty(ref _titleText, value);
        }

        private string _format;
        public string Format
        {
            get => _format;
            set => setProperty(ref _format, value);

        }

        private bool _pickCopiesFromExcel;
        public bool PickCopiesFromExcel
        {
            get => _pickCopiesFromExcel;
            set
            {
                // The two visibility flags are derived from this property and have no setters, so
                // they are raised here, and only when the value actually changed.
                if (setProperty(ref _pickCopiesFromExcel, value))
                {
                    onPropertyChanged(nameof(ShowNoOfCopies));
                    onPropertyChanged(nameof(ShowExcelColumn));
                }
            }
        }

        private string _noOfCopies;
        public string NoOfCopies
        {
            get => _noOfCopies;
            set => setProperty(ref _noOfCopies, value);
        }

        private string _excelColumn;
        public string ExcelColumn
        {
            get => _excelColumn;
            set => setProperty(ref _excelColumn, value);
        }

        private string _excelSheetPath;
        public string ExcelSheetPath
        {
            get => _excelSheetPath;
            set => setProperty(ref _excelSheetPath, value);
        }

        private string _startingRow;
        public string StartingRow
        {
            get => _startingRow;
            set => setProperty(ref _startingRow, value);
        }

        private string _endingRow;
        public string EndingRow
        {
            get => _endingRow;
            set => setProperty(ref _endingRow, value);
        }

        private string _sheetNo;
        public string SheetNo
        {
            get => _sheetNo;
            set => setProperty(ref _sheetNo, value);
        }

        // -------------------------
        // Dropdown ItemSources
        // -------------------------
        public ObservableCollection<string> FormatList { get; set; }
        public ObservableCollection<string> ExcelColumnList { get; set; }

        // -------------------------
        // Visibility Flags
        // -------------------------
        // Show an editable copies box ONLY when "Pick Copies From Field in Excel Sheet" is UNCHECKED
        public bool ShowNoOfCopies => !PickCopiesFromExcel;

        // Show the column selector ONLY when that checkbox IS CHECKED
        public bool ShowExcelColumn => PickCopiesFromExcel;

        // -------------------------
        // Commands
        // -------------------------
        public ICommand BrowseCommand { get; }
        public ICommand OkCommand { get; }

        // -------------------------
        // Events
        // -------------------------
        public event EventHandler RequestClose;

        // -------------------------
        // Methods
        // -------------------------
        private void browseExcelFile()
        {
            // Open FileDialog
            var dialog = new OpenFileDialog
            {
                Filter = "Excel Files|*.xls;*.xlsx|All Files|*.*",
                Title = "Select Excel File"
            };

            // ShowDialog returns a nullable bool, and a cancelled or closed dialog leaves the
            // current path unchanged.
            if (dialog.ShowDialog() == true)
            {
                ExcelSheetPath = dialog.FileName;
            }
        }

        private void ok()
        {
        }
        //-------------------------

        // INotifyPropertyChanged
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// Returns false and raises nothing when the value is equal to the current one, so callers
        /// can chain extra notifications only on a real change.
        /// </summary>
        protected bool setProperty<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // Strings are compared by value here, so assigning the same text again raises no
            // notification.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            onPropertyChanged(propertyName);
            return true;
        }
    }
}
