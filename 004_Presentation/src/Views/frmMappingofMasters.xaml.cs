using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Presentation.Controls;
using Presentation.Data;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Presentation.Views
{
    public partial class frmMappingofMasters : Page
    {
        #region Properties
        public frmMappingofMastersViewModel vm { get; set; }
        #endregion

        #region Fields
        private Window _hostWindow;

        // Column indexes on frmMappingofMasters.xaml.
        private const int COL_NAME = 1;
        private const int COL_MAPPED = 2;
        /// <summary>
        /// The serial column at index 0 is the one fixed column; it has no editor and its values
        /// are never saved.
        /// </summary>
        private const int GRID_FIXED_COLS = 1;

        // Default height of the Name / Mapped with grid.
        private const int DEFAULT_ROWS = 128;
        // Rows being shown in the grid (refreshed each time the grid is rebuilt)
        private int _maxRows = DEFAULT_ROWS;

        private readonly OtherServices _otherServices = new OtherServices();
        private readonly MastConfigService _mastConfig = new MastConfigService();

        private int _currentMasterType = 0;
        private bool _controlsInitialized = false;

        // There are too many masters, so the grid is capped at the maximum entry allowed.
        private const int MAX_GRID_ROWS = 30000;

        private bool _isSaving = false;
        #endregion

        #region Events
        public frmMappingofMasters()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new frmMappingofMastersViewModel();
            DataContext = vm;

            vm.SaveRequested += saveRec;
            vm.AddRowsRequested += openAddRowsPopup;

            PreviewKeyDown += frmMappingofMasters_PreviewKeyDown;
            grdMappingMasters.MyRowDeleted += grdMappingMasters_MyRowDeleted;
            grdMappingMasters.ValidateCol += grdMappingMasters_ValidateCol;
            grdMappingMasters.MyCanEditCol += grdMappingMasters_MyCanEditCol;
            txtMasterType.EntryDone += txtMasterType_EntryDone;

            // This grid has no useful no-entry navigation: its first column (Name)
            // is plain free-text entry and the second column (Mapped with) is a
            // required lookup. Turn off the skip so a blank Name cell is never
            // stepped over — it has to be typed, and its full hint shown.
            grdMappingMasters.AutoSkipNonEditableOnEntry = false;

            Loaded += frmMappingofMasters_Loaded;
            Unloaded += frmMappingofMasters_Unloaded;
        }

        // Validation rules for the Mapped with column:
        private void grdMappingMasters_ValidateCol(object sender, BusyGrid.ValidateColEventArgs e)
        {
            // Only the Mapped with column is checked; Name is free text.
            if (e.p_ColNo != COL_MAPPED)
                return;

            // Read the live editor Text as the authoritative value first, falling back
            // to the grid cell only if the editor has no text.
            var s = grdMappingMasters.GetActiveEditorText();
            if (string.IsNullOrWhiteSpace(s))
                s = grdMappingMasters.GetGridText(e.p_RowNo, COL_MAPPED);

            s = (s ?? string.Empty).Trim();

            // A code of zero or less means no master of the chosen type has that name; the same
            // rule is applied again at save time.
            if (MasterHelper.masterName2CodeIfExist(s, _currentMasterType) <= 0)
            {
                e.Cancel = true;      // stay on the cell so it can be corrected
            }
        }

        // Shows the small "Add Rows" popup over the screen.
        // When the popup is accepted, its entered value is handed to appendGridRows(),
        // which appends that many empty rows at the end of the grid.
        private void openAddRowsPopup()
        {
            var popup = new frmGetText(GetTextFormType.NoOfRows, true);
            var gvm = popup.ViewModel;
            // Without a view model the overlay is never shown and nothing changes.
            if (gvm == null)
                return;

            gvm.cancellationNarration = "";

            gvm.RequestClose += (s, success) =>
            {
                // The overlay is closed before the result is looked at, so it goes away on cancel
                // and on a rejected number alike.
                addRowsOverlay.Visibility = Visibility.Collapsed;
                addRowsHost.Content = null;

                if (!success)
                    return;

                // Rejects non-numeric text as well as zero and negative counts.
                if (!int.TryParse(gvm.GetResultValue(), out int n) || n <= 0)
                {
                    PopupService.Instance.ShowWarning("Add Rows", "Please specify a valid number of rows.");
                    return;
                }

                // Add rows the popup requested; it is capped at the maximum row limit.
                appendGridRows(n);
            };

            addRowsHost.Content = popup;
            addRowsOverlay.Visibility = Visibility.Visible;
        }

        // Appends n blank master rows at the END of the Name / Mapped with grid,
        // numbering each new row continuing from the rows already there.
        //
        // The grid is capped at MAX_GRID_ROWS entries because there are far too many
        // masters — any request that would go past the cap adds only the rows left up
        // to it, or none at all if the grid is already full.
        private void appendGridRows(int n)
        {
            // Example: with 29,990 rows and a request for 50, remaining is 10, only 10 rows are
            // added, and the capped warning reports 10.
            int remaining = MAX_GRID_ROWS - grdMappingMasters.RowCount;
            if (remaining <= 0)
            {
                PopupService.Instance.ShowWarning("Add Rows", $"Maximum number of rows ({MAX_GRID_ROWS}) already reached.");
                return;
            }

            bool capped = n > remaining;
            if (capped)
                n = remaining;

            // The wait cursor is restored in the finally block even if appending throws.
            System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                // Captured before AppendRows so the numbering loop touches only the new rows;
                // serials continue from firstNew + 1.
                int firstNew = grdMappingMasters.RowCount;

                grdMappingMasters.AppendRows(n);

                // The new rows: number them from where the existing rows end.
                for (int r = firstNew; r < grdMappingMasters.RowCount; r++)
                    grdMappingMasters.SetGridText(r, 0, (r + 1).ToString());

                // The grid now shows more rows.
                _maxRows = grdMappingMasters.RowCount;
            }
            finally
            {
                System.Windows.Input.Mouse.OverrideCursor = null;
            }

            if (capped)
                PopupService.Instance.ShowWarning("Add Rows", $"Only {n} row(s) were added — the grid is limited to {MAX_GRID_ROWS} rows.");
        }

        // Disables editing on a row until the Name cell of the row just above it has a value.
        private void grdMappingMasters_MyCanEditCol(object sender, BusyGrid.MyCanEditColEventArgs e)
        {
            if (e.RowNo <= 0)
                return;

            // e.RowNo is 0-based, so the number in the message is the serial of the row above. For
            // grid row 5 the check reads row 4, serial 5, and a blank Name there gives "Sr.No. -
            // 5". Row 0 has no row above and is always allowed.
            if (string.IsNullOrEmpty((grdMappingMasters.GetGridText(e.RowNo - 1, COL_NAME) ?? string.Empty).Trim()))
            {
                e.Cancel = true;
                e.strError = string.Format("Invalid Entry (Sr.No. - {0})", e.RowNo);
            }
        }

        // The rows under a deleted row have shifted up by one notch, so their serial
        // numbers have to be recomputed to stay sequential from 1.
        private void grdMappingMasters_MyRowDeleted(object sender, BusyGrid.MyRowDeletedEventArgs e)
        {
            // Every row is renumbered, not only those below the deleted one, so serials always run
            // from 1 to RowCount.
            for (int r = 0; r < grdMappingMasters.RowCount; r++)
                grdMappingMasters.SetGridText(r, 0, (r + 1).ToString());
        }

        private void frmMappingofMasters_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // While the Add Rows overlay is open, F2 and Esc are left to it and do not act on this
            // page.
            if (addRowsOverlay.Visibility == Visibility.Visible)
                return;

            if (e.Key == Key.F2)
            {
                // In find mode F2 is not taken as Save and is left to the grid.
                if (grdMappingMasters.IsInFindMode)
                    return;
                e.Handled = true;
                saveRec();
            }
            else if (e.Key == Key.Escape)
            {
                if (grdMappingMasters.IsInFindMode)
                {
                    grdMappingMasters.CloseFindMode();
                    e.Handled = true;
                }
                else if (popMasterType.IsOpen)
                {
                    popMasterType.IsOpen = false;
                    e.Handled = true;           // swallow Esc so the window does not close
                }
                // Esc is left alone while a grid cell is being edited — BusyGrid uses that
                // Esc itself to quit the edit and leave the cell unchanged.
                else if (grdMappingMasters.CurrentEditRow < 0)
                {
                    e.Handled = true;

                    // Confirmation is asked only once a master type has been chosen; with none
                    // chosen the page quits straight away.
                    if (_currentMasterType > 0)
                    {
                        if (PopupService.Instance.AskYesNo("Do You Want to Quit ?", "Quit !"))
                            vm.quitRec(this);
                    }
                    else
                        vm.quitRec(this);
                }
            }
        }

        private void frmMappingofMasters_Loaded(object sender, RoutedEventArgs e)
        {
            // Create the controls the first time the page loads.
            if (!_controlsInitialized)
            {
                initializeControls();
                _controlsInitialized = true;
            }

            // Next time the user comes back, keep focus on the Master Type field
            // and open its dropdown list straight away.
            focusMasterTypeAndOpenList();

            // Give keyboard focus back to the page whenever the window is re-activated.

            _hostWindow = Window.GetWindow(this);
            if (_hostWindow != null)
            {
                // Removing before adding keeps exactly one subscription, since Loaded can fire
                // more than once for the same window.
                _hostWindow.Activated -= hostWindow_Activated;
                _hostWindow.Activated += hostWindow_Activated;
            }
        }

        private void frmMappingofMasters_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_hostWindow != null)
                _hostWindow.Activated -= hostWindow_Activated;
        }

        private void hostWindow_Activated(object sender, EventArgs e)
        {
            if (!IsEnabled)
                return;

            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Checked again inside the queued action because the page may have been disabled
                // between the activation and the moment the dispatcher runs it.
                if (!IsEnabled)
                    return;
                visibleGridEditor()?.Focus();
            }), DispatcherPriority.Input);
        }

        // The grid editor that belongs to the column whose cell is being edited
        // (Name or Mapped with) — used to put keyboard focus back there.
        private QuaraNex visibleGridEditor()
        {
            foreach (int colNo in new[] { COL_NAME, COL_MAPPED })
            {
                // Editors are indexed over the data columns only, because the fixed serial column
                // has none. Name is editor 0 and Mapped with is editor 1, in the order given to
                // AssignEditors.
                var ed = grdMappingMasters.GetEditor(colNo - 1);
                if (ed != null && ed.Visibility == Visibility.Visible && ed.IsEnabled)
                    return ed;
            }
            return null;
        }

        // Puts the keyboard cursor back in the Master Type field and opens its dropdown
        // list. Runs on the Loaded event too, so the list pops up every time the page
        // comes back.
        private void focusMasterTypeAndOpenList()
        {
            // Queued at Input priority so focus and the open list apply after the current layout
            // and load work has run.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                txtMasterType.Focus();
                Keyboard.Focus(txtMasterType);
                txtMasterType.ForceShowList();
            }), DispatcherPriority.Input);
        }

        // Sets up the Master Type dropdown and the Name / Mapped with grid.
        private void initializeControls()
        {
            initializeMasterTypeDropdown();
            initializeMappingGrid();
        }

        #region Master Type dropdown
