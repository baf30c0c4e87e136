// Stand-in for the legacy accounting engine's CCommonLibrary object (ProgID BM2L.CCommonLibrary), a host program that is not
// rebuilt here. It carries only the members the program calls, late-bound through BusyObj.cl. It keeps no
// accounting data: each call gives back an empty or default result (no rows, false, zero, null), a
// licence/expiry question answers "expired", and nothing is computed except plain date handling.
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
        public bool CheckNepaliDateAsBegFY(object p1, object p2, ref string p3) { return false; }
        public string ComputerName { get { return Environment.MachineName; } }
        public string ConversionTypeNum2Str(object p1) { return null; }
        public DateTime ConvertDateRoman2Nepali(object p1, object p2, object p3 = null) { return DateTime.MinValue; }
        public string DateQryStr(object p1) { return null; }
        public string DateStr(object p1) { return null; }
        public object FlushCol(ref object p1) { return null; }
        public object GetStartDateEndDateFromYearMonth(object p1, object p2, ref DateTime p3, ref DateTime p4, object p5) { return null; }
        public bool UserHaveAccess2Voucher(object p1) { return false; }
        public bool UserHaveAccess2VoucherAction(object p1, object p2) { return false; }
    }
}
