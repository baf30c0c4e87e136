using System;
using System.Globalization;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        // Batch warnings (CompSettings.TreatExpiredBatch / TreatNegativeStock / TreatDuplicateBatches):
        // 1 allows, 2 asks and lets a Yes continue, 3 blocks (frmStockJournalVch reads them so); the
        // names are the choices of the batch options page.
        private static readonly string[] BatchAdjustmentNames = { "", "Allow", "Allow with Warning", "Don't Allow" };

        public static string expiredBatchAdjustmentCode2Name(int code) =>
            code >= 1 && code < BatchAdjustmentNames.Length ? BatchAdjustmentNames[code] : BatchAdjustmentNames[1];

        /// <summary>Code of a batch warning choice; unknown names save as 1 (Allow).</summary>
        public static int expiredBatchAdjustmentName2Code(string name)
        {
            int i = Array.FindIndex(BatchAdjustmentNames, n => n.Length > 0 && string.Equals(n, name?.Trim(), StringComparison.OrdinalIgnoreCase));
            return i < 1 ? 1 : i;
        }

        /// <summary>
        /// A date as month and year ("MMM-yyyy", e.g. "Jan-2026"): the batch month-wise date format,
        /// which the batch screens parse back with "MMM-yyyy".
        /// </summary>
        public static string convertDate2MonthYear(DateTime date) =>
            date.ToString("MMM-yyyy", CultureInfo.InvariantCulture);
    }
}
