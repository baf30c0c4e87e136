/*
 * A page that builds its XAML content, then creates a new view model and sets it as the data
 * context for its bindings.
 */
using System.Windows.Controls;

namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for frmHelpHotKeys.xaml
    /// </summary>
    public partial class frmHelpHotKeys : Page
    {
        private Presentation.ViewModels.frmHelpHotKeysViewModel vm;

        public frmHelpHotKeys()
        {
            InitializeComponent();
            vm = new Presentation.ViewModels.frmHelpHotKeysViewModel();
            this.DataContext = vm;
        }
    }
}
