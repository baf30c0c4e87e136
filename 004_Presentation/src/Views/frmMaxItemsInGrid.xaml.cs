/*
 * Code-behind for a WPF page that applies the theme, creates its view model and binds it as the
 * data context. It also wires the view model's progress events to the BusyPG control and its back
 * request to page navigation. The F2 key runs the save command and Escape goes back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for frmMaxItemsInGrid.xaml
    /// </summary>
    public partial class frmMaxItemsInGrid : Page
    {
        private frmMaxItemsInGridViewModel vm;

        public frmMaxItemsInGrid()
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);
            vm = new frmMaxItemsInGridViewModel();
            DataContext = vm;

            // Wire ViewModel progress bar events to the XAML control
            vm.StartProgressRequested += duration => BusyPG.Start(duration, false);
            vm.CompleteProgressRequested += () => BusyPG.Complete();
            // Wire back navigation
            vm.BackRequested += ViewModel_BackRequested;

            // F2 to Save, Escape to Back
            this.PreviewKeyDown += (s, e) =>
            {
                // PreviewKeyDown tunnels down from the page, so F2 and Escape are caught before
                // focused child controls see them.
                if (e.Key == Key.F2)
                {
                    vm.SaveCommand.Execute(null);
                    e.Handled = true;
                }
                else if (e.Key == Key.Escape)
                {
                    if (NavigationService != null && NavigationService.CanGoBack)
                        NavigationService.GoBack();
                    // Escape is marked handled even when there is no page to go back to.
                    e.Handled = true;
                }
            };
        }

        private void ViewModel_BackRequested(object sender, EventArgs e)
        {
            // Going back happens only when the page has a navigation service with back history;
            // otherwise the request is ignored.
            if (NavigationService != null && NavigationService.CanGoBack)
                NavigationService.GoBack();
        }
    }
}
