// Hosts FrmChangePasswordViewModel and hands
// the three password boxes' text to it, since a PasswordBox cannot be bound.
using Presentation.Services;
using Presentation.ViewModels;
using System.Windows.Controls;

namespace Presentation.Views
{
    public partial class FrmChangePassword : Page
    {
        private readonly FrmChangePasswordViewModel vm;

        public FrmChangePassword()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new FrmChangePasswordViewModel();
            DataContext = vm;

            TxtOldPassword.PasswordChanged += (s, e) => vm.OldPassword = TxtOldPassword.Password;
            TxtNewPassword.PasswordChanged += (s, e) => vm.NewPassword = TxtNewPassword.Password;
            TxtRecheckPassword.PasswordChanged += (s, e) => vm.RecheckPassword = TxtRecheckPassword.Password;
            Loaded += (s, e) => TxtOldPassword.Focus();
        }
    }
}
