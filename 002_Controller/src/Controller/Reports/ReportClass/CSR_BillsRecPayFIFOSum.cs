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
    /// Summary form of the FIFO bills receivable and payable report, holding its options, option
    /// value and field list.
    /// </summary>
    public class CSR_BillsRecPayFIFOSum : IScreenReport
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
        /// Recordset columns of a party: C1 party, L1 number of bills, D1 total of its bills, D2
        /// its total receipts (or payments).
        /// </summary>
        const string SRC_PARTY = "C1", SRC_BILLS = "L1", SRC_BILLAMT = "D1", SRC_RECD = "D2";

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return mFieldList ?? (mFieldList = SR.Layout("Party", "!Bills", "#Bill Amount", "#Received", "#Pending", "#Advance"));
        }

        /// <summary>
        /// Receipts settle the bills; what they do not cover is pending, what is left over of them
        /// is an advance.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            double bills = SR.Dbl(recordset, SRC_BILLAMT), recd = SR.Dbl(recordset, SRC_RECD);
            double net = Math.Round(bills - recd, 2);
            return SR.Row(new List<object> { SR.Text(recordset, SRC_PARTY), SR.Lng(recordset, SRC_BILLS), bills, recd, Math.Max(0, net), Math.Max(0, -net) });
        }
    } // end public class CSR_BillsRecPayFIFOSum 
} // end namespace Controller.Reports.ReportClass 