private void initializeMasterTypeDropdown()
        {
            lstMasterType.Visibility = Visibility.Visible;
            txtMasterType.BoxType = QuaraNex.QuaraNexBoxType.List;
            txtMasterType.MaxChar = 40;
            txtMasterType.MaxElmt = 5;

            // Every master type appears in the dropdown list.
            lstMasterType.ItemsSource = vm.MasterTypeList;
            txtMasterType.UpdateListBox(lstMasterType, popMasterType);
            txtMasterType.ShowListAtStartup = true;
        }

        // Entry of Master Type is done — remember the choice, load its mapping details.
        private void txtMasterType_EntryDone(object sender, EventArgs e)
        {
                string typedText = (txtMasterType.Text ?? string.Empty).Trim();
                if (string.IsNullOrEmpty(typedText))
                    return;

                // Nothing to reload if the chosen Master Type has not changed.
                if (_mastConfig.MasterName2Type(typedText) == _currentMasterType)
                    return;

                vm.MasterTypeText = typedText;

                // Load the Name/Mapped with grid from the database for the chosen master type.
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    loadMasterDataForGrid(typedText);
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                }
        }

        // Fills the grid with the mapping details already saved for the chosen master.
        private void loadMasterDataForGrid(string masterType)
        {
            int C_MS_Type = _mastConfig.MasterName2Type(masterType);

            // An unrecognised master type carries no mapping details,
            // so the grid stays as it is.
            if (C_MS_Type <= 0)
                return;

            // For a type not listed in getRecTypeConstant this is -1, and that value is still
            // passed on as the lookup's RecType.
            int recType = getRecTypeConstant(C_MS_Type);

            buildMappingGrid(C_MS_Type, recType, "To be Mapped with " + masterType);

            // Set only after the type is known to be valid, so an unrecognised entry keeps the
            // previous type and its grid.
            _currentMasterType = C_MS_Type;

            populateGridFromDb(C_MS_Type);

            // Entry of Master Type is done — put the cursor in the Name column.
            grdMappingMasters.PositionCursorOnCell(0, COL_NAME);
        }

        private void buildMappingGrid(int masterTypeConstant, int recType, string mappedHeader)
        {
            // Fix the Serial No. column with its numbering box
            grdMappingMasters.FixedCols = GRID_FIXED_COLS;
            grdMappingMasters.GridWidth = 870.0;
            grdMappingMasters.GridHeight = 470.0;

            // The "Mapped with" column is the master being mapped to - it has a dropdown list.
            // MasterType/RecType are the values used to populate that list.
            var mappedCol = new GridColDef
            {
                Name = mappedHeader,
                Width = 400,
                EditorType = "QuaraNex",
                Hint = "Select",
                HasList = true,
                BoxType = QuaraNex.QuaraNexBoxType.Masters,
                MaxChar = 40,
                MaxElmt = 100,
                ShowAllMasters = false,
                ShowListAtStartup = false,
            };
            // The first build passes -1, so the Mapped with column has no master lookup until a
            // type is chosen.
            if (masterTypeConstant > 0)
            {
                mappedCol.MasterType = masterTypeConstant;
                mappedCol.RecType = recType;
            }

            var cols = new List<GridColDef>
            {
                new GridColDef { Name = "#",    Width = 70  },   // fixed Serial No. - gets the numbering box
                new GridColDef  { Name = "Name", Width = 400,  EditorType = "QuaraNex",
                                 Hint = "Enter Name", HasList = false,
                                 BoxType = QuaraNex.QuaraNexBoxType.Chars, MaxChar = 255 },
                mappedCol
                };

            // Empty rows where the user will add details later.
            // Extra rows are pre-shown so the window height stays stable even when
            // the loaded data only fills the first few rows.
            grdMappingMasters.AddRows(_maxRows);

            // The "#" definition is left out of LoadColumns. The fixed serial column gets its
            // header and width separately at index 0, which keeps Name at column 1 and Mapped with
            // at column 2 as COL_NAME and COL_MAPPED expect.
            grdMappingMasters.LoadColumns(cols.GetRange(1, cols.Count - 1));  // data columns Name & Mapped with, grid handles numbering

            grdMappingMasters.SetColumnHeader(0, "#");
            grdMappingMasters.SetColumnWidth(0, 70);

            // Serial No. is just a running number - fill it in now; nothing is
            // stored in the column, so the user never types into it.
            for (int r = 0; r < _maxRows; r++)
                grdMappingMasters.SetGridText(r, 0, (r + 1).ToString());

            var editors = new List<QuaraNex>
            {
                new QuaraNex { Hint = "Enter Name" },
                new QuaraNex  { Hint = "Select" }
            };

            grdMappingMasters.AssignEditors(editors);
        }

        // Loads the master mapping details for the chosen master type from the database.
        private void populateGridFromDb(int masterTypeConstant)
        {
            List<MasterMappingDTO> rows = _otherServices.LoadMappingDet(masterTypeConstant);
            // A null result leaves the grid as it is.
            if (rows == null)
                return;

            // Grow the grid to hold every stored row, no matter how many there are.
                if (rows.Count > grdMappingMasters.RowCount)
                {
                    int first = grdMappingMasters.RowCount;

                    grdMappingMasters.AppendRows(rows.Count - first);

                    for (int r = first; r < grdMappingMasters.RowCount; r++)
                        grdMappingMasters.SetGridText(r, 0, (r + 1).ToString());

                    _maxRows = grdMappingMasters.RowCount;
                }

            // Blank out stale cells from any previously loaded master.
            for (int r = 0; r < grdMappingMasters.RowCount; r++)
            {
                grdMappingMasters.SetGridText(r, COL_NAME, string.Empty);
                grdMappingMasters.SetGridText(r, COL_MAPPED, string.Empty);
            }

            // Push the stored rows into the grid.
            for (int i = 0; i < rows.Count && i < grdMappingMasters.RowCount; i++)
            {
                grdMappingMasters.SetGridText(i, COL_NAME, rows[i].Name ?? string.Empty);
                grdMappingMasters.SetGridText(i, COL_MAPPED, rows[i].MappedWithName ?? string.Empty);
            }
        }
