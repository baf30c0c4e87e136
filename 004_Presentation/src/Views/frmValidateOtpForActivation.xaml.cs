/*
 * Verifies a user's identity before activation by collecting mobile plus email, or mobile plus
 * pincode in demo mode, and checking OTPs typed into single-digit boxes. The constructor wires
 * blur-time validation and digit-only filters, then subscribes `OnVmPropertyChanged` to the view
 * model. That handler moves focus or runs `ValidateIdentityCommand` as fields become complete. The
 * OTP box handlers move focus forward on each digit and back on Backspace. They submit once the
 * last needed box is filled: four mobile digits in demo mode, otherwise all eight. Escape disposes
 * the view model and returns to the activation page.
 */
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
 
namespace Presentation.Views
{
    public partial class frmValidateOtpForActivation : Page
    {
        /// <summary>
        /// Shared by all handlers; disposed in `goBackToActivate` before leaving the page.
        /// </summary>
        private frmValidateOtpForActivationViewModel _vm;
        /// <summary>
        /// Prevents a second dealer-code popup while one is open; cleared by the popup's close
        /// handler.
        /// </summary>
        private bool _dealerPopupOpen = false;
 
        public frmValidateOtpForActivation(string activationKey, DateTime serverDate,
            bool isReactivation = false, string registeredMobile = null,
            string registeredEmail = null, bool isDemo = false)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
 
            // Constructor arguments are passed straight through; `IsDemo` and `IsReactivation` are
            // then read back from the view model.
            _vm = new frmValidateOtpForActivationViewModel(
                activationKey, serverDate, isReactivation,
                registeredMobile, registeredEmail, isDemo);
            DataContext = _vm;
 
            // Reactivation: auto-send OTP once page is rendered; otherwise focus the mobile field
            Loaded += (_, __) => Dispatcher.BeginInvoke(
                new System.Action(() => { if (_vm.IsReactivation) _vm.TriggerAutoSendOtpIfReactivation(); else TxtMobile.Focus(); }),
                System.Windows.Threading.DispatcherPriority.ApplicationIdle);
 
            // Validation runs only when the user presses Tab or clicks away (LostFocus).
            TxtMobile.LostFocus += (_, __) => _vm.ValidateMobile();
            // `IsDemo` is read once here, so each page instance wires either pincode or email blur
            // validation, never both.
            if (_vm.IsDemo)
                TxtPincode.LostFocus += (_, __) => _vm.ValidatePincode();
            else
                TxtEmail.LostFocus += (_, __) => _vm.ValidateEmail();
 
            // Only digits allowed in mobile/pincode — blocks letters, symbols and &
            TxtMobile.PreviewTextInput += (_, e) =>
            {
                // `e.Text` is the composed input chunk; the pattern needs one or more digits and
                // nothing else, so letters or symbols are dropped.
                if (!System.Text.RegularExpressions.Regex.IsMatch(e.Text, @"^\d+$"))
                    e.Handled = true;
            };
            // Pasting non-text data is cancelled outright. A text paste is accepted only if every
            // character is a digit, so "98 76" is rejected as a whole.
            DataObject.AddPastingHandler(TxtMobile, (_, e) =>
            {
                if (!e.DataObject.GetDataPresent(typeof(string)))
                { e.CancelCommand(); return; }
                var pasted = e.DataObject.GetData(typeof(string)) as string ?? "";
                if (!System.Text.RegularExpressions.Regex.IsMatch(pasted, @"^\d+$"))
                    e.CancelCommand();
            });
            // Pincode gets the same digit-only typing and paste filters, but only in demo mode
            // where that box is used.
            if (_vm.IsDemo)
            {
                TxtPincode.PreviewTextInput += (_, e) =>
                {
                    if (!System.Text.RegularExpressions.Regex.IsMatch(e.Text, @"^\d+$"))
                        e.Handled = true;
                };
                DataObject.AddPastingHandler(TxtPincode, (_, e) =>
                {
                    if (!e.DataObject.GetDataPresent(typeof(string)))
                    { e.CancelCommand(); return; }
                    var pasted = e.DataObject.GetData(typeof(string)) as string ?? "";
                    if (!System.Text.RegularExpressions.Regex.IsMatch(pasted, @"^\d+$"))
                        e.CancelCommand();
                });
            }
 
            // Drives the automatic focus moves and submissions in `OnVmPropertyChanged`.
            _vm.PropertyChanged += OnVmPropertyChanged;
 
            PreviewKeyDown += (_, e) =>
            {
                if (e.Key == Key.Escape) { goBackToActivate(); e.Handled = true; return; }
                // The dealer-code shortcut is active only in demo mode.
                if (e.Key == Key.F4 && _vm.IsDemo) { showDealerCodePopup(); e.Handled = true; return; }
            };
        }
 
