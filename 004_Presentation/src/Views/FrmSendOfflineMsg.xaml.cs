using Presentation.ViewModels;
using System.Windows.Controls;

namespace Presentation.Views
{
    public partial class FrmSendOfflineMsg : Page
    {
        private FrmSendOfflineMsgViewModel vm;

        public FrmSendOfflineMsg()
        {
            InitializeComponent();
            vm = new FrmSendOfflineMsgViewModel();
            // Each page instance creates its own view model; no key handling is wired here, and
            // closing goes back.
            this.DataContext = vm;
            vm.CloseRequested += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
        }
    }
}
