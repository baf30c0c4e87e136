/*
 * Shows each cost centre with its group, period debits and credits, and net balance. The balance
 * is computed per row and nothing carries over. The layout is cached until init.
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
using System.Data.SqlClient;

namespace Controller.Reports.ReportClass
{
    public class CSR_CCConSum : IScreenReport
    {
        const int iColWidth = 15;
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { mRepOptions = p_RepOpt; mFieldList = null; }
        public bool generateReport() { return mRepOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a cost centre: C1 cost centre, C2 its group, D1 debits, D2
        /// credits of the period.
        /// </summary>
        const string SRC_CC = "C1", SRC_GROUP = "C2", SRC_DR = "D1", SRC_CR = "D2";

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return mFieldList ?? (mFieldList = SR.Layout("Cost Centre", "Group", "#Debit", "#Credit", "Balance"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            double dr = SR.Dbl(recordset, SRC_DR), cr = SR.Dbl(recordset, SRC_CR);
            // Balance = debits − credits, rounded, and then given to BalanceText signed. For
            // example, debits 1200 and credits 1500 pass −300, a credit-side figure.
            return SR.Row(new List<object> { SR.Text(recordset, SRC_CC), SR.Text(recordset, SRC_GROUP), dr, cr, SR.BalanceText(Math.Round(dr - cr, 2)) });
        }
    } // end public class CSR_CCConSum 
} // end namespace Controller.Reports.ReportClass 