        /// <summary>
        /// Same flow as the license page's popup: seed the current dealer code, store the result
        /// only on success, and close regardless.
        /// </summary>
        private void showDealerCodePopup()
        {
            if (_dealerPopupOpen) return;
            _dealerPopupOpen = true;
 
            var popup = new frmGetText(GetTextFormType.DealerCode, true);
            var gvm = popup.ViewModel;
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
 
        private void BtnClose_Click(object sender, RoutedEventArgs e) => goBackToActivate();
 
        private void goBackToActivate()
        {
            // Disposed before navigating, since this page is abandoned for a new `frmActivate`.
            _vm.Dispose();
            MainWindow.ShowActivationPage(new frmActivate());
        }
 
        // ── OTP box focus flow ────────────────────────────────────────────────
 
        private void OnVmPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Acts only before an OTP has been sent, and only when the number is exactly 10
            // characters, e.g. on the tenth digit.
            if (e.PropertyName == nameof(_vm.MobileNumber))
            {
                // Guard: only auto-validate when exactly 10 digits — prevents validation
                // firing on every keystroke as user types a longer number
                if (_vm.IsOtpSent || (_vm.MobileNumber?.Length ?? 0) != 10) return;
                // Demo mode needs only mobile and pincode, so a complete pair submits directly;
                // otherwise focus moves to the missing field.
                if (_vm.IsDemo)
                {
                    // Demo: mobile complete → if pincode already typed, auto-submit;
                    // otherwise focus the pincode field.
                    if ((_vm.Pincode?.Length ?? 0) == 6)
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // The command runs later on the dispatcher, so CanExecute is rechecked
                            // against the state at that moment.
                            if (_vm.ValidateIdentityCommand.CanExecute(null))
                                _vm.ValidateIdentityCommand.Execute(null);
                        }), System.Windows.Threading.DispatcherPriority.Input);
                    else
                        Dispatcher.BeginInvoke(new Action(() => TxtPincode.Focus()),
                            System.Windows.Threading.DispatcherPriority.Input);
                }
                else
                {
                    // Non-demo mode goes on to the email field once the mobile number is complete.
                    Dispatcher.BeginInvoke(new Action(() => TxtEmail.Focus()),
                        System.Windows.Threading.DispatcherPriority.Input);
                }
            }
            else if (e.PropertyName == nameof(_vm.Pincode))
            {
                // Only auto-send on a 6-digit pincode with a complete mobile number
                if (_vm.IsDemo && !_vm.IsOtpSent
                    && (_vm.Pincode?.Length ?? 0) == 6
                    && (_vm.MobileNumber?.Length ?? 0) == 10)
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Mirrors the mobile branch: whichever of the two fields completes last
                        // triggers the submit.
                        if (_vm.ValidateIdentityCommand.CanExecute(null))
                            _vm.ValidateIdentityCommand.Execute(null);
                    }), System.Windows.Threading.DispatcherPriority.Input);
            }
            else if (e.PropertyName == nameof(_vm.IsOtpSent) && _vm.IsOtpSent)
            {
                // Once the OTP is sent, the user is moved to the first mobile OTP box.
                Dispatcher.BeginInvoke(new Action(() => TxtMobileOtp1.Focus()),
                    System.Windows.Threading.DispatcherPriority.Input);
            }
        }
 
        // PreviewTextInput: block non-digits before they enter the box
        private void OtpBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Accepts exactly one digit per composition; anything else is swallowed.
            if (!System.Text.RegularExpressions.Regex.IsMatch(e.Text, @"^\d$"))
            { e.Handled = true; return; }
 
            // Clear existing digit before new one is typed (single-char replace)
            if (sender is TextBox tb && tb.Text.Length == 1)
                tb.Clear();
        }
 
        // TextChanged: fires after valid digit is committed — advance to next box
        private void OtpBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only a box holding one character advances; the Clear in the preview handler raises
            // this with length 0 and returns here.
            if (!(sender is TextBox tb) || tb.Text.Length != 1) return;
 
            // Order runs mobile 1 to 4, then email 1 to 4.
            if      (tb == TxtMobileOtp1) TxtMobileOtp2.Focus();
            else if (tb == TxtMobileOtp2) TxtMobileOtp3.Focus();
            else if (tb == TxtMobileOtp3) TxtMobileOtp4.Focus();
            else if (tb == TxtMobileOtp4)
            {
                // In demo mode only the mobile OTP is used, so the fourth mobile digit submits
                // without the CanExecute check used elsewhere.
                if (_vm.IsDemo)
                    // Mobile OTP complete, Demo mode → auto-submit without going to Email OTP
                    _vm.ValidateIdentityCommand.Execute(null);
                else
                    TxtEmailOtp1.Focus();
            }
            else if (tb == TxtEmailOtp1) TxtEmailOtp2.Focus();
            else if (tb == TxtEmailOtp2) TxtEmailOtp3.Focus();
            else if (tb == TxtEmailOtp3) TxtEmailOtp4.Focus();
            else if (tb == TxtEmailOtp4)
            {
                // All 8 boxes full — auto-submit
                _vm.ValidateIdentityCommand.Execute(null);
            }
        }
 
        // PreviewKeyDown Back on empty box → move to previous box
        private void OtpBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only Backspace on an already empty box steps back; a box with a digit lets Backspace
            // delete it normally.
            if (!(sender is TextBox tb) || e.Key != Key.Back || tb.Text.Length != 0) return;
 
            if      (tb == TxtMobileOtp2) TxtMobileOtp1.Focus();
            else if (tb == TxtMobileOtp3) TxtMobileOtp2.Focus();
            else if (tb == TxtMobileOtp4) TxtMobileOtp3.Focus();
            else if (tb == TxtEmailOtp1)  TxtMobileOtp4.Focus();
            else if (tb == TxtEmailOtp2)  TxtEmailOtp1.Focus();
            else if (tb == TxtEmailOtp3)  TxtEmailOtp2.Focus();
            else if (tb == TxtEmailOtp4)  TxtEmailOtp3.Focus();
 
            // Reached for any empty box, including the first mobile box, which has no previous
            // box, so its Backspace is simply consumed.
            e.Handled = true;
        }
    }
}
