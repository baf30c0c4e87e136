/*
 * Window with Overwrite, Skip and Cancel buttons; each button stores its choice in UserResult and
 * closes the window.
 */
using System.Windows;

namespace Presentation.Controls
{
    public partial class SeriesExistDialog : Window
    {
        /// <summary>
        /// Defaults to Cancel, so closing the window by any means other than the three buttons
        /// reads as Cancel.
        /// </summary>
        public DialogResultType UserResult { get; private set; } = DialogResultType.Cancel;

        public SeriesExistDialog(string message, string title)
        {
            InitializeComponent();
            Title = title;
            txtMessage.Text = message;
        }

        private void Overwrite_Click(object sender, RoutedEventArgs e)
        {
            UserResult = DialogResultType.Overwrite;
            Close();
        }

        private void Skip_Click(object sender, RoutedEventArgs e)
        {
            UserResult = DialogResultType.Skip;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            UserResult = DialogResultType.Cancel;
            Close();
        }

        public enum DialogResultType
        {
            Overwrite,
            Skip,
            Cancel
        }
    }
}
