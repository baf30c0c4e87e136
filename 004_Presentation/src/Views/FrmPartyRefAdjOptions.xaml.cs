using Controller.Constants;
using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for FrmPartyRefAdjOptions.xaml
    /// </summary>
    public partial class FrmPartyRefAdjOptions : Page
    {
        private FrmPartyRefAdjOptionsViewModel vm;

        public FrmPartyRefAdjOptions()
        {
            InitializeComponent();

            // The page has no code of its own beyond binding to this view model.
            vm = new FrmPartyRefAdjOptionsViewModel();
            DataContext = vm;
        }
    }
}
