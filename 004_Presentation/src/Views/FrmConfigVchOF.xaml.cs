/*
 * Code-behind for a page where each grid row defines one optional field: its name, a type picked
 * from a fixed list, decimal places and a Y/N flag. Grid events copy cell edits into the view
 * model's rows, and a type change rewrites the two dependent columns. ValidateCol captures the
 * type editor's text before commit, and MyColEntryDone writes that text back if the grid stored a
 * different value, so both share the pending fields and rely on validation firing before entry
 * done. After a field name is entered, the type editor is opened on the same row through
 * BusyGrid's non-public ShowEditor, found by reflection. F2 runs the save command.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Controller.DTOs;
using Controller.Helpers;
using Presentation.Controls;
using Presentation.Data;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmConfigVchOF : Page
    {
        private FrmConfigVchOFViewModel? vm;
        /// <summary>
        /// Row and column -1 mean nothing is pending. ValidateCol sets them and MyColEntryDone
        /// consumes and resets them.
        /// </summary>
        private int _pendingCommitRow = -1;
        private int _pendingCommitCol = -1;
        /// <summary>
        /// Editor for grid column 2 (Type). It is kept so its typed or list value can be read
        /// during validation and its list reopened.
        /// </summary>
        private QuaraNex? _typeEditor;
        private string? _pendingCommitText;
        /// <summary>
        /// Static, so the reflection lookup happens once and is shared by every instance of the
        /// page.
        /// </summary>
        private static MethodInfo? s_showEditorMethod;

        public FrmConfigVchOF()
        {
            this.InitializeComponent();
            ThemeManager.Attach(this);
            this.vm = new FrmConfigVchOFViewModel();
            this.DataContext = this.vm;

            this.PreviewKeyDown += (s, e) =>
            {
                // The key stays unhandled when saving is not allowed, so F2 then reaches other
                // handlers.
                if (e.Key == Key.F2)
                {
                    if (this.vm?.SaveCommand?.CanExecute(null) == true)
                    {
                        this.vm.SaveCommand.Execute(null);
                        e.Handled = true;
                    }
                }
            };

            this.initializeGrid();

            this.Loaded += (s, e) =>
            {
                // Queued at Input priority so focus moves after the page has loaded, and then to
                // the grid's first focusable element.
                this.Dispatcher.BeginInvoke(() =>
                {
                    this.GrdConfigVchOF.Focus();
                    this.GrdConfigVchOF.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
                }, DispatcherPriority.Input);
            };
        }

        private void initializeGrid()
        {
            this.GrdConfigVchOF.FixedCols = 1;
            this.GrdConfigVchOF.GridWidth = 720;
            this.GrdConfigVchOF.GridHeight = 380;
            // The "#" entry sits at index 0 but is left out of LoadColumns; column 0 gets its
            // header and width set directly instead. The Type list offers only the names of type
            // codes 1, 5, 6 and 7.
            var columns = new List<GridColDef>
            {
                new GridColDef { Name = "#", Width = 50 },
                new GridColDef { Name = "Field Name", Width = 200, EditorType = "QuaraNex", Hint = "Enter field name", HasList = false, BoxType = 0, MaxChar = 20 },
                new GridColDef { Name = "Type", Width = 150, EditorType = "QuaraNex", Hint = "Select type", HasList = true, BoxType = 4, ShowListAtStartup = true, MaxChar = 10, FixedListItems = new List<string> { CommonFnc.dataType2Name(1), CommonFnc.dataType2Name(5), CommonFnc.dataType2Name(6), CommonFnc.dataType2Name(7) } },
                new GridColDef { Name = "Decimal Places", Width = 120, EditorType = "QuaraNex", Hint = "0-9", HasList = false, BoxType = 1, MaxChar = 1, MaxDecimal = 0 },
                new GridColDef { Name = "Maintain Master Database", Width = 200, EditorType = "QuaraNex", Hint = "Select Y/N", BoxType = 6, ShowListAtStartup = true }
            };
            // Twenty rows is the default; resizeGridForFields adds rows again once the view
            // model's field count is known.
            this.GrdConfigVchOF.AddRows(20);
            this.GrdConfigVchOF.LoadColumns(columns.GetRange(1, columns.Count - 1));
            this.GrdConfigVchOF.SetColumnHeader(0, "#");
            this.GrdConfigVchOF.SetColumnWidth(0, 50);

            for (int row = 0; row < 20; row++)
            {
                this.GrdConfigVchOF.SetGridText(row, 0, (row + 1).ToString());
            }

            // Order matches grid columns 1 to 4, so index 1 is the Type editor.
            var editors = new List<QuaraNex>
            {
                new QuaraNex { Hint = "Enter field name", MaxChar = 20 },
                new QuaraNex { Hint = "Select type" },
                new QuaraNex { Hint = "0-9", MaxChar = 1 },
                new QuaraNex { Hint = "Select Y/N" }
            };

            this._typeEditor = editors[1];
            this.GrdConfigVchOF.AssignEditors(editors);
            this.GrdConfigVchOF.MyGridTextChanged += this.grdConfigVchOF_MyGridTextChanged;
            this.GrdConfigVchOF.MyCanEditCol += this.grdConfigVchOF_MyCanEditCol;
            this.GrdConfigVchOF.MyColEntryDone += this.grdConfigVchOF_MyColEntryDone;
            this.GrdConfigVchOF.ValidateCol += this.grdConfigVchOF_ValidateCol;
        }

        private void grdConfigVchOF_MyCanEditCol(object sender, BusyGrid.MyCanEditColEventArgs e)
        {
            // Out-of-range rows leave e.Cancel unset, so the grid's default applies.
            if (this.vm == null || e.RowNo < 0 || e.RowNo >= this.vm.Rows.Count) return;

            var row = this.vm.Rows[e.RowNo];

            // A positive NoOfOptionalFields limits the active rows. For example, with 5, row 5
            // allows only column 1 and every other column is cancelled. A value of 0 applies no
            // limit.
            if (this.vm.NoOfOptionalFields > 0 && e.RowNo >= this.vm.NoOfOptionalFields)
            {
                if (e.ColNo != 1) e.Cancel = true;
                return;
            }

            // Column 1 is always editable and column 2 needs a field name. Column 3 opens only for
            // type code 5 and column 4 only for type code 1. A refused cell is also cleared so no
            // stale value stays visible.
            int dataType = CommonFnc.name2DataType(row.Type);

            switch (e.ColNo)
            {
                case 1:
                    break;
                case 2:
                    if (string.IsNullOrWhiteSpace(row.FieldName)) e.Cancel = true;
                    break;
                case 3:
                    if (dataType != 5)
                    {
                        e.Cancel = true;
                        this.GrdConfigVchOF.SetGridText(e.RowNo, e.ColNo, "");
                    }
                    break;
                case 4:
                    if (dataType != 1)
                    {
                        e.Cancel = true;
                        this.GrdConfigVchOF.SetGridText(e.RowNo, e.ColNo, "");
                    }
                    break;
            }
        }

        private void grdConfigVchOF_MyGridTextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            int rowNo = e.p_Row;
            int colNo = e.p_Col;
            string? newValue = e.p_Contents;

            if (this.vm == null || rowNo < 0 || rowNo >= this.vm.Rows.Count) return;
            // Rows beyond the limit get their cell blanked and never reach the view model.
            if (this.vm.NoOfOptionalFields > 0 && rowNo >= this.vm.NoOfOptionalFields)
            {
                this.GrdConfigVchOF.SetGridText(rowNo, colNo, "");
                return;
            }

            var row = this.vm.Rows[rowNo];

            // Maps grid columns to row properties. Column 2 also triggers updateRowForTypeChange,
            // and column 0 is ignored.
            switch (colNo)
            {
                case 1:
                    row.FieldName = newValue;
                    break;
                case 2:
                    row.Type = newValue;
                    this.updateRowForTypeChange(rowNo, row);
                    break;
                case 3:
                    row.DecimalPlaces = newValue;
                    break;
                case 4:
                    row.MaintainMasterDatabase = newValue;
                    break;
            }
        }

        /// <summary>
        /// Keeps columns 3 and 4 in line with the type code. Code 5 fills blank decimals with "0"
        /// and clears the flag. Code 1 clears decimals and defaults a blank flag to "N". Any other
        /// code clears both columns.
        /// </summary>
        private void updateRowForTypeChange(int row, VchOFRowViewModel rowVm)
        {
            int dataType = CommonFnc.name2DataType(rowVm.Type);

            if (dataType == 5)
            {
                if (string.IsNullOrWhiteSpace(rowVm.DecimalPlaces))
                {
                    // Grid and view model are both set so the default is shown and stored.
                    this.GrdConfigVchOF.SetGridText(row, 3, "0");
                    rowVm.DecimalPlaces = "0";
                }
                this.GrdConfigVchOF.SetGridText(row, 4, "");
            }
            else if (dataType == 1)
            {
                this.GrdConfigVchOF.SetGridText(row, 3, "");
                if (string.IsNullOrWhiteSpace(rowVm.MaintainMasterDatabase))
                {
                    rowVm.MaintainMasterDatabase = "N";
                }
                this.GrdConfigVchOF.SetGridText(row, 4, rowVm.MaintainMasterDatabase);
            }
            else
            {
                this.GrdConfigVchOF.SetGridText(row, 3, "");
                this.GrdConfigVchOF.SetGridText(row, 4, "");
            }
        }

        public void SetData(VchConfigDTO dto)
        {
            // The view model is loaded first so NoOfOptionalFields is known when sizing the grid,
            // and rows exist before the cells are filled.
            if (this.vm != null)
            {
                this.vm.SetData(dto);
                this.resizeGridForFields();
                this.refreshGridFromViewModel();
            }
        }

        private void resizeGridForFields()
        {
            // A field count of 0 falls back to the default 20 rows.
            int rowCount = this.vm!.NoOfOptionalFields > 0 ? this.vm.NoOfOptionalFields : 20;
            this.GrdConfigVchOF.AddRows(rowCount);

            const double rowHeaderHeight = 46;
            const double rowHeight = 48;
            const double maxGridHeight = 380;

            // Height grows with rows and is capped at 380. For example, 3 rows give 3*48+46 = 190,
            // while 7 rows give 382, which is capped to 380.
            double tableHeight = rowCount * rowHeight + rowHeaderHeight;
            this.GrdConfigVchOF.GridHeight = Math.Min(tableHeight, maxGridHeight);

            for (int row = 0; row < rowCount; row++)
            {
                this.GrdConfigVchOF.SetGridText(row, 0, (row + 1).ToString());
            }
        }

        private void grdConfigVchOF_ValidateCol(object sender, BusyGrid.ValidateColEventArgs e)
        {
            // Only the Type column is checked. The editor's text is used, falling back to its
            // ListValue when the text is blank.
            if (e.p_ColNo == 2 && this.vm != null && e.p_RowNo >= 0 && e.p_RowNo < this.vm.Rows.Count)
            {
                var text = (this._typeEditor?.Text ?? "").Trim();
                if (string.IsNullOrEmpty(text))
                {
                    text = (this._typeEditor?.ListValue ?? "").Trim();
                }

                this._pendingCommitText = text;
                this._pendingCommitRow = e.p_RowNo;
                this._pendingCommitCol = e.p_ColNo;

                var row = this.vm.Rows[e.p_RowNo];
                // A blank type is refused only when the row has a field name. The list is then
                // reopened at Background priority so the user has to pick a type.
                if (string.IsNullOrWhiteSpace(text) && !string.IsNullOrWhiteSpace(row.FieldName))
                {
                    e.Cancel = true;
                    this.Dispatcher.BeginInvoke(() => this._typeEditor?.ShowList(false), DispatcherPriority.Background);
                }
            }
        }

        private void grdConfigVchOF_MyColEntryDone(object sender, BusyGrid.MyColEntryDoneEventArgs e)
        {
            if (this.vm == null) return;

            // Runs only for the cell captured by ValidateCol. A non-empty grid value that differs
            // from the captured text is replaced, while an empty one is left as it is. The pending
            // state is cleared either way.
            if (this._pendingCommitRow == e.p_Row && this._pendingCommitCol == e.p_Col && this._pendingCommitText != null)
            {
                var currentValue = this.GrdConfigVchOF.GetGridText(e.p_Row, e.p_Col);
                if (!string.IsNullOrEmpty(currentValue) && currentValue != this._pendingCommitText)
                {
                    this.GrdConfigVchOF.SetGridText(e.p_Row, e.p_Col, this._pendingCommitText);
                }
                this._pendingCommitText = null;
                this._pendingCommitRow = -1;
                this._pendingCommitCol = -1;
            }

            // Once a field name is entered, the type editor opens on the same row. This is queued
            // at ContextIdle, so it runs after higher-priority dispatcher work.
            if (e.p_Col == 1 && !string.IsNullOrWhiteSpace(this.vm.Rows[e.p_Row].FieldName))
            {
                int targetRow = e.p_Row;
                this.Dispatcher.BeginInvoke(() => this.openTypeEditorOnRow(targetRow), DispatcherPriority.ContextIdle);
            }

            int effRowCount = this.vm.NoOfOptionalFields > 0 ? this.vm.NoOfOptionalFields : 20;
            if (e.p_Row == effRowCount - 1)
            {
                int lastDataType = CommonFnc.name2DataType(this.vm.Rows[e.p_Row].Type);
                // Sets the last editable column of the final row from its type: 3 for code 5, 4
                // for code 1, otherwise 2. For example, when the last row has type code 1,
                // finishing column 4 moves focus to Save, but finishing column 2 does not.
                int maxCol = lastDataType == 5 ? 3 : lastDataType == 1 ? 4 : 2;
                if (e.p_Col >= maxCol)
                {
                    this.Dispatcher.BeginInvoke(() => this.BtnSave.Focus(), DispatcherPriority.ContextIdle);
                }
            }
        }

        private void openTypeEditorOnRow(int row)
        {
            // Looks up BusyGrid's non-public instance method ShowEditor and calls it for column 2
            // of the given row. If the method is absent or throws, the method returns without
            // opening the list.
            s_showEditorMethod ??= typeof(BusyGrid).GetMethod("ShowEditor", BindingFlags.NonPublic | BindingFlags.Instance);
            if (s_showEditorMethod == null) return;

            try
            {
                s_showEditorMethod.Invoke(this.GrdConfigVchOF, new object[] { row, 2, null!, true });
            }
            catch { return; }

            // The type list opens only after the editor has been shown, queued at Input priority.
            this.Dispatcher.BeginInvoke(() => this._typeEditor?.ShowList(false), DispatcherPriority.Input);
        }

        private void refreshGridFromViewModel()
        {
            if (this.vm == null || this.vm.Rows == null) return;

            // At most 20 rows are copied. Null strings in the view model show as empty cells.
            for (int i = 0; i < this.vm.Rows.Count && i < 20; i++)
            {
                var row = this.vm.Rows[i];
                this.GrdConfigVchOF.SetGridText(i, 1, row.FieldName ?? string.Empty);
                this.GrdConfigVchOF.SetGridText(i, 2, row.Type ?? string.Empty);
                this.GrdConfigVchOF.SetGridText(i, 3, row.DecimalPlaces ?? string.Empty);
                this.GrdConfigVchOF.SetGridText(i, 4, row.MaintainMasterDatabase ?? string.Empty);
            }
        }
    }
}
