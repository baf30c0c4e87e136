using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Presentation.Views
{
    /// <summary>
    /// Code-behind for FrmDataPathChallenge.xaml — a text input dialog with a
    /// title, a message and a label. The caller reads EnteredText after the
    /// user confirms.
    ///
    ///  * Enter or F2 -> confirm (OK)
    ///  * Escape       -> cancel
    /// </summary>
    public partial class FrmDataPathChallenge : Page
    {
        public bool DisableNavigationOnClose { get; set; } = false;

        public event System.EventHandler<bool> RequestClose;

        /// <summary>
        /// Whether the user confirmed (true) or cancelled (false).
        /// Only meaningful after RequestClose has fired.
        /// </summary>
        public bool IsConfirmed { get; private set; } = false;

        /// <summary>
        /// The text entered by the user. Empty string on cancel.
        /// </summary>
        public string EnteredText { get; private set; } = "";

        public FrmDataPathChallenge(string title, string message, string label)
        {
            InitializeComponent();

            TitleBlock.Text = title;
            MessageBlock.Text = message;
            LabelBlock.Text = label;

            this.Loaded += FrmDataPathChallenge_Loaded;
            this.PreviewKeyDown += FrmDataPathChallenge_PreviewKeyDown;
        }

        /// <summary>
        /// Focus is queued at Input priority, as in the password dialog, so TextInput gets it after
        /// Loaded returns.
        /// </summary>
        private void FrmDataPathChallenge_Loaded(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
            {
                TextInput.Focus();
            }));
        }

        private void FrmDataPathChallenge_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                DoClose(false);
                e.Handled = true;
            }
            else if (e.Key == Key.Return || e.Key == Key.F2)
            {
                DoClose(true);
                e.Handled = true;
            }
        }

        private void TextInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The fallback keeps EnteredText a non-null string.
            EnteredText = TextInput.Text ?? "";
        }

        private void PrimaryButton_Click(object sender, RoutedEventArgs e)
        {
            DoClose(true);
        }

        private void SecondaryButton_Click(object sender, RoutedEventArgs e)
        {
            DoClose(false);
        }

        /// <summary>
        /// IsConfirmed is set before RequestClose so handlers see the outcome. On cancel
        /// EnteredText is reset to empty, so a confirmed empty entry and a cancel differ only by
        /// IsConfirmed.
        /// </summary>
        private void DoClose(bool confirmed)
        {
            IsConfirmed = confirmed;
            if (!confirmed) EnteredText = "";
            RequestClose?.Invoke(this, confirmed);
        }
    }
}
