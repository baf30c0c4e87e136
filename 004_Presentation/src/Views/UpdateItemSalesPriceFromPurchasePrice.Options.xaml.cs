/*
 * Code-behind for a WPF page that creates its view model, sets it as the DataContext and removes
 * the page from its host when the view model raises RequestClose. Three text boxes each open a
 * popup list when they gain focus. On lost focus the popup closes unless keyboard focus has moved
 * into that popup's list. Double-clicking a list item writes the item's text into the box and
 * closes the popup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class UpdateItemSalesPriceFromPurchasePrice : Page
    {
        /// <summary>
        /// Created once in the constructor and used both for binding and for the close request.
        /// </summary>
        UpdateItemSalesPriceFromPurchasePriceViewModel vm;

        public UpdateItemSalesPriceFromPurchasePrice()
        {
            InitializeComponent();

            vm = new UpdateItemSalesPriceFromPurchasePriceViewModel();
            this.DataContext = vm;

            // Dispatcher.Invoke runs the removal on the page's UI thread, whichever thread raises
            // the event.
            vm.RequestClose += () =>
            {
                this.Dispatcher.Invoke(() =>
                {
                    // A page hosted directly in a Panel is removed from it. Otherwise a panel
                    // named MainContentArea in the owning window is tried. If neither holds the
                    // page, nothing is removed.
                    if (this.Parent is Panel parentPanel)
                    {
                        parentPanel.Children.Remove(this);
                    }
                    else
                    {
                        var win = Window.GetWindow(this);
                        if (win != null)
                        {
                            var panel = win.FindName("MainContentArea") as System.Windows.Controls.Panel;
                            // The Contains check keeps Remove from acting on a panel that does not
                            // host this page.
                            if (panel != null && panel.Children.Contains(this))
                            {
                                panel.Children.Remove(this);
                            }
                        }
                    }
                });
            };
        }

        private void TxtSalePriceCalculation_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            PopupSalePriceCalculation.IsOpen = true;
        }

        private void TxtSalePriceCalculation_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // The check waits until Background priority so focus has settled. Checked at once, the
            // list might not yet have focus, and the popup would close before a click in it lands.
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (!LstSalePriceCalculation.IsKeyboardFocusWithin)
                {
                    PopupSalePriceCalculation.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstSalePriceCalculation_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A double-click with nothing selected leaves the text and popup unchanged. The item's
            // ToString result becomes the text.
            if (LstSalePriceCalculation.SelectedItem != null)
            {
                TxtSalePriceCalculation.Text = LstSalePriceCalculation.SelectedItem.ToString();
                PopupSalePriceCalculation.IsOpen = false;
            }
        }

        private void TxtSpecifyRoundingOff_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            PopupSpecifyRoundingOff.IsOpen = true;
        }

        private void TxtSpecifyRoundingOff_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Deferred for the same reason as the sale price popup, so focus moving into the list
            // keeps it open.
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (!LstSpecifyRoundingOff.IsKeyboardFocusWithin)
                {
                    PopupSpecifyRoundingOff.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstSpecifyRoundingOff_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (LstSpecifyRoundingOff.SelectedItem != null)
            {
                TxtSpecifyRoundingOff.Text = LstSpecifyRoundingOff.SelectedItem.ToString();
                PopupSpecifyRoundingOff.IsOpen = false;
            }
        }

        private void TxtConsiderPurchasePrice_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            PopupConsiderPurchasePrice.IsOpen = true;
        }

        private void TxtConsiderPurchasePrice_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Same deferred close as the other two popups. Keyboard focus inside the list keeps it
            // open.
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (!LstConsiderPurchasePrice.IsKeyboardFocusWithin)
                {
                    PopupConsiderPurchasePrice.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstConsiderPurchasePrice_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Like the other lists, this copies the selected item's ToString into the text box.
            if (LstConsiderPurchasePrice.SelectedItem != null)
            {
                TxtConsiderPurchasePrice.Text = LstConsiderPurchasePrice.SelectedItem.ToString();
                PopupConsiderPurchasePrice.IsOpen = false;
            }
        }
    }
}
