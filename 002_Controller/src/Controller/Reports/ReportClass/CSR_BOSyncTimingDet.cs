/*
 * Lists sync runs per branch: start and finish times, seconds taken, records sent and the result.
 * Each row built is also kept in tDumpRows, which init renews.
 */
using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Controller.DTOs;
using Domain.DTOs;
using Domain.Entities;
using Domain.Enums.Constants;

namespace Controller.Reports.ReportClass
{
    public class CSR_BOSyncTimingDet : IScreenReport
    {
        private RepOptionsDTO rOpt;
        private List<SRFieldInfoDTO> srFields;
        private List<SRRepDataDTO> tDumpRows;

        public RepOptionsDTO RepOpt { get { return rOpt; } set { rOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { rOpt = p_RepOpt; srFields = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return rOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a sync run: C1 branch, Date1 started, Date2 finished (empty while
        /// running), L1 records sent, C2 result.
        /// </summary>
        private static readonly string[] SRC = { "C1", "Date1", "Date2", null, "L1", "C2" };

        private void reset() { tDumpRows = new List<SRRepDataDTO>(); }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (srFields != null) return srFields;
            srFields = SR.Layout("Branch", "Started", "Finished", "!Seconds", "!Records", "Result");
            // The two time columns are set to the date type after the layout is built.
            srFields[1].DataType = srFields[2].DataType = SR.TYPE_DATE;
            return srFields;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            DateTime? from = (DateTime?)v[1], to = (DateTime?)v[2];
            // Seconds are shown only when both times exist: 10:00:00 to 10:02:30 gives 150, and
            // fractions are dropped.
            v[3] = from.HasValue && to.HasValue ? (long)(to.Value - from.Value).TotalSeconds : 0L;
            // A run with no finish time and no result text reads Running; a result that is present
            // is kept.
            if (!to.HasValue && ((string)v[5]).Length == 0) v[5] = "Running";
            SRRepDataDTO row = SR.Row(v);
            // The same object is stored and returned, so a later change to it shows in both
            // places.
            tDumpRows.Add(row);
            return row;
        }
    }
}
