// The editable entry grid of the screens (used from 59 code
// files and 74 XAML elements). It sits on WPF's own DataGrid: every cell holds text,
// the first FixedCols columns are fixed (serial numbers and the like), and each of the other columns is
// edited through the QuaraNex editor handed to it by AssignEditors (given what the column's GridColDef sets and
// the editor leaves at its default), or one made from the GridColDef. Only the members the screens use.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Presentation.Data;
using Presentation.Services;

namespace Presentation.Controls
{
    public class BusyGrid : UserControl
    {
        #region Event arguments

        /// <summary>FromEntry: the text was typed in the cell (or pasted), not written by SetGridText.</summary>
        public class MyGridTextChangedEventArgs : EventArgs
        {
            public int p_Row { get; }
            public int p_Col { get; }
            public string p_Contents { get; }
            public bool FromEntry { get; }
            public MyGridTextChangedEventArgs(int row, int col, string contents, bool fromEntry = false) { p_Row = row; p_Col = col; p_Contents = contents; FromEntry = fromEntry; }
        }

        public class MyColEntryDoneEventArgs : EventArgs
        {
            public int p_Row { get; }
            public int p_Col { get; }
            public MyColEntryDoneEventArgs(int row, int col) { p_Row = row; p_Col = col; }
        }

        public class ValidateColEventArgs : EventArgs
        {
            public int p_RowNo { get; }
            public int p_ColNo { get; }
            public bool Cancel { get; set; }
            public string ErrorMessage { get; set; }
            public ValidateColEventArgs(int row, int col) { p_RowNo = row; p_ColNo = col; }
        }

        public class ValidateRowEventArgs : EventArgs
        {
            public int p_RowNo { get; }
            public bool Cancel { get; set; }
            public string ErrorMessage { get; set; }
            public ValidateRowEventArgs(int row) { p_RowNo = row; }
        }

        public class MyCanEditColEventArgs : EventArgs
        {
            public int RowNo { get; }
            public int ColNo { get; }
            public bool Cancel { get; set; }
            public string strError { get; set; }
            public MyCanEditColEventArgs(int row, int col) { RowNo = row; ColNo = col; }
        }

        public class MyRowDeletedEventArgs : EventArgs
        {
            public int RowNo { get; }
            public MyRowDeletedEventArgs(int row) { RowNo = row; }
        }

        public class MyRowChangedEventArgs : EventArgs
        {
            public int NewRowNo { get; }
            public MyRowChangedEventArgs(int row) { NewRowNo = row; }
        }

        public class RowColChangeEventArgs : EventArgs
        {
            public int OldRow { get; }
            public int OldCol { get; }
            public int NewRow { get; }
            public int NewCol { get; }
            public RowColChangeEventArgs(int oldRow, int oldCol, int newRow, int newCol) { OldRow = oldRow; OldCol = oldCol; NewRow = newRow; NewCol = newCol; }
        }

        public class MyCanDeleteRowEventArgs : EventArgs
        {
            public int RowNo { get; }
            public bool Cancel { get; set; }
            /// <summary>Why the row may not be deleted; shown to the user when Cancel is set.</summary>
            public string strError { get; set; }
            public MyCanDeleteRowEventArgs(int row) { RowNo = row; }
        }

        public class MyCanInsertRowEventArgs : EventArgs
        {
            public int RowNo { get; }
            public bool Cancel { get; set; }
            public MyCanInsertRowEventArgs(int row) { RowNo = row; }
        }

        /// <summary>KeyCode is the Windows virtual-key code; Shift holds 1 for Shift, 2 for Ctrl, 4 for Alt.</summary>
        public class KeyDownEventArgs : EventArgs
        {
            public int KeyCode { get; }
            public int Shift { get; }
            public bool Handled { get; set; }
            public KeyDownEventArgs(int keyCode, int shift) { KeyCode = keyCode; Shift = shift; }
        }

        public class KeyPressEventArgs : EventArgs
        {
            public int KeyAscii { get; }
            public bool Handled { get; set; }
            public KeyPressEventArgs(int keyAscii) { KeyAscii = keyAscii; }
        }

        /// <summary>Raised for each pasted cell; clearing Continue stops the rest of the paste.</summary>
        public class AfterCopyPasteEventArgs : EventArgs
        {
            public int RowNo { get; }
            public int ColNo { get; }
            public bool Continue { get; set; } = true;
            public AfterCopyPasteEventArgs(int row, int col) { RowNo = row; ColNo = col; }
        }

        #endregion

        #region Events

