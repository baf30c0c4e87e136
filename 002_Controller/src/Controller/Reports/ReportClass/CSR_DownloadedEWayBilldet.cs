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
using System.Data.SqlClient;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Screen report for the details of downloaded e-way bills.
    /// </summary>
    public class CSR_DownloadedEWayBilldet : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { mRepOptions = p_RepOpt; mFieldList = null; }
        public bool generateReport() { return mRepOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a downloaded e-way bill: C1 e-way bill no., Date1 its date, C2
        /// GSTIN of the other party, C3 document no., Date2 document date, D1 value, Date3 valid
        /// up to, C4 status on the portal.
        /// </summary>
        static readonly string[] SRC = { "C1", "Date1", "C2", "C3", "Date2", "D1", "Date3", "C4" };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return mFieldList ?? (mFieldList = SR.Layout("E-Way Bill No.", "@EWB Date", "GSTIN", "Doc. No.", "@Doc. Date", "#Value", "@Valid Upto", "Status"));
        }

        /// <summary>
        /// An active bill whose validity ended before the report's end date shows as expired.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            DateTime? upto = (DateTime?)v[6];
            string status = ((string)v[7]).Trim();
            if ((status == "" || status.Equals("Active", StringComparison.OrdinalIgnoreCase)) && upto.HasValue && upto.Value.Date < SR.AsOn(mRepOptions).Date)
                v[7] = "Expired";
            return SR.Row(v);
        }
    } // end public class CSR_DownloadedEWayBilldet 
} // end namespace Controller.Reports.ReportClass 
