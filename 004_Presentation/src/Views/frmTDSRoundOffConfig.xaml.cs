/*
 * Hosts the TDS round-off settings page over a frmTDSRoundOffConfigViewModel, either supplied by
 * the caller or created by the parameterless constructor. The view model is stored and bound as
 * DataContext before initializeControls runs, because the basis list box reads
 * ViewModel.BasisList. A page-level PreviewKeyDown then maps F2 to the view model's SaveCommand.
 */
using Controller.Constants;
using Controller.Helpers;
using Domain;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Presentation.Views
{
    public partial class frmTDSRoundOffConfig : Page
    {
        public frmTDSRoundOffConfigViewModel ViewModel { get; }

        public frmTDSRoundOffConfig() : this(new frmTDSRoundOffConfigViewModel())
        { }
        public frmTDSRoundOffConfig(frmTDSRoundOffConfigViewModel vm)
        {
            InitializeComponent();
            ViewModel = vm;
            DataContext = ViewModel;
            initializeControls();
            PreviewKeyDown += (s, e) =>
            {
                if (e.Key == System.Windows.Input.Key.F2)
                {
                    // F2 saves only when SaveCommand exists and CanExecute returns true; otherwise
                    // the key stays unhandled and continues to the focused control. The lambda
                    // uses the constructor's vm argument, which is the same object as ViewModel.
                    if (vm?.SaveCommand?.CanExecute(null) == true)
                    {
                        vm.SaveCommand.Execute(null);
                        e.Handled = true;
                    }
                }
            };
        }

        private void initializeControls()
        {
            LstBasis.Visibility = System.Windows.Visibility.Visible;
            // Items must be empty before ItemsSource is set, or WPF throws.
            LstBasis.Items.Clear();
            
            TxtBasis.BoxType = Presentation.Controls.QuaraNex.InputBoxType.ListBox;
            TxtBasis.MaxChar = 50;
            TxtBasis.MaxElmt = 5;
            // The list is bound to BasisList before UpdateListBox links it to TxtBasis.
            LstBasis.ItemsSource = ViewModel.BasisList;
            TxtBasis.UpdateListBox(LstBasis);
            TxtBasis.ShowListAtStartup = true;
        }

        private void TxtBasis_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtBasis_LostFocus(object sender, RoutedEventArgs e)
        {
        }
    }
}