        public event EventHandler<MyGridTextChangedEventArgs> MyGridTextChanged;
        public event EventHandler<MyColEntryDoneEventArgs> MyColEntryDone;
        public event EventHandler<ValidateColEventArgs> ValidateCol;
        public event EventHandler<ValidateRowEventArgs> ValidateRow;
        public event EventHandler<MyCanEditColEventArgs> MyCanEditCol;
        public event EventHandler<MyRowDeletedEventArgs> MyRowDeleted;
        public event EventHandler<MyRowChangedEventArgs> MyRowChanged;
        public event EventHandler<RowColChangeEventArgs> RowColChange;
        public event EventHandler<MyCanDeleteRowEventArgs> MyCanDeleteRow;
        public event EventHandler<MyCanInsertRowEventArgs> MyCanInsertRow;
        public new event EventHandler<KeyDownEventArgs> KeyDown;
        public event EventHandler<KeyPressEventArgs> KeyPress;
        public event EventHandler<AfterCopyPasteEventArgs> ActionAfterCopyPaste;
        public event EventHandler MyGotFocus;
        public event EventHandler MyLostFocus;
        /// <summary>Raised when Enter leaves the last column of the last row and ExitOnLastRow is set.</summary>
        public event EventHandler ExitFromLastRow;

        #endregion

        /// <summary>One grid row: the text of each column and whether each cell is highlighted.</summary>
        public class GridRow : INotifyPropertyChanged
        {
            private readonly List<string> cells = new List<string>();
            public ObservableCollection<bool> Highlights { get; } = new ObservableCollection<bool>();

            public GridRow(int columnCount) { Resize(columnCount); }

            public string this[int col]
            {
                get { return col >= 0 && col < cells.Count ? cells[col] : null; }
                set
                {
                    if (col < 0 || col >= cells.Count) return;
                    cells[col] = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
                }
            }

            internal void Resize(int columnCount)
            {
                while (cells.Count < columnCount) cells.Add("");
                while (Highlights.Count < columnCount) Highlights.Add(false);
                if (cells.Count > columnCount) cells.RemoveRange(columnCount, cells.Count - columnCount);
                while (Highlights.Count > columnCount) Highlights.RemoveAt(Highlights.Count - 1);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
            }

            public event PropertyChangedEventHandler PropertyChanged;
        }

        private sealed class HighlightBrushConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
                => value is bool b && b ? (object)Brushes.LightYellow : DependencyProperty.UnsetValue;
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
                => throw new NotSupportedException();
        }

        private static readonly HighlightBrushConverter highlightConverter = new HighlightBrushConverter();

        private readonly ObservableCollection<GridRow> rows = new ObservableCollection<GridRow>();
        private List<GridColDef> colDefs = new List<GridColDef>();
        private List<QuaraNex> editors = new List<QuaraNex>();
        private readonly Dictionary<int, QuaraNex> defaultEditors = new Dictionary<int, QuaraNex>();
        private readonly HashSet<QuaraNex> configured = new HashSet<QuaraNex>();
        private readonly HashSet<int> noTabStop = new HashSet<int>();
        private readonly TextBox findBox;
        private int fixedCols;
        private int lastRow = -1;
        private int lastCol = -1;
        private QuaraNex activeEditor;
        /// <summary>Set when a cell's box is opened: its first key takes the place of the old text (prepareKey).</summary>
        private bool replaceOnKey;

        /// <summary>The DataGrid the cells are shown in.</summary>
        public DataGrid dg { get; }

        public BusyGrid()
        {
            dg = new DataGrid
            {
                AutoGenerateColumns = false,
                CanUserAddRows = false,
                CanUserDeleteRows = false,
                CanUserSortColumns = false,
                CanUserReorderColumns = false,
                SelectionUnit = DataGridSelectionUnit.Cell,
                SelectionMode = DataGridSelectionMode.Single,
                HeadersVisibility = DataGridHeadersVisibility.Column,
                ItemsSource = rows
            };
            findBox = new TextBox { Visibility = Visibility.Collapsed };
            var panel = new DockPanel();
            DockPanel.SetDock(findBox, Dock.Top);
            panel.Children.Add(findBox);
            panel.Children.Add(dg);
            Content = panel;

            dg.BeginningEdit += dg_BeginningEdit;
            dg.PreparingCellForEdit += dg_PreparingCellForEdit;
            dg.CellEditEnding += dg_CellEditEnding;
            dg.CurrentCellChanged += dg_CurrentCellChanged;
            dg.PreviewKeyDown += dg_PreviewKeyDown;
            dg.PreviewTextInput += dg_PreviewTextInput;
            // A click in the open box places the caret there, and the typing goes in at it (as QuaraNex's mouse-up keeps a box's text).
            dg.PreviewMouseLeftButtonDown += (s, e) => { if (activeEditor != null && activeEditor.IsMouseOver) replaceOnKey = false; };
            findBox.TextChanged += (s, e) => findNext(false);
            findBox.PreviewKeyDown += findBox_PreviewKeyDown;
            IsKeyboardFocusWithinChanged += (s, e) =>
            {
                if ((bool)e.NewValue) MyGotFocus?.Invoke(this, EventArgs.Empty);
                else MyLostFocus?.Invoke(this, EventArgs.Empty);
            };
        }

        #region Layout and columns

