/*
 * Builds a bulk payment entry page with an amount-basis pick box and a twelve-column payment grid,
 * all backed by a BulkPaymentViewModel. The constructor creates the view model first, because the
 * amount-basis list and the grid text handler both read from it. When the view model raises
 * RequestClose, the page navigates back. Each cell edit in the grid is copied into the matching
 * PaymentRows entry: the grid row number picks the entry and the column number picks the property.
 * Text that does not parse is dropped.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Presentation.Controls;
using Presentation.Data;
using Presentation.ViewModels;
using Controller.Constants;

namespace Presentation.Views
{
    public partial class BulkPaymentPage : Page
    {
        /// <summary>
        /// Created once in the constructor; it is the DataContext and the source for the
        /// amount-basis list and the PaymentRows that grid edits write into.
        /// </summary>
        private BulkPaymentViewModel viewModel;

        public BulkPaymentPage()
        {
            InitializeComponent();

            // Must come before the ItemsSource assignment below, which reads AmountBasisData from
            // it.
            viewModel = new BulkPaymentViewModel();
            this.DataContext = viewModel;
            viewModel.RequestClose += ViewModel_RequestClose;

            LstAmtBasis.Visibility = Visibility.Visible;
            // WPF only allows ItemsSource to be set while Items is empty, so any items from the
            // markup are cleared first.
            LstAmtBasis.Items.Clear();

            TxtAmountBasis.BoxType = 4;
            TxtAmountBasis.MaxChar = 40;
            TxtAmountBasis.MaxElmt = 3;
            // The list gets its source before it is handed to the text box, so UpdateListBox
            // receives a list that already holds the amount-basis data.
            LstAmtBasis.ItemsSource = viewModel.AmountBasisData;
            TxtAmountBasis.UpdateListBox(LstAmtBasis);
            TxtAmountBasis.ShowListAtStartup = true;

            SetupBulkPaymentGrid();

            // MyGridTextChanged is the handler that keeps PaymentRows in step with what is typed
            // into the grid.
            GrdBulkPayment.MyGridTextChanged += GrdBulkPayment_MyGridTextChanged;
            GrdBulkPayment.MyColEntryDone += GrdBulkPayment_MyColEntryDone;
            GrdBulkPayment.KeyPress += GrdBulkPayment_KeyPress;
            GrdBulkPayment.KeyDown += GrdBulkPayment_KeyDown;
            GrdBulkPayment.ValidateRow += GrdBulkPayment_ValidateRow;
            GrdBulkPayment.ValidateCol += GrdBulkPayment_ValidateCol;
            GrdBulkPayment.MyGotFocus += GrdBulkPayment_MyGotFocus;
            GrdBulkPayment.MyLostFocus += GrdBulkPayment_MyLostFocus;
            GrdBulkPayment.MyRowDeleted += GrdBulkPayment_MyRowDeleted;
            GrdBulkPayment.MyRowChanged += GrdBulkPayment_MyRowChanged;
            GrdBulkPayment.RowColChange += GrdBulkPayment_RowColChange;
            GrdBulkPayment.MyCanDeleteRow += GrdBulkPayment_MyCanDeleteRow;
            GrdBulkPayment.MyCanInsertRow += GrdBulkPayment_MyCanInsertRow;
            GrdBulkPayment.MyCanEditCol += GrdBulkPayment_MyCanEditCol;
        }

        private void ViewModel_RequestClose(object sender, EventArgs e)
        {
            // NavigationService is null when the page is not hosted in a navigating container, and
            // GoBack needs a back entry, so in either case a close request does nothing.
            if (NavigationService != null && NavigationService.CanGoBack)
                NavigationService.GoBack();
        }

        /// <summary>
        /// The column list has 12 definitions: S.No plus 11 entry columns. Only the 11 entry
        /// columns go to LoadColumns; column 0 is set up by hand as the serial-number column.
        /// </summary>
        private void SetupBulkPaymentGrid()
        {
            // Column 0 is the single fixed column, and the serial numbers are written into it
            // below.
            GrdBulkPayment.FixedCols = 1;
            GrdBulkPayment.GridWidth = 1400;
            GrdBulkPayment.GridHeight = 200;

            var columns = new System.Collections.Generic.List<GridColDef>
            {
                new GridColDef { Name = "S.No", Width = 50 },
                new GridColDef { Name = "Party", Width = 150, EditorType = "QuaraNex", Hint = "Select Party", HasList = true, BoxType = 5, MaxChar = 40, MasterType = MasterConstants.ACC_MAST, RecType = 103, MaxElmt = 10, ShowAllMasters = false, ShowListAtStartup = true },
                new GridColDef { Name = "Ref. No.", Width = 80, EditorType = "QuaraNex", Hint = "Ref No", HasList = false, BoxType = 0 },
                new GridColDef { Name = "Ref. Date", Width = 90, EditorType = "QuaraNex", Hint = "DD-MM-YYYY", HasList = false, BoxType = 2 },
                new GridColDef { Name = "Due Date", Width = 90, EditorType = "QuaraNex", Hint = "DD-MM-YYYY", HasList = false, BoxType = 2 },
                new GridColDef { Name = "Type", Width = 70, EditorType = "QuaraNex", Hint = "Type", HasList = true, BoxType = 4, ShowListAtStartup = true, FixedListItems = new System.Collections.Generic.List<string> { "Bill", "Advance", "On Account" } },
                new GridColDef { Name = "Pending Amt.", Width = 100, EditorType = "QuaraNex", Hint = "", HasList = false, BoxType = 1 },
                new GridColDef { Name = "Disc. Amt.", Width = 90, EditorType = "QuaraNex", Hint = "", HasList = false, BoxType = 1 },
                new GridColDef { Name = "Balance", Width = 100, EditorType = "QuaraNex", Hint = "", HasList = false, BoxType = 1 },
                new GridColDef { Name = "Paid Amt.", Width = 100, EditorType = "QuaraNex", Hint = "", HasList = false, BoxType = 1 },
                new GridColDef { Name = "Settle", Width = 60, EditorType = "QuaraNex", Hint = "", HasList = true, BoxType = 4, ShowListAtStartup = true, FixedListItems = new System.Collections.Generic.List<string> { "Yes", "No" } },
                new GridColDef { Name = "Narration", Width = 150, EditorType = "QuaraNex", Hint = "Narration", HasList = false, BoxType = 0 }
            };

            GrdBulkPayment.AddRows(10);
            // GetRange(1, 12 - 1) passes the 11 definitions from Party through Narration, so Party
            // lands in grid column 1 and Narration in column 11. These are the indexes the
            // text-changed switch relies on.
            GrdBulkPayment.LoadColumns(columns.GetRange(1, columns.Count - 1));

            GrdBulkPayment.SetColumnHeader(0, "S.No");
            GrdBulkPayment.SetColumnWidth(0, 50);

            // This bound must match AddRows(10): rows 0 to 9 get the labels 1 to 10.
            for (int i = 0; i < 10; i++)
                GrdBulkPayment.SetGridText(i, 0, (i + 1).ToString());

            // One editor per loaded column, in the same order, with hints that repeat the column
            // definitions from Party to Narration.
            var editors = new System.Collections.Generic.List<QuaraNex>
            {
                new QuaraNex { Hint = "Select Party" },
                new QuaraNex { Hint = "Ref No" },
                new QuaraNex { Hint = "DD-MM-YYYY" },
                new QuaraNex { Hint = "DD-MM-YYYY" },
                new QuaraNex { Hint = "Type" },
                new QuaraNex { Hint = "" },
                new QuaraNex { Hint = "" },
                new QuaraNex { Hint = "" },
                new QuaraNex { Hint = "" },
                new QuaraNex { Hint = "" },
                new QuaraNex { Hint = "Narration" }
            };
            GrdBulkPayment.AssignEditors(editors);
        }

        private void TxtAmountBasis_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupAmtBasis.IsOpen = true;
        }

        private void TxtAmountBasis_LostFocus(object sender, RoutedEventArgs e)
        {
            // Closing is queued at Background priority so it runs after focus has settled. If the
            // user clicked into the list, the list then has keyboard focus and the popup stays
            // open.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstAmtBasis.IsKeyboardFocusWithin)
                    PopupAmtBasis.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void GrdBulkPayment_MyGridTextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            int row = e.p_Row;
            int col = e.p_Col;
            string contents = e.p_Contents;

            // Grid rows past the end of PaymentRows have no item to update, so edits there are
            // ignored.
            if (viewModel == null || row >= viewModel.PaymentRows.Count)
                return;

            var item = viewModel.PaymentRows[row];

            try
            {
                // Column numbers follow the order passed to LoadColumns. Column 0, the serial
                // number, has no case, so edits to it are not copied.
                switch (col)
                {
                    case 1: item.Party = contents; break;
                    case 2: item.RefNo = contents; break;
                    case 3:
                        // Parsing uses the current culture. If a date or amount fails to parse,
                        // including an empty cell, the earlier value on the item is kept.
                        if (DateTime.TryParse(contents, out var refDate))
                            item.RefDate = refDate;
                        break;
                    case 4:
                        if (DateTime.TryParse(contents, out var dueDate))
                            item.DueDate = dueDate;
                        break;
                    case 5: item.Type = contents; break;
                    case 6:
                        // Under an en-US culture, "1,250.50" becomes 1250.50, while "abc" or ""
                        // leaves PendingAmount as it was.
                        if (decimal.TryParse(contents, out var pendingAmt))
                            item.PendingAmount = pendingAmt;
                        break;
                    case 7:
                        if (decimal.TryParse(contents, out var discAmt))
                            item.DiscountAmount = discAmt;
                        break;
                    case 8:
                        if (decimal.TryParse(contents, out var balance))
                            item.Balance = balance;
                        break;
                    case 9:
                        if (decimal.TryParse(contents, out var paidAmt))
                            item.PaidAmount = paidAmt;
                        break;
                    case 10: item.Settle = contents; break;
                    case 11: item.Narration = contents; break;
                }
            }
            catch (Exception)
            {
            }
        }

        private void GrdBulkPayment_MyColEntryDone(object sender, BusyGrid.MyColEntryDoneEventArgs e)
        {
        }

        private void GrdBulkPayment_KeyPress(object sender, BusyGrid.KeyPressEventArgs e)
        {
        }

        private void GrdBulkPayment_KeyDown(object sender, BusyGrid.KeyDownEventArgs e)
        {
        }

        private void GrdBulkPayment_ValidateRow(object sender, BusyGrid.ValidateRowEventArgs e)
        {
        }

        private void GrdBulkPayment_ValidateCol(object sender, BusyGrid.ValidateColEventArgs e)
        {
        }

        private void GrdBulkPayment_MyGotFocus(object sender, EventArgs e)
        {
        }

        private void GrdBulkPayment_MyLostFocus(object sender, EventArgs e)
        {
        }

        private void GrdBulkPayment_MyRowDeleted(object sender, BusyGrid.MyRowDeletedEventArgs e)
        {
        }

        private void GrdBulkPayment_MyRowChanged(object sender, BusyGrid.MyRowChangedEventArgs e)
        {
        }

        private void GrdBulkPayment_RowColChange(object sender, BusyGrid.RowColChangeEventArgs e)
        {
        }

        private void GrdBulkPayment_MyCanDeleteRow(object sender, BusyGrid.MyCanDeleteRowEventArgs e)
        {
        }

        private void GrdBulkPayment_MyCanInsertRow(object sender, BusyGrid.MyCanInsertRowEventArgs e)
        {
        }

        private void GrdBulkPayment_MyCanEditCol(object sender, BusyGrid.MyCanEditColEventArgs e)
        {
        }
    }
}
