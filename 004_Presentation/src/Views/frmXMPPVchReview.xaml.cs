/*
 * Hosts a voucher review grid. The page binds a new view model and gives it a callback for
 * focusing named fields. The close request navigates back only when there is history to go back
 * to. Keys drive the view model: Esc aborts while busy and skips otherwise, F2 accepts, and Ctrl+R
 * downloads and reloads vouchers.
 */
using Presentation.ViewModels;
using Presentation.Services;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for frmXMPPVchReview.xaml
    /// </summary>
    public partial class frmXMPPVchReview : Page
    {
        private frmXMPPVchReviewViewModel vm;

        public frmXMPPVchReview()
        {
            InitializeComponent();

            Presentation.Services.ThemeManager.Attach(this);
            vm = new frmXMPPVchReviewViewModel();
            this.DataContext = vm;
            // The view model passes a field name; only "DgVchReview" is recognised.
            vm.RequestFocusField = setFocusToField;

            vm.CloseRequested += (s, e) =>
            {
                var nav = Presentation.Services.NavigationService.Instance;
                // Without back history, the close request is ignored.
                if (nav != null && nav.CanGoBack)
                {
                    nav.GoBack();
                }
            };

            this.Loaded += page_Loaded;
            this.PreviewKeyDown += page_PreviewKeyDown;
        }

        private void page_Loaded(object sender, RoutedEventArgs e)
        {
            // The grid gets focus on load so keyboard input starts there.
            DgVchReview.Focus();
        }

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handle keyboard while busy (download/validate/sync) - allow abort/cancel
            if (vm == null)
                return;
            if (e.Key == Key.Escape)
            {
                // What Esc does depends on IsBusy at the moment it is pressed.
                if (vm.IsBusy)
                {
                    vm.RequestAbort();
                }
                else
                {
                    vm.SkipCommand?.Execute(null);
                }
                e.Handled = true;
                return;
            }
            // Modifiers must be exactly None, so Shift+F2 or Ctrl+F2 does not accept.
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                vm.AcceptCommand?.Execute(null);
                e.Handled = true;
                return;
            }
            // Exactly Control; Ctrl+Shift+R does not trigger the reload.
            if (e.Key == Key.R && Keyboard.Modifiers == ModifierKeys.Control)
            {
                vm.DownloadAndReloadVouchers();
                e.Handled = true;
                return;
            }
        }

        #region Focus Management
        /// <summary>
        /// Set focus to a specific field
        /// </summary>
        private void setFocusToField(string fieldName)
        {
            // Use Background priority to ensure visual tree is fully updated
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The lookup runs later through the dispatcher at Input priority.
                FrameworkElement? control = null;
                // Any other name leaves control null, and the null-conditional call makes it a
                // no-op.
                if (fieldName == "DgVchReview")
                {
                    control = DgVchReview;
                }

                control?.Focus();
            }), System.Windows.Threading.DispatcherPriority.Input);
        }

        /// <summary>
        /// True if source or any visual ancestor is a navigation/chrome control (top bar, sidebar, window buttons) -
        /// click handled there; do not move focus.
        /// </summary>
        private bool isNavigationBypass()
        {
            // Returns false unless the left button is held. Otherwise it walks up visual parents
            // from the element under the mouse and stops at the first top bar, sidebar, menu or
            // window-button control it finds.
            if (Mouse.LeftButton != MouseButtonState.Pressed) return false;
            DependencyObject? source = Mouse.DirectlyOver as DependencyObject;
            while (source != null)
            {
                if (source is Controls.TopBarMenuMaster || source is TopBar
                    || source is SideBar || source is Controls.WindowControlButtons)
                    return true;
                source = System.Windows.Media.VisualTreeHelper.GetParent(source);
            }
            return false;
        }
        #endregion

    }
}
