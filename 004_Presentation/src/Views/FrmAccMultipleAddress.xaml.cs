/*
 * Edits the alias addresses of one account in one of two grids: a full grid whose thirteen
 * editable columns map onto AddressDTO fields, and a minimal grid that holds only the alias. The
 * view model raises events to load rows, save them or offer default data. The page answers by
 * copying _vm.Addresses into grid cells, by reading cells back into AddressDTO objects, or by
 * filling the current row. The additional-information dropdown and
 * CompSettings.DiffAddContactInAccMulAlias decide which grid is shown and read, so grid contents
 * are pulled into the view model before that choice changes. _currentRow is shared by the grid
 * handlers, the state editor and default loading, and names the row those actions write to.
 */
using Controller;
using Controller.Constants;
using Controller.DTOs;
using Presentation.Controls;
using Presentation.Data;
using Presentation.Helpers;
using Presentation.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.Views
{
    public partial class FrmAccMultipleAddress : Page
    {
        /// <summary>
        /// Also the DataContext; its Addresses list carries the rows across grid switches, because
        /// each reload rebuilds the grid cells from it.
        /// </summary>
        private FrmAccMultipleAddressViewModel _vm;
        /// <summary>
        /// Set at the end of the matching initialize method; every caller checks these flags first,
        /// so each grid is built lazily and at most once.
        /// </summary>
        private bool _isFullGridInitialized = false;
        private bool _isMinimalGridInitialized = false;
        /// <summary>
        /// The State column editor, kept in a field so the focus, key, validation and popup code
        /// can reach it; null until initializeFullGrid runs.
        /// </summary>
        private QuaraNex _editorState;
        /// <summary>
        /// Text of the state editor's inner TextBox when it gained focus; editorState_LostFocus
        /// copies the editor text back only when this is non-empty.
        /// </summary>
        private string _selectedStateValue = "";
        private TextBox _lastFocusedStateTextBox;
        /// <summary>
        /// Keeps the TextChanged handler from being attached again each time the state editor
        /// regains focus.
        /// </summary>
        private bool _stateTextChangedHooked;
        /// <summary>
        /// Full-grid row last touched, set by text changes and alias entry; default data and state
        /// values are written to this row. Starts at row 0.
        /// </summary>
        private int _currentRow = 0;
        /// <summary>
        /// Set when the dropdown popup closes; together with _focusBeforeBounce it sends focus back
        /// to where it had gone, until a mouse press on the dropdown clears both.
        /// </summary>
        private bool _additionalInfoPopupRecentlyClosed = false;
        private IInputElement _focusBeforeBounce;

        /// <summary>
        /// Column headers; the position of each in the column list built by the initialize methods
        /// is its grid column index, and 0 is the serial column.
        /// </summary>
        private const string ColName_SN = "#";
        private const string ColName_Alias = "Account Alias";
        private const string ColName_GSTIN = "GSTIN";
        private const string ColName_PrintName = "Print Name";
        private const string ColName_Address = "Address";
        private const string ColName_State = "State";
        private const string ColName_Station = "Station/Place";
        private const string ColName_Distance = "Distance(IN K)";
        private const string ColName_Mobile = "Mobile No.";
        private const string ColName_Email = "Email ID";
        private const string ColName_Aadhar = "Aadhar No.";
        private const string ColName_Contact = "Contact Person";
        private const string ColName_PAN = "PAN";
        private const string ColName_Pincode = "Pin Code";

        /// <summary>
        /// Pixel widths. Width_Pincode (100) is also used as the row count of both grids, as the
        /// bound of every row loop, and as MaxChar for the dropdown, the Print Name column and two
        /// editors.
        /// </summary>
        private const int Width_SN = 70;
        private const int Width_Alias_Full = 300;
        private const int Width_Alias_Minimal = 300;
        private const int Width_GSTIN = 200;
        private const int Width_PrintName = 300;
        private const int Width_Address = 800;
        private const int Width_State = 300;
        private const int Width_Station = 200;
        private const int Width_Distance = 110;
        private const int Width_Mobile = 200;
        private const int Width_Email = 200;
        private const int Width_Aadhar = 200;
        private const int Width_Contact = 150;
        private const int Width_PAN = 150;
        private const int Width_Pincode = 100;

        public FrmAccMultipleAddress()
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);

            // The view model drives loading and saving through these events, and the page answers
            // each one by reading or writing grid cells.
            _vm = new FrmAccMultipleAddressViewModel();
            DataContext = _vm;

            _vm.LoadDataRequested += _vm_LoadDataRequested;
            _vm.SaveAddressesRequested += _vm_SaveAddressesRequested;
            _vm.LoadDefaultDataRequested += _vm_LoadDefaultDataRequested;
            this.Loaded += frmAccMultipleAddress_Loaded;
            // Handled at page level so a click anywhere on the page can close the state popup.
            this.PreviewMouseDown += page_PreviewMouseDown;
        }

        private void _vm_LoadDataRequested(object sender, EventArgs e)
        {
            loadDataToGrid();
        }

        private void _vm_SaveAddressesRequested(object sender, List<AddressDTO> e)
        {
            // Only a null payload makes the page read the grid and hand the rows to finalizeSave;
            // a non-null list is ignored here.
            if (e == null)
            {
                List<AddressDTO> addresses = getDataFromGrid();
                _vm.finalizeSave(addresses);
            }
        }

        private void _vm_LoadDefaultDataRequested(object sender, AddressDTO defaultData)
        {
            if (defaultData == null) return;

            // Defaults are offered only when the current row has an alias and nothing else, so
            // filled rows are never overwritten.
            if (!isBlankAliasRow(_currentRow))
                return;

            MessageBoxResult rr = System.Windows.MessageBox.Show(
                "Load default Address,GSTIN & Contact Details ?", "Load Default !",
                MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);

            if (rr != MessageBoxResult.Yes)
                return;

            // Column indices follow the order in initializeFullGrid, from 2 (GSTIN) to 13 (Pin
            // Code); the alias in column 1 is left as typed.
            GrdAddressItemsFull.SetGridText(_currentRow, 2, defaultData.GSTNo ?? "");
            GrdAddressItemsFull.SetGridText(_currentRow, 3, defaultData.AccName ?? "");
            GrdAddressItemsFull.SetGridText(_currentRow, 4, defaultData.FormattedAddress);
            GrdAddressItemsFull.SetGridText(_currentRow, 5, defaultData.StateName ?? "");
            GrdAddressItemsFull.SetGridText(_currentRow, 6, defaultData.Place ?? "");
            GrdAddressItemsFull.SetGridText(_currentRow, 7, defaultData.Distance.ToString());
            GrdAddressItemsFull.SetGridText(_currentRow, 8, defaultData.Mobile ?? "");
            GrdAddressItemsFull.SetGridText(_currentRow, 9, defaultData.Email ?? "");
            GrdAddressItemsFull.SetGridText(_currentRow, 10, defaultData.AadharNo ?? "");
            GrdAddressItemsFull.SetGridText(_currentRow, 11, defaultData.Contact ?? "");
            GrdAddressItemsFull.SetGridText(_currentRow, 12, defaultData.ITPAN ?? "");
            GrdAddressItemsFull.SetGridText(_currentRow, 13, defaultData.PINCode ?? "");
        }

        /// <summary>
        /// True only when the alias is filled and columns 2 to 13 are blank. Example: alias
        /// "Branch", distance "0", all else empty gives true; an empty alias gives false whatever
        /// the other cells hold.
        /// </summary>
        private bool isBlankAliasRow(int row)
        {
            if (string.IsNullOrWhiteSpace(GrdAddressItemsFull.GetGridText(row, 1)))
                return false;

            for (int col = 2; col <= 13; col++)
            {
                string val = GrdAddressItemsFull.GetGridText(row, col);
                if (!string.IsNullOrWhiteSpace(val))
                {
                    // A zero distance is written as "0" by Distance.ToString(), so a lone "0" in
                    // the Distance column still counts as blank.
                    if (col == 7 && val.Trim() == "0")
                        continue;
                    return false;
                }
            }

            return true;
        }

        private void loadDataToGrid()
        {
            // A null list becomes empty, so the loop below blanks every row instead of failing on
            // Count.
            if (_vm.Addresses == null)
                _vm.Addresses = new List<AddressDTO>();

            // The full grid is built in every mode, because rows past the list are cleared in the
            // full grid even when the minimal grid is shown.
            if (!_isFullGridInitialized)
                initializeFullGrid();

            // Invoke runs the block synchronously on the UI thread, so the grid is filled when
            // this method returns.
            this.Dispatcher.Invoke(() =>
            {
                string selectedAdditionalInfo = _vm.AdditionalInformation;
                bool showFullGrid;
                // With the setting off, the minimal grid is forced; with it on, an empty choice
                // defaults to the full grid, and only that exact text selects full mode.
                if (!CompSettings.DiffAddContactInAccMulAlias)
                {
                    showFullGrid = false;
                    selectedAdditionalInfo = "None";
                }
                else
                {
                    if (string.IsNullOrEmpty(selectedAdditionalInfo))
                        selectedAdditionalInfo = "Address, GSTIN and Contact Details";

                    showFullGrid = (selectedAdditionalInfo == "Address, GSTIN and Contact Details");
                }

                switchGridBasedOnSelection(selectedAdditionalInfo);

                if (showFullGrid && !_isFullGridInitialized)
                {
                    initializeFullGrid();
                }
                else if (!showFullGrid && !_isMinimalGridInitialized)
                {
                    initializeMinimalGrid();
                }


                int totalRows = _vm.Addresses.Count;

                // Walks all 100 rows; rows with an index inside the list get data, and all later
                // rows are blanked. Addresses past the 100th are not shown.
                for (int row = 0; row < Width_Pincode; row++)
                {
                    if (row < totalRows)
                    {
                        AddressDTO address = _vm.Addresses[row];

                        if (showFullGrid)
                        {
                            GrdAddressItemsFull.SetGridText(row, 1, address.AliasName ?? "");
                            GrdAddressItemsFull.SetGridText(row, 2, address.GSTNo ?? "");
                            GrdAddressItemsFull.SetGridText(row, 3, address.AccName ?? "");
                            GrdAddressItemsFull.SetGridText(row, 4, address.FormattedAddress);
                            GrdAddressItemsFull.SetGridText(row, 5, address.StateName ?? "");
                            GrdAddressItemsFull.SetGridText(row, 6, address.Place ?? "");
                            GrdAddressItemsFull.SetGridText(row, 7, address.Distance.ToString());
                            GrdAddressItemsFull.SetGridText(row, 8, address.Mobile ?? "");
                            GrdAddressItemsFull.SetGridText(row, 9, address.Email ?? "");
                            GrdAddressItemsFull.SetGridText(row, 10, address.AadharNo ?? "");
                            GrdAddressItemsFull.SetGridText(row, 11, address.Contact ?? "");
                            GrdAddressItemsFull.SetGridText(row, 12, address.ITPAN ?? "");
                            GrdAddressItemsFull.SetGridText(row, 13, address.PINCode ?? "");
                        }
                        else
                        {
                            // The minimal grid is written only once it exists;
                            // switchGridBasedOnSelection above builds it whenever "None" is
                            // chosen.
                            if (_isMinimalGridInitialized)
                            {
                                GrdAddressItemsMinimal.SetGridText(row, 1, address.AliasName ?? "");
                            }
                        }
                    }
                    else
                    {
                        // Blanking later rows removes values left by a previous load; column 0
                        // keeps its serial number.
                        for (int col = 1; col <= 13; col++)
                            GrdAddressItemsFull.SetGridText(row, col, "");
                        if (_isMinimalGridInitialized)
                        {
                            GrdAddressItemsMinimal.SetGridText(row, 1, "");
                        }
                    }
                }

                // Forces a redraw and layout pass so the new cell texts appear at once.
                GrdAddressItemsFull.InvalidateVisual();
                GrdAddressItemsFull.UpdateLayout();
                if (_isMinimalGridInitialized)
                {
                    GrdAddressItemsMinimal.InvalidateVisual();
                    GrdAddressItemsMinimal.UpdateLayout();
                }
            });
        }

        private List<AddressDTO> getDataFromGrid()
        {
            // Builds the list from whichever grid is active. Rows with a blank alias are skipped,
            // so the result holds only filled rows in grid order: with rows 0 and 2 filled it has
            // two entries.
            List<AddressDTO> addresses = new List<AddressDTO>();

            bool showFullGrid;
            if (!CompSettings.DiffAddContactInAccMulAlias)
            {
                showFullGrid = false;
            }
            else
            {
                // Mirrors the choice made in loadDataToGrid; an empty choice counts as full mode.
                showFullGrid = (_vm.AdditionalInformation == "Address, GSTIN and Contact Details" ||
                               string.IsNullOrEmpty(_vm.AdditionalInformation));
            }

            if (showFullGrid)
            {
                int totalRows = Width_Pincode;

                for (int row = 0; row < totalRows; row++)
                {
                    string aliasName = GrdAddressItemsFull.GetGridText(row, 1);

                    if (!string.IsNullOrWhiteSpace(aliasName))
                    {
                        // Cells are copied as typed; the distance falls back to 0 when the text is
                        // empty or not a number, e.g. "12.5" gives 12.5 and "abc" gives 0.
                        AddressDTO addr = new AddressDTO
                        {
                            AliasName = aliasName,
                            GSTNo = GrdAddressItemsFull.GetGridText(row, 2),
                            AccName = GrdAddressItemsFull.GetGridText(row, 3),
                            FormattedAddress = GrdAddressItemsFull.GetGridText(row, 4),
                            StateName = GrdAddressItemsFull.GetGridText(row, 5),
                            Place = GrdAddressItemsFull.GetGridText(row, 6),
                            Distance = double.TryParse(GrdAddressItemsFull.GetGridText(row, 7), out double dist) ? dist : 0,
                            Mobile = GrdAddressItemsFull.GetGridText(row, 8),
                            Email = GrdAddressItemsFull.GetGridText(row, 9),
                            AadharNo = GrdAddressItemsFull.GetGridText(row, 10),
                            Contact = GrdAddressItemsFull.GetGridText(row, 11),
                            ITPAN = GrdAddressItemsFull.GetGridText(row, 12),
                            PINCode = GrdAddressItemsFull.GetGridText(row, 13)
                        };

                        addresses.Add(addr);
                    }
                }
            }
            else
            {
                // The minimal grid must exist before its cells can be read.
                if (!_isMinimalGridInitialized)
                    initializeMinimalGrid();

                for (int row = 0; row < Width_Pincode; row++)
                {
                    string aliasName = GrdAddressItemsMinimal.GetGridText(row, 1);

                    if (!string.IsNullOrWhiteSpace(aliasName))
                    {
                        AddressDTO addr = null;

                        // The DTO at the same index in _vm.Addresses is reused and changed in
                        // place, so fields the minimal grid does not show, such as GSTIN and
                        // address, are kept; rows past the list get a new, empty DTO.
                        if (_vm.Addresses != null && row < _vm.Addresses.Count)
                        {
                            addr = _vm.Addresses[row];
                        }
                        else
                        {
                            addr = new AddressDTO();
                        }

                        addr.AliasName = aliasName;

                        addresses.Add(addr);
                    }
                }
            }

            return addresses;
        }

        private void frmAccMultipleAddress_Loaded(object sender, RoutedEventArgs e)
        {
            // The dropdown is set up only after the page has loaded, and then it receives the
            // first focus.
            initializeDropdown();
            TxtAdditionalInfo.Focus();
        }

        private void initializeDropdown()
        {
            TxtAdditionalInfo.BoxType = 4;
            TxtAdditionalInfo.MaxChar = Width_Pincode;
            TxtAdditionalInfo.ShowListAtStartup = true;
            // The options come from the view model, and the box starts with the view model's
            // current choice.
            LstAdditionalInfo.ItemsSource = _vm.AdditionalInfoOptions;

            TxtAdditionalInfo.UpdateListBox(LstAdditionalInfo);

            TxtAdditionalInfo.Text = _vm.AdditionalInformation;

            // Order matters: the grid is read while _vm.AdditionalInformation still holds the old
            // choice, so getDataFromGrid reads the grid the user edited; only then is the new
            // choice stored, the grids switched and the rows reloaded.
            TxtAdditionalInfo.EntryDone += (s, e) =>
            {
                _vm.Addresses = getDataFromGrid();
                _vm.AdditionalInformation = TxtAdditionalInfo.Text;
                switchGridBasedOnSelection(TxtAdditionalInfo.Text);
                loadDataToGrid();
            };

            // A closing popup may hand focus back to the box; this flag marks that the next
            // keyboard focus may be such a bounce.
            PopupAdditionalInfo.Closed += (s, e) => { _additionalInfoPopupRecentlyClosed = true; };

            // Records where focus went, but only if it left the dropdown; focus that moves to the
            // box itself or one of its visual children is not recorded.
            TxtAdditionalInfo.LostFocus += (s, e) =>
            {
                IInputElement focused = Keyboard.FocusedElement;
                if (focused != null
                    && !(focused is DependencyObject dep && IsDescendantOf(dep, TxtAdditionalInfo)))
                {
                    _focusBeforeBounce = focused;
                }
            };

            // While the flag is set and a destination is known, keyboard focus coming to the box
            // is cancelled and sent back to that destination.
            TxtAdditionalInfo.PreviewGotKeyboardFocus += (s, e) =>
            {
                if (_additionalInfoPopupRecentlyClosed && _focusBeforeBounce != null)
                {
                    e.Handled = true;
                    Keyboard.Focus(_focusBeforeBounce);
                }
            };

            // A mouse press means the user chose the box, so the bounce state is cleared and the
            // list may open on focus again.
            TxtAdditionalInfo.PreviewMouseDown += (s, e) =>
            {
                _additionalInfoPopupRecentlyClosed = false;
                _focusBeforeBounce = null;
                TxtAdditionalInfo.SuppressShowListOnFocus = false;
            };
        }

        private void TxtAdditionalInfo_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void LstAdditionalInfo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same order as EntryDone: save the grid under the old choice, store the new one,
            // close the popup, switch and reload. Any non-null selection triggers this.
            if (LstAdditionalInfo.SelectedItem != null)
            {
                _vm.Addresses = getDataFromGrid();
                string selectedValue = LstAdditionalInfo.SelectedItem.ToString();
                _vm.AdditionalInformation = selectedValue;
                TxtAdditionalInfo.Text = selectedValue;
                PopupAdditionalInfo.IsOpen = false;
                switchGridBasedOnSelection(selectedValue);
                loadDataToGrid();
            }
        }

        private void page_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicks inside the state editor or the popup content leave the popup open; any other
            // click on the page closes it.
            if (PopupStateGrid.IsOpen)
            {
                if (!IsClickInsideControl(e, _editorState) &&
                    !IsClickInsideControl(e, PopupStateGrid.Child))
                {
                    PopupStateGrid.IsOpen = false;
                }
            }
        }

        /// <summary>
        /// Tests the click position in the control's own coordinates against its actual size: for a
        /// 300 by 25 control, a click at (310, 10) is outside. A null or non-FrameworkElement
        /// control counts as outside.
        /// </summary>
        private bool IsClickInsideControl(MouseButtonEventArgs e, UIElement control)
        {
            if (control == null) return false;
            Point pos = e.GetPosition(control);
            if (control is FrameworkElement fe)
            {
                return pos.X >= 0 && pos.Y >= 0 && pos.X <= fe.ActualWidth && pos.Y <= fe.ActualHeight;
            }
            return false;
        }

        private void switchGridBasedOnSelection(string selectedValue)
        {
            // Only the exact text "None" selects the minimal grid; any other value, including
            // empty, shows the full grid.
            if (selectedValue == "None")
            {
                FullGridBorder.Visibility = Visibility.Collapsed;
                MinimalGridBorder.Visibility = Visibility.Visible;
                if (!_isMinimalGridInitialized)
                {
                    initializeMinimalGrid();
                }
            }
            else
            {
                FullGridBorder.Visibility = Visibility.Visible;
                MinimalGridBorder.Visibility = Visibility.Collapsed;
                if (!_isFullGridInitialized)
                {
                    initializeFullGrid();
                }
            }
        }

        private void initializeMinimalGrid()
        {
            // The minimal grid has a fixed serial column and one editable Alias column.
            GrdAddressItemsMinimal.FixedCols = 1;
            GrdAddressItemsMinimal.GridWidth = 390;
            GrdAddressItemsMinimal.GridHeight = 300;

            List<GridColDef> gridCols2 = new List<GridColDef>
            {
                new GridColDef { Name = ColName_SN, Width = Width_SN },
                new GridColDef { Name = ColName_Alias, Width = Width_Alias_Minimal, EditorType = "QuaraNex", BoxType = 0, MaxChar = 50 }
            };

            GrdAddressItemsMinimal.AddRows(Width_Pincode);
            // Column 0 is the fixed serial column and is set up by index, so only the definitions
            // after it go to LoadColumns; the rows are then numbered 1 to 100.
            GrdAddressItemsMinimal.LoadColumns(gridCols2.GetRange(1, gridCols2.Count - 1));
            GrdAddressItemsMinimal.SetColumnHeader(0, ColName_SN);
            GrdAddressItemsMinimal.SetColumnWidth(0, Width_SN);

            for (int row = 0; row < Width_Pincode; row++)
            {
                GrdAddressItemsMinimal.SetGridText(row, 0, (row + 1).ToString());
            }

            List<QuaraNex> minimalEditors = new List<QuaraNex>
            {
                new QuaraNex { BoxType = 0, MaxChar = 50 }
            };

            // One editor for the single editable column.
            GrdAddressItemsMinimal.AssignEditors(minimalEditors);

            _isMinimalGridInitialized = true;
        }

        private void initializeFullGrid()
        {
            // Same layout scheme as the minimal grid, with thirteen editable columns whose indices
            // match the DTO mapping in loadDataToGrid and getDataFromGrid.
            GrdAddressItemsFull.FixedCols = 1;
            GrdAddressItemsFull.GridHeight = 250;

            List<GridColDef> gridCols = new List<GridColDef>
            {
                new GridColDef { Name = ColName_SN, Width = Width_SN },
                new GridColDef { Name = ColName_Alias, Width = Width_Alias_Full, EditorType = "QuaraNex", BoxType = 0, MaxChar = 40 },
                new GridColDef { Name = ColName_GSTIN, Width = Width_GSTIN, EditorType = "QuaraNex", BoxType = 0, MaxChar = 15 },
                new GridColDef { Name = ColName_PrintName, Width = Width_PrintName, EditorType = "QuaraNex", BoxType = 0, MaxChar = Width_Pincode },
                new GridColDef { Name = ColName_Address, Width = Width_Address, EditorType = "QuaraNex", BoxType = 0, MaxChar = 200 },
                new GridColDef {
                    Name = ColName_State, Width = Width_State, EditorType = "QuaraNex",
                    Hint = "Select State", HasList = true, BoxType = 5, MaxChar = 40,
                    MasterType = MasterConstants.STATE_MAST, RecType = 56, MaxElmt = 10, ShowAllMasters = false, ShowListAtStartup = true
                },
                new GridColDef { Name = ColName_Station, Width = Width_Station, EditorType = "QuaraNex", BoxType = 0, MaxChar = 50 },
                new GridColDef { Name = ColName_Distance, Width = Width_Distance, EditorType = "QuaraNex", BoxType = 1, MaxChar = 10 },
                new GridColDef { Name = ColName_Mobile, Width = Width_Mobile, EditorType = "QuaraNex", BoxType = 0, MaxChar = 80 },
                new GridColDef { Name = ColName_Email, Width = Width_Email, EditorType = "QuaraNex", BoxType = 0, MaxChar = 80 },
                new GridColDef { Name = ColName_Aadhar, Width = Width_Aadhar, EditorType = "QuaraNex", BoxType = 0, MaxChar = 12 },
                new GridColDef { Name = ColName_Contact, Width = Width_Contact, EditorType = "QuaraNex", BoxType = 0, MaxChar = 50 },
                new GridColDef { Name = ColName_PAN, Width = Width_PAN, EditorType = "QuaraNex", BoxType = 0, MaxChar = 10 },
                new GridColDef { Name = ColName_Pincode, Width = Width_Pincode, EditorType = "QuaraNex", BoxType = 0, MaxChar = 10 }
            };

            GrdAddressItemsFull.AddRows(Width_Pincode);
            GrdAddressItemsFull.LoadColumns(gridCols.GetRange(1, gridCols.Count - 1));
            GrdAddressItemsFull.SetColumnHeader(0, ColName_SN);
            GrdAddressItemsFull.SetColumnWidth(0, Width_SN);

            for (int row = 0; row < Width_Pincode; row++)
            {
                GrdAddressItemsFull.SetGridText(row, 0, (row + 1).ToString());
            }

            LstStateGrid.Visibility = Visibility.Visible;
            // The state popup list starts empty each time the full grid is built.
            LstStateGrid.Items.Clear();

            // These settings match the State column definition (column 5), which draws its list
            // from the state master.
            _editorState = new QuaraNex();
            _editorState.BoxType = 5;
            _editorState.MaxChar = 40;
            _editorState.MasterType = MasterConstants.STATE_MAST;
            _editorState.MaxElmt = 10;
            _editorState.ShowListAtStartup = true;
            _editorState.Hint = "Select State";

            _editorState.GotFocus += editorState_GotFocus;
            _editorState.LostFocus += editorState_LostFocus;

            // Registered with handledEventsToo set to true, so it sees Enter even if an inner
            // control has already handled it. Enter with blank text and no list selection reopens
            // the list and swallows the key instead of letting the cell be committed empty; errors
            // from ShowList are ignored.
            _editorState.AddHandler(UIElement.PreviewKeyDownEvent,
                new KeyEventHandler((s, ev) =>
                {
                    if (ev.Key == Key.Return)
                    {
                        string txt = _editorState?.Text ?? "";
                        ListBox lb = _editorState?.GetListBox();
                        bool hasSelection = (lb != null && lb.SelectedIndex >= 0);
                        if (string.IsNullOrWhiteSpace(txt) && !hasSelection)
                        {
                            try { _editorState?.ShowList(false); } catch (Exception) { }
                            ev.Handled = true;
                        }
                    }
                }), true);

            // GSTIN input is upper-cased and passed through the shared GSTIN input filter.
            QuaraNex editorGstin = new QuaraNex { BoxType = 0, Hint = "Enter GSTIN", MakeTextAllCaps = true };
            CommonFunctions.AttachGSTINInputFilter(editorGstin);

            // Editors are matched by position: entry i edits grid column i + 1, so this order must
            // stay that of the column list from Alias to Pin Code.
            List<QuaraNex> editors = new List<QuaraNex>
            {
                new QuaraNex { BoxType = 0, MaxChar = 50, Hint = "Enter Alias" },
                editorGstin,
                new QuaraNex { BoxType = 0, MaxChar = Width_Pincode, Hint = "Enter Print Name" },
                new QuaraNex { BoxType = 0, MaxChar = 200, Hint = "Enter Address" },
                _editorState,
                new QuaraNex { BoxType = 0, MaxChar = 50, Hint = "Enter Station" },
                new QuaraNex { BoxType = 1, MaxChar = 10, Hint = "Enter Distance" },
                new QuaraNex { BoxType = 0, MaxChar = 15, Hint = "Enter Mobile" },
                new QuaraNex { BoxType = 0, MaxChar = Width_Pincode, Hint = "Enter Email" },
                new QuaraNex { BoxType = 0, MaxChar = 12, Hint = "Enter Aadhar" },
                new QuaraNex { BoxType = 0, MaxChar = 50, Hint = "Enter Contact" },
                new QuaraNex { BoxType = 0, MaxChar = 10, Hint = "Enter PAN" },
                new QuaraNex { BoxType = 0, MaxChar = 10, Hint = "Enter Pin Code" }
            };

            GrdAddressItemsFull.AssignEditors(editors);
            GrdAddressItemsFull.MyGridTextChanged += grdAddressItemsFull_MyGridTextChanged;
            GrdAddressItemsFull.MyGotFocus += grdAddressItemsFull_MyGotFocus;
            GrdAddressItemsFull.MyColEntryDone += grdAddressItemsFull_MyColEntryDone;
            // Column 5 (State) cannot be left when both the cell and the state editor are blank;
            // the editor text counts only while the editor is visible. The error message is empty,
            // so the move is cancelled without a message.
            GrdAddressItemsFull.ValidateCol += (s, ev) =>
            {
                if (ev.p_ColNo == 5)
                {
                    string gridText = GrdAddressItemsFull.GetGridText(ev.p_RowNo, ev.p_ColNo);
                    string editorText = (_editorState?.Visibility == Visibility.Visible)
                                        ? (_editorState?.Text ?? "")
                                        : "";

                    if (string.IsNullOrWhiteSpace(gridText) && string.IsNullOrWhiteSpace(editorText))
                    {
                        ev.Cancel = true;
                        ev.ErrorMessage = "";
                    }
                }
            };
            _isFullGridInitialized = true;
        }

        private void grdAddressItemsFull_MyGridTextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            // Keeps _currentRow on the row being typed in, so later state and default writes go
            // there.
            _currentRow = e.p_Row;
        }

        private void grdAddressItemsFull_MyGotFocus(object sender, EventArgs e)
        {
        }

        private void grdAddressItemsFull_MyColEntryDone(object sender, BusyGrid.MyColEntryDoneEventArgs e)
        {
            // Only finishing the Alias column (column 1) can trigger default data, and only with
            // the setting on and full mode chosen.
            if (e == null || e.p_Col != 1)
                return;

            if (!CompSettings.DiffAddContactInAccMulAlias)
                return;

            if (_vm == null || _vm.AdditionalInformation != "Address, GSTIN and Contact Details")
                return;

            // Stores the row before the request, because _vm_LoadDefaultDataRequested fills
            // _currentRow and first checks that it holds only an alias.
            _currentRow = e.p_Row;

            _vm.loadDefaultData();
        }

        private void editorState_GotFocus(object sender, RoutedEventArgs e)
        {
            // Resets the remembered value, so a failed lookup below leaves it empty and LostFocus
            // will not copy.
            _selectedStateValue = "";

            if (sender is QuaraNex bt)
            {
                // Forces layout so the editor's template, and with it the inner TextBox, exists
                // before the search.
                bt.UpdateLayout();

                _lastFocusedStateTextBox = findVisualChild<TextBox>(bt);

                if (_lastFocusedStateTextBox != null)
                {
                    _selectedStateValue = _lastFocusedStateTextBox.Text;

                    // Hooked on the first TextBox found; the handler reads the field, so it acts
                    // on whichever box was focused last. Clearing the text also clears the list
                    // selection, so the Enter check in initializeFullGrid then sees no selection.
                    if (!_stateTextChangedHooked)
                    {
                        _stateTextChangedHooked = true;
                        _lastFocusedStateTextBox.TextChanged += (s2, ev2) =>
                        {
                            if (string.IsNullOrEmpty(_lastFocusedStateTextBox.Text))
                            {
                                try
                                {
                                    ListBox stateLb = _editorState?.GetListBox();
                                    if (stateLb != null)
                                        stateLb.SelectedIndex = -1;
                                }
                                catch (Exception) { }
                            }
                        };
                    }
                }
            }

            // Anchors the state popup to the editor.
            PopupStateGrid.PlacementTarget = _editorState;

            // ShowList is deferred to Input priority so it runs after the focus change now in
            // progress has finished.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                _editorState?.ShowList(false);
            }), System.Windows.Threading.DispatcherPriority.Input);
        }

        private void editorState_LostFocus(object sender, RoutedEventArgs e)
        {
            // Deferred to Background priority so it runs after the grid has handled the focus
            // move. If the state had text at focus time, cell 5 of the current row is empty and
            // the editor still has text, that text is written back into the cell.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!string.IsNullOrEmpty(_selectedStateValue) &&
                    _currentRow >= 0 &&
                    string.IsNullOrEmpty(GrdAddressItemsFull.GetGridText(_currentRow, 5)) &&
                    !string.IsNullOrEmpty(_editorState.Text))
                {
                    GrdAddressItemsFull.SetGridText(_currentRow, 5, _editorState.Text);
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Pushes a chosen state to the inner TextBox, the editor and column 5 of the current row,
        /// then closes the popup; the list selection is cleared later, at Background priority.
        /// </summary>
        private void setStateValue(string value)
        {
            _selectedStateValue = value;

            if (_lastFocusedStateTextBox != null)
            {
                _lastFocusedStateTextBox.Text = value;
            }

            if (_editorState != null)
            {
                _editorState.Text = value;
            }

            if (_currentRow >= 0)
            {
                GrdAddressItemsFull.SetGridText(_currentRow, 5, value);
            }

            PopupStateGrid.IsOpen = false;

            this.Dispatcher.BeginInvoke(new Action(() => { LstStateGrid.SelectedIndex = -1; }),
                System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Depth-first search that checks each child before its descendants and returns the first
        /// match; null when the parent is null or nothing matches.
        /// </summary>
        private T findVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null) return null;

            int childCount = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childCount; i++)
            {
                DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);

                if (child is T t)
                    return t;

                T result = findVisualChild<T>(child);
                if (result != null)
                    return result;
            }

            return null;
        }
        /// <summary>
        /// Walks up the visual parents until the root; an element counts as its own descendant, so
        /// focus on the dropdown itself also returns true.
        /// </summary>
        private static bool IsDescendantOf(DependencyObject candidate, DependencyObject ancestor)
        {
            while (candidate != null)
            {
                if (candidate == ancestor)
                    return true;
                candidate = System.Windows.Media.VisualTreeHelper.GetParent(candidate);
            }
            return false;
        }
    }
}