        /// <summary>
        /// The number of leading columns that stay fixed and are never edited. Set after LoadColumns, the
        /// columns are laid out again with the fixed ones first (keeping the header and width already given
        /// to them), as LoadColumns makes them when FixedCols comes first.
        /// </summary>
        public int FixedCols
        {
            get { return fixedCols; }
            set
            {
                bool relayout = value != fixedCols && colDefs.Count > 0 && dg.Columns.Count > 0;
                var kept = dg.Columns.Take(value).Select(c => (c.Header, c.Width)).ToList();
                fixedCols = value;
                if (relayout)
                {
                    LoadColumns(colDefs);
                    for (int i = 0; i < kept.Count; i++) { dg.Columns[i].Header = kept[i].Header; dg.Columns[i].Width = kept[i].Width; }
                }
                dg.FrozenColumnCount = Math.Min(value, dg.Columns.Count);
            }
        }

        public double GridWidth
        {
            get { return double.IsNaN(Width) ? ActualWidth : Width; }
            set { Width = value; }
        }

        public double GridHeight
        {
            get { return double.IsNaN(Height) ? ActualHeight : Height; }
            set { Height = value; }
        }

        public bool AutoSkipNonEditableOnEntry { get; set; } = true;
        public bool ExitOnLastRow { get; set; }
        /// <summary>The rows the grid may grow to: Enter or Tab past the last row adds one while there are fewer (0: it never grows).</summary>
        public int MaxRows { get; set; }
        public bool ActionAfterCopyPasteEnabled { get; set; }

        public int RowCount => rows.Count;
        public int CurrentEditRow { get; private set; } = -1;
        public int CurrentEditCol { get; private set; } = -1;
        /// <summary>The grid column of the current cell, or -1.</summary>
        public int CurrentDisplayCol => dg.CurrentColumn == null ? -1 : dg.Columns.IndexOf(dg.CurrentColumn);

        /// <summary>
        /// Builds the columns: FixedCols fixed columns first (headers set by SetColumnHeader), then one
        /// column for each definition.
        /// </summary>
        public void LoadColumns(List<GridColDef> defs)
        {
            colDefs = defs ?? new List<GridColDef>();
            defaultEditors.Clear();
            dg.Columns.Clear();
            for (int i = 0; i < fixedCols; i++)
                dg.Columns.Add(makeColumn(i, "", 40, TextAlignment.Left, true));
            for (int i = 0; i < colDefs.Count; i++)
            {
                var def = colDefs[i];
                dg.Columns.Add(makeColumn(fixedCols + i, def.Name ?? "", def.Width, def.Alignment, def.IsReadOnly));
            }
            dg.FrozenColumnCount = Math.Min(fixedCols, dg.Columns.Count);
            foreach (var row in rows) row.Resize(dg.Columns.Count);
            configureEditors();
        }

        private DataGridColumn makeColumn(int index, string header, double width, TextAlignment alignment, bool readOnly)
        {
            var display = new FrameworkElementFactory(typeof(TextBlock));
            display.SetBinding(TextBlock.TextProperty, new Binding("[" + index + "]"));
            display.SetValue(TextBlock.TextAlignmentProperty, alignment);
            display.SetValue(TextBlock.PaddingProperty, new Thickness(2, 0, 2, 0));

            var cellStyle = new Style(typeof(DataGridCell));
            cellStyle.Setters.Add(new Setter(Control.BackgroundProperty,
                new Binding("Highlights[" + index + "]") { Converter = highlightConverter }));

            return new DataGridTemplateColumn
            {
                Header = header,
                Width = new DataGridLength(width),
                IsReadOnly = readOnly,
                CellTemplate = new DataTemplate { VisualTree = display },
                CellEditingTemplate = new DataTemplate { VisualTree = new FrameworkElementFactory(typeof(ContentControl)) },
                CellStyle = cellStyle
            };
        }

        /// <summary>The editors of the non-fixed columns, in column order.</summary>
        public void AssignEditors(List<QuaraNex> editorList)
        {
            editors = editorList ?? new List<QuaraNex>();
            configureEditors();
        }

        /// <summary>
        /// The editor of the given non-fixed column (0 = first column after the fixed ones): the one AssignEditors
        /// handed in, else a QuaraNex made once from the column's definition (EditorType "QuaraNex").
        /// </summary>
        public QuaraNex GetEditor(int editorIndex)
        {
            if (editorIndex < 0) return null;
            if (editorIndex < editors.Count && editors[editorIndex] != null) return editors[editorIndex];
            var def = GetColumnDef(editorIndex);
            if (def == null || def.IsReadOnly || def.EditorType != "QuaraNex") return null;
            if (!defaultEditors.TryGetValue(editorIndex, out QuaraNex editor))
            {
                editor = new QuaraNex { UsedForGrid = true };
                configureEditor(editor, def);
                defaultEditors[editorIndex] = editor;
            }
            return editor;
        }

