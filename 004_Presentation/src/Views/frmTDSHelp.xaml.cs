/*
 * Code-behind for a WPF page that shows a TDS help view: two account-name lookup boxes, a
 * calculate toggle, and a 99-row grid of voucher rows with expense, TDS, surcharge and cess
 * amounts. The constructor builds a frmTDSHelpViewModel for the given mode, sets it as
 * DataContext, and subscribes to its RequestClose event and its VoucherRows changes. On Loaded the
 * grid columns are built, rows are copied in from the view model, and focus moves to a field
 * picked by view model flags. Escape and F2 go to the view model's Quit and Ok commands, but
 * Escape first closes any open account popup.
 */
#nullable disable
using Controller;
using Constants = Controller.Constants;
using Presentation.Data;
using Presentation.Services;
using Presentation.ViewModels;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;
using Controller.Constants;


namespace Presentation.Views
{
    public partial class frmTDSHelp : Page
    {
        // ── ViewModel ────────────────────────────────────────────────────────
        public frmTDSHelpViewModel vm { get; set; }

        /// <summary>
        /// When true, RequestClose from the view model does nothing here, so the page does not
        /// navigate back.
        /// </summary>
        public bool IsHostedAsPopup { get; set; }

        /// <summary>
        /// Without a mode argument the page opens in Journal mode.
        /// </summary>
        public frmTDSHelp() : this(TDSHelpMode.Journal) { }

        public frmTDSHelp(TDSHelpMode mode)
        {
            InitializeComponent();

            ThemeManager.Attach(this);
            ThemeManager.Attach(PopupTDSAccountNameTopCard);
            ThemeManager.Attach(LstTDSAccountNameTop);
            ThemeManager.Attach(PopupTDSAccountNameMidCard);
            ThemeManager.Attach(LstTDSAccountNameMid);

            // ── 1. Create ViewModel ──────────────────────────────────────────
            vm = new frmTDSHelpViewModel(mode);
            // Setting DataContext right after creation lets the XAML bindings resolve against this
            // view model.
            DataContext = vm;

            // ── 2. Wire ViewModel → View ─────────────────────────────────────
            vm.RequestClose += (s, e) =>
            {
                if (IsHostedAsPopup) return;
                Presentation.Services.NavigationService.Instance.GoBack();
            };

            // The handler ignores these changes until the page is loaded.
            vm.VoucherRows.CollectionChanged += VoucherRows_CollectionChanged;

            // ── 3. Wire View events ──────────────────────────────────────────
            this.Loaded += page_Loaded;
            this.PreviewKeyDown += page_PreviewKeyDown;
            // Runs last in the constructor because it reads vm.Mode and vm.TDSAccountList, so the
            // view model must exist first.
            initializeControls();
            
        }
        // ── VM → grid refresh ─────────────────────────────────────────────────
        // Rebuild grid whenever VM rows change
        private void VoucherRows_CollectionChanged(object sender,
            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // The grid gets its rows and columns only in page_Loaded, so changes before then are
            // skipped; page_Loaded fills the grid itself afterwards.
            if (IsLoaded)
                loadDataToGrid();
        }

        // ── One-time UI setup ─────────────────────────────────────────────────
        private void initializeControls()
        {
            // TDS account name (top)
            LstTDSAccountNameTop.Visibility = Visibility.Visible;
            TxtTDSAccountNameTop.BoxType = 4;
            TxtTDSAccountNameTop.MasterType = MasterConstants.ACC_MAST;
            TxtTDSAccountNameTop.MaxChar = 50;
            TxtTDSAccountNameTop.MaxElmt = 5;
            LstTDSAccountNameTop.ItemsSource = vm.TDSAccountList;
            // Both lookup boxes use vm.TDSAccountList as their source, each through its own list
            // box.
            TxtTDSAccountNameTop.UpdateListBox(LstTDSAccountNameTop);
            TxtTDSAccountNameTop.ShowListAtStartup = false;

            // TDS account name (middle)
            LstTDSAccountNameMid.Visibility = Visibility.Visible;
            TxtTDSAccountNameMid.BoxType = 4;
            // Only the middle box's master type depends on mode: 9 in Purchase mode and 2 in every
            // other mode.
            TxtTDSAccountNameMid.MasterType = vm.Mode == TDSHelpMode.Purchase
                                ? 9
                                : 2;
            TxtTDSAccountNameMid.MaxChar = 50;
            TxtTDSAccountNameMid.MaxElmt = 5;
            LstTDSAccountNameMid.ItemsSource = vm.TDSAccountList;
            TxtTDSAccountNameMid.UpdateListBox(LstTDSAccountNameMid);
            TxtTDSAccountNameMid.ShowListAtStartup = false;

            // Dynamic label text
            string label = Constants.CompSettings.TDSCaption;
            // The caption is used as is here, while the grid header in initializeGrid falls back
            // to "TDS" when the caption is empty.
            LblCalculateTDS.Text = "Calculate " + label + " for Current Voucher ?";
        }

