/*
 * A WPF page with a fixed seven-row document grid and three toggle buttons. The toggles control
 * whether a date range panel is shown and whether the main button reads Search or Download. The
 * constructor creates the view model and makes it the DataContext; the rest of the setup waits for
 * Loaded, which configures the date boxes, lays out the grid and then attaches the toggle and grid
 * handlers. Text typed into a grid cell is copied, by column number, into the matching item of the
 * view model's GSTDocuments collection. Double-clicking a filled description cell shows a message
 * naming that description.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Presentation.Controls;
using Presentation.Data;
using Presentation.ViewModels;
using Presentation.Views;

namespace Presentation.Views
{
    public partial class FrmGSTAutomationUtilities : Page
    {
        /// <summary>
        /// Created once in the constructor and never replaced; the text-change and double-click
        /// handlers both read GSTDocuments through it.
        /// </summary>
        private FrmGSTAutomationUtilitiesViewModel vm;

        public FrmGSTAutomationUtilities()
        {
            InitializeComponent();
            vm = new FrmGSTAutomationUtilitiesViewModel();
            DataContext = vm;

            // Setup runs on Loaded rather than here, so the named controls used below are reached
            // only once the page has loaded.
            Loaded += new RoutedEventHandler(frmGSTAutomationUtilities_Loaded);
        }

        private void frmGSTAutomationUtilities_Loaded(object sender, RoutedEventArgs e)
        {
            // Columns and row numbers are written before any grid handler is attached further down
            // in this method.
            InitializeControls();
            SetupGSTDocumentsGrid();
            
            // Wire up toggle button events
            TglNotices.Checked += new RoutedEventHandler(tglNoticesOrders_Changed);
            TglNotices.Unchecked += new RoutedEventHandler(tglNoticesOrders_Changed);
            TglOrders.Checked += new RoutedEventHandler(tglNoticesOrders_Changed);
            TglOrders.Unchecked += new RoutedEventHandler(tglNoticesOrders_Changed);
            TglRegistrationCertificate.Checked += new RoutedEventHandler(tglRegistrationCertificate_Changed);
            TglRegistrationCertificate.Unchecked += new RoutedEventHandler(tglRegistrationCertificate_Changed);
            
            // Initialize date range and button text visibility
            UpdateDateRangeVisibility();
            // Together with the call above, this makes the panel and button text match the toggle
            // states the page loads with, because Checked and Unchecked only fire on later
            // changes.
            UpdateSearchButtonText();
            
            // Wire up grid events
            GrdGSTDocuments.MyGridTextChanged += new EventHandler<BusyGrid.MyGridTextChangedEventArgs>(grdGSTDocuments_MyGridTextChanged);
            // Only the text-change, double-click, delete, insert and edit-column hooks contain
            // logic; the other handlers wired here are empty.
            GrdGSTDocuments.MyColEntryDone += new EventHandler<BusyGrid.MyColEntryDoneEventArgs>(grdGSTDocuments_MyColEntryDone);
            GrdGSTDocuments.KeyPress += new EventHandler<BusyGrid.KeyPressEventArgs>(grdGSTDocuments_KeyPress);
            GrdGSTDocuments.KeyDown += new EventHandler<BusyGrid.KeyDownEventArgs>(grdGSTDocuments_KeyDown);
            GrdGSTDocuments.ValidateRow += new EventHandler<BusyGrid.ValidateRowEventArgs>(grdGSTDocuments_ValidateRow);
            GrdGSTDocuments.ValidateCol += new EventHandler<BusyGrid.ValidateColEventArgs>(grdGSTDocuments_ValidateCol);
            GrdGSTDocuments.MyGotFocus += new EventHandler(grdGSTDocuments_MyGotFocus);
            GrdGSTDocuments.MyLostFocus += new EventHandler(grdGSTDocuments_MyLostFocus);
            GrdGSTDocuments.MyRowDeleted += new EventHandler<BusyGrid.MyRowDeletedEventArgs>(grdGSTDocuments_MyRowDeleted);
            GrdGSTDocuments.MyRowChanged += new EventHandler<BusyGrid.MyRowChangedEventArgs>(grdGSTDocuments_MyRowChanged);
            GrdGSTDocuments.RowColChange += new EventHandler<BusyGrid.RowColChangeEventArgs>(grdGSTDocuments_RowColChange);
            GrdGSTDocuments.MyCanDeleteRow += new EventHandler<BusyGrid.MyCanDeleteRowEventArgs>(grdGSTDocuments_MyCanDeleteRow);
            GrdGSTDocuments.MyCanInsertRow += new EventHandler<BusyGrid.MyCanInsertRowEventArgs>(grdGSTDocuments_MyCanInsertRow);
            GrdGSTDocuments.MyCanEditCol += new EventHandler<BusyGrid.MyCanEditColEventArgs>(grdGSTDocuments_MyCanEditCol);
            GrdGSTDocuments.MouseDoubleClick += new MouseButtonEventHandler(grdGSTDocuments_MouseDoubleClick);
        }

        private void InitializeControls()
        {
            // BoxType 2 with ten characters matches the two date columns in the grid definition
            // below.
            TxtFromDate.BoxType = 2;
            TxtFromDate.MaxChar = 10;
            TxtFromDate.Hint = "dd/mm/yyyy";
            TxtFromDate.Text = "";

            TxtToDate.BoxType = 2;
            TxtToDate.MaxChar = 10;
            TxtToDate.Hint = "dd/mm/yyyy";
            TxtToDate.Text = "";
        }

        private void SetupGSTDocumentsGrid()
        {
            GrdGSTDocuments.FixedCols = 1;
            GrdGSTDocuments.GridWidth = 1150;
            GrdGSTDocuments.GridHeight = 250;

            // The list holds eight definitions, but GetRange(1, Count - 1) passes only the seven
            // data columns. The "#" entry's header and width are applied to column 0 by hand. Data
            // columns 1 to 7 follow this order, which is the numbering the text-change switch
            // relies on.
            var coldef = new System.Collections.Generic.List<GridColDef>
            {
                new GridColDef { Name = "#", Width = 50 },
                new GridColDef { Name = "Notice/Demand Order Id", Width = 180, EditorType = "QuaraNex", Hint = "", HasList = false, BoxType = 0, MaxChar = 50 },
                new GridColDef { Name = "Issued By", Width = 120, EditorType = "QuaraNex", Hint = "", HasList = false, BoxType = 0, MaxChar = 50 },
                new GridColDef { Name = "Type", Width = 100, EditorType = "QuaraNex", Hint = "", HasList = false, BoxType = 0, MaxChar = 30 },
                new GridColDef { Name = "Notice/Order Description", Width = 250, EditorType = "QuaraNex", Hint = "(Double click to download)", HasList = false, BoxType = 0, MaxChar = 200 },
                new GridColDef { Name = "Date of Issuance", Width = 140, EditorType = "QuaraNex", Hint = "", HasList = false, BoxType = 2, MaxChar = 10 },
                new GridColDef { Name = "Due date", Width = 120, EditorType = "QuaraNex", Hint = "", HasList = false, BoxType = 2, MaxChar = 10 },
                new GridColDef { Name = "Amount of Demand", Width = 150, EditorType = "QuaraNex", Hint = "", HasList = false, BoxType = 1, MaxChar = 16 }
            };

            // The row count of 7 is repeated in the loop below, so both values must change
            // together. Row i gets the label i + 1, giving 1 to 7 in column 0.
            GrdGSTDocuments.AddRows(7);
            GrdGSTDocuments.LoadColumns(coldef.GetRange(1, coldef.Count - 1));
            GrdGSTDocuments.SetColumnHeader(0, "#");
            GrdGSTDocuments.SetColumnWidth(0, 50);
            for (int i = 0; i < 7; i++)
            {
                GrdGSTDocuments.SetGridText(i, 0, (i + 1).ToString());
            }

            // There is one editor per data column, in column order. The fourth carries the same
            // double-click hint as the description column definition.
            var lstEditorDef = new System.Collections.Generic.List<QuaraNex>
            {
                new QuaraNex { Hint = "" },
                new QuaraNex { Hint = "" },
                new QuaraNex { Hint = "" },
                new QuaraNex { Hint = "(Double click to download)" },
                new QuaraNex { Hint = "" },
                new QuaraNex { Hint = "" },
                new QuaraNex { Hint = "" }
            };
            GrdGSTDocuments.AssignEditors(lstEditorDef);
        }

        /// <summary>
        /// Pushes each cell edit into the view model item at the same row index, so grid row 0 maps
        /// to GSTDocuments[0].
        /// </summary>
        private void grdGSTDocuments_MyGridTextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            int p_Row = e.p_Row;
            int p_Col = e.p_Col;
            string p_Contents = e.p_Contents;

            // Rows at or past the collection's length are dropped. For example, with five items,
            // edits in rows 5 and 6 are not stored anywhere.
            if (vm == null || p_Row >= vm.GSTDocuments.Count)
                return;

            var doc = vm.GSTDocuments[p_Row];

            try
            {
                // Column 0, the row number, and any column above 7 match no case and change
                // nothing.
                switch (p_Col)
                {
                    case 1:
                        doc.NoticeDemandOrderId = p_Contents;
                        break;
                    case 2:
                        doc.IssuedBy = p_Contents;
                        break;
                    case 3:
                        doc.Type = p_Contents;
                        break;
                    case 4:
                        doc.NoticeOrderDescription = p_Contents;
                        break;
                    case 5:
                        doc.DateOfIssuance = p_Contents;
                        break;
                    case 6:
                        doc.DueDate = p_Contents;
                        break;
                    case 7:
                        // A failed parse leaves the previous amount in place. "1500" sets 1500,
                        // but "abc" or an emptied cell keeps the old value rather than clearing
                        // it.
                        if (double.TryParse(p_Contents, out double amount))
                            doc.AmountOfDemand = amount;
                        break;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Walks up the visual tree from the clicked element until it reaches a cell, a column
        /// header, the grid itself or the tree's root. Only a cell found this way is acted on.
        /// </summary>
        private void grdGSTDocuments_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Find the cell that was double-clicked
            DependencyObject source = (DependencyObject)e.OriginalSource;
            while (source != null && !(source is DataGridCell) && !(source is DataGridColumnHeader) && source != GrdGSTDocuments)
                source = VisualTreeHelper.GetParent(source);

            if (source is DataGridColumnHeader)
                return;

            DataGridCell cell = source as DataGridCell;
            if (cell != null)
            {
                // Check if it's the Notice/Order Description column (index 4)
                if (cell.Column.DisplayIndex == 4)
                {
                    // Get row data
                    object rowData = cell.DataContext;
                    // rowData is typed as object, so == compares references. A row whose
                    // DataContext is not an item of GSTDocuments gives -1 and is ignored.
                    int rowIndex = vm.GSTDocuments.ToList().FindIndex(d => d == rowData);
                    
                    if (rowIndex >= 0 && rowIndex < vm.GSTDocuments.Count)
                    {
                        var doc = vm.GSTDocuments[rowIndex];
                        // Empty or whitespace-only descriptions produce no message.
                        if (!string.IsNullOrWhiteSpace(doc.NoticeOrderDescription))
                        {
                            MessageBox.Show($"Downloading: {doc.NoticeOrderDescription}", "Download", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                }
            }
        }

        private void grdGSTDocuments_MyColEntryDone(object sender, BusyGrid.MyColEntryDoneEventArgs e)
        {
        }

        private void grdGSTDocuments_KeyPress(object sender, BusyGrid.KeyPressEventArgs e)
        {
        }

        private void grdGSTDocuments_KeyDown(object sender, BusyGrid.KeyDownEventArgs e)
        {
        }

        private void grdGSTDocuments_ValidateRow(object sender, BusyGrid.ValidateRowEventArgs e)
        {
        }

        private void grdGSTDocuments_ValidateCol(object sender, BusyGrid.ValidateColEventArgs e)
        {
        }

        private void grdGSTDocuments_MyGotFocus(object sender, EventArgs e)
        {
        }

        private void grdGSTDocuments_MyLostFocus(object sender, EventArgs e)
        {
        }

        private void grdGSTDocuments_MyRowDeleted(object sender, BusyGrid.MyRowDeletedEventArgs e)
        {
        }

        private void grdGSTDocuments_MyRowChanged(object sender, BusyGrid.MyRowChangedEventArgs e)
        {
        }

        private void grdGSTDocuments_RowColChange(object sender, BusyGrid.RowColChangeEventArgs e)
        {
        }

        /// <summary>
        /// Sets Cancel on every delete request, whatever the row. This fits the fixed seven
        /// numbered rows laid out in setup.
        /// </summary>
        private void grdGSTDocuments_MyCanDeleteRow(object sender, BusyGrid.MyCanDeleteRowEventArgs e)
        {
            e.Cancel = true;
        }

        /// <summary>
        /// Insert requests are cancelled in the same unconditional way as deletes.
        /// </summary>
        private void grdGSTDocuments_MyCanInsertRow(object sender, BusyGrid.MyCanInsertRowEventArgs e)
        {
            e.Cancel = true;
        }

        /// <summary>
        /// Column 0 holds the row labels written during setup, so only it is blocked. Every other
        /// column number is allowed.
        /// </summary>
        private void grdGSTDocuments_MyCanEditCol(object sender, BusyGrid.MyCanEditColEventArgs e)
        {
            // Allow editing all columns except S.No
            if (e.ColNo == 0)
            {
                e.Cancel = true;
            }
            else
            {
                e.Cancel = false;
            }
        }

        /// <summary>
        /// Shared by both the Notices and Orders toggles. The date panel depends on either of them,
        /// and the button text is refreshed as well.
        /// </summary>
        private void tglNoticesOrders_Changed(object sender, RoutedEventArgs e)
        {
            UpdateDateRangeVisibility();
            UpdateSearchButtonText();
        }

        /// <summary>
        /// The date panel does not depend on this toggle, so only the button text is refreshed.
        /// </summary>
        private void tglRegistrationCertificate_Changed(object sender, RoutedEventArgs e)
        {
            UpdateSearchButtonText();
        }

        /// <summary>
        /// Collapsed, unlike Hidden, also releases the panel's layout space. With both toggles off
        /// the panel collapses; with Notices on and Orders off it shows. IsChecked is nullable, so
        /// an indeterminate toggle counts as off.
        /// </summary>
        private void UpdateDateRangeVisibility()
        {
            // Show date range panel only if notices or orders is checked
            bool showDateRange = TglNotices.IsChecked == true || TglOrders.IsChecked == true;
            PnlDateRange.Visibility = showDateRange ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Only the label changes here. An indeterminate certificate toggle counts as off and
        /// leaves the text as "Search".
        /// </summary>
        private void UpdateSearchButtonText()
        {
            // Show "Download" if registration certificate is toggled, otherwise "Search"
            bool showDownload = TglRegistrationCertificate.IsChecked == true;
            BtnSearch.ButtonText = showDownload ? "Download" : "Search";
        }
    }
}
