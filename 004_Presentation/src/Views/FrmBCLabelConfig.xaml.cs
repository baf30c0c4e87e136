using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Controller;
using Presentation.Commands;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using Microsoft.Win32;
using static Controller.Helpers.CommonFnc;
using Brushes = System.Windows.Media.Brushes;
using Button = System.Windows.Controls.Button;
using ComboBox = System.Windows.Controls.ComboBox;
using Image = System.Windows.Controls.Image;
using Point = System.Windows.Point;
using TextBox = System.Windows.Controls.TextBox;

namespace Presentation.Views
{
    /// <summary>
    /// Barcode Label Designer.
    /// Canvas with draggable/resizable controls and dropdown-backed property fields.
    /// Mouse drag/resize plus Ctrl+Arrow nudges.
    /// </summary>
    public partial class FrmBCLabelConfig: Page {
        /// <summary>
        /// Does nothing while no control is selected; see browseImage.
        /// </summary>
        public ICommand BrowseImageCommand { get; }
        FrmBCLabelConfigViewModel vm;

        // ---------- Drag / Resize state ----------
        enum DragMode { None, Move, Resize }
        DragMode _dragMode = DragMode.None;
        BCControlViewModel _dragTarget = null;
        Point _dragStart;
        /// <summary>
        /// Geometry at the moment of the press. Every MouseMove applies the total pointer travel to
        /// these values, so small per-move rounding never builds up.
        /// </summary>
        double _origLeft, _origTop, _origWidth, _origHeight;
        /// <summary>
        /// Empty for a move. For a resize, it holds one of the grip tags that isDirection accepts.
        /// </summary>
        string _resizeDir = "";

        // Arrow-key nudge step (1/96").
        const double NudgeInches = 1.0 / 96;
        // Window-level Esc/F2 handler hooked while this page is loaded.
        System.Windows.Input.KeyEventHandler _windowKeyDownHandler;
        /// <summary>
        /// Remembered so Unloaded removes the handler from the same window it was added to.
        /// </summary>
        System.Windows.Window _hostWindowForKeys;

        public FrmBCLabelConfig(FrmBCLabelConfigViewModel viewModel) {
            InitializeComponent();
            ThemeManager.Attach(this);
            BrowseImageCommand = new RelayCommand((_) => browseImage());
            // The view model is the page's DataContext. The property panel narrows its own
            // DataContext to SelectedControl in XAML.
            vm = viewModel; this.DataContext = vm;
            // Closing from the view model navigates back, the same as Escape.
            vm.CloseRequested += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();

            // Page-level keyboard handler: runs BEFORE children.
            PreviewKeyDown += Page_PreviewKeyDown;

            // Bind mouse handlers on the designer ItemsControl.
            DesignerItems.MouseMove += DesignerItems_MouseMove;
            // Button-down is wired in XAML. Because the press captures the mouse on DesignerItems,
            // move and up keep arriving here while the pointer is off the canvas.
            DesignerItems.MouseLeftButtonUp += DesignerItems_MouseLeftButtonUp;
            // Window-level key fallback so Esc/F2 work even when focus sits outside the Page.
            Loaded += FrmBCLabelConfig_Loaded_HookKeys;
            // Hook and unhook pair up through _windowKeyDownHandler, so each Loaded after an
            // Unloaded hooks afresh.
            Unloaded += FrmBCLabelConfig_Unloaded_UnhookKeys;
            // Keep the value-list ListBox in sync when its DataContext (the selected control) changes.
            this.Loaded += (s, e) => {
                if (LstValueList != null) {
                    LstValueList.DataContextChanged += LstValueList_DataContextChanged;
                    // DataContextChanged reports only later selection changes, so the current
                    // selection is filled in once here.
                    refillValueListFromSelection();
                }
            };
        }

