/*
 * Code-behind for a page that edits a structure shown as an eleven-row grid of component, width,
 * pad character and alignment, with the structure picked by name from a dropdown list shown in a
 * popup. The view model owns the data and commands but reaches the grid only through the delegates
 * the constructor gives it, so loading, clearing, filling and reading rows all run through this
 * page. Choosing a name in the dropdown loads that structure unless it was the last one loaded.
 * Adding a name opens an embedded dialog that creates the structure and prefills default rows.
 * While the page is loaded, a window-level key hook maps F2 to save and Escape to quit, but does
 * nothing while the embedded popup is open.
 */
using Presentation.Controls;
using Presentation.Data;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Presentation.Views
{
    public partial class Config_ParamStruct : Page
    {
        /// <summary>
        /// The single view model instance, built in the constructor; the grid delegates, the popup
        /// flag and the key handler all read or update its state.
        /// </summary>
        private Config_ParamStructViewModel _vm;
        /// <summary>
        /// Row count of the grid. AddRows, the serial-number loop, clearGrid, getGridData and
        /// populateGrid all use it, so rows past index 10 are never created, read or filled.
        /// </summary>
        private const int MAX_ROW_IN_GRID = 11;

        // ═══════════════════════════════════════════════════════════════════════
        // PREVIOUSLY LOADED STRUCTURE NAME (to prevent unnecessary reloads)
        // ═══════════════════════════════════════════════════════════════════════
        private string _lastLoadedStructure = "";

        // Window reference for global key handling
        private Window _hostWindow;

        /// <summary>
        /// isPopupMode, structureName and noOfParam go straight to the view model; a non-blank
        /// structureName also starts a load at the end of construction.
        /// </summary>
        public Config_ParamStruct(bool isPopupMode = false, string structureName = "", int noOfParam = 0)
        {
            InitializeComponent();
            
            ThemeManager.Attach(this);
            ThemeManager.Attach(PopupBCNStructureCard);
            ThemeManager.Attach(LstBCNStructure);


            _vm = new Config_ParamStructViewModel(isPopupMode, structureName, noOfParam);
            DataContext = _vm;

            // Ensure the page can receive keyboard input
            Focusable = true;

            // page-level key handling when an embedded popup is open
            this.Loaded += Config_ParamStruct_Loaded;
            this.Unloaded += Config_ParamStruct_Unloaded;

            // Only the page can touch GrdBCNStructure, so the view model is given these page
            // methods as delegates. They are assigned before the initial load below, so they are
            // already set if the view model calls them during that load.
            _vm.LoadDataFromObjectAction = loadDataFromObject;
            _vm.ShowStructureInputDialogAction = showStructureInputDialog;
            _vm.GetGridDataAction = getGridData;
            _vm.ClearGridAction = clearGrid;
            _vm.PopulateGridAction = populateGrid;

            // The grid is built before any data is loaded, so its 11 rows and 5 columns exist when
            // values are written into them.
            initializeGrid();
            initializeStructureDropdown();
            loadStructuresInList();

            if (!string.IsNullOrWhiteSpace(structureName))
            {
                _vm.SetData(structureName, noOfParam);
                // Track what we're loading
                _lastLoadedStructure = structureName;
                // The name is recorded before the load, so a later EntryDone with the same name
                // returns early instead of loading it again.
                _vm.LoadStructureData(structureName);
            }
        }

        // ═══════════════════════════════════════════════════════════════════════
        // GRID INITIALIZATION (Using BusyGrid)
        // ═══════════════════════════════════════════════════════════════════════
        private void initializeGrid()
        {
            // Column 0 is the fixed serial-number column. The four editable columns follow at
            // indexes 1 to 4, which is the numbering every SetGridText and GetGridText call in
            // this page relies on.
            GrdBCNStructure.FixedCols = 1;
            GrdBCNStructure.GridWidth = 610;
            GrdBCNStructure.GridHeight = 250;

            // Create columns with dynamic dropdown lists
            var columns = new List<GridColDef>
            {
                new GridColDef { Name = "#", Width = 50 },
                new GridColDef
    {
        Name = "Component",
        Width = 150,
        EditorType = "QuaraNex",
        BoxType = 4, // ⭐ CRITICAL: Dropdown mode
        HasList = true,
        FixedListItems = GetComponentItems(),
        ShowListAtStartup = true,
    },
    new GridColDef
    {
        Name = "Width",
        Width = 80,
        EditorType = "QuaraNex",
        BoxType = 1, // Integer only
        MaxChar = 2,
        MaxDecimal = 0
    },
    new GridColDef
    {
        Name = "PadChar",
        Width = 100,
        EditorType = "QuaraNex",
        BoxType = 0, // String input
        MaxChar = 1
    },
    new GridColDef
    {
        Name = "Alignment",
        Width = 120,
        EditorType = "QuaraNex",
        BoxType = 4, // ⭐ CRITICAL: Dropdown mode
        HasList = true,
        FixedListItems = GetAlignmentItems(),
        ShowListAtStartup = true,
    }
            };

            // GetRange(1, Count - 1) drops the "#" definition, so only Component, Width, PadChar
            // and Alignment are loaded. Column 0 gets its header and width set directly below
            // instead.
            GrdBCNStructure.AddRows(MAX_ROW_IN_GRID);
            GrdBCNStructure.LoadColumns(columns.GetRange(1, columns.Count - 1));

            GrdBCNStructure.SetColumnHeader(0, "#");
            GrdBCNStructure.SetColumnWidth(0, 50);

            // Fills column 0 with 1 to 11; clearGrid rewrites the same numbers, so they survive a
            // clear.
            for (int r = 0; r < MAX_ROW_IN_GRID; r++)
                GrdBCNStructure.SetGridText(r, 0, (r + 1).ToString());

            // Assign editors with correct BoxTypes
            var editors = new List<QuaraNex>
            {
                new QuaraNex { BoxType = 4 }, // Dropdown
                new QuaraNex { BoxType = 1 }, // Integer
                new QuaraNex { BoxType = 0 }, // String
                new QuaraNex { BoxType = 4 }  // Dropdown
            };

            // The editors are in the same order as the four loaded columns, so their BoxTypes
            // match the dropdown, integer, string and dropdown definitions above.
            GrdBCNStructure.AssignEditors(editors);

        }

        /// <summary>
        /// Puts the structure name box in dropdown mode with at most five list entries. It also
        /// wires the focus and mouse handlers that open and close PopupBCNStructure, and EntryDone,
        /// which loads the chosen structure.
        /// </summary>
        private void initializeStructureDropdown()
        {
            TxtBCNStructure.BoxType = 4;
            TxtBCNStructure.MaxElementInStaticList = 5;
            TxtBCNStructure.ShowListAtStartup = true;

            TxtBCNStructure.GotFocus += TxtBCNStructure_GotFocus;
            TxtBCNStructure.LostFocus += TxtBCNStructure_LostFocus;
            TxtBCNStructure.PreviewMouseDown += TxtBCNStructure_PreviewMouseDown;

            // Load the structure when the entry is completed
            TxtBCNStructure.EntryDone += TxtBCNStructure_EntryDone;
        }


        private void TxtBCNStructure_GotFocus(object sender, RoutedEventArgs e)
        {
            // Show popup
            PopupBCNStructure.IsOpen = true;
        }

        private void TxtBCNStructure_LostFocus(object sender, RoutedEventArgs e)
        {
            // ⭐ JUST CLOSE - EntryDone already loaded data
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // The check is queued at Background priority so it runs after focus has moved. If
                // the new focus is inside LstBCNStructure or back in the text box, the popup stays
                // open, so a click in the list is not lost.
                if (!LstBCNStructure.IsKeyboardFocusWithin && !TxtBCNStructure.IsKeyboardFocusWithin)
                {
                    PopupBCNStructure.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }


        /// <summary>
        /// This is needed as well as GotFocus because clicking a box that already has focus raises
        /// no new GotFocus. Without it, a popup closed by an earlier choice would stay shut.
        /// </summary>
        private void TxtBCNStructure_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // When user clicks textbox, ensure popup opens
            PopupBCNStructure.IsOpen = true;
        }



        /// <summary>
        /// Reloads the view model's name list, points the list box at that same collection, and
        /// lets the text box refresh its dropdown from the list box.
        /// </summary>
        private void loadStructuresInList()
        {
            _vm.LoadStructureList();
            LstBCNStructure.ItemsSource = _vm.StructureList;
            TxtBCNStructure.UpdateListBox(LstBCNStructure);
        }

        /// <summary>
        /// Target of LoadDataFromObjectAction. A blank current name empties the grid instead of
        /// loading; any other name is loaded through the view model.
        /// </summary>
        private void loadDataFromObject()
        {
            if (string.IsNullOrWhiteSpace(_vm.BCNStructure))
            {
                clearGrid();
                return;
            }

            _vm.LoadStructureData(_vm.BCNStructure);
        }

        /// <summary>
        /// Any mode other than "Add" takes the modify path. The FrmUserSerialNo dialog is placed in
        /// PopupFrame on this page rather than opened as its own window.
        /// </summary>
        private void showStructureInputDialog(string mode)
        {
            var dialog = new FrmUserSerialNo();
            string title = mode == "Add" ? "Add Structure" : "Modify Structure";

            dialog.configure(title, "Structure Name", "Enter name");
            dialog.OnOkClicked += (structureName) =>
            {
                if (string.IsNullOrWhiteSpace(structureName))
                {
                    // close embedded popup if canceled/empty
                    closeEmbeddedPopup();
                    return;
                }

                // The trimmed name is what gets checked and created, so input typed as " A "
                // becomes "A".
                structureName = structureName.Trim();

                if (mode == "Add")
                {
                    if (_vm.IsStructureExists(structureName))
                    {
                        PopupService.Instance.ShowWarning(
                            "Can't Create!",
                            "Structure already exists.");
                        // On a duplicate, closeEmbeddedPopup is not called, so PopupFrame keeps
                        // the dialog, IsPopupOpen stays true and nothing is created.
                        return;
                    }

                    // keep the popup open until the success modal is closed
                    createNewStructure(structureName, () => closeEmbeddedPopup());
                }
                else
                {
                    // Modify: simply close the popup
                    closeEmbeddedPopup();
                }
            };
            dialog.OnCancelled += () =>
            {
                closeEmbeddedPopup();
            };

            // show as embedded popup instead of window
            PopupTitleText.Text = title;
            PopupFrame.Content = dialog;
            // While IsPopupOpen is true, HostWindow_PreviewKeyDown returns early and leaves Escape
            // and F2 to the dialog.
            _vm.IsPopupOpen = true;
        }

        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            closeEmbeddedPopup();
        }

        /// <summary>
        /// Every way out of the embedded dialog ends here: OK with an empty name, cancel, modify,
        /// the close button, and the dismissal of the create success or error popup. Clearing
        /// IsPopupOpen turns the window-level F2 and Escape handling back on.
        /// </summary>
        private void closeEmbeddedPopup()
        {
            PopupFrame.Content = null;
            _vm.IsPopupOpen = false;
        }

        // --- page Loaded/Unloaded: attach/detach window key handler ---

        private void Config_ParamStruct_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler goes on the host window rather than on the page. PreviewKeyDown tunnels
            // down from the window first, so F2 and Escape are seen wherever focus sits in that
            // window.
            _hostWindow = Window.GetWindow(this);
            if (_hostWindow != null)
            {
                _hostWindow.PreviewKeyDown += HostWindow_PreviewKeyDown;
            }

            // Give focus to the page or to a primary editor so the page receives keys
            if (TxtBCNStructure != null)
                TxtBCNStructure.Focus();
            else
                this.Focus();
        }

        private void Config_ParamStruct_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_hostWindow != null)
            {
                // Detaching here pairs with Loaded. A page that loads again therefore holds one
                // handler, not two, and an unloaded page stops reacting to the window's keys.
                _hostWindow.PreviewKeyDown -= HostWindow_PreviewKeyDown;
                _hostWindow = null;
            }
        }

        // --- global key handling (Escape / F2). Respect inline popup state ---

        private void HostWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The window can still raise the event while this page is not loaded, so such keys are
            // ignored.
            if (!this.IsLoaded)
                return;

            // If an embedded popup is open, defer to it (do NOT treat Esc as "back")
            if (_vm?.IsPopupOpen == true)
                return;

            // Save: F2
            if (e.Key == Key.F2 && _vm?.SaveCommand?.CanExecute(null) == true)
            {
                _vm.SaveCommand.Execute(null);
                // Marking the key handled stops it from tunnelling further, so the focused grid or
                // text box does not also process F2 or Escape.
                e.Handled = true;
                return;
            }

            // Cancel/Quit: Escape
            if (e.Key == Key.Escape && _vm?.QuitCommand?.CanExecute(null) == true)
            {
                _vm.QuitCommand.Execute(null);
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// On failure, onComplete goes to the error popup, so the embedded dialog closes once the
        /// error is dismissed. On success the grid is prefilled with ITEM_ALIAS (width 5), then PARAM1 up
        /// to PARAM5 by NoOfParam, each with width 5 (3 with 4 or 5 params, as CreateAndSaveStructure
        /// saves them, to stay within 20), pad "0" and LEFT. For example, NoOfParam 3 fills
        /// rows 0 to 3 with ITEM_ALIAS, PARAM1, PARAM2 and PARAM3. A value of 0 or less gives
        /// ITEM_ALIAS only, and anything above 5 stops at PARAM5.
        /// </summary>
        private void createNewStructure(string structureName, Action onComplete = null)
        {
            if (!_vm.CreateAndSaveStructure(structureName, out string errorMessage))
            {
                PopupService.Instance.ShowError(
                    "Error",
                    $"Failed to create structure. {errorMessage}",
                    onComplete);
                return;
            }

            // The name is added only if it is missing, so the list never gains a second copy of
            // the same name.
            if (!_vm.StructureList.Contains(structureName))
                _vm.StructureList.Add(structureName);

            _vm.BCNStructure = structureName;
            // Recording the new name makes a following EntryDone for it return early, so the
            // prefilled rows are not replaced by a load.
            _lastLoadedStructure = structureName;

            // Empties all 11 rows and sets TotalWidth to 0 before the defaults are written.
            clearGrid();

            // Prefill grid according to NoOfParam
            int rowIndex = 0;

            // Always add ITEM_ALIAS first
            GrdBCNStructure.SetGridText(rowIndex, 1, "ITEM_ALIAS");
            GrdBCNStructure.SetGridText(rowIndex, 2, "5");    // width default
            GrdBCNStructure.SetGridText(rowIndex, 3, "0");    // padchar default
            GrdBCNStructure.SetGridText(rowIndex, 4, "LEFT"); // alignment default
            rowIndex++;

            // Add PARAM rows based on NoOfParam (1 → PARAM1, 2 → PARAM1+PARAM2, etc.)
            string paramWidth = Math.Min(5, 15 / Math.Min(Math.Max(_vm.NoOfParam, 1), 5)).ToString();
            if (_vm.NoOfParam > 0)
            {
                GrdBCNStructure.SetGridText(rowIndex, 1, "PARAM1");
                GrdBCNStructure.SetGridText(rowIndex, 2, paramWidth);
                GrdBCNStructure.SetGridText(rowIndex, 3, "0");
                GrdBCNStructure.SetGridText(rowIndex, 4, "LEFT");
                rowIndex++;
            }
            if (_vm.NoOfParam > 1)
            {
                GrdBCNStructure.SetGridText(rowIndex, 1, "PARAM2");
                GrdBCNStructure.SetGridText(rowIndex, 2, paramWidth);
                GrdBCNStructure.SetGridText(rowIndex, 3, "0");
                GrdBCNStructure.SetGridText(rowIndex, 4, "LEFT");
                rowIndex++;
            }
            if (_vm.NoOfParam > 2)
            {
                GrdBCNStructure.SetGridText(rowIndex, 1, "PARAM3");
                GrdBCNStructure.SetGridText(rowIndex, 2, paramWidth);
                GrdBCNStructure.SetGridText(rowIndex, 3, "0");
                GrdBCNStructure.SetGridText(rowIndex, 4, "LEFT");
                rowIndex++;
            }
            if (_vm.NoOfParam > 3)
            {
                GrdBCNStructure.SetGridText(rowIndex, 1, "PARAM4");
                GrdBCNStructure.SetGridText(rowIndex, 2, paramWidth);
                GrdBCNStructure.SetGridText(rowIndex, 3, "0");
                GrdBCNStructure.SetGridText(rowIndex, 4, "LEFT");
                rowIndex++;
            }
            if (_vm.NoOfParam > 4)
            {
                GrdBCNStructure.SetGridText(rowIndex, 1, "PARAM5");
                GrdBCNStructure.SetGridText(rowIndex, 2, paramWidth);
                GrdBCNStructure.SetGridText(rowIndex, 3, "0");
                GrdBCNStructure.SetGridText(rowIndex, 4, "LEFT");
                rowIndex++;
            }

            PopupService.Instance.ShowSuccess(
           "Structure Created!",
           "Structure has been created successfully.",
           onComplete
       );

            // TotalWidth is recomputed from the prefilled rows, because clearGrid reset it to 0.
            _vm.UpdateTotalWidth();

            // Reassigning ItemsSource and refreshing the text box's list and filter cache makes
            // the new name appear in the dropdown and in filtered matches.
            LstBCNStructure.ItemsSource = _vm.StructureList;
            TxtBCNStructure.UpdateListBox(LstBCNStructure);
            TxtBCNStructure.ResetFilterCache();
        }

        /// <summary>
        /// Always returns exactly MAX_ROW_IN_GRID rows, blank ones included. SN is numbered 1 to 11
        /// from the row index, not read from column 0, and null cell text becomes an empty string.
        /// For example, row index 2 holding PARAM1, width 5, pad 0 and no alignment gives SN 3 with
        /// Alignment LEFT. A row with no component keeps its alignment as entered, even if it is
        /// empty.
        /// </summary>
        private List<BCNStructureRow> getGridData()
        {
            var rows = new List<BCNStructureRow>();

            for (int r = 0; r < MAX_ROW_IN_GRID; r++)
            {
                string component = GrdBCNStructure.GetGridText(r, 1) ?? "";
                string alignment = GrdBCNStructure.GetGridText(r, 4) ?? "";

                // ⭐ Default LEFT if component is filled but alignment is empty
                if (!string.IsNullOrWhiteSpace(component))
                {
                    if (string.IsNullOrWhiteSpace(alignment))
                        alignment = "LEFT";
                }

                var row = new BCNStructureRow
                {
                    SN = r + 1,
                    Component = component,
                    Width = GrdBCNStructure.GetGridText(r, 2) ?? "",
                    PadChar = GrdBCNStructure.GetGridText(r, 3) ?? "",
                    Alignment = alignment
                };

                rows.Add(row);
            }

            return rows;
        }



        // ═══════════════════════════════════════════════════════════════════════
        // CLEAR GRID
        // ═══════════════════════════════════════════════════════════════════════
        private void clearGrid()
        {
            // Clear all rows including SN and all columns
            for (int r = 0; r < MAX_ROW_IN_GRID; r++)
            {
                GrdBCNStructure.SetGridText(r, 0, (r + 1).ToString()); // SN
                GrdBCNStructure.SetGridText(r, 1, "");                  // Component
                GrdBCNStructure.SetGridText(r, 2, "");                  // Width
                GrdBCNStructure.SetGridText(r, 3, "");                  // PadChar
                GrdBCNStructure.SetGridText(r, 4, "");                  // Alignment
            }

            // TotalWidth is set to 0 directly rather than recomputed. Callers that then write rows
            // call UpdateTotalWidth themselves, as populateGrid and createNewStructure do.
            _vm.TotalWidth = 0;          
        }

        /// <summary>
        /// Clearing first leaves every row beyond the supplied list blank, and rows past the
        /// eleventh are ignored. Null cells become empty, except Alignment, which becomes LEFT. For
        /// example, a list of 3 rows fills rows 0 to 2 and leaves rows 3 to 10 empty.
        /// </summary>
        private void populateGrid(List<BCNStructureRow> rows)
        {
            clearGrid();

            for (int i = 0; i < rows.Count && i < MAX_ROW_IN_GRID; i++)
            {
                // SN is now auto-generated, don't override it
                GrdBCNStructure.SetGridText(i, 1, rows[i].Component ?? "");
                GrdBCNStructure.SetGridText(i, 2, rows[i].Width ?? "");
                GrdBCNStructure.SetGridText(i, 3, rows[i].PadChar ?? "");
                GrdBCNStructure.SetGridText(i, 4, rows[i].Alignment ?? "LEFT");
            }
            
            _vm.UpdateTotalWidth();
        }
        private void TxtBCNStructure_EntryDone(object sender, EventArgs e)
        {
            // The name is read from the box's text, whether it was typed or picked from the list.
            string selectedStructure = TxtBCNStructure.Text;

            if (string.IsNullOrWhiteSpace(selectedStructure))
                return;

            // ⭐ Prevent unnecessary database hit
            if (selectedStructure == _lastLoadedStructure)
                return;

            // The name is recorded before the load, so it counts as loaded even if the view model
            // finds no data for it.
            _lastLoadedStructure = selectedStructure;
            _vm.LoadStructureData(selectedStructure);
        }
        /// <summary>
        /// Builds a new list on each call and supplies the fixed dropdown items of the Component
        /// column. The empty first entry lets a row's component be cleared. The list also holds
        /// ITEM_ALIAS and PARAM1 to PARAM5, the names createNewStructure prefills.
        /// </summary>
        public List<string> GetComponentItems()
        {
            return new List<string>
    {
        "",           // ⭐ Empty option first
        "MONTH",
        "YEAR",
        "PARAM1",
        "PARAM2",
        "PARAM3",
        "PARAM4",
        "PARAM5",
        "PARAM1_ALIAS",
        "PARAM2_ALIAS",
        "PARAM3_ALIAS",
        "PARAM4_ALIAS",
        "PARAM5_ALIAS",
        "ITEM_NAME",
        "ITEM_ALIAS",
        "ITEM_GRP_NAME",
        "ITEM_GRP_ALIAS",
        "ITEM_CONV_FACT",
        "PARAM_CONV_FACT"
    };
        }

        /// <summary>
        /// The Alignment column's dropdown values. LEFT is also the default that getGridData,
        /// populateGrid and createNewStructure fill in.
        /// </summary>
        public List<string> GetAlignmentItems()
        {
            return new List<string> { "LEFT", "RIGHT" };
        }
    }
}
