using Presentation.Controls;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace Presentation.Views
{
    public partial class FrmSelectEWayBillVchs : Page
    {
        private FrmSelectEWayBillVchsViewModel vm;
        /// <summary>
        /// Raised while an error message is shown and focus is sent back, so a LostFocus triggered
        /// by that step returns at once instead of queuing another check.
        /// </summary>
        private bool _skipDateValidation = false;

        /// <summary>
        /// WPF raises no routed wheel event for tilt messages, so this one is read from the window
        /// procedure.
        /// </summary>
        private const int WM_MOUSEHWHEEL = 0x020E;          // horizontal wheel
        private const double HSCROLL_STEP_PX = 60;          // px per notch
        /// <summary>
        /// Example: a 60 px gap moves 13.2 px on the first frame and leaves 46.8; about 20 frames
        /// pass before it drops under half a pixel.
        /// </summary>
        private const double HSCROLL_EASE = 0.22;           // fraction of the remaining gap per frame
        private HwndSourceHook _hWheelHook;
        private HwndSource _hWheelSource;
        /// <summary>
        /// Only meaningful while _hScrollAnimating is true; otherwise the live HorizontalOffset is
        /// the base.
        /// </summary>
        private double _hScrollTarget;                      // where we want to land
        private bool _hScrollAnimating;                     // is the rendering loop running?


        public FrmSelectEWayBillVchs(GSTFormMode formMode = GSTFormMode.EWay)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            // Popup contents sit outside the page's visual tree, so each card is attached on its
            // own.
            ThemeManager.Attach(PopupVchTypeCard);
            ThemeManager.Attach(PopupVchSeriesGroupCard);
            ThemeManager.Attach(PopupSelectWHCard);
            // Built before DataContext and InitializeControls, both of which read its lists.
            vm = new FrmSelectEWayBillVchsViewModel(formMode);
            DataContext = vm;
            InitializeControls();
            PreviewKeyDown += Page_PreviewKeyDown;

            this.Loaded += FrmSelectEWayBillVchs_Loaded;
            vm.FocusLoadListRequested += (s, e) =>
            {
                // Input priority lets the current key or command finish before focus moves.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    BtnLoadList.Focus();
                }), System.Windows.Threading.DispatcherPriority.Input);
            };
        }

        private void FrmSelectEWayBillVchs_Loaded(object sender, RoutedEventArgs e)
        {
            // Hooked here rather than in the constructor, because PresentationSource.FromVisual
            // returns null until the page is inside a window.
            HookHorizontalWheel();
            this.Unloaded += FrmSelectEWayBillVchs_Unloaded;

            // Fetch the usage counter now (not in the constructor) so navigating
            // to this screen reflects the latest used / remaining figures.
            if (vm.ShowUsageCounter)
            {
                // Not awaited; the focus step below is queued without waiting for the counter.
                vm.LoadUsageCounterAsync();
            }

            // Deferred so the default selection and focus run after every Loaded handler has
            // finished.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (string.IsNullOrEmpty(vm.SelectedVchType))
                {
                    vm.SelectedVchType = "<<-ALL->>";
                }

                if (vm.UseForEInvoiceEWayBill)
                {
                    txtVchSeriesGroup.Focus();              // E-Invoice E-Way Bill: start at Vch. Series Group
                }
                else
                {
                    txtVchType.Focus();                     // default start at Vch. Type
                }
            }), System.Windows.Threading.DispatcherPriority.Input);
        }

        private void FrmSelectEWayBillVchs_Unloaded(object sender, RoutedEventArgs e)
        {
            UnhookHorizontalWheel();
        }

        private void InitializeControls()
        {
            // Vch Type AutoComplete
            txtVchType.BoxType = Controls.QuaraNex.eBoxType.Search;
            txtVchType.MaxChar = 40;
            txtVchType.MaxElmt = 10;
            txtVchType.ShowListAtStartup = true;
            // Items are copied into the list once, so later changes to vm.VchTypes are not shown.
            foreach (var vchType in vm.VchTypes)
                LstVchType.Items.Add(vchType);
            txtVchType.UpdateListBox(LstVchType);

            // Vch Series Group AutoComplete
            txtVchSeriesGroup.BoxType = Controls.QuaraNex.eBoxType.Search;
            txtVchSeriesGroup.MaxChar = 40;
            txtVchSeriesGroup.MaxElmt = 5;
            txtVchSeriesGroup.ShowListAtStartup = true;
            foreach (var group in vm.VchSeriesGroups)
                LstVchSeriesGroup.Items.Add(group);
            txtVchSeriesGroup.UpdateListBox(LstVchSeriesGroup);

            // Date pickers
            txtStartingDate.BoxType = Controls.QuaraNex.eBoxType.DatePicker;
            txtStartingDate.MaxChar = 10;
            txtEndingDate.BoxType = Controls.QuaraNex.eBoxType.DatePicker;
            txtEndingDate.MaxChar = 10;

            // Select WH AutoComplete
            txtSelectWH.BoxType = Controls.QuaraNex.eBoxType.Search;
            txtSelectWH.MaxChar = 40;
            txtSelectWH.MaxElmt = 10;
            txtSelectWH.ShowListAtStartup = true;
            foreach (var wh in vm.Warehouses)
                LstSelectWH.Items.Add(wh);
            txtSelectWH.UpdateListBox(LstSelectWH);
        }

        // Vch Type Events
        private void TxtVchType_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupVchType.IsOpen = true;
        }

        private void TxtVchType_LostFocus(object sender, RoutedEventArgs e)
        {
            // LostFocus fires before focus lands anywhere; waiting until Background priority lets
            // a move into the list keep the popup open.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstVchType.IsKeyboardFocusWithin)
                    PopupVchType.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        // Vch Series Group Events
        private void TxtVchSeriesGroup_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupVchSeriesGroup.IsOpen = true;
        }

        private void TxtVchSeriesGroup_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstVchSeriesGroup.IsKeyboardFocusWithin)
                    PopupVchSeriesGroup.IsOpen = false;
                else
                    return;

                // A blank group is only reported while the field is visible.
                if (vm.IsVchSeriesGroupVisible &&
                    string.IsNullOrWhiteSpace(vm.SelectedVchSeriesGroup))
                {
                    PopupService.Instance.ShowError(
                        "Invalid Data !", "Vch. Series Group is Blank", null);
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        // Select WH Events
        private void TxtSelectWH_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupSelectWH.IsOpen = true;
        }

        private void TxtSelectWH_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstSelectWH.IsKeyboardFocusWithin)
                    PopupSelectWH.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        // A double-click on a voucher row does what Enter on it does (not on the header or scroll bar).
        private void VoucherDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (ItemsControl.ContainerFromElement((DataGrid)sender, e.OriginalSource as DependencyObject) is DataGridRow)
            {
                vm.ActionOnEnterCommand?.Execute(null);
                e.Handled = true;
            }
        }

        // Enter pressed on DataGrid row
        private void VoucherDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                vm.ActionOnEnterCommand?.Execute(null);
                // Marked handled so the DataGrid's own Enter handling does not also run.
                e.Handled = true;
            }
        }

        // Popup Close Events
        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            vm.ClosePopup();
        }

        // Date Validations
        private void TxtStartingDate_LostFocus(object sender, RoutedEventArgs e)
        {
            validateDateInFY(vm.StartingDate, "Start", txtStartingDate);
        }

        private void TxtEndingDate_LostFocus(object sender, RoutedEventArgs e)
        {
            validateDateInFY(vm.EndingDate, "End", txtEndingDate);
        }

        private void validateDateInFY(DateTime date, string dateLabel,
            QuaraNex dateControl)
        {
            if (_skipDateValidation) return;

            // Runs once the focus change has settled. The date is the value captured at LostFocus,
            // while the control's text is read when this runs.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (string.IsNullOrWhiteSpace(dateControl.Text))
                {
                    // The flag is set only around the message and the Focus call, so it blocks
                    // just the LostFocus those two raise.
                    _skipDateValidation = true;
                    PopupService.Instance.FieldInvalidMsg(
                        $"Invalid {dateLabel} Date !!!", "Invalid Date !");
                    dateControl.Focus();
                    _skipDateValidation = false;
                    return;
                }

                // Only the pass/fail result is used.
                if (!CommonFunctions.ValidDateInCurFY(date, "", out _))
                {
                    _skipDateValidation = true;
                    PopupService.Instance.FieldInvalidMsg(
                        $"{dateLabel} Date is going out of current F.Y.", "Invalid Date !");
                    dateControl.Focus();
                    _skipDateValidation = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        // Keyboard
        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape is always consumed. It closes an open popup first, and it never navigates
            // back while a bill is being processed.
            if (e.Key == Key.Escape)
            {
                if (vm.IsPopupOpen)
                    vm.ClosePopup();
                else if (!vm.IsEWayBillProcessing)
                    Presentation.Services.NavigationService.Instance.GoBack();
                e.Handled = true;
                return;
            }

            // Handled on the page's Preview event so the shortcut works whichever child has focus.
            // F2 and F4 fire even with modifiers held.
            if (e.Key == Key.F2 && !vm.IsPopupOpen && !vm.IsEWayBillProcessing 
                && vm.GenerateEWayBillCommand != null
                && vm.GenerateEWayBillCommand.CanExecute(null))
            {
                vm.GenerateEWayBillCommand.Execute(null);
                e.Handled = true;
            }

            if (e.Key == Key.F4 && !vm.IsPopupOpen && !vm.IsEWayBillProcessing
                && vm.UpdateTransportDetailsCommand != null
                && vm.UpdateTransportDetailsCommand.CanExecute(null))
            {
                vm.UpdateTransportDetailsCommand.Execute(null);
                e.Handled = true;
            }

            // F6 = Cancel E-Way Bill. Only fires without modifiers, when no
            // popup is open, nothing is being processed and the cancel
            // option is visible.
            if (e.Key == Key.F6 && Keyboard.Modifiers == ModifierKeys.None
                && !vm.IsPopupOpen && !vm.IsEWayBillProcessing
                && vm.IsCancelEWayBillVisible
                && vm.CancelEWayBillCommand != null
                && vm.CancelEWayBillCommand.CanExecute(null))
            {
                vm.CancelEWayBillCommand.Execute(null);
                e.Handled = true;
            }
        }

        // Horizontal scroll: each wheel notch moves a fixed HSCROLL_STEP_PX
        // and glides there frame by frame, then settles. If the user scrolls
        // again while a glide is in flight, the target accumulates instead of
        // restarting from the current offset.
        //
        // Horizontal wheel messages are caught with a direct WM_MOUSEHWHEEL
        // hook; Shift+vertical wheel is handled in PreviewMouseWheel.

        private void MainScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A plain vertical wheel over a nested vertically-scrollable
            // control is left to that control; otherwise the wheel is
            // turned into horizontal scrolling.
            if (MainScrollViewer == null || MainScrollViewer.ScrollableWidth <= 0) return;

            // With Shift held, the wheel scrolls sideways even over a nested vertical scroller.
            bool shift = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
            if (!shift && IsOverNestedVerticalScroller(MainScrollViewer,
                                                       e.OriginalSource as DependencyObject))
                return;

            // e.Delta: positive = wheel up / scroll-left
            ScrollHorizontal(-e.Delta);
            // Handled so MainScrollViewer does not also apply the wheel vertically.
            e.Handled = true;
        }

        // HwndSource hooks see all window messages regardless of tree depth.
        private void HookHorizontalWheel()
        {
            // Guards against a second hook when Loaded fires again.
            if (_hWheelHook != null) return;
            _hWheelSource = PresentationSource.FromVisual(this) as HwndSource;
            // Without an HwndSource, only the Shift+wheel path scrolls sideways.
            if (_hWheelSource == null) return;
            // The delegate is kept in a field so it stays referenced while hooked and the same
            // instance can be removed.
            _hWheelHook = WndProcHook;
            _hWheelSource.AddHook(_hWheelHook);
        }

        private void UnhookHorizontalWheel()
        {
            // CompositionTarget.Rendering is static, so a running glide would keep calling into
            // this page after unload; it is stopped even if no hook was ever added.
            StopHScrollLoop();
            if (_hWheelHook == null) return;
            _hWheelSource?.RemoveHook(_hWheelHook);
            _hWheelHook = null;
            _hWheelSource = null;
        }

        private void ScrollHorizontal(double rawDelta)
        {
            var sv = MainScrollViewer;
            if (sv == null || sv.ScrollableWidth <= 0) return;

            // Convert the raw WHEEL_DELTA (120 per notch) into
            // HSCROLL_STEP_PX per notch.
            double steps = rawDelta / 120.0;
            // Example: rawDelta 120 gives 1 step of 60 px; a fine-grained wheel sending 30 gives
            // 15 px.
            double delta = steps * HSCROLL_STEP_PX;

            // If we're already animating, accumulate against the target so
            // rapid scrolling builds up rather than resetting the animation.
            double baseTarget = _hScrollAnimating
                ? _hScrollTarget
                : sv.HorizontalOffset;

            // The target is clamped to 0..ScrollableWidth. Example: offset 20 with delta -60
            // targets 0, so the glide never aims past an edge.
            _hScrollTarget = Math.Max(0,
                Math.Min(sv.ScrollableWidth, baseTarget + delta));

            // The flag keeps the frame handler from being subscribed twice.
            if (!_hScrollAnimating)
            {
                _hScrollAnimating = true;
                CompositionTarget.Rendering += OnHScrollRendering;
            }
        }

        // Runs per graphics frame. Eases HorizontalOffset toward
        // _hScrollTarget by HSCROLL_EASE fraction each step. When the gap
        // drops below half a pixel, snap the final position and detach,
        // so the loop isn't running while idle.
        private void OnHScrollRendering(object sender, EventArgs e)
        {
            var sv = MainScrollViewer;
            // Stops the loop if the viewer is gone.
            if (sv == null) { StopHScrollLoop(); return; }

            double current = sv.HorizontalOffset;
            double remaining = _hScrollTarget - current;

            if (Math.Abs(remaining) < 0.5)
            {
                // Lands exactly on the target so no sub-pixel remainder is left.
                sv.ScrollToHorizontalOffset(_hScrollTarget);
                StopHScrollLoop();
                return;
            }

            sv.ScrollToHorizontalOffset(current + remaining * HSCROLL_EASE);
        }

        private void StopHScrollLoop()
        {
            // Keeps a second -= from running after the loop has already stopped.
            if (!_hScrollAnimating) return;
            CompositionTarget.Rendering -= OnHScrollRendering;
            _hScrollAnimating = false;
        }

        // Any vertically-scrollable control between the wheel event's
        // origin and our viewport should still consume a plain vertical
        // wheel itself rather than letting it scroll MainScrollViewer.
        private static bool IsOverNestedVerticalScroller(ScrollViewer ancestor,
                                                         DependencyObject origin)
        {
            DependencyObject node = origin;
            while (node != null && node != ancestor)
            {
                // Only a viewer that can actually scroll vertically counts; one whose content fits
                // lets the wheel pass to the page.
                if (node is ScrollViewer inner && inner.ScrollableHeight > 0)
                    return true;

                // VisualTreeHelper.GetParent throws for non-visual elements such as text runs, so
                // those follow the logical parent. A popup root has no visual parent, so its
                // logical parent bridges the gap.
                node = node is Visual || node is System.Windows.Media.Media3D.Visual3D
                    ? VisualTreeHelper.GetParent(node) ?? LogicalTreeHelper.GetParent(node)
                    : LogicalTreeHelper.GetParent(node);
            }
            return false;
        }

        // WM_MOUSEHWHEEL:
        //   wParam HIWORD (bits 16–31) = raw delta, 120 per notch
        // We only intercept when the cursor is over our viewport; otherwise
        // we let the message pass through.
        private IntPtr WndProcHook(IntPtr hwnd, int msg, IntPtr wParam,
                                   IntPtr lParam, ref bool handled)
        {
            if (msg != WM_MOUSEHWHEEL) return IntPtr.Zero;
            // Only tilts over the viewport are taken; elsewhere in the window the message passes
            // on.
            if (MainScrollViewer == null || !MainScrollViewer.IsMouseOver)
                return IntPtr.Zero;
            if (MainScrollViewer.ScrollableWidth <= 0) return IntPtr.Zero;

            // The high word is cast to short to keep its sign; going through long avoids an
            // overflow on 64-bit. A positive value tilts right and increases the offset.
            int delta = (short)(((long)wParam >> 16) & 0xFFFF);
            ScrollHorizontal(delta);
            // Marks the message as processed so default handling does not act on it as well.
            handled = true;
            return IntPtr.Zero;
        }
    }
}
