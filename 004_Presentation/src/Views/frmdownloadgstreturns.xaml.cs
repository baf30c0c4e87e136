/*
 * Code-behind for the GST returns download page, built on frmDownloadGSTReturnsViewModel. If the
 * view model reports a load error, the page navigates back once loaded instead of wiring anything
 * up. Otherwise it watches property changes to drive DownloadProgressBar, easing forward moves
 * over 500 ms and snapping resets to zero. F2 and Escape are forwarded to HandleKeyDown, but
 * Escape first closes an open popup overlay.
 */
using Presentation.Services;
using Presentation.ViewModels;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Presentation.Views
{
    /// <summary>
    /// Download GST Returns (Download / Delete Returns / Quit w/ progress bar and popup overlay).
    /// </summary>
    public partial class frmDownloadGSTReturns : Page
    {
        private frmDownloadGSTReturnsViewModel vm;

        public frmDownloadGSTReturns()
        {
            InitializeComponent();
            ThemeManager.Attach(this);

            vm = new frmDownloadGSTReturnsViewModel();
            if (vm.HasLoadError)
            {
                // GoBack is deferred to Loaded, and the early return leaves DataContext unset and
                // no key or property handlers attached.
                Loaded += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
                return;
            }
            DataContext = vm;
            this.KeyDown += frmDownloadGSTReturns_KeyDown;
            vm.PropertyChanged += Vm_PropertyChanged;
        }

        private void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(vm.ProgressVisibility))
            {
                if (vm.ProgressVisibility == Visibility.Visible)
                {
                    // Stop & detach any leftover animation, then reset the value.
                    DownloadProgressBar.BeginAnimation(System.Windows.Controls.Primitives.RangeBase.ValueProperty, null);
                    DownloadProgressBar.Value = 0;
                }
            }
            else if (e.PropertyName == nameof(vm.ProgressValue))
            {
                if (vm.ProgressValue <= 0)
                {
                    // Reset / clear: detach the animation and go straight to zero — no 500 ms ease.
                    DownloadProgressBar.BeginAnimation(System.Windows.Controls.Primitives.RangeBase.ValueProperty, null);
                    // Assigning Value alone would stay hidden behind the value still held by an
                    // animation on ValueProperty, hence the BeginAnimation(null) just before it.
                    DownloadProgressBar.Value = 0;
                    return;
                }
                // Smooth the progress change using Ease-Out (Quadratic)
                var animation = new DoubleAnimation
                {
                    To = vm.ProgressValue,
                    Duration = System.TimeSpan.FromMilliseconds(500),
                    EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut }
                };
                // With no From, the animation starts at the bar's current displayed value, so
                // going from 30 to 60 eases across that gap in 500 ms, and an update arriving
                // mid-animation replaces it from wherever the bar has reached.
                DownloadProgressBar.BeginAnimation(System.Windows.Controls.Primitives.RangeBase.ValueProperty, animation);
            }
        }

        private void frmDownloadGSTReturns_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.F2)
            {
                vm.HandleKeyDown(113); // VK_F2
                e.Handled = true;
            }
            else if (e.Key == System.Windows.Input.Key.Escape)
            {
                // Close the popup first if it is open.
                if (vm.IsPopupOverlayOpen)
                {
                    // The key is consumed here, so one Escape only closes the popup and
                    // HandleKeyDown(27) is not called until a later press.
                    BtnClosePopup_Click(sender, e);
                    e.Handled = true;
                    return;
                }
                vm.HandleKeyDown(27);
                e.Handled = true;
            }
        }

        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            if (vm != null)
            {
                // Only a hosted page whose DataContext is frmGetTextViewModel is told to close,
                // with false, before ClosePopup runs; any other popup content is closed by
                // ClosePopup alone.
                if (PopupFrame.Content is Page page && page.DataContext is frmGetTextViewModel gsvm)
                {
                    gsvm.FireRequestClose(false);
                }
                vm.ClosePopup();
            }
        }
    }
}
