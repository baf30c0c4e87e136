/*
 * Declares the control's bindable properties, most with change callbacks, and holds its shared
 * static helpers and list handlers. The helpers turn month/year text into a first-of-month or
 * last-of-month date and back, and take 1-based substrings. The mouse-wheel handler moves the list
 * box selection one item at a time. At either end of the list, when m_BoxType is 5, it asks
 * m_Browse for the neighbouring key using the inner text box's text and adds that key to the list.
 * ResetFilterCache empties m_ListCol.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;

namespace Presentation.Controls
{
    /// <summary>
    /// Interaction logic for QuaraNex.xaml
    /// </summary>
    public partial class QuaraNex : UserControl
    {
        // Dependency properties
        public static readonly DependencyProperty LeftIconSourceProperty =
            DependencyProperty.Register("LeftIconSource", typeof(ImageSource), typeof(QuaraNex));

        public static readonly DependencyProperty RightIconSourceProperty =
            DependencyProperty.Register("RightIconSource", typeof(ImageSource), typeof(QuaraNex));

        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register("Caption", typeof(string), typeof(QuaraNex));

        /// <summary>
        /// Hint and Text default to string.Empty, so reading them before any assignment gives an
        /// empty string rather than null.
        /// </summary>
        public static readonly DependencyProperty HintProperty =
            DependencyProperty.Register("Hint", typeof(string), typeof(QuaraNex), new PropertyMetadata(string.Empty, OnHintChanged));

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(QuaraNex), new PropertyMetadata(string.Empty, OnTextChanged));

        public static readonly DependencyProperty MaxCharProperty =
            DependencyProperty.Register("MaxChar", typeof(int), typeof(QuaraNex), new PropertyMetadata(0, OnMaxCharChanged));

        public static readonly DependencyProperty BoxTypeProperty =
            DependencyProperty.Register("BoxType", typeof(int), typeof(QuaraNex), new PropertyMetadata(0, OnBoxTypeChanged));

        public static readonly DependencyProperty PasswordCharProperty =
            DependencyProperty.Register("PasswordChar", typeof(char), typeof(QuaraNex), new PropertyMetadata('\0', OnPasswordCharChanged));

        public static readonly DependencyProperty IsPasswordProperty =
            DependencyProperty.Register("IsPassword", typeof(bool), typeof(QuaraNex), new PropertyMetadata(false, OnIsPasswordChanged));

        public static readonly DependencyProperty BoolValProperty =
            DependencyProperty.Register("BoolVal", typeof(bool), typeof(QuaraNex), new PropertyMetadata(false, OnBoolValChanged));

        public static readonly DependencyProperty DoubleValProperty =
            DependencyProperty.Register("DoubleVal", typeof(double), typeof(QuaraNex), new PropertyMetadata(0.0, OnDoubleValChanged));

        /// <summary>
        /// DateTime.Now is evaluated once, when the static field is initialised, so every instance
        /// gets that same moment as its default DateVal and TimeVal.
        /// </summary>
        public static readonly DependencyProperty DateValProperty =
            DependencyProperty.Register("DateVal", typeof(DateTime), typeof(QuaraNex), new PropertyMetadata(DateTime.Now, OnDateValChanged));

        public static readonly DependencyProperty TimeValProperty =
            DependencyProperty.Register("TimeVal", typeof(DateTime), typeof(QuaraNex), new PropertyMetadata(DateTime.Now, OnTimeValChanged));

        public static readonly DependencyProperty FieldTypeProperty =
            DependencyProperty.Register("FieldType", typeof(int), typeof(QuaraNex), new PropertyMetadata(0, OnFieldTypeChanged));

        /// <summary>
        /// Static, so a single set is shared by every instance of the control in the process.
        /// </summary>
        private static readonly HashSet<QuaraNex> _openListInstances = new HashSet<QuaraNex>();

        /// <summary>
        /// The first segment is read as the month, either as a number or as a month name, and the
        /// second as the year; any further segments are ignored. Example: "Oct-23" with type 1
        /// gives month 10, year 2023 and returns 31 Oct 2023. Blank, unparseable or out-of-range
        /// input returns DateTime.MinValue.
        /// </summary>
        private static DateTime ConvertMonthYear2Date(string monthYear, int monthDateType)//0:1st day-of-month, 1:last day-of-month
        {
            try
            {
                if (string.IsNullOrWhiteSpace(monthYear)) return DateTime.MinValue;

                string monPortion = "";
                string yearPortion = "";
                // t1 is the current segment number. Each non-letter, non-digit character advances
                // it, so repeated separators waste segments: in "10--2023" the year lands in
                // segment 3, yearPortion stays empty and the result is MinValue.
                int t1 = 1;
                foreach (char ch in monthYear)
                {
                    if (Char.IsLetterOrDigit(ch))
                    {
                        if (t1 == 1)
                            monPortion = monPortion + ch;
                        else if (t1 == 2)
                            yearPortion = yearPortion + ch;
                    }
                    else
                        t1 = t1 + 1; //take it as dash or space as segment-splitter
                }

                int monNum = 0;
                if (string.IsNullOrEmpty(monPortion) == false)
                    if (int.TryParse(monPortion, out t1))
                        monNum = t1;
                    else
                        monNum = ShortMonthName2Num(monPortion); //accepts en-us - 31 OCT 2023, 31 OCTOBER 2023

                int yearNum = 0;
                if (string.IsNullOrEmpty(yearPortion) == false)
                {
                    // A year with letters or too many digits makes int.Parse throw, and the catch
                    // below turns that into MinValue.
                    yearNum = int.Parse(yearPortion);
                    // Two-digit years pivot at 80: 00–79 map to 2000–2079, and 80–99 map to
                    // 1980–1999. For example, "85" becomes 1985.
                    if (yearNum < 100)
                        if (yearNum < 80)
                            yearNum = yearNum + 2000;
                        else
                            yearNum = yearNum + 1900;
                }

                // A month outside 1–12 or a zero year falls through to MinValue. A year above 9999
                // makes the DateTime constructor throw, which is also caught.
                if (monNum > 0 && monNum <= 12 && yearNum > 0)
                    if (monthDateType == 1)
                        return new DateTime(yearNum, monNum, DateTime.DaysInMonth(yearNum, monNum));
                    else
                        return new DateTime(yearNum, monNum, 1);

                return DateTime.MinValue;
            }
            catch
            {
                return DateTime.MinValue;
            }
        }
        /// <summary>
        /// MinValue becomes eight spaces as a blank placeholder; any other date becomes, for
        /// example, "Oct/2023", with the month abbreviation taken from the current culture.
        /// </summary>
        private static string ConvertDate2MonthYear(DateTime date)
        {
            if (date == DateTime.MinValue)
                return new string(' ', 8);
            else
                return date.ToString("MMM") + "/" + date.Year.ToString();
        }

        private static string GetEndOfListStr()
        {
            return "---End of List---";
        }
        /// <summary>
        /// Positions are 1-based. A start below 1 is clamped to 1, a start past the end returns "",
        /// and the length is trimmed to what remains. Example: Mid("ABCDE", 4, 5) trims the length
        /// to 2 and returns "DE".
        /// </summary>
        private static string Mid(string str, int start, int length)
        {
            if (start < 1) start = 1;
            if (start > str.Length) return "";
            if (start + length - 1 > str.Length) length = (str.Length - start + 1);
            return str.Substring(start - 1, length);
        }
        /// <summary>
        /// The length is clamped to the string length, so LeftStr("AB", 5) returns "AB".
        /// </summary>
        private static string LeftStr(string str, int length)
        {
            if (length > str.Length) length = str.Length;
            return str.Substring(0, length);
        }

        /// <summary>
        /// Passes the prog ID straight to Controller.BusyObjects.BusyObj.createObject and returns
        /// its result.
        /// </summary>
        private static object CreateObject(string progId)
        {
            return Controller.BusyObjects.BusyObj.createObject(progId);
        }

        /// <summary>
        /// Positive Delta moves the selection up one item and negative Delta moves it down one; a
        /// zero Delta changes nothing.
        /// </summary>
        private void ListBox_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (m_Listbox1.Items.Count == 0) return;

            // With no selection, the first item becomes the anchor for the step that follows.
            if (m_Listbox1.SelectedIndex < 0)
                m_Listbox1.SelectedIndex = 0;

            if (e.Delta > 0)
            {
                if (m_Listbox1.SelectedIndex > 0)
                {
                    m_Listbox1.SelectedIndex -= 1;
                    m_Listbox1.ScrollIntoView(m_Listbox1.SelectedItem);
                }
                else //1st item selected
                {
                    // user is asking for more data at top, try to load more from top
                    if (m_BoxType == 5)
                    {
                        // At the top, the first item's text is the key for fetching the previous
                        // entry. A blank result means nothing is inserted.
                        string nextTopKey = m_Listbox1.Items[0].ToString();

                        string nextTopKeyCd;
                        // With m_ShowAddnInfo set, only the first MASTER_NAME_LEN characters of
                        // the item are passed to m_Browse as the key.
                        if (m_ShowAddnInfo)
                            nextTopKeyCd = m_Browse.GetPrev(nextTopKey.Substring(0, MASTER_NAME_LEN), innerTextBox.Text);
                        else
                            nextTopKeyCd = m_Browse.GetPrev(nextTopKey, innerTextBox.Text);

                        if (!string.IsNullOrWhiteSpace(nextTopKeyCd))
                            m_Listbox1.Items.Insert(0, nextTopKeyCd);
                    }
                }
            }
            else if (e.Delta < 0)
            {
                if (m_Listbox1.SelectedIndex < m_Listbox1.Items.Count - 1)
                {
                    m_Listbox1.SelectedIndex += 1;
                    m_Listbox1.ScrollIntoView(m_Listbox1.SelectedItem);
                }
                else //last item selected
                {
                    // user is asking for more data at bottom, try to load more from bottom
                    if (m_BoxType == 5)
                    {
                        // Mirrors the top case: the last item's text is the key, and a non-blank
                        // result from GetNext is appended.
                        string nextBotKey = m_Listbox1.Items[m_Listbox1.Items.Count - 1].ToString();
                        string nextBotKeyCd;

                        if (m_ShowAddnInfo)
                            nextBotKeyCd = m_Browse.GetNext(nextBotKey.Substring(0, MASTER_NAME_LEN), innerTextBox.Text);
                        else
                            nextBotKeyCd = m_Browse.GetNext(nextBotKey, innerTextBox.Text);

                        if (!string.IsNullOrWhiteSpace(nextBotKeyCd))
                            m_Listbox1.Items.Add(nextBotKeyCd);
                    }
                }
            }

            // Marking the wheel event handled stops it from routing further, so the list's own
            // scrolling does not also move the view.
            e.Handled = true;
        }

        /// <summary>
        /// Clears the cached filtered item source for the active browse list.
        /// Call this when the underlying data source changes significantly.
        /// </summary>
        public void ResetFilterCache()
        {
            m_ListCol.Clear();
        }

        // Helper class to wrap display string and associated data
        private class ListItemWrapper
        {
            public string DisplayString { get; set; }
            public object AssociatedData { get; set; }
            /// <summary>
            /// A null DisplayString yields "", so display and key lookups that call ToString on an
            /// item never get null.
            /// </summary>
            public override string ToString() => DisplayString ?? string.Empty;
        }
    }
}
