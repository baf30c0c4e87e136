using System;
using System.Collections;
using System.Reflection;
using Controller.Constants;
using Controller.DTOs;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>
        /// Readies report options for use: every list option that is still null gets an empty
        /// list, so callers can add to them without checks, and with setFYDates the report
        /// period becomes the current financial year.
        /// </summary>
        public static void initRepOptFields(RepOptionsDTO repOpt, bool setFYDates = true)
        {
            if (repOpt == null) return;
            foreach (PropertyInfo p in typeof(RepOptionsDTO).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!p.CanRead || !p.CanWrite || p.GetIndexParameters().Length > 0) continue;
                Type t = p.PropertyType;
                if (t.IsGenericType && typeof(IList).IsAssignableFrom(t) && p.GetValue(repOpt) == null)
                    p.SetValue(repOpt, Activator.CreateInstance(t));
            }
            if (setFYDates)
            {
                repOpt.StartDate = getFinancialYearStartDate();
                repOpt.EndDate = getFinancialYearEndDate();
            }
        }
    }
}
