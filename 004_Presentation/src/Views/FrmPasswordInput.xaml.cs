using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Presentation.Commands;
using Presentation.Services;

namespace Presentation.Views
{
    /// <summary>
    /// Code-behind for FrmPasswordInput.xaml — a password input dialog.
    ///
    ///  * Enter or F2 -> confirm (OK)
    ///  * Escape       -> cancel
    ///  * Empty password is allowed.
    /// </summary>
    public partial class FrmPasswordInput : Page
    {
        private string _title;
        private string _message;

        public bool DisableNavigationOnClose { get; set; } = false;

        public event System.EventHandler<bool> RequestClose;

        /// <summary>
        /// Whether the user confirmed (true) or cancelled (false).
        /// Only meaningful after RequestClose has fired.
        /// </summary>
        public bool IsConfirmed { get; private set; } = false;

        /// <summary>
        /// The password entered by the user. Empty string if empty or
        /// cancelled.
        /// </summary>
        public string EnteredPassword { get; private set; } = "";

        public ICommand OkCommand { get; }

        public FrmPasswordInput(string title, string message)
        {
            _title = title;
            _message = message;

            OkCommand = new RelayCommand(() => DoClose(true));

            InitializeComponent();
            ThemeManager.Attach(this);

            TitleBlock.Text = _title;
            MessageBlock.Text = _message;

            this.Loaded += FrmPasswordInput_Loaded;
            this.PreviewKeyDown += FrmPasswordInput_PreviewKeyDown;
        }

        /// <summary>
        /// Focus is queued at Input priority instead of being set directly, so it runs after the
        /// Loaded handlers have finished.
        /// </summary>
        private void FrmPasswordInput_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus the PasswordBox itself so the user can start typing
            // immediately.
            Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
            {
                PasswordInput.Focus();
            }));
        }

        private void FrmPasswordInput_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter/F2 -> confirm, Escape -> cancel.
            if (e.Key == Key.Escape)
            {
                DoClose(false);
                e.Handled = true;
            }
            else if (e.Key == Key.Return || (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None))
            {
                DoClose(true);
                e.Handled = true;
            }
        }

        /// <summary>
        /// PasswordBox.Password is not a dependency property and can't be bound, so the value is
        /// copied here on every change.
        /// </summary>
        private void PasswordInput_PasswordChanged(object sender, RoutedEventArgs e)
        {
            EnteredPassword = PasswordInput.Password;
        }

        private void SecondaryButton_Click(object sender, RoutedEventArgs e)
        {
            DoClose(false);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            DoClose(false);
        }

        /// <summary>
        /// IsConfirmed is set before RequestClose fires, so handlers read the final outcome. A
        /// cancel clears EnteredPassword, so a password typed before Escape, the X button or the
        /// secondary button is not handed back.
        /// </summary>
        private void DoClose(bool confirmed)
        {
            IsConfirmed = confirmed;
            if (!confirmed) EnteredPassword = "";
            RequestClose?.Invoke(this, confirmed);
        }
    }
}
