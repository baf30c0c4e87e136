using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using Controller.BankReco;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// This is the screen's plainest working form. It hosts
    /// frmUploadFileViewModel (the bank-reconciliation landing page: totals and the uploaded statements, filled by
    /// ApplyLanding from the service each time the page shows) and the steps of a statement through BankRecoService:
    /// Import uploads the file and opens its details (frmAIBankRecoDetails), Save &amp; Next saves them and opens the
    /// column mapping (frmAIBankRecoMapping), Start saves the mapping and opens the listing (frmAIBankRecoListing);
    /// Continue opens a statement's mapping, or its listing once its transactions are read; Delete drops it.
    /// </summary>
    public partial class frmUploadFile : Page
    {
        internal const string Caption = "Smart Bank Reconciliation";
        private readonly frmUploadFileViewModel vm;
        private readonly BankRecoService svc = new BankRecoService();
        private LandingResult landing;

        public frmUploadFile()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new frmUploadFileViewModel();
            DataContext = vm;
            vm.CloseRequested += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
            vm.ImportRequested += (s, e) => importStatement();
            vm.ContinueRequested += (s, row) => continueStatement(row);
            vm.DeleteRequested += (s, row) => deleteStatement(row);
            vm.RetryRequested += (s, e) => loadLanding();
            Loaded += (s, e) => loadLanding();
        }

        /// <summary>
        /// Runs the work off the screen's thread under the busy overlay; the work answers "" when it went through,
        /// else the reason, which is shown. True when it went through.
        /// </summary>
        internal static async Task<bool> Run(string message, Func<string> work)
        {
            PopupService.Instance.ShowBusyOverlay(message);
            string error;
            try { error = await Task.Run(work); }
            catch (Exception ex) { error = ex.Message; }
            finally { PopupService.Instance.HideBusyOverlay(); }
            if (string.IsNullOrEmpty(error)) return true;
            PopupService.Instance.ShowError(Caption, error, null);
            return false;
        }

        private async void loadLanding()
        {
            string err = "";
            bool ok = false;
            vm.IsBusy = true;
            LandingResult result = await Task.Run(() => svc.Landing(ref err, ref ok));
            vm.IsBusy = false;
            vm.LoadFailedMessage = ok ? "" : err;
            if (!ok) return;
            landing = result;
            vm.ApplyLanding(result);
        }

        /// <summary>
        /// Import: the bank statement file the user picks is uploaded and read, and goes to the statement details
        /// page (bank account, bank name, period), from which the reconciliation goes on.
        /// </summary>
        private async void importStatement()
        {
            var dlg = new Microsoft.Win32.OpenFileDialog
            {
                Title = "Select Bank Statement",
                Filter = "Bank statements (*.pdf;*.xlsx;*.xls;*.csv)|*.pdf;*.xlsx;*.xls;*.csv|All files (*.*)|*.*"
            };
            if (dlg.ShowDialog() != true) return;
            string path = dlg.FileName;
            vm.SelectedFileName = System.IO.Path.GetFileName(path);
            ExtractIfscResult upload = null;
            BankHeadersResult headers = null;
            List<string> banks = null;
            if (!await Run("Reading the statement…", () =>
            {
                string err = "";
                bool ok = false;
                upload = svc.UploadStatement(path, ref err, ref ok);
                if (ok) headers = svc.BankHeaders(upload.draft_statement_id, ref err, ref ok);
                if (ok) banks = svc.BankNames(ref err, ref ok);
                return ok ? "" : err;
            })) return;
            var details = new frmAIBankRecoDetails(new frmBankRecoDetailsViewModel(path, upload));
            details.ViewModel.ApplyBankHeaders(headers);
            details.ViewModel.ApplyBankNames(banks);
            details.RequestClose += (s, save) =>
            {
                if (save) saveDetails(details.ViewModel);
                else Presentation.Services.NavigationService.Instance.GoBack();
            };
            Presentation.Services.NavigationService.Instance.NavigateTo(details);
        }

        /// <summary>Save &amp; Next: the details are saved with the bank account chosen, and the column mapping opens.</summary>
        private async void saveDetails(frmBankRecoDetailsViewModel d)
        {
            if (d.BankNameDiffersFromDetected
                && !PopupService.Instance.AskYesNo("The statement names the bank \"" + d.DetectedBankName + "\". Go on with \""
                                                   + d.BankName + "\"?", Caption)) return;
            d.ConfirmBankName();
            int bankCode = d.SelectedBankAccountCode;
            string id = d.DraftStatementId;
            var headers = new BankHeadersResult
            {
                bank_name = d.BankName, branch_name = d.Branch, statement_name = d.StatementName,
                account_no = string.IsNullOrWhiteSpace(d.AccountNo)
                    ? ServiceRegistry.Resolve<IBankRecoExportRepository>().GetBankAccountNumber(bankCode) : d.AccountNo,
                start_date = d.StartDateText, end_date = d.EndDateText
            };
            DraftTxnResult draft = null;
            if (!await Run("Saving the statement details…", () =>
            {
                string err = "";
                bool ok = false;
                svc.SaveBankHeaders(id, headers, bankCode, ref err, ref ok);
                if (ok) draft = svc.DraftTxns(id, ref err, ref ok);
                return ok ? "" : err;
            })) return;
            Presentation.Services.NavigationService.Instance.RemoveLastBackEntry();   // the details give way to the mapping
            openMapping(id, bankCode, draft);
        }

        /// <summary>The column mapping of the statement; Start saves it and opens the listing, Quit goes back.</summary>
        private void openMapping(string id, int bankCode, DraftTxnResult draft)
        {
            var mvm = new frmAIBankRecoMappingViewModel();
            mvm.ApplyDraftTxn(draft);
            var mapping = new frmAIBankRecoMapping(mvm);
            mapping.RequestClose += async (s, start) =>
            {
                if (!start)
                {
                    Presentation.Services.NavigationService.Instance.GoBack();
                    return;
                }
                List<DraftTxnMapping> columns = mvm.BuildCurrentMappings();
                if (!await Run("Reading the transactions…", () =>
                {
                    string err = "";
                    bool ok = false;
                    svc.SaveMapping(id, columns, ref err, ref ok);
                    return ok ? "" : err;
                })) return;
                Presentation.Services.NavigationService.Instance.RemoveLastBackEntry();
                Presentation.Services.NavigationService.Instance.NavigateTo(new frmAIBankRecoListing(id, bankCode, false));
            };
            Presentation.Services.NavigationService.Instance.NavigateTo(mapping);
        }

        /// <summary>Continue: the statement's listing once its transactions are read, else its column mapping.</summary>
        private async void continueStatement(LandingStatementRow row)
        {
            if (row == null || row.StatementId <= 0) return;
            string id = row.StatementId.ToString();
            int bankCode = (landing?.StatementsAny ?? new List<LandingStatement>()).Concat(landing?.InProgressAny ?? new List<LandingStatement>())
                .Concat(landing?.CompletedAny ?? new List<LandingStatement>()).FirstOrDefault(s => s.StatementIdAny == row.StatementId)?.BankCodeAny ?? 0;
            DraftTxnResult draft = null;
            if (!await Run("Opening the statement…", () =>
            {
                string err = "";
                bool ok = false;
                TxnListResult txns = svc.ListTxns(id, ref err, ref ok);
                if (ok && (txns.txns?.Count ?? 0) == 0) draft = svc.DraftTxns(id, ref err, ref ok);
                return ok ? "" : err;
            })) return;
            if (draft != null) openMapping(id, bankCode, draft);
            else Presentation.Services.NavigationService.Instance.NavigateTo(new frmAIBankRecoListing(id, bankCode, vm.IsStatementReconciled(row.StatementId)));
        }

        private async void deleteStatement(LandingStatementRow row)
        {
            if (row == null || row.StatementId <= 0) return;
            if (!PopupService.Instance.AskYesNoDefaultNo("Delete the statement " + row.StatementName + "? Its bank entries cleared in the books stay cleared.", Caption)) return;
            if (!await Run("Deleting the statement…", () =>
            {
                string err = "";
                bool ok = false;
                svc.DeleteStatement(row.StatementId.ToString(), ref err, ref ok);
                return ok ? "" : err;
            })) return;
            loadLanding();
        }
    }
}
