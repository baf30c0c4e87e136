/*
 * Shows a calendar in a popup under a target element and lets the user pick either one date or a
 * start/end range in two steps. ShowDialog wraps the control in a transparent overlay, opens a
 * Popup and wires the ways to close it: Escape, a click on the overlay, a click outside the popup
 * in the parent window, application deactivation and the popup closing itself. It then blocks the
 * caller in a nested dispatcher frame until CloseDialog raises DialogClosed. Handlers added to
 * DialogClosed remove the temporary subscriptions and end that frame. In range mode Apply is
 * pressed twice: the first press stores the start and clears the calendar, and the second checks
 * and stores the end.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace Presentation.Controls
{
    public partial class CustomDateRangeDialog : UserControl
    {
        /// <summary>
        /// Created by ShowDialog and null before it runs, which is why CloseDialog checks it.
        /// </summary>
        private Popup _popup;
        /// <summary>
        /// Null while the popup is open, true only after a successful Apply, and false on any
        /// cancel path. ShowDialog returns this value.
        /// </summary>
        private bool? _dialogResult;
        private FrameworkElement _placementTarget;
        private bool _singleDateMode = false;
        /// <summary>
        /// Range-mode step flag: false while the start is being picked, and set to true by the
        /// first Apply.
        /// </summary>
        private bool _isSelectingEndDate = false;

        /// <summary>
        /// A range is preselected only when both ends are given; in single-date mode initialFrom
        /// alone fills both ends. Without maxDate the calendar is capped 100 years after today.
        /// </summary>
        public CustomDateRangeDialog(
            DateTime? initialFrom = null,
            DateTime? initialTo = null,
            bool singleDateMode = false,
            DateTime? minDate = null,
            DateTime? maxDate = null,
            string title = null)
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);
            _singleDateMode = singleDateMode;

            if (!string.IsNullOrEmpty(title))
                TxtStepLabel.Text = title;

            PreviewKeyDown += CustomDateRangeDialog_PreviewKeyDown;
            DateRangeCalendar.PreviewKeyDown += CustomDateRangeDialog_PreviewKeyDown;

            // Day-of-week headers are restyled when the calendar loads and again whenever the
            // displayed month changes.
            DateRangeCalendar.Loaded += (s, e) => StyleDayOfWeekHeaders();
            DateRangeCalendar.DisplayDateChanged += (s, e) => StyleDayOfWeekHeaders();

            if (minDate.HasValue)
                DateRangeCalendar.DisplayDateStart = minDate.Value;

            if (maxDate.HasValue)
                DateRangeCalendar.DisplayDateEnd = maxDate.Value;
            else
                DateRangeCalendar.DisplayDateEnd = System.DateTime.Today.AddYears(100);

            if (singleDateMode)
                DateRangeCalendar.SelectionMode = CalendarSelectionMode.SingleDate;
            DateRangeCalendar.DisplayMode = CalendarMode.Month;

            if (initialFrom.HasValue && initialTo.HasValue)
            {
                SelectedFromDate = initialFrom.Value;
                SelectedToDate = initialTo.Value;
            }
            else if (singleDateMode && initialFrom.HasValue)
            {
                SelectedFromDate = initialFrom.Value;
                SelectedToDate = initialFrom.Value;
            }

            DateTime startMonth = initialFrom ?? DateTime.Today;
            // Only the year and month choose the page shown. For example, an initialFrom on the
            // 31st still gives a DisplayDate on the 15th of that month.
            DateRangeCalendar.DisplayDate = new DateTime(startMonth.Year, startMonth.Month, 15);

            // Ensure the exact selected day is chosen on open (not just the month shown).
            if (initialFrom.HasValue)
            {
                DateTime fromVal = initialFrom.Value;
                // Reapplies the selection and month once the calendar has loaded, so the chosen
                // day itself is highlighted.
                DateRangeCalendar.Loaded += (s, e) =>
                {
                    DateRangeCalendar.SelectedDate = fromVal;
                    DateRangeCalendar.DisplayDate = new DateTime(fromVal.Year, fromVal.Month, 15);
                };
            }

            _isSelectingEndDate = false;
        }

        public DateTime? SelectedFromDate { get; private set; }
        public DateTime? SelectedToDate { get; private set; }

        /// <summary>
        /// Raised by CloseDialog with the current result. ShowDialog also subscribes to it to
        /// unhook its handlers and end the nested frame.
        /// </summary>
        public event EventHandler<bool?> DialogClosed;

        /// <summary>
        /// Returns true only when Apply completes, and false for cancel, Escape, outside clicks or
        /// deactivation. It returns only after the popup closes.
        /// </summary>
        public bool? ShowDialog(FrameworkElement placementTarget)
        {
            _dialogResult = null;
            _placementTarget = placementTarget;

            // A transparent brush, unlike no background, is hit-testable, so clicks on empty
            // overlay space reach its MouseDown handler.
            var overlay = new Border { Background = System.Windows.Media.Brushes.Transparent };
            var overlayGrid = new Grid { Focusable = true };
            overlayGrid.Children.Add(overlay);

            var popupGrid = new Grid
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top
            };
            popupGrid.Children.Add(this);
            overlayGrid.Children.Add(popupGrid);

            // StaysOpen is true so the popup does not dismiss itself; outside clicks are handled
            // by outsideClickHandler instead.
            _popup = new Popup
            {
                AllowsTransparency = true,
                Placement = PlacementMode.Bottom,
                PlacementTarget = placementTarget,
                StaysOpen = true,
                PopupAnimation = PopupAnimation.Fade,
                HorizontalOffset = 0D,
                VerticalOffset = 4,
                Child = overlayGrid
            };

            overlayGrid.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Escape)
                {
                    _dialogResult = false;
                    CloseDialog();
                    e.Handled = true;
                }
                else if (e.Key == Key.Return)
                {
                    // Enter runs the same logic as Apply, so in range mode the first Enter
                    // confirms the start date.
                    ApplyButton_Click(null, null);
                    e.Handled = true;
                }
            };

            overlay.MouseDown += (s, e) =>
            {
                _dialogResult = false;
                CloseDialog();
            };

            EventHandler closedHandler = null;
            // Covers the popup closing by some route other than CloseDialog; if no result was set
            // yet, it counts as a cancel.
            closedHandler = (s, e) =>
            {
                if (!_popup.IsOpen)
                {
                    if (!_dialogResult.HasValue) _dialogResult = false;
                    CloseDialog();
                }
            };
            _popup.Closed += closedHandler;
            DialogClosed += (s, result) =>
            {
                _popup.Closed -= closedHandler;
            };

            MouseButtonEventHandler outsideClickHandler = null;
            var parentWindow = Window.GetWindow(placementTarget);
            // The click position is taken relative to the popup child, and any point outside its
            // rendered size cancels. For example, a point at x = -5 lies outside the bounds and
            // closes the dialog with false.
            outsideClickHandler = (s, ev) =>
            {
                if (!_popup.IsOpen) return;
                var child = _popup.Child;
                if (child == null) return;
                var posInOverlay = ev.GetPosition(child);
                var bounds = new Rect(new Point(0, 0), child.RenderSize);
                if (!bounds.Contains(posInOverlay))
                {
                    _dialogResult = false;
                    CloseDialog();
                }
            };
            if (parentWindow != null)
            {
                parentWindow.PreviewMouseDown += outsideClickHandler;
                DialogClosed += (s, result) =>
                {
                    parentWindow.PreviewMouseDown -= outsideClickHandler;
                };
            }

            EventHandler deactivatedHandler = null;
            deactivatedHandler = (s, e) =>
            {
                if (_popup.IsOpen)
                {
                    _dialogResult = false;
                    CloseDialog();
                }
            };
            // Application.Current can be null, for example when no WPF Application object exists,
            // so the deactivation hook is optional.
            if (Application.Current != null)
            {
                Application.Current.Deactivated += deactivatedHandler;
                DialogClosed += (s, result) =>
                {
                    Application.Current.Deactivated -= deactivatedHandler;
                };
            }

            _popup.IsOpen = true;
            Focusable = true;
            // Keep keyboard focus only; do NOT force Mouse.Capture or the click outside will be swallowed
            // and the user has to click twice to open the popup again.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Deferred to Input priority so focus is requested after the popup has opened and
                // hosts the control.
                Focus();
                System.Windows.Input.Keyboard.Focus(this);
            }), DispatcherPriority.Input);

            // PushFrame runs a nested message loop that keeps the UI responsive and returns only
            // once Continue is set to false by the DialogClosed handler.
            var frame = new System.Windows.Threading.DispatcherFrame();
            DialogClosed += (s, result) => { frame.Continue = false; };

            Dispatcher.PushFrame(frame);

            return _dialogResult;
        }

        /// <summary>
        /// Finds the first CalendarItem, then its PART_MonthView grid, and restyles the row-0
        /// TextBlocks there as gray, 12-size, semibold and centered. If either part is missing, or
        /// any exception occurs, the headers keep their template look.
        /// </summary>
        private void StyleDayOfWeekHeaders()
        {
            // Defer until after template is applied — Popup child is populated after Loaded
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    var calendarItem = FindVisualChild<CalendarItem>(DateRangeCalendar);
                    if (calendarItem == null) return;

                    var monthView = FindVisualChildByName<Grid>(calendarItem, "PART_MonthView");
                    if (monthView == null) return;

                    var gray = new System.Windows.Media.SolidColorBrush(
                        (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#9CA3AF"));
                    // Freezing makes the brush immutable, so one instance can be shared by every
                    // header TextBlock.
                    gray.Freeze();

                    foreach (var child in monthView.Children)
                    {
                        if (child is TextBlock tb && Grid.GetRow(tb) == 0)
                        {
                            tb.ClearValue(TextBlock.ForegroundProperty);
                            tb.Foreground = gray;
                            tb.ClearValue(TextBlock.FontSizeProperty);
                            tb.FontSize = 12;
                            tb.ClearValue(TextBlock.FontWeightProperty);
                            tb.FontWeight = System.Windows.FontWeights.SemiBold;
                            tb.HorizontalAlignment = HorizontalAlignment.Center;
                            tb.VerticalAlignment = VerticalAlignment.Center;
                        }
                    }
                }
                catch { }
            }), DispatcherPriority.Input);
        }

        /// <summary>
        /// Depth-first search in child order that returns the first match, including the deepest
        /// descendants, or null if none is found.
        /// </summary>
        private static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                if (child is T found) return found;
                var result = FindVisualChild<T>(child);
                if (result != null) return result;
            }
            return null;
        }

        /// <summary>
        /// Same depth-first search, but the element must also have the exact Name given.
        /// </summary>
        private static T FindVisualChildByName<T>(DependencyObject parent, string name) where T : FrameworkElement
        {
            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                if (child is T f && f.Name == name) return f;
                var result = FindVisualChildByName<T>(child, name);
                if (result != null) return result;
            }
            return null;
        }

        private void DateRangeCalendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            // Release any mouse capture that CalendarDayButton relies on (TimerElapsed).
            // Without this the next click on a CalendarDayButton is swallowed as “already captured”.
            if (Mouse.Captured != null)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    Mouse.Capture(null);
                }), DispatcherPriority.Input);
            }
        }

        /// <summary>
        /// In single-date mode, one selected date fills both SelectedFromDate and SelectedToDate.
        /// In range mode, the first call records the start and the second records the end. A
        /// missing selection shows an info popup and leaves the step unchanged.
        /// </summary>
        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            if (_singleDateMode)
            {
                if (!DateRangeCalendar.SelectedDate.HasValue)
                {
                    Presentation.Services.PopupService.Instance.ShowInfo("Date Required", "Please select a date.");
                    return;
                }
                SelectedFromDate = DateRangeCalendar.SelectedDate.Value;
                SelectedToDate = DateRangeCalendar.SelectedDate.Value;
                _dialogResult = true;
                CloseDialog();
                return;
            }

            if (!DateRangeCalendar.SelectedDate.HasValue)
            {
                Presentation.Services.PopupService.Instance.ShowInfo("Date Required", _isSelectingEndDate ? "Please select an end date." : "Please select a start date.");
                return;
            }

            DateTime selectedDate = DateRangeCalendar.SelectedDate.Value;

            if (!_isSelectingEndDate)
            {
                SelectedFromDate = selectedDate;
                _isSelectingEndDate = true;
                TxtStepLabel.Text = "Start: " + selectedDate.ToString("dd MMM yyyy") + "  →  Select End Date";
                // Clearing the selection forces a fresh pick for the end date; otherwise the next
                // Apply would take the start date as the end.
                DateRangeCalendar.SelectedDate = null;
            }
            else
            {
                // An end date on the same day as the start passes. An earlier one closes the whole
                // dialog with false, and the warning is shown after the close rather than offering
                // a retry.
                if (SelectedFromDate.HasValue && selectedDate < SelectedFromDate.Value)
                {
                    _dialogResult = false;
                    CloseDialog();
                    Presentation.Services.PopupService.Instance.ShowWarning("Invalid Date", "End date cannot be before start date (" + SelectedFromDate.Value.ToString("dd MMM yyyy") + ").");
                }
                else
                {
                    SelectedToDate = selectedDate;
                    _dialogResult = true;
                    CloseDialog();
                }
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            _dialogResult = false;
            CloseDialog();
        }

        /// <summary>
        /// Handles the same keys as the overlay handler, for when focus is inside the control or
        /// the calendar.
        /// </summary>
        private void CustomDateRangeDialog_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                _dialogResult = false;
                CloseDialog();
                e.Handled = true;
            }
            else if (e.Key == Key.Return)
            {
                ApplyButton_Click(null, null);
                e.Handled = true;
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            _dialogResult = false;
            CloseDialog();
        }

        /// <summary>
        /// Releases mouse capture only if this control holds it, then closes the popup and raises
        /// DialogClosed, which ends ShowDialog's frame. This works even before ShowDialog has
        /// created the popup.
        /// </summary>
        private void CloseDialog()
        {
            if (Mouse.Captured == this) Mouse.Capture(null);
            if (_popup != null) _popup.IsOpen = false;
            DialogClosed?.Invoke(this, _dialogResult);
        }
    }
}
