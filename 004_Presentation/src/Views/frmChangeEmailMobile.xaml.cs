/*
 * Drives a page for changing email and mobile number through one-time codes. The view model holds
 * the state, and this code-behind handles focus, input filtering and navigation. The view model
 * talks back through its RequestClose event, which returns to the previous page, and through its
 * RequestFocusField callback, which names a box to focus. Text-change handlers move focus forward
 * once a box reaches its MaxChar length, and a four-digit code in TxtEmailOtp runs
 * ValidateOtpCommand automatically. Loading starts vm.initializeAsync after the first box is
 * focused, and unloading disposes the view model.
 */
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.Views
{
    public partial class frmChangeEmailMobile : Page
    {
        /// <summary>
        /// Kept in a field so the event handlers below and the Unloaded disposal all reach the same
        /// instance.
        /// </summary>
        frmChangeEmailMobileViewModel vm;

        public frmChangeEmailMobile()
        {
            InitializeComponent();

            ThemeManager.Attach(this);
            vm = new frmChangeEmailMobileViewModel();
            DataContext = vm;

            vm.RequestClose += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
            // The view model asks for focus by passing a box name, which setFocusToField maps to a
            // control.
            vm.RequestFocusField = setFocusToField;

            initializeControls();

            TxtNewEmail.LostFocus += (_, __) => vm.validateNewEmail();
            TxtNewMobile.LostFocus += (_, __) => vm.validateNewMobile();

            wireDigitsOnly(TxtNewMobile);
            wireDigitsOnly(TxtEmailOtp);
            wireDigitsOnly(TxtNewEmailOtp);
            wireDigitsOnly(TxtNewMobileOtp);

            // Four characters is the MaxChar set for this box, so a complete code triggers
            // validation. The call is queued at Input priority so it runs after the current
            // text-change handling, and CanExecute is checked first so a disallowed state does
            // nothing.
            TxtEmailOtp.MyTextChanged += (_, __) =>
            {
                if (TxtEmailOtp.Text?.Length >= 4)
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (vm.ValidateOtpCommand.CanExecute(null)) vm.ValidateOtpCommand.Execute(null);
                    }), System.Windows.Threading.DispatcherPriority.Input);
            };

            // When the new-email code is complete, focus goes to the mobile code box if that box
            // is enabled, otherwise straight to the update button.
            TxtNewEmailOtp.MyTextChanged += (_, __) =>
            {
                if (TxtNewEmailOtp.Text?.Length >= 4)
                {
                    if (TxtNewMobileOtp.IsEnabled) TxtNewMobileOtp.Focus();
                    else BtnValidateAndUpdate.Focus();
                }
            };

            TxtNewMobileOtp.MyTextChanged += (_, __) =>
            {
                if (TxtNewMobileOtp.Text?.Length >= 4)
                {
                    BtnValidateAndUpdate.Focus();
                }
            };

            TxtNewMobile.MyTextChanged += (_, __) =>
            {
                // Ten digits matches MaxChar for this box, so a full number moves focus to the
                // send-code button.
                if (TxtNewMobile.Text?.Length >= 10)
                {
                    BtnSendOtp.Focus();
                }
            };

            vm.PropertyChanged += (_, e) =>
            {
                // Once new codes are sent, focus lands on whichever code box is enabled,
                // preferring the email one.
                if (e.PropertyName == nameof(vm.IsNewOtpSent) && vm.IsNewOtpSent)
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (TxtNewEmailOtp.IsEnabled) TxtNewEmailOtp.Focus();
                        else TxtNewMobileOtp.Focus();
                    }), System.Windows.Threading.DispatcherPriority.Input);
            };

            Loaded += (_, __) =>
            {
                // Deferred to ApplicationIdle so it runs after higher-priority work such as layout
                // and rendering; initializeAsync is started without being awaited.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    TxtEmailOtp.Focus();
                    vm.initializeAsync();
                }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            };

            Unloaded += (_, __) => vm?.Dispose();

            PreviewKeyDown += (_, e) =>
            {
                if (e.Key == Key.Escape)
                {
                    Presentation.Services.NavigationService.Instance.GoBack();
                    // Marking the key handled keeps the Escape press from reaching other handlers
                    // after navigating back.
                    e.Handled = true;
                }
            };
        }

        private void initializeControls()
        {
            TxtSerialNo.BoxType = Controls.QuaraNex.BoxTypes.TextBox;
            TxtSerialNo.MaxChar = 20;

            TxtEmail.BoxType = Controls.QuaraNex.BoxTypes.TextBox;
            TxtEmail.MaxChar = 100;

            TxtEmailOtp.BoxType = Controls.QuaraNex.BoxTypes.DigitsTxtBox;
            TxtEmailOtp.MaxChar = 4;

            TxtNewEmail.BoxType = Controls.QuaraNex.BoxTypes.TextBox;
            TxtNewEmail.MaxChar = 100;
            TxtNewEmail.MakeTextAllSmall = true;

            TxtNewMobile.BoxType = Controls.QuaraNex.BoxTypes.DigitsTxtBox;
            TxtNewMobile.MaxChar = 10;

            TxtNewEmailOtp.BoxType = Controls.QuaraNex.BoxTypes.DigitsTxtBox;
            TxtNewEmailOtp.MaxChar = 4;

            TxtNewMobileOtp.BoxType = Controls.QuaraNex.BoxTypes.DigitsTxtBox;
            TxtNewMobileOtp.MaxChar = 4;
        }

        private void setFocusToField(string fieldName)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Any name outside this list maps to null, so nothing is focused.
                FrameworkElement target = fieldName switch
                {
                    "TxtEmailOtp" => TxtEmailOtp,
                    "TxtNewEmail" => TxtNewEmail,
                    "TxtNewMobile" => TxtNewMobile,
                    "TxtNewEmailOtp" => TxtNewEmailOtp,
                    "TxtNewMobileOtp" => TxtNewMobileOtp,
                    _ => null
                };
                target?.Focus();
            }), System.Windows.Threading.DispatcherPriority.Input);
        }

        private static void wireDigitsOnly(Controls.QuaraNex control)
        {
            control.PreviewTextInput += (_, e) =>
            {
                // Rejects typed input that is not entirely digits; for example "7" passes while
                // "a" or "7a" is blocked.
                if (!Regex.IsMatch(e.Text, "^\\d+$")) e.Handled = true;
            };
            DataObject.AddPastingHandler(control, (_, e) =>
            {
                // A paste with no string data is cancelled outright. A null string becomes empty,
                // which fails the one-or-more-digits pattern and is also cancelled.
                if (!e.DataObject.GetDataPresent(typeof(string))) { e.CancelCommand(); return; }
                if (!Regex.IsMatch((string)e.DataObject.GetData(typeof(string)) ?? "", "^\\d+$")) e.CancelCommand();
            });
        }
    }
}
