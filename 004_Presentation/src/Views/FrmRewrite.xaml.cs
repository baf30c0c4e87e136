/*
 * Hosts the rewrite view model and goes back one step in the page's own navigation host when the
 * view model asks to close. While the view model reports IsRunning, every key press is swallowed.
 * Otherwise Escape closes the page the same way.
 */
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace Presentation.Views
{
    public partial class FrmRewrite : Page
    {
        FrmRewriteViewModel vm;

        public FrmRewrite()
        {
            InitializeComponent();
            ThemeManager.Attach(this);

            vm = new FrmRewriteViewModel();
            DataContext = vm;

            vm.CloseRequested += ViewModel_CloseRequested;
            PreviewKeyDown += Page_PreviewKeyDown;
        }

        void ViewModel_CloseRequested(object sender, EventArgs e)
        {
            var nav = NavigationService;
            // If the page is not hosted in a frame, nav is null and the comparison with true is
            // false, so nothing happens. The same is true when there is no back history.
            if (nav?.CanGoBack == true)
                nav.GoBack();
        }

        void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking the event handled at the Preview stage keeps each key, Escape included, from
            // reaching child controls while the run is in progress.
            if (vm.IsRunning)
            {
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Escape)
            {
                ViewModel_CloseRequested(this, EventArgs.Empty);
                e.Handled = true;
            }
        }
    }
}
