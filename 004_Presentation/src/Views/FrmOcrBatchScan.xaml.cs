/*
 * Hosts the OCR batch-scan view model built from the given files and default voucher type. Loading
 * attaches the view model to its service before starting the scan, and hooks the host window's
 * message procedure so native horizontal wheel messages scroll ScanGrid sideways; unloading
 * detaches and removes the hook.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// Code-behind for the OCR batch-scan page.
    /// </summary>
    public partial class FrmOcrBatchScan : Page
{
    public FrmOcrBatchScan(string[] files, short defaultVchType)
    {
        InitializeComponent();
                ThemeManager.Attach(this);
        DataContext = new FrmOcrBatchScanViewModel(files, defaultVchType);
        Loaded += onLoaded;
        Unloaded += onUnloaded;
    }

    private void onLoaded(object sender, RoutedEventArgs e)
    {
        (DataContext as FrmOcrBatchScanViewModel)?.AttachToService();
        (DataContext as FrmOcrBatchScanViewModel)?.StartScanning();

        // The null check keeps a repeated Loaded from adding the hook twice; onUnloaded clears the
        // field so the next load hooks again.
        if (_hwndSource == null)
        {
            _hwndSource = PresentationSource.FromVisual(this) as HwndSource;
            _hwndSource?.AddHook(wndProc);
        }
    }

    private void onUnloaded(object sender, RoutedEventArgs e)
    {
        (DataContext as FrmOcrBatchScanViewModel)?.DetachFromService();

        if (_hwndSource != null)
        {
            _hwndSource.RemoveHook(wndProc);
            _hwndSource = null;
        }
    }

    // Horizontal scroll on the detail grid via native window message WM_MOUSEHWHEEL (0x020E).
    private const int WM_MOUSEHWHEEL = 0x020E;
    private HwndSource? _hwndSource;
    private ScrollViewer? _gridScroll;

    private nint wndProc(nint hwnd, int msg, IntPtr wParam, nint lParam, ref bool handled)
    {
        // The hook sees the whole window's messages, so IsVisible keeps a hidden page from
        // reacting.
        if (msg == WM_MOUSEHWHEEL && IsVisible)
        {
            var sv = getGridScrollViewer();
            if (sv != null)
            {
                // wParam high word = ±120 per notch; delta > 0 = scroll right
                int delta = (short)((wParam.ToInt64() >> 16) & 0xFFFF);
                sv.ScrollToHorizontalOffset(sv.HorizontalOffset + delta / 4.0);
                handled = true;
            }
        }
        return IntPtr.Zero;
    }

    /// <summary>
    /// A found viewer is cached for the page's lifetime; a null result is not cached, so the next
    /// message searches again.
    /// </summary>
    private ScrollViewer? getGridScrollViewer()
    {
        if (_gridScroll != null) return _gridScroll;
        _gridScroll = findDescendant<ScrollViewer>(ScanGrid);
        return _gridScroll;
    }

    /// <summary>
    /// Depth-first; returns the first match in child order, or null for a null root or no match.
    /// </summary>
    private static T? findDescendant<T>(DependencyObject? root) where T : DependencyObject
    {
        if (root == null) return null;
        int n = VisualTreeHelper.GetChildrenCount(root);
        for (int i = 0; i < n; i++)
        {
            var child = VisualTreeHelper.GetChild(root, i);
            if (child is T match) return match;
            var deeper = findDescendant<T>(child);
            if (deeper != null) return deeper;
        }
        return null;
    }
    }
}
