/*
 * Binds the backup settings page to a new view model, navigates back when the view model asks to
 * close, and focuses the path box once the page has loaded.
 */
using Domain;
using Presentation.Controls;
using Presentation.Helpers;
using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Presentation.Views
{
    public partial class Config_Backup : Page
    {
        private Config_BackupViewModel vm;
        public Config_Backup()
        {
            InitializeComponent();
            vm = new Config_BackupViewModel();
            DataContext = vm;
            // NavigationService is null outside a navigation host, and GoBack needs a back entry,
            // so both are checked.
            vm.CloseRequested += (s, e) => { if (NavigationService != null && NavigationService.CanGoBack) NavigationService.GoBack(); };
            Loaded += Config_Backup_Loaded;
        }

        private void Config_Backup_Loaded(object sender, RoutedEventArgs e)
        {
            TxtPathForBackup.Focus();
        }
    }
}
