using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Controller.BankReco;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// This is the screen's plainest working form, the host of
    /// frmAIBankRecoListingViewModel. On opening, the bank account's entries in the books (IBankRecoExportRepository)
    /// are sent to the statement, the service pairs them with its transactions, and the listing shows them. A row's
    /// action opens the match page (frmAIBankRecoMatchTxn), from which a voucher is matched or created
    /// (frmAIBankRecoCreateVoucher); Save clears the matched bank entries in the books and reports them to the
    /// service; Detach takes the ticked rows' matches off, and their clearing dates.
    /// </summary>
    public partial class frmAIBankRecoListing : Page
    {
        private const string Caption = frmUploadFile.Caption;
        private readonly frmAIBankRecoListingViewModel vm;
        private readonly BankRecoService svc = new BankRecoService();
        private readonly string bankName;

        private static IBankRecoExportRepository repo => ServiceRegistry.Resolve<IBankRecoExportRepository>();

        public frmAIBankRecoListing(string statementId, int bankCode, bool openedAsReconciled)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            bankName = CommonFnc.masterCode2Name(bankCode) ?? "";
            vm = new frmAIBankRecoListingViewModel
            {
                StatementId = statementId,
                BankCode = bankCode,
                OpenedAsReconciled = openedAsReconciled,
                LineStore = new BankRecoLineMemory(bankCode),
                LookupExistingVchCodes = codes => repo.GetExistingVchCodes(codes, bankCode),
                LookupCurrentVouchers = codes => repo.GetCurrentBankEntries(codes, bankCode)
            };
            DataContext = vm;
            vm.CloseRequested += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
            vm.SaveRequested += (s, e) => save();
            vm.DetachRequested += (s, e) => detach();
            Loaded += onLoaded;
        }

        private async void onLoaded(object sender, RoutedEventArgs e)
        {
            Loaded -= onLoaded;   // coming back from the match page keeps the listing as it is
            List<UnreconciledEntryDTO> uncleared = null, cleared = null;
            ReconcileResult counts = null;
            TxnListResult txns = null;
            if (!await frmUploadFile.Run("Reconciling the statement…", () =>
            {
                string err = "";
                bool ok = false;
                uncleared = repo.GetUnclearedBankEntries(vm.BankCode);
                cleared = repo.GetClearedBankEntries(vm.BankCode);
                svc.SyncVouchers(vm.StatementId, BankRecoExportService.WriteNdjsonGz(uncleared.Concat(cleared), bankName), ref err, ref ok);
                if (ok) counts = svc.Reconcile(vm.StatementId, ref err, ref ok);
                if (ok) txns = svc.ListTxns(vm.StatementId, ref err, ref ok);
                return ok ? "" : err;
            })) return;
            vm.ExportedVouchers = uncleared;
            vm.ClearedVouchers = cleared;
            vm.ApplyReconcile(counts, vm.StatementId);
            vm.ApplyTxns(txns);
        }

        /// <summary>The statement's transactions as the service now lists them.</summary>
        private async Task refresh()
        {
            TxnListResult txns = null;
            if (await frmUploadFile.Run("Loading the transactions…", () =>
            {
                string err = "";
                bool ok = false;
                txns = svc.ListTxns(vm.StatementId, ref err, ref ok);
                return ok ? "" : err;
            })) vm.ApplyTxns(txns);
        }

        private void BtnBack_Click(object sender, RoutedEventArgs e) => vm.Close();

        /// <summary>Match Voucher / Review Match: the vouchers the service suggests for the row, and all the unmatched ones.</summary>
        private async void RowAction_Click(object sender, RoutedEventArgs e)
        {
            var row = (sender as FrameworkElement)?.DataContext as ReconRow;
            if (row == null || row.IsMatched) return;
            List<MatchedVoucher> suggested = null, all = null;
            if (!await frmUploadFile.Run("Loading the vouchers…", () =>
            {
                string err = "";
                bool ok = false;
                suggested = svc.RecommendedVouchers(vm.StatementId, row.TxnId, ref err, ref ok);
                if (ok) all = svc.AllVouchers(vm.StatementId, ref err, ref ok);
                return ok ? "" : err;
            })) return;
            var mvm = new frmAIBankRecoMatchTxnViewModel(vm.StatementId, row.TxnId, row.Narration,
                row.IsDeposit ? row.Deposit : row.Withdrawal, row.Date, row.RefNo, row.HasSuggestion);
            var page = new frmAIBankRecoMatchTxn(mvm);
            page.SetCandidates(suggested.Select(v => candidate(v, true)).ToList(), all.Select(v => candidate(v, false)).ToList());
            mvm.RequestClose += (s, ok) => Presentation.Services.NavigationService.Instance.GoBack();
            mvm.MatchSelectedRequested += async (s, ev) =>
            {
                MatchCandidateRow chosen = mvm.SelectedCandidate;
                if (chosen == null || !await frmUploadFile.Run("Matching the voucher…", () =>
                {
                    string err = "";
                    bool ok = false;
                    svc.MatchVoucher(vm.StatementId, row.TxnId, chosen.VoucherId, "uncleared_to_cleared", ref err, ref ok);
                    return ok ? "" : err;
                })) return;
                vm.NoteUserMatched(row.TxnId);
                Presentation.Services.NavigationService.Instance.GoBack();
                await refresh();
            };
            page.CreateVoucherRequested += (s, ev) => createVoucher(row);
            Presentation.Services.NavigationService.Instance.NavigateTo(page);
        }

        private static MatchCandidateRow candidate(MatchedVoucher v, bool recommended)
        {
            DateTime.TryParse(v.vch_date, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime day);
            string type = (v.vch_type ?? "").Trim();
            return new MatchCandidateRow
            {
                VoucherId = v.vch_primary_key ?? 0, VchIdRaw = v.vch_id, RefNo = v.reference_no, AccountName = v.party_name,
                Date = day == default(DateTime) ? v.vch_date : day.ToString("dd-MMM-yy", CultureInfo.InvariantCulture),
                DateRaw = day == default(DateTime) ? (DateTime?)null : day,
                Type = type, TypeDisplay = CultureInfo.InvariantCulture.TextInfo.ToTitleCase(type),
                AmountRaw = v.amount, Amount = CommonFnc.FormatNum((double)(v.amount ?? 0), 16, CompSettings.CurDecimal, true),
                IsRecommended = recommended
            };
        }

        /// <summary>Create Voucher (from the match page): a receipt for a deposit, a payment for a withdrawal, in this bank.</summary>
        private void createVoucher(ReconRow row)
        {
            short type = (short)(row.IsDeposit ? VoucherConstants.RECEIPT : VoucherConstants.PAYMENT);
            var cvm = new frmAIBankRecoCreateVoucherViewModel(type, CommonFnc.vchType2FullName(type), vm.BankCode, vm.StatementId, row.TxnId,
                row.ClearDate.HasValue ? frmAIBankRecoCreateVoucherViewModel.FormatDate(row.ClearDate.Value) : row.Date,
                (row.DepositRaw + row.WithdrawalRaw).ToString(CultureInfo.InvariantCulture), bankName, row.RefNo, row.Narration, row.IsDeposit);
            var page = new frmAIBankRecoCreateVoucher(cvm);
            page.RequestClose += async (s, saved) =>
            {
                Presentation.Services.NavigationService.Instance.GoBack();
                if (!saved) return;
                if (page.CreatedVoucher != null) vm.RegisterCreatedVoucher(page.CreatedVoucher);
                if (page.AutoMatched) vm.NoteUserMatched(row.TxnId);
                await refresh();
            };
            Presentation.Services.NavigationService.Instance.RemoveLastBackEntry();   // the match page gives way
            Presentation.Services.NavigationService.Instance.NavigateTo(page);
        }

        /// <summary>Save: the matched bank entries get the statement line's date as their clearing date in the books.</summary>
        private async void save()
        {
            if (vm.LoadWasPartial)
            {
                PopupService.Instance.ShowWarning(Caption, "This statement did not load in full. Open it again before saving.");
                return;
            }
            List<string> warnings = vm.DuplicateVoucherWarnings();
            if (warnings.Count > 0)
            {
                PopupService.Instance.ShowWarning(Caption, string.Join("\n", warnings));
                return;
            }
            var entries = vm.GetClearEntries();
            if (entries.Count == 0)
            {
                PopupService.Instance.ShowInfo(Caption, "No matched transaction is waiting to be cleared.");
                return;
            }
            int differ = vm.AmountMismatchRows().Count;
            if (differ > 0 && !PopupService.Instance.AskYesNo(differ + " matched voucher(s) differ in amount from the statement. Clear them anyway?", Caption))
                return;
            List<long> clearedCodes = null;
            if (!await frmUploadFile.Run("Clearing the bank entries…", () =>
            {
                repo.ClearBankEntries(entries, vm.BankCode, out _, out clearedCodes);
                return "";
            })) return;
            vm.MarkSavedRowsReconciled(clearedCodes);
            vm.RememberSavedLines(clearedCodes);
            var reconciled = vm.ReconciledRowsFor(vm.GetReconciledVchCodes()).Select(r => (r.TxnId, (long)r.ResolvedVchCode)).ToList();
            if (!await frmUploadFile.Run("Saving the reconciliation…", () =>
            {
                string err = "";
                bool ok = false;
                svc.SaveCleared(vm.StatementId, reconciled, ref err, ref ok);
                return ok ? "" : err;
            })) return;
            PopupService.Instance.ShowInfo(Caption, clearedCodes.Count + " bank entr" + (clearedCodes.Count == 1 ? "y" : "ies") + " cleared in the books.");
        }

        /// <summary>Detach: the ticked rows lose their match at the service and their vouchers' clearing dates.</summary>
        private async void detach()
        {
            List<long> txnIds = vm.GetSelectedTxnIds();
            if (txnIds.Count == 0)
            {
                PopupService.Instance.ShowInfo(Caption, "Tick the matched transactions to detach.");
                return;
            }
            List<long> codes = vm.GetSelectedReconciledVchCodes();
            if (!await frmUploadFile.Run("Detaching…", () =>
            {
                string err = "";
                bool ok = false;
                svc.Unmatch(vm.StatementId, txnIds, ref err, ref ok);
                if (ok && codes.Count > 0) repo.UnclearBankEntries(codes, vm.BankCode, out _);
                return ok ? "" : err;
            })) return;
            vm.ForgetLines(codes);
            vm.MarkDetachedVouchersUncleared(codes);
            await refresh();
        }
    }
}
