using System.Windows;
using System.Windows.Input;

namespace Presentation.Views
{
    /// <summary>
    /// Minimal modal that asks the user for a password.
    ///
    /// Usage:
    /// <code>
    /// string pw = PasswordPromptWindow.PromptForPassword(
    ///     "Confirm", "Enter password to continue:", owner);
    /// if (pw == null) return;     // user cancelled
    /// </code>
    /// </summary>
    public partial class PasswordPromptWindow : Window
    {
        /// <summary>The password the user entered. Set only when the dialog returns OK; null when cancelled.</summary>
        public string EnteredPassword { get; private set; }

        public PasswordPromptWindow(string message)
        {
            InitializeComponent();
            // A blank message keeps the text defined in the markup.
            if (!string.IsNullOrWhiteSpace(message)) MessageText.Text = message;
            // Focus the password box as soon as the window appears so the
            // user can start typing without a click.
            Loaded += (s, e) => PwdBox.Focus();
        }

        /// <summary>
        /// Convenience factory: shows the modal, returns the typed password
        /// or null when the user cancelled the dialog.
        /// </summary>
        public static string PromptForPassword(string title, string message, Window owner)
        {
            var dlg = new PasswordPromptWindow(message);
            if (!string.IsNullOrWhiteSpace(title)) dlg.Title = title;
            if (owner != null) dlg.Owner = owner;
            // Null means only that the dialog was cancelled or closed. OK with an empty box
            // returns "", so callers can tell the two apart.
            return dlg.ShowDialog() == true ? dlg.EnteredPassword : null;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // The ?? "" ensures a confirmed result is never null.
            EnteredPassword = PwdBox.Password ?? "";
            DialogResult = true;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void PwdBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Return submits exactly as the OK button does.
            if (e.Key == Key.Return) OkButton_Click(sender, e);
        }
    }
}
