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
    /// E-invoice detail screen report.
    /// </summary>
    public class CSR_EInvDet : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        private List<SRFieldInfoDTO> mFieldList;

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { mRepOptions = p_RepOpt; mFieldList = null; }
        public bool generateReport() { return mRepOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of an invoice: Date1 date, C1 voucher no., C2 party, C3 GSTIN, D1
        /// invoice value, C4 IRN, C5 acknowledgement no., Date2 acknowledgement date, Date3 date
        /// cancelled (empty when not), L1 voucher code.
        /// </summary>
        static readonly string[] SRC = { "Date1", "C1", "C2", "C3", "D1", "C4", "C5", "Date2", null };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return mFieldList ?? (mFieldList = SR.Layout("@Date", "Vch. No.", "Party", "GSTIN", "#Value", "IRN", "Ack. No.", "@Ack. Date", "Status"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            v[8] = SR.Date(recordset, "Date3").HasValue ? "Cancelled" : ((string)v[5]).Trim() != "" ? "Generated" : "Not Generated";
            return SR.VchRow(recordset, "L1", v);
        }
    } // end public class CSR_EInvDet 
} // end namespace Controller.Reports.ReportClass 
