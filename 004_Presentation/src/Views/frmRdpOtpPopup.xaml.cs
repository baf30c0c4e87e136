using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Presentation.Commands;
using Presentation.Controls;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class frmRdpOtpPopup : Page
    {
        /// <summary>
        /// Every exit checks this flag, so Closed fires at most once.
        /// </summary>
        private bool _closed;
        /// <summary>
        /// Set while VerifyAsync is awaited, so auto-verify on typing and Enter/F2 can't start a
        /// second call.
        /// </summary>
        private bool _verifying;
        /// <summary>
        /// In .NET, \d matches any Unicode decimal digit, not only 0-9; char.IsDigit below does the
        /// same.
        /// </summary>
        private static readonly Regex _fourDigits = new Regex(@"^\d{4}$");

        /// <summary>Raised exactly once when the popup finishes: true = verified OK, false = cancelled.</summary>
        public event EventHandler<bool> Closed;

        /// <summary>The 4-digit OTP entered once <see cref="Closed"/> reports true.</summary>
        public string EnteredOtp { get; private set; }

        /// <summary>
        /// Supplied by the host - verifies the entered OTP.
        /// Return null when the OTP is verified OK, otherwise a display message for the user.
        /// The popup keeps itself open and clears the field on any non-null result.
        /// </summary>
        public Func<string, Task<string>> VerifyAsync { get; set; }

        public ICommand OkCommand { get; }

        public frmRdpOtpPopup(string emailInfoText)
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);
            // The page is its own DataContext so the XAML can bind to OkCommand.
            DataContext = this;

            LblInfo.Text = emailInfoText ?? string.Empty;

            OkCommand = new RelayCommand(_ => onOk());
            BtnOk.Command = OkCommand;

            // Digits only - letters are swallowed as they are typed.
            TxtOtp.PreviewTextInput += TxtOtp_PreviewTextInput;
            DataObject.AddPastingHandler(TxtOtp, TxtOtp_Pasting);

            // Verify as soon as 4 digits have been typed; OK stays for clipboard pastes.
            var textDp = DependencyPropertyDescriptor.FromProperty(
                QuaraNex.TextProperty, typeof(QuaraNex));
            textDp?.AddValueChanged(TxtOtp, onOtpTextChanged);

            Loaded += (_, __) =>
                Dispatcher.BeginInvoke((Action)(() => TxtOtp.Focus()), DispatcherPriority.Loaded);
            PreviewKeyDown += page_PreviewKeyDown;
        }

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                onCancel();
                e.Handled = true;
            }
            else if (e.Key == Key.Return || e.Key == Key.F2)
            {
                onOk();
                e.Handled = true;
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e) => onCancel();

        private void TxtOtp_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // One non-digit rejects the whole composition, not just that character.
            foreach (char c in e.Text)
            {
                if (!char.IsDigit(c))
                {
                    e.Handled = true;
                    return;
                }
            }
        }

        private void TxtOtp_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            // Non-text clipboard content is refused outright.
            if (!e.DataObject.GetDataPresent(typeof(string)))
            {
                e.CancelCommand();
                return;
            }

            string pasted = (string)e.DataObject.GetData(typeof(string));
            // Length isn't checked here; a paste that isn't exactly four digits is rejected later
            // by onOk.
            if (string.IsNullOrEmpty(pasted) || !Regex.IsMatch(pasted, @"^\d+$"))
                e.CancelCommand();
        }

        private void onOtpTextChanged(object sender, EventArgs e)
        {
            // Ignores changes during verification, including the field being cleared after a
            // mismatch.
            if (_closed || _verifying) return;

            // User is correcting their input - drop any previous mismatch message.
            clearError();

            string text = TxtOtp.Text ?? string.Empty;
            if (_fourDigits.IsMatch(text))
                onOk();
        }

        private async void onOk()
        {
            if (_closed || _verifying) return;

            // The text is trimmed here but not in onOtpTextChanged, so " 1234" only verifies
            // through OK, Enter or F2.
            string otp = (TxtOtp.Text ?? string.Empty).Trim();
            if (!_fourDigits.IsMatch(otp))
            {
                showError("Please enter the 4-digit OTP sent to your email.");
                TxtOtp.Focus();
                return;
            }

            // Verify before closing. A mismatch is recoverable:
            // keep the popup open, clear the field and let the user type again.
            if (VerifyAsync != null)
            {
                // Set before the await so any re-entry returns at the guard above.
                _verifying = true;
                Mouse.OverrideCursor = Cursors.Wait;
                string verifyError;
                try
                {
                    verifyError = await VerifyAsync(otp);
                }
                catch
                {
                    // Any exception becomes a retryable message, so a failed call never closes the
                    // popup as verified.
                    verifyError = "Could not verify OTP. Please try again.";
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                    _verifying = false;
                }

                if (_closed) return;   // cancelled while the call was in flight

                // Only null means success; an empty string also counts as a mismatch.
                if (verifyError != null)
                {
                    // Clearing first matters: the text change runs clearError, which would hide
                    // the message if it were shown before.
                    TxtOtp.Text = string.Empty;
                    showError(verifyError);
                    TxtOtp.Focus();
                    return;
                }
            }

            // With no VerifyAsync set, any four digits are accepted. The flag is set before Closed
            // fires, so a handler can't trigger a second close.
            _closed = true;
            EnteredOtp = otp;
            Closed?.Invoke(this, true);
        }

        private void onCancel()
        {
            if (_closed) return;
            _closed = true;
            // Cancel leaves EnteredOtp null, so hosts can't read a stale code.
            EnteredOtp = null;
            Closed?.Invoke(this, false);
        }

        private void showError(string message)
        {
            LblError.Text = message;
            LblError.Visibility = Visibility.Visible;
        }

        private void clearError()
        {
            if (LblError.Visibility == Visibility.Visible)
                LblError.Visibility = Visibility.Collapsed;
        }
    }
}
