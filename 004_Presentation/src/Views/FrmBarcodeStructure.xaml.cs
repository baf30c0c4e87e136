/*
 * Code-behind for a page that binds a new FrmBarcodeStructureViewModel as DataContext and moves
 * keyboard focus to TxtSelectStructure once the page has loaded.
 */
using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Presentation.Views
{
    public partial class FrmBarcodeStructure : Page
    {
        public FrmBarcodeStructure()
        {
            InitializeComponent();
            DataContext = new FrmBarcodeStructureViewModel();

            Loaded += FrmBarcodeStructure_Loaded;
        }

        private void FrmBarcodeStructure_Loaded(object sender, RoutedEventArgs e)
        {
            TxtSelectStructure.Focus();
        }
    }
}
