/*
 * Lists sale bills with invoice amount, cost of goods, profit and profit percentage, one row per
 * recordset line. Each row is tied to the voucher code in L1. No totals carry from one row to the
 * next, and the layout is cached until init.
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
    public class CSR_BillwiseProfit : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;
        /// <summary>
        /// These hold only the current row's invoice amount and cost. They are overwritten on every
        /// call and are not totals.
        /// </summary>
        double mInvAmt, mGitIn;

        /// <summary>
        /// Recordset columns of a bill: Date1 date, C1 bill number, C2 party, D1 invoice amount,
        /// D2 cost of the goods in it.
        /// </summary>
        const string SRC_DATE = "Date1", SRC_BILLNO = "C1", SRC_PARTY = "C2", SRC_INVAMT = "D1", SRC_COST = "D2", SRC_VCHCODE = "L1";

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
            mFieldList = new List<SRFieldInfoDTO>
            {
                ScreenReportData.Field(1, "Date", 1100, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_DATE),
                ScreenReportData.Field(2, "Bill No.", 1100, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Field(3, "Party", 2500, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Amount(4, "Invoice Amt.", 1400),
                ScreenReportData.Amount(5, "Cost", 1400),
                ScreenReportData.Amount(6, "Profit", 1400),
                ScreenReportData.Field(7, "Profit %", 800, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
            };
            return mFieldList;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            mInvAmt = ScreenReportData.Dbl(recordset, SRC_INVAMT);
            mGitIn = ScreenReportData.Dbl(recordset, SRC_COST);
            // Profit = invoice − cost, rounded to 2 places. For example, invoice 11800 and cost
            // 9500 give 2300. A bill sold below cost yields a negative profit, which also goes
            // negative into the percentage.
            double profit = System.Math.Round(mInvAmt - mGitIn, 2);
            // Percent is passed the profit and then the invoice amount, the same part-then-whole
            // order the other rows use. The percentage is therefore taken against sales, not cost;
            // a zero invoice amount is left to Percent to handle.
            return ScreenReportData.VchRow(recordset, SRC_VCHCODE, new List<object>
            {
                ScreenReportData.Date(recordset, SRC_DATE), ScreenReportData.Text(recordset, SRC_BILLNO), ScreenReportData.Text(recordset, SRC_PARTY),
                mInvAmt, mGitIn, profit, ScreenReportData.Percent(profit, mInvAmt)
            });
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }

    } // end public class CSR_BillwiseProfit 
} // end namespace Controller.Reports.ReportClass 
