/*
 * Maps Type, Component Name and Excel Column for up to 128 rows in an editable grid. On Loaded the
 * grid is built, filled from the view model's Rows, and then its events are wired. Changing a
 * row's Type reloads the Component Name choices from ImportVchFieldCatalog and clears that row's
 * name. Typed values stay only in the grid until syncGridToVm copies all 128 rows into the view
 * model, which happens before each save route: F2, the Save button and InvokeSaveFromKeyboard.
 * Some grid and editor behaviour is reached through reflection on non-public members of BusyGrid
 * and QuaraNex.
 */
using ClosedXML.Excel;
using Controller.Helpers;
using Microsoft.Win32;
using Presentation.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Presentation.Views
{
    /// <summary>
    /// Page 2 of the Import from Excel wizard — Party / Item / Audit Info column
    /// mapping.
    /// </summary>
    public partial class frmPartyItemCols : Page
    {
        /// <summary>
        /// Holds the row data and the Save command; its CloseAction is set to close the popup
        /// through the parent page's view model.
        /// </summary>
        private FrmPartyItemColsViewModel vm;

        // Grid column indices (0-based)
        private const int COL_SN             = 0;  // "#"
        /// <summary>
        /// These indices count the fixed "#" column. Editor indices are these values minus
        /// FixedCols, so COL_COMPONENT_NAME 2 maps to editor 1.
        /// </summary>
        private const int COL_TYPE           = 1;  // "Type"           (fixed list)
        private const int COL_COMPONENT_NAME = 2;  // "Component Name" (catalog list)
        private const int COL_EXCEL_COLUMN   = 3;  // "Excel Column"   (Excel column list)

        /// <summary>
        /// Opens with prid 0, an empty format name and no parent view model handed to the view
        /// model.
        /// </summary>
        public frmPartyItemCols(string voucherName) : this(0, "", voucherName, null)
        {
        }
        public frmPartyItemCols(int prid, string formatName, string voucherDisplayName, FrmConfigPRRepViewModel parentVm, bool seedDefaultsIfEmpty = false)
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);

            vm = new FrmPartyItemColsViewModel(prid, formatName, voucherDisplayName, parentVm, seedDefaultsIfEmpty);
            this.DataContext = vm;
            // The parent view model is looked up when CloseAction runs, not here, because Parent
            // is set only once the page is hosted; if none is found, closing does nothing.
            vm.CloseAction = () => findParentViewModel()?.ClosePopup();

            this.Loaded += page_Loaded;
            // Bubbling handler that ignores keys a child already handled and any key pressed with
            // a modifier, so Ctrl+F2 does nothing here.
            this.KeyDown += (s, e) =>
            {
                if (e.Handled) return;
                if (Keyboard.Modifiers != ModifierKeys.None) return;
                if (e.Key == Key.F2)
                {
                    // Grid text is copied into the view model first; otherwise Save would run on
                    // whatever rows the view model last held, not on what was typed.
                    syncGridToVm();
                    if (vm.SaveCommand != null && vm.SaveCommand.CanExecute(null))
                        vm.SaveCommand.Execute(null);
                    e.Handled = true;
                }
                else if (e.Key == Key.Escape)
                {
                    vm.CloseAction?.Invoke();
                    e.Handled = true;
                }
            };
            // The preview handler catches plain Enter before the grid's own key handling.
            this.PreviewKeyDown += page_PreviewKeyDown_EnterOpensEditor;
        }

        /// <summary>
        /// Opens the cell editor for the current cell when plain Enter is pressed outside a TextBox
        /// on an editable column. For example, on row 3 at display column 2 it shows the editor at
        /// (3, 2), then opens that editor's list if its BoxType is 4 or 5.
        /// </summary>
        private void page_PreviewKeyDown_EnterOpensEditor(object sender, KeyEventArgs e)
        {
            if (e.Handled) return;
            if (e.Key != Key.Return) return;
            if (Keyboard.Modifiers != ModifierKeys.None) return;
            if (Keyboard.FocusedElement is TextBox) return;

            // The inner DataGrid is found by walking the visual tree, so it is available only once
            // the template is applied; before that this returns null and Enter passes through.
            var dataGrid = findChildDataGrid(GrdPartyItemCols);
            if (dataGrid == null) return;
            if (dataGrid.CurrentCell.Column == null) return;
            // Columns before FixedCols, here the read-only "#" column, never open an editor.
            if (dataGrid.CurrentCell.Column.DisplayIndex < GrdPartyItemCols.FixedCols) return;

            // The row comes from the current item's position; -1 means there is no current item.
            int rowIndex = dataGrid.Items.IndexOf(dataGrid.CurrentItem);
            int colIndex = dataGrid.CurrentCell.Column.DisplayIndex;
            if (rowIndex < 0) return;

            invokeShowEditor(GrdPartyItemCols, rowIndex, colIndex);
            e.Handled = true;

            // Deferred at Input priority so the editor shown by ShowEditor exists before its list
            // is opened; the editor index drops the fixed columns.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                int quaraNexEditorIndex = colIndex - GrdPartyItemCols.FixedCols;
                var quaraNexEditor = GrdPartyItemCols.GetEditor(quaraNexEditorIndex);
                if (quaraNexEditor != null
                    && (quaraNexEditor.BoxType == 4 || quaraNexEditor.BoxType == 5))
                    quaraNexEditor.ShowList(false);
            }), System.Windows.Threading.DispatcherPriority.Input);
        }

        /// <summary>
        /// Reflection handles are shared by all instances once found; a lookup that fails stays
        /// null and is tried again on the next call.
        /// </summary>
        private static MethodInfo _showEditorMethod;
        private static FieldInfo _quaraNexListColField;

        /// <summary>
        /// Calls BusyGrid's non-public ShowEditor with the row, the column, null and true; if the
        /// method is missing or throws, the exception is swallowed and no editor opens.
        /// </summary>
        private static void invokeShowEditor(Presentation.Controls.BusyGrid grid, int row, int col)
        {
            try
            {
                if (_showEditorMethod == null)
                    _showEditorMethod = typeof(Presentation.Controls.BusyGrid)
                        .GetMethod("ShowEditor", BindingFlags.NonPublic | BindingFlags.Instance);
                _showEditorMethod?.Invoke(grid, new object[] { row, col, null, true });
            }
            catch { }
        }

        /// <summary>
        /// Depth-first search that returns the first DataGrid below parent, not parent itself, or
        /// null if there is none.
        /// </summary>
        private static DataGrid findChildDataGrid(DependencyObject parent)
        {
            if (parent == null) return null;
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is DataGrid dg) return dg;
                var found = findChildDataGrid(child);
                if (found != null) return found;
            }
            return null;
        }

        // ══════════════════════════════════════════════════════════════════
        //  PAGE LIFECYCLE
        // ══════════════════════════════════════════════════════════════════
        #region Page Lifecycle

        private void page_Loaded(object sender, RoutedEventArgs e)
        {
            // Columns and rows must exist before data is written into them, and grid events are
            // wired only after loading.
            setupGrid();
            loadDataToGrid();
            wireGridEvents();
        }

        private void setupGrid()
        {
            // Column 0 is fixed, so editor indices elsewhere in this page subtract 1.
            GrdPartyItemCols.FixedCols = 1;
            GrdPartyItemCols.GridWidth = 650;
            GrdPartyItemCols.GridHeight = 360;

            var initialComponents = initialComponentList();

            var cols = new List<Presentation.Data.GridColDef>
            {
                new Presentation.Data.GridColDef
                {
                    Name            = "#",
                    Width           = 50,
                    EditorType      = "QuaraNex",
                    BoxType         = 0,
                    IsReadOnly      = true,
                    Alignment       = TextAlignment.Left,
                },
                new Presentation.Data.GridColDef
                {
                    Name            = "Type",
                    Width           = 120,
                    EditorType      = "QuaraNex",
                    BoxType         = Presentation.Controls.QuaraNex.BoxTypeEnum.List,
                    MaxChar         = 20,
                    HasList         = true,
                    FixedListItems  = vm.AvailableTypes.ToList(),
                    IsReadOnly      = false,
                },
                new Presentation.Data.GridColDef
                {
                    Name            = "Component Name",
                    Width           = 250,
                    EditorType      = "QuaraNex",
                    BoxType         = Presentation.Controls.QuaraNex.BoxTypeEnum.List,
                    MaxChar         = 40,
                    HasList         = true,
                    FixedListItems  = initialComponents,
                    IsReadOnly      = false,
                },
                new Presentation.Data.GridColDef
                {
                    Name            = "Excel Column",
                    Width           = 120,
                    EditorType      = "QuaraNex",
                    BoxType         = Presentation.Controls.QuaraNex.BoxTypeEnum.List,
                    MaxChar         = 5,
                    HasList         = true,
                    IsReadOnly      = false,
                    FixedListItems  = vm.ExcelColumns.ToList(),
                },
            };

            // 128 rows, the same limit used in loadDataToGrid and syncGridToVm; changing it here
            // means changing those too.
            GrdPartyItemCols.AddRows(128);
            // GetRange skips the "#" definition, so LoadColumns receives only the three editable
            // columns; column 0's header and width are set by hand.
            GrdPartyItemCols.LoadColumns(cols.GetRange(1, cols.Count - 1));
            GrdPartyItemCols.SetColumnHeader(0, "#");
            GrdPartyItemCols.SetColumnWidth(0, 50);

            // Row numbers are written into the fixed column as "1." through "128.".
            for (int r = 0; r < 128; r++)
                GrdPartyItemCols.SetGridText(r, 0, (r + 1).ToString() + ".");

            // One editor for each editable column, in the same order as the definitions passed to
            // LoadColumns.
            var editors = new List<Presentation.Controls.QuaraNex>
            {
                new Presentation.Controls.QuaraNex { Hint = "Type" },
                new Presentation.Controls.QuaraNex { Hint = "Component Name", IntellisenseBoxType4 = true },
                new Presentation.Controls.QuaraNex { Hint = "Excel Column" },
            };
            GrdPartyItemCols.AssignEditors(editors);
        }

        /// <summary>
        /// Returns the initial component dropdown list based on the first available type.
        /// </summary>
        private List<string> initialComponentList()
        {
            // Falls back to "Header Field" when AvailableTypes is empty, so the catalog is never
            // asked with a null type.
            string firstType = vm.AvailableTypes.FirstOrDefault() ?? "Header Field";
            return ImportVchFieldCatalog.AvailableComponents(vm.Prid, firstType).ToList();
        }

        private void loadDataToGrid()
        {
            if (vm.Rows == null) return;
            // View model rows beyond 128 are not shown, and null values are written as empty text.
            for (int i = 0; i < vm.Rows.Count && i < 128; i++)
            {
                GrdPartyItemCols.SetGridText(i, COL_TYPE,           vm.Rows[i].Type           ?? "");
                GrdPartyItemCols.SetGridText(i, COL_COMPONENT_NAME,  vm.Rows[i].ComponentName  ?? "");
                GrdPartyItemCols.SetGridText(i, COL_EXCEL_COLUMN,    vm.Rows[i].ExcelColumn    ?? "");
            }
        }

        private void wireGridEvents()
        {
            // Once a Type entry is finished, that row's component choices are reloaded and its old
            // name is cleared, because the name may not belong to the new type.
            GrdPartyItemCols.MyColEntryDone += (s, e) =>
            {
                if (e.p_Col == COL_TYPE)
                {
                    refreshComponentListForRow(e.p_Row);
                    GrdPartyItemCols.SetGridText(e.p_Row, COL_COMPONENT_NAME, string.Empty);
                }
            };

            GrdPartyItemCols.RowColChange += (s, e) =>
            {
                // Refresh the component name editor's dropdown when the user
                // navigates INTO the Component Name column.
                if (e.NewCol == COL_COMPONENT_NAME)
                    refreshComponentListForRow(e.NewRow);
            };

            // Capture typed values into the VM whenever the Save button is clicked or activated from the keyboard.
            if (BtnSave != null)
            {
                // Preview mouse-down fires before the button's Click, so the grid is copied before
                // the Save command runs.
                BtnSave.PreviewMouseLeftButtonDown += (s, e) => syncGridToVm();
                BtnSave.PreviewKeyDown += (s, e) =>
                {
                    // Space and Return are the keys that activate a focused button.
                    if (e.Key == Key.Space || e.Key == Key.Return)
                        syncGridToVm();
                };
            }
        }

        private void refreshComponentListForRow(int row)
        {
            // Negative rows, meaning no row, are ignored.
            if (row < 0) return;
            string selectedType = GrdPartyItemCols.GetGridText(row, COL_TYPE) ?? string.Empty;
            var components = ImportVchFieldCatalog.AvailableComponents(vm.Prid, selectedType).ToList();

            // Column index to editor index: 2 - 1 = 1.
            int editorIndex = COL_COMPONENT_NAME - GrdPartyItemCols.FixedCols;
            // The column list is updated first, then the live editor's own cached copy, so an
            // editor that is already open shows the new type's components as well.
            GrdPartyItemCols.UpdateColumnList(editorIndex, components);

            var quaraNexEditor = GrdPartyItemCols.GetEditor(editorIndex);
            if (quaraNexEditor != null)
                resyncQuaraNexFixedListCache(quaraNexEditor, components);
        }

        /// <summary>
        /// Refills the live editor's cached list (<c>m_ListCol</c>) through
        /// reflection so that its popup shows the current Component Name items.
        /// </summary>
        private static void resyncQuaraNexFixedListCache(Presentation.Controls.QuaraNex editor, IList<string> items)
        {
            try
            {
                if (_quaraNexListColField == null)
                    _quaraNexListColField = typeof(Presentation.Controls.QuaraNex)
                        .GetField("m_ListCol", BindingFlags.NonPublic | BindingFlags.Instance);
                // Returns quietly if the field is not found, and again below if its value is not
                // an ObservableCollection<string>.
                if (_quaraNexListColField == null) return;

                var target = _quaraNexListColField.GetValue(editor)
                    as System.Collections.ObjectModel.ObservableCollection<string>;
                if (target == null) return;

                // The collection is cleared and refilled in place, so anything bound to it sees
                // the change; null items become empty strings.
                target.Clear();
                foreach (var item in items)
                    target.Add(item ?? string.Empty);
            }
            catch
            {
                // Silent — editor will simply retain the old list if reflection fails.
            }
        }

        #endregion

        // ══════════════════════════════════════════════════════════════════
        //  PARENT INTEGRATION
        // ══════════════════════════════════════════════════════════════════

        /// <summary>
        /// Copies the grid into the view model and runs its Save command.
        /// </summary>
        public void InvokeSaveFromKeyboard()
        {
            syncGridToVm();
            if (vm.SaveCommand != null && vm.SaveCommand.CanExecute(null))
                vm.SaveCommand.Execute(null);
        }

        private void syncGridToVm()
        {
            // All 128 rows are sent each time, with blank ones as empty strings, so
            // ApplyRowsFromGrid always receives the full grid.
            var rows = new List<PartyItemColRow>(128);
            for (int r = 0; r < 128; r++)
            {
                rows.Add(new PartyItemColRow
                {
                    Type           = GrdPartyItemCols.GetGridText(r, COL_TYPE)           ?? string.Empty,
                    ComponentName  = GrdPartyItemCols.GetGridText(r, COL_COMPONENT_NAME)  ?? string.Empty,
                    ExcelColumn    = GrdPartyItemCols.GetGridText(r, COL_EXCEL_COLUMN)    ?? string.Empty,
                });
            }
            vm.ApplyRowsFromGrid(rows);
            
        }

        private FrmConfigPRRepViewModel findParentViewModel()
        {
            // Finds a parent only when this page sits directly in a Frame whose window content is
            // a Page bound to FrmConfigPRRepViewModel; otherwise it returns null.
            if (this.Parent is Frame frame)
            {
                var wnd = Window.GetWindow(frame);
                if (wnd?.Content is Page pge)
                    return pge.DataContext as FrmConfigPRRepViewModel;
            }
            return null;
        }
    }
}
