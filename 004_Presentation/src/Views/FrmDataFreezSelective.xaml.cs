// Plain view over FrmDataFreezSelectiveViewModel (partial
// data freezing, opened from the data-freezing menu).
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmDataFreezSelective : Page
    {
        private readonly FrmDataFreezSelectiveViewModel vm;

        public FrmDataFreezSelective()
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);
            vm = new FrmDataFreezSelectiveViewModel();
            DataContext = vm;
            PreviewKeyDown += page_PreviewKeyDown;
        }

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                vm.SaveCommand.Execute(null);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                if (Presentation.Services.NavigationService.Instance.CanGoBack)
                    Presentation.Services.NavigationService.Instance.GoBack();
                e.Handled = true;
            }
        }
    }
}
