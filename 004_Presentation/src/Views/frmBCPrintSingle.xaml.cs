/*
 * Code-behind for a WPF page that creates its view model, sets it as the DataContext and
 * configures its custom text boxes. Two of the boxes act as combo boxes, each paired with a list
 * box in a popup filled from a view-model list. Each popup opens when its box gets focus and
 * closes when focus leaves, unless focus moved into its list.
 */
using Presentation.Controls;
using Presentation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for frmBCPrintSingle.xaml
    /// </summary>
    public partial class frmBCPrintSingle : Page
    {
        private frmBCPrintSingleViewModel vm;

        public frmBCPrintSingle()
        {
            InitializeComponent();
            vm = new frmBCPrintSingleViewModel();
            this.DataContext = vm;
            // Runs after the view model exists because it binds the list boxes to the view model's
            // lists.
            InitializeControls();
        }

        private void InitializeControls()
        {
            LstGenerateBarcodeFor.Visibility = Visibility.Visible;
            // Setting ItemsSource on a WPF list box that still holds direct items throws, so the
            // items are cleared first.
            LstGenerateBarcodeFor.Items.Clear();
            TxtGenerateBarcodeFor.BoxType = QuaraNex.TextBoxType.ComboBox;
            TxtGenerateBarcodeFor.MaxChar = 40;
            TxtGenerateBarcodeFor.MaxElmt = 3;
            LstGenerateBarcodeFor.ItemsSource = vm.GenerateBarcodeForList;
            // Called after ItemsSource is set, so the box is paired with an already filled list.
            TxtGenerateBarcodeFor.UpdateListBox(LstGenerateBarcodeFor);
            TxtGenerateBarcodeFor.ShowListAtStartup = true;

            TxtEnterBCN.BoxType = QuaraNex.TextBoxType.Normal;
            TxtEnterBCN.MaxChar = 40;

            LstFormatForPrinting.Visibility = Visibility.Visible;
            LstFormatForPrinting.Items.Clear();
            TxtFormatForPrinting.BoxType = QuaraNex.TextBoxType.ComboBox;
            TxtFormatForPrinting.MaxChar = 40;
            TxtFormatForPrinting.MaxElmt = 3;
            LstFormatForPrinting.ItemsSource = vm.FormatForPrintingList;
            TxtFormatForPrinting.UpdateListBox(LstFormatForPrinting);
            TxtFormatForPrinting.ShowListAtStartup = true;

            TxtNoOfLabels.BoxType = QuaraNex.TextBoxType.NumericWithDot;
            TxtNoOfLabels.MaxChar = 10;
        }
        private void TxtGenerateBarcodeFor_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupGenerateBarcodeFor.IsOpen = true;
        }

        private void TxtGenerateBarcodeFor_LostFocus(object sender, RoutedEventArgs e)
        {
            // Deferred at Background priority so the check runs once focus has settled, letting a
            // click into the list keep the popup open.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstGenerateBarcodeFor.IsKeyboardFocusWithin)
                {
                    PopupGenerateBarcodeFor.IsOpen = false;
                }
            }), DispatcherPriority.Background);
        }

        private void TxtFormatForPrinting_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupFormatForPrinting.IsOpen = true;
        }

        private void TxtFormatForPrinting_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same deferred check as for the other combo box.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstFormatForPrinting.IsKeyboardFocusWithin)
                {
                    PopupFormatForPrinting.IsOpen = false;
                }
            }), DispatcherPriority.Background);
        }
    }
}
