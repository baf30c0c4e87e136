/*
 * Backs a grid of fifty login-time rows, each a weekday plus a from and till time typed as free
 * text, and turns them into a list of UserLoginScheduleDTO. The constructor keeps the caller's
 * list. populateFromLoginScheduleDTOList fills rows from DTOs, and Save syncs the grid through
 * SyncGridAction, validates, then clears and refills that same list before raising RequestClose.
 * SpecifyWeekdays switches between per-weekday rows and a single ALL row, and WeekdayList is
 * swapped to match; the view calls OnSpecifyWeekdaysChanged after the toggle so the rows are
 * reset. Time text goes through parseTimeSpan and ParseTimeInput, which accept forms such as 9:45
 * PM, 945p or 2045.
 */
using Controller;
using Controller.Authorization.UserDTOs;
using Domain.Enums;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public class FrmUserLoginScheduleViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Set only when SpecifyWeekdays really changes to false. OnSpecifyWeekdaysChanged reads it
        /// to tell a real off-to-on switch from the initial on state, and clears it once the switch
        /// is confirmed.
        /// </summary>
        private bool _wasSpecifyWeekdaysOff = false;
        /// <summary>
        /// The caller's list, kept by reference. save clears and refills it in place, so the caller
        /// sees the result without a return value. It is left untouched when validation fails or
        /// Back is used.
        /// </summary>
        private List<UserLoginScheduleDTO> _existingDataRef;
        private string _titleText;
        private bool _specifyWeekdays;
        private ObservableCollection<LoginScheduleItem> _loginSchedules;
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public string TitleText
        {
            get { return _titleText; }
            set { setProperty(ref _titleText, value); }
        }

        public bool SpecifyWeekdays
        {
            get { return _specifyWeekdays; }
            set
            {
                // setProperty returns false when the value is unchanged, so the off flag is raised
                // only on a true-to-false change and not on repeated writes of false.
                if (setProperty(ref _specifyWeekdays, value) && !value)
                {
                    _wasSpecifyWeekdaysOff = true;
                }
            }
        }
        public ObservableCollection<LoginScheduleItem> LoginSchedules
        {
            get { return _loginSchedules; }
            set { setProperty(ref _loginSchedules, value); }
        }
        // Weekday list for dropdown
        public ObservableCollection<string> WeekdayList { get; set; }
        public ICommand SaveCommand { get; }
        public ICommand BackCommand { get; }
        /// <summary>
        /// Raised by both save and Back. save raises it only after validation has passed.
        /// </summary>
        public event EventHandler RequestClose;
        // Called before save so that grid edits are synced
        public Action SyncGridAction { get; set; }

        /// <summary>
        /// A null existingData gets a private empty list, so save still works but the result is
        /// visible only inside this instance.
        /// </summary>
        public FrmUserLoginScheduleViewModel(List<UserLoginScheduleDTO> existingData = null)
        {
            _existingDataRef = existingData ?? new List<UserLoginScheduleDTO>();
            TitleText = "Login Schedule";

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Login Schedule",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(_ => backCommandExecute())
                }
            };

            // Initialize weekday list for dropdown
            SpecifyWeekdays = true;
            WeekdayList = new ObservableCollection<string>
        {
            "Sunday",
            "Monday",
            "Tuesday",
            "Wednesday",
            "Thursday",
            "Friday",
            "Saturday"
        };

            // Create 50 empty rows
            LoginSchedules = new ObservableCollection<LoginScheduleItem>();
            // Rows are built before the commands exist, so the grid always starts with exactly 50
            // bound items; that count caps how many schedule entries can be entered.
            initializeEmptySchedules();

            SaveCommand = new RelayCommand(_ => save());
            BackCommand = new RelayCommand(_ => backCommandExecute());

        }
        /// <summary>
        /// Must run after the binding has updated SpecifyWeekdays. Off to on, after a real off: on
        /// confirmation the seven weekday names return and every row is blanked; if refused, the
        /// flag is set back to false. On to off: on confirmation only ALL remains in the list, row
        /// 1 becomes ALL and keeps its times, and the other rows are blanked; if refused, the flag
        /// stays off and the rows are unchanged. view is used only to ask FrmUserLoginSchedule to
        /// redraw.
        /// </summary>
        public void OnSpecifyWeekdaysChanged(object view)
        {
            if (SpecifyWeekdays && _wasSpecifyWeekdaysOff)
            {
                if (!PopupService.Instance.AskYesNo(
                    "This Action will overwrite existing data in the grid. Do you want to continue?",
                    "Warning"))
                {
                    // User wants to keep Specify Weekdays OFF
                    SpecifyWeekdays = false;
                    // Setting false goes through the setter, which raises _wasSpecifyWeekdaysOff
                    // again, so a later switch back on prompts once more.
                    return;
                }

                // Turn ON Specify Weekdays
                _wasSpecifyWeekdaysOff = false;

                // Restore full weekday list (removes ALL)
                restoreFullWeekdayList();

                //Clear all row data
                clearScheduleData();

                // Notify view to refresh grid
                if (view is FrmUserLoginSchedule view1)
                {
                    view1.RefreshGrid(null);
                }
            }
            else if (!SpecifyWeekdays && PopupService.Instance.AskYesNo(
                "This Action will overwrite existing data in the grid. Do you want to continue?",
                "Warning"))
            {
                // Switching to OFF - Always use ALL
                setAllWeekdaysToAll();

                // Notify view to refresh grid
                if (view is FrmUserLoginSchedule view2)
                {
                    view2.RefreshGrid(null);
                }
            }
        }

        /// <summary>
        /// Replaces all rows with 50 new items numbered 1 to 50. Because the items are new objects,
        /// the grid binds to fresh rows; clearScheduleData instead blanks the existing items.
        /// </summary>
        private void initializeEmptySchedules()
        {
            LoginSchedules.Clear();
            for (int i = 0; i < 50; i++)
            {
                LoginSchedules.Add(new LoginScheduleItem
                {
                    SerialNo = i + 1,
                    Weekday = "",
                    LoginFrom = "",
                    LoginTill = ""
                });
            }
        }

        /// <summary>
        /// Keeps the same item objects and their SerialNo values, and blanks only the three
        /// editable fields.
        /// </summary>
        private void clearScheduleData()
        {
            foreach (var item in LoginSchedules)
            {
                item.Weekday = "";
                item.LoginFrom = "";
                item.LoginTill = "";
            }

        }

        /// <summary>
        /// Row 1 keeps its LoginFrom and LoginTill, so a range already typed there becomes the
        /// all-days range.
        /// </summary>
        private void setAllWeekdaysToAll()
        {
            //Replace weekday list with only ALL
            WeekdayList.Clear();
            WeekdayList.Add("ALL");

            // Set first row to ALL, and clear all others
            for (int i = 0; i < LoginSchedules.Count; i++)
            {
                if (i == 0)
                {
                    LoginSchedules[i].Weekday = "ALL";
                }
                else
                {
                    LoginSchedules[i].Weekday = "";
                    LoginSchedules[i].LoginFrom = "";
                    LoginSchedules[i].LoginTill = "";
                }
            }

        }

        private void restoreFullWeekdayList()
        {
            WeekdayList.Clear();
            WeekdayList.Add("Sunday");
            WeekdayList.Add("Monday");
            WeekdayList.Add("Tuesday");
            WeekdayList.Add("Wednesday");
            WeekdayList.Add("Thursday");
            WeekdayList.Add("Friday");
            WeekdayList.Add("Saturday");
        }

        /// <summary>
        /// SyncGridAction must run first so that the latest cell values are in LoginSchedules
        /// before validateInputs reads them.
        /// </summary>
        private void save()
        {
            // Sync grid edits before save
            SyncGridAction?.Invoke();

            // Validate inputs
            if (!validateInputs(out string errorMsg))
            {
                PopupService.Instance.ShowError("Validation Error", errorMsg);
                return;
            }

            // Convert to DTO list
            List<UserLoginScheduleDTO> dtoList = convertToLoginScheduleDTOList();

            // Update reference
            _existingDataRef.Clear();
            // The list is refilled in place rather than replaced, because the caller holds this
            // same List instance.
            _existingDataRef.AddRange(dtoList);

            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void backCommandExecute()
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Walks the rows in order and stops at the first problem, reporting counter as the 1-based
        /// row number; blank rows still advance it. Only rows with a weekday are checked, so times
        /// entered with no weekday pass here.
        /// </summary>
        private bool validateInputs(out string errorMsg)
        {
            errorMsg = "";

            // Track duplicates
            HashSet<string> usedWeekdays = new HashSet<string>();
            int counter = 0;

            foreach (var item in LoginSchedules)
            {
                counter = counter + 1;
                // Skip empty rows
                if (string.IsNullOrWhiteSpace(item.Weekday))
                    continue;

                // Validate time - check if LoginFrom is empty OR whitespace
                bool fromIsEmpty = string.IsNullOrWhiteSpace(item.LoginFrom);
                bool tillIsEmpty = string.IsNullOrWhiteSpace(item.LoginTill);

                if (fromIsEmpty || tillIsEmpty)
                {
                    errorMsg = $"Login From and Login Till must be specified for '{item.Weekday}' at row no - {counter}.";
                    return false;
                }

                // Convert times for comparison
                TimeSpan from = parseTimeSpan(item.LoginFrom);
                // Text that cannot be parsed becomes TimeSpan.Zero rather than an error, so a
                // garbled From is read as 00:00.
                TimeSpan till = parseTimeSpan(item.LoginTill);

                // Convert 00:00 to 24:00 for "All Day" if needed
                TimeSpan tillCompare = (till == TimeSpan.Zero) ? new TimeSpan(24, 0, 0) : till;

                // A Till of 00:00 counts as the end of the day. For example, 10:00 PM to 12:00 AM
                // passes because 22:00 < 24:00, while 10:00 PM to 09:00 PM fails. Equal times also
                // fail.
                if (from >= tillCompare)
                {
                    errorMsg = $"Login From time must be less than Login Till time for '{item.Weekday}' at row no - {counter}.";
                    return false;
                }

                // Duplicate detection: Weekday + Time combination
                string entryKey = $"{convertWeekdayToDayType(item.Weekday)}|{from.Ticks}|{tillCompare.Ticks}";

                // The key uses the DayType, so ALL, ALL DAYS and any unrecognised weekday text all
                // collide as AllDays. Only the same day with the same range is rejected;
                // overlapping ranges pass. For example, two Monday rows of 9:00 AM to 12:00 AM
                // both give the key Monday, 9h, 24h, so the second one fails.
                if (!usedWeekdays.Add(entryKey))
                {
                    errorMsg = $"Duplicate entry for '{item.Weekday}' with the same time range. at row no - {counter}";
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A row is emitted if any of its three fields has text. A row with times but a blank
        /// weekday maps to AllDays and is dropped while SpecifyWeekdays is on. toTime keeps the
        /// parsed value, so an end of 00:00 is stored as zero and not as 24:00; the 24:00 reading
        /// exists only in validateInputs.
        /// </summary>
        public List<UserLoginScheduleDTO> convertToLoginScheduleDTOList()
        {
            List<UserLoginScheduleDTO> dtoList = new List<UserLoginScheduleDTO>();

            foreach (var item in LoginSchedules)
            {
                // Only process non-empty rows
                if (!string.IsNullOrWhiteSpace(item.Weekday) ||
                    !string.IsNullOrWhiteSpace(item.LoginFrom) ||
                    !string.IsNullOrWhiteSpace(item.LoginTill))
                {
                    DayType dayType = convertWeekdayToDayType(item.Weekday);

                    // If Specify Weekdays is ON, skip ALL DAYS rows
                    if (SpecifyWeekdays && dayType == DayType.AllDays)
                        continue;

                    dtoList.Add(new UserLoginScheduleDTO
                    {
                        dayType = dayType,
                        fromTime = parseTimeSpan(item.LoginFrom),
                        toTime = parseTimeSpan(item.LoginTill)
                    });
                }
            }

            return dtoList;
        }
        /// <summary>
        /// Rows are reset first, so a null or empty list leaves 50 blank rows. DTOs fill the rows
        /// in list order, and entries past the 50th are ignored. Reaching an AllDays entry switches
        /// to ALL mode and stops, so entries after it are not shown.
        /// </summary>
        public void populateFromLoginScheduleDTOList(List<UserLoginScheduleDTO> dtoList)
        {
            // Clear all rows first
            initializeEmptySchedules();

            if (dtoList == null || dtoList.Count == 0)
                return;

            // Populate rows 1-50 with DTO values
            for (int i = 0; i < dtoList.Count && i < LoginSchedules.Count; i++)
            {
                LoginSchedules[i].Weekday = convertDayTypeToWeekday(dtoList[i].dayType);
                LoginSchedules[i].LoginFrom = formatTimeSpan(dtoList[i].fromTime);
                LoginSchedules[i].LoginTill = formatTimeSpan(dtoList[i].toTime);

                // If we find an ALL DAYS entry, set flag and we're done
                if (dtoList[i].dayType == DayType.AllDays)
                {
                    // Goes through the setter, so _wasSpecifyWeekdaysOff becomes true if the value
                    // changes, and turning Specify Weekdays back on will ask before clearing.
                    SpecifyWeekdays = false;
                    WeekdayList.Clear();
                    WeekdayList.Add("ALL");
                    break;
                }
            }
        }

        /// <summary>
        /// The match ignores case. Blank and unknown text both map to AllDays, so anything that is
        /// not a weekday name is treated as the all-days case.
        /// </summary>
        private DayType convertWeekdayToDayType(string weekday)
        {
            if (string.IsNullOrWhiteSpace(weekday))
                return DayType.AllDays;

            switch (weekday.ToUpper())
            {
                case "SUNDAY": return DayType.Sunday;
                case "MONDAY": return DayType.Monday;
                case "TUESDAY": return DayType.Tuesday;
                case "WEDNESDAY": return DayType.Wednesday;
                case "THURSDAY": return DayType.Thursday;
                case "FRIDAY": return DayType.Friday;
                case "SATURDAY": return DayType.Saturday;
                case "ALL DAYS":
                case "ALL": return DayType.AllDays;
                default: return DayType.AllDays;
            }
        }

        /// <summary>
        /// Returns the spellings used in WeekdayList. AllDays maps to ALL, which
        /// convertWeekdayToDayType reads back as AllDays; an unlisted value gives an empty string.
        /// </summary>
        public string convertDayTypeToWeekday(DayType dayType)
        {
            switch (dayType)
            {
                case DayType.Sunday: return "Sunday";
                case DayType.Monday: return "Monday";
                case DayType.Tuesday: return "Tuesday";
                case DayType.Wednesday: return "Wednesday";
                case DayType.Thursday: return "Thursday";
                case DayType.Friday: return "Friday";
                case DayType.Saturday: return "Saturday";
                case DayType.AllDays: return "ALL";
                default: return "";
            }
        }

        /// <summary>
        /// Tries DateTime.TryParse first, which follows the current culture, and then falls back to
        /// ParseTimeInput for compact forms. ParseTimeInput returns a 12-hour hour plus a PM flag,
        /// which is converted back here: (9, 45, true) gives 21:45 and (12, 0, false) gives 00:00.
        /// Blank text, rejected text or any exception yields TimeSpan.Zero.
        /// </summary>
        private TimeSpan parseTimeSpan(string timeStr)
        {
            if (string.IsNullOrWhiteSpace(timeStr))
                return TimeSpan.Zero;

            try
            {
                // First try: Parse as DateTime (e.g., "01:30 PM", "14:30")
                if (DateTime.TryParse(timeStr, out DateTime dt))
                {
                    return dt.TimeOfDay;
                }

                // Second try: Parse custom time formats
                var (hour, minute, isPM) = ParseTimeInput(timeStr);

                if (hour >= 0)
                {
                    // Handle 12-hour format conversion
                    int hour24 = hour;

                    if (isPM && hour != 12)
                        hour24 = hour + 12;
                    else if (!isPM && hour == 12)
                        hour24 = 0;

                    return new TimeSpan(hour24, minute, 0);
                }
            }
            catch
            {
                // Returns Zero if parsing fails
            }

            return TimeSpan.Zero;
        }

        /// <summary>
        /// Returns an hour from 1 to 12 with an isPM flag, or an hour of -1 when the text is not a
        /// valid time. Any P means PM, otherwise any A means AM, and then every non-digit except
        /// the colon is stripped. Without a colon, 3 digits are read as HMM and 4 or more as HHMM
        /// from the first four, so 945P gives (9, 45, true) and 2045 gives (8, 45, true). Hours
        /// above 12, or 12 with no suffix, are read as 24-hour time, and hour 0 becomes 12 AM.
        /// </summary>
        private (int hour, int minute, bool isPM) ParseTimeInput(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
                return (-1, 0, false);

            // Remove spaces and convert to uppercase
            input = input.Trim().ToUpper();

            // Check for AM/PM
            bool isPM = false;
            bool hasAMPM = false;

            // Look for PM indicators
            if (input.Contains("PM") || input.Contains("P"))
            {
                isPM = true;
                hasAMPM = true;
                // Remove AM/PM indicator for parsing
                input = input.Replace("PM", "").Replace("P", "").Trim();
            }
            // Look for AM indicators
            else if (input.Contains("AM") || input.Contains("A"))
            {
                isPM = false;
                hasAMPM = true;
                // Remove AM/PM indicator for parsing
                input = input.Replace("AM", "").Replace("A", "").Trim();
            }

            // Clean the input - remove any non-digit, non-colon characters
            input = Regex.Replace(input, @"[^\d:]", "");

            int hour = 0;
            int minute = 0;

            // Parse time format
            if (input.Contains(":"))
            {
                // Already has colon
                string[] parts = input.Split(':');

                // Parse hour
                if (parts.Length >= 1 && int.TryParse(parts[0], out int h))
                {
                    hour = h;
                }

                // Parse minute (default to 0 if not provided)
                if (parts.Length >= 2 && int.TryParse(parts[1], out int m))
                {
                    minute = m;
                }
            }
            else
            {
                // No colon - try to parse digits
                if (input.Length >= 3)
                {
                    if (input.Length == 3)
                    {
                        // Format: HMM (e.g., "945" = 9:45)
                        hour = int.Parse(input.Substring(0, 1));
                        minute = int.Parse(input.Substring(1, 2));
                    }
                    else if (input.Length >= 4)
                    {
                        // Format: HHMM (e.g., "0945" = 9:45, "2045" = 20:45)
                        hour = int.Parse(input.Substring(0, 2));
                        minute = int.Parse(input.Substring(2, 2));
                    }
                }
                else
                {
                    // Try to parse entire input as hour (for "9", "10", etc.)
                    if (int.TryParse(input, out int h))
                    {
                        hour = h;
                        minute = 0;
                    }
                }
            }

            // Validate hour range
            if (hour < 0 || hour > 23 || minute < 0 || minute > 59)
                return (-1, 0, false);

            // Handle 12-hour format conversion
            if (hour > 12 || (hour == 12 && !hasAMPM))
            {
                // Definitely 24-hour format
                isPM = hour >= 12;
                hour = hour > 12 ? hour - 12 : hour;
            }
            else if (!hasAMPM)
            {
                // 12-hour format without AM/PM specified defaults to AM
                isPM = false;
            }

            // Convert 0 to 12 for 12-hour format
            if (hour == 0)
                hour = 12;

            return (hour, minute, isPM);
        }

        /// <summary>
        /// Blank counts as valid. Otherwise the text must match digits with an optional colon and
        /// an A, AM, P or PM suffix, and ParseTimeInput must accept the range. For example, 25:00
        /// matches the pattern but fails because ParseTimeInput returns an hour of -1.
        /// </summary>
        public bool isValidTimeFormat(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
                return true; // Empty is OK

            // Valid patterns:
            // "9:45", "09:45", "9:45 AM", "9:45 PM", "945", "0945", etc.
            string pattern = @"^\s*(\d{1,2}(:\d{1,2})?|\d{3,4})\s*(AM|PM|A|P)?\s*$";

            // Check if matches pattern
            if (!Regex.IsMatch(input.Trim().ToUpper(), pattern))
                return false;

            // Try to parse it to see if it's valid
            var (hour, minute, _) = ParseTimeInput(input);
            return hour >= 0;
        }

        /// <summary>
        /// Normalises typed text to hh:mm AM/PM, so 2045 becomes 08:45 PM and 945 becomes 09:45 AM.
        /// Text that ParseTimeInput rejects is returned unchanged.
        /// </summary>
        public string FormatTimeInput(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
                return "";

            var (hour, minute, isPM) = ParseTimeInput(input);

            if (hour < 0)
                return input; // Return as-is if invalid

            // Format as HH:MM AM/PM
            string amPm = isPM ? "PM" : "AM";
            return $"{hour:D2}:{minute:D2} {amPm}";
        }

        /// <summary>
        /// Maps a 12-hour clock hour to a whole-hour TimeSpan. Hours outside 1 to 12 give zero,
        /// which looks the same as 12 AM.
        /// </summary>
        public TimeSpan convertToTimeSpan(int hour, bool isPM)
        {
            // Validate hour (1-12 for 12-hour format)
            if (hour < 1 || hour > 12)
            {
                return TimeSpan.Zero;
            }

            // Convert 12-hour to 24-hour format
            int hour24 = hour;

            if (isPM && hour != 12)
            {
                // PM times: 1 PM = 13, 2 PM = 14, etc. (except 12 PM stays 12)
                hour24 = hour + 12;
            }
            else if (!isPM && hour == 12)
            {
                // 12 AM = 0 (midnight)
                hour24 = 0;
            }
            // AM times: 1 AM = 1, 2 AM = 2, etc. (except 12 AM = 0)

            return new TimeSpan(hour24, 0, 0);
        }

        /// <summary>
        /// The time is added to today's date only to use DateTime's 12-hour format. The tt
        /// designator follows the current culture, so 13:30 shows as 01:30 PM under an English
        /// culture.
        /// </summary>
        public string formatTimeSpan(TimeSpan time)
        {
            // Convert TimeSpan to DateTime (adding today's date for formatting)
            DateTime dt = DateTime.Today.Add(time);

            // Format with AM/PM designator
            return dt.ToString("hh:mm tt");
        }

        // INotifyPropertyChanged implementation
        #region "INotifyPropertyChanged Implementation"

        public event PropertyChangedEventHandler? PropertyChanged;

        protected virtual void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns whether the value changed; the SpecifyWeekdays setter relies on this to detect a
        /// real switch to off.
        /// </summary>
        protected bool setProperty<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            field = value;
            onPropertyChanged(propertyName);
            return true;
        }

        #endregion
    }
}
