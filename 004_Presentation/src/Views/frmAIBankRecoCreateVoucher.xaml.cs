/*
 * Lets the user turn a bank-statement line into a posted voucher, then sync and match it. The
 * constructor wires the view model's close and save events, hands it ConfirmDiscard, and sets up
 * the date, amount and two account pickers. A save request runs through several steps in order:
 * check the amount, date and financial year; post the voucher on a background thread; write the
 * created entry to a compressed file and sync it. When the sync succeeds and a statement and
 * transaction are known, it also registers the voucher and matches it. It then logs the action and
 * shows a summary whose dismissal raises RequestClose(true). The _saving and _askingDiscard flags
 * keep the save, the Ctrl+S shortcut and the discard prompt from overlapping.
 */
using System;
using System.Globalization;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.Helpers;
using Controller.DTOs;
using Controller.Services;
using Newtonsoft.Json.Linq;
using Presentation.Controls;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.ViewModels;
using static Controller.Constants.EnumMasterType;

namespace Presentation.Views
{
    /// <summary>
    /// Smart Bank Reconciliation — in-app "Create voucher" from an unmatched statement txn.
    /// The voucher is posted via <see cref="BankRecoVoucherPoster"/>, sent for reconciliation
    /// and, where possible, matched to the statement line.
    /// </summary>
    public partial class frmAIBankRecoCreateVoucher : Page
    {
        /// <summary>
        /// Supplies the field values, validation state (CanSave, BlockedReason, FirstInvalidField)
        /// and commands; this page handles keys, popups and the posting steps.
        /// </summary>
        private readonly frmAIBankRecoCreateVoucherViewModel viewModel;
        /// <summary>
        /// Set only while the discard question is open, so TrySaveFromShortcut ignores a Ctrl+S
        /// pressed during that prompt.
        /// </summary>
        private bool _askingDiscard;
        /// <summary>
        /// Set before the first await of a save, so a second save request returns at once and
        /// ConfirmDiscard answers false while posting runs.
        /// </summary>
        private bool _saving;
        /// <summary>
        /// Once true, the finally block in onSaveRequested leaves _saving set, so the page refuses
        /// further saves and discard prompts after a successful save.
        /// </summary>
        private bool _savedOk;

        /// <summary>
        /// Raised with the view model's own flag when it asks to close, and with true when the
        /// success popup is dismissed.
        /// </summary>
        public event EventHandler<bool> RequestClose;

        public frmAIBankRecoCreateVoucherViewModel ViewModel => viewModel;

        /// <summary>
        /// The voucher that was created and sent for reconciliation; null when the sync failed.
        /// </summary>
        public UnreconciledEntryDTO CreatedVoucher { get; private set; }

        /// <summary>
        /// True when the voucher was also auto-matched to the statement line.
        /// </summary>
        public bool AutoMatched { get; private set; }

        /// <summary>
        /// True when the voucher was sent for matching.
        /// </summary>
        public bool SentForMatching { get; private set; }

        /// <summary>
        /// The view model is stored before DataContext is set, and ConfirmDiscard is passed to it,
        /// so any close path in the view model asks this page before discarding.
        /// </summary>
        public frmAIBankRecoCreateVoucher(frmAIBankRecoCreateVoucherViewModel vm)
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);
            viewModel = vm;
            DataContext = viewModel;

            // The view model's close request is relayed with this page as sender.
            viewModel.RequestClose += (_, ok) => RequestClose?.Invoke(this, ok);
            viewModel.SaveRequested += onSaveRequested;
            viewModel.ConfirmDiscard = ConfirmDiscard;

            TxtDate.BoxType = (short)EnumBoxType.Date;

            TxtAmount.BoxType = (short)EnumBoxType.Amount;

            // Amount decimals are capped at the company currency setting only when the decimal
            // separator is '.' or unset; otherwise no cap is set here.
            if (string.IsNullOrEmpty(CompanyConfig.decimalChar) || CompanyConfig.decimalChar == ".")
                TxtAmount.MaxDecimal = CompSettings.CurDecimal;
            TxtAmount.MaxChar = 16;