#endregion
        #region save / valid / edit / clear
        #region save / validate / edit / clear

        /// <summary>
        /// Saves the mapping details of the current master type.
        /// </summary>
        private void saveRec()
        {
            if (_isSaving)
                return;

            // The flag is set before any prompt, so a second F2 or Save while the confirm or
            // success popup is up returns at once. On success it stays set until
            // clearGridAndMasterType releases it from the success popup's callback.
            _isSaving = true;

            bool saved = false;
            try
            {
                saved = saveRecCore();
            }
            finally
            {
                // Only a failed/aborted save re-enables saving. On success the grid and
                // Master Type are cleared, and the flag is released once that is done.
                if (!saved)
                    _isSaving = false;
            }
        }

        private bool saveRecCore()
        {
            // Make sure any cell still in edit mode has committed into the column BEFORE the
            // rows are read — otherwise a value typed before clicking Save would not be read.
            grdMappingMasters.ForceCommitCurrentEditor();

            if (_currentMasterType <= 0)
            {
                PopupService.Instance.ShowWarning("Invalid Entry", "Specify Master.");
                return false;
            }

            // The question comes before the grid is validated, so row warnings appear only after
            // the user agrees to save.
            if (!PopupService.Instance.AskYesNo("Do you want to save the mapping details ?", "Save !!"))
                return false;

            if (!gridUDT2Col(out List<MasterMappingDTO> rows))
                return false;

            Mouse.OverrideCursor = Cursors.Wait;
            bool ok;
            try
            {
                ok = _otherServices.SaveMappingDet(_currentMasterType, rows);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }

            if (ok)
            {
                // Clearing runs as the popup's callback, after the success message, and is what
                // re-enables saving.
                PopupService.Instance.ShowSuccess("Saved !", "Master Mapped Successfully.", clearGridAndMasterType);
                return true;
            }

            PopupService.Instance.ShowError("Mapping of Masters", "Could not save the master mapping.");
            return false;
        }

        /// <summary>
        /// Empties both grid columns and clears Master Type & "Mapped with".
        /// </summary>
        private void clearGridAndMasterType()
        {
            // Empty every row's Name and Mapped with cells - "no value" marks them
            // as nothing to save.
            for (int r = 0; r < grdMappingMasters.RowCount; r++)
            {
                grdMappingMasters.SetGridText(r, COL_NAME, string.Empty);
                grdMappingMasters.SetGridText(r, COL_MAPPED, string.Empty);
            }

            // No master type is selected now — forget it, and clear the type box + dropdown.
            _currentMasterType = 0;
            txtMasterType.Text = string.Empty;
            vm.MasterTypeText = string.Empty;
            lstMasterType.SelectedIndex = -1;
            // Restore the default height of the grid for the next master type.
            _maxRows = DEFAULT_ROWS;

            // Save finished — allow saving again.
            _isSaving = false;

            // Back to the start: cursor in Master Type, dropdown open again
            // for the next master.
            focusMasterTypeAndOpenList();
        }

        /// <summary>
        /// A row is blank only when BOTH its Name and Mapped with cells are blank.
        /// </summary>
        private bool blankEntry(string name, string mapped)
        {
            // A row with only one cell filled is not blank; it passes here and is caught by
            // validateData.
            return string.IsNullOrWhiteSpace(name) && string.IsNullOrWhiteSpace(mapped);
        }

        // Checks a single row's Name / Mapped with pair.
        private bool validateData(string name, string mapped, out string error)
        {
            error = string.Empty;
            // Error texts end in a space because the caller appends "at Row No. - n.", giving
            // "Specify Name at Row No. - 3."
            if (string.IsNullOrWhiteSpace(name))
            {
                error = "Specify Name ";
                return false;
            }
            if (string.IsNullOrWhiteSpace(mapped))
            {
                error = "Specify Master to be mapped with ";
                return false;
            }
            return true;
        }

        // Moves the cursor onto a row (and back onto the Name cell), so
        // whoever reads the warning can see exactly which part of the entry was wrong.
        private void focusGridRow(int gridRow)
        {
            if (gridRow >= 0 && gridRow < grdMappingMasters.RowCount)
                grdMappingMasters.PositionCursorOnCell(gridRow, COL_NAME);
        }

        // Collect the mapping of each master
        private bool gridUDT2Col(out List<MasterMappingDTO> rows)
        {
            rows = new List<MasterMappingDTO>();
            bool dataStarted = false;   // true once a filled row has been seen, scanning from the bottom

            // Scanning runs from the last row upwards so trailing blank rows can be skipped before
            // any data is met. With rows 1 and 2 filled and 3 to 128 blank, only two rows are
            // collected. With row 3 blank and row 4 filled, row 3 is reported.
            for (int r = grdMappingMasters.RowCount - 1; r >= 0; r--)
            {
                string name = (grdMappingMasters.GetGridText(r, COL_NAME) ?? string.Empty).Trim();
                string mapped = (grdMappingMasters.GetGridText(r, COL_MAPPED) ?? string.Empty).Trim();

                if (blankEntry(name, mapped))
                {
                    // A fully blank row is an error only when a filled row lies below it;
                    // blank rows at the end are just unused rows and are skipped.
                    if (dataStarted)
                    {
                        focusGridRow(r);
                        PopupService.Instance.ShowWarning("Invalid Entry", $"Row No. - {r + 1} is blank.");
                        rows = null;
                        return false;
                    }
                    continue;
                }

                dataStarted = true;

                if (!validateData(name, mapped, out string err))
                {
                    // The caption already names the field, so the message only
                    // has to say where to look.
                    focusGridRow(r);
                    PopupService.Instance.ShowWarning("Invalid Entry", err + "at Row No. - " + (r + 1) + ".");
                    rows = null;
                    return false;
                }

                // A code of zero or less means no master of the current type has that name, the
                // same rule ValidateCol applies while editing.
                long mappedWithCode = MasterHelper.masterName2CodeIfExist(mapped, _currentMasterType);
                if (mappedWithCode <= 0)
                {
                    focusGridRow(r);
                    PopupService.Instance.ShowWarning("Invalid Entry", "Invalid Master to be mapped with at Row No. - " + (r + 1) + ".");
                    rows = null;
                    return false;
                }

                // Inserting at the front undoes the bottom-up scan, so the list ends in
                // top-to-bottom order with ascending SrNo. validEntry relies on that to name the
                // earlier row first.
                rows.Insert(0, new MasterMappingDTO
                {
                    SrNo = r + 1,
                    Name = name,
                    MappedWithName = mapped,
                    MappedWithCode = mappedWithCode,
                    MasterType = _currentMasterType
                });
            }
            // A Name entered more than once is an error — report the first duplicate.
            if (!validEntry(rows, out string errorMsg, out int blankRowNo))
            {
                focusGridRow(blankRowNo);
                PopupService.Instance.ShowWarning("Invalid Entry", errorMsg);
                rows = null;
                return false;
            }

            return true;
        }

        // Every Name must be unique within one master type.
        private bool validEntry(List<Controller.DTOs.MasterMappingDTO> col, out string error, out int dupGridRow)
        {
            error = string.Empty;
            dupGridRow = -1;
            // Names are compared ordinally, ignoring case, after the trim done in gridUDT2Col. So
            // "Cash" at S.N. 2 and "CASH" at S.N. 5 count as duplicates: the message reads "S.N. 2
            // & 5" and the cursor goes to grid row 4.
            var seen = new Dictionary<string, Controller.DTOs.MasterMappingDTO>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < col.Count; i++)
            {
                string name = col[i].Name ?? string.Empty;
                if (seen.TryGetValue(name, out Controller.DTOs.MasterMappingDTO other))
                {
                    error = $"Duplicate Entry at S.N. {other.SrNo} & {col[i].SrNo}.";
                    // SrNo here is the later of the two rows, so the cursor lands on the repeat
                    // rather than on the first entry.
                    dupGridRow = col[i].SrNo - 1;   // convert 1-based serial to 0-based grid row
                    return false;
                }
                seen[name] = col[i];
            }

            // All distinct — nothing to report.
            return true;
        }
        #endregion
        #endregion

        // Which RecType (record type) belongs to each master type.
        private int getRecTypeConstant(int masterTypeConstant)
        {
            switch (masterTypeConstant)
            {
                case 2: return (int)RecType.regularmaster;       // Account
                case 9: return (int)RecType.dutyhead;            // GST
                case 6: return (int)RecType.inventorymaster;     // Stock
                case 11: return (int)RecType.inventorygroup;      // Stock Group
                case 8: return (int)RecType.charges;              // Charges
                default: return -1; // Unknown type - no lookup helper available
            }
        }

        // Builds the Name / Mapped with grid for the first time, before any master type is chosen.
        private void initializeMappingGrid()
        {
            buildMappingGrid(-1, -1, "To be Mapped with");
        }
        #endregion

    }
}
