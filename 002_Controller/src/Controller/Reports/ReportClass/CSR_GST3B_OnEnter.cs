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
    /// GST 3B screen report opened on enter from the summary.
    /// </summary>
    public class CSR_GST3B_OnEnter : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        private List<SRFieldInfoDTO> mFieldList;

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { mRepOptions = p_RepOpt; mFieldList = null; }
        public bool generateReport() { return mRepOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a voucher behind a GSTR-3B figure: Date1 date, C1 voucher type,
        /// C2 voucher no., C3 party, C4 GSTIN, D1 to D5 taxable value, IGST, CGST, SGST/UTGST and
        /// cess, L1 voucher code.
        /// </summary>
        static readonly string[] SRC = SR.Join(new[] { "Date1", "C1", "C2", "C3", "C4" }, SR.GstSources(1));

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return mFieldList ?? (mFieldList = SR.Layout(SR.Join(new[] { "@Date", "Vch. Type", "Vch. No.", "Party", "GSTIN" }, SR.GST_HEADINGS)));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> vals = SR.Values(recordset, getFieldsInfo(), SRC);
            SR.GstTotal(vals, 5);
            return SR.VchRow(recordset, "L1", vals);
        }
    }
} // end namespace Controller.Reports.ReportClass 
