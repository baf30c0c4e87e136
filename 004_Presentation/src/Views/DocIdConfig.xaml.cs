/*
 * Builds the page and binds it to a view model that receives the popup-mode flag.
 */
using System.Windows;
using System.Windows.Controls;

namespace Presentation.Views
{
    public partial class DocId_Config : Page
    {
        public DocId_Config(bool isPopupMode = false)
        {
            InitializeComponent();
            DataContext = new ViewModels.DocIdConfigViewModel(isPopupMode);
        }
    }
}
