using System;
using Controller.Constants;

namespace Controller.Helpers
{
    public static partial class VchHelper
    {
        /// <summary>
        /// The financial year (its starting calendar year) a date falls in: the year begins in the
        /// month of CompSettings.BegDate, as FreezingService.ValidDateInCurFY counts it. With an
        /// April start, 10-02-2024 gives 2023 and 10-05-2024 gives 2024.
        /// </summary>
        public static int getFyFromDate(DateTime date)
        {
            CommonFnc.GetDayMonthYear(out int bDay, out int bMonth, out int bYear, CompSettings.BegDate, CompSettings.DateType);
            CommonFnc.GetDayMonthYear(out int dDay, out int dMonth, out int dYear, date, CompSettings.DateType);
            return dMonth >= bMonth ? dYear : dYear - 1;
        }
    }
}
