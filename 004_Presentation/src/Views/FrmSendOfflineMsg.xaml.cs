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
            // Each page instance creates its own view model; no key or close handling is wired
            // here.
            this.DataContext = vm;
            vm.CloseRequested += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
        }
    }
}