        /// <summary>Page-level key handling: Esc & F2 close/OK, Ctrl+ shortcuts + arrow-key nudges.
        /// Delete key removes the selected control but only when focus is NOT inside a text entry field.</summary>
        void Page_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
            try {
                // While a child overlay (color picker / encoding config) is open, Esc/F2 belong to the overlay.
                if (vm.IsOverlayOpen) {
                    if (e.Key == System.Windows.Input.Key.Escape) { vm.CloseOverlayCommand?.Execute(null); e.Handled = true; }
                    else if (e.Key == System.Windows.Input.Key.F2) { triggerOverlaySave(); e.Handled = true; }
                    // No other key is acted on while an overlay is open, so Delete, Ctrl shortcuts
                    // and nudges cannot reach the canvas behind it. Those keys stay unhandled and
                    // still reach the overlay.
                    return;
                }
                if (e.Key == System.Windows.Input.Key.Escape) {
                    Presentation.Services.NavigationService.Instance.GoBack();
                    e.Handled = true;
                    return;
                }
                if (e.Key == System.Windows.Input.Key.F2) {
                    vm.OkCommand?.Execute(null);
                    e.Handled = true;
                    return;
                }
                if (e.Key == System.Windows.Input.Key.Delete && vm.SelectedControl != null && !isTextEntryFocused()) {
                    vm.DeleteControlCommand?.Execute(null);
                    e.Handled = true;
                    return;
                }
                // True whenever Ctrl is down, with or without Shift or Alt, so Ctrl+Shift+Z also
                // undoes and Ctrl+Shift+Arrow also nudges.
                bool ctrl = (System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Control) == System.Windows.Input.ModifierKeys.Control;
                // Undo / select-all / copy / cut / paste — only when focus isn't inside a text box (so the box's own text editing keeps working).
                if (ctrl && !isTextEntryFocused()) {
                    switch (e.Key) {
                        case Key.Z: vm.undo(); e.Handled = true; return;
                        case Key.A: vm.selectAll(); e.Handled = true; return;
                        case Key.C: vm.copySelected(); e.Handled = true; return;
                        case Key.X: vm.cutSelected(); e.Handled = true; return;
                        case Key.V: vm.paste(); e.Handled = true; return;
                    }
                }
                // Ctrl+Arrow nudges the selected control by 1/96in.
                if (ctrl && vm.SelectedControl != null && !isTextEntryFocused()) {
                    // Any non-arrow key returns unhandled, so child controls still see it.
                    double dx = 0, dy = 0;
                    if (e.Key == System.Windows.Input.Key.Left) dx = -NudgeInches;
                    else if (e.Key == System.Windows.Input.Key.Right) dx = NudgeInches;
                    else if (e.Key == System.Windows.Input.Key.Up) dy = -NudgeInches;
                    else if (e.Key == System.Windows.Input.Key.Down) dy = NudgeInches;
                    else return;
                    // Nudges go through the same clamp as a drag. At magnification 1, one step is
                    // one device-independent pixel.
                    moveControl(vm.SelectedControl, vm.SelectedControl.LeftMarginInches + dx, vm.SelectedControl.TopMarginInches + dy);
                    e.Handled = true;
                }
            }
            catch (Exception ex) { logErrorToFile("FrmBCLabelConfig.Page_PreviewKeyDown", "error : " + ex.Message, ex); }
        }

        /// <summary>True when keyboard focus lives inside a TextBox (so Ctrl+C/X/V and Delete defer to native text editing).</summary>
        static bool isTextEntryFocused() {
            // Null when nothing has keyboard focus, which yields false.
            System.Windows.DependencyObject cur = System.Windows.Input.Keyboard.FocusedElement as System.Windows.DependencyObject;
            while (cur != null) {
                if (cur is TextBox) return true;
                // Only visual parents are followed. The walk stops at the first element that is
                // not a Visual and reports false.
                if (cur is System.Windows.Media.Visual) cur = System.Windows.Media.VisualTreeHelper.GetParent(cur);
                else break;
            }
            return false;
        }

        /// <summary>Hook a window-level fallback so Esc/F2 still work when focus sits outside the Page.</summary>
        void FrmBCLabelConfig_Loaded_HookKeys(object sender, System.Windows.RoutedEventArgs e) {
            try {
                // A repeated Loaded without an Unloaded in between must not add a second handler.
                if (_windowKeyDownHandler != null) return;
                var win = System.Windows.Window.GetWindow(this);
                // Not inside a Window yet, so nothing is hooked and the next Loaded tries again.
                if (win == null) return;
                _windowKeyDownHandler = Window_KeyDown_EscapeOrF2;
                _hostWindowForKeys = win;
                // Added without handledEventsToo. A key that the page's PreviewKeyDown handled is
                // also marked handled for KeyDown, so Esc and F2 do not run twice. In practice
                // this handler acts when focus is outside the page.
                win.AddHandler(System.Windows.Input.Keyboard.KeyDownEvent, _windowKeyDownHandler);
            }
            catch (Exception ex) { logErrorToFile("FrmBCLabelConfig.HookKeys", "error : " + ex.Message, ex); }
        }

