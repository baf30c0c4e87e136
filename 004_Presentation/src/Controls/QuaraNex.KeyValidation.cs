/*
 * Validates keystrokes and finished entries for a WPF text-entry control, based on its box type,
 * and supplies the static date, number and text helpers used for that. Key checks run per
 * character and look at innerTextBox's current text, caret and selection. Numeric, date,
 * month-year, time and choice keys are checked against allowed character sets. List and browse
 * keys search the candidate text and update m_Listbox1 or the browse list as a side effect.
 * CheckValidEntry judges the whole text and records the outcome in the shared m_ValidEntry flag.
 * Callers read that flag after the call, since the method returns nothing.
 */
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;
using static Microsoft.VisualBasic.Strings;


namespace Presentation.Controls
{
    public partial class QuaraNex : System.Windows.Controls.UserControl
    {
        #region Handlers
        private void CheckValidEntry()
        {
            string sMasterName = string.Empty;
            // Starts out valid, so box types without a branch below, or a control with
            // m_CanBeChanged false, always end up with m_ValidEntry true.
            m_ValidEntry = true;

            if (m_CanBeChanged)
            {
                if (m_BoxType == 4)
                {
                    // The typed text must match a list item; otherwise the entry is rejected and
                    // the list is hidden.
                    if (FindItemInList(innerTextBox.Text, true) < 0)
                    {
                        m_ValidEntry = false;
                        ShowList(false);
                        return;
                    }
                }
                else if (m_BoxType == 5)
                {
                    // A blank entry is accepted here only when blanks are explicitly allowed for
                    // this box type; otherwise blank text goes through the normal list and browse
                    // checks.
                    if (m_AllowBlankForBoxType5 && BlankStr(innerTextBox.Text))
                    {
                        m_ValidEntry = true;
                        return;
                    }

                    if (FindItemInList(innerTextBox.Text, true) < 0)
                        m_ValidEntry = false;

                    // Falls back to the browse source when the list has no match; a null m_Browse
                    // yields false rather than throwing.
                    if (!m_ValidEntry)
                        m_ValidEntry = m_Browse?.SeekEntry(innerTextBox.Text) ?? false;

                    if (!m_ValidEntry)
                    {
                        // The list stays open only if it was already visible and the user has
                        // typed something; blank text hides it.
                        ShowList(IsListVisible() && !BlankStr(innerTextBox.Text));
                        return;
                    }
                }
                else if (m_BoxType == 0 && m_UsedForBarCode && m_ValidateForBarcode)
                {
                    // For barcode scanning, validate if it's a master
                    m_ValidEntry = g_FI?.MasterNameExist(innerTextBox.Text, m_nMasterType, false, out sMasterName) ?? false;
                    if (m_ValidEntry)
                    {
                        // The comparison ignores case, so the text is replaced with the stored
                        // master name only when they really differ, not when only the letter case
                        // differs.
                        if (CompareStr(innerTextBox.Text, sMasterName) != 0)
                            innerTextBox.Text = sMasterName;
                    }
                    else
                    {
                        var MasterOpt = MessageBox.Show("Master not found. Show Master List?", "Invalid Item!", MessageBoxButton.YesNo);
                        if (MasterOpt == MessageBoxResult.Yes)
                        {
                            // A zero code means no master was picked, and m_ValidEntry then stays
                            // false.
                            long nMasterCode = g_FI1?.SelectMaster(m_nMasterType, "Select Master", "", false, 0, GetZeroDate(), 0, m_RecType) ?? 0;
                            if (nMasterCode != 0)
                            {
                                innerTextBox.Text = g_FI?.MasterCode2Name(nMasterCode) ?? "";
                                // Sends Enter so the chosen name is accepted as if the user had
                                // confirmed it.
                                MySendkeys("\r", false);
                                m_ValidEntry = true;
                                return;
                            }
                        }
                        else
                        {
                            // Declining the master list clears the text, and the entry stays
                            // invalid.
                            innerTextBox.Text = "";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Accepts digits, '.', '-' and figure-suffix letters, then applies per-key rules against
        /// the current text. For example, '.' is rejected for "12.5", for "5K", or when
        /// m_MaxDecimal is 0. '-' is rejected unless negatives are allowed, the text has no '-' yet
        /// and the caret is at position 0.
        /// </summary>
        private bool ValidNumKey(int Key)
        {
            bool isValid = true;

            // Check for digit (0-9)
            if ((Key >= '0' && Key <= '9') || Key == '.' || Key == '-' || ValidFigureKey(ref Key, innerTextBox.Text))
            {
                // Valid
            }
            else
            {
                return false;
            }

            bool textContainsDot = innerTextBox.Text.Contains(".");
            bool textContainsNeg = innerTextBox.Text.Contains("-");

            // Is '.'
            if (Key == '.' && (textContainsDot || m_MaxDecimal == 0))
                isValid = false;

            // Check for figure keys
            if (isValid && Key == '.' && FigureKeyExist())
                isValid = false;

            // Is '-'
            if (Key == '-' && (textContainsNeg || !m_AllowNegative || innerTextBox.CaretIndex > 0))
                isValid = false;

            return isValid;
        }

        /// <summary>
        /// Allows at most one figure-suffix letter of each kind, in a fixed order. With
        /// MillionsFormat off (or g_CC null), the letters are K, L and C; otherwise they are K, M
        /// and B. A later letter is refused once an earlier one is present. For example, with text
        /// "1K", 'l' is refused, but with text "1L", 'k' is accepted. p_Key is set to the
        /// upper-case letter as soon as the letter passes the first check.
        /// </summary>
        private bool ValidFigureKey(ref int p_Key, string p_Text)
        {
            int ConvKey = char.ToUpper((char)p_Key);
            bool isValid = false;
            string TextU = p_Text.ToUpper();

            if (g_CC?.MillionsFormat != true)
            {
                if (ConvKey == 'K') { isValid = true; p_Key = ConvKey; }
                else if (ConvKey == 'L' && !TextU.Contains("K")) { isValid = true; p_Key = ConvKey; }
                else if (ConvKey == 'C' && !TextU.Contains("K") && !TextU.Contains("L")) { isValid = true; p_Key = ConvKey; }
            }
            else
            {
                if (ConvKey == 'K') { isValid = true; p_Key = ConvKey; }
                else if (ConvKey == 'M' && !TextU.Contains("K")) { isValid = true; p_Key = ConvKey; }
                else if (ConvKey == 'B' && !TextU.Contains("K") && !TextU.Contains("M")) { isValid = true; p_Key = ConvKey; }
            }

            // Rejects a letter that is already in the text; for example, text "2C" plus 'c' passes
            // the first check but fails here.
            if (isValid && TextU.Contains(((char)ConvKey).ToString()))
                isValid = false;

            return isValid;
        }

        private bool FigureKeyExist()
        {
            // Checks all five suffix letters, ignoring case, whatever the MillionsFormat setting,
            // so any of them blocks a decimal point.
            return innerTextBox.Text.IndexOf("K", StringComparison.OrdinalIgnoreCase) >= 0
                || innerTextBox.Text.IndexOf("L", StringComparison.OrdinalIgnoreCase) >= 0
                || innerTextBox.Text.IndexOf("C", StringComparison.OrdinalIgnoreCase) >= 0
                || innerTextBox.Text.IndexOf("M", StringComparison.OrdinalIgnoreCase) >= 0
                || innerTextBox.Text.IndexOf("B", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Box types other than 2 and 8 accept every key here. The check covers characters only,
        /// not their position or count.
        /// </summary>
        private bool ValidDateKey(int Key)
        {
            bool isValid = true;

            if (BoxType == 2) // DateBox
            {
                // Accept: 0-9, -, ., /
                if ((Key >= 48 && Key <= 57) || Key == 45 || Key == 46 || Key == 47)
                {
                    // Valid
                }
                else
                    isValid = false;
            }
            else if (BoxType == 8) // MonthYearBox
            {
                // Accept: A-Z, a-z, 0-9, -, ., /
                if ((Key >= 65 && Key <= 90) || (Key >= 97 && Key <= 122) ||
                    (Key >= 48 && Key <= 57) || Key == 45 || Key == 46 || Key == 47)
                {
                    // Valid
                }
                else
                    isValid = false;
            }

            return isValid;
        }

        private bool ValidChoiceKey(int Key)
        {
            string KeyStr = ((char)Key).ToString();
            // With no choice string, any key is allowed; otherwise the key's character must occur
            // in m_Choice, matching case exactly.
            return BlankStr(m_Choice) || m_Choice.Contains(KeyStr);
        }

        /// <summary>
        /// Tries to match the current text plus the typed key against the list. With p_IntelliSense
        /// it also tries inserting each separator in Exclude between them. For example, if "New"
        /// plus 'Y' finds nothing but "New Y" does, the space is sent into the box before the key.
        /// Without p_IntelliSense, the do-while runs once and tries only the empty separator.
        /// </summary>
        private bool ValidListKey(int Key, bool p_IntelliSense)
        {
            string Key1;
            int nIndex;
            int i = 0;
            bool bFound = false;
            string[] Exclude = { "", " ", ".", "-", "/", "\\" };
            string Text1;

            if (m_BoxType == 4 && m_ListCol.Count > 0)
            {
                // ItemsSource is cleared first because WPF does not allow Items to be changed
                // while ItemsSource is set.
                if (m_Listbox1.ItemsSource != null)
                    m_Listbox1.ItemsSource = null;

                m_Listbox1.Items.Clear();
                foreach (string item in m_ListCol)
                    m_Listbox1.Items.Add(item);
            }

            // Removes the selected text, because the typed key replaces it; the key is then tried
            // at the end of what remains.
            Text1 = innerTextBox.SelectionLength > 0
                ? innerTextBox.Text.Remove(innerTextBox.SelectionStart, innerTextBox.SelectionLength)
                : innerTextBox.Text;

            do
            {
                Key1 = Text1 + Exclude[i] + ((char)Key).ToString();

                nIndex = FindItemInList(Key1, false);
                if (nIndex >= 0)
                {
                    // The first match is selected right away, so the list reflects it even when a
                    // later check breaks out.
                    m_Listbox1.SelectedIndex = nIndex;
                    bFound = true;
                }

                if (bFound)
                {
                    if (i != 0)
                    {
                        MySendkeys(Exclude[i], false);
                        // Invoking an empty action at Background priority waits until pending
                        // higher-priority work, such as the sent keystroke, has been processed.
                        System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
                    }

                    if (m_BoxType == 4)
                    {
                        nIndex = FindItemInList(Key1, false);
                        // Repeats the lookup for list-backed boxes and leaves the earlier
                        // selection in place if it now misses; bFound stays true either way.
                        if (nIndex < 0) break;
                        m_Listbox1.SelectedIndex = nIndex;
                    }
                    else
                    {
                        m_Listbox1.SelectedIndex = nIndex;
                    }
                    break;
                }

                // Moves on to the next separator only while no match has been found.
                i++;
            }
            while (i <= Exclude.GetUpperBound(0) && p_IntelliSense);

            return bFound;
        }

        /// <summary>
        /// Builds the text as it would be after the key is inserted at the caret, or in place of
        /// the selection. For example, in "abcd" with "bc" selected, 'X' gives "aXd". The key is
        /// valid when the browse source returns a non-empty list for that text, and the list is
        /// then shown through UpdateList. A null m_Browse makes the key invalid.
        /// </summary>
        private bool ValidBrowseKey(int Key)
        {
            string Key1;
            bool isValid;
            Microsoft.VisualBasic.Collection List1;

            string Text1 = innerTextBox.SelectionLength > 0
                ? innerTextBox.Text.Remove(innerTextBox.SelectionStart, innerTextBox.SelectionLength)
                : innerTextBox.Text;

            int LocInText = innerTextBox.SelectionLength > 0
                ? innerTextBox.SelectionStart
                : innerTextBox.CaretIndex;

            if (LocInText == 0)
                Key1 = ((char)Key).ToString() + Text1;
            else if (LocInText == Text1.Length)
                Key1 = Text1 + ((char)Key).ToString();
            else
                Key1 = Text1.Substring(0, LocInText) + ((char)Key).ToString() + Text1.Substring(LocInText);

            // Update browse info
            m_Browse?.ShowAddnInfo(m_ShowAddnInfo);
            // The additional-info flags are passed on before GetList, so the returned list
            // reflects the current settings.
            m_Browse?.ShowAddnInfoBt(m_ShowAddnInfoBt);

            List1 = m_Browse?.GetList(Key1, "");
            if (List1 != null && List1.Count > 0)
            {
                UpdateList(Key1, false, List1);
                isValid = true;
            }
            else
                isValid = false;

            return isValid;
        }

        private bool ValidTimeKey(int Key)
        {
            // Only characters are checked here, not their order; for example, "1a:p" passes key by
            // key.
            bool isValid = true;

            // : 58, space 32, a 97, A 65, p 112, P 80, m 109, M 77, - 45, . 46, / 47
            if ((Key >= 48 && Key <= 57) || Key == 58 || Key == 32 || Key == 97 || Key == 65 ||
                Key == 112 || Key == 80 || Key == 109 || Key == 77 || Key == 45 || Key == 46 ||
                Key == 47)
            {
                // Valid
            }
            else
                isValid = false;

            return isValid;
        }

        public void SelectAll()
        {
            innerTextBox.SelectAll();
        }

        private void SetFocusToGridAndIncrementCol()
        {
            // Marks the focus move to the grid before values are written back, so
            // UpdateTextBoxVals can tell it apart from an ordinary exit. The decrement variant
            // below does not set this flag.
            m_FocusShiftingToGrid = true;
            UpdateTextBoxVals();
        }

        private void SetFocusToGridAndDecrementCol()
        {
            UpdateTextBoxVals();
        }

        private void SetFocusToGrid()
        {
            m_FocusShiftingToGrid = true;
            UpdateTextBoxVals();
        }

        /// <summary>
        /// Reports whether the clipboard holds more than one field, whether split by tabs or by
        /// lines, and returns the first field through p_FirstColData. Line endings are first
        /// normalised to '\r'. Text without a line break after its first character returns false
        /// with an empty first field. For example, "A\tB" followed by a line break gives true with
        /// "A". "A\r\n" also gives true, because splitting produces an empty second line that
        /// counts as a field.
        /// </summary>
        private bool IfMultiColData(ref string p_FirstColData)
        {
            p_FirstColData = "";
            string txt = System.Windows.Clipboard.GetText();
            txt = txt.Replace("\r\n", "\r");
            txt = txt.Replace("\n", "\r");

            if (txt.IndexOf("\r") > 0 || txt.IndexOf("\n") > 0)
            {
                int ItemCount = 0;
                bool MultiFieldData = false;

                foreach (string str in txt.Split('\r'))
                {
                    string[] arr = str.Split('\t');
                    for (int j = 0; j < arr.Length; j++)
                    {
                        ItemCount++;
                        if (ItemCount == 1)
                            p_FirstColData = arr[j];
                    }

                    // Stops as soon as a second field has been counted; the first one has already
                    // been captured.
                    if (ItemCount > 1)
                    {
                        MultiFieldData = true;
                        break;
                    }
                }
                return MultiFieldData;
            }
            return false;
        }

        /// <summary>
        /// Each of these raisers fires its event with EventArgs.Empty and does nothing when no
        /// handler is attached; being protected virtual, a derived control can override them.
        /// </summary>
        protected virtual void OnMaxCharChanged()
        {
            MaxCharChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnBoxTypeChanged()
        {
            BoxTypeChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnDateTypeChanged()
        {
            DateTypeChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnChoiceChanged()
        {
            ChoiceChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnBoolValChanged()
        {
            BoolValChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnDCValChanged()
        {
            DCValChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnTimeValChanged()
        {
            TimeValChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region  Helper Functions

        /// <summary>
        /// Checks if a string is null, empty, or contains only whitespace.
        /// </summary>
        private static bool BlankStr(string str)
        {
            return String.IsNullOrWhiteSpace(str);
        }

        /// <summary>
        /// Performs a case-insensitive comparison between two strings.
        /// </summary>
        private static int CompareStr(string str1, string str2)
        {
            return String.Compare(str1, str2, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Converts a string to a double. Returns defaultValue if conversion fails.
        /// </summary>
        private static double Text2Double(string value, double defaultValue = 0d)
        {
            if (String.IsNullOrWhiteSpace(value))
                return defaultValue;

            // NumberStyles.Any with the invariant culture accepts '.' as the decimal point and ','
            // as the group separator, so "1,234.5" gives 1234.5. Text with a figure suffix, such
            // as "12K", does not parse and returns defaultValue.
            if (!Double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var result))
                return defaultValue;

            return result;
        }

        /// <summary>
        /// Checks if a double value is effectively zero.
        /// </summary>
        private static bool IfZero(double value)
        {
            // Values closer to zero than 0.0001 count as zero; for example, 0.00005 does.
            return Math.Abs(value) < 0.0001;
        }

        /// <summary>
        /// Checks if a DateTime is the zero date (1900-01-01).
        /// </summary>
        private static bool IfZeroDate(DateTime date)
        {
            // Any date on or before the zero date counts, including DateTime.MinValue, which the
            // parsers below return on failure.
            return date <= GetZeroDate();
        }

        /// <summary>
        /// Formats a numeric value as a string using CommonFnc.FormatNum.
        /// </summary>
        private static string FormatNum(double value, int maxChar, int maxDecimal, bool useSeparator)
        {
            return Controller.Helpers.CommonFnc.FormatNum(value, maxChar, maxDecimal, useSeparator);
        }

        /// <summary>
        /// Formats a numeric value as a string using CommonFnc.FormatNum.
        /// </summary>
        private static string FormatNumWithoutZeros(double value, int maxChar, int maxDecimal, bool useSeparator)
        {
            // Calls the same routine with the same arguments as FormatNum, so both produce
            // identical output.
            return Controller.Helpers.CommonFnc.FormatNum(value, maxChar, maxDecimal, useSeparator);
        }

        /// <summary>
        /// Formats a DateTime using the current date format settings.
        /// </summary>
        private static string FormatDate(DateTime date, bool putLeadingZeros, int dateType)
        {
            if (IfZeroDate(date))
            {
                // Ten spaces, the width of a two-digit day and month plus a four-digit year and
                // two separators.
                return "          ";
            }
            else
            {
                string sep = "/";
                int customDateFormat = 1;

                try
                {
                    // Each setting is read inside its own try, so a failure keeps the defaults:
                    // "/" as the separator and format 1 (day first).
                    sep = Controller.Constants.CompSettings.DateSeperator ?? "/";
                }
                catch { }

                try
                {
                    customDateFormat = Controller.Constants.CompSettings.DateFormat;
                }
                catch { }

                string str1, str2;
                if (putLeadingZeros)
                {
                    str1 = date.Day.ToString("00");
                    str2 = date.Month.ToString("00");
                }
                else
                {
                    str1 = date.Day.ToString();
                    str2 = date.Month.ToString();
                }

                string year = date.Year.ToString("0000");

                // Format 2 puts the month first; for example, day 5 of month 3 with leading zeros
                // gives "03/05/" plus the year, and "05/03/" otherwise.
                if (customDateFormat == 2)
                {
                    return str2 + sep + str1 + sep + year;
                }
                else
                {
                    return str1 + sep + str2 + sep + year;
                }
            }
        }

        /// <summary>
        /// Formats the time portion of a DateTime as HH:mm:ss.
        /// </summary>
        private static string FormatTime(DateTime time, bool param1, bool param2, int timeFormat)
        {
            // Always uses the 24-hour pattern; for example, 2:05 pm becomes "14:05:00".
            return time.ToString("HH:mm:ss");
        }

        /// <summary>
        /// Parses a date string, considering date format settings.
        /// </summary>
        private static DateTime CheckDate(string text, DateTime defaultDate, int dateType)
        {
            // Any exception, such as a year outside DateTime's range, ends in the catch and
            // returns DateTime.MinValue.
            try
            {
                if (String.IsNullOrWhiteSpace(text))
                    return DateTime.MinValue;

                string token1 = "", token2 = "", token3 = "";
                int tokenIndex = 1;

                // Digits build up the current token, and each non-digit moves to the next one, up
                // to the third. After the third token starts, non-digits are skipped and digits
                // keep being added to it. Repeated separators skip tokens, so "5--3" gives day
                // "5", an empty month and year "3".
                foreach (char c in text)
                {
                    if (Char.IsDigit(c))
                    {
                        if (tokenIndex == 1) token1 += c.ToString();
                        else if (tokenIndex == 2) token2 += c.ToString();
                        else if (tokenIndex == 3) token3 += c.ToString();
                    }
                    else if (tokenIndex < 3)
                    {
                        tokenIndex++;
                    }
                }

                if (!String.IsNullOrEmpty(token3))
                {
                    // A three-digit year is discarded and handled like a missing one, while one or
                    // two digits are expanded with GetYearWithCentury.
                    if (token3.Length == 3)
                        token3 = "";
                    else
                    {
                        if (token3.Length <= 2 && int.TryParse(token3, out var yearNum))
                        {
                            int expandedYear = GetYearWithCentury(yearNum, dateType);
                            token3 = expandedYear.ToString();
                        }
                    }
                }

                // Swap day/month for month-first format
                int customDateFormat = 1;
                try
                {
                    customDateFormat = Controller.Constants.CompSettings.DateFormat;
                }
                catch { }

                string dayToken, monthToken;
                if (customDateFormat == 2)
                {
                    dayToken = token2;
                    monthToken = token1;
                }
                else
                {
                    dayToken = token1;
                    monthToken = token2;
                }

                // A default date on or before the zero date is replaced by today, which then
                // supplies any missing day or month.
                DateTime defaultParse = defaultDate > GetZeroDate() ? defaultDate : DateTime.Today;

                int day = 0;
                if (String.IsNullOrEmpty(dayToken) || !int.TryParse(dayToken, out day))
                    day = defaultParse.Day;

                int month = 0;
                if (String.IsNullOrEmpty(monthToken) || !int.TryParse(monthToken, out month))
                    month = defaultParse.Month;

                int year = 0;
                if (String.IsNullOrEmpty(token3) || !int.TryParse(token3, out year))
                {
                    // Use Financial Year from Company Settings if available
                    DateTime finYear = DateTime.MinValue;
                    try
                    {
                        finYear = Controller.Constants.CompSettings.CurFY;
                    }
                    catch { }

                    // Without a year, the date is placed in the current financial year. Months
                    // before its starting month fall in the following calendar year. For example,
                    // if the year starts in month 4 of year Y, "15/2" becomes year Y+1.
                    if (finYear > GetZeroDate())
                    {
                        year = finYear.Year;
                        int fyStartMonth = finYear.Month;
                        if (month < fyStartMonth) year++;
                    }
                    else
                    {
                        year = defaultParse.Year;
                    }
                }

                // Out-of-range months and days return DateTime.MinValue instead of letting the
                // constructor throw; for example, "31/4" fails here.
                if (month < 1 || month > 12) return DateTime.MinValue;
                int daysInMonthYear = DateTime.DaysInMonth(year, month);
                if (day < 1 || day > daysInMonthYear) return DateTime.MinValue;

                return new DateTime(year, month, day);
            }
            catch
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Converts a 2-digit year to full year using century offset.
        /// </summary>
        private static int GetYearWithCentury(int year, int dateType)
        {
            if (year < 100)
            {
                if (dateType == 2)
                {
                    // If year >= 36, treat as 2000s, else 2100s
                    return (year < 36) ? (2100 + year) : (2000 + year);
                }
                else
                {
                    // If year >= 80, treat as 1900s, else 2000s
                    return (year >= 80) ? (1900 + year) : (2000 + year);
                }
            }
            return year;
        }

        /// <summary>
        /// Returns the default zero date (1900-01-01).
        /// </summary>
        private static DateTime GetZeroDate()
        {
            return new DateTime(1900, 1, 1);
        }

        /// <summary>
        /// Checks and returns a DateTime for month/year based on input text.
        /// </summary>
        private static DateTime CheckDateInMonthYear(string text, DateTime defaultDate, int monthDateType)
        {
            try
            {
                if (String.IsNullOrWhiteSpace(text))
                    return DateTime.MinValue;

                string token1 = "", token2 = "", token3 = "";
                int tokenIndex = 1;

                // Unlike CheckDate, letters are kept in tokens and every other character advances
                // the token index without limit, so a fourth token is ignored.
                foreach (char c in text)
                {
                    if (Char.IsLetterOrDigit(c))
                    {
                        if (tokenIndex == 1) token1 += c.ToString();
                        else if (tokenIndex == 2) token2 += c.ToString();
                        else if (tokenIndex == 3) token3 += c.ToString();
                    }
                    else
                        tokenIndex++;
                }

                string month = "", year = "";

                // With three tokens, the first one is dropped and the second and third are read as
                // month and year. With two, they are month then year. With one, it is the month
                // only. Other patterns fall back to defaults for both.
                if (token1 != "" && token2 != "" && token3 != "")
                {
                    month = token2;
                    year = token3;
                }
                else if (token1 != "" && token2 != "" && token3 == "")
                {
                    year = token2;
                    month = token1;
                }
                else if (token1 != "" && token2 == "" && token3 == "")
                    month = token1;

                int monthVal;
                if (String.IsNullOrEmpty(month))
                    monthVal = (defaultDate != DateTime.MinValue) ? defaultDate.Month : DateTime.Now.Month;
                else if (int.TryParse(month, out monthVal))
                    monthVal = int.Parse(month);
                else
                {
                    // Three letters are looked up as a short name, and any other length as a
                    // prefix of a full name. Unknown names give 0, which fails the range check
                    // below.
                    if (month.Length == 3)
                        monthVal = ShortMonthName2Num(month);
                    else
                        monthVal = GetMonthNumFromMonthStr(month);
                }

                int yearVal;
                if (String.IsNullOrEmpty(year) || year.Length == 3)
                    yearVal = (defaultDate != DateTime.MinValue) ? defaultDate.Year : DateTime.Now.Year;
                else if (year.Length <= 2)
                {
                    // Here a non-numeric year makes int.Parse throw, and the catch returns
                    // DateTime.MinValue. Two-digit years below 80 go to the 2000s and the rest to
                    // the 1900s, regardless of dateType.
                    yearVal = int.Parse(year);
                    if (yearVal < 100)
                        yearVal = yearVal < 80 ? yearVal + 2000 : yearVal + 1900;
                }
                else
                    yearVal = int.Parse(year);

                if (monthVal > 0 && monthVal <= 12 && yearVal > 0)
                {
                    // For example, "Mar-45" gives month 3 of 2045: monthDateType 1 returns day 31,
                    // the last day of the month, and any other value returns day 1.
                    if (monthDateType == 1)
                        return new DateTime(yearVal, monthVal, DateTime.DaysInMonth(yearVal, monthVal));
                    else
                        return new DateTime(yearVal, monthVal, 1);
                }
            }
            catch { }

            return DateTime.MinValue;
        }

        /// <summary>
        /// Converts a short month name (e.g., "JAN") to its numeric value.
        /// </summary>
        private static int ShortMonthName2Num(string monthStr)
        {
            // Matching ignores case; any string that is not one of the twelve abbreviations
            // returns 0.
            switch (monthStr.ToUpper())
            {
                case "JAN": return 1;
                case "FEB": return 2;
                case "MAR": return 3;
                case "APR": return 4;
                case "MAY": return 5;
                case "JUN": return 6;
                case "JUL": return 7;
                case "AUG": return 8;
                case "SEP": return 9;
                case "OCT": return 10;
                case "NOV": return 11;
                case "DEC": return 12;
                default: return 0;
            }
        }

        /// <summary>
        /// Converts a full month name (e.g., "JANUARY") to its numeric value.
        /// </summary>
        private static int GetMonthNumFromMonthStr(string monthStr)
        {
            string monthUpper = monthStr.ToUpper();
            string[] months = { "JANUARY", "FEBRUARY", "MARCH", "APRIL", "MAY", "JUNE",
                               "JULY", "AUGUST", "SEPTEMBER", "OCTOBER", "NOVEMBER", "DECEMBER" };

            for (int i = 0; i < months.Length; i++)
            {
                // Returns the first full name that starts with the text, in calendar order; for
                // example, "MA" gives 3 (March) rather than 5, and "JU" gives 6.
                if (monthUpper.Length <= months[i].Length &&
                    months[i].Substring(0, monthUpper.Length) == monthUpper)
                {
                    return i + 1;
                }
            }

            return 0;
        }

        /// <summary>
        /// Parses a string and returns a DateTime if it matches the time format; otherwise, returns DateTime.MinValue.
        /// </summary>
        private static DateTime CheckTime(string text, DateTime defaultTime)
        {
            DateTime result;
            // Parsing follows the current culture. Text holding only a time takes today's date,
            // and failure returns DateTime.MinValue; defaultTime does not affect the result.
            if (DateTime.TryParse(text, out result))
                return result;

            return DateTime.MinValue;
        }

        #endregion
    }
}
