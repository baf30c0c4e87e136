/*
 * Creates the update-check page, applies the theme and binds it to a new
 * frmCheckforUpdateViewModel.
 */
using System.Windows.Controls;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class frmCheckforUpdate : Page
    {
        public frmCheckforUpdate()
        {
            InitializeComponent();
            Services.ThemeManager.Attach(this);
            this.DataContext = new frmCheckforUpdateViewModel();
        }
    }
}