            // Both pickers get the same accounts-only setup, each with its own list box and popup
            // card.
            initAccountPicker(TxtParty, LstParty, PopupPartyCard);
            initAccountPicker(TxtBank, LstBank, PopupBankCard);

            // Held keys are ignored: a held Return must not enqueue a stream of Create attempts.
            TxtNarration.PreviewKeyDown += onNarrationPreviewKeyDown;
            // Page-wide, repeated Return presses are swallowed, so only the first press of a held
            // key reaches any control.
            PreviewKeyDown += (_, e) =>
            {
                if ((e.Key == Key.Return || e.Key == Key.Return) && e.IsRepeat)
                    e.Handled = true;
            };
            // Space is included here because Space also activates a focused button.
            BtnOk.PreviewKeyDown += (_, e) =>
            {
                if ((e.Key == Key.Return || e.Key == Key.Space) && e.IsRepeat)
                    e.Handled = true;
            };

            Loaded += onLoaded;
        }

        private void onLoaded(object sender, RoutedEventArgs e)
        {
            // Runs once per page instance.
            Loaded -= onLoaded;
            // Focus is queued at Input priority so it runs after the page has finished loading and
            // the date box can take focus.
            Dispatcher.BeginInvoke(new Action(() => TxtDate.Focus()), System.Windows.Threading.DispatcherPriority.Input);
        }

        // ── Enter-in-narration rule ────────────────────────────────────
        private void onNarrationPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only plain Enter is intercepted; Enter with any modifier reaches the narration box
            // unchanged.
            if (e.Key != Key.Return || Keyboard.Modifiers != ModifierKeys.None) return;
            // When the draft can be saved, Enter is left to normal handling; only blocked drafts
            // are stopped here.
            if (viewModel == null || viewModel.CanSave) return;
            e.Handled = true;
            // Ignore auto-repeat: a held Enter must not stack a modal on top of itself.
            if (!e.IsRepeat) showBlockedReason();
        }

        /// <summary>
        /// Reason popup for a blocked save. Dismissing it focuses the offending field.
        /// </summary>
        private void showBlockedReason()
        {
            // The field name is captured when the warning is shown, so dismissing it focuses the
            // field that was invalid at that moment.
            string field = viewModel.FirstInvalidField;
            PopupService.Instance.ShowWarning(
                "Create Voucher",
                viewModel.BlockedReason,
                () => focusField(field));
        }

        /// <summary>
        /// Closes an open pick-list; returns true when one was open.
        /// </summary>
        public bool TryCloseChooser()
        {
            // At most one pick-list is closed per call, Party first, so a caller can close an open
            // list before closing the page.
            if (PopupParty.IsOpen) { PopupParty.IsOpen = false; return true; }
            if (PopupBank.IsOpen)  { PopupBank.IsOpen  = false; return true; }
            return false;
        }

        /// <summary>
        /// The single discard gate: asks before closing when there are unsaved changes.
        /// </summary>
        public bool ConfirmDiscard()
        {
            // Close/save races must not overlap on the same dirty state.
            if (_saving) return false;
            // A missing view model or an unchanged draft closes without asking.
            if (viewModel == null || !viewModel.IsDirty) return true;
            _askingDiscard = true;
            try
            {
                // No is the default answer, so an accidental Enter keeps the draft; the type name
                // is lower-cased, e.g. "Receipt" reads as "receipt voucher".
                return PopupService.Instance.AskYesNoDefaultNo(
                    $"This {viewModel.VchTypeName.ToLowerInvariant()} voucher has not been saved.\n\n" +
                    "What you have entered will be discarded. Close it anyway?",
                    "Create Voucher");
            }
            finally
            {
                _askingDiscard = false;
            }
        }

        /// <summary>
        /// Global Ctrl+S. Valid drafts save without moving focus; invalid drafts explain the
        /// blocker.
        /// </summary>
        public bool TrySaveFromShortcut()
        {
            // Every branch returns true, including when a save or discard prompt is already in
            // progress and nothing is done.
            if (viewModel == null || _saving || _askingDiscard)
                return true;
            if (!viewModel.CanSave)
            {
                showBlockedReason();
                return true;
            }
            viewModel.OkCommand?.Execute(null);
            return true;
        }
        private void focusField(string field)
        {
            // An unknown or null field name leaves focus where it is.
            switch (field)
            {
                case "Party": TxtParty.Focus(); break;
                case "Bank": TxtBank.Focus(); break;
                case "Amount": TxtAmount.Focus(); break;
                case "Date": TxtDate.Focus(); break;
            }
        }

        /// <summary>
        /// Accounts-only picker: recType 107, fixed list, 10 rows.
        /// </summary>
        private void initAccountPicker(Presentation.Controls.QuaraNex txt, ListBox lst, Border popupCard)
        {
            var help = new CBrHelp1 { RecType = 107, MaxElmt = 10, ShowAllMasters = false };
            lst.Visibility = Visibility.Visible;
            lst.Items.Clear();

            txt.BoxType = (short)EnumBoxType.StringLabel;
            txt.MasterType = (short)EnumMasterType.ACCOUNT;
            txt.MaxChar = 40;
            txt.MaxElmt = 10;
            txt.ShowListAtStartup = true;
            // The browse settings go to the text box first, then the list box is attached as its
            // drop-down.
            txt.UpdateBrowse(help);
            txt.UpdateListBox(lst);

            Presentation.Services.ThemeManager.Attach(popupCard);
            Presentation.Services.ThemeManager.Attach(lst);
        }

        // ── Save → create the actual voucher + sync it ─────────────────

        private async void onSaveRequested(object sender, EventArgs e)
        {
            // The flag is checked and set synchronously, before any await, so overlapping requests
            // cannot both reach the posting step.
            if (_saving) return;
            _saving = true;

            double amount = viewModel.ParsedAmount;
            DateTime? date = viewModel.ParsedDate;
            // Amount and date are checked again at save time; on failure the flag is cleared so
            // the user can correct the draft and retry.
            if (amount <= 0 || date == null)
            {
                _saving = false;
                PopupService.Instance.ShowWarning("Create Voucher", viewModel.BlockedReason, null);
                return;
            }

            short vchType = viewModel.VchType;

            string vchTypeName;
            // If the type name lookup fails, the save still goes ahead with an empty name.
            try { vchTypeName = CommonFnc.vchType2FullName(vchType) ?? ""; } catch { vchTypeName = ""; }

            // Field values are read into locals on the UI thread before the awaits below.
            string partyName = (viewModel.PartyName ?? "").Trim();
            string bankName  = (viewModel.BankName ?? "").Trim();
            string instrument = viewModel.Instrument;
            string narration  = viewModel.Narration;
            string statementId = viewModel.StatementId;
            bool isDeposit = viewModel.IsDeposit;

            // A new voucher must land in the open financial year.
            string fyErr;
            // The checker's own message is shown when it supplies one; otherwise a default
            // explains the year rule.
            if (!CommonFunctions.ValidDateInCurFY(date.Value, "Voucher date", out fyErr))
            {
                _saving = false;
                PopupService.Instance.ShowWarning("Create Voucher",
                    string.IsNullOrWhiteSpace(fyErr) ? "The voucher date is outside the current financial year." : fyErr,
                    null);
                return;
            }

            // The overlay text changes for each stage, and HideBusyOverlay is called on every exit
            // path after this point: post failure, normal finish and the outer catch.
            PopupService.Instance.ShowBusyOverlay("Saving voucher…");
            try
            {
                // ── Post ───────────────────────────────────────────────
                BankRecoVoucherPostResult post = await Task.Run(() =>
                    new BankRecoVoucherPoster().Post(vchType, partyName, bankName, amount, date.Value,
                        instrument, narration, isDeposit));

                // On a failed post the method returns early, and the finally block clears _saving
                // because _savedOk is still false, so the user can retry.
                if (!post.Ok)
                {
                    PopupService.Instance.HideBusyOverlay();
                    PopupService.Instance.ShowError("Create Voucher",
                        string.IsNullOrWhiteSpace(post.Error) ? "The voucher could not be saved." : post.Error, null);
                    return;
                }

                // ── Export + sync ──────────────────────────────────────
                PopupService.Instance.ShowBusyOverlay("Syncing voucher…");
                UnreconciledEntryDTO createdEntry = null;
                bool syncOk = await Task.Run(() =>
                {
                    try
                    {
                        // VchType here is the text "receipt" or "payment", taken from the deposit
                        // direction, not the numeric type that was posted.
                        createdEntry = new UnreconciledEntryDTO
                        {
                            VchId = (int)post.VchCode,
                            VchType = viewModel.IsDeposit ? "receipt" : "payment",
                            VchTypeName = vchTypeName,
                            VchDate = date.Value,
                            PartyName = partyName,
                            ReferenceNo = (instrument ?? "").Trim(),
                            Amount = amount,
                            Narration = narration ?? ""
                        };

                        // A one-entry file is written under the bank name, and its path is what
                        // SyncVouchers receives.
                        string path = BankRecoExportService.WriteNdjsonGz(new[] { createdEntry }, bankName);

                        string err = null;
                        bool synced = false;
                        // The error text is discarded; only the synced flag decides the result of
                        // this stage.
                        new BankRecoService().SyncVouchers(statementId, path, ref err, ref synced);
                        return synced;
                    }
                    catch (Exception ex)
                    {
                        // Non-fatal: the voucher is already saved.
                        CommonFnc.logErrorToFile("[BANKRECO] create-voucher sync failed",
                            $"statement_id={statementId} | vch={post.VchCode}", ex);
                        // Any exception in export or sync becomes false, and the save flow goes on
                        // to report the voucher as saved but unsent.
                        return false;
                    }
                });

                CreatedVoucher = createdEntry; // null when not synced — the window still pops back to the grid
                // Only a successful sync unlocks the matching step below.
                SentForMatching = syncOk;
                bool autoMatched = false;

                // ── Match the posted voucher to the statement line ─────
                // A failure here is reported, not fatal: the voucher is already saved.
                if (syncOk && !string.IsNullOrWhiteSpace(statementId) && viewModel.TxnId > 0)
                {
                    // The ids are copied into locals for use inside the background lambda.
                    long txnId = viewModel.TxnId;
                    long vchCode = post.VchCode;
                    PopupService.Instance.ShowBusyOverlay("Matching voucher…");
                    autoMatched = await Task.Run(() =>
                    {
                        try
                        {
                            var svc = new BankRecoService();
                            string err2 = null;
                            bool synced2 = false;
                            // AddVoucher registers the posted voucher and returns its
                            // vch_primary_key; MatchVoucher then matches that key.
                            JObject resp = svc.AddVoucher(statementId, vchCode.ToString(),
                                BankRecoVoucherPoster.VchTypeApiName(vchType), ref err2, ref synced2);
                            // If registration fails, no match is attempted and the result is
                            // false.
                            if (!synced2) return false;

                            // The key is looked up under data.vch first, then at the top level;
                            // e.g. {"data":{"vch":{"vch_primary_key":42}}} gives 42. A missing or
                            // non-positive key ends the step as unmatched.
                            JToken key = resp?["data"]?["vch"]?["vch_primary_key"] ?? resp?["vch_primary_key"];
                            long newVchCode = key == null ? 0 : key.ToObject<long>();
                            if (newVchCode <= 0) return false;

                            string mErr = null;
                            bool mOk = false;
                            // The match uses the key returned by the service, not the local
                            // VchCode that was posted.
                            svc.MatchVoucher(statementId, txnId, newVchCode,
                                "uncleared_to_cleared", ref mErr, ref mOk);
                            return mOk;
                        }
                        catch (Exception ex)
                        {
                            CommonFnc.logErrorToFile("[BANKRECO] create-voucher auto-match failed",
                                $"statement_id={statementId} | txn={txnId} | vch={vchCode}", ex);
                            return false;
                        }
                    });
                }

                // The overlay is hidden before the audit log and summary popup, whatever the sync
                // and match results were.
                PopupService.Instance.HideBusyOverlay();

                // ── Close the register, pop back to the grid ───────────
                try { BusyObj.os.SaveDataImportExportUserLog("M06-05-03", "", 3, $"Smart Bank Reconciliation - created {viewModel.VchTypeName} voucher {post.VchCode} for {partyName}" + (string.IsNullOrWhiteSpace(statementId) ? "" : $" (statement {statementId})")); } catch (Exception ex) { CommonFnc.logErrorToFile("[BANKRECO] create-voucher audit log failed", "", ex); }
                // Set only after every stage has finished, so a caller reading AutoMatched sees
                // the final result.
                AutoMatched = autoMatched;

                string created = $"{viewModel.VchTypeName} voucher saved" +
                                 (string.IsNullOrWhiteSpace(post.VchNo) ? "" : $" (No. {post.VchNo})");
                // Three outcomes give three messages: matched to this line; synced but needing a
                // manual match; or saved but not synced.
                string msg = autoMatched
                    ? created + " and matched to this bank entry."
                    : syncOk
                        ? created + " and added to the voucher list — pick it there and press Enter to match it."
                        : created + ", but it could not be sent for matching. The voucher is safely in your books; " +
                          "re-run the reconciliation to match it.";

                // Set before the popup, so the finally block keeps _saving true; the page then
                // closes only through the popup's callback.
                _savedOk = true;
                PopupService.Instance.ShowInfo("Create Voucher", msg,
                    () => RequestClose?.Invoke(this, true));
            }
            catch (Exception ex)
            {
                // Handles exceptions that the inner stage handlers do not catch; the overlay is
                // hidden and a generic error is shown, and the finally block allows a retry.
                PopupService.Instance.HideBusyOverlay();
                CommonFnc.logErrorToFile("[BANKRECO] create-voucher save failed",
                    $"statement_id={statementId} | type={vchType}", ex);
                PopupService.Instance.ShowError("Create Voucher",
                    "The voucher could not be saved. Please try again.", null);
            }
            finally
            {
                // Cleared only on failure paths; after a successful save the page stays locked.
                if (!_savedOk) _saving = false;
            }
        }

        // ── Parsers ─────────────────────────────────────────────────────

        private static double parseAmount(string s)
        {
            // A blank input gives 0.
            if (string.IsNullOrWhiteSpace(s)) return 0;
            var sb = new StringBuilder();
            // Only digits and '.' are kept, so "1,234.50" becomes "1234.50" and parses to 1234.5.
            // A minus sign is dropped, so "-5" gives 5. Text that still fails to parse, such as
            // "1.2.3", leaves val at 0.
            foreach (char c in s) if (char.IsDigit(c) || c == '.') sb.Append(c);
            double.TryParse(sb.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out double val);
            return val;
        }

        private static DateTime parseDate(string s)
        {
            // Blank input falls back to today, as does text that matches no format.
            if (string.IsNullOrWhiteSpace(s)) return DateTime.Today;
            // The exact formats are tried first, with month names in invariant (English) form,
            // then a general invariant parse.
            string[] formats = { "dd-MMM-yy", "dd-MMM-yyyy", "dd-MM-yyyy", "dd/MM/yyyy", "yyyy-MM-dd" };
            if (DateTime.TryParseExact(s.Trim(), formats, CultureInfo.InvariantCulture,
                                       DateTimeStyles.None, out DateTime dt)) return dt;
            if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt)) return dt;
            return DateTime.Today;
        }

        // ── Dates & buttons ─────────────────────────────────────────────

        private void OpenCalendar_Click(object sender, RoutedEventArgs e)
        {
            // The current text is used as both ends of the range dialog, and only the chosen
            // from-date is written back in the view model's format.
            var current = frmAIBankRecoCreateVoucherViewModel.ParseDate(viewModel.Date);
            var dialog = new CustomDateRangeDialog(current, current, true, null, null, "Select Date");
            if (dialog.ShowDialog(CalendarButton) == true && dialog.SelectedFromDate != null)
                viewModel.Date = frmAIBankRecoCreateVoucherViewModel.FormatDate(dialog.SelectedFromDate.Value);
        }

        /// <summary>
        /// The Close button goes through the view model's QuitCommand rather than raising
        /// RequestClose directly.
        /// </summary>
        private void BtnClose_Click(object sender, RoutedEventArgs e) =>
            viewModel.QuitCommand?.Execute(null);
    }
}
