/*
 * Builds a page where back-dating limits are set per voucher type and series, on top of
 * Config_UserBackDateViewModel. The constructor fills two header combo inputs from the view
 * model's option lists and builds a BusyGrid with a fixed number column and three editable
 * columns. It then subscribes the grid events and writes the saved entries into the grid by row
 * index. Cell edits flow back to the view model through MyGridTextChanged, and a deleted row
 * clears the view model row at the same index. Leaving the voucher type cell refills the series
 * drop-down, and Escape navigates back or closes the host window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Threading;
using Controller.Authorization.UserDTOs;
using Controller.Helpers;
using Presentation.Controls;
using Presentation.Data;
using Presentation.Services;
using Presentation.ViewModels;
using CommonText = Presentation.Controls.QuaraNex;

namespace Presentation.Views
{
    public partial class Config_UserBackDate : Page
    {
        /// <summary>
        /// Created in the constructor before any setup method runs, because initializeControls,
        /// setupBackDateGrid and loadExistingDataToUI all read its option lists, selections and
        /// entries.
        /// </summary>
        private Config_UserBackDateViewModel viewModel;
        /// <summary>
        /// Drop-down list the grid shows for the Voucher Series column, fetched by reflection in
        /// getGridListBox. It is null when that lookup fails, and updateVoucherSeriesListBox then
        /// does nothing.
        /// </summary>
        private ListBox _voucherSeriesListBox;
        /// <summary>
        /// Drop-down list for the Voucher Type column; here it only gets the click handler that
        /// clears its selection.
        /// </summary>
        private ListBox _voucherTypeListBox;
        /// <summary>
        /// True until the deferred Loaded callback runs.
        /// </summary>
        private bool _isInitialLoad = true;

        /// <summary>
        /// Order matters here: the view model is built first because the setup methods read its
        /// option lists and entry count. loadExistingDataToUI runs last because it writes into grid
        /// rows that setupBackDateGrid created. The same existingData list goes both to the view
        /// model and to loadExistingDataToUI.
        /// </summary>
        public Config_UserBackDate(List<UserBackDateDTO> existingData, List<int> voucherTypeList)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            viewModel = new Config_UserBackDateViewModel(existingData, voucherTypeList);
            DataContext = viewModel;
            initializeControls();
            setupBackDateGrid();
            wireEvents();
            loadExistingDataToUI(existingData);
            // Deferred to DispatcherPriority.Loaded so it runs after the page's load processing.
            // It moves keyboard focus to the grid and closes both header popups, whose inputs were
            // set to show their lists at startup.
            Loaded += (s, e) =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    grdBackDateEntries.Focus();
                    // Keyboard.Focus is called in addition to Focus so the grid gets keyboard
                    // focus and not only logical focus.
                    System.Windows.Input.Keyboard.Focus(grdBackDateEntries);
                    _isInitialLoad = false;
                    if (viewModel != null)
                    {
                        viewModel.IsDateBasisPopupOpen = false;
                        viewModel.IsDefaultDaysPopupOpen = false;
                    }
                }), DispatcherPriority.Loaded);
            };
        }

        /// <summary>
        /// Each header input is made a combo box whose list is bound to a view model collection.
        /// UpdateListBox is then handed that list box, so ItemsSource is assigned first.
        /// Items.Clear comes before ItemsSource because WPF rejects ItemsSource while Items still
        /// holds entries.
        /// </summary>
        private void initializeControls()
        {
            LstDateBasis.Visibility = Visibility.Visible;
            LstDateBasis.Items.Clear();
            TxtDateBasis.BoxType = Controls.QuaraNex.BoxTypes.Comb_Box;
            TxtDateBasis.MaxChar = 20;
            TxtDateBasis.MaxElmt = viewModel.DateBasisOptions.Count;
            LstDateBasis.ItemsSource = viewModel.DateBasisOptions;
            TxtDateBasis.UpdateListBox(LstDateBasis);
            TxtDateBasis.ShowListAtStartup = true;
            // Seeded from the view model selection; loadExistingDataToUI writes the same values
            // again, with null mapped to an empty string.
            TxtDateBasis.Text = viewModel.SelectedDateBasis;
            LstDefaultDays.Visibility = Visibility.Visible;
            LstDefaultDays.Items.Clear();
            TxtDefaultDays.BoxType = Controls.QuaraNex.BoxTypes.Comb_Box;
            TxtDefaultDays.MaxChar = 30;
            TxtDefaultDays.MaxElmt = viewModel.DefaultDaysOptions.Count;
            LstDefaultDays.ItemsSource = viewModel.DefaultDaysOptions;
            TxtDefaultDays.UpdateListBox(LstDefaultDays);
            TxtDefaultDays.ShowListAtStartup = true;
            TxtDefaultDays.Text = viewModel.SelectedDefaultDays;
        }

        /// <summary>
        /// Builds the columns, rows and editors, then subscribes every grid event. If the view
        /// model lists are null, the voucher type list falls back to empty and the series list to
        /// the single entry All Series.
        /// </summary>
        private void setupBackDateGrid()
        {
            grdBackDateEntries.FixedCols = 1;
            grdBackDateEntries.GridWidth = 650;
            grdBackDateEntries.GridHeight = 220;
            List<string> voucherTypeOptions = viewModel.VoucherTypeOptions ?? new List<string>();
            List<string> voucherSeriesOptions = viewModel.VoucherSeriesOptions ?? new List<string> { "All Series" };
            List<GridColDef> allCols = new List<GridColDef>
            {
                new GridColDef { Name = "#", Width = 50 },
                new GridColDef
                {
                    Name = "Voucher Type",
                    Width = 180,
                    EditorType = "QuaraNex",
                    Hint = "Select Voucher Type",
                    HasList = true,
                    BoxType = Controls.QuaraNex.BoxTypes.Comb_Box,
                    ShowListAtStartup = false,
                    FixedListItems = voucherTypeOptions
                },
                new GridColDef
                {
                    Name = "Voucher Series",
                    Width = 250,
                    EditorType = "QuaraNex",
                    Hint = "Select Series",
                    HasList = true,
                    BoxType = Controls.QuaraNex.BoxTypes.Comb_Box,
                    ShowListAtStartup = false,
                    FixedListItems = voucherSeriesOptions
                },
                new GridColDef
                {
                    Name = "Back Day(s) Allowed",
                    Width = 150,
                    EditorType = "QuaraNex",
                    Hint = "Enter Days",
                    HasList = false,
                    BoxType = Controls.QuaraNex.BoxTypes.Num,
                    MaxDecimal = 0
                }
            };
            // One grid row per view model row: at least 10, more when there are more saved
            // entries. The numbering loop below uses the same count.
            int rowCount = viewModel.BackDateEntries.Count;
            grdBackDateEntries.AddRows(rowCount);
            // Only the three editable definitions go to LoadColumns; column 0 is the fixed number
            // column, so its header and width are set separately. Grid column indexes are
            // therefore 1 Voucher Type, 2 Voucher Series and 3 Back Day(s) Allowed, and the
            // handlers and loadExistingDataToUI rely on these indexes.
            grdBackDateEntries.LoadColumns(allCols.GetRange(1, allCols.Count - 1));
            grdBackDateEntries.SetColumnHeader(0, "#");
            grdBackDateEntries.SetColumnWidth(0, 50);
            for (int i = 0; i < rowCount; i++)
            {
                grdBackDateEntries.SetGridText(i, 0, (i + 1).ToString());
            }
            // One editor for each loaded column, in the same order as the definitions passed to
            // LoadColumns.
            List<CommonText> allEditors = new List<CommonText>
            {
                new CommonText { Hint = "Select Voucher Type" },
                new CommonText { Hint = "Select Series" },
                new CommonText { Hint = "Enter Days" }
            };
            grdBackDateEntries.AssignEditors(allEditors);
            // List boxes are looked up by editable-column position, so 0 is Voucher Type and 1 is
            // Voucher Series. These differ from grid column indexes 1 and 2 used elsewhere.
            _voucherTypeListBox = getGridListBox(0);
            _voucherSeriesListBox = getGridListBox(1);
            if (_voucherTypeListBox != null)
            {
                // Both lists share one handler that clears the selection before the click is
                // processed.
                _voucherTypeListBox.PreviewMouseLeftButtonDown += GridListBox_PreviewMouseLeftButtonDown;
            }
            if (_voucherSeriesListBox != null)
            {
                _voucherSeriesListBox.PreviewMouseLeftButtonDown += GridListBox_PreviewMouseLeftButtonDown;
            }
            grdBackDateEntries.MyGridTextChanged += GrdBackDateEntries_MyGridTextChanged;
            grdBackDateEntries.MyColEntryDone += GrdBackDateEntries_MyColEntryDone;
            grdBackDateEntries.KeyPress += GrdBackDateEntries_KeyPress;
            grdBackDateEntries.KeyDown += GrdBackDateEntries_KeyDown;
            grdBackDateEntries.ValidateRow += GrdBackDateEntries_ValidateRow;
            grdBackDateEntries.ValidateCol += GrdBackDateEntries_ValidateCol;
            grdBackDateEntries.MyGotFocus += GrdBackDateEntries_MyGotFocus;
            grdBackDateEntries.MyLostFocus += GrdBackDateEntries_MyLostFocus;
            grdBackDateEntries.MyRowDeleted += GrdBackDateEntries_MyRowDeleted;
            grdBackDateEntries.MyRowChanged += GrdBackDateEntries_MyRowChanged;
            grdBackDateEntries.RowColChange += GrdBackDateEntries_RowColChange;
            grdBackDateEntries.MyCanDeleteRow += GrdBackDateEntries_MyCanDeleteRow;
            grdBackDateEntries.MyCanInsertRow += GrdBackDateEntries_MyCanInsertRow;
            grdBackDateEntries.MyCanEditCol += GrdBackDateEntries_MyCanEditCol;
        }

        /// <summary>
        /// Page-level handlers: Escape is caught at the preview stage, and focus leaving
        /// TxtDateBasis is redirected.
        /// </summary>
        private void wireEvents()
        {
            PreviewKeyDown += configUserBackDate_PreviewKeyDown;
            TxtDateBasis.PreviewLostKeyboardFocus += TxtDateBasis_PreviewLostKeyboardFocus;
        }

        /// <summary>
        /// When focus moves from TxtDateBasis into TxtDefaultDays, it is sent into the
        /// BusyGrid's inner DataGrid instead.
        ///
        /// Focus is set at the Input dispatcher priority so that it is applied after
        /// all preceding handlers of the current input pass have completed.
        /// </summary>
        private void TxtDateBasis_PreviewLostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            // Only intercept when the new focus lies inside TxtDefaultDays
            bool focusLeavingForm = isFocusInside(e.NewFocus as DependencyObject, TxtDefaultDays);
            if (!focusLeavingForm)
            {
                return;
            }
            // Marking the event handled cancels the move into TxtDefaultDays. The grid is focused
            // in a later dispatcher pass, not inside this focus-change handler.
            e.Handled = true;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Focus goes to the first DataGrid inside the BusyGrid's visual tree; if none
                // exists yet, the BusyGrid itself is focused instead.
                DataGrid innerDataGrid = findInnerDataGrid(grdBackDateEntries);
                if (innerDataGrid != null)
                {
                    System.Windows.Input.Keyboard.Focus(innerDataGrid);
                }
                else
                {
                    grdBackDateEntries.Focus();
                    System.Windows.Input.Keyboard.Focus(grdBackDateEntries);
                }
            }), DispatcherPriority.Input);
        }

        /// <summary>
        /// Recursively search the visual tree for the first DataGrid control.
        /// </summary>
        private static DataGrid findInnerDataGrid(DependencyObject root)
        {
            // Depth-first and pre-order: each child is tested before its own subtree, and children
            // are visited in index order. Returns null for a null root, or for a tree with no
            // visual children yet.
            if (root == null)
            {
                return null;
            }
            int childCount = VisualTreeHelper.GetChildrenCount(root);
            for (int i = 0; i < childCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(root, i);
                if (child is DataGrid dataGrid)
                {
                    return dataGrid;
                }
                DataGrid nested = findInnerDataGrid(child);
                if (nested != null)
                {
                    return nested;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns true when descendant is ancestor itself or lies inside it in the visual tree.
        /// </summary>
        private static bool isFocusInside(DependencyObject descendant, DependencyObject ancestor)
        {
            if (descendant == null || ancestor == null)
            {
                return false;
            }
            // Climbs parents with VisualTreeHelper.GetParent until it meets ancestor or passes the
            // root, where GetParent returns null. For example, a text box inside TxtDefaultDays's
            // template reaches TxtDefaultDays after a few steps.
            DependencyObject current = descendant;
            while (current != null)
            {
                if (current == ancestor)
                {
                    return true;
                }
                current = VisualTreeHelper.GetParent(current);
            }
            return false;
        }

        /// <summary>
        /// Handled at the preview stage, so Escape closes the page before any child control sees
        /// the key.
        /// </summary>
        private void configUserBackDate_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                closeForm();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Forwards every cell edit to the view model as the row, the grid column and the new text.
        /// Column indexes are grid indexes, with 0 the number column.
        /// </summary>
        private void GrdBackDateEntries_MyGridTextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            if (viewModel == null)
            {
                return;
            }
            viewModel.updateEntryFromGrid(e.p_Row, e.p_Col, e.p_Contents);
        }

        /// <summary>
        /// Only finishing the Voucher Type cell (grid column 1) does anything. The text now in that
        /// row's cell is used to refill the shared Voucher Series drop-down.
        /// </summary>
        private void GrdBackDateEntries_MyColEntryDone(object sender, BusyGrid.MyColEntryDoneEventArgs e)
        {
            int rowIndex = e.p_Row;
            if (e.p_Col == 1)
            {
                string selectedVoucherType = grdBackDateEntries.GetGridText(rowIndex, 1);
                updateVoucherSeriesListBox(selectedVoucherType);
            }
        }

        private void GrdBackDateEntries_KeyPress(object sender, BusyGrid.KeyPressEventArgs e)
        {
        }

        private void GrdBackDateEntries_KeyDown(object sender, BusyGrid.KeyDownEventArgs e)
        {
        }

        private void GrdBackDateEntries_ValidateRow(object sender, BusyGrid.ValidateRowEventArgs e)
        {
        }

        private void GrdBackDateEntries_ValidateCol(object sender, BusyGrid.ValidateColEventArgs e)
        {
        }

        private void GrdBackDateEntries_MyGotFocus(object sender, EventArgs e)
        {
        }

        private void GrdBackDateEntries_MyLostFocus(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Keeps the view model in step with the grid by clearing the view model row at the deleted
        /// row's index.
        /// </summary>
        private void GrdBackDateEntries_MyRowDeleted(object sender, BusyGrid.MyRowDeletedEventArgs e)
        {
            if (viewModel != null)
            {
                viewModel.clearRow(e.RowNo);
            }
        }

        private void GrdBackDateEntries_MyRowChanged(object sender, BusyGrid.MyRowChangedEventArgs e)
        {
        }

        private void GrdBackDateEntries_RowColChange(object sender, BusyGrid.RowColChangeEventArgs e)
        {
        }

        private void GrdBackDateEntries_MyCanDeleteRow(object sender, BusyGrid.MyCanDeleteRowEventArgs e)
        {
        }

        private void GrdBackDateEntries_MyCanInsertRow(object sender, BusyGrid.MyCanInsertRowEventArgs e)
        {
        }

        private void GrdBackDateEntries_MyCanEditCol(object sender, BusyGrid.MyCanEditColEventArgs e)
        {
        }

        /// <summary>
        /// Resetting SelectedIndex before the click lands means that clicking the item already
        /// selected still makes a fresh selection.
        /// </summary>
        private void GridListBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is ListBox listBox)
            {
                listBox.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Reads BusyGrid's non-public _listBoxes field by reflection and returns the entry at
        /// columnIndex. Returns null when the field is absent, is not a List&lt;ListBox&gt;, or has
        /// too few entries, or when any exception is thrown; callers check for null.
        /// </summary>
        private ListBox getGridListBox(int columnIndex)
        {
            try
            {
                var fieldInfo = typeof(BusyGrid).GetField("_listBoxes", BindingFlags.NonPublic | BindingFlags.Instance);
                if (fieldInfo != null)
                {
                    var listBoxes = fieldInfo.GetValue(grdBackDateEntries) as List<ListBox>;
                    if (listBoxes != null && columnIndex < listBoxes.Count)
                    {
                        return listBoxes[columnIndex];
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the series list from getVoucherSeriesForVoucherType, dropping blank or
        /// whitespace-only names. Items is edited directly, which WPF only allows while the list
        /// box has no ItemsSource.
        /// </summary>
        private void updateVoucherSeriesListBox(string voucherType)
        {
            if (_voucherSeriesListBox == null || viewModel == null)
            {
                return;
            }
            List<string> seriesOptions = viewModel.getVoucherSeriesForVoucherType(voucherType);
            _voucherSeriesListBox.Items.Clear();
            foreach (string series in seriesOptions)
            {
                if (!string.IsNullOrWhiteSpace(series))
                {
                    _voucherSeriesListBox.Items.Add(series);
                }
            }
        }

        /// <summary>
        /// The header inputs are set before the early return, so they are filled even when there
        /// are no saved rows.
        /// </summary>
        private void loadExistingDataToUI(List<UserBackDateDTO> existingData)
        {
            TxtDateBasis.Text = viewModel.SelectedDateBasis ?? "";
            TxtDefaultDays.Text = viewModel.SelectedDefaultDays ?? "";
            if (existingData == null || existingData.Count == 0)
            {
                return;
            }
            // Rows are placed by ascending orderOfEntity. The entry with the lowest value goes to
            // grid row 0, the next to row 1, and so on, no matter what order the caller passed.
            existingData = existingData.OrderBy(x => x.orderOfEntity).ToList();
            for (int i = 0; i < existingData.Count; i++)
            {
                UserBackDateDTO dto = existingData[i];
                // Converts the voucher type code to its display name; an empty name leaves the
                // cell untouched.
                string voucherTypeText = CommonFnc.vchType2FullName(dto.vchtype, 0);
                string seriesCodeStr = "All Series";
                // Series code 1 is shown as All Series. Any other code is looked up as a name, and
                // a name longer than two characters loses its first two, so ABSales shows as
                // Sales. A failed lookup gives an empty string, and the series cell is then left
                // untouched.
                if (dto.vchSeriesCode != 1)
                {
                    seriesCodeStr = MasterHelper.masterCode2NameIfExist(dto.vchSeriesCode) ?? "";
                    if (seriesCodeStr.Length > 2)
                    {
                        seriesCodeStr = seriesCodeStr.Substring(2);
                    }
                }
                if (!string.IsNullOrEmpty(voucherTypeText))
                {
                    grdBackDateEntries.SetGridText(i, 1, voucherTypeText);
                }
                if (!string.IsNullOrEmpty(seriesCodeStr))
                {
                    grdBackDateEntries.SetGridText(i, 2, seriesCodeStr);
                }
                // The days cell is written for every entry, including 0.
                grdBackDateEntries.SetGridText(i, 3, dto.maxBackDateDays.ToString());
            }
        }

        /// <summary>
        /// Goes back in the navigation journal when the page is hosted with history; otherwise it
        /// closes the window holding the page, and does nothing if there is none.
        /// </summary>
        private void closeForm()
        {
            System.Windows.Navigation.NavigationService navService = System.Windows.Navigation.NavigationService.GetNavigationService(this);
            if (navService != null && navService.CanGoBack)
            {
                navService.GoBack();
            }
            else
            {
                Window parentWindow = Window.GetWindow(this);
                parentWindow?.Close();
            }
        }
    }
}
