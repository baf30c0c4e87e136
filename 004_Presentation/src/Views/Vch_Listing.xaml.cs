// Voucher list page, which NavigationService, MainWindowViewModel and FrmDashboard2ViewModel open,
// in its plainest working form around Vch_ListingViewModel.
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Printing.Services;
using Domain.Enums;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Presentation.Views
{
    public partial class Vch_Listing : Page
    {
        public Vch_ListingViewModel ViewModel { get; }

        public Vch_Listing(int vchType, bool isChallanMode = false)
        {
            InitializeComponent();
            ViewModel = new Vch_ListingViewModel(vchType, isChallanMode);
            DataContext = ViewModel;

            // A caller (the dashboard) may have left a date range for the list to open with.
            var saved = Vch_ListingViewModel.GetAndClearSavedDateFilter();
            ViewModel.setInitialDateFilter(saved.from, saved.to, saved.label);

            ViewModel.CreateVoucherRequested += () => openVoucher(1, 0);
            ViewModel.RequestNavigateBack += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
            ViewModel.HighlightVoucherRequested += highlightVoucher;
            ViewModel.FocusFirstRowRequested += focusFirstRow;
            ViewModel.ExportListRequested += exportList;
            // Bulk delete counts its vouchers; a reload creeps over its expected time through the stages it reports.
            var progress = new ListingProgress(Content as Panel);
            ViewModel.StartBulkProgress += progress.StartCount;
            ViewModel.UpdateBulkProgress += progress.Count;
            ViewModel.CompleteProgressRequested += progress.Complete;
            ViewModel.StartListLoadingProgress += progress.StartTimed;
            ViewModel.UpdateListLoadingProgress += progress.Stage;
            ViewModel.CompleteListLoadingProgress += progress.Complete;
            ViewModel.ScrollFetchBusyChanged += busy => Dispatcher.BeginInvoke(new Action(() => Cursor = busy ? Cursors.AppStarting : null));
            // The row actions: print / PDF / e-mail through the voucher's PDF, duplicate, e-way bill and e-invoice.
            ViewModel.PrintRequested += printVoucher;
            ViewModel.DuplicateRequested += (vchCode, vchType) => DuplicateVchHelper.duplicateVch(vchCode, vchType, NavigationService);
            ViewModel.EWayBillRequested += vchCode => openGSTDocs(GSTFormMode.EWay, vchCode);
            ViewModel.EInvoiceRequested += vchCode => openGSTDocs(GSTFormMode.EInvoice, vchCode);
            // The column set follows the view (voucher-wise / item-wise).
            ViewModel.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Vch_ListingViewModel.ColumnHeaders)) buildColumns();
            };
            buildColumns();
            buildActionMenu();
            Loaded += onLoaded;
        }

        private bool _loadedOnce;

        private void onLoaded(object sender, RoutedEventArgs e)
        {
            if (_loadedOnce)
            {
                // Back from a voucher page: reload, so a voucher saved, modified or deleted there shows as it now is
                // (only the stock journal raises the refresh flag).
                Vch_ListingViewModel.CheckAndClearNeedsRefresh();
                ViewModel.refreshData();
                return;
            }
            _loadedOnce = true;
            ViewModel.completeInitialization();
            buildColumns();
            txtSearch.Focus();
        }

        // A check box column (its header checks or clears every row), then one column per visible
        // header of the listing config, bound to the row's Cn property.
        private void buildColumns()
        {
            dgVouchers.Columns.Clear();
            var all = new CheckBox();
            all.SetBinding(CheckBox.IsCheckedProperty, new Binding(nameof(Vch_ListingViewModel.IsAllSelected)) { Source = ViewModel, Mode = BindingMode.OneWay });
            all.Click += (s, e) => ViewModel.selectAllInvoices(all.IsChecked == true);
            dgVouchers.Columns.Add(new DataGridTemplateColumn { Header = all, CellTemplate = (DataTemplate)FindResource("RowCheck") });
            foreach (ReportHeaderDTO h in ViewModel.ColumnHeaders)
            {
                if (string.Equals(h.Visibility, "Collapsed", StringComparison.OrdinalIgnoreCase)
                    || string.IsNullOrEmpty(h.BindingPath)) continue;
                var col = new DataGridTextColumn
                {
                    Header = h.Caption,
                    Binding = new Binding(h.BindingPath),
                    CanUserSort = h.CanUserSort,
                };
                if (h.Width > 0) col.Width = h.Width;
                dgVouchers.Columns.Add(col);
            }
        }

        // The row actions of the config run through MenuActionCommand with (action, row).
        private void buildActionMenu()
        {
            cmActions.Items.Clear();
            foreach (string action in ViewModel.AvailableActions)
            {
                var item = new MenuItem { Header = action };
                item.Click += (s, e) =>
                {
                    if (dgVouchers.SelectedItem is VoucherRowItem row)
                        ViewModel.MenuActionCommand.Execute(Tuple.Create(action, (object)row));
                };
                cmActions.Items.Add(item);
            }
        }

        private void dgVouchers_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (dgVouchers.SelectedItem is VoucherRowItem row) openVoucher(2, row.L1);
        }

        private void dgVouchers_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && dgVouchers.SelectedItem is VoucherRowItem row)
            {
                e.Handled = true;
                openVoucher(2, row.L1);
            }
            else if (e.Key == Key.Escape)
            {
                e.Handled = true;
                Presentation.Services.NavigationService.Instance.GoBack();
            }
        }

        // More rows are fetched when the grid is scrolled to its end.
        private void dgVouchers_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e.VerticalChange > 0 && e.VerticalOffset + e.ViewportHeight >= e.ExtentHeight - 1
                && ViewModel.HasMoreData && !ViewModel.IsLoadingMore)
                ViewModel.loadMoreData();
        }

        private void highlightVoucher(long vchCode)
        {
            foreach (var item in dgVouchers.Items)
            {
                if (item is VoucherRowItem row && row.L1 == vchCode)
                {
                    dgVouchers.SelectedItem = row;
                    dgVouchers.ScrollIntoView(row);
                    return;
                }
            }
        }

        /// <summary>Export: the list's shown columns and rows as a CSV file that Excel opens, where the user saves it.</summary>
        private void exportList()
        {
            var dlg = new Microsoft.Win32.SaveFileDialog { Filter = "CSV for Excel (*.csv)|*.csv", FileName = "Vouchers.csv" };
            if (dlg.ShowDialog() != true) return;
            var heads = new System.Collections.Generic.List<ReportHeaderDTO>();
            foreach (ReportHeaderDTO h in ViewModel.ColumnHeaders)
                if (!string.Equals(h.Visibility, "Collapsed", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(h.BindingPath)) heads.Add(h);
            string csv(object v)
            {
                string t = v is DateTime d ? d.ToString("dd-MM-yyyy") : Convert.ToString(v) ?? "";
                return "\"" + t.Replace("\"", "\"\"") + "\"";
            }
            var sb = new System.Text.StringBuilder();
            sb.AppendLine(string.Join(",", heads.ConvertAll(h => csv(h.Caption))));
            foreach (object row in dgVouchers.Items)
                sb.AppendLine(string.Join(",", heads.ConvertAll(h => csv(row.GetType().GetProperty(h.BindingPath)?.GetValue(row)))));
            System.IO.File.WriteAllText(dlg.FileName, sb.ToString(), System.Text.Encoding.UTF8);
            PopupService.Instance.ShowInfo("Export", "List exported to " + dlg.FileName);
        }

        private void focusFirstRow()
        {
            if (dgVouchers.Items.Count == 0) return;
            dgVouchers.SelectedIndex = 0;
            dgVouchers.ScrollIntoView(dgVouchers.SelectedItem);
            dgVouchers.Focus();
        }

        // The voucher's PDF as the print module writes it (PrintingService); mode 62 sends it by e-mail, Export PDF
        // hands it to the export page (saved where the user picks), Open PDF opens it, otherwise it opens in the print
        // preview, from where it is printed.
        private void printVoucher(RepoptionSection section, int repId, long vchCode, int mode)
        {
            var printing = new PrintingService();
            var config = printing.getHardwareConfig();
            var request = new PrintingRequestDTO
            {
                repId = (short)repId,
                vchRequest = new VchRequestDTO { vchCode = (int)vchCode },
                formatName = "STANDARD",
                outputFilePath = System.IO.Path.Combine(CommonFnc.getTempPdfGenerationPath(), GlobalVars.compCode + "_Vch" + vchCode + ".pdf"),
                printerConfig = config
            };
            bool noFormat = false;
            string err = "";
            if (!printing.generatePdf(ref request, PrintOutputType.Pdf, ref noFormat, ref err))
            {
                PopupService.Instance.ShowError("Could not Print", err);
                return;
            }
            if (mode == 62) Presentation.Services.NavigationService.Instance.NavigateTo(new frmEmail(vchCode, request.outputFilePath, repId));
            else if (mode == Vch_ListingViewModel.ExportPdfMode)
                Presentation.Services.NavigationService.Instance.NavigateTo(new frmExportRep(ExportFileType.PDF, (int)vchCode, request.outputFilePath, null, null, null, null, null, true));
            else if (mode == Vch_ListingViewModel.OpenPdfMode)
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(request.outputFilePath) { UseShellExecute = true });
            else PrintPreviewPage.openPreviewWithPdf(request.outputFilePath, config, false, false);
        }

        // The e-way bill and e-invoice of a voucher are made on the screens their menus open (MainWindowViewModel),
        // here opened on the voucher's day with the voucher checked.
        private async void openGSTDocs(GSTFormMode mode, long vchCode)
        {
            Func<string, string, bool> ask = (title, msg) => PopupService.Instance.AskYesNo(title, msg);
            Func<int, string, System.Collections.Generic.List<string>, string, int> options = (repId, msg, list, title) => PopupService.Instance.showOptionsGST(repId, msg, list, title);
            Action<System.Collections.Generic.List<object>, bool> open = (rows, show) =>
            {
                var page = new FrmSelectEWayBillVchs(mode);
                if (mode == GSTFormMode.EWay) (page.DataContext as FrmSelectEWayBillVchsViewModel)?.setData4EWayBillDet(rows);
                else (page.DataContext as FrmSelectEWayBillVchsViewModel)?.setData4EInvoiceDet(rows);
                int vchType = 0;
                string vchNo = "";
                DateTime vchDate = DateTime.Today;
                if (page.DataContext is FrmSelectEWayBillVchsViewModel vm && VchHelper.getVchTypeNoDateFromVchCode(vchCode, ref vchType, ref vchNo, ref vchDate))
                {
                    vm.StartingDate = vm.EndingDate = vchDate;
                    vm.LoadListCommand.Execute(null);
                    foreach (var v in vm.VoucherList) v.IsSelected = v.VchCode == vchCode;
                }
                Presentation.Services.NavigationService.Instance.NavigateTo(page);
            };
            Action<string, string> error = (title, msg) => PopupService.Instance.ShowError(title, msg);
            if (mode == GSTFormMode.EWay) await GSTFunc.OpenEWayBillFromSidebar(ask, options, open, error);
            else await GSTFunc.OpenEInvoiceFromSidebar(ask, options, open, error);
        }

        // Mode 1 adds a voucher, mode 2 modifies vchCode; the page follows the voucher type as in
        // frmSearchPartyViewModel.openVoucherByCode, a challan list's invoice page is the challan's.
        private void openVoucher(int mode, long vchCode)
        {
            int vchType = ViewModel.VoucherType;
            Page page;
            if (vchType == VoucherConstants.PAYMENT || vchType == VoucherConstants.RECEIPT || vchType == VoucherConstants.JOURNAL || vchType == VoucherConstants.CONTRA || vchType == VoucherConstants.DR_NOTE || vchType == VoucherConstants.CR_NOTE)
                page = (!CompSettings.DoubleEntry && (vchType == VoucherConstants.PAYMENT || vchType == VoucherConstants.RECEIPT))
                    ? (Page)new CreateAccVchSingleEntry(vchType, mode, vchCode)
                    : new CreateAccVchDoubleEntry(vchType, mode, vchCode);
            else if (vchType == VoucherConstants.STOCK_JOURNAL)
                page = new frmStockJournalVch(mode, vchCode);
            else
                page = new CreateInvoice((short)vchType, mode, vchCode, ViewModel.IsChallanMode);
            Presentation.Services.NavigationService.Instance.NavigateTo(page);
        }
    }
}