        /// <summary>
        /// Gives an editor what its column's definition sets (box type, decimals, master list, limits, fixed list, hint)
        /// where the editor itself leaves it at its default, and a list or browse box its list and browse source
        /// (giveListAndBrowse); a screen's own settings on the editor stay.
        /// </summary>
        private void configureEditor(QuaraNex editor, GridColDef def)
        {
            if (editor == null || def == null || !configured.Add(editor)) return;
            if (editor.BoxType == 0 && def.BoxType != 0)
            {
                // Box type 1 resets the decimals (QuaraNex's OnBoxTypeChanged): the editor's own, else (left at QuaraNex's
                // default of 3, QuaraNexRTL.InitializeFields, as every grid-made editor is) the column's, follow it.
                int decimals = editor.MaxDecimal;
                editor.BoxType = def.BoxType;
                if (def.BoxType == 1) editor.MaxDecimal = decimals != 3 ? decimals : def.MaxDecimal;
            }
            if (editor.MasterType == 0) editor.MasterType = def.MasterType;
            if (editor.RecType == 0) editor.RecType = def.RecType;
            if (editor.MaxElmt == 0) editor.MaxElmt = def.MaxElmt;
            if (def.MaxChar > 0 && editor.MaxChar == 0) editor.MaxChar = def.MaxChar;
            if (def.FieldType != 0 && editor.FieldType == 0) editor.FieldType = def.FieldType;
            if (def.ShowListAtStartup) editor.ShowListAtStartup = true;
            if (def.AllowNegative) editor.AllowNegative = true;
            if (string.IsNullOrEmpty(editor.Hint)) editor.Hint = def.Hint;
            giveListAndBrowse(editor, def);
            foreach (string item in def.FixedListItems ?? new List<string>()) editor.AddListItem(item, null);
        }

        /// <summary>
        /// A list (4) or browse (5) box takes its keys from a browse source and shows them in a list box, as the pages set up
        /// a single box (UpdateBrowse with a CBrHelp1 of the master's record type, UpdateListBox): one the screen gave the
        /// editor stays, else the grid gives it a list box in a popup under the cell and, for a browse box, a CBrHelp1 of the
        /// editor's record type (the column's where the editor leaves it at 0, configureEditor).
        /// </summary>
        private static void giveListAndBrowse(QuaraNex editor, GridColDef def)
        {
            if (editor.BoxType != 4 && editor.BoxType != 5) return;
            if (editor.GetListBox() == null)
            {
                var list = new ListBox { MaxHeight = 220 };
                editor.UpdateListBox(list, new System.Windows.Controls.Primitives.Popup { Child = list, StaysOpen = true });
            }
            if (editor.BoxType != 5 || editor.Browse != null) return;
            var browse = new CBrHelp1();
            browse.MaxElmt = editor.MaxElmt > 0 ? editor.MaxElmt : 10;
            browse.ShowAllMasters = def?.ShowAllMasters ?? false;
            browse.RecType = editor.RecType;
            editor.UpdateBrowse(browse, false);
        }

        /// <summary>
        /// Enter or Tab in a list or browse box with its list open takes the highlighted row, as the box itself does
        /// (QuaraNex's Enter: the row cut to the box's length, the full row its ListValue).
        /// </summary>
        private static void takeListPick(QuaraNex editor)
        {
            if (editor.BoxType != 4 && editor.BoxType != 5) return;
            var list = editor.GetListBox();
            if (list == null || !list.IsVisible || list.SelectedItem == null) return;
            string item = list.SelectedItem.ToString();
            int length = editor.MaxChar > 0 ? Math.Min(editor.MaxChar, item.Length) : item.Length;
            editor.Text = item.Substring(0, length).TrimEnd();
            editor.ListValue = item;
            editor.SetListVisibility(false);
        }

        private void configureEditors()
        {
            for (int i = 0; i < editors.Count && i < colDefs.Count; i++) configureEditor(editors[i], colDefs[i]);
        }

        /// <summary>The definition of the given non-fixed column.</summary>
        public GridColDef GetColumnDef(int editorIndex)
            => editorIndex >= 0 && editorIndex < colDefs.Count ? colDefs[editorIndex] : null;

        /// <summary>Replaces the pick list of the given non-fixed column's editor.</summary>
        public void UpdateColumnList(int editorIndex, List<string> items)
        {
            var def = GetColumnDef(editorIndex);
            if (def != null) def.FixedListItems = new List<string>(items ?? new List<string>());
            var editor = GetEditor(editorIndex);
            if (editor == null) return;
            editor.ClearList();
            editor.ResetFilterCache();
            foreach (var item in items ?? new List<string>())
                editor.AddListItem(item, null);
        }

        public void SetColumnHeader(int col, string header)
        {
            if (col >= 0 && col < dg.Columns.Count) dg.Columns[col].Header = header;
        }

