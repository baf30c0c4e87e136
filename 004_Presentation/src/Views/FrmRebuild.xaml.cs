using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// Rebuild confirmation page.
    /// </summary>
    public partial class FrmRebuild : Page
    {
        /// <summary>The XAML's ButtonClick handler of its buttons: the clicked button
        /// takes the keyboard focus, so its focus stroke shows.</summary>
        private void BtnFocusStroke(object sender, RoutedEventArgs e) => (sender as UIElement)?.Focus();

        FrmRebuildViewModel vm;

        /// <summary>
        /// Defaults to GlobalVars.curFy, with checkNull true and no result callback.
        /// </summary>
        public FrmRebuild()
            : this(Controller.Constants.GlobalVars.curFy, true, null)
        {
        }

        public FrmRebuild(int year, bool checkNull, Action<bool> onResult)
        {
            InitializeComponent();
            ThemeManager.Attach(this);

            vm = new FrmRebuildViewModel(year, checkNull, onResult);
            DataContext = vm;

            // Subscribe to request close event
            vm.RequestClose += ViewModel_RequestClose;

            // Add keyboard handling for Escape
            this.PreviewKeyDown += Page_PreviewKeyDown;
        }

        /// <summary>
        /// Goes back only when navigation history exists; otherwise the page stays shown.
        /// </summary>
        private void ViewModel_RequestClose(object sender, EventArgs e)
        {
            // Navigate back - Page doesn't have Close() method
            var navService = Presentation.Services.NavigationService.Instance;
            if (navService != null && navService.CanGoBack)
            {
                navService.GoBack();
            }
        }

        private void BtnOK_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Block keys while working
            if (vm.IsWorking)
            {
                // While IsWorking, every key, Escape included, is swallowed, so the page cannot be
                // left mid-run.
                e.Handled = true;
                return;
            }

            // Escape = Cancel
            if (e.Key == Key.Escape)
            {
                // Escape goes back directly, without passing through the view model.
                ViewModel_RequestClose(this, EventArgs.Empty);
                e.Handled = true;
            }
        }
    }
}
