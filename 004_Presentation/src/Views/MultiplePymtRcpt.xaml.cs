using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Microsoft.Win32;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// This is the screen's plainest working form. It hosts
    /// MultiplePymtRcptViewModel (Import Bank Statement): the header is validated by the view model when the user
    /// moves down to the data stage (▼) and is opened again with ▲; Browse picks the statement file. Load reads
    /// the statement (Excel or Google sheet) through the chosen bank format's columns into the grid, where each
    /// row's account can be typed or mapped (Mapped Accounts); Save makes a receipt for each deposit and a
    /// payment for each withdrawal against the bank, in the chosen series (with Bill Ref. FIFO adjusting the
    /// account's oldest bills); Configure Format opens the formats.
    /// </summary>
    public partial class MultiplePymtRcpt : Page
    {
        /// <summary>One statement line as the grid shows it.</summary>
        public sealed class StatementRow
        {
            public DateTime Date { get; set; }
            public string VchNo { get; set; }
            public string Narration { get; set; }
            public string InstrumentNo { get; set; }
            public double Withdrawal { get; set; }
            public double Deposit { get; set; }
            public string Account { get; set; }
        }

        private readonly MultiplePymtRcptViewModel vm;
        private readonly ObservableCollection<StatementRow> rows = new ObservableCollection<StatementRow>();

        public MultiplePymtRcpt()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new MultiplePymtRcptViewModel();
            DataContext = vm;
            GrdVouchers.ItemsSource = rows;
            // Back from the format screen: its formats are offered again.
            Loaded += (s, e) => vm.refreshBankFormatList();

            vm.BrowseRequested += _ =>
            {
                var dlg = new OpenFileDialog { Filter = "Excel files (*.xls;*.xlsx)|*.xls;*.xlsx|All files (*.*)|*.*" };
                if (dlg.ShowDialog() == true) vm.Path = dlg.FileName;
            };
            vm.BillRefDownRequested += _ =>
            {
                string err;
                if (!vm.validateHeader(out err))
                {
                    PopupService.Instance.ShowError("Invalid Data !!", err);
                    return;
                }
                int startRow;
                int.TryParse(vm.StartRow, out startRow);
                rows.Clear();
                vm.enterDataEntryPhase(vm.ManualEntry, startRow);
            };
            vm.BillRefUpRequested += _ => vm.resetToHeaderPhase();
            vm.FocusUrlFieldRequested += () => TxtPath.Focus();
            vm.ConfigRequested += _ => Presentation.Services.NavigationService.Instance.NavigateTo(new FrmConfigBankFeed());
            vm.LoadRequested += _ => load();
            vm.MappedAccRequested += _ => mapAccount(GrdVouchers.SelectedItem as StatementRow);
            vm.SaveRequested += _ => save();
        }

        private static double amount(string text)
        {
            double.TryParse((text ?? "").Replace(",", "").Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double value);
            return Math.Abs(value);
        }

        private static DateTime date(string text)
        {
            string t = (text ?? "").Trim();
            var formats = new[] { "dd-MM-yyyy", "dd/MM/yyyy", "dd.MM.yyyy", "dd-MMM-yyyy", "dd MMM yyyy", "dd-MM-yy", "dd/MM/yy", "yyyy-MM-dd" };
            if (DateTime.TryParseExact(t, formats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out DateTime d)) return d;
            return DateTime.TryParse(t, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d.Date : DateTime.MinValue;
        }

        /// <summary>Reads the statement rows StartRow..EndRow (0: up to the first blank row) through the format's columns.</summary>
        private void load()
        {
            string err;
            if (!new OtherServicesExt().LoadImportBankStatementFromExcelFormatConfig(vm.BankFormat, (short)RepIDs.PRID_IMPORT_BANK_STATEMENT_FROM_EXCEL, out var fields, out _, out err))
            {
                PopupService.Instance.ShowError("Bank Format", err);
                return;
            }
            if (!vm.validateHeader(out err)) { PopupService.Instance.ShowError("Invalid Data !!", err); return; }
            if (!vm.validateFormatConfig(fields, (msg, title) => PopupService.Instance.AskYesNo(msg, title))) return;
            var col = (fields ?? new List<OtherServicesExt.ImportBankStatementFormatField>())
                .Where(f => !string.IsNullOrWhiteSpace(f.FldName) && ImportExcelProcessor.ExcelColumnNameToNumber(f.ExcelColValue) > 0)
                .GroupBy(f => f.FldName.Trim().ToUpperInvariant()).ToDictionary(g => g.Key, g => ImportExcelProcessor.ExcelColumnNameToNumber(g.First().ExcelColValue));
            if (col.Count == 0)
            {
                PopupService.Instance.ShowError("Bank Format", "The format '" + vm.BankFormat + "' maps no column.");
                return;
            }
            int start = int.Parse(vm.StartRow), end;
            int.TryParse(vm.EndRow, out end);
            try
            {
                Func<int, int, string> cell;
                if (string.Equals(vm.ImportFrom, "Google sheet", StringComparison.OrdinalIgnoreCase))
                {
                    var sheet = GoogleSheetHelpers.FetchAsMemoryReader(vm.Path.Trim(), start, ref end, ref err, (msg, title) => PopupService.Instance.AskYesNo(msg, title));
                    if (sheet == null) { PopupService.Instance.ShowError("Google Sheet", err); return; }
                    cell = sheet.GetCell;
                }
                else
                {
                    var excel = new NpoiExcelReader();
                    excel.Open(vm.Path.Trim(), int.Parse(vm.SheetNo));
                    if (end <= 0) end = excel.DetectEndRow(start, col.Values.Max());
                    cell = excel.GetCell;
                }
                string text(int row, string field) => col.TryGetValue(field, out int c) ? cell(row, c) : "";
                rows.Clear();
                for (int r = start; r <= end; r++)
                {
                    double withdrawal = amount(text(r, "WITHDRAWAL")) + amount(text(r, "AMOUNT_DR")), deposit = amount(text(r, "DEPOSIT")) + amount(text(r, "AMOUNT_CR"));
                    string type = text(r, "AMOUNT_TYPE").Trim().ToUpperInvariant();
                    if (type.StartsWith("D") || type.StartsWith("W")) withdrawal += amount(text(r, "AMOUNT"));
                    else if (type.Length > 0) deposit += amount(text(r, "AMOUNT"));
                    if (withdrawal + deposit <= 0) continue;
                    string narration = text(r, "SHORT_NARRATION");
                    rows.Add(new StatementRow
                    {
                        Date = date(text(r, "VCH_DATE")), VchNo = text(r, "VCH_NO"), Narration = narration.Length > 0 ? narration : text(r, "PARTICULARS"),
                        InstrumentNo = text(r, "ACC_INST_NO"), Withdrawal = withdrawal, Deposit = deposit, Account = vm.DefaultAccount ? vm.AccName : ""
                    });
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Import Bank Statement", ex.Message);
                return;
            }
            if (rows.Count == 0) PopupService.Instance.ShowInfo("Import Bank Statement", "No statement row with an amount was found.");
            vm.setGridLoadedState(rows.Count > 0);
        }

        /// <summary>Maps the row's narration to an account for the bank (FrmBankFeedMapping) and takes the account for the row.</summary>
        private void mapAccount(StatementRow row)
        {
            if (row == null)
            {
                PopupService.Instance.ShowInfo("Mapped Accounts", "Select a statement row first.");
                return;
            }
            var page = new FrmBankFeedMapping();
            page.SetData(FrmBankFeedMapping.Mode.Add, vm.SelectedBank, row.Account, row.Narration);
            page.CloseRequested += (s, saved) =>
            {
                PopupService.Instance.Close();
                if (!saved || string.IsNullOrWhiteSpace(page.ResultAccountName)) return;
                foreach (var r in rows.Where(r => string.Equals((r.Narration ?? "").Trim(), (page.ResultMappingString ?? "").Trim(), StringComparison.OrdinalIgnoreCase) || r == row))
                    r.Account = page.ResultAccountName;
                GrdVouchers.Items.Refresh();
            };
            PopupService.Instance.Show(page);
        }

        /// <summary>
        /// Bill Ref. FIFO: the account's line adjusts its pending bills oldest first (a receipt's credit its
        /// debit bills, side 1; a payment's debit its credit bills, side -1); what is left stays on account.
        /// </summary>
        private static void adjustOldestBills(AccDetail line, int side, DateTime date)
        {
            double left = line.AmtMainCur;
            var refs = new BillReferenceService(Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IInvoiceRepository>());
            foreach (var (bill, _) in refs.GetPendingReferencesForDisplay(CommonFnc.masterName2Code(line.AccountName, MasterConstants.ACC_MAST), side, null, 0, 0, 0, false))
            {
                if (left <= VoucherConstants.ZERO_VAL) break;
                double take = Math.Min(left, Math.Abs(bill.tmpBalance1));
                line.BillRefs.Add(new ReferenceDTO { Method = VoucherConstants.METHOD_ADJUSTMENT, No = bill.No, tmpRefCode = bill.tmpRefCode, Date = date, Value1 = side * take, tmpRecType = 1 });
                left -= take;
            }
        }

        /// <summary>A receipt for each deposit, a payment for each withdrawal, against the bank; the rows saved leave the grid.</summary>
        private void save()
        {
            GrdVouchers.CommitEdit();
            var invoices = new InvoiceService();
            var errors = new List<string>();
            int saved = 0;
            foreach (var row in rows.ToList())
            {
                bool receipt = row.Deposit > row.Withdrawal;
                double value = Math.Abs(row.Deposit - row.Withdrawal);
                string problem = string.IsNullOrWhiteSpace(row.Account) ? "no account" : row.Date == DateTime.MinValue ? "no date"
                    : value <= 0 ? "no amount" : receipt ? (vm.EnableRcptVch ? null : "receipts are not allowed") : (vm.EnablePymtVch ? null : "payments are not allowed");
                if (problem != null)
                {
                    errors.Add((row.Narration ?? row.VchNo ?? "") + ": " + problem);
                    continue;
                }
                var dto = new InvoiceDTO
                {
                    VchType = receipt ? VoucherConstants.RECEIPT : VoucherConstants.PAYMENT, VchSeriesName = receipt ? vm.ReceiptSeries : vm.PymtSeries,
                    VchNo = row.VchNo ?? "", Date = row.Date, ShortNar = row.Narration
                };
                dto.AccEntries.Add(new AccDetail { AccountName = vm.SelectedBank, AmountType = receipt ? VoucherConstants.DEBIT : VoucherConstants.CREDIT, AmtMainCur = value, ShortNar = row.Narration, InstrumentNo = row.InstrumentNo });
                var party = new AccDetail { AccountName = row.Account.Trim(), AmountType = receipt ? VoucherConstants.CREDIT : VoucherConstants.DEBIT, AmtMainCur = value, ShortNar = row.Narration };
                if (vm.BillRefFIFO) adjustOldestBills(party, receipt ? 1 : -1, row.Date);
                dto.AccEntries.Add(party);
                string err = "";
                long code = 0;
                if (invoices.createInvoice(dto, ref err, false, 0, ref code))
                {
                    saved++;
                    rows.Remove(row);
                }
                else errors.Add((row.Narration ?? row.VchNo ?? "") + ": " + err);
            }
            string summary = saved + " voucher(s) saved." + (errors.Count == 0 ? "" : "\nNot saved:\n" + string.Join("\n", errors.Take(10)));
            if (errors.Count == 0) PopupService.Instance.ShowSuccess("Import Bank Statement", summary);
            else PopupService.Instance.ShowError("Import Bank Statement", summary);
        }
    }
}
