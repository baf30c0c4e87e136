// The rest of the stock journal page beside its FrmStockJournalVch.xaml.cs and the
// committed generated part (FrmStockJournalVch.g.cs): the constructors the menus, the voucher listing, the
// duplicate-voucher helper and the cloud import call, the view model field, the previous-year view flag, the
// pages the after-save steps open and the small helpers FrmStockJournalVch.xaml.cs calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using Controller.DTOs;
using Presentation.Controls;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class frmStockJournalVch
    {
        private readonly frmStockJournalVchViewModel vm;
        private readonly bool _isPrevFyView;

        public frmStockJournalVch() : this(1, 0)
        {
        }

        /// <param name="inputMode">1 add, 2 modify (as the voucher listing passes it).</param>
        public frmStockJournalVch(int inputMode, long vchCode = 0, bool isPrevFyView = false, int prevFyYear = 0)
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);
            _isPrevFyView = isPrevFyView;
            vm = new frmStockJournalVchViewModel(inputMode, vchCode, isPrevFyView, prevFyYear);
            DataContext = vm;
            initItemGrids();
            // A voucher opened to be modified or viewed: its lines are drawn in the grids (RequestRefreshItemGrid).
            if (inputMode == 2 && vchCode > 0) vm.loadVars();
            vm.RequestClose += (s, e) =>
            {
                if (Presentation.Services.NavigationService.Instance.CanGoBack)
                    Presentation.Services.NavigationService.Instance.GoBack();
            };
            // The checks at saving: the header's (series, date in the year, frozen dates, back-date rights,
            // voucher number and its numbering limit), then the series' refusal of zero quantities,
            // prices or amounts on either side.
            // The cells being typed are taken first (F2 saves from inside one); one its column refuses stops the save.
            vm.ProcessAtVchSavingHandler = () =>
            {
                BusyGridItemsGen.ForceCommitCurrentEditor();
                BusyGridItemsCon.ForceCommitCurrentEditor();
                return BusyGridItemsGen.GetActiveEditorText() == null && BusyGridItemsCon.GetActiveEditorText() == null && vm.checkHeaderEntries();
            };
            vm.BeforeSave += (s, e) => e.Cancel = !(vm.disAllowZeroQtyAmtChecks(vm.ItemsGenerated, false, vm.m_udtVchConfig)
                && vm.disAllowZeroQtyAmtChecks(vm.ItemsConsumed, true, vm.m_udtVchConfig));
            // Saved and cleared for the next voucher: the entry starts again at the series.
            vm.RequestFormOpenFocus += (s, e) => Dispatcher.BeginInvoke(new Action(() => TxtSeriesName.Focus()), System.Windows.Threading.DispatcherPriority.Input);
            // After a save (afterSaveActions): each document format on the print options page, the voucher's item
            // barcodes, a new barcode format or the Google Drive upload, then the view model's continuation once
            // the user is back here.
            vm.AfterSaveActionRequested += (step, savedVchCode, index, next) =>
            {
                switch (step)
                {
                    case frmStockJournalVchViewModel.AfterSaveActionType.PrintDoc:
                        VoucherOutputPages.openPrintOptions(vm.VchType, savedVchCode, 0, false, index + 1, isPrevFyView ? prevFyYear : 0, next);
                        break;
                    case frmStockJournalVchViewModel.AfterSaveActionType.PrintItemBarcode:
                        VoucherOutputPages.open(new Barcode_Printing.FrmBCGrid((int)savedVchCode), next);
                        break;
                    case frmStockJournalVchViewModel.AfterSaveActionType.CreateBarcodeFormat:
                        VoucherOutputPages.open(new FrmZALSAZOFormat(true), next);
                        break;
                    case frmStockJournalVchViewModel.AfterSaveActionType.UploadToGoogleDrive:
                        VoucherOutputPages.uploadToGoogleDrive(vm.VchType, savedVchCode, (int)vm.VchSeriesCode, vm.VchNumber, vm.m_udtVchConfig?.DocFormatName);
                        next?.Invoke();
                        break;
                }
            };
        }

        /// <summary>
        /// A previous-year voucher is only viewed, and a click on the top bar or window buttons leaves the
        /// page: in both cases a field's validation is skipped and the entry accepted.
        /// </summary>
        private bool skipValidationForPrevFyView(ValidateEntryEventArgs e)
        {
            if (!_isPrevFyView && !isNavigationBypass()) return false;
            e.IsValid = true;
            return true;
        }

        /// <summary>The voucher date as entered (dd-MM-yyyy first), else the selected date, else today.</summary>
        private DateTime parseVchDate()
        {
            string text = vm?.VchDate;
            if (!string.IsNullOrWhiteSpace(text))
            {
                if (DateTime.TryParseExact(text, "dd-MM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime d)
                    || DateTime.TryParse(text, out d))
                    return d;
            }
            return vm?.SelectedDate ?? DateTime.Today;
        }

        /// <summary>
        /// Shows the prices the view model worked out for the warehouse (vm.updateItemsPricesFromMC) in the
        /// rows of the given side's grid: each row takes its item line's price and amount; row -1 means
        /// every row.
        /// </summary>
        private void updateItemsPricesFromMC(BusyGrid grid, List<ItemDetail> items, int row)
        {
            if (vm == null || items == null) return;
            var rows = grid == BusyGridItemsCon ? vm.ItemsConsumed : vm.ItemsGenerated;
            if (rows == null) return;
            int from = row < 0 ? 0 : row;
            int to = row < 0 ? Math.Min(items.Count, rows.Count) - 1 : row;
            for (int i = from; i <= to && i < items.Count && i < rows.Count; i++)
            {
                if (items[i] == null || rows[i] == null) continue;
                rows[i].Price = items[i].Price;
                rows[i].Amount = items[i].Amt;
            }
        }

        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            vm?.ClosePopup();
        }
    }
}
