using System;
using System.Collections.Generic;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>
        /// Blank rows may stand only at the end of a grid: false, with the (0-based) index of the
        /// first blank row, when a blank row is followed by a filled one.
        /// </summary>
        public static bool ValidateNoBlankRowsInBetween<T>(IList<T> rows, Func<T, bool> isBlank, out int blankRowIndex)
        {
            blankRowIndex = -1;
            int firstBlank = -1;
            for (int i = 0; i < rows.Count; i++)
            {
                if (isBlank(rows[i]))
                {
                    if (firstBlank < 0) firstBlank = i;
                }
                else if (firstBlank >= 0)
                {
                    blankRowIndex = firstBlank;
                    return false;
                }
            }
            return true;
        }
    }
}
