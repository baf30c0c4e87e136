/*
 * Edits one TDS category master record: header fields for name, section code, return code and an
 * effective date, plus a fixed ten-row grid of payee categories with threshold and percentage
 * rates. The constructor checks create rights for mode 1 and view rights for mode 2, then builds
 * the view model, wires field and grid events and builds the grid columns, which need the view
 * model's category list. Grid edits flow into vm.TDSRows through MyGridTextChanged, while
 * loadDataToGrid pushes those rows back to the grid with that handler detached so its writes are
 * not parsed back. Field validators pass without checks while the page is closing or while the
 * left mouse button is down over the top bar, side bar or window buttons, so those controls stay
 * usable.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Controller.Constants;
using Controller.Helpers;
using Domain.Users.Policies;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class frmTDSMast : Page
    {
        /// <summary>
        /// Set by Escape before navigating back so validators fired as focus leaves pass; nothing
        /// resets it.
        /// </summary>
        private bool _isClosing = false;
        /// <summary>
        /// Stays null when the constructor returns early on a rights failure, which is why the
        /// handlers check it.
        /// </summary>
        public frmTDSMastViewModel vm { get; set; }

        /// <summary>
        /// Called from the constructor after the view model exists; the date box's type is set
        /// separately in the constructor.
        /// </summary>
        public void initializeControls()
        {
            TxtTDSCategoryName.MaxChar = 40;
            TxtTDSCategoryName.BoxType = QuaraNex.e_BoxType.STRING;
            TxtSectionCode.MaxChar = 35;
            TxtSectionCode.BoxType = QuaraNex.e_BoxType.STRING;
            TxtReturnCode.BoxType = QuaraNex.e_BoxType.Numeric;
        }

        /// <summary>
        /// Modes other than 1 and 2 skip both rights checks. On a denial the error is shown and an
        /// early return leaves vm null with no events wired.
        /// </summary>
        public frmTDSMast(int mode, string oldName)
        {
            InitializeComponent();
            ThemeManager.Attach(this);

            // Security & Rights Check
            if (mode == 1 && !MasterPolicy.canCreate((int)Domain.ENTITY.TDSDEF).Invoke())
            {
                PopupService.Instance.ShowError("Can't Proceed !!", "You don't have rights to create this master.");
                // GoBack is queued at Background priority so it runs after the page has been
                // navigated to, when NavigationService can be non-null; the null-conditional call
                // does nothing otherwise.
                this.Dispatcher.BeginInvoke(new Action(() => { NavigationService?.GoBack(); }), System.Windows.Threading.DispatcherPriority.Background);
                return;
            }
            if (mode == 2 && !MasterPolicy.canView((int)Domain.ENTITY.TDSDEF).Invoke())
            {
                PopupService.Instance.ShowError("Can't Proceed !!", "You don't have rights to view this master.");
                this.Dispatcher.BeginInvoke(new Action(() => { NavigationService?.GoBack(); }), System.Windows.Threading.DispatcherPriority.Background);
                return;
            }

            // Made the DataContext right away so the XAML bindings of the header fields resolve
            // against it.
            vm = new frmTDSMastViewModel(mode, oldName);
            this.DataContext = vm;

            // Subscribe to ViewModel events
            vm.RequestReset += (s, e) => 
            {
                // When the view model asks for a reset, the grid is refilled from TDSRows and
                // focus returns to row 0's Payee Category cell.
                loadDataToGrid();
                FocusGridCell(0, 1);
            };

            TxtDateWEF.BoxType = QuaraNex.e_BoxType.Date;

            this.Loaded += frmTDSMast_Loaded;
            this.PreviewKeyDown += page_PreviewKeyDown;

            // Subscribe to grid events
            GrdTDSDetails.MyGridTextChanged += GrdTDSDetails_MyGridTextChanged;
            GrdTDSDetails.ValidateCol += GrdTDSDetails_ValidateCol;
            GrdTDSDetails.MyCanEditCol += GrdTDSDetails_MyCanEditCol;
            GrdTDSDetails.PreviewKeyDown += GrdTDSDetails_NavEnterOpensEditor;
            GrdTDSDetails.MyRowDeleted += GrdTDSDetails_MyRowDeleted;

            // Subscribe to event handlers for validation
            TxtTDSCategoryName.ValidateEntry += TxtTDSCategoryName_ValidateEntry;
            TxtSectionCode.ValidateEntry += TxtSectionCode_ValidateEntry;
            TxtDateWEF.ValidateEntry += TxtDateWEF_ValidateEntry;

            // Must follow the view model's creation, since initializeGrid reads
            // vm.getTDSDeducteeCategoryList for the category column's list.
            initializeControls();
            initializeGrid();
            applyTDSCaption();
        }

        /// <summary>
        /// Read from settings on every access, so the label and the rate headers use the setting
        /// current at construction time.
        /// </summary>
        private static string TdsCap => CompSettings.TDSCaption;

        /// <summary>Display label; uses CompSettings.TDSCaption.</summary>
        private void applyTDSCaption()
        {
            // Clearing first keeps a repeated call from appending a second caption and asterisk.
            LblTDSCategoryName.Inlines.Clear();
            LblTDSCategoryName.Inlines.Add(new Run(TdsCap + " Category Name "));
            LblTDSCategoryName.Inlines.Add(new Run("*") { Foreground = Brushes.Red });
        }

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // TAB from date field → jump into deductee grid
            if (e.Key == Key.Tab && !Keyboard.Modifiers.HasFlag(ModifierKeys.Shift))
            {
                // Only a plain Tab leaving the date field jumps to row 0, Payee Category;
                // Shift+Tab falls through to normal focus movement.
                if (TxtDateWEF.IsKeyboardFocusWithin)
                {
                    e.Handled = true;
                    FocusGridCell(0, 1);
                    return;
                }
            }

            // ESC → close page without saving
            if (e.Key == Key.Escape)
            {
                // The flag goes up before GoBack so validation run while focus leaves the fields
                // is bypassed.
                _isClosing = true;
                Services.NavigationService.Instance.GoBack();
                e.Handled = true;
                return;
            }

            // F2 → Save
            if (e.Key == Key.F2)
            {

                // The key is marked handled even when the command cannot run, so F2 never reaches
                // other controls.
                if (vm?.SaveCommand != null && vm.SaveCommand.CanExecute(null))
                {
                    vm.SaveCommand.Execute(null);
                }
                e.Handled = true;
                return;
            }

            // F8 → Delete record
            if (e.Key == Key.F8 && Keyboard.Modifiers == ModifierKeys.None)
            {
                // F8 with any modifier held falls through unhandled.
                if (vm != null)
                    vm.deleteRec();
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Accepts dd-MM-yyyy, dd-MM, or a bare day number; e.g. "5" passes, "45" fails, "05-13"
        /// fails on month 13. A rejected format restores a fallback and returns invalid; otherwise
        /// the text is pushed to the view model and its own check decides.
        /// </summary>
        private void TxtDateWEF_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            if (IsNavigationBypass())
            {
                e.IsValid = true;
                return;
            }

            // Empty text skips the format checks and goes straight to the binding update and the
            // view model check.
            string rawText = TxtDateWEF.Text?.Trim();
            if (!string.IsNullOrEmpty(rawText))
            {
                bool parsed = DateTime.TryParseExact(rawText, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime dt_dummy);
                // If it's just a day (e.g. "1")
                if (!parsed && int.TryParse(rawText, out int day))
                {
                    // Only the range is tested here; what a bare day becomes as a full date is
                    // left to the box's binding and the view model.
                    parsed = day >= 1 && day <= 31;
                }
                
                if (!parsed) parsed = DateTime.TryParseExact(rawText, "dd-MM", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dt_dummy);

                if (!parsed)
                {
                    // Falls back to the last saved date, else the current view model date, else
                    // today, and shows it in dd-MM-yyyy.
                    var fallback = vm.OldDateWEF ?? vm.DateWEF ?? DateTime.Today;
                    vm.DateWEF = fallback;
                    TxtDateWEF.ForceText(fallback.ToString("dd-MM-yyyy"));
                    e.IsValid = false;
                    return;
                }
            }

            // Force update the binding source from the display text
            TxtDateWEF.GetBindingExpression(QuaraNex.TextProperty)?.UpdateSource();

            // Final check with updated VM value
            e.IsValid = vm.validateDateWEF(true); 
            // Runs after UpdateSource, so the view model judges the value just typed.
            if (!e.IsValid)
            {
                // If VM says invalid, revert to last known good date
                DateTime? toRestore = vm.OldDateWEF ?? DateTime.Today;
                // The current DateWEF is skipped here because it now holds the value just
                // rejected; the last saved date or today is used.
                vm.DateWEF = toRestore; 
                TxtDateWEF.ForceText(toRestore.Value.ToString("dd-MM-yyyy"));
                return;
            }

            // The callback redisplays whatever date the view model settles on, or blanks the box
            // if it becomes null.
            vm.onDateChanged(() => {
                TxtDateWEF.ForceText(vm.DateWEF?.ToString("dd-MM-yyyy") ?? "");
            });
        }

        /// <summary>
        /// The grid is filled before the focus cell is pre-set, since PreInitializeGridCell needs
        /// items to exist.
        /// </summary>
        private void frmTDSMast_Loaded(object sender, RoutedEventArgs e)
        {
            TxtTDSCategoryName.Focus();
            loadDataToGrid();

            // Pre-initialize grid focus cell on first visit -> ApplicationIdle ensures child containers are physically realized before attempting selection.
            PreInitializeGridCell();
        }

        /// <summary>
        /// Deferred to ApplicationIdle; needs at least one item and two columns. The current cell
        /// becomes row 0, Payee Category, with the selection cleared, so a later Tab into the grid
        /// starts there without a highlighted cell.
        /// </summary>
        private void PreInitializeGridCell()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                var grid = FindChild<DataGrid>(GrdTDSDetails);
                if (grid != null && grid.Items.Count > 0 && grid.Columns.Count > 1)
                {
                    // Initialize grid focus cell (Row 0, Col 1) without forcing Keyboard focus on the grid container!
                    var cellInfo = new DataGridCellInfo(grid.Items[0], grid.Columns[1]);
                    grid.CurrentCell = cellInfo;
                    grid.SelectedCells.Clear();
                }
            }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
        }

        /// <summary>
        /// Eight column definitions are built but the "#" entry is dropped before LoadColumns, so
        /// seven loaded columns sit after the row-number column. Edu and SHE Cess get width 0 when
        /// the SHE setting is off, which hides them and, through MyCanEditCol, makes them
        /// non-editable.
        /// </summary>
        private void initializeGrid()
        {
            // Freeze "#" (row-number) column during horizontal scroll.
            GrdTDSDetails.FixedCols = 1;
            GrdTDSDetails.GridHeight = 300;

            var isSHEEnabled = CompSettings.TDSEnableSHECess;

            // Define grid columns
            var cols = new List<Data.GridColDef>
            {
                new Data.GridColDef { Name = "#", Width = 40 },
                new Data.GridColDef { Name = "Payee Category", Width = 220, BoxType = QuaraNex.e_BoxType.StringCaps, HasList = true, MaxChar = 80, ShowListAtStartup = true, FixedListItems = vm.getTDSDeducteeCategoryList() },
                new Data.GridColDef { Name = "Threshold Limit", Width = 120, BoxType = QuaraNex.e_BoxType.Numeric, HasList = false, MaxChar = 16, MaxDecimal = CompSettings.CurDecimal },
                new Data.GridColDef { Name = $"{TdsCap} (with PAN) %", Width = 120, BoxType = QuaraNex.e_BoxType.Numeric, HasList = false, MaxChar = 16, MaxDecimal = 2 },
                new Data.GridColDef { Name = $"{TdsCap} (without PAN) %", Width = 125, BoxType = QuaraNex.e_BoxType.Numeric, HasList = false, MaxChar = 16, MaxDecimal = 2 },
                new Data.GridColDef { Name = "Surcharge %", Width = 100, BoxType = QuaraNex.e_BoxType.Numeric, HasList = false, MaxChar = 16, MaxDecimal = 2 },
                new Data.GridColDef { Name = "Edu Cess %", Width = isSHEEnabled ? 100 : 0, BoxType = QuaraNex.e_BoxType.Numeric, HasList = false, MaxChar = 16, MaxDecimal = 2 },
                new Data.GridColDef { Name = "SHE Cess %", Width = isSHEEnabled ? 100 : 0, BoxType = QuaraNex.e_BoxType.Numeric, HasList = false, MaxChar = 16, MaxDecimal = 2 }
            };

            // Add initial empty rows (10 rows)
            GrdTDSDetails.AddRows(10);

            // Set headers (Skip index 0 as it's overridden in LoadColumns)
            GrdTDSDetails.LoadColumns(cols.GetRange(1, cols.Count - 1));

            // Now manually override the header for "#"
            GrdTDSDetails.SetColumnHeader(0, "#");
            // Header and width of column 0 are set after LoadColumns so the loaded definitions do
            // not replace them.
            GrdTDSDetails.SetColumnWidth(0, 40);

            // Populate "#" column with row numbers
            for (int i = 0; i < 10; i++)
            {
                // Row numbers 1 to 10 go into column 0, matching the ten rows added above.
                GrdTDSDetails.SetGridText(i, 0, (i + 1).ToString());
            }

            // Assign editors for editable columns (skip "#" which is at display col 0)
            var editors = new List<QuaraNex>();
            // One editor per loaded column, in the same order, carrying only the box type and
            // maximum length of its definition.
            for (int i = 1; i < cols.Count; i++) // Start at 1 (skip "#")
            {
                var editor = new QuaraNex
                {
                    BoxType = cols[i].BoxType,
                    MaxChar = cols[i].MaxChar
                };
                editors.Add(editor);
            }

            GrdTDSDetails.AssignEditors(editors);
        }

        private void GrdTDSDetails_NavEnterOpensEditor(object sender, KeyEventArgs ev)
        {
            // Enter on a cell that is not being edited opens its editor: a simulated
            // TextCompositionEventArgs carrying the cell's current value is raised on the grid.

            if (ev.Key != Key.Return && ev.Key != Key.Return) return;
            // A non-negative edit column means an editor is already open, so Enter is left to it.
            if (GrdTDSDetails.CurrentEditCol >= 0) return; // Already in edit-mode
            
            // Editable columns count from 0 after the fixed "#" column: Category is 0, while "#"
            // itself gives -1 and opens nothing.
            int dispCol = GrdTDSDetails.CurrentDisplayCol;
            // With one fixed column, display column 3 (with PAN) gives grid column 2, and adding
            // FixedCols back below reads display column 3's text.
            int gridCol = dispCol - GrdTDSDetails.FixedCols;
            if (gridCol < 0) return;

            var innerGrid = FindChild<DataGrid>(GrdTDSDetails);
            if (innerGrid == null) return;

            // The row comes from the inner DataGrid's current item; no current item gives -1 and
            // nothing opens.
            int dataRow = innerGrid.Items.IndexOf(innerGrid.CurrentItem);
            if (dataRow < 0) return;

            string currentValue = GrdTDSDetails.GetGridText(dataRow, gridCol + GrdTDSDetails.FixedCols) ?? string.Empty;

            // Fire a simulated TextInput event into the grid container.
            var e = new TextCompositionEventArgs(InputManager.Current.PrimaryKeyboardDevice, new TextComposition(InputManager.Current, innerGrid, currentValue))
            {
                RoutedEvent = UIElement.PreviewTextInputEvent
            };
            // Raised as PreviewTextInput with the cell's existing text, so the editor opens
            // holding that value instead of empty.
            innerGrid.RaiseEvent(e);

            // Swallow Enter so the grid doesn't try to move rows again
            ev.Handled = true;
        }

        /// <summary>
        /// Always writes all ten rows: rows past TDSRows.Count or with an empty Payee Category show
        /// blank, others show numbers with two decimals, e.g. 20 becomes "20.00". Cess columns are
        /// written only when the SHE setting is on.
        /// </summary>
        private void loadDataToGrid()
        {
            if (vm == null) return;

            // Purge any stale in-progress editor value that would overwrite our forced display text
            GrdTDSDetails.ForceCommitCurrentEditor();

            // Detached so these writes are not parsed back into the rows; the finally block
            // reattaches it even if a write throws.
            GrdTDSDetails.MyGridTextChanged -= GrdTDSDetails_MyGridTextChanged;
            try
            {
                for (int i = 0; i < 10; i++)
                {
                    var row = i < vm.TDSRows.Count ? vm.TDSRows[i] : null;
                    bool hasData = row != null && !string.IsNullOrEmpty(row.PayeeCategory);

                    GrdTDSDetails.SetGridText(i, 1, hasData ? row.PayeeCategory : "");
                    GrdTDSDetails.SetGridText(i, 2, hasData ? row.ThresholdLimit.ToString("F2") : "");
                    GrdTDSDetails.SetGridText(i, 3, hasData ? row.TDSWithPan.ToString("F2") : "");
                    GrdTDSDetails.SetGridText(i, 4, hasData ? row.TDSWithoutPan.ToString("F2") : "");
                    GrdTDSDetails.SetGridText(i, 5, hasData ? row.Surcharge.ToString("F2") : "");
                    if (CompSettings.TDSEnableSHECess)
                    {
                        GrdTDSDetails.SetGridText(i, 6, hasData ? row.EduCess.ToString("F2") : "");
                        GrdTDSDetails.SetGridText(i, 7, hasData ? row.SHECess.ToString("F2") : "");
                    }
                }
            }
            finally
            {
                GrdTDSDetails.MyGridTextChanged += GrdTDSDetails_MyGridTextChanged;
            }
        }

        /// <summary>
        /// Only Payee Category is checked: the open editor's text is preferred, falling back to the
        /// stored cell text, and a blank value cancels leaving the cell. Other columns always pass.
        /// </summary>
        private void GrdTDSDetails_ValidateCol(object sender, BusyGrid.ValidateColEventArgs e)
        {
            // Handle validation for grid columns
            if (e.p_ColNo == 1) // Payee Category
            {
                var activeText = GrdTDSDetails.GetActiveEditorText();
                if (string.IsNullOrWhiteSpace(activeText))
                {
                    activeText = GrdTDSDetails.GetGridText(e.p_RowNo, e.p_ColNo);
                }
                if (CommonFnc.BlankStr(activeText))
                {
                    e.Cancel = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Zero-width columns, the hidden Edu and SHE Cess columns, are refused as edit targets so
        /// navigation skips them.
        /// </summary>
        private void GrdTDSDetails_MyCanEditCol(object sender, BusyGrid.MyCanEditColEventArgs e)
        {
            // Skip hidden (zero-width) columns
            if (GrdTDSDetails.GetColumnWidth(e.ColNo) <= 0)
            {
                e.Cancel = true;
                return;
            }
        }

        /// <summary>
        /// Maps a grid column to a field of the row at the same index; rows at or beyond
        /// TDSRows.Count are ignored. A numeric column only updates when its text parses, so
        /// invalid text leaves the previous value in the row.
        /// </summary>
        private void GrdTDSDetails_MyGridTextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            int displayRow = e.p_Row;
            int displayCol = e.p_Col;
            string newValue = e.p_Contents;

            if (vm == null || displayRow >= vm.TDSRows.Count) return;

            var row = vm.TDSRows[displayRow];

            try
            {
                switch (displayCol)
                {
                    case 1:
                        row.PayeeCategory = newValue;
                        // A non-blank category on a row whose without-PAN rate is still 0 gets 20
                        // as that rate, written to the row and shown as "20.00" in column 4.
                        if (row.TDSWithoutPan == 0 && !string.IsNullOrWhiteSpace(newValue))
                        {
                            row.TDSWithoutPan = 20.0;
                            GrdTDSDetails.SetGridText(displayRow, 4, "20.00");
                        }
                        break;
                    case 2:
                        if (double.TryParse(newValue, out double thL)) row.ThresholdLimit = thL;
                        break;
                    case 3:
                        if (double.TryParse(newValue, out double tPan)) row.TDSWithPan = tPan;
                        break;
                    case 4:
                        if (double.TryParse(newValue, out double tNonPan)) row.TDSWithoutPan = tNonPan;
                        break;
                    case 5:
                        if (double.TryParse(newValue, out double sur)) row.Surcharge = sur;
                        break;
                    case 6:
                        if (double.TryParse(newValue, out double edu)) row.EduCess = edu;
                        break;
                    case 7:
                        if (double.TryParse(newValue, out double she)) row.SHECess = she;
                        break;
                }
            }
            catch (Exception) { }
        }

        private void GrdTDSDetails_MyRowDeleted(object sender, BusyGrid.MyRowDeletedEventArgs e)
        {
            int rowIdx = e.RowNo;
            if (vm == null || rowIdx < 0 || rowIdx >= vm.TDSRows.Count) return;

            // Removing and then appending a blank row keeps TDSRows the same length, matching the
            // grid's fixed row count.
            vm.TDSRows.RemoveAt(rowIdx);
            vm.TDSRows.Add(new frmTDSMastViewModel.TDSRow());
        }

        private void TxtTDSCategoryName_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            if (IsNavigationBypass())
            {
                e.IsValid = true;
                return;
            }

            if (vm != null)
            {
                // Both blank and already-exists messages are shown; the view model decides
                // validity.
                e.IsValid = vm.validateName(showBlankMessage: true, showExistMessage: true);
            }
        }

        private void TxtSectionCode_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            if (IsNavigationBypass())
            {
                e.IsValid = true;
                return;
            }

            // Do not validate Section Code if Name is blank (allows SideBar and TopBar Back flows without being blocked by Section Code warning)
            if (string.IsNullOrWhiteSpace(TxtTDSCategoryName.Text))
            {
                e.IsValid = true;
                return;
            }

            if (string.IsNullOrWhiteSpace(TxtSectionCode.Text))
            {
                e.IsValid = false;
                Services.PopupService.Instance.ShowWarning("Validation", "Section Code is Blank");
            }
        }

        /// <summary>
        /// Walks the visual parents of the element under the mouse; a press anywhere inside the top
        /// bar menu, top bar, side bar or window buttons counts as navigation.
        /// </summary>
        private bool IsNavigationBypass()
        {
            if (_isClosing) return true;
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                var dob = Mouse.DirectlyOver as DependencyObject;
                while (dob != null)
                {
                    if (dob is TopBarMenuMaster || dob is TopBar || dob is SideBar || dob is WindowControlButtons)
                    {
                        return true;
                    }
                    dob = VisualTreeHelper.GetParent(dob);
                }
            }
            return false;
        }

        /// <summary>
        /// Focus grid cell and ensure no stale selection is shown
        /// </summary>
        private void FocusGridCell(int row, int col)
        {
            // Deferred to ApplicationIdle so the inner grid's rows exist. An out-of-range cell
            // skips the selection but the inner grid is still focused; when no inner DataGrid is
            // found the outer control gets focus instead.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var innerGrid = FindChild<DataGrid>(GrdTDSDetails);
                if (innerGrid != null)
                {
                    if (row >= 0 && row < innerGrid.Items.Count && col < innerGrid.Columns.Count)
                    {
                        innerGrid.ScrollIntoView(innerGrid.Items[row]);

                        var cellInfo = new DataGridCellInfo(innerGrid.Items[row], innerGrid.Columns[col]);
                        innerGrid.CurrentCell = cellInfo;
                        innerGrid.SelectedCells.Clear();
                        // Clearing before adding leaves exactly the target cell selected.
                        innerGrid.SelectedCells.Add(cellInfo);
                    }

                    innerGrid.Focus();
                }
                else
                {
                    GrdTDSDetails.Focus();
                }
            }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
        }

        /// <summary>
        /// Find visual child of specific type
        /// </summary>
        private static T FindChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null) return null;

            // Depth-first search in child order: the first match at any depth is returned, and the
            // parent itself is never tested.
            int childCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T result) return result;
                var descendant = FindChild<T>(child);
                if (descendant != null) return descendant;
            }
            return null;
        }
    }
}