        public void SetColumnWidth(int col, double width)
        {
            if (col >= 0 && col < dg.Columns.Count) dg.Columns[col].Width = new DataGridLength(width);
        }

        /// <summary>The width of a shown column; 0 for a hidden one.</summary>
        public double GetColumnWidth(int col)
        {
            if (col < 0 || col >= dg.Columns.Count) return 0;
            var column = dg.Columns[col];
            return column.Visibility == Visibility.Visible ? column.Width.DisplayValue : 0;
        }

        public void SetColumnVisibility(int col, bool visible)
        {
            if (col >= 0 && col < dg.Columns.Count)
                dg.Columns[col].Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }

        public void SetColumnVisible(int col, bool visible) => SetColumnVisibility(col, visible);

        /// <summary>A column without a tab stop is skipped when Enter or Tab moves to the next cell.</summary>
        public void SetColumnTabStop(int col, bool tabStop)
        {
            if (tabStop) noTabStop.Remove(col);
            else noTabStop.Add(col);
        }

        public bool IsColumnTabbable(int col)
        {
            if (col < fixedCols || col >= dg.Columns.Count) return false;
            var column = dg.Columns[col];
            return column.Visibility == Visibility.Visible && !column.IsReadOnly && !noTabStop.Contains(col);
        }

        /// <summary>Makes the grid as wide as its shown columns plus the given margin.</summary>
        public void RefreshGridWidth(int extra)
        {
            double total = 0;
            for (int i = 0; i < dg.Columns.Count; i++) total += GetColumnWidth(i);
            GridWidth = (int)Math.Ceiling(total) + extra;
        }

        /// <summary>Lets the last shown column take the room left over.</summary>
        public void FillColumns()
        {
            var last = dg.Columns.LastOrDefault(c => c.Visibility == Visibility.Visible);
            if (last != null) last.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
        }

        public void RefreshView() => dg.Items.Refresh();

        #endregion

        #region Rows and cells

        /// <summary>Sets the grid to the given number of blank rows.</summary>
        public void AddRows(int count)
        {
            rows.Clear();
            AppendRows(count);
        }

        public void AppendRows(int count)
        {
            for (int i = 0; i < count; i++) rows.Add(new GridRow(dg.Columns.Count));
        }

        public string GetGridText(int row, int col)
            => row >= 0 && row < rows.Count ? rows[row][col] : null;

        /// <summary>Writes a cell; a changed text raises MyGridTextChanged, as the pages expect of it.</summary>
        public void SetGridText(int row, int col, string text)
        {
            if (setCell(row, col, text)) MyGridTextChanged?.Invoke(this, new MyGridTextChangedEventArgs(row, col, text ?? ""));
        }

        /// <summary>Writes a cell without raising anything; true when its text changed.</summary>
        private bool setCell(int row, int col, string text)
        {
            string old = GetGridText(row, col);
            if (old == null) return false;
            rows[row][col] = text ?? "";
            return old != (text ?? "");
        }

        public void SetCellHighlight(int row, int col, bool highlight)
        {
            if (row < 0 || row >= rows.Count) return;
            var marks = rows[row].Highlights;
            if (col >= 0 && col < marks.Count) marks[col] = highlight;
        }

        #endregion

        #region Editing

        /// <summary>The text in the editor of the cell being edited, or null when no cell is being edited.</summary>
        public string GetActiveEditorText() => activeEditor?.Text;

        public void SetActiveEditorText(string text)
        {
            if (activeEditor != null) activeEditor.Text = text ?? "";
        }

        /// <summary>Ends the edit of the current cell and keeps what its editor holds.</summary>
        public void ForceCommitCurrentEditor()
        {
            if (activeEditor != null) dg.CommitEdit(DataGridEditingUnit.Cell, true);
        }

        /// <summary>Opens the given cell's editor from the keyboard (the pages reach it by reflection as ShowEditor(row, col, null, true)).</summary>
        private void ShowEditor(int row, int col, MouseButtonEventArgs e, bool fromKeyboard) => PositionCursorOnCell(row, col);

        /// <summary>Moves to the given cell and starts editing it.</summary>
        public void PositionCursorOnCell(int row, int col)
        {
            if (row < 0 || row >= rows.Count || col < 0 || col >= dg.Columns.Count) return;
            dg.CurrentCell = new DataGridCellInfo(rows[row], dg.Columns[col]);
            dg.ScrollIntoView(rows[row], dg.Columns[col]);
            if (activeEditor != null && row == CurrentEditRow && col == CurrentEditCol)
            {
                // The cell is open already (BeginEdit does nothing on it): its box keeps or takes back the caret, a box
                // focused again taking its first key in place of its text as a box just opened does.
                if (!activeEditor.innerTextBox.IsKeyboardFocused && activeEditor.innerTextBox.Focus()) replaceOnKey = true;
                return;
            }
            dg.Focus();
            dg.BeginEdit();
        }

        private int rowOf(object item) => item is GridRow r ? rows.IndexOf(r) : -1;

