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
    /// <summary>
    /// E-way bill cancellation register; report rows are kept in a field for reuse.
    /// </summary>
    public class CSR_EWayBillCancelReg : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        private List<SRFieldInfoDTO> mFieldList;
        List<SRRepDataDTO> mRepData;

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { mRepOptions = p_RepOpt; mFieldList = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return mRepOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a cancelled e-way bill: C1 e-way bill no., Date1 generated on,
        /// Date2 cancelled on, C2 voucher no., C3 party, D1 value, C4 reason, L1 voucher code.
        /// </summary>
        static readonly string[] SRC = { "C1", "Date1", "Date2", null, "C2", "C3", "D1", "C4" };

        void reset() { mRepData = new List<SRRepDataDTO>(); }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return mFieldList ?? (mFieldList = SR.Layout("E-Way Bill No.", "@Generated", "@Cancelled", "!Days After", "Vch. No.", "Party", "#Value", "Reason"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            v[3] = v[2] == null ? 0L : SR.Days((DateTime)v[2], (DateTime?)v[1]);
            SRRepDataDTO row = SR.VchRow(recordset, "L1", v);
            mRepData.Add(row);
            return row;
        }
    } // end class CSR_EWayBillCancelReg 
} // end namespace Controller.Reports.ReportClass 