        // ── Page Loaded ───────────────────────────────────────────────────────
        private void page_Loaded(object sender, RoutedEventArgs e)
        {
            MasterFormHelper.AddAccountFormMode = 0;
            MasterFormHelper.IsPurchaseVoucher = false;
            // The grid must be built before loadDataToGrid writes into its cells.
            initializeGrid();
            loadDataToGrid();

            // Grid row deletions are passed to the view model by row number.
            GrdTDSHelp.MyRowDeleted += (s, ev) => vm?.onGridRowDeleted(ev.RowNo);

            //  Set initial focus after the page is fully loaded.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new Action(() => {
                // Queued at Input priority so focus is set after the page finishes loading. The
                // order is: the top account box if the view model places the account field at the
                // top, then the toggle if it is visible, otherwise the middle account box.
                if (vm.IsAccountFieldAtTop)
                    TxtTDSAccountNameTop.Focus();
                else if (vm.IsCalculateToggleVisible)
                    TglCalculateTDS.Focus();
                else
                    TxtTDSAccountNameMid.Focus();
            }));
        }
        // ── Build (dynamic columns) ────────────────────────────
        private const int MAX_GRID_TOTAL_ROW = 99;
        /// <summary>
        /// Builds 99 rows and nine column definitions. GetRange drops the "#" definition and passes
        /// the other eight, and column 0 gets its header and width set directly. When SHE cess is
        /// off, the two cess columns get width 0, which hides them but keeps their indices at 7 and
        /// 8.
        /// </summary>
        private void initializeGrid()
        {
            GrdTDSHelp.FixedCols = 1;
            GrdTDSHelp.GridWidth = 1150;
            GrdTDSHelp.GridHeight = 280;

            bool enableSHE = Constants.CompSettings.TDSEnableSHECess;
            string tdsHeader = string.IsNullOrEmpty(Constants.CompSettings.TDSCaption)
                                   ? "TDS" : Constants.CompSettings.TDSCaption;

            var allCols = new List<GridColDef>
            {
                new GridColDef { Name = "#",              Width = 50  },
                new GridColDef { Name = "Vch.  No.",      Width = 180, BoxType = 0, HasList = false },
                new GridColDef { Name = "Exp.  Date",     Width = 110, BoxType = 2, HasList = false },
                new GridColDef { Name = "Vch.  Type",     Width = 110, BoxType = 0, HasList = false },
                new GridColDef { Name = "Exp.  Amt",      Width = 120, BoxType = 1, HasList = false },
                new GridColDef { Name = tdsHeader + "   Amt.",Width = 110, BoxType = 1, HasList = false },
                new GridColDef { Name = "Surc.  Amt.",    Width = 110, BoxType = 1, HasList = false },
                new GridColDef { Name = "E.Cess Amt",     Width = enableSHE ? 110 : 0, BoxType = 1, HasList = false },
                new GridColDef { Name = "SHECess Amt",    Width = enableSHE ? 120 : 0, BoxType = 1, HasList = false },
            };

            GrdTDSHelp.AddRows(MAX_GRID_TOTAL_ROW);
            GrdTDSHelp.LoadColumns(allCols.GetRange(1, allCols.Count - 1));
            GrdTDSHelp.SetColumnHeader(0, "#");
            GrdTDSHelp.SetColumnWidth(0, 50);

            // Pre-fill sr-nos for all rows
            for (int i = 0; i < MAX_GRID_TOTAL_ROW; i++)
                GrdTDSHelp.SetGridText(i, 0, (i + 1).ToString());
        }

        // ── Populate grid from ViewModel ──────────────────────────────────────
        private void loadDataToGrid()
        {
            // Guards against the VoucherRows handler firing without a view model.
            if (vm == null) return;

            // Clear all value cells first
            for (int row = 0; row < MAX_GRID_TOTAL_ROW; row++)
                for (int col = 1; col <= 8; col++)
                    GrdTDSHelp.SetGridText(row, col, "");

            // Columns 1 to 8 were cleared above, but column 0 keeps its serial numbers. Rows past
            // index 98 are not shown.
            for (int r = 0; r < vm.VoucherRows.Count && r < MAX_GRID_TOTAL_ROW; r++)
            {
                var row = vm.VoucherRows[r];

                // A positive SrNo is shown as is. Otherwise the position is shown, so row index 2
                // with SrNo 0 displays "3".
                GrdTDSHelp.SetGridText(r, 0, row.SrNo > 0 ? row.SrNo.ToString() : (r + 1).ToString());
                GrdTDSHelp.SetGridText(r, 1, row.VchNo ?? "");
                GrdTDSHelp.SetGridText(r, 2, row.ExpDate ?? "");
                GrdTDSHelp.SetGridText(r, 3, row.VchType ?? "");
                GrdTDSHelp.SetGridText(r, 4, formatAmt(row.ExpAmt));
                GrdTDSHelp.SetGridText(r, 5, formatAmt(row.TDSAmt));
                GrdTDSHelp.SetGridText(r, 6, formatAmt(row.SurcAmt));

                // When cess is disabled, columns 7 and 8 stay blank from the clearing pass.
                if (Constants.CompSettings.TDSEnableSHECess)
                {
                    GrdTDSHelp.SetGridText(r, 7, formatAmt(row.CessAmt));
                    GrdTDSHelp.SetGridText(r, 8, formatAmt(row.SHECessAmt));
                }
            }
        }

        /// <summary>
        /// Zero shows as an empty cell. Other values use the "N" format with CurDecimal decimals,
        /// and a negative setting is clamped to 0. For example, 1234.5 with CurDecimal 2 gives
        /// "1,234.50" under a culture that groups with commas, since the current culture applies.
        /// </summary>
        private static string formatAmt(double amt)
        {
            if (amt == 0) return "";
            return amt.ToString("N" + Math.Max(0, Constants.CompSettings.CurDecimal).ToString());
        }

        // ── TDS account name controls ────────────────────────────────────────
        private void TxtTDSAccountNameTop_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtTDSAccountNameTop_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtTDSAccountNameMid_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtTDSAccountNameMid_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtTDSAccountNameTop_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter opens the account list when its popup is closed and is then marked handled so
            // it goes no further. When the popup is already open, Enter is not handled here.
            if (e.Key == Key.Return && PopupTDSAccountNameTop != null && !PopupTDSAccountNameTop.IsOpen)
            {
                TxtTDSAccountNameTop.ShowList(false);
                e.Handled = true;   // stop the event
            }
        }
        private void TxtTDSAccountNameMid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Works the same way as the top box, but for the middle box and its popup.
            if (e.Key == Key.Return && PopupTDSAccountNameMid != null && !PopupTDSAccountNameMid.IsOpen)
            {
                TxtTDSAccountNameMid.ShowList(false);
                e.Handled = true;   // stop the event
            }
        }
        private bool _isClosing = false;   //  prevent double-close
        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // This is the page's tunneling handler, so it runs before the text boxes' own
            // PreviewKeyDown handlers. Each Escape press closes at most one open popup, top first.
            // Only when neither popup is open does it run QuitCommand.
            if (e.Key == Key.Escape)
            {
                // First: Escape closes a popup if it is open — do NOT quit page
                if (PopupTDSAccountNameTop != null && PopupTDSAccountNameTop.IsOpen)
                {
                    PopupTDSAccountNameTop.IsOpen = false;
                    e.Handled = true;
                    return;
                }
                if (PopupTDSAccountNameMid != null && PopupTDSAccountNameMid.IsOpen)
                {
                    PopupTDSAccountNameMid.IsOpen = false;
                    e.Handled = true;
                    return;
                }
                _isClosing = true;

                // Escape is marked handled even when QuitCommand cannot run, so it never passes to
                // child controls.
                if (vm?.QuitCommand?.CanExecute(null) == true)
                    vm.QuitCommand.Execute(null);
                e.Handled = true;
                return;
            }

            else if (e.Key == Key.F2)
            {
                // F2 runs OkCommand only if CanExecute allows it, and is handled either way. All
                // other keys pass through untouched.
                if (vm?.OkCommand?.CanExecute(null) == true)
                    vm.OkCommand.Execute(null);
                e.Handled = true;
                return;
            }
        }
    }
}
