/*
 * Builds the hardware configuration page: it creates its own view model, makes it the data
 * context, and lets the view model drive a progress indicator and ask for the page to close
 * through events. The constructor then hooks F2 to save and Escape to go back. Finally it sets up
 * the input boxes and binds their pick lists to the view model's collections. Those collections
 * are read in InitializeControls, so the view model has to exist before that call.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.ViewModels;
using Presentation.Services;

namespace Presentation.Views
{
    public partial class HardwareConfiguration : Page
    {
        /// <summary>
        /// Created once in the constructor; it serves as both the data context and the source of
        /// every pick-list collection.
        /// </summary>
        private readonly HardwareConfigurationViewModel vm;

        public HardwareConfiguration()
        {
            InitializeComponent();
            ThemeManager.Attach(this);

            // Must be assigned before InitializeControls runs, because that method reads the list
            // properties and would throw on a null field.
            vm = new HardwareConfigurationViewModel();
            DataContext = vm;

            // The view model raises these events rather than touching controls; the handlers pass
            // the argument to BusyPG.Start with false, and call Complete.
            vm.StartProgressRequested    += d => BusyPG.Start(d, false);
            vm.CompleteProgressRequested += () => BusyPG.Complete();
            vm.RequestClose              += ViewModel_RequestClose;

            // PreviewKeyDown tunnels from the page downward, so F2 and Escape reach this handler
            // before a focused child box can consume them.
            PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.F2)
                {
                    // If the command is missing or cannot run, the comparison with true fails and
                    // F2 stays unhandled for other listeners.
                    if (vm?.SaveCommand?.CanExecute(null) == true)
                    {
                        vm.SaveCommand.Execute(null);
                        e.Handled = true;
                    }
                }
                else if (e.Key == Key.Escape)
                {
                    // Fully qualified because inside a Page the bare name NavigationService means
                    // the page's own navigation property; Escape is marked handled
                    // unconditionally.
                    Presentation.Services.NavigationService.Instance.GoBack();
                    e.Handled = true;
                }
            };

            InitializeControls();
        }

        /// <summary>
        /// Uses the page's own navigation property, unlike the Escape key, and does nothing when
        /// the page has no navigator or no back history.
        /// </summary>
        private void ViewModel_RequestClose(object sender, EventArgs e)
        {
            if (NavigationService != null && NavigationService.CanGoBack)
                NavigationService.GoBack();
        }

        // ─── Initialise all QuaraNex controls and wire listboxes ─────────────
        private void InitializeControls()
        {
            // Printer Driver — Name + ListBox
            LstDefaultPrinterDriver.Visibility = Visibility.Visible;
            // Items must be empty before ItemsSource is assigned, since WPF refuses to set
            // ItemsSource while the Items collection holds entries.
            LstDefaultPrinterDriver.Items.Clear();
            TxtDefaultPrinterDriver.BoxType = 4;
            TxtDefaultPrinterDriver.MaxChar = 40;
            TxtDefaultPrinterDriver.MaxElmt = 5;
            LstDefaultPrinterDriver.ItemsSource = vm.PrinterDriverList;
            // Runs after ItemsSource is set, so the box is given a listbox that already points at
            // the view model's collection.
            TxtDefaultPrinterDriver.UpdateListBox(LstDefaultPrinterDriver);
            TxtDefaultPrinterDriver.ShowListAtStartup = true;

            // Numeric fields
            TxtPageLength.BoxType = 1;
            TxtPageLength.MaxChar = 10;

            TxtLinePerPageNormal.BoxType = 1;
            TxtLinePerPageNormal.MaxChar = 10;

            TxtLinePerPageLandscape.BoxType = 1;
            TxtLinePerPageLandscape.MaxChar = 10;

            // Printing Style — Name + ListBox
            LstPrintingStyle.Visibility = Visibility.Visible;
            LstPrintingStyle.Items.Clear();
            TxtPrintingStyle.BoxType = 4;
            TxtPrintingStyle.MaxChar = 40;
            TxtPrintingStyle.MaxElmt = 5;
            LstPrintingStyle.ItemsSource = vm.PrintingStyleList;
            TxtPrintingStyle.UpdateListBox(LstPrintingStyle);
            TxtPrintingStyle.ShowListAtStartup = true;

            // Margin fields
            TxtPaperTopMargin.BoxType = 1;
            TxtPaperTopMargin.MaxChar = 10;
            // Of the numeric boxes, only the two margins set MaxDecimal; the others keep the
            // control's own default.
            TxtPaperTopMargin.MaxDecimal = 2;

            TxtPaperLeftMargin.BoxType = 1;
            TxtPaperLeftMargin.MaxChar = 10;
            TxtPaperLeftMargin.MaxDecimal = 2;

            TxtShrinkPrintingNormal.BoxType = 1;
            TxtShrinkPrintingNormal.MaxChar = 10;

            TxtShrinkPrintingLandscape.BoxType = 1;
            TxtShrinkPrintingLandscape.MaxChar = 10;

            // Dos Emulation — Name + ListBox
            LstDosEmulation.Visibility = Visibility.Visible;
            LstDosEmulation.Items.Clear();
            TxtDosEmulation.BoxType = 4;
            TxtDosEmulation.MaxChar = 40;
            TxtDosEmulation.MaxElmt = 5;
            LstDosEmulation.ItemsSource = vm.DosEmulationList;
            TxtDosEmulation.UpdateListBox(LstDosEmulation);
            TxtDosEmulation.ShowListAtStartup = true;

            // File Path — plain text
            TxtFilePath.BoxType = 0;
            // The only box with BoxType 0, and its 255-character limit is far above the 40 used by
            // the list-backed boxes.
            TxtFilePath.MaxChar = 255;

            // File Name Picked From — Name + ListBox
            LstFileNamePickedFrom.Visibility = Visibility.Visible;
            LstFileNamePickedFrom.Items.Clear();
            TxtFileNamePickedFrom.BoxType = 4;
            TxtFileNamePickedFrom.MaxChar = 40;
            TxtFileNamePickedFrom.MaxElmt = 5;
            LstFileNamePickedFrom.ItemsSource = vm.FileNamePickedFromList;
            TxtFileNamePickedFrom.UpdateListBox(LstFileNamePickedFrom);
            TxtFileNamePickedFrom.ShowListAtStartup = true;
        }

        // ─── Focus handlers ───────────────────────────────────────────────────
        private void TxtDefaultPrinterDriver_GotFocus(object sender, RoutedEventArgs e) { }
        /// <summary>
        /// All eight focus handlers are empty, so a focus change on the list-backed boxes runs no
        /// page code.
        /// </summary>
        private void TxtDefaultPrinterDriver_LostFocus(object sender, RoutedEventArgs e) { }
        private void TxtPrintingStyle_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtPrintingStyle_LostFocus(object sender, RoutedEventArgs e) { }
        private void TxtDosEmulation_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtDosEmulation_LostFocus(object sender, RoutedEventArgs e) { }
        private void TxtFileNamePickedFrom_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtFileNamePickedFrom_LostFocus(object sender, RoutedEventArgs e) { }
    }
}
