/*
 * Collects the settings for taking mobile numbers, and optionally messages, from a spreadsheet:
 * column choices, the file path, the sheet number and the row range. BrowseCommand fills FilePath
 * from a file dialog. OkCommand stays disabled until FilePath holds something other than blank or
 * the initial text. Both the back button and OK raise CloseRequested, which the owning view
 * handles.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using ClosedXML.Excel;
using Presentation.Commands;

namespace Presentation.ViewModels
{
    public class FrmSMSFromExcelViewModel : ViewModelBase
    {
        #region Top Menu
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        #endregion

        #region Column Selectors

        /// <summary>
        /// Both lists hold the same 26 column labels, Column_A to Column_Z, built in the
        /// constructor.
        /// </summary>
        public ObservableCollection<string> MobileNumberColumns { get; set; }
        public ObservableCollection<string> PickMessageColumns { get; set; }

        private string _mobileNumberColumn;
        public string MobileNumberColumn
        {
            get => _mobileNumberColumn;
            set => SetProperty(ref _mobileNumberColumn, value);
        }

        private bool _pickMessage;
        public bool PickMessage
        {
            get => _pickMessage;
            set => SetProperty(ref _pickMessage, value);
        }

        private string _pickMessageColumn;
        public string PickMessageColumn
        {
            get => _pickMessageColumn;
            set => SetProperty(ref _pickMessageColumn, value);
        }
        #endregion

        #region File Details

        private string _filePath;
        public string FilePath
        {
            get => _filePath;
            set => SetProperty(ref _filePath, value);
        }
        #endregion

        #region Sheet Inputs

        private int _sheetNo;
        public int SheetNo
        {
            get => _sheetNo;
            set => SetProperty(ref _sheetNo, value);
        }

        private int _startingRow;
        public int StartingRow
        {
            get => _startingRow;
            set => SetProperty(ref _startingRow, value);
        }

        private int _endRow;
        public int EndRow
        {
            get => _endRow;
            set => SetProperty(ref _endRow, value);
        }
        #endregion

        #region Commands

        public ICommand BrowseCommand { get; }
        public ICommand OkCommand { get; }

        #endregion

        #region Events
        public event EventHandler CloseRequested;
        #endregion

        public FrmSMSFromExcelViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Pick Mobile No. and Msg. from Excel",
                    UsedForListing = false,

                    StarSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),

                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };


            // Codes 65 through 90 are the letters A to Z, so this yields Column_A, Column_B and so
            // on up to Column_Z.
            var columns = Enumerable.Range(65, 26) // A–Z
                .Select(c => $"Column_{(char)c}")
                .ToList();

            // Each ObservableCollection copies the list into its own storage, so the two selectors
            // can be changed independently.
            MobileNumberColumns = new ObservableCollection<string>(columns);
            PickMessageColumns = new ObservableCollection<string>(columns);

            // The default picks are labels taken from the generated list.
            MobileNumberColumn = "Column_Y";
            PickMessage = false;
            PickMessageColumn = "Column_Y";

            // Default File Path
            FilePath = "Excel path";

            // Default Sheet Values
            SheetNo = 1;
            StartingRow = 1;
            EndRow = 0;

            BrowseCommand = new RelayCommand(_ => browseFile());
            // The second lambda is the CanExecute check, so OK is enabled only while
            // canProcessExcel returns true.
            OkCommand = new RelayCommand(_ => processExcel(), _ => canProcessExcel());
        }

        #region Methods

        private void backCommandExecute(object obj)
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private void browseFile()
        {
            // The filter lists .xlsx and .xls files first, with an all-files fallback.
            var dialog = new Microsoft.Win32.OpenFileDialog { Filter = "Excel files (*.xlsx;*.xls)|*.xlsx;*.xls|All files (*.*)|*.*" };
            // ShowDialog returns a nullable bool. Comparing it to true treats both cancel (false)
            // and null as no selection, leaving FilePath unchanged.
            if (dialog.ShowDialog() == true)
            {
                FilePath = dialog.FileName;
                // Asks WPF's CommandManager to re-query CanExecute now, so OK becomes enabled
                // right after a file is picked instead of waiting for the next input event.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        private bool canProcessExcel()
        {
            // "Excel path" is the constructor's initial FilePath, so this keeps OK disabled until
            // a chosen file replaces it. If that default text changes, this literal must change
            // with it.
            return !string.IsNullOrWhiteSpace(FilePath) && FilePath != "Excel path";
        }

        private void processExcel()
        {
            // Raises the same CloseRequested event as the back button; the view decides how to
            // close.
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
}
