/*
 * A page for managing companies, driven by its view model. initializeAsync is queued at
 * ApplicationIdle after Loaded so the page appears before loading starts. The view model's
 * RequestClose navigates back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class frmManageCompany : Page
    {
        private frmManageCompanyViewModel vm;

        public frmManageCompany()
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);

            vm = new frmManageCompanyViewModel();
            DataContext = vm;

            vm.RequestClose += ViewModel_RequestClose;

            // Defer loading to after first paint for responsiveness.
            Loaded += (_, __) =>
                Dispatcher.BeginInvoke((Action)(() => vm.initializeAsync()),
                                        DispatcherPriority.ApplicationIdle);
        }

        /// <summary>
        /// Navigates back only when a NavigationService with history exists; otherwise the request
        /// is ignored.
        /// </summary>
        private void ViewModel_RequestClose(object sender, EventArgs e)
        {
            if (NavigationService != null && NavigationService.CanGoBack)
                NavigationService.GoBack();
        }
    }
}
