/*
 * Code-behind for the pop-up message page. It binds a new view model and gives it a CloseAction
 * that goes back one page in the shared navigation history.
 */
using Presentation.Controls;
using Presentation.ViewModels;
using Presentation.Services;
using System.Windows;
using System.Windows.Controls;

namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for FrmShowPopUpMsg.xaml
    /// </summary>
    public partial class FrmShowPopUpMsg : Page
    {
        private FrmShowPopUpMsgViewModel vm;

        public FrmShowPopUpMsg()
        {
            InitializeComponent();
            this.DataContext = new FrmShowPopUpMsgViewModel();
            vm = (FrmShowPopUpMsgViewModel)this.DataContext;
            // The view model decides when to close; the page supplies only how to close.
            vm.CloseAction = () => Presentation.Services.NavigationService.Instance.GoBack();
        }
    }
}
