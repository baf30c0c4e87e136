/*
 * Hosts the serial number auto-generation page, used either through navigation or as a popup. It
 * builds the view model, sets numeric boxes to the company quantity and currency decimal settings,
 * validates the serial number count on focus loss, and routes keys: F2 runs OkCommand, F7 asks the
 * view model for the last serial number, Escape quits. Closing, whether asked for by the view
 * model's RequestClose or by Escape, steps back in navigation history or closes the window; in
 * popup mode it is left to the view model and the popup instead.
 */
namespace Presentation.Views
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Navigation;
    using Controller.Constants;
    using Presentation.Controls;
    using Presentation.Services;
    using Presentation.ViewModels;

    public partial class ItemSNAutoGen : Page
    {
        private ItemSNAutoGenViewModel viewModel;

        public ItemSNAutoGen()
        {
            InitializeComponent();
            ThemeManager.Attach(this);

            this.viewModel = new ItemSNAutoGenViewModel();
            this.DataContext = this.viewModel;

            this.initializeControls();
            this.wireEvents();

            // Subscribe to RequestClose event from ViewModel
            this.viewModel.RequestClose += this.viewModel_RequestClose;
        }

        private void viewModel_RequestClose(object? sender, EventArgs e)
        {
            // If in popup mode, let the popup handle window closing
            if (this.viewModel != null && this.viewModel.IsPopupMode)
            {
                // In popup mode the popup owns the window, so navigating back or closing it here
                // would act on the wrong host.
                return;
            }

            // Navigate back to previous page (main form)
            System.Windows.Navigation.NavigationService? navFrame = this.NavigationService;
            // Goes back when a navigator with history exists; otherwise the hosting window, if
            // any, is closed.
            if (navFrame != null && navFrame.CanGoBack)
            {
                navFrame.GoBack();
            }
            else
            {
                // Fallback: close window if NavigationService not available
                Window? window = Window.GetWindow(this);
                if (window != null)
                {
                    window.Close();
                }
            }
        }

        /// <summary>
        /// Gets the ViewModel for external access.
        /// </summary>
        public ItemSNAutoGenViewModel ViewModel => this.viewModel;

        private void initializeControls()
        {
            // Starting SN - string input
            this.TxtStartingSerialNo.MaxChar = 60;

            // No. of SNs - number input
            this.TxtNoOfSerialNumbers.BoxType = QuaraNex.BoxTypes.Num;

            // Qty - number input
            this.TxtAltQty.BoxType = QuaraNex.BoxTypes.Num;
            // Quantity precision follows the company quantity decimal setting, while MRP and sales
            // price below follow the currency decimal setting.
            this.TxtAltQty.MaxDecimal = CompSettings.QtyDecimal;

            // MRP
            this.TxtItemMRP.BoxType = QuaraNex.BoxTypes.Num;
            this.TxtItemMRP.MaxDecimal = CompSettings.CurDecimal;

            // Sales Price
            this.TxtSalesPrice.BoxType = QuaraNex.BoxTypes.Num;
            this.TxtSalesPrice.MaxDecimal = CompSettings.CurDecimal;
        }

        private void wireEvents()
        {
            this.PreviewKeyDown += new KeyEventHandler(this.itemSNAutoGen_PreviewKeyDown);

            // Validate Main Qty on focus loss (must be >= 1)
            this.TxtNoOfSerialNumbers.LostFocus += new RoutedEventHandler(this.txtNoOfSerialNumbers_LostFocus);
        }

        private void txtNoOfSerialNumbers_LostFocus(object sender, RoutedEventArgs e)
        {
            // TryParse fails on empty text, decimals such as "2.5" and values past int range; "0"
            // parses but is below 1. Any of these shows the message, resets the text to "1" and
            // returns focus to the box.
            if (!int.TryParse(this.TxtNoOfSerialNumbers.Text, out int mainQty) || mainQty < 1)
            {
                PopupService.Instance.FieldInvalidMsg(
                    "Main Quantity can not be less than 1.",
                    "Validation Error");
                this.TxtNoOfSerialNumbers.Text = "1";
                this.TxtNoOfSerialNumbers.Focus();
            }
        }

        private void itemSNAutoGen_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2: OK (Save/Apply)
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            // key was taken from SystemKey when WPF reported Key.System, as it does while Alt is
            // held; so Alt+F2 is read as F2 but then fails the no-modifier test and does nothing.
            if (key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (this.viewModel.OkCommand.CanExecute(null))
                {
                    this.viewModel.OkCommand.Execute(null);
                }
                // The key is consumed even when OkCommand cannot run, so F2 never reaches other
                // controls.
                e.Handled = true;
            }
            // F7: Last Serial No. picker
            else if (key == Key.F7)
            {
                // viaSystem is true when F7 arrived as a system key, for example with Alt held; F7
                // is accepted with any modifiers and the flag is passed on to pickLastSerialNo.
                bool viaSystem = e.Key == Key.System;
                this.viewModel.pickLastSerialNo(viaSystem);
                e.Handled = true;
            }
            // Escape: Close dialog
            else if (key == Key.Escape)
            {
                // If in popup mode, close via ViewModel's QuitCommand
                if (this.viewModel != null && this.viewModel.IsPopupMode)
                {
                    if (this.viewModel.QuitCommand != null && this.viewModel.QuitCommand.CanExecute(null))
                    {
                        this.viewModel.QuitCommand.Execute(null);
                    }
                    e.Handled = true;
                    // Returning here skips the navigation close below, which in popup mode would
                    // act on the wrong host.
                    return;
                }

                // Otherwise close via navigation
                System.Windows.Navigation.NavigationService? navFrame = this.NavigationService;
                if (navFrame != null && navFrame.CanGoBack)
                {
                    navFrame.GoBack();
                }
                else
                {
                    Window? window = Window.GetWindow(this);
                    if (window != null)
                    {
                        window.Close();
                    }
                }
                // Escape is consumed whether or not anything could be closed.
                e.Handled = true;
            }
        }
    }
}
