/*
 * Hosts the incremental mobile-data upload summary page and drives it from keyboard and view-model
 * events. The page creates its own view model and uses it as the DataContext. On the first Loaded
 * event it initializes the view model and then focuses the upload button if upload is enabled.
 * Escape and F2 are routed to the view model's abort, back and upload commands. When the view
 * model raises RequestClose, the page closes the popup service and any separate hosting window.
 */
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.Views
{
    public partial class FrmUploadMobileDataIncrSummary : Page
    {
        private FrmUploadMobileDataIncrSummaryViewModel vm;
        /// <summary>
        /// Loaded fires again whenever the page is re-added to a visual tree, so this flag keeps
        /// Initialize from running more than once.
        /// </summary>
        private bool _initialized = false;

        public FrmUploadMobileDataIncrSummary()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new FrmUploadMobileDataIncrSummaryViewModel();
            this.DataContext = vm;
            this.Loaded += FrmUploadMobileDataIncrSummary_Loaded;
            this.PreviewKeyDown += FrmUploadMobileDataIncrSummary_PreviewKeyDown;
            vm.RequestClose += Vm_RequestClose;
        }

        private void FrmUploadMobileDataIncrSummary_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_initialized)
            {
                _initialized = true;
                vm.Initialize();
                // Focus is deferred to Input priority so that it runs after the load pass has
                // finished. The button is focused only when the view model reports that upload is
                // enabled.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (vm.IsUploadEnabled)
                        BtnUpload?.Focus();
                }), System.Windows.Threading.DispatcherPriority.Input);
            }
        }

        private void FrmUploadMobileDataIncrSummary_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // While processing, Escape requests an abort instead of going back. In both
                // branches Escape is marked handled, even when BackCommand cannot execute.
                if (vm.IsProcessing)
                {
                    vm.RequestAbort();
                    e.Handled = true;
                }
                else
                {
                    if (vm.BackCommand.CanExecute(null))
                        vm.BackCommand.Execute(null);
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.F2)
            {
                // F2 is marked handled only when upload can run; otherwise the key passes on to
                // other handlers.
                if (vm.UploadCommand.CanExecute(null))
                {
                    vm.UploadCommand.Execute(null);
                    e.Handled = true;
                }
            }
        }

        private void Vm_RequestClose(object sender, EventArgs e)
        {
            // The popup is closed first. Then the hosting window is closed, but only if it is not
            // the application's main window, so the main window stays open.
            if (PopupService.Instance != null)
                PopupService.Instance.Close();

            // If opened as a standalone window (not the main window), close it
            var window = Window.GetWindow(this);
            if (window != null && window != Application.Current.MainWindow)
                window.Close();
        }

        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            // The close button goes back through BackCommand with null checks, the same as Escape
            // when nothing is processing.
            if (vm?.BackCommand != null && vm.BackCommand.CanExecute(null))
                vm.BackCommand.Execute(null);
        }
    }
}
