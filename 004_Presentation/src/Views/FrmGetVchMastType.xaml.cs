/*
 * Code-behind for a WPF page that creates its own FrmGetVchMastTypeViewModel at construction and
 * sets it as the data context that the XAML bindings read from.
 */
using System.Windows.Controls;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for frmGetVchMastType.xaml
    /// </summary>
    public partial class FrmGetVchMastType : Page
    {
        private FrmGetVchMastTypeViewModel vm;

        public FrmGetVchMastType()
        {
            InitializeComponent();
            vm = new FrmGetVchMastTypeViewModel();
            this.DataContext = vm;
        }
    }
}
