/*
 * Sums bill-wise profit per party. Each recordset row already carries the party's bill count,
 * invoice total and cost, and this code derives profit and profit percentage from them. Rows are
 * independent, the layout is cached until init, and generateReport only checks that options are
 * set.
 */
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
    public class CSR_BillwiseProfitSum : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;

        /// <summary>
        /// Recordset columns of a party: C1 party, L1 number of bills, D1 invoice amount, D2 cost
        /// of the goods billed.
        /// </summary>
        const string SRC_PARTY = "C1", SRC_BILLS = "L1", SRC_INVAMT = "D1", SRC_COST = "D2";

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt)
        {
            mRepOptions = p_RepOpt;
            mFieldList = null;
        }

        public bool generateReport()
        {
            if (mRepOptions == null) return false;
            return true;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (mFieldList != null) return mFieldList;
            // The column order must match the value list built in getSRRepData: party, bill count,
            // invoice, cost, profit, percent.
            mFieldList = new List<SRFieldInfoDTO>
            {
                ScreenReportData.Field(1, "Party", 2800, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Field(2, "Bills", 700, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_LONG, true),
                ScreenReportData.Amount(3, "Invoice Amt.", 1400),
                ScreenReportData.Amount(4, "Cost", 1400),
                ScreenReportData.Amount(5, "Profit", 1400),
                ScreenReportData.Field(6, "Profit %", 800, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
            };
            return mFieldList;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            double inv = ScreenReportData.Dbl(recordset, SRC_INVAMT), cost = ScreenReportData.Dbl(recordset, SRC_COST);
            // Profit = invoice − cost, rounded after the subtraction so that it agrees with the
            // two amounts shown. For example, invoice 50000 and cost 42000 give 8000, and Percent
            // then receives 8000 and 50000.
            double profit = System.Math.Round(inv - cost, 2);
            return ScreenReportData.Row(new List<object>
            {
                ScreenReportData.Text(recordset, SRC_PARTY), ScreenReportData.Lng(recordset, SRC_BILLS), inv, cost, profit,
                ScreenReportData.Percent(profit, inv)
            });
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }

    } // end public class CSR_BillwiseProfitSum 
} // end namespace Controller.Reports.ReportClass 