        void FrmBCLabelConfig_Unloaded_UnhookKeys(object sender, System.Windows.RoutedEventArgs e) {
            try {
                if (_windowKeyDownHandler != null && _hostWindowForKeys != null) {
                    _hostWindowForKeys.RemoveHandler(System.Windows.Input.Keyboard.KeyDownEvent, _windowKeyDownHandler);
                }
                // Cleared even when no handler was removed, so the next Loaded hooks again.
                _windowKeyDownHandler = null;
                _hostWindowForKeys = null;
            }
            catch { }
        }

        /// <summary>Window-level Esc/F2 fallback (only acts while THIS page is loaded).</summary>
        void Window_KeyDown_EscapeOrF2(object sender, System.Windows.Input.KeyEventArgs e) {
            try {
                // Same overlay-first order as Page_PreviewKeyDown; keep the two in step.
                if (vm.IsOverlayOpen) {
                    if (e.Key == System.Windows.Input.Key.Escape) { vm.CloseOverlayCommand?.Execute(null); e.Handled = true; }
                    else if (e.Key == System.Windows.Input.Key.F2) { triggerOverlaySave(); e.Handled = true; }
                    return;
                }
                if (e.Key == System.Windows.Input.Key.Escape) { Presentation.Services.NavigationService.Instance.GoBack(); e.Handled = true; return; }
                if (e.Key == System.Windows.Input.Key.F2) { vm.OkCommand?.Execute(null); e.Handled = true; return; }
            }
            catch (Exception ex) { logErrorToFile("FrmBCLabelConfig.Window_KeyDown", "error : " + ex.Message, ex); }
        }

        /// <summary>Invoke the OK path on the currently-open overlay (TriggerSave hook on child UserControls).</summary>
        void triggerOverlaySave() {
            try {
                // For any other overlay type F2 does nothing, though callers still mark the key
                // handled.
                var color = vm.CurrentOverlay as FrmBCColorPicker;
                if (color != null) { color.TriggerSave(); return; }
                var enc = vm.CurrentOverlay as FrmBCEncodingConfig;
                if (enc != null) { enc.TriggerSave(); return; }
            }
            catch (Exception ex) { logErrorToFile("FrmBCLabelConfig.triggerOverlaySave", "error : " + ex.Message, ex); }
        }

        // ---------- Canvas mouse interaction ----------

