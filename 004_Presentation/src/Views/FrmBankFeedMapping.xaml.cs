/*
 * Runs a page for adding, changing or deleting one mapping, for one bank, between a string to be
 * mapped and an account master. The caller must call SetData first to supply the mode, the bank
 * and the original values. The page then waits for F2, F8 or Esc. Save and delete check the input
 * and call OtherServicesExt. On success they fill the Result properties and IsConfirmed and raise
 * CloseRequested with true. Quitting raises it with false. The page never closes itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Controller.Helpers;
using Controller.Services;
using Presentation.Commands;
using Presentation.Controls;
using Presentation.Services;
using Controller.Constants;

namespace Presentation.Views
{
    public partial class FrmBankFeedMapping : Page
    {
        /// <summary>
        /// In Modify mode the stored row is found by the original account name and narration, so
        /// both can be edited or the row deleted.
        /// </summary>
        public enum Mode { Add, Modify }

        /// <summary>
        /// The original values below are kept as passed in, with null turned into an empty string,
        /// because Update and Delete must name the stored row even after the user has changed the
        /// text boxes.
        /// </summary>
        private Mode _mode;
        private string _bankName;
        private string _origAccName;
        private string _origNarration;
        private readonly OtherServicesExt _otherServicesExt = new OtherServicesExt();

        /// <summary>
        /// These results are only meaningful after CloseRequested fires with true: the account and
        /// string are set after a save, and ResultDeleted after a delete.
        /// </summary>
        public string ResultAccountName { get; private set; }
        public string ResultMappingString { get; private set; }
        public bool ResultDeleted { get; private set; }
        public bool IsConfirmed { get; private set; }

        /// <summary>
        /// The argument is true after a successful save or delete and false on quit; the host
        /// decides how to close the page.
        /// </summary>
        public event EventHandler<bool> CloseRequested;

        public ICommand SaveCommand { get; }
        public ICommand QuitCommand { get; }

        public FrmBankFeedMapping()
        {
            InitializeComponent();

            // The Save button and F2 both go through saveRec, so they apply the same checks.
            SaveCommand = new RelayCommand(() => saveRec());
            BtnSave.Command = SaveCommand;
            QuitCommand = new RelayCommand(() => RequestQuit());
        }

        // ── Initialise ──────────────────────────────────────────────

        public void SetData(Mode mode, string bankName, string accName, string shortNarration)
        {
            // Must run before the page is used, because saveRec and deleteRec read these fields
            // and the account box is configured here.
            _mode = mode;
            _bankName = bankName ?? string.Empty;
            _origAccName = accName ?? string.Empty;
            _origNarration = shortNarration ?? string.Empty;

            // Title text at top
            this.Title = "Mapping of Master for Bank - ' " + _bankName + " '";
            // F8 is listed only in Modify mode, matching the key handler, which ignores F8 in Add
            // mode.
            LblStatus.Text = mode == Mode.Modify
                ? "[ Esc - Quit ]     [ F2 - Done ]     [ F8 - Delete ]"
                : "[ Esc - Quit ]     [ F2 - Done ]";

            configureAccountPicker();
            configureMappingStringEditor();

            TxtAccount.Text = _origAccName;
            TxtMappingString.Text = _origNarration;

            // Focus on mapping string field when page loads
            this.Loaded += (s, e) => TxtMappingString.Focus();
        }

        // ── Configure QuaraNex + BrowseList combo for account ───────

        private void configureAccountPicker()
        {
            // The account box is tied to account masters (ACC_MAST), with LstAccount as its
            // attached list shown at startup; the filter values are passed through to UpdateBrowse
            // unchanged.
            var filter = new CBrHelp1
            {
                MaxElmt = 8,
                ShowAllMasters = false,
                RecType = 1
            };

            LstAccount.Visibility = Visibility.Visible;
            LstAccount.Items.Clear();
            TxtAccount.BoxType = 5;
            TxtAccount.MasterType = MasterConstants.ACC_MAST;
            TxtAccount.MaxChar = 40;
            TxtAccount.MaxElmt = 8;
            TxtAccount.UpdateBrowse(filter, false);
            TxtAccount.UpdateListBox(LstAccount);
            TxtAccount.ShowListAtStartup = true;
        }

        private void configureMappingStringEditor()
        {
            TxtMappingString.BoxType = 0;
            // The string to be mapped is capped at 225 characters.
            TxtMappingString.MaxChar = 225;
        }

        // ── Save ────────────────────────────────────────────────────

        private void saveRec()
        {
            // The checks run in order: the string must be non-blank after trimming, the account
            // must be non-blank, and the account must resolve to a master. Each failure shows a
            // message, focuses the field and returns with the page still open; for example "   "
            // trims to "" and is rejected as blank.
            string stringToBeMapped = (TxtMappingString.Text ?? string.Empty).Trim();
            if (stringToBeMapped.Length == 0)
            {
                PopupService.Instance.FieldInvalidMsg("String To Be Mapped can not be blank.", "Invalid Data !!");
                TxtMappingString.Focus();
                return;
            }

            string accountName = (TxtAccount.Text ?? string.Empty).Trim();
            if (accountName.Length == 0)
            {
                PopupService.Instance.FieldInvalidMsg("Invalid Account Name", "Invalid Data !!");
                TxtAccount.Focus();
                return;
            }

            // A name that is typed but does not match an account master yields a code of zero or
            // less and gets the same message as an empty name.
            if (CommonFnc.masterName2Code(accountName, MasterConstants.ACC_MAST) <= 0)
            {
                PopupService.Instance.FieldInvalidMsg("Invalid Account Name", "Invalid Data !!");
                TxtAccount.Focus();
                return;
            }

            bool saved;
            string outMsg;

            // Add sends only the new values. Modify also sends the original account and narration
            // so the service can find and replace the existing row.
            if (_mode == Mode.Add)
            {
                saved = _otherServicesExt.SaveBankFeedMapping(_bankName, accountName, stringToBeMapped, out outMsg);
                if (saved)
                    PopupService.Instance.ShowSuccess("Saved !", "Master Mapped Successfully.");
            }
            else
            {
                saved = _otherServicesExt.UpdateBankFeedMapping(
                    _bankName,
                    _origAccName,
                    accountName,
                    _origNarration,
                    stringToBeMapped,
                    out outMsg);
                if (saved)
                    PopupService.Instance.ShowSuccess("Saved !", "Master Mapping Modified Successfully.");
            }

            // On failure the service's message is shown, or a fallback when it is blank, and the
            // page stays open with the Result properties unchanged.
            if (!saved)
            {
                PopupService.Instance.ShowWarning("Mapping Error", string.IsNullOrWhiteSpace(outMsg) ? "Failed to save mapping." : outMsg);
                return;
            }

            // The results hold the trimmed values that were actually saved.
            ResultAccountName = accountName;
            ResultMappingString = stringToBeMapped;
            IsConfirmed = true;
            CloseRequested?.Invoke(this, true);
        }

        private void deleteRec()
        {
            // Delete always acts on the original values from SetData, not on what is currently in
            // the text boxes.
            if (_mode != Mode.Modify)
                return;

            bool confirm = PopupService.Instance.AskYesNo(
                "Do you want to delete this Mapping Account Name- " + _origAccName + " , String to be Mapped- " + _origNarration + "  ?",
                "Delete Record!");
            if (!confirm)
                return;

            // The finally block restores the cursor whether the delete succeeds, fails or throws.
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                bool deleted = _otherServicesExt.DeleteBankFeedMapping(
                    _bankName,
                    _origAccName,
                    _origNarration,
                    out string outMsg);
                if (!deleted)
                {
                    PopupService.Instance.ShowWarning("Delete Error", string.IsNullOrWhiteSpace(outMsg) ? "Failed to delete mapping." : outMsg);
                    return;
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }

            // After a delete only ResultDeleted and IsConfirmed change; the account and string
            // results keep their previous values.
            ResultDeleted = true;
            IsConfirmed = true;
            CloseRequested?.Invoke(this, true);
        }

        // ── Quit ────────────────────────────────────────────────────

        public void RequestQuit()
        {
            // Esc in Page_PreviewKeyDown does the same two steps, so the caller sees one shape of
            // result for every kind of quit.
            IsConfirmed = false;
            CloseRequested?.Invoke(this, false);
        }

        /// <summary>
        /// Handled in the preview (tunnelling) phase so the page sees these keys before the focused
        /// editor does, and setting Handled keeps them from reaching it.
        /// </summary>
        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                saveRec();
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Escape)
            {
                IsConfirmed = false;
                CloseRequested?.Invoke(this, false);
                e.Handled = true;
                return;
            }

            if (e.Key == Key.F8 && _mode == Mode.Modify)
            {
                deleteRec();
                e.Handled = true;
            }
        }
    }
}
