/*
 * Shows an editable grid of either transporter or port records and keeps it in step with a view
 * model chosen by the form type passed to the constructor. Data moves one way on load, with view
 * model lists written into grid cells while a flag silences change events, and the other way on
 * edits, with each changed cell copied into the matching list item. F2, the Save and Load buttons
 * all copy the whole grid into the view model before anything else runs. In transporter mode, F3
 * on the name column opens a short-master popup, and closing it writes any newly added name and ID
 * back into the row it was opened from. A Win32 message hook, added on Loaded and removed on
 * Unloaded, turns horizontal wheel messages over the grid into horizontal scrolling of the
 * enclosing ScrollViewer.
 */
using Heimdall;
using Presentation.Controls;
using Presentation.Data;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Interop;
using Controller.Constants;
namespace Presentation.Views
{
    public partial class FrmTransporterID : Page
    {
        /// <summary>
        /// Created in the constructor and set as DataContext, so bindings and every grid sync
        /// method share this one instance.
        /// </summary>
        private FrmTransporterIDViewModel vm;
        /// <summary>
        /// Fixed at construction; every setup, populate, sync and validate method branches on it,
        /// so one page instance only ever shows one layout.
        /// </summary>
        private MasterFormType _formType;
        /// <summary>
        /// True while code writes cells into the grid, so GrdTransporter_MyGridTextChanged ignores
        /// the change events it raises instead of writing the same values back into the view model.
        /// </summary>
        private bool _isPopulatingGrid;
        /// <summary>
        /// Windows message for horizontal mouse wheel movement, matched in HorizontalScrollHook.
        /// </summary>
        private const int WM_MOUSEHWHEEL = 0x020E; // 526
        /// <summary>
        /// Window source the hook is attached to; kept so Unloaded can remove the same hook, and
        /// null whenever no hook is attached.
        /// </summary>
        private HwndSource? _hwndSource;
        /// <summary>
        /// Rows added up front in both grid layouts; each gets a serial number even when the view
        /// model holds fewer items.
        /// </summary>
        private const int _maxRowInGrid = 999;

        /// <summary>
        /// Parameterless form opens in transporter mode as a full page with its top bar shown.
        /// </summary>
        public FrmTransporterID() : this(MasterFormType.Transporter, false) { }

        public FrmTransporterID(MasterFormType formType, bool isPopup = false)
        {
            // Must run first, because every later step reads named elements such as
            // GrdTransporter, TopBarControl and TopBarRow.
            InitializeComponent();
            ThemeManager.Attach(this);

            _formType = formType;
            // The view model is built before setupGrid and populateGridFromViewModel, because both
            // read its lists.
            vm = new FrmTransporterIDViewModel(formType);
            this.DataContext = vm;

            // RequestClose navigates back; DataLoaded writes newly loaded items into the grid.
            vm.RequestClose += ViewModel_RequestClose;
            vm.DataLoaded += ViewModel_DataLoaded;

            // In popup mode the top bar is collapsed and its row shrunk to zero so the grid takes
            // the freed height.
            if (isPopup)
            {
                TopBarControl.Visibility = Visibility.Collapsed;
                TopBarRow.Height = new GridLength(0);
            }

            // Order matters: columns and editors must exist before cells are filled, and the name
            // list can only be attached after the editors are assigned.
            setupGrid();
            populateGridFromViewModel();
            setupDropdownLists();

            // Preview handler so F2 and Escape are seen at page level before the focused grid
            // editor handles them.
            this.PreviewKeyDown += Page_PreviewKeyDown;
            this.Loaded += FrmTransporterID_Loaded;
            this.Unloaded += FrmTransporterID_Unloaded;

            // Handle button clicks
            BtnSave.PreviewMouseLeftButtonDown += BtnSave_PreviewMouseLeftButtonDown;
            BtnLoad.PreviewMouseLeftButtonDown += BtnLoad_PreviewMouseLeftButtonDown;
        }

        /// <summary>
        /// Goes back only when there is a navigation history; with no NavigationService or no back
        /// entry the request does nothing.
        /// </summary>
        private void ViewModel_RequestClose(object? sender, EventArgs e)
        {
            if (this.NavigationService != null && this.NavigationService.CanGoBack)
            {
                this.NavigationService.GoBack();
            }
        }

        #region Horizontal Scroll via Shift + Mouse Wheel (Windows API Hook)

        private void FrmTransporterID_Loaded(object sender, RoutedEventArgs e)
        {
            // Hook is attached to the window hosting the page; if the page is not in an HwndSource
            // no hook is added.
            _hwndSource = PresentationSource.FromVisual(this) as HwndSource;
            if (_hwndSource != null)
            {
                // Removing first keeps a single registration when Loaded fires again, for example
                // after navigating back to the page.
                _hwndSource.RemoveHook(HorizontalScrollHook);
                _hwndSource.AddHook(HorizontalScrollHook);
            }
        }

