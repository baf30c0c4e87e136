/*
 * Lets the user view and edit transport and e-way bill details, or in purchase-bill mode the
 * purchase bill number and date, for a list of vouchers shown in one editable grid. The
 * constructor picks the mode and creates the view model. The first Loaded event builds an empty
 * 15-row grid and asks the view model to apply filter options and load data. When the view model
 * raises TransportGridLoaded, the grid is rebuilt with one row per voucher. From then on, grid
 * edit events write cell text back into vm.VoucherRows, and key handlers open browse and
 * new-master popups or run save-and-print. A window-level message hook turns horizontal wheel and
 * touchpad input into horizontal scrolling of the grid's scroll viewer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Presentation.Controls;
using Presentation.Data;
using Presentation.Services;
using Presentation.ViewModels;
using Presentation.Views.Reports;
using Controller.Constants;
namespace Presentation.Views
{
    public partial class FrmUpdateTransportDet : Page
    {
        /// <summary>
        /// View model shared by every handler here. Its VoucherRows list is indexed by the same row
        /// number as the grid, so grid row i edits VoucherRows[i].
        /// </summary>
        private FrmUpdateTransportDetViewModel vm;
        /// <summary>
        /// True from the moment this page opens the filter popup until Apply or dismissal is
        /// handled, so the Closed handler can tell a dismissal from a close caused by Apply.
        /// </summary>
        private bool _isFilterPopupOpen;
        /// <summary>
        /// Guards the one-time subscription to the filter control and popup events, so reopening
        /// the popup does not stack duplicate handlers.
        /// </summary>
        private bool _filterAppliedWired;

        // ── Horizontal scroll (Shift+MouseWheel / touchpad) ───────────
        private HwndSource _hwndSource;
        /// <summary>
        /// Win32 message sent for horizontal wheel or touchpad scrolling, handled in WndProc.
        /// </summary>
        private const int WM_MOUSEHWHEEL = 0x020E;

        /// <summary>
        /// The parameterless constructor opens the page in transport-details mode.
        /// </summary>
        public FrmUpdateTransportDet() : this(false) { }

        /// <summary>
        /// Stays true until setup has run once, so a later Loaded event (for example after
        /// navigating back) does not rebuild the grid or reload data.
        /// </summary>
        private bool _isFirstLoad = true;
        /// <summary>
        /// Last cell reported by RowColChange. The value -1 means no cell has been entered yet, and
        /// the key handlers test for it before acting.
        /// </summary>
        private int _currentGridRow = -1;
        private int _currentGridCol = -1;

        /// <summary>
        /// purchaseBillMode is passed to the view model and decides, through vm.IsPurchaseBillMode,
        /// which columns, handlers and populate method are used.
        /// </summary>
        public FrmUpdateTransportDet(bool purchaseBillMode)
        {
            // InitializeComponent must run first because the handlers below and the grid setup
            // refer to named XAML elements.
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new FrmUpdateTransportDetViewModel(purchaseBillMode);
            this.DataContext = vm;

            // Wire grid population
            vm.TransportGridLoaded += (s, e) => Dispatcher.BeginInvoke(
                vm.IsPurchaseBillMode
                    ? (Action)populatePurchaseBillGrid
                    : (Action)populateTransportGrid,
                System.Windows.Threading.DispatcherPriority.Loaded);

            // Wire close (when opened with a popup Frame, NavigationService is null — defer to UI)
            vm.RequestClose += (s, e) => Dispatcher.BeginInvoke((Action)(() =>
            {
                // A page hosted in a popup Frame has no navigation service or back history, so in
                // that case the close request does nothing here.
                var nav = System.Windows.Navigation.NavigationService.GetNavigationService(this);
                if (nav != null && nav.CanGoBack)
                    nav.GoBack();
            }), System.Windows.Threading.DispatcherPriority.Background);

            // Data loading is tied to Loaded rather than the constructor, so the grid columns
            // exist before the first load and populate can fill them.
            this.Loaded += FrmUpdateTransportDet_Loaded;

            // Hook horizontal scroll
            this.Loaded += (s, ev) => hookHorizontalScroll();
            // The hook is removed on Unloaded and added again on each Loaded, so a page that is no
            // longer shown does not keep receiving window messages.
            this.Unloaded += (s, ev) => unhookHorizontalScroll();
        }

        /// <summary>
        /// Builds the placeholder grid for the current mode, then applies the report options and
        /// starts the data load. The load later raises TransportGridLoaded, which repopulates the
        /// grid.
        /// </summary>
        private void FrmUpdateTransportDet_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once for a page, so only the first time does any work.
            if (!_isFirstLoad)
                return;

            // ALWAYS setup grid columns on first load
            if (vm.IsPurchaseBillMode)
            {
                setupPurchaseBillGrid();
            }
            else
            {
                setupTransportGrid();
            }

            // Apply report options and load data
            vm.ApplyFromRepOptions();
            // The data load reads the options applied on the line above, so the order of these two
            // calls matters.
            vm.loadTransportData();

            // The flag is cleared only after the load starts, so a repeated Loaded event cannot
            // rebuild the grid over real data.
            _isFirstLoad = false;
        }

        private void OpenFilterOptions_Click(object sender, RoutedEventArgs e)
        {
            // Opens the filter popup; the same path is used every time the button is clicked.
            ShowFilterPopup();
        }

        private void ShowFilterPopup()
        {
            // Refresh control dates/date-types from the current global selection
            // (so that changes made via the Settings bar at the top are reflected here
            // each time the popup is opened).
            vm.RepOptionsVM.RefreshOptionControls();
            // The control is pointed at the options view model on every open, after the refresh,
            // so it shows the current values.
            FilterOptionsControl.SetViewModel(vm.RepOptionsVM);

            if (!_filterAppliedWired)
            {
                // Apply closes the popup and reloads using the chosen options. Both flags are
                // cleared before IsOpen is set false, so the Closed handler that fires next
                // returns early.
                FilterOptionsControl.ApplyClicked += (s2, args) =>
                {
                    _isFirstLoad = false;
                    _isFilterPopupOpen = false;
                    FilterOptionsPopup.IsOpen = false;
                    vm.ApplyFromRepOptions();
                    vm.loadTransportData();
                };

                // Runs after Apply as well as after an outside dismissal. Only the dismissal path
                // still has _isFilterPopupOpen set, and that path does not call loadTransportData.
                FilterOptionsPopup.Closed += (s2, args) =>
                {
                    if (!_isFilterPopupOpen)
                        return;

                    _isFilterPopupOpen = false;
                    if (_isFirstLoad)
                        _ = FilterOptionsControl.Applied;
                };

                _filterAppliedWired = true;
            }

            // Set before opening so the Closed handler can tell this popup session was started
            // here.
            _isFilterPopupOpen = true;
            FilterOptionsPopup.IsOpen = true;
        }

        #region BusyGrid Setup

        /// <summary>
        /// Builds the 14-column transport grid with 15 blank rows, numbered 1 to 15, shown before
        /// any vouchers are loaded or when none match.
        /// </summary>
        private void setupTransportGrid()
        {
            GrdTransportDetails.FixedCols = 1;
            GrdTransportDetails.GridWidth = 1700;
            GrdTransportDetails.GridHeight = 400;

            defineTransportColumns();
            // These rows have no matching VoucherRows entries, so edits to them are ignored by
            // grdTransport_TextChanged's range check.
            GrdTransportDetails.AddRows(15);

            // Fill S.No. for empty rows
            for (int i = 0; i < 15; i++)
            {
                GrdTransportDetails.SetGridText(i, 0, (i + 1).ToString());
            }
        }

        /// <summary>
        /// Grid column numbers are one more than each entry's index in the list below, because
        /// column 0 is the "#" serial column. For example, list entry 3 "Transporter" is grid
        /// column 4 and entry 9 "E-Way Bill Reqd." is grid column 10. The handlers and populate
        /// method below use grid column numbers.
        /// </summary>
        private void defineTransportColumns()
        {
            var columns = new List<GridColDef>
            {
                new GridColDef { Name = "Date", Width = 100, EditorType = "QuaraNex", BoxType = 2, Hint = "DD-MM-YYYY", IsReadOnly = true },
                new GridColDef { Name = "Vch./Bill No", Width = 110, EditorType = "QuaraNex", BoxType = 0, Hint = "Enter Vch No", IsReadOnly = true },
                new GridColDef { Name = "Party Name", Width = 150, EditorType = "QuaraNex", BoxType = 0, Hint = "Enter Party Name", IsReadOnly = true },
                new GridColDef { Name = "Transporter", Width = 150, EditorType = "QuaraNex", BoxType = 5, HasList = true, MasterType = MasterConstants.EXECUTIVE_MAST, MaxChar = 30, ShowListAtStartup = true },
                new GridColDef { Name = "GR/RR No.", Width = 130, EditorType = "QuaraNex", BoxType = 0 },
                new GridColDef { Name = "GR Date", Width = 110, EditorType = "QuaraNex", BoxType = 2, Hint = "DD-MM-YYYY" },
                new GridColDef { Name = "Vehicle No.", Width = 120, EditorType = "QuaraNex", BoxType = 0 },
                new GridColDef { Name = "Station", Width = 120, EditorType = "QuaraNex", BoxType = 0 },
                new GridColDef { Name = "Pin code", Width = 90, EditorType = "QuaraNex", BoxType = 0 },
                new GridColDef { Name = "E-Way Bill Reqd.", Width = 130, EditorType = "QuaraNex", BoxType = 6 },
                new GridColDef { Name = "Distance (in KM.)", Width = 120, EditorType = "QuaraNex", BoxType = 1 },
                new GridColDef { Name = "Mode of Transport", Width = 150, EditorType = "QuaraNex", BoxType = 4, HasList = true, FixedListItems = new List<string> { "Road", "Rail", "Air", "Ship" }, ShowListAtStartup = true },
                new GridColDef { Name = "E-Way Bill No.", Width = 140, EditorType = "QuaraNex", BoxType = 0 }
            };

            // LoadColumns adds the serial column at position 0, which is then given the "#" header
            // and a width of 50.
            GrdTransportDetails.LoadColumns(columns);
            GrdTransportDetails.SetColumnHeader(0, "#");
            GrdTransportDetails.SetColumnWidth(0, 50);

            // Create editors
            var editors = new List<QuaraNex>();
            // One editor is built per defined column, in the same order, taking that column's hint
            // and box type.
            foreach (var col in columns)
            {
                var editor = new QuaraNex
                {
                    Hint = col.Hint,
                    BoxType = col.BoxType
                };
                editors.Add(editor);
            }

            GrdTransportDetails.AssignEditors(editors);

            // Wire the Transport column editor (index 3) for browsing via CBrHelp1
            var transportEd = GrdTransportDetails.GetEditor(3);
            // Index 3 is the Transporter entry of the column and editor lists built above (grid
            // column 4). Its editor gets a browse helper so a transporter can be picked from a
            // list.
            if (transportEd != null)
            {
                var cBrHelp = new CBrHelp1();
                cBrHelp.MaxElmt = 6;
                cBrHelp.RecType1 = 1;
                cBrHelp.RecType2 = 11;
                transportEd.UpdateBrowse(cBrHelp, false);
            }

            // Wire the Vehicle No. column editor (index 6) for uppercase
            var grrEd = GrdTransportDetails.GetEditor(6);
            // Index 6 is the "Vehicle No." entry (grid column 7), so vehicle numbers are typed in
            // capitals.
            if (grrEd != null)
            {
                grrEd.MakeTextAllCaps = true;
            }

            // This method runs both from setup and from every populate, so each handler is removed
            // before it is added, leaving exactly one subscription.
            GrdTransportDetails.MyGridTextChanged -= grdTransport_TextChanged;
            GrdTransportDetails.MyGridTextChanged += grdTransport_TextChanged;

            GrdTransportDetails.MyCanEditCol -= grdTransport_CanEditCol;
            GrdTransportDetails.MyCanEditCol += grdTransport_CanEditCol;

            GrdTransportDetails.ValidateCol -= grdTransport_ValidateCol;
            GrdTransportDetails.ValidateCol += grdTransport_ValidateCol;

            GrdTransportDetails.RowColChange -= grdTransport_RowColChange;
            GrdTransportDetails.RowColChange += grdTransport_RowColChange;

            GrdTransportDetails.KeyDown -= grdTransport_KeyDown;
            GrdTransportDetails.KeyDown += grdTransport_KeyDown;
        }

        /// <summary>
        /// Records the cell the grid now focuses, for the Space, F4 and F3 key handlers that need
        /// to know which cell they act on.
        /// </summary>
        private void grdTransport_RowColChange(object sender, BusyGrid.RowColChangeEventArgs e)
        {
            _currentGridRow = e.NewRow;
            _currentGridCol = e.NewCol;
        }

        /// <summary>
        /// Space toggles the E-Way Bill Reqd. cell between Y and N. F4 opens a value browser for
        /// the Transporter, GR/RR No., Vehicle No. and Station columns. Any other key, or these
        /// keys with Shift or on another column, is left for the grid.
        /// </summary>
        private void grdTransport_KeyDown(object sender, BusyGrid.KeyDownEventArgs e)
        {
            // 1. Toggle E-Way Bill Required on SPACE press at Column 10
            if (e.Shift == 0 && e.KeyCode == (int)System.Windows.Forms.Keys.Space && _currentGridCol == 10 && _currentGridRow >= 0)
            {
                string currentVal = GrdTransportDetails.GetGridText(_currentGridRow, _currentGridCol);
                // Case-insensitive test: "Y" or "y" becomes "N", and any other value, including an
                // empty cell, becomes "Y".
                string newVal = string.Equals(currentVal, "Y", StringComparison.OrdinalIgnoreCase) ? "N" : "Y";
                GrdTransportDetails.SetGridText(_currentGridRow, _currentGridCol, newVal);
                e.Handled = true;
            }
            // 2. F4 browse on appropriate columns
            else if (e.Shift == 0 && e.KeyCode == (int)System.Windows.Forms.Keys.F4 && _currentGridRow >= 0 && _currentGridCol >= 0)
            {
                int? fieldTypeNullable = null;
                string fieldName = null;
                // Columns not listed here leave fieldTypeNullable null, so F4 on them is not
                // handled and passes on to the grid.
                switch (_currentGridCol)
                {
                    case 4: fieldTypeNullable = 11; fieldName = "Transport"; break;
                    case 5: fieldTypeNullable = 12; fieldName = "GR/RR No."; break;
                    case 7: fieldTypeNullable = 14; fieldName = "Vehicle No."; break;
                    case 8: fieldTypeNullable = 13; fieldName = "Station"; break;
                }

                if (fieldTypeNullable.HasValue)
                {
                    // The cell is copied before the modal popup, so the chosen value is written to
                    // the cell where F4 was pressed even if the tracked position changes while the
                    // popup is open.
                    int savedRow = _currentGridRow;
                    int savedCol = _currentGridCol;
                    string selectedVal = GetTranOF(fieldTypeNullable.Value, fieldName);
                    // Cancelling or picking nothing leaves the cell as it was, but the key is
                    // still marked handled.
                    if (!string.IsNullOrEmpty(selectedVal))
                    {
                        GrdTransportDetails.SetGridText(savedRow, savedCol, selectedVal);
                    }
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Shows the select form as a modal popup and returns the value the user picked, or "" if
        /// there is no selection or the form's DataContext is not the expected view model type.
        /// </summary>
        private string GetTranOF(int fieldType, string fieldName)
        {
            var selectOFView = new FrmSelectOF();
            var ofVm = selectOFView.DataContext as FrmSelectOFViewModel;
            if (ofVm == null) return "";

            ofVm.IsPopupMode = true;
            ofVm.InitializeData(1, fieldType, 0L, fieldName);

            // The select form's close request closes the view model's popup, which ends the modal
            // wait in OpenPopupModal.
            ofVm.RequestClose += (s, ev) =>
            {
                vm.ClosePopup();
            };

            // The lambda reads SelectedValue after the popup closes, mapping null to "" so callers
            // need only check for empty.
            return vm.OpenPopupModal(selectOFView, () => ofVm.SelectedValue ?? "");
        }

        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            vm.ClosePopup();
        }

        /// <summary>
        /// The Transporter cell (grid column 4) may not be left blank. Validation is cancelled when
        /// both the text still in the editor and the stored cell text are empty or whitespace.
        /// </summary>
        private void grdTransport_ValidateCol(object sender, BusyGrid.ValidateColEventArgs e)
        {
            if (e.p_ColNo == 4) // Transport column
            {
                // Get the active editor text, falling back to the grid cell
                string editorText = GrdTransportDetails.GetActiveEditorText();
                // The text being typed may not be committed to the cell yet, so the editor is
                // checked first and the cell text is used only as a fallback.
                if (string.IsNullOrWhiteSpace(editorText))
                {
                    editorText = GrdTransportDetails.GetGridText(e.p_RowNo, 4);
                }
                if (string.IsNullOrWhiteSpace(editorText))
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Date, voucher number and party name (columns 1 to 3) are always locked, with no message.
        /// Distance, mode and e-way bill number (columns 11 to 13) can be edited only when column
        /// 10 of the same row is "Y", case-insensitive.
        /// </summary>
        private void grdTransport_CanEditCol(object sender, BusyGrid.MyCanEditColEventArgs e)
        {
            // Lock first 3 columns
            if (e.ColNo == 1 || e.ColNo == 2 || e.ColNo == 3)
            {
                e.Cancel = true;
                return;
            }

            // columns 11, 12, 13 need E-Way Bill == Yes
            if (e.ColNo == 11 || e.ColNo == 12 || e.ColNo == 13)
            {
                string ewayVal = GrdTransportDetails.GetGridText(e.RowNo, 10);
                if (!string.Equals(ewayVal, "Y", StringComparison.OrdinalIgnoreCase))
                {
                    e.Cancel = true;
                    e.strError = "E-Way Bill fields can only be entered when E-Way Bill Reqd is checked.";
                }
            }
        }

        /// <summary>
        /// Rebuilds the transport grid with one row per voucher in vm.VoucherRows. With no vouchers
        /// it falls back to the 15-row placeholder grid.
        /// </summary>
        private void populateTransportGrid()
        {
            try
            {
                var rows = vm.VoucherRows;
                if (rows == null || rows.Count == 0)
                {
                    setupTransportGrid();
                    return;
                }

                defineTransportColumns();
                GrdTransportDetails.FixedCols = 1;
                GrdTransportDetails.GridWidth = 1700;
                // Height is 30 plus 28 per row, kept between 400 and 800. For example, 5 rows
                // gives 170, which is raised to 400; 20 rows gives 590; 30 rows gives 870, which
                // is capped at 800.
                GrdTransportDetails.GridHeight = Math.Max(400, Math.Min(800, 30 + (rows.Count * 28)));

                GrdTransportDetails.AddRows(rows.Count);

                for (int i = 0; i < rows.Count; i++)
                {
                    var row = rows[i];
                    GrdTransportDetails.SetGridText(i, 0, (i + 1).ToString());
                    GrdTransportDetails.SetGridText(i, 1, row.DateFormatted);
                    GrdTransportDetails.SetGridText(i, 2, row.VchNo);
                    GrdTransportDetails.SetGridText(i, 3, row.PartyName);
                    GrdTransportDetails.SetGridText(i, 4, row.Transport);
                    GrdTransportDetails.SetGridText(i, 5, row.GRNo);
                    GrdTransportDetails.SetGridText(i, 6, row.GRDate);
                    GrdTransportDetails.SetGridText(i, 7, row.VehicleNo);
                    GrdTransportDetails.SetGridText(i, 8, row.Station);
                    GrdTransportDetails.SetGridText(i, 9, row.PINCode);
                    // The boolean flag is shown as "Y" or "N", the same form the Space toggle and
                    // the CanEditCol check use.
                    GrdTransportDetails.SetGridText(i, 10, row.EWayBillReqd ? "Y" : "N");
                    GrdTransportDetails.SetGridText(i, 11, row.Distance);
                    // A stored mode outside 1 to 4, such as -1, shows as an empty cell.
                    GrdTransportDetails.SetGridText(i, 12, transportModeToString(row.TransportMode));
                    GrdTransportDetails.SetGridText(i, 13, row.EWayBillNo);
                }
            }
            catch (Exception ex)
            {
                // A failure while filling the grid is appended, with a timestamp and the full
                // exception text, to a text log file. If writing the log also fails, that error is
                // dropped.
                try
                {
                    string path = @"d:\odyssey\transport_error.txt";
                    string msg = $"\n[{DateTime.Now}] FrmUpdateTransportDet.xaml.cs.populateTransportGrid Error:\n" +
                                 $"Exception: {ex}\n";
                    System.IO.File.AppendAllText(path, msg);
                }
                catch
                {
                    // Ignore logging failures
                }
            }
        }

        /// <summary>
        /// Copies each edited cell back into the matching VoucherRows entry, chosen by the grid
        /// column number. A row outside VoucherRows, such as a placeholder row, is ignored.
        /// </summary>
        private void grdTransport_TextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            if (e.p_Row < 0 || e.p_Row >= vm.VoucherRows.Count)
                return;

            int rowIndex = e.p_Row;
            int colIndex = e.p_Col;
            string newText = e.p_Contents;
            var row = vm.VoucherRows[rowIndex];

            switch (colIndex)
            {
                case 1: row.DateFormatted = newText; break;
                case 2: row.VchNo = newText; break;
                case 3: row.PartyName = newText; break;
                case 4: row.Transport = newText; break;
                case 5: row.GRNo = newText; break;
                case 6: row.GRDate = newText; break;
                case 7: row.VehicleNo = newText; break;
                case 8: row.Station = newText; break;
                case 9: row.PINCode = newText; break;
                // Turning E-Way Bill Reqd. off (any value other than "Y") clears Distance,
                // TransportMode and EWayBillNo in the model and blanks grid columns 11 to 13, so
                // no e-way values remain that CanEditCol would no longer allow to be edited.
                case 10:
                    row.EWayBillReqd = string.Equals(newText, "Y", StringComparison.OrdinalIgnoreCase);
                    if (!row.EWayBillReqd)
                    {
                        row.Distance = "";
                        // -1 is the same "no mode" value stringToTransportMode returns for blank
                        // or unknown text.
                        row.TransportMode = -1;
                        row.EWayBillNo = "";
                        GrdTransportDetails.SetGridText(rowIndex, 11, "");
                        GrdTransportDetails.SetGridText(rowIndex, 12, "");
                        GrdTransportDetails.SetGridText(rowIndex, 13, "");
                    }
                    break;
                case 11: row.Distance = newText; break;
                // The mode text is turned back into its number. A value other than the four exact
                // list names is stored as -1.
                case 12: row.TransportMode = stringToTransportMode(newText); break;
                case 13: row.EWayBillNo = newText; break;
            }
        }

        /// <summary>
        /// Turns a stored mode number into the list text used by the Mode of Transport column: 1
        /// gives Road, 2 Rail, 3 Air and 4 Ship, and any other number gives an empty string.
        /// </summary>
        private string transportModeToString(int mode)
        {
            switch (mode)
            {
                case 1: return "Road";
                case 2: return "Rail";
                case 3: return "Air";
                case 4: return "Ship";
                default: return "";
            }
        }

        /// <summary>
        /// Reverse of transportModeToString. Matching is exact and case-sensitive, so "road" or ""
        /// both give -1; for example "Rail" gives 2 and turns back into "Rail".
        /// </summary>
        private int stringToTransportMode(string modeStr)
        {
            switch (modeStr)
            {
                case "Road": return 1;
                case "Rail": return 2;
                case "Air": return 3;
                case "Ship": return 4;
                default: return -1;
            }
        }

        #endregion

        #region Horizontal Scroll (Shift+MouseWheel & Touchpad)

        /// <summary>
        /// Forwards mouse wheel scrolling to the grid's internal ScrollViewer.
        /// </summary>
        private void SvGridTransport_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Get the grid's internal ScrollViewer (the one managing scroll content)
            ScrollViewer internalSV = findInternalScrollViewer(GrdTransportDetails);
            if (internalSV == null) return;

            // Wheel up gives a positive Delta, so subtracting it moves the view up. For example,
            // Delta 120 at offset 300 scrolls to 180. Marking the event handled stops an outer
            // scroll viewer from scrolling too.
            internalSV.ScrollToVerticalOffset(internalSV.VerticalOffset - e.Delta);
            e.Handled = true;
        }

        /// <summary>
        /// Finds the first ScrollViewer among the descendants of the given parent
        /// (searches recursively).
        /// </summary>
        private static ScrollViewer findInternalScrollViewer(System.Windows.DependencyObject parent)
        {
            // Depth-first search in child order: each child is tested before its own descendants,
            // so the first ScrollViewer met on that path is returned. Null is returned when none
            // exists, for example before the grid's template is applied.
            int childCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is ScrollViewer sv)
                    return sv;
                var found = findInternalScrollViewer(child);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>
        /// Hook WM_MOUSEHWHEEL at the Win32 level so touchpad / side-wheel horizontal
        /// scroll events are translated into the grid's horizontal scroll.
        /// </summary>
        private void hookHorizontalScroll()
        {
            // Without a host window there is no message loop to hook, so nothing is hooked and
            // _hwndSource stays as it was.
            var win = Window.GetWindow(this);
            if (win == null) return;
            _hwndSource = PresentationSource.FromVisual(win) as HwndSource;
            _hwndSource?.AddHook(WndProc);
        }

        private void unhookHorizontalScroll()
        {
            // Removes the hook from the same source it was added to, then clears the field so a
            // second call does nothing.
            _hwndSource?.RemoveHook(WndProc);
            _hwndSource = null;
        }

        /// <summary>
        /// Called for every message of the host window while hooked. Only WM_MOUSEHWHEEL with the
        /// pointer over SvGridTransport is consumed; everything else passes through unhandled.
        /// </summary>
        private nint WndProc(nint hwnd, int msg, IntPtr wParam, nint hParam, ref bool handled)
        {
            if (msg == WM_MOUSEHWHEEL && SvGridTransport != null)
            {
                // High-word of wParam is the signed horizontal scroll delta
                // (positive = right, negative = left)
                int delta = (short)((wParam.ToInt64() >> 16) & 0xFFFF);
                // Horizontal wheel input over other parts of the window is left unhandled for
                // normal processing.
                if (SvGridTransport.IsMouseOver)
                {
                    SvGridTransport.ScrollToHorizontalOffset(
                        SvGridTransport.HorizontalOffset + delta);
                    handled = true;
                }
            }
            // The return value matters only when handled is set; zero marks the message as
            // processed.
            return IntPtr.Zero;
        }

        #endregion

        #region Commands

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // The Save button and the F2 key both go through saveAndPrint.
            saveAndPrint();
        }

        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // While a popup from this page is open, its keys are left to the popup, so F2 and F3
            // cannot start a save or a second popup behind it.
            if (vm.IsPopupOpen)
                return;

            // When Alt is involved WPF reports Key.System and puts the real key in SystemKey.
            // Reading SystemKey lets both cases be compared the same way, and the
            // ModifierKeys.None tests then reject Alt, Ctrl and Shift combinations.
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            if (key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                saveAndPrint();
                e.Handled = true;
                return;
            }

            if (key == Key.F3 && Keyboard.Modifiers == ModifierKeys.None)
            {
                // F3 creates a new transporter only when the cursor is in the Transporter column
                // (grid column 4) of a real row; otherwise the key is left unhandled.
                if (_currentGridCol == 4 && _currentGridRow >= 0)
                {
                    getNewTransport(_currentGridRow, _currentGridCol);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Opens the short-master form as a popup. When it closes, the name it last added, trimmed,
        /// is written into the given cell and the cursor moves to the next tab stop. The popup is
        /// closed whether or not anything was added.
        /// </summary>
        private void getNewTransport(int row, int col)
        {
            FrmShortMaster shortMasterView = new FrmShortMaster(0, 33, 1);
            var viewModel = shortMasterView.DataContext as FrmShortMasterViewModel;
            if (viewModel != null)
            {
                // The form quits after one save, so its close request follows straight after
                // adding a master.
                viewModel.SetQuitAfterSaving(true);
                viewModel.IsPopupMode = true;

                viewModel.CloseRequested += (s, args) =>
                {
                    string addedMaster = viewModel.GetLastAdded();
                    if (!string.IsNullOrEmpty(addedMaster))
                    {
                        GrdTransportDetails.SetGridText(row, col, addedMaster.Trim());
                        advanceToNextColumn(row, col);
                    }
                    vm.ClosePopup();
                };

                // No result callback is passed, because the new value is taken from the
                // CloseRequested handler above.
                vm.OpenPopup(shortMasterView, null);
            }


        }

        /// <summary>
        /// Tests columns col+1 through col+20 in order and moves the cursor to the first one that
        /// can take a tab stop. If none of them can, the cursor stays where it is. For example,
        /// from column 4 it moves to column 5 if that column is tabbable.
        /// </summary>
        private void advanceToNextColumn(int row, int col)
        {
            int nextCol = col + 1;
            while (nextCol < col + 20 && !GrdTransportDetails.IsColumnTabbable(nextCol))
            {
                nextCol++;
            }
            if (GrdTransportDetails.IsColumnTabbable(nextCol))
            {
                GrdTransportDetails.PositionCursorOnCell(row, nextCol);
            }
        }

        /// <summary>
        /// Commits the cell being edited so its text reaches VoucherRows through the TextChanged
        /// handler, then runs the view model's save-and-print command if it exists and can run.
        /// Errors from the command are shown in a message box.
        /// </summary>
        private void saveAndPrint()
        {
            // Commit the active cell edit before saving
            try
            {
                // Without this commit, the value in the active editor would not be in VoucherRows
                // when the command reads it.
                GrdTransportDetails.ForceCommitCurrentEditor();
            }
            catch
            {
                // Ignore if editor is already closed
            }

            try
            {
                // A null command or CanExecute returning false both skip the save silently.
                if (vm.SaveAndPrintCommand?.CanExecute(null) == true)
                    vm.SaveAndPrintCommand.Execute(null);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Save error:\n" + ex.Message + "\n\n" + ex.StackTrace,
                    "Debug", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // ─────────────────────────────────────────────────────────────────
        // Purchase Bill Mode Grid
        // ─────────────────────────────────────────────────────────────────

        private void setupPurchaseBillGrid()
        {
            // Same placeholder layout as the transport grid, but narrower, because purchase-bill
            // mode has only 6 data columns.
            GrdTransportDetails.FixedCols = 1;
            GrdTransportDetails.GridWidth = 1200;
            GrdTransportDetails.GridHeight = 400;

            definePurchaseBillColumns();
            GrdTransportDetails.AddRows(15);

            for (int i = 0; i < 15; i++)
                GrdTransportDetails.SetGridText(i, 0, (i + 1).ToString());
        }

        /// <summary>
        /// As in transport mode, grid column numbers are each entry's list index plus one. Columns
        /// 4 and 5 (purchase bill number and date) are the only ones the user can edit.
        /// </summary>
        private void definePurchaseBillColumns()
        {
            var columns = new List<GridColDef>
            {
                // Col 1 — read-only
                new GridColDef { Name = "Date",            Width = 100, EditorType = "QuaraNex", BoxType = 2, Hint = "DD-MM-YYYY", IsReadOnly = true },
                // Col 2 — read-only
                new GridColDef { Name = "Vch./Bill No.",   Width = 120, EditorType = "QuaraNex", BoxType = 0, Hint = "Vch No", IsReadOnly = true },
                // Col 3 — read-only
                new GridColDef { Name = "Party Name",      Width = 180, EditorType = "QuaraNex", BoxType = 0, Hint = "Party Name", IsReadOnly = true },
                // Col 4 — editable
                new GridColDef { Name = "Purc. Bill No.",  Width = 150, EditorType = "QuaraNex", BoxType = 0, Hint = "Enter Bill No." },
                // Col 5 — editable
                new GridColDef { Name = "Purc. Bill Date", Width = 120, EditorType = "QuaraNex", BoxType = 2, Hint = "DD-MM-YYYY" },
                // Col 6 — read-only
                new GridColDef { Name = "Purc. Bill Amt.", Width = 130, EditorType = "QuaraNex", BoxType = 1, Hint = "Amount", IsReadOnly = true }
            };

            // Column 0 is again the "#" serial column with width 50.
            GrdTransportDetails.LoadColumns(columns);
            GrdTransportDetails.SetColumnHeader(0, "#");
            GrdTransportDetails.SetColumnWidth(0, 50);

            var editors = new List<QuaraNex>();
            foreach (var col in columns)
            {
                editors.Add(new QuaraNex
                {
                    Hint = col.Hint,
                    BoxType = col.BoxType
                });
            }
            GrdTransportDetails.AssignEditors(editors);

            // Col 1,2,3 — not tabbable (read-only, skip focus)
            GrdTransportDetails.SetColumnTabStop(1, false);
            GrdTransportDetails.SetColumnTabStop(2, false);
            GrdTransportDetails.SetColumnTabStop(3, false);
            // Col 6 — read-only amount, skip tab
            GrdTransportDetails.SetColumnTabStop(6, false);

            // Only the text-changed and can-edit handlers are wired in this mode. The transport
            // key, validation and row/column handlers stay unsubscribed unless the transport setup
            // has run on this grid.
            GrdTransportDetails.MyGridTextChanged -= grdPurchaseBill_TextChanged;
            GrdTransportDetails.MyGridTextChanged += grdPurchaseBill_TextChanged;

            GrdTransportDetails.MyCanEditCol -= grdPurchaseBill_CanEditCol;
            GrdTransportDetails.MyCanEditCol += grdPurchaseBill_CanEditCol;
        }

        /// <summary>
        /// Refuses edits to columns 1, 2, 3 and 6, each with its own message. Every other column,
        /// in practice 4 and 5, is left open.
        /// </summary>
        private void grdPurchaseBill_CanEditCol(object sender, BusyGrid.MyCanEditColEventArgs e)
        {
            // Cols 1-3: read-only
            // Cols 4-5: editable (purchase bill no + date)
            // Col 6: read-only
            switch (e.ColNo)
            {
                case 1:
                    e.Cancel = true;
                    e.strError = "Voucher Date can't be changed.";
                    break;
                case 2:
                    e.Cancel = true;
                    e.strError = "Voucher No. can't be changed.";
                    break;
                case 3:
                    e.Cancel = true;
                    e.strError = "Party Name can't be changed.";
                    break;
                case 6:
                    e.Cancel = true;
                    e.strError = "Purchase Bill Amount can't be changed.";
                    break;
            }
        }

        /// <summary>
        /// Writes edits back to VoucherRows only for columns 4 and 5. Edits to other columns, and
        /// rows outside VoucherRows, leave the model unchanged.
        /// </summary>
        private void grdPurchaseBill_TextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            if (e.p_Row < 0 || e.p_Row >= vm.VoucherRows.Count)
                return;

            var row = vm.VoucherRows[e.p_Row];
            string newText = e.p_Contents;

            switch (e.p_Col)
            {
                case 4: row.PurchaseBillNo = newText; break;
                case 5: row.PurchaseBillDate = newText; break;
            }
        }

        /// <summary>
        /// Purchase-bill version of populateTransportGrid. It uses the same empty-list fallback and
        /// the same height rule of 30 plus 28 per row, kept between 400 and 800.
        /// </summary>
        private void populatePurchaseBillGrid()
        {
            try
            {
                var rows = vm.VoucherRows;
                if (rows == null || rows.Count == 0)
                {
                    setupPurchaseBillGrid();
                    return;
                }

                definePurchaseBillColumns();
                GrdTransportDetails.FixedCols = 1;
                GrdTransportDetails.GridWidth = 1200;
                int rowCount = rows.Count;
                GrdTransportDetails.GridHeight = Math.Max(400, Math.Min(800, 30 + (rowCount * 28)));

                GrdTransportDetails.AddRows(rowCount);

                for (int i = 0; i < rowCount; i++)
                {
                    var row = rows[i];
                    GrdTransportDetails.SetGridText(i, 0, (i + 1).ToString());           // Col 0: Sr#
                    GrdTransportDetails.SetGridText(i, 1, row.DateFormatted);              // Col 1: Date
                    GrdTransportDetails.SetGridText(i, 2, row.VchNo);                      // Col 2: Vch No.
                    GrdTransportDetails.SetGridText(i, 3, row.PartyName);                  // Col 3: Party Name
                    GrdTransportDetails.SetGridText(i, 4, row.PurchaseBillNo);              // Col 4: Purc. Bill No.
                    GrdTransportDetails.SetGridText(i, 5, row.PurchaseBillDate);           // Col 5: Purc. Bill Date
                    // "N2" uses the current culture with two decimals; for example 1234.5 shows as
                    // 1,234.50 under an English (US) culture.
                    GrdTransportDetails.SetGridText(i, 6, row.PurchaseBillAmt.ToString("N2")); // Col 6: Purc. Bill Amt.
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
