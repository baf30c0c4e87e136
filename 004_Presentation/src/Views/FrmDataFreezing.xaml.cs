using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Threading;
using Controller;
using Controller.DTOs;
using Presentation;
using Presentation.Controls;
using Presentation.Data;
using Presentation.Services;
using Presentation.ViewModels;
using Domain.Common;
using static Presentation.Controls.BusyGrid;
using static Presentation.Controls.QuaraNex;

namespace Presentation.Views
{
    /// <summary>
    /// Data freezing page with three freezing modes
    /// (Full / Partial / Account Balance).
    /// </summary>
    public partial class FrmDataFreezing : Page
    {
        FrmDataFreezingViewModel vm;

        /// <summary>
        /// Constructor
        /// </summary>
        public FrmDataFreezing()
        {
            InitializeComponent();
            ThemeManager.Attach(this);

            DataContext = new FrmDataFreezingViewModel();
            vm = (FrmDataFreezingViewModel)DataContext;

            initializeControls();

            // Wire up partial freeze row property change to capture series selection
            Loaded += (s, e) =>
            {
                foreach (var row in vm.VoucherRows)
                {
                    // Removing before adding means each row has at most one subscription from this
                    // page, even when Loaded fires again after navigating back.
                    row.PropertyChanged -= voucherRow_PropertyChanged;
                    row.PropertyChanged += voucherRow_PropertyChanged;
                }
                // Start suppressed so focus shifts during the first render don't
                // check a different freezing mode.
                _isInitialFocusPhase = true;
                // The flag is cleared only at ApplicationIdle, after the first layout and focus
                // changes have run.
                Dispatcher.BeginInvoke(
                    (System.Action)(() => { _isInitialFocusPhase = false; }),
                    System.Windows.Threading.DispatcherPriority.ApplicationIdle);
                // Apply an Alt+M rename captured by the PreviewKeyDown hook.
                drainPendingAltMRename();
            };

            // ESC handling is on the page itself.
            PreviewKeyDown += onPreviewKeyDown;

            setupAccBalGrid();
            vm.AddRowsConfirmed += (s, count) => appendAccBalRows(count);

            vm.StartProgressRequested += duration =>
            {
                BusyPG.Start(duration, false);
            };
            vm.CompleteProgressRequested += () =>
            {
                BusyPG.Complete();
            };

            vm.RequestClose += () =>
            {
                // The page is left only when there is a previous page in the history.
                if (Presentation.Services.NavigationService.Instance.CanGoBack)
                {
                    Presentation.Services.NavigationService.Instance.GoBack();
                }

            };

            vm.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(FrmDataFreezingViewModel.IsAccountBalanceFreezing)
                    && vm.IsAccountBalanceFreezing)
                {
                    // Each switch into Account Balance mode reloads the saved rows before focus
                    // moves into the grid.
                    vm.LoadAccountBalFreezeState();
                    focusFirstAccBalCell();
                }
                else if (e.PropertyName == nameof(FrmDataFreezingViewModel.IsPopupOpen) && !vm.IsPopupOpen)
                {
                    // Closing either popup returns keyboard focus to the page so that its key
                    // handling keeps working.
                    restorePageFocus();
                }
                else if (e.PropertyName == nameof(FrmDataFreezingViewModel.IsAddRowsPopupOpen))
                {
                    if (vm.IsAddRowsPopupOpen)
                    {
                        focusAddRowsInput();
                    }
                    else
                    {
                        restorePageFocus();
                    }
                }
            };

        }

        //#####################################################################################
        #region "Executable Functions"

        private void focusAddRowsInput()
        {
            // Focus the count editor once the popup has been laid out.
            Dispatcher.BeginInvoke(
                (System.Action)(() =>
                {
                    TxtAddRowsCount.Focus();
                    Keyboard.Focus(TxtAddRowsCount);
                }),
                System.Windows.Threading.DispatcherPriority.ApplicationIdle);
        }

        private void restorePageFocus()
        {
            // Defer until popup teardown settles.
            Dispatcher.BeginInvoke(
                (System.Action)(() =>
                {
                    // Focus() does nothing on an element whose Focusable is false, so the page is
                    // made focusable first.
                    this.Focusable = true;
                    this.Focus();
                    Keyboard.Focus(this);
                }),
                System.Windows.Threading.DispatcherPriority.Input);
        }

        private void FreezingModeRadio_GotFocus(object sender, RoutedEventArgs e)
        {
            // A radio that receives focus gets checked, except during the initial
            // focus phase when another radio of its group is already checked.
            if (!(sender is RadioButton rb) || rb.IsChecked == true) return;
            // During the initial phase, a radio that gets focus must not take over from the mode
            // that is already checked.
            if (_isInitialFocusPhase && anyGroupSiblingChecked(rb)) return;
            // Checking one radio unchecks the others that share its GroupName.
            rb.IsChecked = true; // implicit GroupName grouping handles deselection
        }

        private bool anyGroupSiblingChecked(RadioButton self)
        {
            if (self == null) return false;
            string group = self.GroupName;
            // A radio with no GroupName is treated as having no siblings.
            if (string.IsNullOrEmpty(group)) return false;
            foreach (var rb in new[] { RbFullDataFreezing, RbPartialDataFreezing, RbAccountBalanceFreezing })
            {
                if (rb != null && !ReferenceEquals(rb, self) && rb.GroupName == group && rb.IsChecked == true)
                {
                    return true;
                }
            }
            return false;
        }

        private void focusFirstAccBalCell()
        {
            // Defer until the BusyGrid is laid out; otherwise the inner DataGrid
            // may not be in the visual tree yet when we try to focus it.
            Dispatcher.BeginInvoke(
                (System.Action)(() =>
                {
                    GrdAccBalFreeze.Focus();
                    Keyboard.Focus(GrdAccBalFreeze);

                    var innerGrid = findVisualChild<DataGrid>(GrdAccBalFreeze);
                    if (innerGrid != null)
                    {
                        // Focus then moves into the inner DataGrid, so that key presses reach its
                        // cells rather than only the wrapper.
                        Keyboard.Focus(innerGrid);
                    }
                }),
                System.Windows.Threading.DispatcherPriority.ApplicationIdle);
        }

        private void initializeControls()
        {
            // 10 characters fit DD-MM-YYYY exactly.
            TxtFreezeDate.BoxType = (int)DataFields.DateTimeType.DateType_DDMMYYYY;
            TxtFreezeDate.MaxChar = 10;

            TxtAddRowsCount.BoxType = (int)DataFields.NumberType.Number;
            // The row count accepts only whole, non-negative numbers up to the 4-character limit.
            TxtAddRowsCount.MaxChar = (int)DataFields.MaximumCharLimit.MaxChar_4;
            TxtAddRowsCount.MaxDecimal = 0;
            TxtAddRowsCount.AllowNegative = false;
        }

        private const int ACC_BAL_INITIAL_ROWS = 128;
        private const int ACC_BAL_COL_SN = 0;
        private const int ACC_BAL_COL_TYPE = 1;
        private const int ACC_BAL_COL_NAME = 2;
        private const int ACC_BAL_COL_DATE = 3;
        private const int ACC_BAL_DATACOL_NAME = 1;     // DataGrid index (serial is column 0)
        private int accBalRowCount;
        private Presentation.Controls.QuaraNex accBalNameEditor;
        private long _pendingAltMOldCode;
        private string _pendingAltMOldName;
        private int _pendingAltMRow = -1;
        private int _pendingAltMCol = -1;
        private bool _isInitialFocusPhase = true;

        /// <summary>
        /// Maintain a constant SN column width so re-computing the rest doesn't
        /// disturb the serial-number glyphs.
        /// </summary>
        private const int ACC_BAL_SN_WIDTH   = 60;
        private const int ACC_BAL_TYPE_WIDTH = 140;
        private const int ACC_BAL_DATE_WIDTH = 150;
        private const int ACC_BAL_ACCCOL_MIN_WIDTH = 340;

        /// <summary>
        /// Configures GrdAccBalFreeze columns/editors and binds it to the
        /// view model. Column 0 (#) is the BusyGrid's built-in serial;
        /// real data starts at column 1. Type/Name share master lookup; Freeze
        /// Date uses the standard date box.
        /// </summary>
        private void setupAccBalGrid()
        {
            // Enter on an empty list editor opens its dropdown.
            KeyEventHandler enterOpensDropdown(QuaraNex editor) => (s, ev) =>
            {
                // Enter opens the list only on an empty editor whose list is hidden. Otherwise
                // Enter is passed on.
                if (ev.Key != Key.Enter && ev.Key != Key.Return) return;
                if (!string.IsNullOrEmpty(editor.Text)) return;
                var lb = editor.GetListBox();
                if (lb != null && lb.IsVisible) return;
                editor.ForceShowList();
                ev.Handled = true;
            };
            // Pinning one column keeps the serial visible while scrolling sideways.
            GrdAccBalFreeze.FixedCols = 1;  // SN pinned
            GrdAccBalFreeze.GridWidth = 700;
            GrdAccBalFreeze.GridHeight = 358;

            // Columns here are the DataGrid-side cols; column 0 of the grid
            // (the SN column) is BusyGrid's built-in and is excluded below so
            // csData[dataIdx] = xamlCols[dataIdx + 1].
            var xamlCols = new List<GridColDef>
            {
                new GridColDef { Name = "#",         Width = ACC_BAL_SN_WIDTH },
                new GridColDef { Name = "Type",       Width = ACC_BAL_TYPE_WIDTH,
                                 EditorType = "QuaraNex", Hint = "Select",
                                 HasList = true, BoxType = (int)DataFields.TextboxType.List,
                                 ShowListAtStartup = true,
                                 FixedListItems = new List<string>(vm.AccBalTypeOptions) },
                new GridColDef { Name = "Acc.Group/Account", Width = ACC_BAL_ACCCOL_MIN_WIDTH,
                                 EditorType = "QuaraNex", Hint = "Select Group/Account",
                                 HasList = true, BoxType = (int)DataFields.TextboxType.List,
                                 ShowListAtStartup = true,
                                 FixedListItems = new List<string>() },
                new GridColDef { Name = "Freeze Upto", Width = ACC_BAL_DATE_WIDTH,
                                 EditorType = "QuaraNex", Hint = "DD-MM-YYYY",
                                 HasList = false, BoxType = (int)DataFields.DateTimeType.DateType_DDMMYYYY },
            };

            // Pre-populate the initial rows.
            GrdAccBalFreeze.AddRows(ACC_BAL_INITIAL_ROWS);
            // accBalRowCount bounds every read, write and scan of the grid, so it must change
            // whenever rows are added.
            accBalRowCount = ACC_BAL_INITIAL_ROWS;

            // The "#" definition is dropped because the serial is BusyGrid's own column. Data
            // column n is therefore grid column n + 1, which is why ACC_BAL_DATACOL_NAME is 1
            // while ACC_BAL_COL_NAME is 2.
            GrdAccBalFreeze.LoadColumns(xamlCols.GetRange(1, xamlCols.Count - 1));

            GrdAccBalFreeze.SetColumnHeader(ACC_BAL_COL_SN, "#");
            GrdAccBalFreeze.SetColumnWidth(ACC_BAL_COL_SN, ACC_BAL_SN_WIDTH);

            // SN column = (row index + 1); serial is read-only at every row.
            for (int i = 0; i < accBalRowCount; i++)
            {
                GrdAccBalFreeze.SetGridText(i, ACC_BAL_COL_SN, (i + 1).ToString());
            }

            var typeEditor = new QuaraNex
            {
                Hint = "Select",
                BoxType = (int)DataFields.TextboxType.List,
            };
            typeEditor.MaxElmt = 20;
            typeEditor.ShowListAtStartup = true;

            var nameEditor = new QuaraNex
            {
                Hint = "Select Group/Account",
                BoxType = (int)DataFields.TextboxType.List,
            };
            nameEditor.MaxElmt = 20;
            nameEditor.ShowListAtStartup = true;
            accBalNameEditor = nameEditor;

            typeEditor.PreviewKeyDown += enterOpensDropdown(typeEditor);
            nameEditor.PreviewKeyDown += enterOpensDropdown(nameEditor);
            GrdAccBalFreeze.PreviewKeyDown += GrdAccBalFreeze_NavEnterOpensEditor;

            var dateEditor = new QuaraNex
            {
                Hint = "DD-MM-YYYY",
                BoxType = (int)DataFields.DateTimeType.DateType_DDMMYYYY,
            };
            dateEditor.MaxChar = 10;

            // The editors are given in data-column order: Type, Acc.Group/Account, Freeze Upto.
            GrdAccBalFreeze.AssignEditors(new List<QuaraNex> { typeEditor, nameEditor, dateEditor });
            GrdAccBalFreeze.MyCanEditCol += accBal_CanEditCol;

            // Wire the VM so every save path drains the grid first.
            vm.AccBalRowsReader = readAccBalGridRows;
            vm.AccBalRowsWriter = writeAccBalGridRows;
            vm.AccBalSkipRowValidator = findAccBalSkipRow;

            // The saved state is loaded last, after the grid, its editors and the delegates are
            // set up.
            vm.LoadAccountBalFreezeState();
        }

        private void accBal_CanEditCol(object sender, MyCanEditColEventArgs e)
        {
            if (e.ColNo != ACC_BAL_COL_NAME) return;

            string typeText = GrdAccBalFreeze.GetGridText(e.RowNo, ACC_BAL_COL_TYPE) ?? string.Empty;
            int typeCode = FrmDataFreezingViewModel.MapAccBalType(typeText);
            // The master lists are reloaded before the maps below are read, so the name check uses
            // current masters.
            vm.ReloadAccBalMasterLists();

            // Blank a name that isn't a master of the row's current Type.
            var currentName = GrdAccBalFreeze.GetGridText(e.RowNo, ACC_BAL_COL_NAME)?.Trim();
            if (!string.IsNullOrEmpty(currentName))
            {
                // A Type code of 1 means account groups. Any other code, including 0 for blank or
                // unknown text, uses accounts.
                var map = (typeCode == 1) ? vm.AccountGroupNameToCode : vm.AccountNameToCode;
                if (map != null && !map.ContainsKey(currentName))
                {
                    // A name that does not belong to the row's current Type is cleared before the
                    // editor opens.
                    GrdAccBalFreeze.SetGridText(e.RowNo, ACC_BAL_COL_NAME, string.Empty);
                }
            }

            List<string> nameList = typeCode == 1
                ? vm.AccountGroupOptions
                : vm.AccountOptions;
            // The column gets its own copy of the list, and an empty list when the view model has
            // none.
            GrdAccBalFreeze.UpdateColumnList(ACC_BAL_DATACOL_NAME, new List<string>(nameList ?? new List<string>()));

            var def = GrdAccBalFreeze.GetColumnDef(ACC_BAL_DATACOL_NAME);
            // With no Type code, the column falls back to the Account master type.
            if (def != null) def.MasterType = typeCode > 0 ? typeCode : (int)Domain.Common.DataFields.MasterType.Account;

            // Master-scoped filter cache must be recomputed when Type changes.
            if (accBalNameEditor != null)
            {
                accBalNameEditor.MasterType = typeCode > 0
                    ? typeCode
                    : (int)Domain.Common.DataFields.MasterType.Account;
            }
            // The filter cache is reset after MasterType changes so that the list is filtered for
            // the new master.
            accBalNameEditor?.ResetFilterCache();
        }

        /// <summary>
        /// Sets accBalNameEditor.MasterType to match the focused row's Type
        /// without rewriting the column list. Mirrors accBal_CanEditCol's
        /// 1->Group / else->Account mapping.
        /// </summary>
        private void primeAccBalNameMasterType()
        {
            var dataGrid = findVisualChild<DataGrid>(GrdAccBalFreeze);
            int focusedRow = -1;
            if (dataGrid != null &&
                dataGrid.CurrentCell.Column != null &&
                dataGrid.CurrentItem != null)
            {
                focusedRow = dataGrid.Items.IndexOf(dataGrid.CurrentItem);
            }
            // Without a current cell there is no row to read the Type from, so nothing changes.
            if (focusedRow < 0) return;

            // Read the Type from the grid model.
            string typeText = GrdAccBalFreeze.GetGridText(focusedRow, ACC_BAL_COL_TYPE) ?? string.Empty;
            int typeCode = FrmDataFreezingViewModel.MapAccBalType(typeText);
            int targetMasterType = typeCode > 0 ? typeCode : (int)Domain.Common.DataFields.MasterType.Account;

            var def = GrdAccBalFreeze.GetColumnDef(ACC_BAL_DATACOL_NAME);
            if (def != null) def.MasterType = targetMasterType;
            if (accBalNameEditor != null) accBalNameEditor.MasterType = targetMasterType;
        }

        /// <summary>
        /// Capture the Name cell's current master so a rename can be applied
        /// when the page is loaded again.
        /// </summary>
        private void capturePendingAltMRename()
        {
            var dataGrid = findVisualChild<DataGrid>(GrdAccBalFreeze);
            int focusedRow = -1;
            if (dataGrid != null &&
                dataGrid.CurrentCell.Column != null &&
                dataGrid.CurrentItem != null)
            {
                focusedRow = dataGrid.Items.IndexOf(dataGrid.CurrentItem);
            }
            if (focusedRow < 0)
            {
                clearPendingAltMRename();
                return;
            }

            string nameText = GrdAccBalFreeze.GetGridText(focusedRow, ACC_BAL_COL_NAME)?.Trim();
            if (string.IsNullOrEmpty(nameText))
            {
                clearPendingAltMRename();
                return;
            }

            string typeText = GrdAccBalFreeze.GetGridText(focusedRow, ACC_BAL_COL_TYPE) ?? string.Empty;
            int typeCode = FrmDataFreezingViewModel.MapAccBalType(typeText);
            int resolvedType = typeCode > 0 ? typeCode : (int)Domain.Common.DataFields.MasterType.Account;

            long oldCode = Controller.Helpers.MasterHelper.masterName2CodeIfExist(nameText, resolvedType);
            // A code of 0 or less means the name did not resolve to a master. Any earlier pending
            // rename is then discarded.
            if (oldCode <= 0)
            {
                clearPendingAltMRename();
                return;
            }

            _pendingAltMRow = focusedRow;
            _pendingAltMCol = ACC_BAL_COL_NAME;
            _pendingAltMOldCode = oldCode;
            _pendingAltMOldName = nameText;
        }

        /// <summary>
        /// Apply the pending Alt+M rename: reads the master's current name from
        /// MasterHelper, writes it into the captured row's Name cell and
        /// reloads the master lists.
        /// </summary>
        private void drainPendingAltMRename()
        {
            if (_pendingAltMRow < 0 || _pendingAltMOldCode <= 0)
            {
                clearPendingAltMRename();
                return;
            }
            int rowIndex = _pendingAltMRow;
            long oldCode = _pendingAltMOldCode;
            string oldName = _pendingAltMOldName;
            // The pending state is cleared before it is applied, so a captured rename is applied
            // at most once.
            clearPendingAltMRename();

            string newName = Controller.Helpers.MasterHelper.masterCode2NameIfExist(oldCode);
            if (string.IsNullOrEmpty(newName)) return;                  // master was deleted
            // If only the letter case differs, the cell is left unchanged.
            if (string.Equals(newName, oldName, StringComparison.OrdinalIgnoreCase)) return;

            // The row is written only if it is still within the grid's current row count.
            if (rowIndex >= 0 && rowIndex < accBalRowCount)
            {
                GrdAccBalFreeze.SetGridText(rowIndex, ACC_BAL_COL_NAME, newName);
            }
            vm.ReloadAccBalMasterLists();
        }

        private void clearPendingAltMRename()
        {
            _pendingAltMRow = -1;
            _pendingAltMCol = -1;
            _pendingAltMOldCode = 0;
            _pendingAltMOldName = null;
        }

        /// <summary>
        /// Enter on a cell that isn't being edited opens its inline editor by
        /// sending text input to the grid: a space for Type and
        /// Acc.Group/Account, the cell's current text for Freeze Upto.
        /// </summary>
        private void GrdAccBalFreeze_NavEnterOpensEditor(object sender, KeyEventArgs ev)
        {
            if (ev.Key != Key.Enter && ev.Key != Key.Return) return;
            // While a cell is already being edited, Enter is left to the editor.
            if (GrdAccBalFreeze.CurrentEditCol >= 0) return;   // already in edit mode

            int displayCol = GrdAccBalFreeze.CurrentDisplayCol;
            // Subtracting the pinned serial column gives the data index. For example, with
            // FixedCols = 1, display column 2 gives curCol 1, the Name column. typeCol is 0,
            // nameCol is 1 and dateCol is 2.
            int curCol = displayCol - GrdAccBalFreeze.FixedCols;
            // Edit-eligible columns: Type (ACC_BAL_COL_TYPE), Name
            // (ACC_BAL_COL_NAME), Date (ACC_BAL_COL_DATE). Serial (0) is read-only.
            const int typeCol = ACC_BAL_COL_TYPE - 1;
            const int nameCol = ACC_BAL_COL_NAME - 1;
            int dateCol = ACC_BAL_COL_DATE - GrdAccBalFreeze.FixedCols;

            var dataGrid = findVisualChild<DataGrid>(GrdAccBalFreeze);
            if (dataGrid == null) return;

            string text;
            if (curCol == typeCol || curCol == nameCol)
            {
                // A space is enough input to open the list editors.
                text = " ";
            }
            else if (curCol == dateCol)
            {
                int row = dataGrid.Items.IndexOf(dataGrid.CurrentItem);
                if (row < 0) return;
                // For Freeze Upto, the cell's existing text is sent as input.
                text = GrdAccBalFreeze.GetGridText(row, ACC_BAL_COL_DATE) ?? string.Empty;
            }
            else return;

            // The input is raised as PreviewTextInput on the inner DataGrid, the same route typed
            // characters take into the grid.
            var te = new TextCompositionEventArgs(
                InputManager.Current.PrimaryKeyboardDevice,
                new TextComposition(InputManager.Current, dataGrid, text))
            { RoutedEvent = UIElement.PreviewTextInputEvent };
            dataGrid.RaiseEvent(te);
            // Marking Enter handled keeps the grid from also treating it as navigation.
            ev.Handled = true;
        }

        /// <summary>Depth-first search for the first descendant of type T.</summary>
        private static T findVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null) return null;
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T t) return t;
                var found = findVisualChild<T>(child);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>
        /// Scans the account balance grid bottom-up for a row that has no Type or no
        /// Acc.Group/Account text while a row below it has both. Dates don't drive the
        /// decision. Returns that row's 1-based number, or 0 when there is no such gap.
        /// </summary>
        private int findAccBalSkipRow()
        {
            // Scans from the last row up, so empty rows after the last filled row never count as
            // gaps. For example, with rows 1 and 3 filled and row 2 empty, row 3 sets seenNonEmpty
            // and row 2 then returns 2.
            bool seenNonEmpty = false;
            for (int i = accBalRowCount - 1; i >= 0; i--)
            {
                string type = GrdAccBalFreeze.GetGridText(i, ACC_BAL_COL_TYPE)?.Trim() ?? string.Empty;
                string name = GrdAccBalFreeze.GetGridText(i, ACC_BAL_COL_NAME)?.Trim() ?? string.Empty;
                bool isAbsent = string.IsNullOrEmpty(type) || string.IsNullOrEmpty(name);

                // A row with only one of Type or Name filled counts as absent here. i + 1 converts
                // the 0-based index to the 1-based number shown in the serial column.
                if (isAbsent && seenNonEmpty) return i + 1;
                if (!isAbsent) seenNonEmpty = true;
            }
            return 0;
        }

        private IList<Controller.DTOs.AccountFreezeEntryDTO> readAccBalGridRows()
        {
            var entries = new List<Controller.DTOs.AccountFreezeEntryDTO>();
            for (int i = 0; i < accBalRowCount; i++)
            {
                string typeText = GrdAccBalFreeze.GetGridText(i, ACC_BAL_COL_TYPE)?.Trim() ?? string.Empty;
                string nameText = GrdAccBalFreeze.GetGridText(i, ACC_BAL_COL_NAME)?.Trim() ?? string.Empty;
                string dateText = GrdAccBalFreeze.GetGridText(i, ACC_BAL_COL_DATE)?.Trim() ?? string.Empty;

                // Serial is BusyGrid-only; skip rows where the user hasn't
                // entered anything in either meaningful column.
                if (string.IsNullOrEmpty(typeText) && string.IsNullOrEmpty(nameText)) continue;

                int typeCode = FrmDataFreezingViewModel.MapAccBalType(typeText);
                int nameCode = 0;
                var map = (typeCode == 1) ? vm.AccountGroupNameToCode : vm.AccountNameToCode;
                // When the name is not in the map, or the map is null, nameCode stays 0.
                // TryGetValue also writes 0 on a miss.
                map?.TryGetValue(nameText, out nameCode);

                // DateTime.MinValue stands for "no date". TryParseExact leaves MinValue on text
                // that doesn't match, so a malformed date reads the same as an empty one.
                // writeAccBalGridRows turns MinValue back into an empty cell.
                DateTime freezeDate = DateTime.MinValue;
                if (!string.IsNullOrEmpty(dateText))
                {
                    DateTime.TryParseExact(
                        dateText, "dd-MM-yyyy",
                        CultureInfo.InvariantCulture, DateTimeStyles.None, out freezeDate);
                }

                entries.Add(new Controller.DTOs.AccountFreezeEntryDTO
                {
                    MasterType = typeCode,
                    MasterCode = nameCode,
                    MasterName = nameText,
                    FrzeDate   = freezeDate
                });
            }
            return entries;
        }

        private void writeAccBalGridRows(IList<Controller.DTOs.AccountFreezeEntryDTO> entries)
        {
            if (entries == null) return;
            // Grow the grid when the snapshot holds more rows than it has.
            if (entries.Count > accBalRowCount)
            {
                appendAccBalRows(entries.Count - accBalRowCount);
            }
            // Every row is blanked first, so nothing is left over from a previous, longer state in
            // rows past entries.Count.
            for (int i = 0; i < accBalRowCount; i++)
            {
                GrdAccBalFreeze.SetGridText(i, ACC_BAL_COL_TYPE, string.Empty);
                GrdAccBalFreeze.SetGridText(i, ACC_BAL_COL_NAME, string.Empty);
                GrdAccBalFreeze.SetGridText(i, ACC_BAL_COL_DATE, string.Empty);
            }
            for (int j = 0; j < entries.Count; j++)
            {
                var entry = entries[j];
                GrdAccBalFreeze.SetGridText(j, ACC_BAL_COL_TYPE,
                    FrmDataFreezingViewModel.MapAccBalTypeText(entry.MasterType));
                GrdAccBalFreeze.SetGridText(j, ACC_BAL_COL_NAME,
                    entry.MasterName ?? string.Empty);
                GrdAccBalFreeze.SetGridText(j, ACC_BAL_COL_DATE,
                    entry.FrzeDate == DateTime.MinValue
                        ? string.Empty
                        : entry.FrzeDate.ToString("dd-MM-yyyy"));
            }
        }

        private void appendAccBalRows(int count)
        {
            GrdAccBalFreeze.AppendRows(count);
            // Numbering continues from the current count. For example, with 128 rows and count 10,
            // rows 128..137 show 129..138.
            for (int i = accBalRowCount; i < accBalRowCount + count; i++)
            {
                GrdAccBalFreeze.SetGridText(i, ACC_BAL_COL_SN, (i + 1).ToString());
            }
            // The count is updated only after the loop, because the loop starts from the old
            // count.
            accBalRowCount += count;
        }

        private void AccBalGridBorder_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // SN, Type and Date keep fixed widths; Name gets the rest.
            double inner = e.NewSize.Width - 4;     // 2px border on each side
            if (inner <= 0) return;
            int remaining = (int)Math.Max(
                ACC_BAL_ACCCOL_MIN_WIDTH,
                inner - ACC_BAL_SN_WIDTH - ACC_BAL_TYPE_WIDTH - ACC_BAL_DATE_WIDTH);
            GrdAccBalFreeze.SetColumnWidth(ACC_BAL_COL_NAME, remaining);
            // GridWidth is kept equal to the sum of the four column widths.
            GrdAccBalFreeze.GridWidth = ACC_BAL_SN_WIDTH + ACC_BAL_TYPE_WIDTH + remaining + ACC_BAL_DATE_WIDTH;
        }

        private void voucherRow_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(PartialFreezeRow.SeriesSelection))
            {
                // Only selecting the "selected series" option opens the popup.
                if (sender is PartialFreezeRow row && row.IsSelectedSeries)
                {
                    // Defer so the popup opens after the binding update has finished.
                    Dispatcher.BeginInvoke(
                        (System.Action)(() => vm.OpenSelectedSeriesPopup(row)),
                        System.Windows.Threading.DispatcherPriority.Background);
                }
            }
        }

        private void selectedSeries_Click(object sender, MouseButtonEventArgs e)
        {
            // Clicking the series text opens the popup for its row.
            if (sender is FrameworkElement fe && fe.DataContext is PartialFreezeRow row)
            {
                vm.OpenSelectedSeriesPopup(row);
            }
        }

        void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            vm.ClosePopup();
        }

        // ESC is claimed on PreviewKeyDown rather than KeyDown so the popups'
        // inner controls never see the keystroke.
        void onPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Alt+M inside the account balance grid: prime the Name editor's
            // master type and remember the current master so a rename can be
            // applied later.
            if (e.Key == Key.System
                && e.SystemKey == Key.M
                && Keyboard.Modifiers == ModifierKeys.Alt
                && GrdAccBalFreeze.IsKeyboardFocusWithin)
            {
                primeAccBalNameMasterType();
                capturePendingAltMRename();
            }

            // Escape closes the innermost layer first: the Add Rows popup, then the series popup,
            // then the page itself.
            if (e.Key == Key.Escape)
            {
                if (vm.IsAddRowsPopupOpen)
                {
                    vm.IsAddRowsPopupOpen = false;
                    e.Handled = true;
                    return;
                }

                if (vm.IsPopupOpen)
                {
                    vm.ClosePopup();
                    e.Handled = true;
                    return;
                }

                // No popup -- treat ESC as "leave the page" so the user can
                // exit the Freezing Data form from the keyboard.
                if (Presentation.Services.NavigationService.Instance.CanGoBack)
                {
                    Presentation.Services.NavigationService.Instance.GoBack();
                    e.Handled = true;
                }
                // When there is no page to go back to, Escape is left unhandled.
                return;
            }

            // Add Rows popup: plain Return in the count box moves focus onto OK.
            if (e.Key == Key.Return
                && Keyboard.Modifiers == ModifierKeys.None
                && vm.IsAddRowsPopupOpen
                && TxtAddRowsCount.IsKeyboardFocusWithin)
            {
                BtnAddRowsOk.Focus();
                Keyboard.Focus(BtnAddRowsOk);
                e.Handled = true;
                return;
            }

            // F2 dispatches to whichever F2 owner is in scope:
            //   - Add Rows popup open      -> Add Rows OK
            //   - Partial Selected Series  -> selected-series Save
            //   - Otherwise                -> master Save
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                // F2 runs the innermost open popup's action first.
                if (vm.IsAddRowsPopupOpen)
                {
                    if (vm.AddRowsOkCommand?.CanExecute(null) == true)
                    {
                        vm.AddRowsOkCommand.Execute(null);
                    }
                    e.Handled = true;
                    return;
                }
                if (vm.IsPopupOpen)
                {
                    // With the selected-series page shown in the popup frame,
                    // F2 saves that page.
                    if (PopupFrame?.Content is Page popupPage &&
                        popupPage.DataContext is frmDataFreezeSelectedViewModel selViewModel)
                    {
                        if (selViewModel.SaveCommand?.CanExecute(null) == true)
                        {
                            selViewModel.SaveCommand.Execute(null);
                        }
                        e.Handled = true;
                        return;
                    }
                }
                if (vm.SaveCommand?.CanExecute(null) == true)
                {
                    vm.SaveCommand.Execute(null);
                    // F2 is marked handled only when a Save actually ran.
                    e.Handled = true;
                }
            }
        }

        private void seriesText_Loaded(object sender, RoutedEventArgs e)
        {
            var txt = sender as QuaraNex;
            if (txt == null) return;
            var row = txt.DataContext as PartialFreezeRow;
            if (row == null) return;

            // Make the editor a list box and fill its list with the row's series.
            txt.BoxType = (int)DataFields.TextboxType.List;
            txt.MaxElmt = 5;
            txt.ShowListAtStartup = true;

            var lb = findSeriesListBox(txt);
            if (lb == null) return;

            // The list is cleared before it is filled, so a repeated Loaded does not duplicate the
            // series.
            lb.Items.Clear();
            foreach (var item in row.SeriesOptions)
            {
                lb.Items.Add(item);
            }
            txt.UpdateListBox(lb);
        }

        private void seriesText_GotFocus(object sender, RoutedEventArgs e)
        {
            var popup = findSeriesPopup(sender as QuaraNex);
            if (popup != null) popup.IsOpen = true;
        }

        private void seriesText_LostFocus(object sender, RoutedEventArgs e)
        {
            // Deferred so clicks inside the popup body keep focus.
            var popup = findSeriesPopup(sender as QuaraNex);
            if (popup == null) return;
            Dispatcher.BeginInvoke(
                (System.Action)(() =>
                {
                    var child = popup.Child as FrameworkElement;
                    // The popup stays open while keyboard focus is inside its content.
                    if (child == null || !child.IsKeyboardFocusWithin)
                    {
                        popup.IsOpen = false;
                    }
                }),
                System.Windows.Threading.DispatcherPriority.Background);
        }

        private static Popup findSeriesPopup(QuaraNex txt)
        {
            // The popup is expected to be a sibling of the editor in the same parent Grid. The
            // first Popup found is used.
            if (txt?.Parent is Grid g)
            {
                foreach (var child in g.Children)
                    if (child is Popup p) return p;
            }
            return null;
        }

        private static ListBox findSeriesListBox(QuaraNex txt)
        {
            // The expected layout is Popup, then Border, then ListBox. Any other layout returns
            // null.
            if (findSeriesPopup(txt)?.Child is Border b && b.Child is ListBox lb) return lb;
            return null;
        }
        #endregion
    }
}
