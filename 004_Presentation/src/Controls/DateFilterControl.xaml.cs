/*
 * Runs a drop-down date-range picker: a popup of preset periods (today, recent days, month,
 * quarter, financial year) plus a custom range chosen in a dialog, with the result exposed through
 * the SelectedFrom, SelectedTo and Label properties. Preset ranges are recomputed from
 * DateTime.Today and the financial year start (1 April of curFy) whenever the popup opens, the
 * voucher type changes or an external range is matched. A chosen option is committed by
 * ApplyFilter, which updates the label and range, closes the popup, raises DateRangeApplied and
 * saves the key per (ScreenType, VoucherType). Saved keys are also kept in a static dictionary
 * shared by every instance in the process, which loadDefaultFilterForVoucherType checks before
 * going to the listing-filters service. The Loaded handler can then narrow the list for dates
 * outside the current financial year or for dashboard use.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Presentation.Commands;
using Constants = Controller.Constants;

namespace Presentation.Controls
{
    public partial class DateFilterControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The option that is currently chosen; only the SelectedFilter setter should assign it, so
        /// the option's IsSelected flag stays in step with it.
        /// </summary>
        private DateFilterOption _selectedFilter;
        /// <summary>
        /// The option flagged as the default; assigned through DefaultFilter so the IsDefault flag
        /// moves with it.
        /// </summary>
        private DateFilterOption _defaultFilter;
        private bool _isPopupOpen;

        /// <summary>
        /// Built once in the constructor; later code removes entries from it (dashboard trimming,
        /// RestrictToFYAndCustom), so an option looked up by key may be absent.
        /// </summary>
        public ObservableCollection<DateFilterOption> DateFilters { get; }

        /// <summary>
        /// Raised by ApplyFilter with the start date, end date and key, and only when both dates
        /// are known.
        /// </summary>
        public event Action<DateTime, DateTime, DateFilterKey> DateRangeApplied;

        public bool IsPopupOpen
        {
            get { return _isPopupOpen; }
            // Opening recomputes preset ranges, so a popup left open across midnight or a changed
            // curFy still shows fresh dates. The property changed notification is raised on every
            // set, even if the value is unchanged.
            set
            {
                _isPopupOpen = value;
                if (value)
                {
                    // If the selected option was removed from DateFilters, IndexOf gives -1 and
                    // setHighlight clamps it to 0, so the first item is highlighted.
                    UpdateAllRanges();

                    // Use minimal setHighlight (resets everyone, then highlights current selection)
                    setHighlight(_selectedFilter != null ? DateFilters.IndexOf(_selectedFilter) : 0);

                    // Focus the popup (helps receive keyboard events)
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Runs at Input priority on the dispatcher so the popup's content exists
                        // and can take focus before the arrow and Enter keys arrive at
                        // DateFilterPopup_PreviewKeyDown.
                        var popupChild = DateFilterPopup.Child as FrameworkElement;
                        if (popupChild != null)
                        {
                            popupChild.Focusable = true;
                            popupChild.Focus();
                        }
                    }), System.Windows.Threading.DispatcherPriority.Input);
                }
                else
                {
                    // Closing drops the keyboard highlight, so a stale highlight is not shown the
                    // next time the popup opens.
                    clearHighlight();
                }
                OnPropertyChanged(nameof(IsPopupOpen));
            }
        }


        /// <summary>
        /// Clamps index into the list, e.g. -1 becomes 0 and 9 becomes 7 with eight options; with
        /// an empty list the clamp yields -1 and nothing is highlighted.
        /// </summary>
        private void setHighlight(int index)
        {
            if (index < 0) index = 0;
            if (index >= DateFilters.Count) index = DateFilters.Count - 1;

            // Clearing first keeps at most one option highlighted even if several were flagged
            // before.
            clearHighlight();
            _highlightedIndex = index;

            if (_highlightedIndex >= 0 && _highlightedIndex < DateFilters.Count)
                DateFilters[_highlightedIndex].IsHighlighted = true;
        }
        /// <summary>
        /// Resets _highlightedIndex to -1, the "no highlight" value that the Enter key handler
        /// checks before choosing an option.
        /// </summary>
        private void clearHighlight()
        {
            foreach (var filterOption in DateFilters) filterOption.IsHighlighted = false;
            _highlightedIndex = -1;
        }

        public DateFilterOption SelectedFilter
        {
            get { return _selectedFilter; }
            // Unflags the old option before flagging the new one, so assigning the same option
            // again leaves it flagged; null clears the selection.
            set
            {
                if (_selectedFilter != null)
                    _selectedFilter.IsSelected = false;

                _selectedFilter = value;

                if (_selectedFilter != null)
                    _selectedFilter.IsSelected = true;

                OnPropertyChanged(nameof(SelectedFilter));
            }
        }

        /// <summary>
        /// Same pattern as SelectedFilter, but for the IsDefault flag.
        /// </summary>
        public DateFilterOption DefaultFilter
        {
            get { return _defaultFilter; }
            set
            {
                if (_defaultFilter != null)
                    _defaultFilter.IsDefault = false;

                _defaultFilter = value;

                if (_defaultFilter != null)
                    _defaultFilter.IsDefault = true;

                OnPropertyChanged(nameof(DefaultFilter));
            }
        }

        /// <summary>
        /// Start date of selected range.
        /// </summary>
        public DateTime? SelectedFrom
        {
            get { return (DateTime?)GetValue(SelectedFromProperty); }
            set { SetValue(SelectedFromProperty, value); }
        }
        /// <summary>
        /// The change callback forwards to PropertyChanged, so both dependency-property bindings
        /// and INotifyPropertyChanged listeners see new start dates.
        /// </summary>
        public static readonly DependencyProperty SelectedFromProperty =
            DependencyProperty.Register(
                nameof(SelectedFrom),
                typeof(DateTime?),
                typeof(DateFilterControl),
                new PropertyMetadata(null, OnSelectedFromChanged));
        private static void OnSelectedFromChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DateFilterControl c)
                c.OnPropertyChanged(nameof(SelectedFrom));
        }


        /// <summary>
        /// End date of selected range.
        /// </summary>
        public DateTime? SelectedTo
        {
            get { return (DateTime?)GetValue(SelectedToProperty); }
            set { SetValue(SelectedToProperty, value); }
        }
        /// <summary>
        /// Mirrors SelectedFromProperty for the end date.
        /// </summary>
        public static readonly DependencyProperty SelectedToProperty =
            DependencyProperty.Register(
                nameof(SelectedTo),
                typeof(DateTime?),
                typeof(DateFilterControl),
                new PropertyMetadata(null, OnSelectedToChanged));
        private static void OnSelectedToChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DateFilterControl c)
                c.OnPropertyChanged(nameof(SelectedTo));
        }


        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }
        /// <summary>
        /// The default text matches the Last 30 Days option that loadDefaultFilterForVoucherType
        /// falls back to.
        /// </summary>
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register(
                nameof(Label),
                typeof(string),
                typeof(DateFilterControl),
                new PropertyMetadata("Last 30 Days"));


        // Store defaults per VoucherType globally in session
        private static readonly Dictionary<(int screenType, int voucherType), DateFilterKey>
            _sessionDefaultFilters = new Dictionary<(int screenType, int voucherType), DateFilterKey>();
        /// <summary>
        /// Part of the key for the session cache and saved preferences; values of 0 or less switch
        /// off both reading and saving defaults.
        /// </summary>
        public int VoucherType
        {
            get { return (int)GetValue(VoucherTypeProperty); }
            set { SetValue(VoucherTypeProperty, value); }
        }

        public static readonly DependencyProperty VoucherTypeProperty =
            DependencyProperty.Register(
                nameof(VoucherType),
                typeof(int),
                typeof(DateFilterControl),
                new PropertyMetadata(0, OnVoucherTypeChanged));

        /// <summary>
        /// A new voucher type can have its own saved default, so ranges are refreshed and the
        /// default is reloaded for that type straight away.
        /// </summary>
        private static void OnVoucherTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DateFilterControl ctrl)
            {
                ctrl.UpdateAllRanges();
                ctrl.loadDefaultFilterForVoucherType();
            }
        }

        /// <summary>
        /// Screen/page context for saved filters (e.g. vchListing). Use the same value as in MastVchListingFiltersEntity.ScreenType.
        /// </summary>
        public int ScreenType
        {
            get { return (int)GetValue(ScreenTypeProperty); }
            set { SetValue(ScreenTypeProperty, value); }
        }
        /// <summary>
        /// Defaults to 2 and forms the other half of the (ScreenType, VoucherType) key used to load
        /// and save preferences.
        /// </summary>
        public static readonly DependencyProperty ScreenTypeProperty =
            DependencyProperty.Register(
                nameof(ScreenType),
                typeof(int),
                typeof(DateFilterControl),
                new PropertyMetadata(2));

        /// <summary>
        /// When true (e.g. control is used inside DashboardPage), options whose period starts before the financial year start are removed.
        /// </summary>
        public bool IsDashboardContext
        {
            get { return (bool)GetValue(IsDashboardContextProperty); }
            set { SetValue(IsDashboardContextProperty, value); }
        }
        /// <summary>
        /// Read in the Loaded handler to trim presets and in HandleFilterSelection to clamp the
        /// custom dialog to the financial year.
        /// </summary>
        public static readonly DependencyProperty IsDashboardContextProperty =
            DependencyProperty.Register(
                nameof(IsDashboardContext),
                typeof(bool),
                typeof(DateFilterControl),
                new PropertyMetadata(false));

        public bool AllowFutureDates
        {
            get { return (bool)GetValue(AllowFutureDatesProperty); }
            set { SetValue(AllowFutureDatesProperty, value); }
        }
        public static readonly DependencyProperty AllowFutureDatesProperty =
            DependencyProperty.Register(
                nameof(AllowFutureDates),
                typeof(bool),
                typeof(DateFilterControl),
                new PropertyMetadata(false));

        public ICommand OpenPopupCommand { get; }
        public ICommand SelectFilterCommand { get; }
        public ICommand SetDefaultFilterCommand { get; }
        public ICommand ApplyCommand { get; }

        /// <summary>
        /// The option list must exist before UpdateAllRanges and loadDefaultFilterForVoucherType
        /// run, since both walk DateFilters.
        /// </summary>
        public DateFilterControl()
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);

            // Build available filters
            DateFilters = new ObservableCollection<DateFilterOption>
            {
                new DateFilterOption(DateFilterKey.Today,                 "Today"),
                new DateFilterOption(DateFilterKey.Yesterday,             "Yesterday"),
                new DateFilterOption(DateFilterKey.Last7Days,             "Last 7 Days"),
                new DateFilterOption(DateFilterKey.Last30Days,            "Last 30 Days"),
                new DateFilterOption(DateFilterKey.ThisMonth,             "Current Month"),
                new DateFilterOption(DateFilterKey.ThisQuarter,           "Current Quarter"),
                new DateFilterOption(DateFilterKey.CurrentFinancialYear,  "Current FY"),
                new DateFilterOption(DateFilterKey.Custom,                "Custom Date")
            };

            // Initial compute of ranges based on current date
            UpdateAllRanges();

            // Restore default filter from database + session
            loadDefaultFilterForVoucherType();

            // Fills the range from the selected option only if the default loading above left both
            // dates empty and the option has a computed range.
            if (!SelectedFrom.HasValue && !SelectedTo.HasValue &&
                SelectedFilter != null &&
                SelectedFilter.From.HasValue &&
                SelectedFilter.To.HasValue)
            {
                SelectedFrom = SelectedFilter.From;
                SelectedTo = SelectedFilter.To;
                Label = SelectedFilter.Title;
            }

            // Commands
            OpenPopupCommand = new RelayCommand(_ => IsPopupOpen = !IsPopupOpen);

            // Command parameters that are not a DateFilterOption are ignored; for presets this
            // only selects the option, and ApplyCommand commits it.
            SelectFilterCommand = new RelayCommand(o =>
            {
                if (o is DateFilterOption option)
                {
                    HandleFilterSelection(option);
                }
            });

            // Commits whatever SelectedFilter holds; does nothing if no option is selected.
            ApplyCommand = new RelayCommand(_ =>
            {
                ApplyFilter();
            });

            // Loaded runs after bindings have supplied VoucherType and IsDashboardContext, which
            // the constructor cannot see yet.
            this.Loaded += DateFilterControl_Loaded;
            DateFilterPopup.PreviewKeyDown += DateFilterPopup_PreviewKeyDown;
        }

        /// <summary>
        /// Preview handling on the popup lets the control take arrow, Enter and Escape keys before
        /// the focused child element handles them.
        /// </summary>
        private void DateFilterPopup_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only handle when popup is visible and there are items
            if (!IsPopupOpen || DateFilters.Count == 0)
                return;

            switch (e.Key)
            {
                case Key.Up:
                    // Up at the first item and Down at the last item leave the highlight in place
                    // but still mark the key handled, so the key does nothing else.
                    if (_highlightedIndex > 0)
                    {
                        setHighlight(_highlightedIndex - 1);
                    }
                    e.Handled = true;
                    break;

                case Key.Down:
                    if (_highlightedIndex < DateFilters.Count - 1)
                    {
                        setHighlight(_highlightedIndex + 1);
                    }
                    e.Handled = true;
                    break;

                case Key.Enter:
                    // Checks the highlight is valid, since a click resets it to -1 through
                    // HandleFilterSelection.
                    if (_highlightedIndex >= 0 && _highlightedIndex < DateFilters.Count)
                    {
                        var option = DateFilters[_highlightedIndex];

                        // Move selection into the existing logic
                        HandleFilterSelection(option);

                        // If it's not Custom, apply immediately
                        // For Custom, HandleFilterSelection will open its own dialog on top of the popup
                        if (option.Key != DateFilterKey.Custom)
                        {
                            // Presets are applied at once on Enter; the Custom case already
                            // applies inside HandleFilterSelection when its dialog is confirmed.
                            ApplyFilter();
                        }
                    }
                    e.Handled = true;
                    break;

                case Key.Escape:
                    // Closing through the property also clears the highlight.
                    IsPopupOpen = false;
                    e.Handled = true;
                    break;
            }
        }



        /// <summary>
        /// Index of the keyboard-highlighted option in DateFilters, or -1 when none is highlighted.
        /// </summary>
        private int _highlightedIndex = -1;

        /// <summary>
        /// Loaded can fire more than once; removed options stay removed, so each later run sees the
        /// list as already narrowed.
        /// </summary>
        private void DateFilterControl_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateAllRanges();

            // Financial year runs from 1 April of curFy to 31 March of the next year.
            var fyStart = new DateTime(Constants.GlobalVars.curFy, 4, 1);
            var fyEnd = new DateTime(Constants.GlobalVars.curFy + 1, 3, 31);

            var today = DateTime.Today;
            var currentPeriod = fyStart <= today && today <= fyEnd;

            // When today lies outside that year, only the FY and Custom options are kept; an
            // existing selection survives only if its key is still in the list, otherwise Current
            // FY is selected.
            if (!currentPeriod)
            {
                RestrictToFYAndCustom();
          
                bool currentFilterValid = SelectedFilter != null &&
                                           DateFilters.Any(f => f.Key == SelectedFilter.Key);

                if (!currentFilterValid)
                {
                    SetInitialFilter(DateFilterKey.CurrentFinancialYear);
                }
                return;
            }

            // For the dashboard, presets whose start would fall before the FY start are dropped.
            // With today five days after the FY start, Yesterday stays while Last 7 Days (start
            // two days before) and Last 30 Days are removed.
            if (IsDashboardContext)
            {
                // Remove yesterday if today-1 is before FY start
                var yesterdayOption = DateFilters.FirstOrDefault(f => f.Key == DateFilterKey.Yesterday);
                if (yesterdayOption != null && today.AddDays(-1) < fyStart)
                    DateFilters.Remove(yesterdayOption);

                // Remove Last7Days if today-7 before FY start
                var last7Option = DateFilters.FirstOrDefault(f => f.Key == DateFilterKey.Last7Days);
                if (last7Option != null && today.AddDays(-7) < fyStart)
                    DateFilters.Remove(last7Option);

                // Remove Last30Days if today-30 before FY start
                var last30Option = DateFilters.FirstOrDefault(f => f.Key == DateFilterKey.Last30Days);
                if (last30Option != null && today.AddDays(-30) < fyStart)
                    DateFilters.Remove(last30Option);

                // Set default to This Month
                SetInitialFilter(DateFilterKey.ThisMonth);
                // The dashboard always starts on Current Month and skips the saved per-voucher
                // default.
                return;
            }

            // Reloaded here because VoucherType and ScreenType may have been bound after the
            // constructor's first call.
            loadDefaultFilterForVoucherType();
        }



        /// <summary>
        /// Looks for a default in three steps: the static session cache, then the saved preferences
        /// from ListingFiltersService, then Last 30 Days. Only the first two count as a saved
        /// default and force the selection; the fallback is selected only when no range has been
        /// set yet, so an existing range is not overwritten.
        /// </summary>
        private void loadDefaultFilterForVoucherType()
        {
            DateFilterOption defaultOption = null;
            bool isDefaultFilter = false;

            // 1. Check if defaults are already loaded for this screen & voucher type in session
            var sessionKey = (ScreenType, VoucherType);
            // A session hit restores only the key; the Custom option keeps whatever dates it
            // currently holds in memory.
            if (VoucherType > 0 && _sessionDefaultFilters.ContainsKey(sessionKey))
            {
                var savedKey = _sessionDefaultFilters[sessionKey];
                defaultOption = DateFilters.FirstOrDefault(x => x.Key == savedKey);
                isDefaultFilter = defaultOption != null;
            }

            // 2. If not in session, try load from DB using screen/voucher type
            if (defaultOption == null && VoucherType > 0)
            {
                // Any exception while loading preferences is swallowed, so the code falls through
                // to the Last 30 Days fallback.
                try
                {
                    // Load filter preferences using ScreenType (context from MastVchListingFiltersEntity.ScreenType) and VoucherType
                    var filters = Controller.Services.ListingFiltersService.loadFilters(ScreenType, VoucherType, userId: 0);
                    // The stored integer is cast to DateFilterKey; a key not present in
                    // DateFilters yields no option and leads to the fallback.
                    if (filters != null)
                    {
                        if (filters.DateFilterKey.HasValue)
                        {
                            DateFilterKey savedKey = (DateFilterKey)filters.DateFilterKey.Value;
                            defaultOption = DateFilters.FirstOrDefault(x => x.Key == savedKey);

                            if (defaultOption != null)
                            {
                                // If custom, restore custom dates
                                if (savedKey == DateFilterKey.Custom)
                                {
                                    // Custom dates are restored only when both are stored;
                                    // otherwise the Custom option keeps its current dates.
                                    if (filters.CustomDateFrom.HasValue && filters.CustomDateTo.HasValue)
                                    {
                                        defaultOption.From = filters.CustomDateFrom;
                                        defaultOption.To = filters.CustomDateTo;
                                    }
                                }

                                isDefaultFilter = true;
                                // Cached only after a matching option is found, so later loads for
                                // the same screen and voucher type skip the service call.
                                _sessionDefaultFilters[sessionKey] = savedKey; // cache for session
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Fallback or ignore
                }
            }

            // 3. If nothing found, fall back to Last 30 Days
            if (defaultOption == null)
            {
                // Can still be null if Last 30 Days was removed, in which case nothing below
                // changes.
                defaultOption = DateFilters.FirstOrDefault(x => x.Key == DateFilterKey.Last30Days);
            }

            // 4. Apply default and selection
            if (defaultOption != null)
            {
                DefaultFilter = defaultOption;
                // A saved default always replaces the current selection and range, even one set
                // earlier.
                if (isDefaultFilter)
                {
                    SelectedFilter = DefaultFilter;

                    if (DefaultFilter.From.HasValue && DefaultFilter.To.HasValue)
                    {
                        SelectedFrom = DefaultFilter.From;
                        SelectedTo = DefaultFilter.To;


                        // The label is updated only while the control is Visible; when hidden, the
                        // range changes but Label keeps its old text.
                        if (this.Visibility == Visibility.Visible)
                        {
                            switch (DefaultFilter.Key)
                            {
                                case DateFilterKey.Today:
                                    Label = "Today";
                                    break;

                                case DateFilterKey.Custom:
                                    if (DefaultFilter.From.HasValue && DefaultFilter.To.HasValue)
                                    {
                                        Label = $"{DefaultFilter.From:dd MMM yyyy} – {DefaultFilter.To:dd MMM yyyy}";
                                    }
                                    else
                                    {
                                        Label = "Custom Range";
                                    }
                                    break;

                                default:
                                    Label = DefaultFilter.Title;
                                    break;
                            }
                        }
                    }
                }
                else if (!SelectedFrom.HasValue && !SelectedTo.HasValue)
                {
                    // Fallback path: only runs when neither date is set yet, such as on first
                    // load.
                    SelectedFilter = DefaultFilter;

                    if (DefaultFilter.From.HasValue && DefaultFilter.To.HasValue)
                    {
                        SelectedFrom = DefaultFilter.From;
                        SelectedTo = DefaultFilter.To;


                        if (this.Visibility == Visibility.Visible)
                        {
                            Label = DefaultFilter.Title;
                        }
                    }
                }
            }
        }


        private void SetDefaultFilter(DateFilterOption option)
        {
        }

        /// <summary>
        /// Custom is skipped so a user-chosen range is not replaced by the null pair GetRangeForKey
        /// returns for it.
        /// </summary>
        private void UpdateAllRanges()
        {
            var today = DateTime.Today;

            foreach (var opt in DateFilters)
            {
                if (opt.Key == DateFilterKey.Custom)
                    continue; // custom from/to is user-driven

                var (from, to) = GetRangeForKey(opt.Key, today);
                opt.From = from;
                opt.To = to;
            }
        }

        /// <summary>
        /// Maps a key to an inclusive date range relative to today; Custom and any key without a
        /// case return (null, null).
        /// </summary>
        private (DateTime? from, DateTime? to) GetRangeForKey(DateFilterKey key, DateTime today)
        {
            DateTime from;
            DateTime to;

            switch (key)
            {
                case DateFilterKey.Today:
                    from = to = today;
                    break;

                case DateFilterKey.Yesterday:
                    from = to = today.AddDays(-1);
                    break;

                // The offset counts back to Monday: Wednesday (3) gives (7+3-1)%7 = 2, Sunday (0)
                // gives 6, so the week always spans Monday to Sunday.
                case DateFilterKey.ThisWeek:
                    // Monday as first day: Monday(1) = 0, ..., Sunday(0) = 6
                    int offsetToMonday = (7 + (int)today.DayOfWeek - 1) % 7;
                    var thisWeekStart = today.AddDays(-offsetToMonday);
                    from = thisWeekStart;
                    to = thisWeekStart.AddDays(6);
                    break;

                case DateFilterKey.LastWeek:
                    // Last week ends the day before this week's Monday and starts six days
                    // earlier, e.g. Sunday to Monday of the previous seven-day block.
                    int offsetLast = (7 + (int)today.DayOfWeek - 1) % 7;
                    var thisWeekStart2 = today.AddDays(-offsetLast);
                    var lastWeekEnd = thisWeekStart2.AddDays(-1);
                    to = lastWeekEnd;
                    from = lastWeekEnd.AddDays(-6);
                    break;

                case DateFilterKey.ThisMonth:
                    from = new DateTime(today.Year, today.Month, 1);
                    // First of next month minus one day gives the last day of any month, including
                    // 29 February in leap years.
                    to = from.AddMonths(1).AddDays(-1);
                    break;
                case DateFilterKey.Last7Days:
                    to = today;                 // current date
                    // Both ends are inclusive, so today minus 6 gives seven calendar days.
                    from = today.AddDays(-6);   // 7 days total: today back 6 days
                    break;
                case DateFilterKey.Last30Days:
                    to = today;                 // current date
                    from = today.AddDays(-29);  // 30 days total: today back 29 days

                    // The start is raised to the FY start when the 30-day window crosses it; with
                    // today 10 days into the year, today minus 29 lies before 1 April, so from
                    // becomes 1 April.
                    var Start = new DateTime(Constants.GlobalVars.curFy, 4, 1);
                    if (from < Start && Start <= today)
                    {
                        from = Start;
                    }
                    break;

                case DateFilterKey.ThisQuarter:
                    // Quarters follow calendar blocks starting in April, July, October and
                    // January; month 2 gives 1 January to 31 March, month 8 gives 1 July to 30
                    // September.
                    int qMonth = today.Month;
                    if (qMonth >= 4 && qMonth <= 6) from = new DateTime(today.Year, 4, 1);
                    else if (qMonth >= 7 && qMonth <= 9) from = new DateTime(today.Year, 7, 1);
                    else if (qMonth >= 10 && qMonth <= 12) from = new DateTime(today.Year, 10, 1);
                    else from = new DateTime(today.Year, 1, 1);

                    to = from.AddMonths(3).AddDays(-1);
                    break;

                case DateFilterKey.TillCurrentDate:
                    from = new DateTime(today.Year, 1, 1);
                    to = today;
                    break;

                // Uses curFy rather than today, so this range stays the same while the calendar
                // date moves.
                case DateFilterKey.CurrentFinancialYear:

                    from = new DateTime(Constants.GlobalVars.curFy, 4, 1);
                    to = new DateTime(Constants.GlobalVars.curFy + 1, 3, 31);
                    break;


                default: // Custom – user sets it in dialog, we don't auto compute
                    return (null, null);
            }

            return (from, to);
        }

        /// <summary>
        /// Every option selects immediately; only Custom opens the range dialog, and presets wait
        /// for ApplyFilter from Enter or ApplyCommand.
        /// </summary>
        private void HandleFilterSelection(DateFilterOption option)
        {
            if (option == null) return;

            // reset keyboard highlight on click
            clearHighlight();

            // Set before the dialog opens, so a cancelled dialog leaves Custom selected but not
            // applied, and the label and range keep their previous values.
            SelectedFilter = option;

            if (option.Key == DateFilterKey.Custom)
            {
                // Optional: close popup while dialog is open
                IsPopupOpen = false;


                // First use seeds the start with the FY start.
                if (option.From == null)
                {
                    option.From = new DateTime(Constants.GlobalVars.curFy, 4, 1);
                }

                // The end is the value from getLastVchDate when it lies between the seeded start
                // and the FY end; otherwise the FY end is used.
                if (option.To == null)
                {
                    var dt = Controller.Helpers.CommonFnc.getLastVchDate();
                    var end = new DateTime(Constants.GlobalVars.curFy + 1, 3, 31);
                    option.To = (dt >= option.From && dt <= end) ? dt : end;
                }

                DateTime? CalendarMinDate;
                DateTime? CalendarMaxDate;

                // On the dashboard the calendar is bounded to the financial year and any stored
                // date outside it is pulled back to the nearest year boundary.
                if (IsDashboardContext)
                {
                    var dashMinDate = new DateTime(Constants.GlobalVars.curFy, 4, 1);
                    var dashMaxDate = new DateTime(Constants.GlobalVars.curFy + 1, 3, 31);

                    CalendarMinDate = dashMinDate;
                    CalendarMaxDate = dashMaxDate;

                    if (option.From is DateTime f && (f < dashMinDate || f > dashMaxDate))
                        option.From = dashMinDate;
                    if (option.To is DateTime t && (t < dashMinDate || t > dashMaxDate))
                        option.To = dashMaxDate;
                }
                else
                {
                    // Elsewhere the calendar reaches back 100 years and has no upper bound.
                    CalendarMinDate = DateTime.Today.AddYears(-100);
                    CalendarMaxDate = null;
                }

                var dlg = new CustomDateRangeDialog(option.From, option.To, false,
                                            CalendarMinDate, CalendarMaxDate);
                // The dialog is owned by the element named PillButton when it exists, otherwise by
                // this control.
                var owner = (FindName("PillButton") as FrameworkElement) ?? this;

                var result = dlg.ShowDialog(owner);
                // ShowDialog returns a nullable bool; only an explicit true copies the dates and
                // applies them.
                if (result == true)
                {
                    option.From = dlg.SelectedFromDate;
                    option.To = dlg.SelectedToDate;
                    ApplyFilter();
                }

            }
        }


        /// <summary>
        /// Commits SelectedFilter: sets the label, copies its dates to SelectedFrom/SelectedTo,
        /// closes the popup, raises DateRangeApplied and saves the key. Every public apply method
        /// and keyboard Enter end up here.
        /// </summary>
        private void ApplyFilter()
        {
            if (SelectedFilter == null)
                return;

            // update button text
            switch (SelectedFilter.Key)
            {
                case DateFilterKey.Today:
                    Label = "Today";
                    break;

                case DateFilterKey.Custom:
                    // Custom labels show the dates in "dd MMM yyyy – dd MMM yyyy" form; presets
                    // show their title.
                    if (SelectedFilter.From.HasValue && SelectedFilter.To.HasValue)
                    {
                        Label = $"{SelectedFilter.From:dd MMM yyyy} – {SelectedFilter.To:dd MMM yyyy}";
                    }
                    else
                    {
                        Label = "Custom Range";
                    }
                    break;

                default:
                    Label = SelectedFilter.Title;
                    break;

            }


            // Sync From/To from SelectedFilter.
            SelectedTo = null;
            // SelectedTo was cleared just above, so assigning it again counts as a change even
            // when the end date is unchanged, and SelectedTo listeners are notified on each apply
            // when the new end is set.
            SelectedFrom = SelectedFilter.From;
            SelectedTo = SelectedFilter.To;

            // close popup
            IsPopupOpen = false;

            // Fire event with whatever range + key we have
            if (SelectedFrom != null && SelectedTo != null)
            {
                // Listeners are not told about an option with a missing start or end.
                DateRangeApplied?.Invoke(SelectedFrom.Value, SelectedTo.Value, SelectedFilter.Key);
            }

            // Save default filter preference for this screen and voucher type.
            // All other columns are left null to avoid changing other fields.
            if (VoucherType > 0)
            {
                try
                {
                    // The session cache is written before the service call, so it keeps the new
                    // key even if saving throws.
                    var sessionKey = (ScreenType, VoucherType);
                    _sessionDefaultFilters[sessionKey] = SelectedFilter.Key; // in-memory session cache

                    // Custom dates are stored only for the Custom key; other keys save null dates,
                    // and the remaining filter columns are passed as null.
                    Controller.Services.ListingFiltersService.saveFilters(
                        screenType: ScreenType,
                        voucherType: VoucherType,
                        userId: 0,
                        dateFilterKey: (int?)SelectedFilter.Key,
                        customDateFrom: SelectedFilter.Key == DateFilterKey.Custom ? SelectedFilter.From : null,
                        customDateTo: SelectedFilter.Key == DateFilterKey.Custom ? SelectedFilter.To : null,
                        stockItemTypesReceipt: null,
                        stockItemTypesPayment: null,
                        stockItemTypesContra: null,
                        taxTypeInclusive: null
                    );
                }
                catch (Exception)
                {
                    // UI operation should not fail because of saving prefs
                }
            }
        }

        /// <summary>
        /// Selects a matching preset, or Custom, for the given range without going through
        /// ApplyFilter, so no event is raised, nothing is saved and the popup state is left as it
        /// is. Only calendar dates are compared, so time parts are ignored.
        /// </summary>
        public void SetExternalDateRange(DateTime from, DateTime to)
        {
            UpdateAllRanges();

            // Presets are checked in list order and the first exact match wins; e.g. a single-day
            // range equal to today selects Today.
            foreach (var option in DateFilters)
            {
                if (option.Key != DateFilterKey.Custom &&
                    option.From.HasValue && option.To.HasValue &&
                    option.From.Value.Date == from.Date &&
                    option.To.Value.Date == to.Date)
                {
                    SelectedFilter = option;
                    SelectedFrom = from;
                    SelectedTo = to;
                    Label = option.Key == DateFilterKey.Today
                          ? "Today"
                          : option.Title;
                    return;
                }
            }

            // Fallback to Custom
            var custom = DateFilters.FirstOrDefault(x => x.Key == DateFilterKey.Custom);
            // With no preset match, the Custom option takes the range; if Custom was removed
            // nothing changes.
            if (custom != null)
            {
                custom.From = from;
                custom.To = to;
                SelectedFilter = custom;
                SelectedFrom = from;
                SelectedTo = to;
                Label = $"{from:dd MMM yyyy} – {to:dd MMM yyyy}";
            }
        }


        /// <summary>
        /// Always selects Custom, even for a range that matches a preset, and commits through
        /// ApplyFilter, which raises the event and saves the preference.
        /// </summary>
        public void ApplyCustomDateRange(DateTime from, DateTime to)
        {
            var custom = DateFilters.FirstOrDefault(x => x.Key == DateFilterKey.Custom);
            if (custom == null)
                return;

            custom.From = from;
            custom.To = to;

            SelectedFilter = custom;
            ApplyFilter(); // reuses your existing logic
        }

        // Use this anywhere OUTSIDE the filter control, after receiving payload
        public void ApplyExternalDateRange(DateTime from, DateTime to)
        {
            // Like SetExternalDateRange, but ends in ApplyFilter, so the range is also announced
            // through DateRangeApplied and saved.
            UpdateAllRanges();

            // Try to match an existing preset (Today / Yesterday / Week / Month / etc.)
            DateFilterOption matchingOption = null;

            // Only the date part is compared; the first preset in list order with the same start
            // and end is used.
            foreach (var option in DateFilters)
            {
                if (option.Key == DateFilterKey.Custom)
                    continue;

                if (option.From.HasValue &&
                    option.To.HasValue &&
                    option.From.Value.Date == from.Date &&
                    option.To.Value.Date == to.Date)
                {
                    matchingOption = option;
                    break;
                }
            }

            // If no preset matches, use Custom filter
            if (matchingOption == null)
            {
                // Returns without changes when Custom has been removed from the list.
                matchingOption = DateFilters.FirstOrDefault(x => x.Key == DateFilterKey.Custom);
                if (matchingOption == null)
                    return;

                matchingOption.From = from;
                matchingOption.To = to;
            }

            // Set the selection
            SelectedFilter = matchingOption;

            ApplyFilter();
        }

        /// <summary>
        /// Programmatically selects the Custom filter with a specific date range
        /// (e.g. Ageing Report, Outstanding, Stock Valuation, any custom date-range report)
        /// </summary>
        /// <param name="from">Start of custom period</param>
        /// <param name="to">End of custom period</param>
        public void SetCustomDateRange(DateTime from, DateTime to)
        {
            // Recalculate ranges first to keep everything fresh
            UpdateAllRanges();

            // Get the Custom filter option
            var customOption = DateFilters.FirstOrDefault(x => x.Key == DateFilterKey.Custom);
            // Returns without changes when Custom is not in the list.
            if (customOption == null)
                return;

            // Set the from/to values on the custom option
            customOption.From = from;
            // Unlike ApplyCustomDateRange, this neither raises DateRangeApplied nor saves the
            // preference.
            customOption.To = to;

            // Force selection of Custom and update UI globally
            SelectedFilter = customOption;

            // IMPORTANT: Update the root-level properties (sync to underlying DependencyProperties)
            SelectedFrom = from;
            // Set directly because ApplyFilter is not called here.
            SelectedTo = to;

            // Update the button label immediately
            Label = from.Date == to.Date
                ? from.ToString("dd MMM yyyy")
                : $"{from:dd MMM yyyy} – {to:dd MMM yyyy}";
        }


        /// <summary>
        /// Removes every option except Current FY and Custom. A ToList snapshot is taken first
        /// because removing items from the ObservableCollection while enumerating it would throw.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "<Pending>")]
        public void RestrictToFYAndCustom()
        {
            // Keep ONLY FY and Custom filters
            foreach (var option in DateFilters.Where(f => f.Key != DateFilterKey.CurrentFinancialYear && f.Key != DateFilterKey.Custom).ToList())
            {
                DateFilters.Remove(option);
            }

            var customOption = DateFilters.FirstOrDefault(x => x.Key == DateFilterKey.Custom);
            if (customOption != null)
            {
                // Seeds Custom only when it has no start yet; the end is then chosen the same way
                // as in HandleFilterSelection, using getLastVchDate when it falls inside the year.
                if (customOption.From == null)
                {
                    customOption.From = new DateTime(Constants.GlobalVars.curFy, 4, 1);
                    var dt = Controller.Helpers.CommonFnc.getLastVchDate();
                    var end = new DateTime(Constants.GlobalVars.curFy + 1, 3, 31);
                    customOption.To = (dt >= customOption.From && dt <= end) ? dt : end;
                }
            }

        }

        // Call this to set an initial filter (must exist in DateFilters)
        public void SetInitialFilter(DateFilterKey key)
        {
            // Ranges are refreshed first so the option carries current dates; a key not in
            // DateFilters leaves the selection unchanged.
            UpdateAllRanges();
            var option = DateFilters.FirstOrDefault(f => f.Key == key);
            if (option != null)
            {
                SelectedFilter = option;
                SelectedFrom = option.From;
                SelectedTo = option.To;
                Label = option.Key == DateFilterKey.Today ? "Today" : option.Title;
            }
        }


        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called by the dependency-property change callbacks as well as the plain property
        /// setters.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion
    }
}
