/*
 * Code-behind for a backup page that creates a GDriveBackupDetBONLViewModel as its binding
 * context, then sets up two text inputs and Escape handling. A folder dialog writes the chosen
 * path into the view model. A popup list under the financial-year box writes the picked item into
 * SelectedFinYear. Escape goes back or closes the host window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.Controls;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class GDriveBackupDetBONL : Page
    {
        private GDriveBackupDetBONLViewModel _viewModel;

        public GDriveBackupDetBONL()
        {
            InitializeComponent();
            _viewModel = new GDriveBackupDetBONLViewModel();
            this.DataContext = _viewModel;
            wireEvents();
            initializeControls();
        }

        private void wireEvents()
        {
            // Preview key events tunnel down to the page before its child controls, so Escape is
            // caught even while a text box has focus.
            this.PreviewKeyDown += new KeyEventHandler(page_PreviewKeyDown);
        }

        private void initializeControls()
        {
            TxtBackupPath.BoxType = QuaraNex.TextBoxType.AlphaNumericSpace;
            TxtBackupPath.MaxChar = 100;

            TxtSelectFinYears.BoxType = QuaraNex.TextBoxType.AlphaNumericSpace;
            TxtSelectFinYears.MaxChar = 20;
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.Description = "Select Backup Path";
                dialog.ShowNewFolderButton = true;

                // BackupPath changes only when the user confirms; cancelling the dialog keeps the
                // previous path.
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    _viewModel.BackupPath = dialog.SelectedPath;
                }
            }
        }

        private void txtSelectFinYears_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupSelectFinYears.IsOpen = true;
        }

        private void txtSelectFinYears_LostFocus(object sender, RoutedEventArgs e)
        {
            // The popup stays open while the mouse is over it, so a click on the list does not
            // close it before the selection registers.
            if (!PopupSelectFinYears.IsMouseOver)
            {
                PopupSelectFinYears.IsOpen = false;
            }
        }

        private void lstSelectFinYears_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null when the selection is cleared, so in that case the view model
            // is not updated and the popup stays as it is.
            if (LstSelectFinYears.SelectedItem != null)
            {
                _viewModel.SelectedFinYear = LstSelectFinYears.SelectedItem.ToString();
                PopupSelectFinYears.IsOpen = false;
            }
        }

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                var navigationService = System.Windows.Navigation.NavigationService.GetNavigationService(this);
                // Without a navigation service or back history, Escape falls back to closing the
                // window that hosts the page.
                if (navigationService != null && navigationService.CanGoBack)
                {
                    navigationService.GoBack();
                }
                else
                {
                    var window = Window.GetWindow(this);
                    if (window != null)
                    {
                        window.Close();
                    }
                }
                // Marking the key handled stops Escape from reaching the focused control.
                e.Handled = true;
            }
        }
    }
}
