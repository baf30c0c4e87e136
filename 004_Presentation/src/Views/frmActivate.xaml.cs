using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Presentation.Services;
using Presentation.ViewModels;



namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for frmActivate.xaml
    /// </summary>
    public partial class frmActivate : Page
    {
        public frmActivate()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            DataContext = new frmActivateViewModel();

            // Hide the demo trial button when opened from within the app and activation is not required
            if (MainWindow.ActivationOpenedInApp && !MainWindow.RequiresActivation())
            {
                BtnStartDemoTrial.Visibility = System.Windows.Visibility.Collapsed;
            }

            // Focus is queued at Input priority so it runs after the load finishes; calling Focus
            // directly in Loaded can lose to other pending input work.
            Loaded += (sender, args) =>
            {
                Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        TxtLicenseKey.Focus();
                    }),
                    System.Windows.Threading.DispatcherPriority.Input
                );
            };

            // Escape to dismiss
            PreviewKeyDown += (s, e) =>
            {
                // Escape takes the same close path as the close button.
                if (e.Key == Key.Escape)
                {
                    closeActivation();
                    e.Handled = true;
                }
            };
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            closeActivation();
        }

        /// <summary>
        /// Two exits: in-app use only closes the overlay. At startup the dismissal flag is set
        /// before CloseActivationOverlayAndOpenDataManagement runs, so it is already true during
        /// that call.
        /// </summary>
        private void closeActivation()
        {
            if (MainWindow.ActivationOpenedInApp)
            {
                // Opened from within the app — just close the overlay
                MainWindow.CloseActivationOverlay();
                return;
            }

            // Startup activation — close and open Data Management
            MainWindow.UserDismissedStartupActivation = true;
            MainWindow.CloseActivationOverlayAndOpenDataManagement();
        }


    }
}
