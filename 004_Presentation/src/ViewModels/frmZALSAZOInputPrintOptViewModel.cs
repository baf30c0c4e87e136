/*
 * View model for printing item labels listed in an Excel sheet. The user picks a saved format and
 * a workbook; browsing fills the column dropdown from the chosen sheet. The user then sets the
 * sheet, the row range, and either a fixed copy count or a column holding the counts. All form
 * values are strings, parsed only when OK runs. OK validates them in order, reads the rows with
 * NpoiExcelReader, and resolves items to label data through BarCodeService. It then navigates to
 * the print options screen with a request carrying the format name and labels, or shows the first
 * error in a popup.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Controller.Printing.Barcode_Printing.Services;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.ViewModels;

namespace Presentation.ViewModels
{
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
            // Unchecked means one fixed count applies to every row, so ShowNoOfCopies starts true.
            PickCopiesFromExcel = false;          // default unchecked
            // "0" fails OK's "1 or more" check, so a fixed count must be entered before printing.
            NoOfCopies = "0";
            StartingRow = "1";
            // "0" is the sentinel OK reads as "up to the last filled row".
            EndingRow = "0";
            SheetNo = "1";
            ExcelSheetPath = "";
            // An empty Format is not in FormatList, so OK reports a missing format until one is
            // picked.
            Format = "";
            ExcelColumn = "";

            // Dropdown Items: the saved label formats; the sheet's columns once a sheet is chosen
            FormatList = new ObservableCollection<string>(new[] { "Select" }.Concat(new BarCodeService().getAllFormatNames() ?? new List<string>()));

            // Index 0 is the "Select" placeholder; loadExcelColumns keeps it and replaces
            // everything after it.
            ExcelColumnList = new ObservableCollection<string> { "Select" };

            // -------------------------
            // Commands
            // -------------------------
            BrowseCommand = new RelayCommand(_ => browseExcelFile());
            // No can-execute predicate is given; every check happens inside ok().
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
                // If the command parameter is a UI element inside a Frame or NavigationWindow that
                // can go back, it goes back and returns early, so RequestClose is not raised.
                // Otherwise its window is closed and RequestClose is still raised. A parameter
                // that is not a DependencyObject only raises RequestClose.
                var nav = System.Windows.Navigation.NavigationService.GetNavigationService(dep);
                if (nav != null && nav.CanGoBack)
                {
                    nav.GoBack();
                    return;
                }

                // Otherwise, close the hosting window
                var win = Window.GetWindow(dep);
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
                // setProperty returns true only on a real change, so the two dependent flags are
                // re-announced only then, keeping the bound controls' visibility in step.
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

            if (dialog.ShowDialog() == true)
            {
                ExcelSheetPath = dialog.FileName;
                // ExcelSheetPath is set first because loadExcelColumns reads it. Columns are
                // loaded only here, from the sheet number entered at that moment.
                loadExcelColumns();
            }
        }

        // The columns of the chosen sheet ("Column A", "Column B", ...); a sheet that cannot be read leaves none, and OK
        // then says why.
        private void loadExcelColumns()
        {
            while (ExcelColumnList.Count > 1) ExcelColumnList.RemoveAt(1);
            try
            {
                using (var reader = new Controller.Helpers.NpoiExcelReader())
                {
                    // A non-numeric SheetNo falls back to sheet 1 for the column list. OK does not
                    // fall back and rejects it instead.
                    reader.Open(ExcelSheetPath, int.TryParse(SheetNo, out int sheet) ? sheet : 1);
                    // Takes as many names from the catalog as the sheet reports columns. For
                    // example, a three-column sheet adds three entries after "Select".
                    foreach (string col in Controller.Helpers.ImportVchFieldCatalog.ExcelColumns().Take(reader.ColumnCount))
                        ExcelColumnList.Add("Column " + col);
                }
            }
            catch (Exception) { }
        }

        // OK: each row of the sheet from the starting row to the ending row (0: the last filled row) names an item in
        // its first column (the item's name or barcode) and prints the number of copies of its label, or the number in
        // the chosen column; the labels go to the print options of the barcode printing on the chosen format.
        private void ok()
        {
            // These hold defaults until the validation chain's TryParse calls overwrite them. With
            // copies picked from a column, copies stays 0 and each row's own value replaces it.
            int copies = 0, sheet = 0, start = 0, end = 0;
            // Computed before validation so the chain can reject a column selection that yields 0
            // or less. It is 0 whenever copies are fixed.
            int copiesCol = PickCopiesFromExcel ? Controller.Services.ImportExcelProcessor.ExcelColumnNameToNumber((ExcelColumn ?? "").Replace("Column", "")) : 0;
            // Each condition runs only if the previous one passed, so the first failure becomes
            // the message. Once error is null, sheet, start and end hold parsed values. For
            // example, start 5 with end 3 is rejected, while start 5 with end 0 is accepted.
            string error = Format == "Select" || !FormatList.Contains(Format) ? "Select the label format to print on."
                : !File.Exists(ExcelSheetPath) ? "Select the Excel sheet to print from."
                : !int.TryParse(SheetNo, out sheet) || sheet < 1 ? "Enter the sheet number (1 or more)."
                : !int.TryParse(StartingRow, out start) || start < 1 || !int.TryParse(EndingRow, out end) || end < 0 || (end > 0 && end < start)
                    ? "Enter the starting row (1 or more) and an ending row not before it (0: up to the last filled row)."
                : PickCopiesFromExcel ? (copiesCol <= 0 ? "Select the column that holds the number of copies." : null)
                : !int.TryParse(NoOfCopies, out copies) || copies <= 0 ? "Enter the number of copies (1 or more)." : null;
            // One entry per usable row: the first-column text and its whole-number copy count.
            var rows = new List<(string item, int qty)>();
            if (error == null)
            {
                try
                {
                    using (var reader = new Controller.Helpers.NpoiExcelReader())
                    {
                        reader.Open(ExcelSheetPath, sheet);
                        // The error stops the loop below before any row is read, since its
                        // condition tests error == null.
                        if (sheet > reader.SheetCount) error = "The workbook has no sheet " + sheet + ".";
                        // An explicit end row wins. Otherwise the reader detects the end from the
                        // start row, using the copies column, or column 1 when copies are fixed.
                        int last = end > 0 ? end : reader.DetectEndRow(start, Math.Max(1, copiesCol));
                        for (int r = start; error == null && r <= last; r++)
                        {
                            string item = reader.GetCell(r, 1);
                            double n = copies;
                            // double.TryParse sets n to 0 on failure, so a non-numeric count cell
                            // makes the row be skipped below.
                            if (copiesCol > 0) double.TryParse(reader.GetCell(r, copiesCol), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out n);
                            // Rows with an empty first cell or a count of 0 or less are skipped.
                            // Fractions round up, so 2.3 prints 3 copies.
                            if (item.Length > 0 && n > 0) rows.Add((item, (int)Math.Ceiling(n)));
                        }
                    }
                }
                catch (Exception ex) { error = "Could not read the Excel sheet (" + ex.GetBaseException().Message + ")."; }
            }
            string missing = null;
            // The service is called only after a clean read. A null result means an item was not
            // found, and missing names it.
            var labels = error == null ? new BarCodeService().getBCDataForItems(rows, out missing) : null;
            if (error == null && labels == null) error = $"Item '{missing}' of the sheet not found.";
            else if (error == null && labels.Count == 0) error = "The rows of the sheet name no item with labels to print.";
            if (error != null)
            {
                // The form stays open with its values intact, so the user can correct them and
                // press OK again.
                Presentation.Services.PopupService.Instance.ShowError("Print Barcode from Excel Sheet", error);
                return;
            }
            // Only the format name and the label list are set on the request.
            Presentation.Services.NavigationService.Instance.NavigateTo(new Views.FrmRepoption(new Domain.DTOs.BCPrintRequestDTO { FormatName = Format, BCDataDtoList = labels }));
        }
        //-------------------------

        // INotifyPropertyChanged
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// Returns false and raises nothing when the value is unchanged. Callers such as
        /// PickCopiesFromExcel rely on this result to re-announce dependent properties.
        /// </summary>
        protected bool setProperty<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            onPropertyChanged(propertyName);
            return true;
        }
    }
}
