/*
 * Confirms a BDEP ID change by checking passwords for the old and new IDs passed in. Create mode
 * needs only the old ID's password. F2 first requires a non-empty old password, then
 * OkButton_Click checks each pair with BDEPService.CheckBDEPLogin. A failure shows an error whose
 * callback refocuses that password box; success sets EntryDone and raises RequestClose. While
 * editing, LostKeyboardFocus handlers warn on empty passwords, except when focus is moving to
 * Cancel or a popup is open. Return clicks a focused button or else moves focus to the next
 * control.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Controller.Services;
using Presentation.Commands;
using Presentation.Services;

namespace Presentation.Views
{
    public partial class FrmValidateBDEPChange : Page, INotifyPropertyChanged
    {

        // ----------------- Result Flags -----------------
        public bool EntryDone { get; private set; }

        // ----------------- Data Properties -----------------
        public string OldBDEPID { get; set; }
        /// <summary>
        /// Passed in by the caller; only the passwords are typed on this page.
        /// </summary>
        public string NewBDEPID { get; set; }
        public string OldPassword { get; set; }
        public string NewPassword { get; set; }

        // CREATE MODE: if true, only the old BDEP ID password needs to be entered.
        public bool IsCreateMode { get; set; } = false;

        // Visibility for new BDEP ID and password fields (hidden in CREATE MODE)
        public Visibility NewBDEPFieldsVisibility => IsCreateMode ? Visibility.Collapsed : Visibility.Visible;


        // ----------------- Constructor -----------------
        public FrmValidateBDEPChange(string oldBdepId, string newBdepId, bool isCreateMode = false)
        {
            InitializeComponent();

            // Attach themed background so the page follows the theme's Background.
            ThemeManager.Attach(this);

            OldBDEPID = oldBdepId;
            NewBDEPID = newBdepId;
            OldPassword = "";
            NewPassword = "";
            // NewBDEPFieldsVisibility is computed from this flag and raises no change
            // notification, so the mode must be set before DataContext is assigned below; a later
            // change would not update the bound fields.
            IsCreateMode = isCreateMode;
            EntryDone = false;

            this.DataContext = this;

            this.PreviewKeyDown += (s, ev) =>
            {
                if (ev.Key == Key.Escape) 
                { 
                    CancelButton_Click(s, ev); 
                    ev.Handled = true; 
                }
                else if (ev.Key == Key.F2)
                {
                    // Validate before submitting
                    if (string.IsNullOrEmpty(OldPassword))
                    {
                        PopupService.Instance.FieldInvalidMsg("Please specify a valid Old BDEP ID password.", "Invalid Data !!");
                        TxtOldPassword.Focus();
                    }
                    else
                    {
                        OkButton_Click(s, ev);
                    }
                    ev.Handled = true;
                }
                else if (ev.Key == Key.Return)
                {
                    // A focused button is clicked by raising ClickEvent on it. Any other focused
                    // element moves focus forward, which in turn runs the LostKeyboardFocus checks
                    // on the password boxes.
                    var focused = Keyboard.FocusedElement as UIElement;
                    if (focused is System.Windows.Controls.Primitives.ButtonBase btn)
                    {
                        btn.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                    }
                    else if (focused != null)
                    {
                        focused.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    }
                    ev.Handled = true;
                }
            };
        }

        // ----------------- Popup Handling -----------------
        private bool _isPopupOpen;
        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set { _isPopupOpen = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsPopupOpen))); }
        }

        private object? _currentPopupPage;
        public object? CurrentPopupPage
        {
            get => _currentPopupPage;
            set { _currentPopupPage = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentPopupPage))); }
        }

        public void OpenPopup(object page)
        {
            CurrentPopupPage = page;
            IsPopupOpen = true;
        }

        public void ClosePopup()
        {
            CurrentPopupPage = null;
            IsPopupOpen = false;
        }

        public event EventHandler RequestClose;
        public event PropertyChangedEventHandler PropertyChanged;

        // ----------------- Focus Helpers -----------------
        private bool IsLeavingToCancel(KeyboardFocusChangedEventArgs e)
            => e.NewFocus is DependencyObject d && IsDescendantOf(d, BtnCancel);

        /// <summary>
        /// Walks up from child, using the logical parent when there is no visual parent. It returns
        /// true as soon as ancestor is reached, child itself included, and false at the root.
        /// </summary>
        private static bool IsDescendantOf(DependencyObject child, DependencyObject ancestor)
        {
            while (child != null)
            {
                if (child == ancestor) return true;
                child = System.Windows.Media.VisualTreeHelper.GetParent(child)
                        ?? System.Windows.LogicalTreeHelper.GetParent(child);
            }
            return false;
        }

        // ----------------- Field Validation on Focus Lost -----------------
        private void TxtOldPassword_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Moving to Cancel skips the check so the user can cancel with an empty field, and an
            // open popup skips it so warnings do not pile up.
            if (IsLeavingToCancel(e)) return;
            if (IsPopupOpen) return;
            if (string.IsNullOrEmpty(OldPassword))
            {
                PopupService.Instance.FieldInvalidMsg("Please specify a valid Old BDEP ID Password.", "Invalid Data !!");
                // The refocus is queued at Input priority so it runs after the current focus
                // change has finished, rather than inside it.
                Dispatcher.BeginInvoke(new Action(() => TxtOldPassword.Focus()),
                                      System.Windows.Threading.DispatcherPriority.Input);
            }
        }

        private void TxtNewPassword_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // In create mode the new-password box is hidden, so its emptiness is never reported.
            if (IsCreateMode) return;
            if (IsLeavingToCancel(e)) return;
            if (IsPopupOpen) return;
            if (string.IsNullOrEmpty(NewPassword))
            {
                PopupService.Instance.FieldInvalidMsg("Please specify a valid New BDEP ID Password.", "Invalid Data !!");
                Dispatcher.BeginInvoke(new Action(() => TxtNewPassword.Focus()),
                                      System.Windows.Threading.DispatcherPriority.Input);
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // msg holds the service's explanation and is shown as the body of the error popup.
            string msg;
            Controller.DTOs.BDEPConfigDTO matchedDTO;

            // Validate OLD BDEP ID Password
            if (!BDEPService.Instance.CheckBDEPLogin(OldBDEPID, OldPassword ?? "", out msg, out matchedDTO))
            {
                // Here we wire the popup service to show an error message with a callback to focus the old password field
                PopupService.Instance.ShowError("Old BDEP ID Invalid Credential !", msg, () =>
                {
                    Dispatcher.BeginInvoke(new Action(() => TxtOldPassword.Focus()), System.Windows.Threading.DispatcherPriority.Input);
                });
                return;
            }

            // Create mode skips the second check, so only the old ID's credentials decide the
            // result.
            if (!IsCreateMode)
            {
                // Validate NEW BDEP ID Password
                if (!BDEPService.Instance.CheckBDEPLogin(NewBDEPID, NewPassword ?? "", out msg, out matchedDTO))
                {
                    // Here we wire the popup service to show an error message with a callback to focus the new password field
                    PopupService.Instance.ShowError("New BDEP ID Invalid Credential !", msg, () =>
                    {
                        Dispatcher.BeginInvoke(new Action(() => TxtNewPassword.Focus()), System.Windows.Threading.DispatcherPriority.Input);
                    });
                    return;
                }
            }
            // Reached only when every required login check passed; EntryDone is set before
            // RequestClose so listeners see true.
            EntryDone = true;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            EntryDone = false;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Public form of Cancel for a host: same result as Escape, with EntryDone false and
        /// RequestClose raised.
        /// </summary>
        public void RequestCancel()
        {
            EntryDone = false;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }
    }
}
