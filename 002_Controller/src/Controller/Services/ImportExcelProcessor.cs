using System;
using System.Collections.Generic;

namespace Controller.Services
{
    public partial class ImportExcelProcessor
    {
        /// <summary>One picked master field and the sheet column (1-based) it is read from.</summary>
        public class Mapping
        {
            public string FieldName { get; set; }
            public int ExcelColumn { get; set; }
        }

        /// <summary>Options of a master import run besides the mapped columns.</summary>
        public class ImportOptions
        {
            /// <summary>Keep the master series group of masters that already exist.</summary>
            public bool RetainMSGCode { get; set; }
            public bool OverwriteAccCategory { get; set; }
            public bool OverwriteItemCategory { get; set; }
            /// <summary>Date the imported item prices apply from (DateTime.MinValue: not date-wise).</summary>
            public DateTime DateWisePricingDate { get; set; }
            /// <summary>Date the imported HSN codes apply from (DateTime.MinValue: not date-wise).</summary>
            public DateTime DateWiseHSNDate { get; set; }
            public bool SaveHSNOnDate { get; set; }
            /// <summary>The field existing masters are matched on (e.g. name or alias).</summary>
            public string KeyField { get; set; }
            /// <summary>Polled between rows; false stops the run (the user aborted).</summary>
            public Func<bool> IsProcessing { get; set; }
            public Action<string> OnStatus { get; set; }
            /// <summary>(message, percent done).</summary>
            public Action<string, int> OnProgress { get; set; }
        }

        /// <summary>Counts of a master import run and its error log.</summary>
        public class ImportResult
        {
            public int Processed { get; set; }
            public int Succeeded { get; set; }
            public int Failed { get; set; }
            public bool HasErrors => Failed > 0;
            /// <summary>The log of the rows that failed; null when none was written.</summary>
            public string ErrorLogPath { get; set; }
        }

        /// <summary>Sheet column number of a column name (A = 1, Z = 26, AA = 27); 0 when it is not a column name.</summary>
        public static int ExcelColumnNameToNumber(string columnName)
        {
            string name = (columnName ?? "").Trim().ToUpperInvariant();
            if (name.Length == 0 || name.Length > 3) return 0;
            int number = 0;
            foreach (char c in name)
            {
                if (c < 'A' || c > 'Z') return 0;
                number = number * 26 + (c - 'A' + 1);
            }
            return number;
        }
    }
}
