/*
 * Lists each day's cash and credit sales with their total and the cash share of it. Each row is
 * computed alone, and the layout is cached until init.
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
    public class CSR_CashCreditSale : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;

        /// <summary>
        /// Recordset columns of a day: Date1 date, D1 cash sales, D2 credit sales.
        /// </summary>
        const string SRC_DATE = "Date1", SRC_CASH = "D1", SRC_CREDIT = "D2";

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
                ScreenReportData.Amount(2, "Cash Sale", 1400),
                ScreenReportData.Amount(3, "Credit Sale", 1400),
                ScreenReportData.Amount(4, "Total Sale", 1400),
                ScreenReportData.Field(5, "Cash %", 800, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
            };
            return mFieldList;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            double cash = ScreenReportData.Dbl(recordset, SRC_CASH), credit = ScreenReportData.Dbl(recordset, SRC_CREDIT);
            // Total = cash + credit, rounded, and the cash share is taken against this rounded
            // total.
            double total = System.Math.Round(cash + credit, 2);
            // For example, cash 3000 and credit 7000 give a total of 10000 and the call
            // Percent(3000, 10000). A day with no sales passes a zero total to Percent.
            return ScreenReportData.Row(new List<object>
            {
                ScreenReportData.Date(recordset, SRC_DATE), cash, credit, total, ScreenReportData.Percent(cash, total)
            });
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }
    } // end public class CSR_CashCreditSale 
} // end namespace Controller.Reports.ReportClass 
