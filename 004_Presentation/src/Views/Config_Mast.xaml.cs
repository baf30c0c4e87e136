/*
 * Code-behind for a page that edits one type's configuration: the type, how many optional fields
 * it has (up to 10), which elements show in a list, and how many extra dropdown fields it has (up
 * to 3), with two grids for the per-field details. The constructor creates the view model,
 * subscribes to its events, sets up the input boxes and then builds both grids. Text-change
 * handlers write into vm and redraw the grids from vm. When vm raises RequestSyncFromGrid, the
 * grid cells are copied back into vm's row collections. After a successful save or a close
 * request, the page navigates back. F2 runs the save command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation;
using Presentation.Controls;
using Presentation.ViewModels;
using Presentation.Services;
using Presentation.Data;

namespace Presentation.Views
{
    public partial class Config_Mast : Page
    {
        /// <summary>
        /// Created once in the constructor. Every handler, refresh and sync method reads or writes
        /// this same instance.
        /// </summary>
        private MastConfigViewModel vm;
        /// <summary>
        /// True only while RefreshGridsFromViewModel writes the three count and list text boxes.
        /// Their change handlers check it and return, so refreshed text is not pushed back into vm.
        /// TxtType's handler does not check it, because the refresh never writes TxtType.
        /// </summary>
        private bool _isRefreshing = false;

        public Config_Mast()
        {
            // Must run first: the named controls used below (BusyPG, the grids and the text boxes)
            // come from the XAML and are not usable until it runs.
            InitializeComponent();

            // Attach to the global theme manager
            ThemeManager.Attach(this);

            // Create ViewModel
            vm = new MastConfigViewModel();
            // Bindings in the XAML resolve against vm from this point on.
            this.DataContext = vm;

            // Wire up events
            vm.StartProgressRequested += (duration) => BusyPG.Start(duration, false);
            vm.CompleteProgressRequested += () => BusyPG.Complete();
            // RequestClose and SaveSuccessful are handled the same way: both only step back in
            // navigation history.
            vm.RequestClose += ViewModel_RequestClose;
            vm.RequestSyncFromGrid += ViewModel_RequestSyncFromGrid;
            vm.AddnInfoOptionsChanged += ViewModel_AddnInfoOptionsChanged;
            vm.SaveSuccessful += ViewModel_SaveSuccessful;

            // Add keyboard shortcut
            this.KeyDown += Config_Mast_KeyDown;

            // Initialize controls and grids
            InitializeControls();
            // Runs after vm exists, because SetupDropdownFieldsGrid fills its field list from
            // vm.AddnInfoOptions.
            InitializeGrids();
        }

        #region ViewModel Event Handlers

        /// <summary>
        /// If there is no page to go back to, nothing happens and the page stays open.
        /// </summary>
        private void ViewModel_RequestClose(object sender, EventArgs e)
        {
            // Request back navigation
            if (Presentation.Services.NavigationService.Instance.CanGoBack)
            {
                Presentation.Services.NavigationService.Instance.GoBack();
            }
        }

        /// <summary>
        /// Optional fields are synced before dropdown fields. Each sync first commits the grid's
        /// open editor, so a cell still being typed in is included.
        /// </summary>
        private void ViewModel_RequestSyncFromGrid(object sender, EventArgs e)
        {
            SyncOptionalFieldsGridToViewModel();
            SyncDropdownFieldsGridToViewModel();
        }

        private void ViewModel_AddnInfoOptionsChanged(object sender, EventArgs e)
        {
            // Update dropdown field column list when Add'n Info options change
            UpdateDropdownFieldsGridList();
        }

        /// <summary>
        /// Same navigation as ViewModel_RequestClose. With no back history, a successful save
        /// leaves the page open.
        /// </summary>
        private void ViewModel_SaveSuccessful(object sender, EventArgs e)
        {
            if (Presentation.Services.NavigationService.Instance.CanGoBack)
            {
                Presentation.Services.NavigationService.Instance.GoBack();
            }
        }


        // Updates the dropdown field column's selectable list in the grid
        // when Add'n Info options change in the VM
        private void UpdateDropdownFieldsGridList()
        {
            // Copies the current options into a new list before handing them to the grid.
            List<string> list = vm.AddnInfoOptions.ToList();

            grdDropdownFields.UpdateColumnList(0, list);
        }

        #endregion

        #region Grid-to-ViewModel Sync Methods

        /// <summary>
        /// Syncs the Optional Fields grid to ViewModel
        /// </summary>
        private void SyncOptionalFieldsGridToViewModel()
        {
            // Force the grid to commit any in-progress cell edits
            grdOptionalFields.ForceCommitCurrentEditor();

            // The target row count is vm.OptionalFieldCount, not the number of rows the grid
            // shows. For example, with a count of 3 and 5 rows in vm, the second loop removes rows
            // 5 and 4 from the end and keeps the first 3.
            int requiredCount = vm.OptionalFieldCount;
            
            // Ensure ViewModel has correct number of rows
            while (vm.OptionalFields.Count < requiredCount)
            {
                // Padding rows are numbered by position. With 2 existing rows, the new row gets
                // SerialNo 3 and the defaults Text, 0 decimals and "N".
                vm.OptionalFields.Add(new MastConfigViewModel.OptionalFieldRow 
                { 
                    SerialNo = vm.OptionalFields.Count + 1,
                    FieldName = "",
                    FieldType = "Text",
                    DecimalPlaces = 0,
                    MaintainDB = "N"
                });
            }

            // Trims from the end, so the surviving rows keep their order and serial numbers.
            while (vm.OptionalFields.Count > requiredCount)
            {
                vm.OptionalFields.RemoveAt(vm.OptionalFields.Count - 1);
            }

            // Read values from grid and update ViewModel (only up to required count)
            for (int row = 0; row < requiredCount; row++)
            {
                // Grid columns: 0=Serial No, 1=Field Name, 2=Data Type, 3=Decimal Places, 4=Maintain DB
                string fieldName = grdOptionalFields.GetGridText(row, 1) ?? "";
                // The fallbacks apply only to a null cell, not an empty one.
                string fieldType = grdOptionalFields.GetGridText(row, 2) ?? "Text";
                string decimalStr = grdOptionalFields.GetGridText(row, 3) ?? "0";
                // A non-Text row shows a blank Maintain DB cell. That blank string is read back as
                // "" rather than "N", because only null falls back.
                string maintainDB = grdOptionalFields.GetGridText(row, 4) ?? "N";

                // A failed parse leaves decimals at 0. So a blank decimal cell on a non-Numeric
                // row, or text such as "abc", is stored as 0.
                int.TryParse(decimalStr, out int decimals);

                // Only the field name is trimmed. The type and Maintain DB values are copied
                // exactly as the cell holds them.
                vm.OptionalFields[row].FieldName = fieldName.Trim();
                vm.OptionalFields[row].FieldType = fieldType;
                vm.OptionalFields[row].DecimalPlaces = decimals;
                vm.OptionalFields[row].MaintainDB = maintainDB;
            }
        }

        /// <summary>
        /// Syncs the Dropdown Fields grid to ViewModel
        /// </summary>
        private void SyncDropdownFieldsGridToViewModel()
        {
            // Force the grid to commit any in-progress cell edits
            grdDropdownFields.ForceCommitCurrentEditor();

            // The count comes from vm.AdditionalDropdownCount, which
            // TxtAdditionalField_TextChanged keeps at 3 or less.
            int requiredCount = vm.AdditionalDropdownCount;
            
            while (vm.DropdownFields.Count < requiredCount)
            {
                // Padding rows are numbered by position and default to a width of 10.
                vm.DropdownFields.Add(new MastConfigViewModel.DropdownFieldRow 
                { 
                    SerialNo = vm.DropdownFields.Count + 1,
                    FieldName = "",
                    Width = 10
                });
            }

            while (vm.DropdownFields.Count > requiredCount)
            {
                vm.DropdownFields.RemoveAt(vm.DropdownFields.Count - 1);
            }

            // Rows beyond requiredCount in the grid are never read.
            for (int row = 0; row < requiredCount; row++)
            {
                // Grid columns: 0=Serial No, 1=Field Name, 2=Width
                string fieldName = grdDropdownFields.GetGridText(row, 1) ?? "";
                string widthStr = grdDropdownFields.GetGridText(row, 2) ?? "10";

                // The "10" fallback covers only a null cell. An empty or non-numeric width cell
                // fails the parse and is stored as 0, not 10.
                int.TryParse(widthStr, out int width);

                vm.DropdownFields[row].FieldName = fieldName.Trim();
                vm.DropdownFields[row].Width = width;
            }
        }

        #endregion

        #region Keyboard Shortcuts

        /// <summary>
        /// F2 is marked handled even when the save command cannot run, so the key never reaches
        /// other handlers.
        /// </summary>
        private void Config_Mast_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                e.Handled = true;
                if (vm.SaveCommand.CanExecute(null))
                {
                    vm.SaveCommand.Execute(null);
                }
            }
        }

        #endregion

        #region Initialization Methods

        /// <summary>
        /// Sets up the four input boxes. Each list box gets its items from vm, and UpdateListBox is
        /// then called so the text box is linked to that list.
        /// </summary>
        private void InitializeControls()
        {
            // Initialize Type library
            LstType.Visibility = Visibility.Visible;
            LstType.Items.Clear();
            TxtType.BoxType = 4;
            TxtType.MaxChar = 50;
            TxtType.MaxElmt = 5;
            // ItemsSource is assigned after Items.Clear, so the list shows vm.TypeList from here
            // on.
            LstType.ItemsSource = vm.TypeList;
            TxtType.UpdateListBox(LstType);
            TxtType.ShowListAtStartup = true;
            TxtType.Text = "";

            // Initialize Optional Fields count
            TxtOpField.BoxType = 1;
            TxtOpField.MaxChar = 3;
            // Both count boxes start at "0". The change handlers are attached later, so this
            // starting text does not reach vm.
            TxtOpField.Text = "0";

            // Initialize Element list
            LstElementList.Visibility = Visibility.Visible;
            LstElementList.Items.Clear();
            TxtElementList.BoxType = 4;
            TxtElementList.MaxChar = 100;
            LstElementList.ItemsSource = vm.ElementsShownInListOptions;
            TxtElementList.UpdateListBox(LstElementList);
            TxtElementList.ShowListAtStartup = true;
            TxtElementList.Text = "";

            // Initialize Additional dropdown count
            TxtAdditionalField.BoxType = 1;
            TxtAdditionalField.MaxChar = 3;
            TxtAdditionalField.Text = "0";

            // Set focus to type
            TxtType.Focus();

            // Register MyTextChanged handlers for QuaraNex controls
            TxtType.MyTextChanged += TxtType_TextChanged;
            // These four handlers are attached only after every box has its starting text and the
            // focus is set. The assignments above therefore cannot run the handlers.
            TxtOpField.MyTextChanged += TxtOpField_TextChanged;
            TxtElementList.MyTextChanged += TxtElementList_TextChanged;
            TxtAdditionalField.MyTextChanged += TxtAdditionalField_TextChanged;
        }

        private void TxtType_TextChanged(object sender, EventArgs e)
        {
            // The check skips a redundant refresh when the text already matches vm.SelectedType.
            // On a real change, the boxes and both grids are redrawn from vm.
            if (TxtType.Text != vm.SelectedType)
            {
                vm.SelectedType = TxtType.Text;
                RefreshGridsFromViewModel();
            }
        }

        private void TxtOpField_TextChanged(object sender, EventArgs e)
        {
            if (_isRefreshing) return;
            // Text that is not an integer is ignored and vm keeps its old count.
            if (int.TryParse(TxtOpField.Text, out int value))
            {
                // For a value above 10, the warning is shown and the text is reset to "10". This
                // pass then returns without writing anything to vm.
                if (value > 10)
                {
                    PopupService.Instance.ShowWarning("Validation", "Maximum 10 optional fields are allowed.", null);
                    TxtOpField.Text = "10";
                    return;
                }

                if (value != vm.OptionalFieldCount)
                {
                    // The redraw uses vm.OptionalFields.Count, so the grid shows the new count
                    // only as far as vm has resized that collection.
                    vm.OptionalFieldCount = value;
                    RefreshOptionalFieldsGrid();
                }
            }
        }

        private void TxtElementList_TextChanged(object sender, EventArgs e)
        {
            if (_isRefreshing) return;
            // The text is passed through as typed, with no parsing or checks.
            vm.ElementsShownInList = TxtElementList.Text;
        }

        private void TxtAdditionalField_TextChanged(object sender, EventArgs e)
        {
            if (_isRefreshing) return;
            if (int.TryParse(TxtAdditionalField.Text, out int value))
            {
                // Same pattern as TxtOpField_TextChanged, with a cap of 3. Over 3, this pass
                // warns, resets the text to "3" and stores nothing.
                if (value > 3)
                {
                    PopupService.Instance.ShowWarning("Validation", "Maximum 3 additional fields are allowed.", null);
                    TxtAdditionalField.Text = "3";
                    return;
                }

                // Unchanged counts skip the redraw.
                if (value != vm.AdditionalDropdownCount)
                {
                    vm.AdditionalDropdownCount = value;
                    RefreshDropdownFieldsGrid();
                }
            }
        }

        #endregion

        #region Grid Population Methods

        private void RefreshGridsFromViewModel()
        {
            _isRefreshing = true;
            // try/finally clears the flag even if a text assignment throws. A stuck flag would
            // make the three guarded handlers ignore all later input.
            try
            {
                TxtOpField.Text = vm.OptionalFieldCount.ToString();
                TxtElementList.Text = vm.ElementsShownInList;
                TxtAdditionalField.Text = vm.AdditionalDropdownCount.ToString();
            }
            finally
            {
                _isRefreshing = false;
            }

            // The grids are redrawn after the flag is cleared. Grid redraws do not write to the
            // guarded boxes.
            RefreshOptionalFieldsGrid();
            RefreshDropdownFieldsGrid();
        }

        private void RefreshOptionalFieldsGrid()
        {
            int rowCount = vm.OptionalFields.Count;

            // With zero rows, the grid is disabled so nothing can be edited.
            grdOptionalFields.AddRows(rowCount);
            grdOptionalFields.IsEnabled = rowCount > 0;

            for (int row = 0; row < rowCount; row++)
            {
                // A hidden decimal or Maintain DB value stays in rowData. Only the cell is blank.
                // A later sync reads that blank back as 0 or "".
                var rowData = vm.OptionalFields[row];
                grdOptionalFields.SetGridText(row, 0, rowData.SerialNo.ToString());
                grdOptionalFields.SetGridText(row, 1, rowData.FieldName);
                grdOptionalFields.SetGridText(row, 2, rowData.FieldType);

                // Decimal: only applies to Numeric
                if (rowData.FieldType == "Numeric")
                    grdOptionalFields.SetGridText(row, 3, rowData.DecimalPlaces.ToString());
                else
                    grdOptionalFields.SetGridText(row, 3, "");  // Clear for non-Numeric

                // Maintain DB: only applies to Text
                if (rowData.FieldType == "Text")
                    grdOptionalFields.SetGridText(row, 4, rowData.MaintainDB);
                else
                    grdOptionalFields.SetGridText(row, 4, "");  // Clear for non-Text
            }
        }

        private void RefreshDropdownFieldsGrid()
        {
            int rowCount = vm.DropdownFields.Count;

            // At least one row is always kept. With a count of 0, the loop writes nothing and a
            // single blank row remains. Unlike the optional grid, this grid is not disabled.
            grdDropdownFields.AddRows(Math.Max(rowCount, 1));

            for (int row = 0; row < rowCount; row++)
            {
                var rowData = vm.DropdownFields[row];
                grdDropdownFields.SetGridText(row, 0, rowData.SerialNo.ToString());
                grdDropdownFields.SetGridText(row, 1, rowData.FieldName);
                grdDropdownFields.SetGridText(row, 2, rowData.Width.ToString());
            }
        }

        #endregion

        #region Grid Setup Methods

        /// <summary>
        /// Optional fields grid first, then dropdown fields grid.
        /// </summary>
        private void InitializeGrids()
        {
            SetupOptionalFieldsGrid();
            SetupDropdownFieldsGrid();
        }

        private void SetupOptionalFieldsGrid()
        {
            // One fixed column keeps the "#" serial column separate from the editable columns.
            grdOptionalFields.FixedCols = 1;
            grdOptionalFields.GridWidth = 620;
            grdOptionalFields.GridHeight = 250;

            // The "#" definition is not passed to LoadColumns. Column 0's header and width are set
            // directly after loading.
            List<GridColDef> columns = new List<GridColDef>
            {
                new GridColDef { Name = "#", Width = 50 },
                // Name of Field — plain text
                new GridColDef
                {
                    Name = "Name of Field",
                    Width = 200,
                    EditorType = "QuaraNex",
                    Hint = "Enter Field Name",
                    BoxType = 0,
                    HasList = false
                },
                // Type — dropdown with fixed options
                new GridColDef
                {
                    Name = "Type",
                    Width = 150,
                    EditorType = "QuaraNex",
                    Hint = "Select Type",
                    BoxType = 4,
                    HasList = true,
                    ShowListAtStartup = true,
                    FixedListItems = new List<string> { "Text", "Numeric", "Date", "Yes/No" }
                },
                // Decimal Places — numeric only
                new GridColDef
                {
                    Name = "Decimal Places",
                    Width = 120,
                    EditorType = "QuaraNex",
                    Hint = "Enter Decimal",
                    BoxType = 1,       // Numeric
                    HasList = false,
                    MaxDecimal = 0
                },
                // Maintain DB — dropdown Y/N
                new GridColDef
                {
                    Name = "Maintain DB",
                    Width = 100,
                    EditorType = "QuaraNex",
                    Hint = "Y/N",
                    BoxType = 4,
                    HasList = true,
                    ShowListAtStartup = true,
                    FixedListItems = new List<string> { "Y", "N" }
                }
            };

            // Starts with no rows. Rows are added by RefreshOptionalFieldsGrid.
            grdOptionalFields.AddRows(0);
            // Loads the four editable definitions: Name, Type, Decimal Places and Maintain DB, in
            // that order.
            grdOptionalFields.LoadColumns(columns.GetRange(1, columns.Count - 1));
            grdOptionalFields.SetColumnHeader(0, "#");
            grdOptionalFields.SetColumnWidth(0, 50);

            // Create the editor QuaraNex controls (one per editable column)
            var editors = new List<QuaraNex>
            {
                new QuaraNex { Hint = "Enter Field Name" },
                new QuaraNex { Hint = "Select Type" },
                new QuaraNex { Hint = "Enter Decimal" },
                new QuaraNex { Hint = "Y/N" }
            };
            // There are four editors, in the same order as the loaded columns they serve.
            grdOptionalFields.AssignEditors(editors);

            // Both handlers keep the Decimal and Maintain DB cells consistent with the row's Type.
            grdOptionalFields.MyGridTextChanged += GrdOptionalFields_MyGridTextChanged;
            grdOptionalFields.MyCanEditCol += GrdOptionalFields_MyCanEditCol;
        }

        /// <summary>
        /// Only a change in the Type column acts. Text clears Decimal but leaves Maintain DB as it
        /// is. Numeric sets Decimal to "0" and clears Maintain DB. Date and Yes/No (or "Y/N") clear
        /// both. Any other value changes nothing.
        /// </summary>
        private void GrdOptionalFields_MyGridTextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            // When Type column (grid col 2) changes, update dependent columns
            // Grid columns: 0=#, 1=Name, 2=Type, 3=Decimal, 4=Maintain DB
            if (e.p_Col == 2)
            {
                string newType = e.p_Contents ?? "";
                int row = e.p_Row;

                if (newType == "Text")
                {
                    grdOptionalFields.SetGridText(row, 3, "");
                }
                else if (newType == "Numeric")
                {
                    grdOptionalFields.SetGridText(row, 3, "0");
                    grdOptionalFields.SetGridText(row, 4, "");
                }
                else if (newType == "Date")
                {
                    grdOptionalFields.SetGridText(row, 3, "");
                    grdOptionalFields.SetGridText(row, 4, "");
                }
                else if (newType == "Yes/No" || newType == "Y/N")
                {
                    grdOptionalFields.SetGridText(row, 3, "");
                    grdOptionalFields.SetGridText(row, 4, "");
                }
            }
        }

        /// <summary>
        /// Setting e.Cancel blocks the edit. Decimal is editable only on Numeric rows and Maintain
        /// DB only on Text rows. The type is read from the live cell, so a type change applies at
        /// once.
        /// </summary>
        private void GrdOptionalFields_MyCanEditCol(object sender, BusyGrid.MyCanEditColEventArgs e)
        {
            // Grid columns: 3=Decimal, 4=Maintain DB
            if (e.ColNo == 3 || e.ColNo == 4)
            {
                string fieldType = grdOptionalFields.GetGridText(e.RowNo, 2) ?? "";
                if (e.ColNo == 3 && fieldType != "Numeric")
                    e.Cancel = true;
                else if (e.ColNo == 4 && fieldType != "Text")
                    e.Cancel = true;
            }
        }

        /// <summary>
        /// The Name of Field options are a copy of vm.AddnInfoOptions taken at setup. Later changes
        /// arrive through UpdateDropdownFieldsGridList.
        /// </summary>
        private void SetupDropdownFieldsGrid()
        {
            grdDropdownFields.FixedCols = 1;
            grdDropdownFields.GridWidth = 330;
            grdDropdownFields.GridHeight = 150;

            List<GridColDef> columns = new List<GridColDef>
            {
                new GridColDef { Name = "#", Width = 50 },
                new GridColDef 
                { 
                    Name = "Name of Field", 
                    Width = 200, 
                    EditorType = "QuaraNex",
                    Hint = "Select Field",
                    BoxType = 4,       // Locked to Add'n Info selection
                    HasList = true,
                    ShowListAtStartup = true,
                    FixedListItems = vm.AddnInfoOptions.ToList()
                },
                new GridColDef 
                { 
                    Name = "Width", 
                    Width = 80, 
                    EditorType = "QuaraNex",
                    Hint = "Enter Width",
                    BoxType = 1,       // Numeric
                    HasList = false,
                    MaxDecimal = 0
                }
            };

            // Starts with three rows numbered 1 to 3. A later RefreshDropdownFieldsGrid can change
            // the row count.
            grdDropdownFields.AddRows(3);
            grdDropdownFields.LoadColumns(columns.GetRange(1, columns.Count - 1));
            grdDropdownFields.SetColumnHeader(0, "#");
            grdDropdownFields.SetColumnWidth(0, 50);

            for (int i = 0; i < 3; i++)
            {
                grdDropdownFields.SetGridText(i, 0, (i + 1).ToString());
            }

            // Create the editor QuaraNex controls (one per editable column)
            var editors = new List<QuaraNex>
            {
                new QuaraNex { Hint = "Select Field" },
                new QuaraNex { Hint = "Enter Width" }
            };
            // This grid has no edit or text-change handlers, so both editable columns can be
            // edited on every row.
            grdDropdownFields.AssignEditors(editors);
        }

        #endregion
    }
}
