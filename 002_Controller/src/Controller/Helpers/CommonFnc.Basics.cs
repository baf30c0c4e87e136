using System;
using System.Globalization;
using System.IO;
using System.Text;
using Controller.BusyObjects;
using Controller.Constants;

namespace Controller.Helpers
{
    /// <summary>
    /// Text, number and date rules shared by the screens and services.
    /// </summary>
    public static partial class CommonFnc
    {
        /// <summary>
        /// Values closer to zero (or to each other) than this count as zero (or equal).
        /// </summary>
        private const double ZERO_TOLERANCE = 0.0001;

        /// <summary>
        /// 1 Jan 1900 stands for an empty date; any date on or before it is empty.
        /// </summary>
        private static readonly DateTime ZeroDate = new DateTime(1900, 1, 1);

        private static readonly string[] FullMonthNames =
        {
            "January", "February", "March", "April", "May", "June",
            "July", "August", "September", "October", "November", "December"
        };

        // ---------------------------------------------------------------- text

        /// <summary>
        /// Null, empty or only spaces.
        /// </summary>
        public static bool BlankStr(this string str)
        {
            return string.IsNullOrEmpty(str?.Trim());
        }

        public static bool blankStr(string str) => BlankStr(str);

        /// <summary>
        /// Compares trimmed texts (null as empty); without caseSensitive the case is ignored.
        /// Returns -1, 0 or 1.
        /// </summary>
        public static int CompareStr(string str1, string str2, bool caseSensitive = false)
        {
            string s1 = (str1 ?? string.Empty).Trim();
            string s2 = (str2 ?? string.Empty).Trim();
            if (!caseSensitive)
            {
                s1 = s1.ToUpper();
                s2 = s2.ToUpper();
            }
            if (s1 == s2) return 0;
            return string.Compare(s1, s2) < 0 ? -1 : 1;
        }

        public static int compareStr(string str1, string str2, bool caseSensitive = false) => CompareStr(str1, str2, caseSensitive);

        /// <summary>
        /// Pads (or cuts) text to exactly len characters.
        /// </summary>
        public static string PadRight(string str, int len)
        {
            string s = str ?? string.Empty;
            return s.Length >= len ? s.Substring(0, len) : s.PadRight(len);
        }

        public static bool IsAlphabetic(string str)
        {
            if (string.IsNullOrEmpty(str)) return false;
            foreach (char c in str)
                if (!char.IsLetter(c)) return false;
            return true;
        }

        public static bool IsAlphaNumeric(string str)
        {
            if (string.IsNullOrEmpty(str)) return false;
            foreach (char c in str)
                if (!char.IsLetterOrDigit(c)) return false;
            return true;
        }

        // ---------------------------------------------------------------- numbers

        public static bool IfZero(this double num)
        {
            return Math.Abs(num) < ZERO_TOLERANCE;
        }

        public static bool ifZero(double num) => IfZero(num);

        public static bool IfNotZero(double num) => !IfZero(num);

        public static bool ifNotZero(double num) => !IfZero(num);

        public static bool EqualNums(this double num1, double num2)
        {
            return IfZero(num1 - num2);
        }

        public static bool equalNums(double num1, double num2) => EqualNums(num1, num2);

        /// <summary>
        /// num1 / num2, or 0 when num2 is zero; rounded to decimals places unless decimals is
        /// negative.
        /// </summary>
        public static double DivideNum(double num1, double num2, int decimals = -1)
        {
            if (IfZero(num2)) return 0;
            double result = num1 / num2;
            return decimals >= 0 ? Math.Round(result, decimals) : result;
        }

        public static double divideNum(double num1, double num2, int decimals = -1) => DivideNum(num1, num2, decimals);

