/*
 * Code-behind for an options page that creates its view model, makes it the data context and
 * navigates back when the view model raises RequestClose. At startup it sets the input type and
 * length of each field and connects the six pick-list fields to ListBoxes filled from view-model
 * collections. Each pick-list field opens its popup when it gains focus. When it loses focus, the
 * popup closes unless keyboard focus has moved into that field's own list. That check is queued on
 * the dispatcher, so it runs only after the focus change has finished.
 */
using System;
using System.Windows.Controls;
using System.Windows.Threading;
using Presentation.Controls;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class frmBalSheetOpts : Page
    {
        /// <summary>
        /// Created in the constructor and kept for the page's lifetime; InitializeControls reads
        /// its list collections, so it must exist before that call.
        /// </summary>
        private readonly frmBalSheetOptsViewModel vm;

        public frmBalSheetOpts()
        {
            InitializeComponent();

            vm = new frmBalSheetOptsViewModel();
            this.DataContext = vm;
            // Lets the view model end the page by raising RequestClose; the handler below turns
            // that into backward navigation.
            vm.RequestClose += ViewModel_RequestClose;

            // Must run after vm is assigned, because each pick-list ListBox takes its ItemsSource
            // from vm.
            InitializeControls();
        }

        private void ViewModel_RequestClose(object sender, EventArgs e)
        {
            // NavigationService is null when no navigation host owns the page, and GoBack needs a
            // back entry; in either case the request is ignored and the page stays shown.
            if (NavigationService != null && NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }

        /// <summary>
        /// Sets input type and length limits on each QuaraNex. Fields with a pick list also get
        /// MaxElmt, show their list at startup, and are given a ListBox whose items come from vm.
        /// </summary>
        private void InitializeControls()
        {
            TxtVchSeriesGroup.BoxType = BoxTypeCtrl.CharX;
            TxtVchSeriesGroup.MaxChar = 40;
            TxtVchSeriesGroup.MaxElmt = 5;
            TxtVchSeriesGroup.ShowListAtStartup = true;
            // ItemsSource is set before UpdateListBox, so the control is handed a ListBox already
            // bound to vm.VchSeriesGroupList; every pick-list field below uses the same order.
            LstVchSeriesGroup.ItemsSource = vm.VchSeriesGroupList;
            TxtVchSeriesGroup.UpdateListBox(LstVchSeriesGroup);

            // Date fields have no pick list; only their type and a 10-character cap are set.
            TxtStartingDate.BoxType = BoxTypeCtrl.CharDT;
            TxtStartingDate.MaxChar = 10;

            TxtEndingDate.BoxType = BoxTypeCtrl.CharDT;
            TxtEndingDate.MaxChar = 10;

            TxtScaleFactor.BoxType = BoxTypeCtrl.CharI;
            TxtScaleFactor.MaxChar = 10;

            TxtCurString.BoxType = BoxTypeCtrl.CharC;
            TxtCurString.MaxChar = 10;

            TxtFormatReportHeader.BoxType = BoxTypeCtrl.CharX;
            TxtFormatReportHeader.MaxChar = 40;
            TxtFormatReportHeader.MaxElmt = 5;
            TxtFormatReportHeader.ShowListAtStartup = true;
            LstFormatReportHeader.ItemsSource = vm.FormatReportHeaderList;
            TxtFormatReportHeader.UpdateListBox(LstFormatReportHeader);

            TxtPrinterDriver.BoxType = BoxTypeCtrl.CharX;
            TxtPrinterDriver.MaxChar = 40;
            TxtPrinterDriver.MaxElmt = 5;
            TxtPrinterDriver.ShowListAtStartup = true;
            LstPrinterDriver.ItemsSource = vm.PrinterDriverList;
            TxtPrinterDriver.UpdateListBox(LstPrinterDriver);

            TxtPrintStyle.BoxType = BoxTypeCtrl.CharX;
            TxtPrintStyle.MaxChar = 20;
            TxtPrintStyle.MaxElmt = 5;
            TxtPrintStyle.ShowListAtStartup = true;
            LstPrintStyle.ItemsSource = vm.PrintStyleList;
            TxtPrintStyle.UpdateListBox(LstPrintStyle);

            TxtDOSEmulation.BoxType = BoxTypeCtrl.CharX;
            TxtDOSEmulation.MaxChar = 20;
            TxtDOSEmulation.MaxElmt = 5;
            TxtDOSEmulation.ShowListAtStartup = true;
            LstDOSEmulation.ItemsSource = vm.DOSEmulationList;
            TxtDOSEmulation.UpdateListBox(LstDOSEmulation);

            // The spool file name is free entry with no list, and it gets the longest cap on the
            // page.
            TxtSpoolFileName.BoxType = BoxTypeCtrl.CharC;
            TxtSpoolFileName.MaxChar = 100;

            TxtPageRange.BoxType = BoxTypeCtrl.CharX;
            TxtPageRange.MaxChar = 20;
            TxtPageRange.MaxElmt = 5;
            TxtPageRange.ShowListAtStartup = true;
            LstPageRange.ItemsSource = vm.PageRangeList;
            TxtPageRange.UpdateListBox(LstPageRange);

            TxtStartingPageNo.BoxType = BoxTypeCtrl.CharI;
            TxtStartingPageNo.MaxChar = 5;

            TxtEndingPageNo.BoxType = BoxTypeCtrl.CharI;
            TxtEndingPageNo.MaxChar = 5;

            TxtPageNumberingStartsFrom.BoxType = BoxTypeCtrl.CharI;
            TxtPageNumberingStartsFrom.MaxChar = 5;
        }

        private void TxtVchSeriesGroup_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Opens the vm-backed list whenever the field is entered, by keyboard or mouse.
            PopupVchSeriesGroup.IsOpen = true;
        }

        private void TxtVchSeriesGroup_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Queued at Background priority so the check runs after WPF has finished moving focus.
            // Checked at once, the ListBox would not yet hold focus, and moving into the list
            // would close the popup.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Keeps the popup open while focus is inside the list so an item can be picked;
                // focus going anywhere else closes it.
                if (!LstVchSeriesGroup.IsKeyboardFocusWithin)
                {
                    PopupVchSeriesGroup.IsOpen = false;
                }
            }), DispatcherPriority.Background);
        }

        private void TxtFormatReportHeader_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            PopupFormatReportHeader.IsOpen = true;
        }

        private void TxtFormatReportHeader_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Same deferred check as the voucher-series field, applied to this field's own list
            // and popup.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstFormatReportHeader.IsKeyboardFocusWithin)
                {
                    PopupFormatReportHeader.IsOpen = false;
                }
            }), DispatcherPriority.Background);
        }

        private void TxtPrinterDriver_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            PopupPrinterDriver.IsOpen = true;
        }

        private void TxtPrinterDriver_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Queued after the focus change completes; the popup stays open only if
            // LstPrinterDriver now holds keyboard focus.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstPrinterDriver.IsKeyboardFocusWithin)
                {
                    PopupPrinterDriver.IsOpen = false;
                }
            }), DispatcherPriority.Background);
        }

        private void TxtPrintStyle_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            PopupPrintStyle.IsOpen = true;
        }

        private void TxtPrintStyle_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Deferred the same way, so a move into LstPrintStyle is seen before the popup is
            // closed.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstPrintStyle.IsKeyboardFocusWithin)
                {
                    PopupPrintStyle.IsOpen = false;
                }
            }), DispatcherPriority.Background);
        }

        private void TxtDOSEmulation_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            PopupDOSEmulation.IsOpen = true;
        }

        private void TxtDOSEmulation_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Closes PopupDOSEmulation only when focus has left both the field and its list.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstDOSEmulation.IsKeyboardFocusWithin)
                {
                    PopupDOSEmulation.IsOpen = false;
                }
            }), DispatcherPriority.Background);
        }

        private void TxtPageRange_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            PopupPageRange.IsOpen = true;
        }

        private void TxtPageRange_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Last pick-list field, handled by the same deferred check against LstPageRange.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstPageRange.IsKeyboardFocusWithin)
                {
                    PopupPageRange.IsOpen = false;
                }
            }), DispatcherPriority.Background);
        }
    }
}
