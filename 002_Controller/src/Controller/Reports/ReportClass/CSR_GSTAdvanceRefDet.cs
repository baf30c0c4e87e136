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
    public class CSR_GSTAdvanceRefDet : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        private List<SRFieldInfoDTO> mFieldList;

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { mRepOptions = p_RepOpt; mFieldList = null; }
        public bool generateReport() { return mRepOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of an advance reference: Date1 date, C1 voucher no., C2 party, C3
        /// reference, D1 advance received, D2 adjusted against invoices since, D3 tax rate, L1
        /// voucher code.
        /// </summary>
        static readonly string[] SRC = { "Date1", "C1", "C2", "C3", "D1", "D2" };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return mFieldList ?? (mFieldList = SR.Layout("@Date", "Vch. No.", "Party", "Reference", "#Advance", "#Adjusted", "#Balance", "#Tax on Balance"));
        }

        /// <summary>
        /// The balance still carries GST: the tax in it at the reference's rate (the advance
        /// includes the tax).
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            double bal = Math.Round((double)v[4] - (double)v[5], 2), rate = SR.Dbl(recordset, "D3");
            v[6] = bal;
            v[7] = Math.Round(bal - bal * 100 / (100 + rate), 2);
            return SR.VchRow(recordset, "L1", v);
        }
    } // end class CSR_GSTAdvanceRefDet 
} // end namespace Controller.Reports.ReportClass 
