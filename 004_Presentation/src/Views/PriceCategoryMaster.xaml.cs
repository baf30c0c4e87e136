/*
 * WPF page code-behind that loads its XAML, then binds it to a fresh PriceCategoryMasterViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using Presentation.ViewModels;

namespace Presentation.Views {
    public partial class PriceCategoryMaster : Page {
        public PriceCategoryMaster() {
            InitializeComponent();
            // Each page instance creates its own view model, so no state is shared between
            // instances.
            DataContext = new PriceCategoryMasterViewModel();
        }
    }
}
