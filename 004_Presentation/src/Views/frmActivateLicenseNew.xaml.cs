/*
 * Collects the business details that complete licence activation, on top of a view model built
 * from the activation key, contact details and server date. GSTIN and pincode boxes get input
 * filters. Once the trimmed text reaches 15 or 6 characters, they call the view model's GSTIN
 * check or pincode lookup. When the view model reports autofill done, focus jumps to the finish
 * button. Leaving the GSTIN box with an unverified value shows a popup and clears it. Escape
 * returns to the OTP page, and F4 opens a dealer-code popup guarded by `_dealerPopupOpen`.
 */
using Presentation.Controls;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.Views
{
    public partial class frmActivateLicenseNew : Page
    {
        /// <summary>
        /// Also the page's DataContext; `goBackToOtp` reads the activation key and server date back
        /// from it.
        /// </summary>
        private frmActivateLicenseNewViewModel _vm;
        /// <summary>
        /// True while the dealer-code popup is showing, so a repeated F4 does not stack a second
        /// one; reset when the popup closes.
        /// </summary>
        private bool _dealerPopupOpen = false;

        public frmActivateLicenseNew(string activationKey, string mobile, string email, DateTime serverDate)
        {
            InitializeComponent();
            ThemeManager.Attach(this);

            // The view model must exist before the Loaded handlers and event hooks below, which
            // all read from it.
            _vm = new frmActivateLicenseNewViewModel(activationKey, mobile, email, serverDate);
            this.DataContext = _vm;
            CommonFunctions.AttachGSTINInputFilter(TxtGstin);
            CommonFunctions.AttachPincodeInputFilter(TxtPincode);

            // Binds the view model's States to `LstState` and registers that list with `TxtState`
            // as its list box, shown when the page opens.
            Loaded += (_, __) =>
            {
                LstState.Visibility = Visibility.Visible;
                LstState.Items.Clear();
                TxtState.BoxType = Controls.QuaraNex.BoxTypes.LISTBOX;
                TxtState.MaxElmt = 3;
                LstState.ItemsSource = _vm.States;
                TxtState.UpdateListBox(LstState);
                TxtState.ShowListAtStartup = true;
            };

            Loaded += (_, __) =>
            {
                // ApplicationIdle runs the focus call after loading and layout work, so the GSTIN
                // box keeps focus.
                Dispatcher.BeginInvoke(new Action(() => TxtGstin.Focus()),
                           System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            };

            // Validate GSTIN once all 15 characters are entered
            TxtGstin.MyTextChanged += (s, e) =>
            {
                // Trimming first means leading or trailing spaces do not count toward the 15; null
                // text stays null and skips the check.
                string text = TxtGstin.Text?.Trim();
                // The call is not awaited; the view model handles the outcome.
                if (text?.Length == 15)
                    _vm.ValidateGstin(text);
            };

            // Lookup pincode when user finishes typing
            TxtPincode.MyTextChanged += (s, e) =>
            {
                string text = TxtPincode.Text?.Trim();
                if (text?.Length == 6)
                    _vm.LookupPincode(text);
            };

            // Input priority lets the focus move happen after pending input and binding updates
            // from the autofill.
            _vm.AutoFillCompleted += (s, e) =>
                Dispatcher.BeginInvoke(new Action(() => BtnFinishSetup.Focus()),
                           System.Windows.Threading.DispatcherPriority.Input);
            // GSTIN blur validation — re-entry guard prevents popup firing twice
            bool _showingGstinPopup = false;
            // The local flag, captured by this handler, makes any LostFocus raised while the popup
            // is up return at once.
            TxtGstin.LostFocus += (s, e) =>
            {
                if (_showingGstinPopup) return;
                var gstin = (_vm.Gstin ?? "").Trim();
                // A blank GSTIN or one the view model has verified is accepted; only a non-blank
                // unverified value reaches the popup.
                if (string.IsNullOrWhiteSpace(gstin) || _vm.IsGstinVerified) return;

                _showingGstinPopup = true;
                try
                {
                    PopupService.Instance.ShowMessageWithResultSync(
                        MessageBoxType.Attention,
                        "Invalid GSTIN",
                        "Specify a valid GSTIN or leave the field blank.",
                        "OK", "", false);

                    // Runs after the user dismisses the popup, since the call waits for it.
                    _vm.Gstin = string.Empty;
                }
                finally
                {
                    // Reset in finally so a failing popup still leaves later blur checks working.
                    _showingGstinPopup = false;
                }
                // Deferred so the box retakes focus after the current focus change has finished.
                Dispatcher.BeginInvoke(new Action(() => { Keyboard.Focus(TxtGstin); TxtGstin.Focus(); }),
                         System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            };

            // Keyboard shortcuts at page level
            PreviewKeyDown += (_, e) =>
            {
                if (e.Key == Key.Escape) { goBackToOtp(); e.Handled = true; return; }
                if (e.Key == Key.F4) { showDealerCodePopup(); e.Handled = true; return; }
            };
        }

        /// <summary>
        /// Seeds the popup with the current dealer code. It writes the result back only when the
        /// popup closes with success, and closes the popup either way.
        /// </summary>
        private void showDealerCodePopup()
        {
            if (_dealerPopupOpen) return;
            _dealerPopupOpen = true;

            var popup = new frmGetText(GetTextFormType.DealerCode, true);
            var gvm = popup.ViewModel;
            // Without a view model there is nothing to wait on, so the flag is cleared to keep F4
            // usable.
            if (gvm == null) { _dealerPopupOpen = false; return; }

            gvm.dealerCode = _vm.DealerCode ?? "";

            gvm.RequestClose += (s, success) =>
            {
                if (success) _vm.DealerCode = gvm.GetResultValue();
                PopupService.Instance.Close();
                _dealerPopupOpen = false;
            };

            PopupService.Instance.Show(popup);
        }

        // Back button — return to the OTP page
        private void BtnClose_Click(object sender, RoutedEventArgs e) => goBackToOtp();

        /// <summary>
        /// Only key and server date are passed, so the OTP page opens with its defaults: not
        /// reactivation, not demo.
        /// </summary>
        private void goBackToOtp()
        {
            MainWindow.ShowActivationPage(new frmValidateOtpForActivation(
                _vm.ActivationKey, _vm.ServerDate));
        }
    }
}