        private void dg_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            int row = rowOf(e.Row.Item);
            int col = dg.Columns.IndexOf(e.Column);
            if (col < fixedCols || GetEditor(col - fixedCols) == null)
            {
                e.Cancel = true;
                return;
            }
            var args = new MyCanEditColEventArgs(row, col);
            MyCanEditCol?.Invoke(this, args);
            if (args.Cancel)
            {
                e.Cancel = true;
                if (!string.IsNullOrEmpty(args.strError))
                    PopupService.Instance.ShowError("Can't Edit !", args.strError);
            }
        }

        private void dg_PreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
        {
            int row = rowOf(e.Row.Item);
            int col = dg.Columns.IndexOf(e.Column);
            var editor = GetEditor(col - fixedCols);
            (e.EditingElement as FrameworkElement)?.ApplyTemplate();
            var host = findChild<ContentControl>(e.EditingElement);
            if (editor == null || host == null) return;
            if (editor.Parent is ContentControl oldHost) oldHost.Content = null;
            giveListAndBrowse(editor, GetColumnDef(col - fixedCols));
            editor.Text = GetGridText(row, col) ?? "";
            host.Content = editor;
            activeEditor = editor;
            replaceOnKey = true;
            CurrentEditRow = row;
            CurrentEditCol = col;
            // The typing goes to the box's inner text box (the QuaraNex itself takes no focus), once it is laid out.
            if (!editor.innerTextBox.Focus())
                Dispatcher.BeginInvoke(new Action(() => { if (activeEditor == editor) editor.innerTextBox.Focus(); }), System.Windows.Threading.DispatcherPriority.Loaded);
        }

        private void dg_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            var editor = activeEditor;
            int row = CurrentEditRow;
            int col = CurrentEditCol;
            if (editor == null) return;

            if (e.EditAction == DataGridEditAction.Commit)
            {
                // The typed text is in the grid while ValidateCol runs (pages read it with GetGridText); a refused one is taken back.
                string text = editor.Text ?? "";
                string old = GetGridText(row, col) ?? "";
                setCell(row, col, text);
                var check = new ValidateColEventArgs(row, col);
                ValidateCol?.Invoke(this, check);
                if (check.Cancel)
                {
                    setCell(row, col, old);
                    e.Cancel = true;
                    if (!string.IsNullOrEmpty(check.ErrorMessage))
                        PopupService.Instance.ShowError("Invalid Entry !", check.ErrorMessage);
                    return;
                }
                releaseEditor(editor);
                if (text != old) MyGridTextChanged?.Invoke(this, new MyGridTextChangedEventArgs(row, col, text, true));
                MyColEntryDone?.Invoke(this, new MyColEntryDoneEventArgs(row, col));
                return;
            }
            releaseEditor(editor);
        }

        private void releaseEditor(QuaraNex editor)
        {
            editor.SetListVisibility(false);
            if (editor.Parent is ContentControl host) host.Content = null;
            activeEditor = null;
            CurrentEditRow = -1;
            CurrentEditCol = -1;
        }

        private void dg_CurrentCellChanged(object sender, EventArgs e)
        {
            int newRow = rowOf(dg.CurrentItem);
            int newCol = CurrentDisplayCol;
            if (newRow < 0 || newCol < 0) return;
            if (newRow == lastRow && newCol == lastCol) return;

            if (lastRow >= 0 && newRow != lastRow)
            {
                var check = new ValidateRowEventArgs(lastRow);
                ValidateRow?.Invoke(this, check);
                if (check.Cancel)
                {
                    if (!string.IsNullOrEmpty(check.ErrorMessage))
                        PopupService.Instance.ShowError("Invalid Entry !", check.ErrorMessage);
                    int backRow = lastRow, backCol = lastCol;
                    Dispatcher.BeginInvoke(new Action(() => moveTo(backRow, backCol, false)));
                    return;
                }
            }

            int oldRow = lastRow, oldCol = lastCol;
            lastRow = newRow;
            lastCol = newCol;
            RowColChange?.Invoke(this, new RowColChangeEventArgs(oldRow, oldCol, newRow, newCol));
            if (newRow != oldRow) MyRowChanged?.Invoke(this, new MyRowChangedEventArgs(newRow));

            if (AutoSkipNonEditableOnEntry && !IsColumnTabbable(newCol) && newCol >= fixedCols)
            {
                int next = nextTabbable(newCol);
                if (next >= 0) Dispatcher.BeginInvoke(new Action(() => moveTo(newRow, next, false)));
            }
        }

        private void moveTo(int row, int col, bool edit)
        {
            if (row < 0 || row >= rows.Count || col < 0 || col >= dg.Columns.Count) return;
            dg.CurrentCell = new DataGridCellInfo(rows[row], dg.Columns[col]);
            dg.ScrollIntoView(rows[row], dg.Columns[col]);
            if (edit) dg.BeginEdit();
        }

        private int nextTabbable(int fromCol)
        {
            for (int c = fromCol + 1; c < dg.Columns.Count; c++)
                if (IsColumnTabbable(c)) return c;
            return -1;
        }

        private int firstTabbable() => nextTabbable(fixedCols - 1);

        /// <summary>Enter and Tab move to the next editable cell, then to the next row.</summary>
        private void moveNext()
        {
            int row = rowOf(dg.CurrentItem);
            int col = CurrentDisplayCol;
            if (row < 0) return;
            int next = nextTabbable(col);
            if (next >= 0)
            {
                moveTo(row, next, true);
                return;
            }
            if (row + 1 >= rows.Count && rows.Count < MaxRows) AppendRows(1);
            if (row + 1 < rows.Count)
            {
                moveTo(row + 1, firstTabbable(), true);
                return;
            }
            if (ExitOnLastRow) ExitFromLastRow?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Keys

        private static int shiftState()
        {
            var m = Keyboard.Modifiers;
            return ((m & ModifierKeys.Shift) != 0 ? 1 : 0) | ((m & ModifierKeys.Control) != 0 ? 2 : 0) | ((m & ModifierKeys.Alt) != 0 ? 4 : 0);
        }

        private void dg_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            var args = new KeyDownEventArgs(KeyInterop.VirtualKeyFromKey(key), shiftState());
            KeyDown?.Invoke(this, args);
            if (args.Handled)
            {
                e.Handled = true;
                return;
            }

            bool ctrl = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
            // The caret moved or the text edited in place: the next key goes in at the caret (QuaraNex's own keys for this).
            if (ctrl || key == Key.Left || key == Key.Right || key == Key.Home || key == Key.End || key == Key.Delete) replaceOnKey = false;
            if ((key == Key.Enter || key == Key.Tab) && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (activeEditor != null) takeListPick(activeEditor);
                if (activeEditor != null && !dg.CommitEdit(DataGridEditingUnit.Cell, true))
                {
                    e.Handled = true;
                    return;
                }
                if (activeEditor != null) { e.Handled = true; return; }
                e.Handled = true;
                moveNext();
            }
            else if (key == Key.F9 && Keyboard.Modifiers == ModifierKeys.None)
            {
                // F9 deletes the row ("Delete Row = F9").
                e.Handled = true;
                deleteCurrentRow();
            }
            else if (ctrl && key == Key.I && MyCanInsertRow != null)
            {
                // Only a page that takes part in insertion (MyCanInsertRow) gets a row: the others keep their rows' data by index.
                e.Handled = true;
                insertRowAtCurrent();
            }
            else if (ctrl && key == Key.V && ActionAfterCopyPasteEnabled && activeEditor == null)
            {
                e.Handled = true;
                pasteFromClipboard();
            }
            else if (key == Key.F3 && Keyboard.Modifiers == ModifierKeys.None)
            {
                e.Handled = true;
                HandleF3FromEditor();
            }
            else if (key == Key.F2 && IsInFindMode)
            {
                e.Handled = true;
                findNext(true);
            }
            else if (key == Key.Escape && IsInFindMode)
            {
                e.Handled = true;
                CloseFindMode();
            }
        }

        private void dg_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (string.IsNullOrEmpty(e.Text)) return;
            var args = new KeyPressEventArgs(e.Text[0]);
            KeyPress?.Invoke(this, args);
            if (args.Handled)
            {
                e.Handled = true;
                return;
            }
            if (activeEditor != null)
            {
                prepareKey(activeEditor, e.Text[0]);
                return;
            }
            // Typing on a selected cell starts its edit with that key, which takes the place of the cell's text (the cells
            // are template columns, which start no edit on typing; the key, sent to the box, goes through prepareKey).
            if (char.IsControl(e.Text[0]) || !dg.BeginEdit() || activeEditor == null) return;
            e.Handled = true;
            var editor = activeEditor;
            string text = e.Text;
            if (string.IsNullOrWhiteSpace(text)) return;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (activeEditor != editor) return;
                editor.innerTextBox.Focus();
                editor.SendKeyToInnerTextBox(text);
            }), System.Windows.Threading.DispatcherPriority.Loaded);
        }

        /// <summary>
        /// Readies the open cell's box for a key typed into it, before the box's own handling (QuaraNex's PreviewTextInput runs
        /// after the grid's). The first key in a box just opened takes the place of its text where the caret was left at the
        /// start, as QuaraNex clears a box that is not used for a grid on its first key. A list or browse box with its list
        /// closed opens it first: QuaraNex filters the list from the text with the key, then opens a closed list from the text
        /// as it was before the key, which would leave the whole list showing with its first row highlighted.
        /// </summary>
        private void prepareKey(QuaraNex editor, char key)
        {
            var box = editor.innerTextBox;
            if (char.IsControl(key) || !box.IsKeyboardFocused || !editor.CanBeChanged) return;
            if (replaceOnKey && editor.BoxType != 6 && editor.BoxType != 7 && box.CaretIndex == 0 && box.SelectionLength == 0) box.Text = "";
            replaceOnKey = false;
            var list = editor.GetListBox();
            if ((editor.BoxType == 4 || editor.BoxType == 5) && list != null && !listShown(list)) editor.ShowList(false);
        }

        /// <summary>Whether a box's list is open: the popup it is in, else the list itself (as QuaraNex tells it).</summary>
        private static bool listShown(ListBox list)
        {
            for (DependencyObject p = list; p != null; p = LogicalTreeHelper.GetParent(p))
                if (p is System.Windows.Controls.Primitives.Popup popup) return popup.IsOpen;
            return list.Visibility == Visibility.Visible;
        }

        private void deleteCurrentRow()
        {
            int row = rowOf(dg.CurrentItem);
            if (row < 0) return;
            var ask = new MyCanDeleteRowEventArgs(row);
            MyCanDeleteRow?.Invoke(this, ask);
            if (ask.Cancel)
            {
                if (!string.IsNullOrEmpty(ask.strError))
                    Presentation.Services.PopupService.Instance.ShowError("Can't Delete !", ask.strError);
                return;
            }
            dg.CancelEdit();
            rows.RemoveAt(row);
            rows.Add(new GridRow(dg.Columns.Count));
            lastRow = -1;
            MyRowDeleted?.Invoke(this, new MyRowDeletedEventArgs(row));
        }

        private void insertRowAtCurrent()
        {
            int row = rowOf(dg.CurrentItem);
            if (row < 0) return;
            var ask = new MyCanInsertRowEventArgs(row);
            MyCanInsertRow?.Invoke(this, ask);
            if (ask.Cancel) return;
            dg.CancelEdit();
            rows.Insert(row, new GridRow(dg.Columns.Count));
            lastRow = -1;
        }

        /// <summary>Pastes tab-separated clipboard text from the current cell on, one grid row per line.</summary>
        private void pasteFromClipboard()
        {
            int startRow = rowOf(dg.CurrentItem);
            int startCol = CurrentDisplayCol;
            if (startRow < 0 || startCol < 0 || !Clipboard.ContainsText()) return;
            var lines = Clipboard.GetText().Replace("\r\n", "\n").TrimEnd('\n').Split('\n');
            for (int i = 0; i < lines.Length && startRow + i < rows.Count; i++)
            {
                var values = lines[i].Split('\t');
                for (int j = 0; j < values.Length && startCol + j < dg.Columns.Count; j++)
                {
                    int row = startRow + i, col = startCol + j;
                    if (col < fixedCols) continue;
                    setCell(row, col, values[j]);
                    MyGridTextChanged?.Invoke(this, new MyGridTextChangedEventArgs(row, col, values[j], true));
                    var after = new AfterCopyPasteEventArgs(row, col);
                    ActionAfterCopyPaste?.Invoke(this, after);
                    if (!after.Continue) return;
                }
            }
        }

        #endregion

        #region Find mode

        /// <summary>True while the find box above the grid is open (F3; F2 finds the next match, Esc closes it).</summary>
        public bool IsInFindMode => findBox.Visibility == Visibility.Visible;

        /// <summary>F3, also when pressed in a cell's editor: ends the edit and opens the find box.</summary>
        public void HandleF3FromEditor()
        {
            ForceCommitCurrentEditor();
            openFindMode();
        }

        private void openFindMode()
        {
            findBox.Text = "";
            findBox.Visibility = Visibility.Visible;
            findBox.Focus();
        }

        public void CloseFindMode()
        {
            findBox.Visibility = Visibility.Collapsed;
            dg.Focus();
        }

        private void findBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) { e.Handled = true; CloseFindMode(); }
            else if (e.Key == Key.F2 || e.Key == Key.Enter) { e.Handled = true; findNext(true); }
        }

        /// <summary>Moves to the first row at or after the current one (after it for a next match) whose cell in the current column holds the find text.</summary>
        private void findNext(bool after)
        {
            string text = findBox.Text;
            int col = CurrentDisplayCol >= 0 ? CurrentDisplayCol : Math.Max(fixedCols, 0);
            if (string.IsNullOrEmpty(text) || col >= dg.Columns.Count) return;
            int start = Math.Max(rowOf(dg.CurrentItem), 0) + (after ? 1 : 0);
            for (int n = 0; n < rows.Count; n++)
            {
                int row = (start + n) % rows.Count;
                if ((GetGridText(row, col) ?? "").IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    moveTo(row, col, false);
                    return;
                }
            }
        }

        #endregion

        private static T findChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null) return null;
            if (parent is T self) return self;
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var found = findChild<T>(VisualTreeHelper.GetChild(parent, i));
                if (found != null) return found;
            }
            if (parent is ContentPresenter presenter && presenter.Content is T content) return content;
            return null;
        }
    }
}
