/*
 * Code-behind for a printer-settings page. The constructor builds a view model from a report id
 * and an optional format name, makes it the DataContext, and then configures the input boxes from
 * that view model's lists. The printer driver, printer style and DOS fields follow one pattern. A
 * text box opens its popup list when it gets focus. Losing focus closes the popup unless keyboard
 * focus has moved into the list. Picking an item copies its text into the box and closes the
 * popup. The copies and spool-file fields are plain bounded inputs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmPrinterSettings : Page
    {
        private FrmPrinterSettingsViewModel viewModel;

        /// <summary>
        /// With no arguments the page opens for the PRID_SALE_INVOICE report and no format name.
        /// </summary>
        public FrmPrinterSettings() : this(Controller.Constants.RepIDs.PRID_SALE_INVOICE)
        {
        }

        /// <summary>The printer settings of the report repId (its format formatName's when given), kept in its page setup.</summary>
        public FrmPrinterSettings(int repId, string formatName = null)
        {
            InitializeComponent();
            viewModel = new FrmPrinterSettingsViewModel(repId, formatName);
            DataContext = viewModel;
            // Must run after the view model is created, because it binds each list to the view
            // model's collections.
            initializeControls();
        }

        private void initializeControls()
        {
            //================ PrinterDriver ================
            LstPrinterDriver.Visibility = Visibility.Visible;
            // Items is emptied before ItemsSource is set, since WPF throws when ItemsSource is
            // assigned while Items still holds entries.
            LstPrinterDriver.Items.Clear();

            TxtPrinterDriver.BoxType = Presentation.Controls.QuaraNex.InputBoxType.ListBox;
            TxtPrinterDriver.MaxElmt = 5;

            LstPrinterDriver.ItemsSource = viewModel.PrinterDriverList;
            TxtPrinterDriver.UpdateListBox(LstPrinterDriver);
            TxtPrinterDriver.ShowListAtStartup = true;

            //================ PrinterStyle ================
            LstPrinterStyle.Visibility = Visibility.Visible;
            LstPrinterStyle.Items.Clear();

            TxtPrinterStyle.BoxType = Presentation.Controls.QuaraNex.InputBoxType.ListBox;
            TxtPrinterStyle.MaxElmt = 3;

            LstPrinterStyle.ItemsSource = viewModel.PrinterStyleList;
            TxtPrinterStyle.UpdateListBox(LstPrinterStyle);
            TxtPrinterStyle.ShowListAtStartup = true;

            //================ NoOfCopies ================
            TxtNoOfCopies.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Numeric;
            // Three characters allow copy counts up to 999.
            TxtNoOfCopies.MaxChar = 3;

            //================ DOS ================
            LstDOS.Visibility = Visibility.Visible;
            LstDOS.Items.Clear();

            TxtDOS.BoxType = Presentation.Controls.QuaraNex.InputBoxType.ListBox;
            TxtDOS.MaxElmt = 2;

            LstDOS.ItemsSource = viewModel.DOSList;
            TxtDOS.UpdateListBox(LstDOS);
            TxtDOS.ShowListAtStartup = true;

            //================ SpoolFile ================
            TxtSpoolFile.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text;
            // 255 is the maximum length accepted for the spool file path text.
            TxtSpoolFile.MaxChar = 255;
        }

        private void TxtPrinterDriver_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupPrinterDriver.IsOpen = true;
        }

        private void TxtPrinterDriver_LostFocus(object sender, RoutedEventArgs e)
        {
            // LostFocus fires before focus settles on the next element, so the check is queued at
            // Background priority. If the user has moved into the list by then, the popup stays
            // open and the click can still select an item.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstPrinterDriver.IsKeyboardFocusWithin)
                    PopupPrinterDriver.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstPrinterDriver_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem can be null when the selection is cleared, and the guard keeps ToString
            // from being called on null.
            if (LstPrinterDriver.SelectedItem != null)
            {
                TxtPrinterDriver.Text = LstPrinterDriver.SelectedItem.ToString();
                PopupPrinterDriver.IsOpen = false;
            }
        }

        private void TxtPrinterStyle_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupPrinterStyle.IsOpen = true;
        }

        private void TxtPrinterStyle_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same deferred check as for the printer driver: the popup closes only if focus did
            // not go into its list.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstPrinterStyle.IsKeyboardFocusWithin)
                    PopupPrinterStyle.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstPrinterStyle_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstPrinterStyle.SelectedItem != null)
            {
                TxtPrinterStyle.Text = LstPrinterStyle.SelectedItem.ToString();
                PopupPrinterStyle.IsOpen = false;
            }
        }

        private void TxtDOS_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupDOS.IsOpen = true;
        }

        private void TxtDOS_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same deferred close as the other list fields, here for the DOS popup and list.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstDOS.IsKeyboardFocusWithin)
                    PopupDOS.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstDOS_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Copies the chosen DOS entry's text into TxtDOS and closes the popup; a cleared
            // selection changes nothing.
            if (LstDOS.SelectedItem != null)
            {
                TxtDOS.Text = LstDOS.SelectedItem.ToString();
                PopupDOS.IsOpen = false;
            }
        }
    }
}
