/*
 * Lists the summary lines of the data explorer with entry count, amount and average per entry, and
 * attaches each line's id to its row. Rows are independent, and the layout is cached until init.
 */
using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using Controller.DTOs;
using Controller.Services;
using Domain.Issues;
using Domain.Masters;
using Domain.Reporting;
using Domain.Services;
using Domain.Utility;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    public class CSR_DSExplorerSum : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        private List<SRFieldInfoDTO> mFieldList;
        long lngId;

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { mRepOptions = p_RepOpt; mFieldList = null; }
        public bool generateReport() { return mRepOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a summary line of the data explorer: C1 name, L1 number of
        /// entries, D1 amount, L2 the line's id (opened on Enter).
        /// </summary>
        static readonly string[] SRC = { "C1", "L1", "D1", null };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return mFieldList ?? (mFieldList = SR.Layout("Name", "!Entries", "#Amount", "%Average"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            // v[1] is cast straight to long, so the value read for L1 must come back boxed as a
            // long.
            long n = (long)v[1];
            // Average = amount ÷ entries, rounded to 2 places; zero entries give 0. For example,
            // 900 over 4 gives 225.
            v[3] = n == 0 ? 0d : Math.Round((double)v[2] / n, 2);
            lngId = SR.Lng(recordset, "L2");
            SRRepDataDTO row = SR.Row(v);
            // The id read from L2 is carried as Long1 of the on-enter info, not shown in a column.
            row.OnEnterInfo = new SROnEnterInfoDTO { Long1 = lngId };
            return row;
        }
    } // end public class CSR_DSExplorerSum 
} // end namespace Controller.Reports.ReportClass 
