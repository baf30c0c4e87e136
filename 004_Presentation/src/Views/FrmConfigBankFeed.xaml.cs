/*
 * Edits named bank feed import formats. Each format maps a caption, an Excel column and a
 * component name per row, and also stores a starting row. A 30-row grid, GrdConfigBankFeed, is
 * kept in step with vm.Rows in both directions. Cell edits flow into the rows through the grid's
 * text-changed event. Loading a format clears and refills both the rows and the grid.
 * _isApplyingFormatTemplate blocks that event while code writes cells, so those writes do not echo
 * back. A format loads when its name is typed, when it is clicked in the popup list, when it is
 * first in the list at startup, or when the view model reports it was just added. Before saving,
 * the grid texts are copied into the rows again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Presentation.Controls;
using Presentation.Data;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmConfigBankFeed : Page
    {
        /// <summary>
        /// _isApplyingFormatTemplate is true only inside the try blocks that fill the grid from
        /// code. _selectFormatUserClicked is set by a mouse press in the format list and cleared by
        /// the next SelectionChanged that uses it.
        /// </summary>
        private FrmConfigBankFeedViewModel vm;
        private bool _isApplyingFormatTemplate;
        private bool _selectFormatUserClicked;

        /// <summary>
        /// The popup card is themed separately because popup content is not part of the page's
        /// visual tree. The view model events are wired before initializeControls because that call
        /// can already load a format.
        /// </summary>
        public FrmConfigBankFeed()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            ThemeManager.Attach(PopSelectFormatCard);
            vm = new FrmConfigBankFeedViewModel();
            DataContext = vm;
            vm.FormatAdded      += vm_FormatAdded;
            vm.RequestClose     += vm_RequestClose;
            vm.FormatReset      += vm_FormatReset;
            initializeControls();
        }

        /// <summary>
        /// Clears all three columns in every row, in both the view model and the grid, then empties
        /// the format name and sets the starting row back to "1".
        /// </summary>
        private void vm_FormatReset()
        {
            if (vm == null) return;
            _isApplyingFormatTemplate = true;
            try
            {
                for (int i = 0; i < vm.Rows.Count; i++)
                {
                    vm.Rows[i].Caption      = string.Empty;
                    vm.Rows[i].ExcelCol     = string.Empty;
                    vm.Rows[i].ComponentName = string.Empty;
                    GrdConfigBankFeed.SetGridText(i, 1, string.Empty);
                    GrdConfigBankFeed.SetGridText(i, 2, string.Empty);
                    GrdConfigBankFeed.SetGridText(i, 3, string.Empty);
                }
                TxtSelectFormat.Text = string.Empty;
                TxtStartingRow.Text  = "1";
                vm.StartingRow       = "1";
            }
            finally
            {
                _isApplyingFormatTemplate = false;
            }
            TxtSelectFormat.Focus();
        }

        /// <summary>
        /// Goes back only when the navigation service exists and has a page to return to; otherwise
        /// Esc and the view model's close request do nothing.
        /// </summary>
        private void vm_RequestClose()
        {
            var nav = Presentation.Services.NavigationService.Instance;
            if (nav != null && nav.CanGoBack)
            {
                nav.GoBack();
                return;
            }
        }

        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // While the format name box shows, the keys stay with it (its OK and Cancel close it).
            if (vm?.ShowAddFormatOverlay == true) return;
            var modifiers = Keyboard.Modifiers;
            bool ctrl = (modifiers & ModifierKeys.Control) == ModifierKeys.Control;
            bool alt  = (modifiers & ModifierKeys.Alt)     == ModifierKeys.Alt;

            // Save: F2
            if (e.Key == Key.F2)
            {
                // Copies the grid into the rows first, so the latest cell text is saved even if
                // the change event did not deliver it.
                syncGridDataToViewModel();
                if (vm?.SaveCommand != null && vm.SaveCommand.CanExecute(null))
                    vm.SaveCommand.Execute(null);
                e.Handled = true;
                return;
            }

            // Delete: F8
            if (e.Key == Key.F8)
            {
                if (vm?.DeleteCommand != null && vm.DeleteCommand.CanExecute(null))
                    vm.DeleteCommand.Execute(null);
                e.Handled = true;
                return;
            }

            // Quit: Esc
            if (e.Key == Key.Escape)
            {
                vm_RequestClose();
                e.Handled = true;
                return;
            }

            // Rename: Ctrl+Alt+M
            if (ctrl && alt)
            {
                // With Alt held, WPF reports the key as Key.System and puts the real key in
                // SystemKey, so both are checked.
                if (e.Key == Key.M || e.SystemKey == Key.M)
                {
                    if (vm?.RenameCommand != null && vm.RenameCommand.CanExecute(null))
                        vm.RenameCommand.Execute(null);
                    e.Handled = true;
                    return;
                }
            }
        }

        private void initializeControls()
        {
            initializeGrid();
            initializeSelectFormat();
            initializeStartingRow();
        }

        /// <summary>
        /// Grid columns are 0 for the serial number, 1 for caption, 2 for Excel column and 3 for
        /// component; every other method here relies on that order. Only as many grid rows as
        /// vm.Rows holds are ever read or written.
        /// </summary>
        private void initializeGrid()
        {
            GrdConfigBankFeed.FixedCols = 1;
            GrdConfigBankFeed.GridHeight = 380;

            var columns = new List<GridColDef>
            {
                new GridColDef { Name = "#",             Width = 60  },
                new GridColDef { Name = "Caption",       Width = 500, EditorType = "QuaraNex", Hint = "Enter caption", HasList = false, BoxType = 0, MaxChar = 40 },
                new GridColDef { Name = "Excel Col.",    Width = 180, EditorType = "QuaraNex", Hint = "Select col",    HasList = true,  BoxType = 4, ShowListAtStartup = true, FixedListItems = vm?.ExcelColumnList?.ToList() ?? new List<string>() },
                new GridColDef { Name = "Component Name",Width = 400, EditorType = "QuaraNex", Hint = "Select component", HasList = true,  BoxType = 4, ShowListAtStartup = true, FixedListItems = vm?.ComponentNameList?.ToList() ?? new List<string>() },
            };

            // The "#" definition is left out of LoadColumns, so the loaded columns are Caption,
            // Excel Col. and Component Name; column 0 gets its header and a width of 50 below.
            var colsToAdd = columns.GetRange(1, columns.Count - 1);
            int rows = 30;
            GrdConfigBankFeed.AddRows(rows);
            GrdConfigBankFeed.LoadColumns(colsToAdd);

            GrdConfigBankFeed.SetColumnHeader(0, "#");
            GrdConfigBankFeed.SetColumnWidth(0, 50);

            // Fill SN column
            for (int i = 0; i < rows; i++)
                GrdConfigBankFeed.SetGridText(i, 0, (i + 1).ToString());

            // Assign editors
            var editors = new List<QuaraNex>
            {
                new QuaraNex { Hint = "Enter caption", MaxChar = 40 },
                new QuaraNex { Hint = "Select col" },
                new QuaraNex { Hint = "Select component" },
            };
            // The three editors are assigned in column order, from caption to component.
            GrdConfigBankFeed.AssignEditors(editors);

            // Sync grid → ViewModel on text change
            GrdConfigBankFeed.MyGridTextChanged += grdConfigBankFeed_MyGridTextChanged;
        }

        /// <summary>
        /// The format box takes its names from vm.BankFormatList. Any dependency error from the
        /// view model is shown once, and then the first format, if there is one, is selected and
        /// loaded.
        /// </summary>
        private void initializeSelectFormat()
        {
            // Popup controls handle show/hide interaction; keep list always attached to TxtSelectFormat.
            LstSelectFormat.Visibility = Visibility.Visible;

            TxtSelectFormat.BoxType = 4; // BrowseList
            TxtSelectFormat.MaxElmt = 5;
            bindQuaraNexListItems(LstSelectFormat, vm.BankFormatList);
            TxtSelectFormat.UpdateListBox(LstSelectFormat);
            TxtSelectFormat.ShowListAtStartup = true;

            LstSelectFormat.SelectionChanged += LstSelectFormat_SelectionChanged;
            LstSelectFormat.PreviewMouseLeftButtonDown += LstSelectFormat_PreviewMouseLeftButtonDown;

            // Every text change is passed to vm.SelectFormat, but a format loads only when the
            // text matches a known name, ignoring case and outer spaces; for example " format a "
            // loads "Format A".
            TxtSelectFormat.MyTextChanged += (s, e) =>
            {
                if (vm != null)
                {
                    vm.SelectFormat = TxtSelectFormat.Text;
                    var resolvedName = resolveSelectedFormatName(TxtSelectFormat.Text);
                    if (!string.IsNullOrWhiteSpace(resolvedName))
                        applyConfiguredFormat(resolvedName);
                }
            };

            if (!string.IsNullOrWhiteSpace(vm?.BankFormatLoadError))
                PopupService.Instance.ShowWarning("Configuration Dependency", vm.BankFormatLoadError);

            // Auto-select first format if available
            if (vm?.BankFormatList != null && vm.BankFormatList.Count > 0)
            {
                string first = vm.BankFormatList[0];
                TxtSelectFormat.Text = first;
                vm.SelectFormat = first;
                applyConfiguredFormat(first);
            }
        }

        /// <summary>
        /// The popup opens on focus. On losing focus it closes only after the deferred check below.
        /// </summary>
        private void TxtSelectFormat_GotFocus(object sender, RoutedEventArgs e)
        {
            PopSelectFormat.IsOpen = true;
        }

        private void TxtSelectFormat_LostFocus(object sender, RoutedEventArgs e)
        {
            // Delay to allow mouse selection from popup list before closing popup.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstSelectFormat.IsKeyboardFocusWithin)
                    PopSelectFormat.IsOpen = false;
            }), DispatcherPriority.Background);
        }

        private void initializeStartingRow()
        {
            TxtStartingRow.BoxType  = 1; // Number
            TxtStartingRow.MaxChar  = 5;

            // The text is passed on raw; checking it is left to the view model.
            TxtStartingRow.MyTextChanged += (s, e) =>
            {
                if (vm != null)
                    vm.StartingRow = TxtStartingRow.Text;
            };
        }

        /// <summary>
        /// A null list box is left untouched. A null source leaves the list empty, and a null entry
        /// becomes an empty string.
        /// </summary>
        private static void bindQuaraNexListItems(ListBox listBox, IEnumerable<string> values)
        {
            if (listBox == null)
            {
                return;
            }

            // Detach first so the list can be filled item by item.
            listBox.ItemsSource = null;
            listBox.Items.Clear();

            if (values == null)
            {
                return;
            }

            foreach (string value in values)
            {
                listBox.Items.Add(value ?? string.Empty);
            }
        }

        private string resolveSelectedFormatName(string rawFormatName)
        {
            // Returns the name as stored in the list, so a load always uses the stored spelling;
            // blank input, a missing list or no match gives an empty string.
            if (vm?.BankFormatList == null || string.IsNullOrWhiteSpace(rawFormatName))
                return string.Empty;

            return vm.BankFormatList.FirstOrDefault(x =>
                       string.Equals(x?.Trim(), rawFormatName.Trim(), StringComparison.OrdinalIgnoreCase))
                   ?? string.Empty;
        }

        // ── ViewModel events ──────────────────────────────────────

        private void vm_FormatAdded(string formatName, bool loadDefaultComponents)
        {
            // Rebinds the list so the new name appears, selects and loads it, and then, if asked,
            // overwrites the grid with the default rows; the defaults are applied after the load,
            // so they take the place of any saved configuration.
            if (vm == null)
                return;

            bindQuaraNexListItems(LstSelectFormat, vm.BankFormatList);
            TxtSelectFormat.UpdateListBox(LstSelectFormat);

            TxtSelectFormat.Text = formatName;
            vm.SelectFormat = formatName;
            applyConfiguredFormat(formatName);
            if (loadDefaultComponents)
                applyDefaultComponentsTemplate();
        }

        private void applyDefaultComponentsTemplate()
        {
            if (vm == null)
                return;

            // Eight default rows, columns A to H; rows after the eighth are left empty, and if
            // vm.Rows has fewer than eight only that many are filled.
            var defaults = new List<BankFeedRowViewModel>
            {
                new BankFeedRowViewModel { SN = 1, Caption = "Date",         ExcelCol = "A", ComponentName = "VCH_DATE" },
                new BankFeedRowViewModel { SN = 2, Caption = "Vch No.",      ExcelCol = "B", ComponentName = "VCH_NO" },
                new BankFeedRowViewModel { SN = 3, Caption = "Narration",    ExcelCol = "C", ComponentName = "SHORT_NARRATION" },
                new BankFeedRowViewModel { SN = 4, Caption = "Clear Date",   ExcelCol = "D", ComponentName = "CLEAR_DATE" },
                new BankFeedRowViewModel { SN = 5, Caption = "Credit Amount",ExcelCol = "E", ComponentName = "WITHDRAWAL" },
                new BankFeedRowViewModel { SN = 6, Caption = "Debit Amount", ExcelCol = "F", ComponentName = "DEPOSIT" },
                new BankFeedRowViewModel { SN = 7, Caption = "Inst. Type",   ExcelCol = "G", ComponentName = "ACC_INST_TYPE" },
                new BankFeedRowViewModel { SN = 8, Caption = "Inst. No.",    ExcelCol = "H", ComponentName = "ACC_INST_NO" }
            };

            _isApplyingFormatTemplate = true;
            try
            {
                for (int i = 0; i < vm.Rows.Count; i++)
                {
                    vm.Rows[i].Caption = string.Empty;
                    vm.Rows[i].ExcelCol = string.Empty;
                    vm.Rows[i].ComponentName = string.Empty;
                    GrdConfigBankFeed.SetGridText(i, 1, string.Empty);
                    GrdConfigBankFeed.SetGridText(i, 2, string.Empty);
                    GrdConfigBankFeed.SetGridText(i, 3, string.Empty);
                }

                int fillCount = Math.Min(vm.Rows.Count, defaults.Count);
                for (int i = 0; i < fillCount; i++)
                {
                    vm.Rows[i].Caption = defaults[i].Caption;
                    vm.Rows[i].ExcelCol = defaults[i].ExcelCol;
                    vm.Rows[i].ComponentName = defaults[i].ComponentName;
                    GrdConfigBankFeed.SetGridText(i, 1, defaults[i].Caption);
                    GrdConfigBankFeed.SetGridText(i, 2, defaults[i].ExcelCol);
                    GrdConfigBankFeed.SetGridText(i, 3, defaults[i].ComponentName);
                }

                TxtStartingRow.Text = "1";
                vm.StartingRow = TxtStartingRow.Text;
            }
            finally
            {
                _isApplyingFormatTemplate = false;
            }
        }

        private void applyConfiguredFormat(string formatName)
        {
            if (vm == null)
                return;

            // If loading fails, the warning is shown when there is one, and the rows and grid keep
            // their current contents.
            if (!vm.TryLoadFormatConfiguration(
                    formatName,
                    out int startingRow,
                    out List<BankFeedRowViewModel> rows,
                    out string warningMessage))
            {
                if (!string.IsNullOrWhiteSpace(warningMessage))
                    PopupService.Instance.ShowWarning("Configuration Dependency", warningMessage);
                return;
            }

            _isApplyingFormatTemplate = true;
            try
            {
                for (int i = 0; i < vm.Rows.Count; i++)
                {
                    vm.Rows[i].Caption = string.Empty;
                    vm.Rows[i].ExcelCol = string.Empty;
                    vm.Rows[i].ComponentName = string.Empty;
                    GrdConfigBankFeed.SetGridText(i, 1, string.Empty);
                    GrdConfigBankFeed.SetGridText(i, 2, string.Empty);
                    GrdConfigBankFeed.SetGridText(i, 3, string.Empty);
                }

                // Stored rows beyond vm.Rows.Count are dropped, and rows past the stored count
                // stay cleared; for example, 5 stored rows fill rows 0 to 4 and leave the rest
                // empty.
                int fillCount = Math.Min(vm.Rows.Count, rows.Count);
                for (int i = 0; i < fillCount; i++)
                {
                    var row = rows[i];
                    string caption = row.Caption ?? string.Empty;
                    string excelCol = row.ExcelCol ?? string.Empty;
                    string componentName = row.ComponentName ?? string.Empty;

                    vm.Rows[i].Caption = caption;
                    vm.Rows[i].ExcelCol = excelCol;
                    vm.Rows[i].ComponentName = componentName;

                    GrdConfigBankFeed.SetGridText(i, 1, caption);
                    GrdConfigBankFeed.SetGridText(i, 2, excelCol);
                    GrdConfigBankFeed.SetGridText(i, 3, componentName);
                }

                // A stored starting row of zero or less is shown as 1; for example, 0 becomes "1"
                // and 3 stays "3".
                int normalizedStartingRow = startingRow > 0 ? startingRow : 1;
                TxtStartingRow.Text = normalizedStartingRow.ToString();
                vm.StartingRow = TxtStartingRow.Text;
            }
            finally
            {
                _isApplyingFormatTemplate = false;
            }
        }

        private void LstSelectFormat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes not preceded by a mouse press, such as arrow keys or the list
            // setting index 0 when the popup opens, load nothing.
            if (LstSelectFormat.SelectedItem != null && vm != null)
            {
                // Popup can reopen on initial focus and auto-select list index 0.
                // Ignore template loading unless the popup list was actually clicked.
                if (!_selectFormatUserClicked)
                    return;

                // The flag is cleared before loading, so each click allows exactly one load.
                _selectFormatUserClicked = false;
                string selected = LstSelectFormat.SelectedItem.ToString();
                TxtSelectFormat.Text = selected;
                vm.SelectFormat = selected;
                applyConfiguredFormat(selected);
                PopSelectFormat.IsOpen = false;
            }
        }

        private void LstSelectFormat_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _selectFormatUserClicked = true;
        }

        /// <summary>
        /// Syncs grid cell texts into each BankFeedRowViewModel.
        /// Called before save.
        /// </summary>
        private void syncGridDataToViewModel()
        {
            // Trims every cell and overwrites all three fields in every row, so at save time the
            // grid decides the content even for rows whose change event was skipped.
            if (vm?.Rows == null)
                return;

            for (int i = 0; i < vm.Rows.Count; i++)
            {
                string caption = (GrdConfigBankFeed.GetGridText(i, 1) ?? string.Empty).Trim();
                string excelCol = (GrdConfigBankFeed.GetGridText(i, 2) ?? string.Empty).Trim();
                string component = (GrdConfigBankFeed.GetGridText(i, 3) ?? string.Empty).Trim();

                vm.Rows[i].Caption = caption;
                vm.Rows[i].ExcelCol = excelCol;
                vm.Rows[i].ComponentName = component;
            }
        }

        /// <summary>
        /// Runs in the preview phase, before the button itself handles the press.
        /// </summary>
        private void BtnSave_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            syncGridDataToViewModel();
        }

        /// <summary>
        /// Enter and Space are the keys that press a focused button, so the rows are brought up to
        /// date before that happens.
        /// </summary>
        private void BtnSave_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
                syncGridDataToViewModel();
        }

        // ── Grid cell change → update ViewModel ───────────────────

        private void grdConfigBankFeed_MyGridTextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            // Skips writes made by the methods that fill the grid from code. Ignores rows outside
            // vm.Rows and column 0. Stores the value untrimmed; trimming happens in
            // syncGridDataToViewModel.
            if (_isApplyingFormatTemplate)
                return;

            int row = e.p_Row;
            int col = e.p_Col;
            string value = e.p_Contents;

            if (vm == null || row < 0 || row >= vm.Rows.Count)
                return;

            var r = vm.Rows[row];
            switch (col)
            {
                case 1:
                    r.Caption = value;
                    break;
                case 2:
                    r.ExcelCol = value;
                    break;
                case 3:
                    r.ComponentName = value;
                    break;
            }
        }
    }
}
