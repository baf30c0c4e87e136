/*
 * Code-behind for a sales price configuration page whose four text boxes each open a drop-down
 * popup list on focus. The view model is bound as DataContext, and its RequestClose event returns
 * through the application's own navigation service. On focus loss, each popup closes only if
 * keyboard focus has not moved into that popup's list.
 */
using Presentation.ViewModels;
using System.Windows.Controls;


namespace Presentation.Views
{
    public partial class ItemSalesPriceConfig : Page
    {
        public ItemSalesPriceConfig()
        {
            InitializeComponent();
            var vm = new ItemSalesPriceConfigViewModel();
            // This is Presentation.Services.NavigationService, the application's singleton, not
            // the WPF NavigationService used elsewhere.
            vm.RequestClose += () => Presentation.Services.NavigationService.Instance.GoBack();
            this.DataContext = vm;
        }

        private void TxtSalePriceCalculation_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            PopupSalePriceCalculation.IsOpen = true;
        }

        /// <summary>
        /// When the user tabs from the text box into the list, LostFocus fires before the list has
        /// focus; the Background-priority callback runs after focus has settled, finds
        /// IsKeyboardFocusWithin true and leaves the popup open. A click elsewhere finds it false
        /// and closes it.
        /// </summary>
        private void TxtSalePriceCalculation_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Delay check to allow ListBox to get focus
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (!LstSalePriceCalculation.IsKeyboardFocusWithin)
                {
                    PopupSalePriceCalculation.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtCalculationBasis_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            PopupCalculationBasis.IsOpen = true;
        }
        /// <summary>
        /// Same deferred focus check as the sale-price box, for the calculation-basis list.
        /// </summary>
        private void TxtCalculationBasis_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Delay check to allow ListBox to get focus
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (!LstCalculationBasis.IsKeyboardFocusWithin)
                {
                    PopupCalculationBasis.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtRoundingOff_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            PopupRoundingOff.IsOpen = true;
        }
        /// <summary>
        /// Same deferred focus check, applied to the rounding-off popup.
        /// </summary>
        private void TxtRoundingOff_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Delay check to allow ListBox to get focus
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (!LstRoundingOff.IsKeyboardFocusWithin)
                {
                    PopupRoundingOff.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }


        private void TxtPurchasePriceBasis_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            PopupPurchasePriceBasis.IsOpen = true;
        }
        /// <summary>
        /// Same deferred focus check, applied to the purchase-price-basis popup.
        /// </summary>
        private void TxtPurchasePriceBasis_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Delay check to allow ListBox to get focus
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (!LstPurchasePriceBasis.IsKeyboardFocusWithin)
                {
                    PopupPurchasePriceBasis.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

    }
}
