using Presentation.Helpers;
using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for Config_BdepPage.xaml
    /// Code-behind initializes TypeOfTrade dropdown (BoxType=4, MaxElmt=5).
    /// All other QuaraNex controls bound via XAML to BdepConfigViewModel.
    /// </summary>
    public partial class Config_BdepPage : Page
    {
        private BdepConfigViewModel vm;
        public Config_BdepPage() : this(false)
        {
        }

        /// <summary>
        /// A call with no arguments binds to the parameterless constructor, which passes false to
        /// this one.
        /// </summary>
        public Config_BdepPage(bool isPopupMode = false)
        {
            InitializeComponent();

            vm = new BdepConfigViewModel(isPopupMode);
            DataContext = vm;

            InitializeControls();
            // The GSTIN filter needs TxtGstin, which exists only after InitializeComponent.
            CommonFunctions.AttachGSTINInputFilter(TxtGstin);
        }

        private void InitializeControls()
        {
            // Setup TypeOfTrade dropdown list
            LstTypeOfTrade.Visibility = Visibility.Visible;
            // Items must be empty before ItemsSource is set, or WPF throws.
            LstTypeOfTrade.Items.Clear();
            TxtTypeOfTrade.BoxType = 4;
            TxtTypeOfTrade.MaxElmt = 5;
            LstTypeOfTrade.ItemsSource = vm.TypeOfTradeOptions;
            TxtTypeOfTrade.UpdateListBox(LstTypeOfTrade);
            TxtTypeOfTrade.ShowListAtStartup = true;
        }

        private void TxtTypeOfTrade_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtTypeOfTrade_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void BtnChangePass_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
