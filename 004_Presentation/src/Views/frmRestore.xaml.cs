// Hosts frmRestoreViewModel and, like
// frmBackupMaster, answers its close and login requests (the login page runs in the popup).
using Presentation.Services;
using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Presentation.Views
{
    public partial class frmRestore : Page
    {
        private readonly frmRestoreViewModel viewModel;

        public frmRestore()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            viewModel = new frmRestoreViewModel();
            DataContext = viewModel;

            viewModel.RequestClose += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();

            viewModel.RequestShowLogin += (s, e) =>
            {
                var loginPage = new FrmCheckUser(viewModel.UserProfilesForAuth, deleteCompanyMode: false);
                loginPage.LoginSuccessful += (ls, le) =>
                    viewModel.OnLoginCompleted(loginPage.ViewModel?.AuthenticatedUserName ?? "", "");
                loginPage.RequestClose += (ls, le) => viewModel.ClosePopup();
                viewModel.CurrentPopupPage = loginPage;
                viewModel.IsPopupOpen = true;
            };
        }

        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
            => viewModel.ClosePopup();
    }
}
