/*
 * A page for managing RDP users whose data and commands live in its view model. The view model's
 * initializeAsync is queued at ApplicationIdle after Loaded, so the page draws before its data
 * loads. When the view model raises RequestClose, the page navigates back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmManageRDPUser : Page
    {
        private FrmManageRDPUserViewModel vm;

        public FrmManageRDPUser()
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);

            vm = new FrmManageRDPUserViewModel();
            DataContext = vm;

            vm.RequestClose += ViewModel_RequestClose;

            // Defer loading to after first paint so the page shell stays responsive.
            Loaded += (_, __) =>
                Dispatcher.BeginInvoke((Action)(() => vm.initializeAsync()),
                                        DispatcherPriority.ApplicationIdle);
        }

        /// <summary>
        /// Goes back only when a NavigationService exists and has a journal entry; otherwise the
        /// request is ignored.
        /// </summary>
        private void ViewModel_RequestClose(object sender, EventArgs e)
        {
            if (NavigationService != null && NavigationService.CanGoBack)
                NavigationService.GoBack();
        }
    }
}
