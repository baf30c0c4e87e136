/*
 * A page that builds its XAML content, then creates its own view model and uses it as the binding
 * source.
 */
using System.Windows.Controls;

namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for FrmGSTPortalLogin.xaml
    /// </summary>
    public partial class FrmGSTPortalLogin : Page
    {
        private Presentation.ViewModels.FrmGSTPortalLoginViewModel vm;

        public FrmGSTPortalLogin()
        {
            InitializeComponent();
            // Each page instance gets a new view model, so no state is shared between instances.
            vm = new Presentation.ViewModels.FrmGSTPortalLoginViewModel();
            this.DataContext = vm;
        }
    }
}