        private void FrmTransporterID_Unloaded(object sender, RoutedEventArgs e)
        {
            _hwndSource?.RemoveHook(HorizontalScrollHook);
            _hwndSource = null;
        }

        /// <summary>
        /// Handles only horizontal wheel messages that arrive while the pointer is inside the
        /// grid's bounds; all other messages pass through with handled left false.
        /// </summary>
        private IntPtr HorizontalScrollHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_MOUSEHWHEEL)
            {
                // Position is relative to the grid, so the bounds test below is a plain
                // 0..ActualWidth and 0..ActualHeight check.
                var pos = Mouse.GetPosition(GrdTransporter);
                if (pos.X >= 0 && pos.X <= GrdTransporter.ActualWidth && pos.Y >= 0 && pos.Y <= GrdTransporter.ActualHeight)
                {
                    // The wheel delta is the signed high word of wParam; the cast to short keeps
                    // its sign, so a negative value stays negative.
                    int delta = (short)(wParam.ToInt64() >> 16);
                    var scrollViewer = FindParentScrollViewer(GrdTransporter);
                    if (scrollViewer != null)
                    {
                        // Only the direction is used, not the size: a positive delta moves the
                        // offset right by 48, anything else moves it left by 48, so a reading of
                        // 120 or 240 both move 48.
                        if (delta > 0)
                            scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset + 48);
                        else
                            scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset - 48);
                        // Marked handled only when a ScrollViewer was found, so the message still
                        // reaches other handlers when there is none to scroll.
                        handled = true;
                    }
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Walks up the visual tree starting at the child's parent and returns the nearest
        /// ScrollViewer ancestor, or null after reaching the root without one.
        /// </summary>
        private static ScrollViewer? FindParentScrollViewer(DependencyObject? child)
        {
            DependencyObject? parent = VisualTreeHelper.GetParent(child);
            while (parent != null)
            {
                if (parent is ScrollViewer sv)
                    return sv;
                parent = VisualTreeHelper.GetParent(parent);
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Writes only items from NewItemsStartIndex onward, so rows already shown are left as they
        /// are; with a start index of 5 and 8 items, rows 5, 6 and 7 are filled.
        /// </summary>
        private void ViewModel_DataLoaded(object? sender, EventArgs e)
        {
            int startIdx = vm.NewItemsStartIndex;
            // Set inside the same try as the writes so the finally always clears it, even if a
            // cell write throws, and later user edits are synced again.
            _isPopulatingGrid = true;
            try
            {
                if (_formType == MasterFormType.Transporter)
                {
                    for (int i = startIdx; i < vm.TransporterList.Count; i++)
                    {
                        var t = vm.TransporterList[i];
                        // Column 0 receives the item's SNo, overwriting the preset row number;
                        // data columns then follow the layout from setupTransporterGrid.
                        GrdTransporter.SetGridText(i, 0, t.SNo.ToString());
                        GrdTransporter.SetGridText(i, 1, t.TransporterName ?? "");
                        GrdTransporter.SetGridText(i, 2, t.GSTINID ?? "");
                        GrdTransporter.SetGridText(i, 3, t.Address1 ?? "");
                        GrdTransporter.SetGridText(i, 4, t.Address2 ?? "");
                        GrdTransporter.SetGridText(i, 5, t.Place ?? "");
                        GrdTransporter.SetGridText(i, 6, t.Pincode ?? "");
                        GrdTransporter.SetGridText(i, 7, t.State ?? "");
                        GrdTransporter.SetGridText(i, 8, t.MobileNo ?? "");
                        GrdTransporter.SetGridText(i, 9, t.EmailID ?? "");
                    }
                }
                else
                {
                    // Port rows use the shorter seven-column layout from setupPortGrid, with State
                    // in column 6.
                    for (int i = startIdx; i < vm.PortList.Count; i++)
                    {
                        var p = vm.PortList[i];
                        GrdTransporter.SetGridText(i, 0, p.SNo.ToString());
                        GrdTransporter.SetGridText(i, 1, p.PortCode ?? "");
                        GrdTransporter.SetGridText(i, 2, p.Address1 ?? "");
                        GrdTransporter.SetGridText(i, 3, p.Address2 ?? "");
                        GrdTransporter.SetGridText(i, 4, p.Place ?? "");
                        GrdTransporter.SetGridText(i, 5, p.Pincode ?? "");
                        GrdTransporter.SetGridText(i, 6, p.State ?? "");
                    }
                }
            }
            finally
            {
                _isPopulatingGrid = false;
            }
            // The transporter name list may have changed with the load, so it is attached to the
            // name column again.
            setupDropdownLists();
        }

        /// <summary>
        /// Picks the column layout, editors and event wiring for the form type; it must run once,
        /// before the grid is populated.
        /// </summary>
        private void setupGrid()
        {
            if (_formType == MasterFormType.Transporter)
            {
                setupTransporterGrid();
            }
            else
            {
                setupPortGrid();
            }
        }

        /// <summary>
        /// Builds the ten-column transporter layout: a fixed serial-number column followed by nine
        /// editable columns, each with its own editor.
        /// </summary>
        private void setupTransporterGrid()
        {
            // One fixed column keeps the serial numbers in view while the other columns scroll
            // horizontally.
            GrdTransporter.FixedCols = 1;
            GrdTransporter.GridWidth = 1380;
            GrdTransporter.GridHeight = 300;

            // Entry 0 describes the serial column but is not passed to LoadColumns; it is handled
            // separately after the data columns are loaded.
            var code = new List<GridColDef>
            {
                new GridColDef { Name = "#", Width = 50 },
                new GridColDef
                {
                    Name = "Transporter Name",
                    Width = 200,
                    EditorType = "QuaraNex",
                    Hint = "Enter Transporter Name",
                    HasList = true,
                    BoxType = Presentation.Controls.QuaraNex.InputBoxType.Masters,
                    MaxChar = 30,
                    MaxElmt = 6,
                    ShowListAtStartup = true
                },
                new GridColDef
                {
                    Name = "GSTIN / ID",
                    Width = 150,
                    Hint = "Enter GSTIN/ID",
                    HasList = false,
                    BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text,
                    MaxChar = 15
                },
                new GridColDef
                {
                    Name = "Address1",
                    Width = 180,
                    Hint = "Enter Address1",
                    HasList = false,
                    BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text,
                    MaxChar = 40
                },
                new GridColDef
                {
                    Name = "Address2",
                    Width = 180,
                    Hint = "Enter Address2",
                    HasList = false,
                    BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text,
                    MaxChar = 40
                },
                new GridColDef
                {
                    Name = "Place",
                    Width = 120,
                    Hint = "Enter Place",
                    HasList = false,
                    BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text,
                    MaxChar = 30
                },
                new GridColDef
                {
                    Name = "Pincode",
                    Width = 80,
                    Hint = "Enter Pincode",
                    HasList = false,
                    BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text,
                    MaxChar = 6
                },
                new GridColDef
                {
                    Name = "State",
                    Width = 120,
                    EditorType = "QuaraNex",
                    Hint = "Select State",
                    HasList = true,
                    BoxType = Presentation.Controls.QuaraNex.InputBoxType.Masters,
                    RecType = 56,
                    MasterType = MasterConstants.STATE_MAST,
                    MaxElmt = 50,
                    ShowListAtStartup = true
                },
                new GridColDef
                {
                    Name = "Mobile No.",
                    Width = 120,
                    Hint = "Enter Mobile No.",
                    HasList = false,
                    BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text,
                    MaxChar = 80
                },
                new GridColDef
                {
                    Name = "Email ID",
                    Width = 180,
                    Hint = "Enter Email ID",
                    HasList = false,
                    BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text,
                    MaxChar = 80
                }
            };


            // All 999 rows exist before any data arrives; a view model with 3 items still shows
            // rows numbered up to 999.
            GrdTransporter.AddRows(_maxRowInGrid);
            // GetRange(1, Count - 1) skips the "#" entry, so nine column definitions are loaded
            // after the grid's own first column.
            GrdTransporter.LoadColumns(code.GetRange(1, code.Count - 1));
            GrdTransporter.SetColumnHeader(0, "#");
            GrdTransporter.SetColumnWidth(0, 50);
            

            // Preset serial numbers are 1-based: grid row 0 shows 1 and row 998 shows 999.
            for (int i = 0; i < _maxRowInGrid; i++)
            {
                GrdTransporter.SetGridText(i, 0, (i + 1).ToString());
            }

            // The GSTIN editor upper-cases its text and gets the shared GSTIN input filter before
            // it joins the editor list.
            var gstinEditor = new QuaraNex { Hint = "Enter GSTIN/ID" };
            gstinEditor.MakeTextAllCaps = true;
            CommonFunctions.AttachGSTINInputFilter(gstinEditor);
            // Editor order must match the nine loaded columns, so editor 0 serves Transporter Name
            // and editor 8 serves Email ID.
            var transporterEditors = new List<QuaraNex>
            {
                new QuaraNex { Hint = "Enter Transporter Name" },
                gstinEditor,
                new QuaraNex { Hint = "Enter Address1" },
                new QuaraNex { Hint = "Enter Address2" },
                new QuaraNex { Hint = "Enter Place" },
                new QuaraNex { Hint = "Enter Pincode" },
                new QuaraNex { Hint = "Select State" },
                new QuaraNex { Hint = "Enter Mobile No." },
                new QuaraNex { Hint = "Enter Email ID" }
            };
            GrdTransporter.AssignEditors(transporterEditors);

            // Configure the browse list of the Transporter Name editor (Column 0)
            var nameEditor = GrdTransporter.GetEditor(0);
            if (nameEditor != null)
            {
                // The name editor's browse list gets its own settings; the false argument is
                // passed through unchanged.
                nameEditor.UpdateBrowse(new CBrHelp1
                {
                    MaxElmt = 6,
                    RecType1 = 1,
                    RecType2 = 11
                }, false);
            }

            // Only the transporter layout handles grid key presses, so the F3 short-master
            // shortcut is never wired in port mode.
            GrdTransporter.MyGridTextChanged += GrdTransporter_MyGridTextChanged;
            GrdTransporter.PreviewKeyDown += GrdTransporter_PreviewKeyDown;
            GrdTransporter.ValidateCol += GrdTransporter_ValidateCol;
        }

        /// <summary>
        /// Builds the seven-column port layout in the same way as the transporter layout, but with
        /// no key handler and no name list.
        /// </summary>
        private void setupPortGrid()
        {
            GrdTransporter.FixedCols = 1;
            // Wider grid than the transporter layout, matching its wider column definitions.
            GrdTransporter.GridWidth = 1800;
            GrdTransporter.GridHeight = 300;

            var code = new List<GridColDef>
            {
                new GridColDef { Name = "#", Width = 50 },
                new GridColDef
                {
                    Name = "Port Code",
                    Width = 250,
                    Hint = "Enter Port Code",
                    HasList = false,
                    BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text,
                    MaxChar = 20
                },
                new GridColDef
                {
                    Name = "Address1",
                    Width = 350,
                    Hint = "Enter Address1",
                    HasList = false,
                    BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text,
                    MaxChar = 40
                },
                new GridColDef
                {
                    Name = "Address2",
                    Width = 350,
                    Hint = "Enter Address2",
                    HasList = false,
                    BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text,
                    MaxChar = 40
                },
                new GridColDef
                {
                    Name = "Place",
                    Width = 300,
                    Hint = "Enter Place",
                    HasList = false,
                    BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text,
                    MaxChar = 30
                },
                new GridColDef
                {
                    Name = "Pincode",
                    Width = 200,
                    Hint = "Enter Pincode",
                    HasList = false,
                    BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text,
                    MaxChar = 6
                },
                new GridColDef
                {
                    Name = "State",
                    Width = 300,
                    EditorType = "QuaraNex",
                    Hint = "Select State",
                    HasList = true,
                    BoxType = Presentation.Controls.QuaraNex.InputBoxType.Masters,
                    RecType = 56,
                    MasterType = MasterConstants.STATE_MAST,
                    MaxElmt = 50,
                    ShowListAtStartup = true
                }
            };
            
            


            // Same 999 preset rows and 1-based serial numbering as the transporter layout.
            GrdTransporter.AddRows(_maxRowInGrid);
            // Skips the "#" entry, so six column definitions are loaded, Port Code through State.
            GrdTransporter.LoadColumns(code.GetRange(1, code.Count - 1));
            GrdTransporter.SetColumnHeader(0, "#");
            GrdTransporter.SetColumnWidth(0, 50);
            

            for (int i = 0; i < _maxRowInGrid; i++)
            {
                GrdTransporter.SetGridText(i, 0, (i + 1).ToString());
            }

            // Editor order must match the six loaded columns, Port Code first and State last.
            var portEditors = new List<QuaraNex>
            {
                new QuaraNex { Hint = "Enter Port Code" },
                new QuaraNex { Hint = "Enter Address1" },
                new QuaraNex { Hint = "Enter Address2" },
                new QuaraNex { Hint = "Enter Place" },
                new QuaraNex { Hint = "Enter Pincode" },
                new QuaraNex { Hint = "Select State" }
            };
            // Port mode leaves the grid's PreviewKeyDown unhandled, so F3 has no effect there.
            GrdTransporter.AssignEditors(portEditors);

            // Edits still flow cell by cell into PortList, and ValidateCol checks the port Pincode
            // column.
            GrdTransporter.MyGridTextChanged += GrdTransporter_MyGridTextChanged;
            GrdTransporter.ValidateCol += GrdTransporter_ValidateCol;
        }

        /// <summary>
        /// Fills the grid from the whole current list while change events are silenced; used once
        /// from the constructor.
        /// </summary>
        private void populateGridFromViewModel()
        {
            // The finally clears the flag even if a cell write throws, so later user edits are
            // synced again.
            _isPopulatingGrid = true;
            try
            {
                if (_formType == MasterFormType.Transporter)
                {
                    populateTransporterGrid();
                }
                else
                {
                    populatePortGrid();
                }
            }
            finally
            {
                _isPopulatingGrid = false;
            }
        }

        /// <summary>
        /// Writes every TransporterList item into its own row, replacing the preset number in
        /// column 0 with the item's SNo and null text fields with empty strings.
        /// </summary>
        private void populateTransporterGrid()
        {
            for (int i = 0; i < vm.TransporterList.Count; i++)
            {
                var item = vm.TransporterList[i];
                GrdTransporter.SetGridText(i, 0, item.SNo.ToString());
                GrdTransporter.SetGridText(i, 1, item.TransporterName ?? "");
                GrdTransporter.SetGridText(i, 2, item.GSTINID ?? "");
                GrdTransporter.SetGridText(i, 3, item.Address1 ?? "");
                GrdTransporter.SetGridText(i, 4, item.Address2 ?? "");
                GrdTransporter.SetGridText(i, 5, item.Place ?? "");
                GrdTransporter.SetGridText(i, 6, item.Pincode ?? "");
                GrdTransporter.SetGridText(i, 7, item.State ?? "");
                GrdTransporter.SetGridText(i, 8, item.MobileNo ?? "");
                GrdTransporter.SetGridText(i, 9, item.EmailID ?? "");
            }
        }

        /// <summary>
        /// Writes every PortList item into its own row, with null text fields shown as empty
        /// strings.
        /// </summary>
        private void populatePortGrid()
        {
            for (int i = 0; i < vm.PortList.Count; i++)
            {
                var item = vm.PortList[i];
                GrdTransporter.SetGridText(i, 0, item.SNo.ToString());
                GrdTransporter.SetGridText(i, 1, item.PortCode ?? "");
                GrdTransporter.SetGridText(i, 2, item.Address1 ?? "");
                GrdTransporter.SetGridText(i, 3, item.Address2 ?? "");
                GrdTransporter.SetGridText(i, 4, item.Place ?? "");
                GrdTransporter.SetGridText(i, 5, item.Pincode ?? "");
                GrdTransporter.SetGridText(i, 6, item.State ?? "");
            }
        }

        /// <summary>
        /// Only the transporter layout has a name dropdown; in port mode this does nothing. Index 0
        /// here is the first editor column, Transporter Name, not the serial column.
        /// </summary>
        private void setupDropdownLists()
        {
            if (_formType == MasterFormType.Transporter)
            {
                // ToList hands the grid a separate list, so later additions to TransporterNameList
                // appear only when this method or CloseShortMasterPopup runs again.
                GrdTransporter.UpdateColumnList(0, vm.TransporterNameList.ToList());
            }
        }

        /// <summary>
        /// Copies every cell of every list-backed row into the view model; called before saves and
        /// loads so text still held by the grid is not lost.
        /// </summary>
        public void SyncGridToViewModel()
        {
            if (_formType == MasterFormType.Transporter)
            {
                syncTransporterGridToViewModel();
            }
            else
            {
                syncPortGridToViewModel();
            }
        }

        /// <summary>
        /// Walks only rows that have a TransporterList item, so text typed in preset rows beyond
        /// the list is not copied. StateCode is not set here; only the per-cell path sets it.
        /// </summary>
        private void syncTransporterGridToViewModel()
        {
            for (int i = 0; i < vm.TransporterList.Count; i++)
            {
                vm.TransporterList[i].TransporterName = GrdTransporter.GetGridText(i, 1);
                vm.TransporterList[i].GSTINID = GrdTransporter.GetGridText(i, 2);
                vm.TransporterList[i].Address1 = GrdTransporter.GetGridText(i, 3);
                vm.TransporterList[i].Address2 = GrdTransporter.GetGridText(i, 4);
                vm.TransporterList[i].Place = GrdTransporter.GetGridText(i, 5);
                vm.TransporterList[i].Pincode = GrdTransporter.GetGridText(i, 6);
                vm.TransporterList[i].State = GrdTransporter.GetGridText(i, 7);
                vm.TransporterList[i].MobileNo = GrdTransporter.GetGridText(i, 8);
                vm.TransporterList[i].EmailID = GrdTransporter.GetGridText(i, 9);
            }
        }

        /// <summary>
        /// Same whole-row copy for ports; rows beyond PortList.Count are ignored and StateCode is
        /// left unchanged.
        /// </summary>
        private void syncPortGridToViewModel()
        {
            for (int i = 0; i < vm.PortList.Count; i++)
            {
                vm.PortList[i].PortCode = GrdTransporter.GetGridText(i, 1);
                vm.PortList[i].Address1 = GrdTransporter.GetGridText(i, 2);
                vm.PortList[i].Address2 = GrdTransporter.GetGridText(i, 3);
                vm.PortList[i].Place = GrdTransporter.GetGridText(i, 4);
                vm.PortList[i].Pincode = GrdTransporter.GetGridText(i, 5);
                vm.PortList[i].State = GrdTransporter.GetGridText(i, 6);
            }
        }

        /// <summary>
        /// Per-cell path from grid to view model; fires on each edit, but is ignored while the code
        /// itself fills the grid.
        /// </summary>
        private void GrdTransporter_MyGridTextChanged(object? sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            if (_isPopulatingGrid) return;

            int row = e.p_Row;
            int col = e.p_Col;
            string value = e.p_Contents;

            // Sync the changed value to the ViewModel
            if (_formType == MasterFormType.Transporter)
            {
                syncTransporterCellToViewModel(row, col, value);
            }
            else
            {
                syncPortCellToViewModel(row, col, value);
            }
        }

        private void syncTransporterCellToViewModel(int row, int col, string value)
        {
            // Rows with no backing item are ignored, so typing in a preset numbered row past the
            // end of the list creates no item.
            if (row >= vm.TransporterList.Count) return;

            // Column 0 (serial number) and any other unknown column fall through the switch and
            // change nothing.
            switch (col)
            {
                case 1: vm.TransporterList[row].TransporterName = value; break;
                case 2: vm.TransporterList[row].GSTINID = value; break;
                case 3: vm.TransporterList[row].Address1 = value; break;
                case 4: vm.TransporterList[row].Address2 = value; break;
                case 5: vm.TransporterList[row].Place = value; break;
                case 6: vm.TransporterList[row].Pincode = value; break;
                // State also sets StateCode through stateName2Code, so the code is refreshed
                // whenever the state text changes.
                case 7:
                    vm.TransporterList[row].State = value;
                    vm.TransporterList[row].StateCode = Controller.Helpers.CommonFnc.stateName2Code(value);
                    break;
                case 8: vm.TransporterList[row].MobileNo = value; break;
                case 9: vm.TransporterList[row].EmailID = value; break;
            }
        }

        /// <summary>
        /// Port version of the per-cell sync; rows past PortList.Count and columns other than 1 to
        /// 6 are ignored.
        /// </summary>
        private void syncPortCellToViewModel(int row, int col, string value)
        {
            if (row >= vm.PortList.Count) return;

            switch (col)
            {
                case 1: vm.PortList[row].PortCode = value; break;
                case 2: vm.PortList[row].Address1 = value; break;
                case 3: vm.PortList[row].Address2 = value; break;
                case 4: vm.PortList[row].Place = value; break;
                case 5: vm.PortList[row].Pincode = value; break;
                // As in the transporter layout, a changed state name also refreshes StateCode.
                case 6:
                    vm.PortList[row].State = value;
                    vm.PortList[row].StateCode = Controller.Helpers.CommonFnc.stateName2Code(value);
                    break;
            }
        }

        /// <summary>
        /// SNo is the new 1-based count and the grid row is that count minus one: with 4 items the
        /// new item gets SNo 5 and row index 4 shows "5".
        /// </summary>
        private void addNewTransporterRow()
        {
            int newRow = vm.TransporterList.Count + 1;
            vm.TransporterList.Add(new TransporterItem { SNo = newRow });
            // One grid row is added so the grid has a row beyond the preset rows for the new item.
            GrdTransporter.AddRows(1);
            GrdTransporter.SetGridText(newRow - 1, 0, newRow.ToString());
        }

        /// <summary>
        /// Same scheme as addNewTransporterRow: with 2 ports the new item gets SNo 3 in row index
        /// 2.
        /// </summary>
        private void addNewPortRow()
        {
            int newRow = vm.PortList.Count + 1;
            vm.PortList.Add(new PortItem { SNo = newRow });
            GrdTransporter.AddRows(1);
            GrdTransporter.SetGridText(newRow - 1, 0, newRow.ToString());
        }

        /// <summary>
        /// F3 is acted on only in transporter mode and only when the display column is 1, the
        /// Transporter Name column; other keys pass through unhandled.
        /// </summary>
        private void GrdTransporter_PreviewKeyDown(object? sender, KeyEventArgs e)
        {
            if (e.Key == Key.F3 && _formType == MasterFormType.Transporter)
            {
                if (GrdTransporter.CurrentDisplayCol == 1) // Transporter Name column
                {
                    OpenShortMasterForTransporter();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Non-null while a short-master popup is open; Page_PreviewKeyDown routes F2 and Escape to
        /// it, and CloseShortMasterPopup reads the added name from it.
        /// </summary>
        private FrmShortMasterViewModel? _shortMasterVm;
        /// <summary>
        /// Grid row the popup was opened from; CloseShortMasterPopup writes the added name and ID
        /// back into this row.
        /// </summary>
        private int _currentRowForShortMaster;

        /// <summary>Expose the inner FrmShortMasterViewModel so key handlers can reach it.</summary>
        public FrmShortMasterViewModel? GetShortMasterVm() => _shortMasterVm;

        /// <summary>
        /// Records the target row, builds a short-master form in popup mode and hands it to the
        /// view model to show.
        /// </summary>
        private void OpenShortMasterForTransporter()
        {
            // CurrentEditRow is used when not negative; otherwise the inner DataGrid's current
            // item index is tried, and if neither is available the row stays negative.
            _currentRowForShortMaster = GrdTransporter.CurrentEditRow;
            
            // If CurrentEditRow is not set, try to get row from selected item
            if (_currentRowForShortMaster < 0)
            {
                var grid = FindChild<System.Windows.Controls.DataGrid>(GrdTransporter);
                if (grid != null && grid.CurrentItem != null)
                {
                    _currentRowForShortMaster = grid.Items.IndexOf(grid.CurrentItem);
                }
            }
            
            // Open FrmShortMaster with TransporterMaster type (EditCode=33, Edit1=1)
            var shortMaster = new FrmShortMaster((short)0, (short)33, 1, 0);
            
            // The popup is set up and opened only when the form's DataContext is a
            // FrmShortMasterViewModel; otherwise nothing is opened.
            if (shortMaster.DataContext is FrmShortMasterViewModel smVm)
            {
                _shortMasterVm = smVm;
                // Quit-after-saving lets a successful F2 save in the popup lead to its close
                // request, which ends in CloseShortMasterPopup.
                smVm.SetQuitAfterSaving(true);
                smVm.IsPopupMode = true;

                // Every close request from the popup, whether from Escape or after saving, goes
                // through CloseShortMasterPopup so the grid is updated the same way.
                smVm.CloseRequested += (s, args) =>
                {
                    CloseShortMasterPopup();
                };

                vm.OpenShortMasterPopup(shortMaster);
            }
        }

        private void BtnCloseShortMasterPopup_Click(object sender, RoutedEventArgs e)
        {
            CloseShortMasterPopup();
        }

        /// <summary>
        /// Writes back any name added in the popup, refreshes the name dropdown, closes the popup
        /// and returns focus to the grid.
        /// </summary>
        private void CloseShortMasterPopup()
        {
            // Update the Transporter Name in the grid if one was added
            if (_shortMasterVm != null)
            {
                // A null or empty last-added name means nothing was saved, and the target row is
                // left unchanged.
                string addedName = _shortMasterVm.GetLastAdded() ?? "";
                if (!string.IsNullOrEmpty(addedName))
                {
                    GrdTransporter.SetGridText(_currentRowForShortMaster, 1, addedName);
                    // The cell sync runs explicitly after SetGridText, so the view model holds the
                    // name even if the grid event does not reach it; rows past the list are
                    // ignored there.
                    syncTransporterCellToViewModel(_currentRowForShortMaster, 1, addedName);
                    // The ID from the popup is trimmed and written into column 2 (GSTIN / ID) of
                    // the same row.
                    string transporterID = _shortMasterVm.TransporterID?.Trim() ?? "";
                    GrdTransporter.SetGridText(_currentRowForShortMaster, 2, transporterID);
                    syncTransporterCellToViewModel(_currentRowForShortMaster, 2, transporterID);
                    
                    // Also update the dropdown list
                    if (!vm.TransporterNameList.Contains(addedName))
                    {
                        // Contains check keeps the name list free of duplicates when the same name
                        // is added again.
                        vm.TransporterNameList.Add(addedName);
                    }
                }
                
                // Sent again even when no name was added, so the dropdown always matches
                // TransporterNameList after the popup closes.
                GrdTransporter.UpdateColumnList(0, vm.TransporterNameList.ToList());
            }
            
            vm.CloseShortMasterPopup();
            // Cleared after the view model closes the popup, so later F2 and Escape presses go to
            // the page again.
            _shortMasterVm = null;
            
            // Return focus
            GrdTransporter.Focus();
        }

        /// <summary>
        /// While the popup is open every key returns early, so page-level F2 and Escape never fire
        /// then; other keys are left unhandled and keep routing.
        /// </summary>
        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // If the popup is open, route F2 to the short-master save command
            // and Escape to the short-master close request.
            if (vm.IsShortMasterPopupOpen)
            {
                if (e.Key == Key.F2)
                {
                    e.Handled = true;
                    // F2 is marked handled even when the popup's save command cannot run, so it
                    // never reaches the page's own save.
                    if (_shortMasterVm?.SaveCommand?.CanExecute(null) == true)
                    {
                        _shortMasterVm.SaveCommand.Execute(null);
                    }
                }
                else if (e.Key == Key.Escape)
                {
                    // Asks the popup to close rather than closing it directly; its CloseRequested
                    // handler then runs CloseShortMasterPopup.
                    _shortMasterVm?.RequestClose();
                    e.Handled = true;
                }
                return;
            }

            if (e.Key == Key.F2)
            {
                // Save — sync grid data first, then trigger save
                SyncGridToViewModel();
                // The save command runs only if it can execute; F2 is marked handled either way.
                if (vm.SaveCommand.CanExecute(null)) vm.SaveCommand.Execute(null);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                // Escape runs the back command of the first TopMenu entry; with no menu, no entry
                // or a command that cannot run, the key is still swallowed.
                var backCommand = vm.TopMenu?.FirstOrDefault()?.BackCommand;

                if (backCommand != null && backCommand.CanExecute(null))
                {
                    backCommand.Execute(null);
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// Sync only; the button's own click or command does the save after this preview handler
        /// returns.
        /// </summary>
        private void BtnSave_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SyncGridToViewModel();
        }

        /// <summary>
        /// Sync before load as well, so grid text still held by the grid reaches the view model
        /// first.
        /// </summary>
        private void BtnLoad_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SyncGridToViewModel();
        }
        /// <summary>
        /// Dispatches column validation to the layout in use; setting Cancel on the args rejects
        /// the cell.
        /// </summary>
        private void GrdTransporter_ValidateCol(object? sender, BusyGrid.ValidateColEventArgs e)
        {
            if (_formType == MasterFormType.Transporter)
            {
                validateTransporterColumn(e);
            }
            else
            {
                validatePortColumn(e);
            }
        }

        /// <summary>
        /// Transporter Name (column 1) must not be blank, and Pincode (column 6) goes through the
        /// shared PIN check; other columns always pass.
        /// </summary>
        private void validateTransporterColumn(BusyGrid.ValidateColEventArgs e)
        {
            if (e.p_ColNo == 1) // Transporter Name column
            {
                // Text in the active editor is preferred, since it may not yet be written to the
                // cell; an empty editor falls back to the stored cell text.
                string? text = GrdTransporter.GetActiveEditorText();
                if (string.IsNullOrEmpty(text))
                {
                    text = GrdTransporter.GetGridText(e.p_RowNo, 1);
                }

                if (string.IsNullOrWhiteSpace(text))
                {
                    // Rejected with an empty message, so the cell is refused with no message text.
                    e.Cancel = true;
                    e.ErrorMessage = "";
                    return;
                }
            }
            else if (e.p_ColNo == 6) // Pincode column
            {
                validatePincodeCell(e, 6);
            }
        }

        /// <summary>
        /// Port layout validates only Pincode, which is column 5 there; all other port columns
        /// pass.
        /// </summary>
        private void validatePortColumn(BusyGrid.ValidateColEventArgs e)
        {
            if (e.p_ColNo == 5) // Pincode column (Port)
            {
                validatePincodeCell(e, 5);
            }
        }

        /// <summary>
        /// Checks the PIN only when e-way bills or e-invoices are required and Country is 1;
        /// otherwise every value passes.
        /// </summary>
        private void validatePincodeCell(BusyGrid.ValidateColEventArgs e, int pincodeCol)
        {
            if (Controller.Constants.CompSettings.EWayBillReqd || Controller.Constants.CompSettings.EInvoiceReq)
            {
                if (Controller.Constants.CompSettings.Country == 1)
                {
                    string pincode;
                    // If validating the cell currently being edited, use active editor text
                    if (GrdTransporter.CurrentEditRow == e.p_RowNo && GrdTransporter.CurrentEditCol == pincodeCol)
                    {
                        // When this exact cell is being edited, the editor's text is used; only a
                        // null editor text falls back to the cell, while an empty string counts as
                        // blank.
                        pincode = GrdTransporter.GetActiveEditorText() ?? GrdTransporter.GetGridText(e.p_RowNo, pincodeCol);
                    }
                    else
                    {
                        pincode = GrdTransporter.GetGridText(e.p_RowNo, pincodeCol);
                    }

                    // Blank PINs pass, so the field stays optional even when the check is active.
                    if (!string.IsNullOrWhiteSpace(pincode))
                    {
                        // Trimmed value must be exactly six characters, all digits: " 560001 "
                        // passes, "56001" fails on length and "5600a1" fails the digit pattern.
                        if (pincode.Trim().Length != 6 || !System.Text.RegularExpressions.Regex.IsMatch(pincode.Trim(), @"^\d+$"))
                        {
                            e.Cancel = true;
                            e.ErrorMessage = "The entered PIN Code must be a 6-digit and numeric value only.";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first search below the parent that checks each child before descending into it,
        /// returning the first match, or null for a null parent or when none is found.
        /// </summary>
        private static T? FindChild<T>(DependencyObject? parent) where T : DependencyObject
        {
            if (parent == null) return null;
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T t) return t;
                var result = FindChild<T>(child);
                if (result != null) return result;
            }
            return null;
        }
    }
}
