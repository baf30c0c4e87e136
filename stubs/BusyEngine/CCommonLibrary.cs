// Stand-in for the legacy accounting engine's CCommonLibrary object (ProgID BM2L.CCommonLibrary), a host program that is not
// rebuilt here. It carries only the members the program calls, late-bound through BusyObj.cl. It keeps no
// accounting data: each call gives back an empty or default result (no rows, false, zero, null), a
// licence/expiry question answers "expired", and nothing is computed except plain date handling (the Nepali-date check of a
// financial year's beginning passes a Gregorian date) and the string helpers of the master browse
// list (padding, SQL quoting, number formatting, Mid-replacement, collection lookup); the user's voucher rights and the
// names of the conversion factor types are the program's (ProgramData).
using System;
using System.Runtime.InteropServices;

namespace BusyEngine.BM2L
{
    [ComVisible(true)]
    [ProgId("BM2L.CCommonLibrary")]
    public class CCommonLibrary
    {
        /// <summary>Builds a Gregorian date (calendar type 0) from its day, month and year.</summary>
        public DateTime Convert2Date(object day, object month, object year, object calType) { return new DateTime(Convert.ToInt32(year), Convert.ToInt32(month), Convert.ToInt32(day)); }
        /// <summary>Formats a date as day-month-year; the second argument asks for the long month name.</summary>
        public string FormatDate(object date, object longFormat) { return Convert.ToDateTime(date).ToString(Convert.ToBoolean(longFormat) ? "dd-MMM-yyyy" : "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture); }
        public bool CheckCLNetSecurityFile { get { return false; } }
        /// <summary>
        /// Whether the financial year beginning on the date (an OLE date) passes the Nepali-date check: a Gregorian calendar's
        /// date has nothing to check; Nepali dates (calendar type 2) are the engine's, which is not here, and are refused.
        /// </summary>
        public bool CheckNepaliDateAsBegFY(object begDate, object calType, ref string msg)
        {
            if (Convert.ToInt32(calType) != 2) return true;
            msg = "Nepali dates need the accounting engine, which is not available.";
            return false;
        }
        public string ComputerName { get { return Environment.MachineName; } }
        /// <summary>The name of a conversion factor type by its number, as the program's Excel import names them.</summary>
        public string ConversionTypeNum2Str(object conType) { return ProgramData.ConversionTypeName?.Invoke(Convert.ToInt32(conType)) ?? ""; }
        public DateTime ConvertDateRoman2Nepali(object p1, object p2, object p3 = null) { return DateTime.MinValue; }
        public string DateQryStr(object p1) { return null; }
        public string DateStr(object p1) { return null; }
        public object FlushCol(ref object p1) { return null; }
        /// <summary>The financial year that starts on the 1st of the month of the year and ends the day before a year later (Gregorian calendar).</summary>
        public object GetStartDateEndDateFromYearMonth(object year, object month, ref DateTime startDate, ref DateTime endDate, object calType)
        {
            startDate = new DateTime(Convert.ToInt32(year), Convert.ToInt32(month), 1);
            endDate = startDate.AddYears(1).AddDays(-1);
            return null;
        }
        /// <summary>Whether the user may list vouchers of the type, from the rights the program keeps for him.</summary>
        public bool UserHaveAccess2Voucher(object vchType) { return UserHaveAccess2VoucherAction(vchType, 0); }
        /// <summary>Whether the user may do the action (1 add, 2 modify, 3 delete) on vouchers of the type.</summary>
        public bool UserHaveAccess2VoucherAction(object vchType, object action)
        {
            return ProgramData.VoucherRight != null && ProgramData.VoucherRight(Convert.ToInt32(vchType), Convert.ToInt32(action));
        }
        // String helpers of the master browse list (004 CBrHelp1).
        public string PadLeft(object text, object length) { return Convert.ToString(text).PadLeft(Convert.ToInt32(length)); }
        public string PadRight(object text, object length) { return Convert.ToString(text).PadRight(Convert.ToInt32(length)); }
        /// <summary>Compares two strings ignoring case: 0 when equal, as string.Compare.</summary>
        public int CompareStr(object a, object b) { return string.Compare(Convert.ToString(a), Convert.ToString(b), StringComparison.OrdinalIgnoreCase); }
        /// <summary>A string as a quoted SQL literal (single quotes doubled).</summary>
        public string MakeQueryStr(object text) { return "'" + Convert.ToString(text).Replace("'", "''") + "'"; }
        /// <summary>The last line of a browse list.</summary>
        public string GetEndOfListStr() { return "End of List"; }
        /// <summary>The number with the given decimals (the width is the caller's padding).</summary>
        public string FormatNum(object number, object width, object decimals, object missing = null, object WithComma = null)
        {
            return Convert.ToDouble(number).ToString("F" + Convert.ToInt32(decimals), System.Globalization.CultureInfo.InvariantCulture);
        }
        /// <summary>The amount without sign, with the given decimals, followed by Dr (not below zero) or Cr.</summary>
        public string FormatNumWithDC(object number, object width, object decimals, object p4 = null, object p5 = null, object p6 = null)
        {
            double n = Convert.ToDouble(number);
            return FormatNum(Math.Abs(n), width, decimals) + (n < 0 ? " Cr" : " Dr");
        }
        /// <summary>Mid-statement replacement: the text from the 1-based start, length characters long, is replaced by the new text.</summary>
        public string ReplaceMid(object text, object start, object length, object replacement)
        {
            string s = Convert.ToString(text);
            int from = Math.Max(Convert.ToInt32(start) - 1, 0);
            int len = Math.Max(Convert.ToInt32(length), 0);
            if (s.Length < from + len) s = s.PadRight(from + len);
            string r = Convert.ToString(replacement);
            r = r.Length > len ? r.Substring(0, len) : r.PadRight(len);
            return s.Substring(0, from) + r + s.Substring(from + len);
        }
        /// <summary>Whether the collection holds the item (compared as text).</summary>
        public bool CheckItemInColIfExists(object collection, object item, object flag, ref string err)
        {
            var items = collection as System.Collections.IEnumerable;
            if (items == null) return false;
            string key = Convert.ToString(item);
            foreach (object o in items)
                if (Convert.ToString(o) == key) return true;
            return false;
        }
    }
}
