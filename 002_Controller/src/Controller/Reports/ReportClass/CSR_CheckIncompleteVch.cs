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
    /// Screen report that checks for incomplete vouchers.
    /// </summary>
    public class CSR_CheckIncompleteVch : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        private List<SRFieldInfoDTO> mFieldList;

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { mRepOptions = p_RepOpt; mFieldList = null; }
        public bool generateReport() { return mRepOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a voucher left incomplete: Date1 date, C1 voucher type, C2 voucher
        /// no., C3 party, D1 total debits, D2 total credits, C4 what is missing, L1 voucher code.
        /// </summary>
        static readonly string[] SRC = { "Date1", "C1", "C2", "C3", "D1", "D2", null, "C4" };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return mFieldList ?? (mFieldList = SR.Layout("@Date", "Vch. Type", "Vch. No.", "Party", "%Debit", "%Credit", "%Difference", "Problem"));
        }

        /// <summary>
        /// A voucher whose debits and credits differ is reported as not balanced.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            double diff = Math.Round((double)v[4] - (double)v[5], 2);
            v[6] = diff;
            if (diff != 0) v[7] = ((string)v[7]).Length == 0 ? "Debit and credit differ" : v[7] + "; debit and credit differ";
            return SR.VchRow(recordset, "L1", v);
        }
    } // end public class CSR_CheckIncompleteVch 
} // end namespace Controller.Reports.ReportClass 