        void DesignerItems_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            try {
                // Walk up from the click point to find the BCControlViewModel under the cursor.
                var target = findControlVm(e.OriginalSource as DependencyObject);
                if (target == null) {
                    Presentation.ViewModels.BCDesignerDebug.log("Canvas click: empty area, clickCount=" + e.ClickCount);
                    // The first press of a double-click has already cleared the selection through
                    // the branch below; the second press adds a control.
                    if (e.ClickCount == 2) {
                        // Double-click blank area -> add the current toolbox kind.
                        vm.addControl(vm.SelectedToolboxKind);
                    }
                    else vm.SelectedControl = null;
                    return;
                }
                Presentation.ViewModels.BCDesignerDebug.log("Canvas click on control kind=" + target.Kind
                    + " valueListCount=" + (target.ValueList != null ? target.ValueList.Count : -1));
                vm.SelectedControl = target;
                _dragTarget = target;
                // Press and move positions are both taken relative to DesignerItems, so their
                // difference is the pointer travel.
                _dragStart = e.GetPosition(DesignerItems);
                _origLeft = target.LeftMarginInches;
                _origTop = target.TopMarginInches;
                _origWidth = target.WidthInches;
                _origHeight = target.HeightInches;

                // Decide drag-or-resize based on the handle the user clicked.
                string dir = findHandleDir(e.OriginalSource as DependencyObject);
                // A press on no grip moves the control. A press on a grip resizes it in that
                // grip's direction.
                _dragMode = string.IsNullOrEmpty(dir) ? DragMode.Move : DragMode.Resize;
                _resizeDir = dir;
                // One snapshot per press, taken before any change, so a whole drag undoes in a
                // single step. A click that never moves still pushes one.
                vm.pushUndoSnapshot();
                // Capture keeps move and release events coming to DesignerItems while the pointer
                // is outside it, so the drag always ends on release.
                DesignerItems.CaptureMouse();
                e.Handled = true;
            }
            catch (Exception ex) { logErrorToFile("FrmBCLabelConfig.DesignerItems_MouseLeftButtonDown", "error : " + ex.Message, ex); }
        }

        void DesignerItems_MouseMove(object sender, MouseEventArgs e) {
            try {
                if (_dragMode == DragMode.None || _dragTarget == null) return;
                var cur = e.GetPosition(DesignerItems);

                double factor = (this.DataContext as FrmBCLabelConfigViewModel)?.DesignMagnification ?? 1.0;
                // Zero, negative or missing magnification counts as 1, so the division below never
                // divides by zero.
                if (factor <= 0) factor = 1.0;
                // Convert the pixel delta to inches at the current magnification.
                double dxIn = (cur.X - _dragStart.X) / (96.0 * factor);
                double dyIn = (cur.Y - _dragStart.Y) / (96.0 * factor);

                if (_dragMode == DragMode.Move) {
                    // Offsets apply to the press-time origin, not the current position, so each
                    // move replaces the previous one.
                    moveControl(_dragTarget, _origLeft + dxIn, _origTop + dyIn);
                } else { // Resize
                    resizeControl(_dragTarget, dxIn, dyIn);
                }
            }
            catch (Exception ex) { logErrorToFile("FrmBCLabelConfig.DesignerItems_MouseMove", "error : " + ex.Message, ex); }
        }

        void DesignerItems_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            try {
                _dragMode = DragMode.None;
                _dragTarget = null;
                _resizeDir = "";
                if (DesignerItems.IsMouseCaptured) DesignerItems.ReleaseMouseCapture();
            }
            catch (Exception ex) { logErrorToFile("FrmBCLabelConfig.DesignerItems_MouseLeftButtonUp", "error : " + ex.Message, ex); }
        }

        /// <summary>Right-click on the designer canvas (no action).</summary>
        void DesignerItems_MouseRightButtonDown(object sender, MouseButtonEventArgs e) {
        }

        void moveControl(BCControlViewModel control, double leftIn, double topIn) {
            // Clamp to label bounds so the control stays inside the design page.
            double maxLeft = Math.Max(0, vm.LabelWidthInches - control.WidthInches);
            double maxTop = Math.Max(0, vm.LabelHeightInches - control.HeightInches);
            control.LeftMarginInches = clamp(leftIn, 0, maxLeft);
            control.TopMarginInches = clamp(topIn, 0, maxTop);
        }

        /// <summary>
        /// Applies the total pointer travel to the press-time box for the edges named in
        /// _resizeDir. West and north grips also move the origin, so the opposite edge stays fixed.
        /// </summary>
        void resizeControl(BCControlViewModel control, double dxIn, double dyIn) {
            const double minInches = 0.05; // minimum size in inches
            // Which edges the handle pulls.
            double newLeft = _origLeft, newTop = _origTop, newWidth = _origWidth, newHeight = _origHeight;

            // East/West axis
            if (_resizeDir.Contains("E")) newWidth = _origWidth + dxIn;
            if (_resizeDir.Contains("S")) newHeight = _origHeight + dyIn;
            // Pulling the west edge right by dx narrows the control by dx and moves its left by
            // dx, so the right edge does not move.
            if (_resizeDir.Contains("W")) { newWidth = _origWidth - dxIn; newLeft = _origLeft + dxIn; }
            if (_resizeDir.Contains("N")) { newHeight = _origHeight - dyIn; newTop = _origTop + dyIn; }

            // Clamp size to minimum + remain inside label page.
            if (newWidth < minInches) { if (_resizeDir.Contains("W")) newLeft -= (minInches - newWidth); newWidth = minInches; }
            // Pulling past the minimum from the top pushes the top back so the bottom edge stays
            // put. Example: height 0.3 and a north drag of 0.4 give height -0.1; top moves back
            // 0.15 and height becomes 0.05.
            if (newHeight < minInches) { if (_resizeDir.Contains("N")) newTop -= (minInches - newHeight); newHeight = minInches; }
            // Overhang past the left or top edge comes off the size, keeping the far edge in
            // place.
            if (newLeft < 0) { newWidth += newLeft; newLeft = 0; }
            if (newTop < 0) { newHeight += newTop; newTop = 0; }
            // Right and bottom edges are cut back to the label size.
            if (newLeft + newWidth > vm.LabelWidthInches) newWidth = vm.LabelWidthInches - newLeft;
            if (newTop + newHeight > vm.LabelHeightInches) newHeight = vm.LabelHeightInches - newTop;
            if (newWidth < minInches) newWidth = minInches;
            if (newHeight < minInches) newHeight = minInches;

            // All four are written even for a one-axis grip; untouched ones keep their press-time
            // values.
            control.LeftMarginInches = newLeft;
            control.TopMarginInches = newTop;
            control.WidthInches = newWidth;
            control.HeightInches = newHeight;
        }

        /// <summary>
        /// Expects lo &lt;= hi. moveControl ensures this by flooring the upper bound at 0.
        /// </summary>
        static double clamp(double v, double lo, double hi) => v < lo ? lo : (v > hi ? hi : v);

        // ---------- Button handlers (Image browse) ----------

        void browseImage() {
            try {
                if (vm.SelectedControl == null) return;
                var dlg = new Microsoft.Win32.OpenFileDialog() {
                    Title = "Select Image",
                    Filter = "Image files (*.png;*.jpg;*.jpeg;*.bmp;*.gif)|*.png;*.jpg;*.jpeg;*.bmp;*.gif",
                    CheckFileExists = true, CheckPathExists = true
                };
                // ShowDialog returns bool?. Only an explicit true sets the path; cancel leaves it
                // unchanged.
                if (dlg.ShowDialog() == true) vm.SelectedControl.ImagePath = dlg.FileName;
            }
            catch (Exception ex) { logErrorToFile("FrmBCLabelConfig.BrowseImage_Click", "error : " + ex.Message, ex); }
        }

        // ---------- Dropdown fill handlers for the QuaraNex fields ----------

        // ListBox-source fillDropdown helpers (FontName/Placement/Alignment/Rotation/ImageStretch/ValueList).
        void TxtFontName_Loaded(object sender, RoutedEventArgs e) {
            // Installed fonts are read on every load, but fillDropdown adds them only while the
            // list is empty.
            fillDropdown(sender as QuaraNex, LstFontName, Controller.Helpers.CommonFnc.getInstalledFonts().ToArray());
        }
        void TxtPlacement_Loaded(object sender, RoutedEventArgs e) => fillDropdown(sender as QuaraNex, LstPlacement, new[] { "Horizontal", "Vertical" });
        void TxtAlignment_Loaded(object sender, RoutedEventArgs e) => fillDropdown(sender as QuaraNex, LstAlignment, new[] { "Left", "Center", "Right" });
        void TxtRotation_Loaded(object sender, RoutedEventArgs e) => fillDropdown(sender as QuaraNex, LstRotation, new[] { "0", "90", "180", "270" });
        void TxtImageStretch_Loaded(object sender, RoutedEventArgs e) => fillDropdown(sender as QuaraNex, LstImageStretch, new[] { "Fill", "Uniform", "UniformToFill", "None" });
        /// <summary>
        /// Unlike the fixed lists, the value list differs per control, so it is rebuilt from the
        /// selection on every load.
        /// </summary>
        void TxtValueList_Loaded(object sender, RoutedEventArgs e) {
            try {
                var bt = sender as QuaraNex;
                if (bt == null || LstValueList == null) return;
                // Refilled before UpdateListBox so the QuaraNex is given the current rows.
                refillValueListFromSelection();
                bt.UpdateListBox(LstValueList);
            }
            catch (Exception ex) { logErrorToFile("FrmBCLabelConfig.TxtValueList_Loaded", "error : " + ex.Message, ex); }
        }

        /// <summary>Mirrors the selected control's ValueList into the page-level ListBox so the dropdown shows the right rows
        /// even after the items collection is cleared/refilled.</summary>
        void LstValueList_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e) {
            try { refillValueListFromSelection(); } catch (Exception ex) { logErrorToFile("FrmBCLabelConfig.LstValueList_DataContextChanged", "error : " + ex.Message, ex); }
        }
        void refillValueListFromSelection() {
            if (LstValueList == null) return;
            // Inherited from the panel bound to SelectedControl. It is null when nothing is
            // selected, which leaves the list empty.
            var cur = LstValueList.DataContext as BCControlViewModel;
            // Items cannot be changed while ItemsSource is set (WPF throws), so ItemsSource is
            // cleared before Clear and Add.
            LstValueList.ItemsSource = null;
            LstValueList.Items.Clear();
            // Rows are copied in, not bound. Later edits to the control's ValueList show only
            // after the next refill.
            if (cur?.ValueList != null) foreach (var row in cur.ValueList) LstValueList.Items.Add(row);
            // Reset the QuaraNex's filter cache so a fresh dropdown open uses the new contents.
            TxtValueList?.ResetFilterCache();
            // Also push the current SelectedValue to the text without resetting the ListBox we just populated.
            if (TxtValueList != null) {
                // A control with a value list picks from it; a text control (no list) types its literal value.
                TxtValueList.BoxType = LstValueList.Items.Count > 0 ? 4 : 0;
                var bind = System.Windows.Data.BindingOperations.GetBindingExpression(TxtValueList, QuaraNex.TextProperty);
                // With no binding, the text falls back to the selected value, or to empty when
                // nothing is selected.
                if (bind != null) bind.UpdateTarget(); else TxtValueList.Text = cur?.SelectedValue ?? "";
            }
        }

        void fillDropdown(QuaraNex quaraNex, ListBox listBox, string[] items) {
            try {
                if (quaraNex == null || listBox == null) return;
                // Only fill the static fields once; the ListBox is reused for whichever control is selected.
                if (listBox.Items.Count == 0) foreach (var s in items) listBox.Items.Add(s);
                quaraNex.BoxType = 4;
                quaraNex.UpdateListBox(listBox);
            }
            catch (Exception ex) { logErrorToFile("FrmBCLabelConfig.fillDropdown", "error : " + ex.Message, ex); }
        }

        // ---------- Mouse-hit helpers ----------

        static BCControlViewModel findControlVm(DependencyObject source) {
            try {
                // Returns the nearest ancestor whose DataContext is a control view model. Parts
                // inside an item inherit it, so clicking any of them selects the item.
                while (source != null) {
                    if (source is FrameworkElement fe) {
                        if (fe.DataContext is BCControlViewModel ctlVm) return ctlVm;
                    }
                    source = System.Windows.Media.VisualTreeHelper.GetParent(source);
                }
            }
            catch (Exception ex) { logErrorToFile("FrmBCLabelConfig.findControlVm", "error : " + ex.Message, ex); }
            return null;
        }

        /// <summary>Walks up from the click point looking for an element whose Tag reads as a resize-grip direction (NE/NW/SE/SW/N/S/E/W).</summary>
        static string findHandleDir(DependencyObject source) {
            try {
                while (source != null) {
                    if (source is FrameworkElement fe) {
                        var tag = fe.Tag as string;
                        // The first direction tag found walking upward wins.
                        if (tag != null && isDirection(tag)) return tag;
                    }
                    // Stop at the item's ContentPresenter — grips are inside it.
                    if (source is ContentPresenter) break;
                    source = System.Windows.Media.VisualTreeHelper.GetParent(source);
                }
            }
            catch (Exception ex) { logErrorToFile("FrmBCLabelConfig.findHandleDir", "error : " + ex.Message, ex); }
            // Empty means no grip was hit, and the press becomes a move.
            return "";
        }

        /// <summary>
        /// Tags must match exactly, in upper case. resizeControl tests them with Contains, so NE
        /// pulls both the north and east edges.
        /// </summary>
        static bool isDirection(string tag) => tag == "NE" || tag == "NW" || tag == "SE" || tag == "SW" || tag == "E" || tag == "N" || tag == "S" || tag == "W";
    }
}
