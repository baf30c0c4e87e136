using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Data;
using Controller.DTOs;
using Controller.Services;
using Domain.Issues;
using Domain.Masters;
using Domain.Reporting;
using Domain.Services;
using Domain.Utility;
using Heimdall;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Error list for e-way bill and e-invoice records, with nested holders that wrap each item and
    /// its row.
    /// </summary>
    public class CSR_Ewb_Einv_ErrList : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        private List<SRFieldInfoDTO> mFieldList;

        /// <summary>
        /// Wraps a single error item, kept as a plain object so items of any type can be held.
        /// </summary>
        private class ErrorItemHolder
        {
            private readonly object mItem;

            public ErrorItemHolder(object item) { mItem = item; }

            /// <summary>
            /// The error's fields: a string array as it is, anything else as its text.
            /// </summary>
            public string[] Fields { get { return mItem as string[] ?? new[] { Convert.ToString(mItem) }; } }
        }

        /// <summary>
        /// Wraps an error row around a lookup of its named values.
        /// </summary>
        private class ErrorRowHolder
        {
            private readonly ErrorLookup mLookup;

            public ErrorRowHolder(ErrorLookup lookup) { mLookup = lookup; }

            /// <summary>
            /// Copies the error's values into the row's columns of the same names (a missing voucher code stays empty).
            /// </summary>
            public void Fill(DataRow row)
            {
                foreach (DataColumn c in row.Table.Columns)
                {
                    object v = mLookup[c.ColumnName];
                    row[c] = c.DataType != typeof(string) && "".Equals(v) ? DBNull.Value : v;
                }
            }
        }

        /// <summary>
        /// Maps a field name to its value for a single error row.
        /// </summary>
        private class ErrorLookup
        {
            private readonly Dictionary<string, object> mValues;

            public ErrorLookup(string[] names, string[] values)
            {
                mValues = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                for (int i = 0; i < names.Length; i++)
                    mValues[names[i]] = values != null && i < values.Length && values[i] != null ? values[i].Trim() : "";
            }

            public object this[string name] { get { object v; return mValues.TryGetValue(name, out v) ? v : ""; } }
        }

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { mRepOptions = p_RepOpt; mFieldList = null; }
        public bool generateReport() { return mRepOptions != null; }
        /// <summary>
        /// An error row holds, in order: voucher date, voucher no., party, the error message and
        /// the error code; the same fields come as C1 to C5 in a recordset.
        /// </summary>
        static readonly string[] SRC = { "C1", "C2", "C3", "C4", "C5" };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return mFieldList ?? (mFieldList = SR.Layout("Vch. Date", "Vch. No.", "Party", "Error", "Error Code"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            return SR.Row(SR.Values(recordset, getFieldsInfo(), SRC));
        }

        /// <summary>
        /// An empty table with one text column per report field, named as the fields are, then the
        /// hidden series and voucher code of the row (error fields 6 and 7), which the grid opens
        /// and rechecks the voucher by.
        /// </summary>
        public static DataTable CreateErrorDataTable()
        {
            DataTable dt = new DataTable("EwbEinvErrors");
            foreach (SRFieldInfoDTO f in new CSR_Ewb_Einv_ErrList().getFieldsInfo())
                dt.Columns.Add(f.Name, typeof(string));
            dt.Columns.Add("_Series", typeof(string));
            dt.Columns.Add("_VchCode", typeof(long));
            return dt;
        }

        /// <summary>
        /// Adds one row per error; the error's fields fill the columns in order.
        /// </summary>
        public static void AddErrorRowsToTable(DataTable dt, List<string[]> errorList)
        {
            if (dt == null || errorList == null) return;
            string[] names = new string[dt.Columns.Count];
            for (int i = 0; i < names.Length; i++) names[i] = dt.Columns[i].ColumnName;
            foreach (string[] err in errorList)
            {
                DataRow row = dt.NewRow();
                new ErrorRowHolder(new ErrorLookup(names, new ErrorItemHolder(err).Fields)).Fill(row);
                dt.Rows.Add(row);
            }
        }

        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        public static List<ReportColumnInfo> GetReportColumns()
        {
            return new CSR_Ewb_Einv_ErrList().getColumns();
        }
    } // end public class CSR_Ewb_Einv_ErrList 
} // end namespace Controller.Reports.ReportClass 