        /// <summary>
        /// The number in a text (thousands separators allowed); 0 when the text holds none.
        /// </summary>
        public static double Text2Dbl(string text)
        {
            if (BlankStr(text)) return 0;
            string s = text.Trim().Replace(",", "");
            double result;
            return double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        public static double text2Dbl(string text) => Text2Dbl(text);

        /// <summary>
        /// The whole number in a text, a decimal part dropped; 0 when the text holds none.
        /// </summary>
        public static int Text2Int(string text)
        {
            double d = Text2Dbl(text);
            if (d > int.MaxValue || d < int.MinValue) return 0;
            return (int)Math.Truncate(d);
        }

        public static int text2Int(string text) => Text2Int(text);

        public static int convertStringToInt(string text) => Text2Int(text);

        public static long text2Long(string text)
        {
            double d = Text2Dbl(text);
            if (d > long.MaxValue || d < long.MinValue) return 0;
            return (long)Math.Truncate(d);
        }

        /// <summary>
        /// Always the negative of the magnitude.
        /// </summary>
        public static double forceNegative(double num) => -Math.Abs(num);

        public static double ForceNegative(double num) => forceNegative(num);

        /// <summary>
        /// The number with its sign turned.
        /// </summary>
        public static double negative(double num) => -num;

        /// <summary>
        /// Formats a number with a fixed number of decimals. isCur (currency format) groups the thousands;
        /// blankIfZero gives "" for a zero value. The text is not padded: callers align it
        /// themselves. width is the field width the number must fit; a longer text is kept
        /// whole.
        /// </summary>
        public static string FormatNum(double num, int width, int decimals, bool isCur = false, bool blankIfZero = false)
        {
            if (blankIfZero && IfZero(num)) return string.Empty;
            if (decimals < 0) decimals = 0;
            string format = (isCur ? "#,##0" : "0") + (decimals > 0 ? "." + new string('0', decimals) : string.Empty);
            return Math.Round(num, decimals, MidpointRounding.AwayFromZero).ToString(format, CultureInfo.InvariantCulture);
        }

        public static string formatNum(double num, int width, int decimals, bool isCur = false, bool blankIfZero = false)
            => FormatNum(num, width, decimals, isCur, blankIfZero);

        /// <summary>
        /// The amount's magnitude followed by " Dr" (negative) or " Cr" (positive); zero has no
        /// suffix. forceNegative shows it as a debit; onlyShowAbsAmt leaves the suffix out.
        /// </summary>
        public static string formatAmountWithDC(this double amount, int numWidth, int decimalPrecision, bool forceNegative = false, bool formatInCurrency = true, bool onlyShowAbsAmt = false)
        {
            if (forceNegative) amount = -Math.Abs(amount);
            string text = FormatNum(Math.Abs(amount), numWidth, decimalPrecision, formatInCurrency);
            if (onlyShowAbsAmt || IfZero(amount)) return text;
            return text + (amount < 0 ? " Dr" : " Cr");
        }

        public static string FormatNum(double num, int decimals) => FormatNum(num, 16, decimals);

        public static string formatNum(double num, int decimals) => FormatNum(num, 16, decimals);

        public static int generateRandom4DigitNumber()
        {
            lock (Gate)
            {
                return random.Next(1000, 10000);
            }
        }

        private static readonly Random random = new Random();

        // ---------------------------------------------------------------- dates

        public static bool ifZeroDate(this DateTime date) => date <= ZeroDate;

        /// <summary>
        /// The date as day, month and four-digit year in the company's order (DateFormat 2 puts
        /// the month first) and separator (default "/"). putLeadingZeros writes 05 for 5. An
        /// empty date gives ten spaces.
        /// </summary>
        public static string formatDate(this DateTime date, bool putLeadingZeros = true)
        {
            if (ifZeroDate(date)) return "          ";
            string sep = CompSettings.DateSeperator ?? "/";
            string day = putLeadingZeros ? date.Day.ToString("00") : date.Day.ToString();
            string month = putLeadingZeros ? date.Month.ToString("00") : date.Month.ToString();
            string year = date.Year.ToString("0000");
            return CompSettings.DateFormat == 2 ? month + sep + day + sep + year : day + sep + month + sep + year;
        }

        /// <summary>
        /// The calendar month (1..12) of the finMonth-th month of the year that starts on fyStart.
        /// </summary>
        public static int Fin2ActualMonth(int finMonth, DateTime fyStart, int dateType = 0)
        {
            return ((fyStart.Month - 1 + finMonth - 1) % 12 + 12) % 12 + 1;
        }

        /// <summary>
        /// The position (1..12) of a calendar month in the year that starts on fyStart.
        /// </summary>
        public static int Actual2FinMonth(int actualMonth, DateTime fyStart, int dateType = 0)
        {
            return ((actualMonth - fyStart.Month) % 12 + 12) % 12 + 1;
        }

        /// <summary>
        /// First and last day of the finMonth-th month of the year starting on fyStart.
        /// </summary>
        public static void GetFinMonthStartDateEndDate(int finMonth, DateTime fyStart, out DateTime startDate, out DateTime endDate)
        {
            DateTime first = new DateTime(fyStart.Year, fyStart.Month, 1).AddMonths(finMonth - 1);
            startDate = first;
            endDate = first.AddMonths(1).AddDays(-1);
        }

        /// <summary>
        /// First and last day of quarter 1..4 of the year starting on fyStart.
        /// </summary>
        public static void GetQuarterStartDateEndDate(int quarter, DateTime fyStart, out DateTime startDate, out DateTime endDate)
        {
            DateTime first = new DateTime(fyStart.Year, fyStart.Month, 1).AddMonths((quarter - 1) * 3);
            startDate = first;
            endDate = first.AddMonths(3).AddDays(-1);
        }

        /// <summary>
        /// First and last day of a calendar month of a given year.
        /// </summary>
        public static void GetActualMonthStartDateEndDate(int month, int year, out DateTime startDate, out DateTime endDate)
        {
            startDate = new DateTime(year, month, 1);
            endDate = startDate.AddMonths(1).AddDays(-1);
        }

        /// <summary>
        /// First day of the finMonth-th month of the current financial year.
        /// </summary>
        public static DateTime GetMonthStartDate(int finMonth)
        {
            GetFinMonthStartDateEndDate(finMonth, CompSettings.CurFY, out DateTime start, out DateTime end);
            return start;
        }

        /// <summary>
        /// Last day of the finMonth-th month of the current financial year.
        /// </summary>
        public static DateTime GetMonthLastDate(int finMonth)
        {
            GetFinMonthStartDateEndDate(finMonth, CompSettings.CurFY, out DateTime start, out DateTime end);
            return end;
        }

        public static DateTime getFinancialYearStartDate() => CompSettings.CurFY;

        public static DateTime getFinancialYearEndDate() => CompSettings.CurFY.AddYears(1).AddDays(-1);

        public static DateTime GetYearLastDate() => getFinancialYearEndDate();

        /// <summary>
        /// Splits a date into day, month and year (Gregorian).
        /// </summary>
        public static void GetDayMonthYear(out int day, out int month, out int year, DateTime date, int dateType = 0)
        {
            day = date.Day;
            month = date.Month;
            year = date.Year;
        }

        /// <summary>
        /// Splits an OLE Automation date into day, month and year (Gregorian).
        /// </summary>
        public static void GetDayMonthYear(ref int day, ref int month, ref int year, double oaDate, int dateType = 0)
        {
            GetDayMonthYear(out day, out month, out year, DateTime.FromOADate(oaDate), dateType);
        }

        /// <summary>
        /// A date from its parts: Gregorian for date type 0, otherwise through the accounting
        /// engine's calendar conversion.
        /// </summary>
        public static DateTime Convert2Date(int day, int month, int year, int dateType = 0)
        {
            if (dateType == 0) return new DateTime(year, month, day);
            return (DateTime)Controller.BusyObjects.BusyObj.cl.Convert2Date((short)day, (short)month, (short)year, (short)dateType);
        }

        /// <summary>
        /// Name of a calendar month (1 = January); "" outside 1..12.
        /// </summary>
        public static string GetFullMonthStr(int month)
        {
            return month >= 1 && month <= 12 ? FullMonthNames[month - 1] : string.Empty;
        }

        /// <summary>
        /// Calendar month number of a full or three-letter month name, ignoring case; 0 when the
        /// name is not a month.
        /// </summary>
        public static int fullMonthStr2No(string monthName)
        {
            string s = (monthName ?? string.Empty).Trim();
            if (s.Length < 3) return 0;
            for (int i = 0; i < 12; i++)
            {
                if (string.Equals(FullMonthNames[i], s, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(FullMonthNames[i].Substring(0, 3), s, StringComparison.OrdinalIgnoreCase))
                    return i + 1;
            }
            return 0;
        }

        // ---------------------------------------------------------------- files and logging

        /// <summary>
        /// Appends an error record (time, method path, message, transaction type, user, number and
        /// the exception) to ErrorLog.txt in the program's folder. Logging never throws.
        /// </summary>
        public static void logErrorToFile(string currentMethodPath, string Msgpath = "", Exception ex = null, string transType = "", string createdBy = "", int num1 = 0)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
                sb.Append(" | ").Append(currentMethodPath);
                if (!BlankStr(Msgpath)) sb.Append(" | ").Append(Msgpath);
                if (!BlankStr(transType)) sb.Append(" | ").Append(transType);
                if (!BlankStr(createdBy)) sb.Append(" | by ").Append(createdBy);
                if (num1 != 0) sb.Append(" | ").Append(num1);
                if (ex != null) sb.AppendLine().Append(ex);
                sb.AppendLine();
                lock (Gate)
                {
                    File.AppendAllText(errorLogPath(), sb.ToString());
                }
            }
            catch
            {
            }
        }

        public static string errorLogPath()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ErrorLog.txt");
        }

        public static bool doesDirectoryExists(string path) => !BlankStr(path) && Directory.Exists(path);

        public static void ensureDirectoryExists(string path)
        {
            if (!doesDirectoryExists(path)) Directory.CreateDirectory(path);
        }

        /// <summary>
        /// The legacy engine's install folder.
        /// </summary>
        public static string detectBusyPath() => BusyObj.detectBusyPath();
    }
}
