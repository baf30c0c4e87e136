/*
 * Sets up the item tax rate page, with frmItemTaxRateViewModel as its DataContext.
 * TxtBasisForUpdate and TxtUpdateFor are each paired with a popup list. The popup opens when its
 * box gets focus and closes after focus leaves, unless focus moved into its list. A double-click
 * copies the selected item's text into the box.
 */
using System;
using Controller.DTOs;
using Presentation;
using System.Windows;
using System.Windows.Controls;
using Presentation.Controls;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class frmItemTaxRate : Page
    {
        private frmItemTaxRateViewModel vm;

        public frmItemTaxRate()
        {
            InitializeComponent();
            vm = new frmItemTaxRateViewModel();
            this.DataContext = vm;
            initializeControls();
            this.Loaded += FrmItemTaxRate_Loaded;
        }

        private void initializeControls()
        {
            // Both boxes get the same BoxType 4 setup, with their lists linked through
            // UpdateListBox; no items are added to either list here.
            TxtBasisForUpdate.BoxType = 4;
            lstBasisForUpdate.Visibility = Visibility.Visible;
            TxtBasisForUpdate.UpdateListBox(lstBasisForUpdate);
            TxtBasisForUpdate.ShowListAtStartup = true;
            TxtUpdateFor.BoxType = 4;
            lstUpdateFor.Visibility = Visibility.Visible;
            TxtUpdateFor.UpdateListBox(lstUpdateFor);
            TxtUpdateFor.ShowListAtStartup = true;
        }

        /// <summary>
        /// Focus starts on TxtBasisForUpdate, the first of the two boxes.
        /// </summary>
        private void FrmItemTaxRate_Loaded(object sender, RoutedEventArgs e)
        {
            TxtBasisForUpdate.Focus();
        }

        private void TxtBasisForUpdate_GotFocus(object sender, RoutedEventArgs e)
        {
            PopBasisForUpdate.IsOpen = true;
        }

        private void TxtBasisForUpdate_LostFocus(object sender, RoutedEventArgs e)
        {
            // Deferred to Background priority so the check runs after focus has settled; clicking
            // into the list keeps the popup open for a double-click.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!lstBasisForUpdate.IsKeyboardFocusWithin)
                {
                    PopBasisForUpdate.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void lstBasisForUpdate_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A double-click with nothing selected does nothing; otherwise the item's ToString
            // text replaces the box text and the popup closes.
            if (lstBasisForUpdate.SelectedItem != null)
            {
                TxtBasisForUpdate.Text = lstBasisForUpdate.SelectedItem.ToString();
                PopBasisForUpdate.IsOpen = false;
            }
        }

        private void TxtUpdateFor_GotFocus(object sender, RoutedEventArgs e)
        {
            PopUpdateFor.IsOpen = true;
        }

        private void TxtUpdateFor_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same deferred close as for TxtBasisForUpdate, applied to the update-for list.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!lstUpdateFor.IsKeyboardFocusWithin)
                {
                    PopUpdateFor.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void lstUpdateFor_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (lstUpdateFor.SelectedItem != null)
            {
                TxtUpdateFor.Text = lstUpdateFor.SelectedItem.ToString();
                PopUpdateFor.IsOpen = false;
            }
        }
    }
}
