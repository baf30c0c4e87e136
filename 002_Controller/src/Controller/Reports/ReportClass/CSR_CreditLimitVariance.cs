/*
 * Compares each party's balance with its credit limit and labels the result. Rows are independent,
 * and the layout is cached until init.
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
    public class CSR_CreditLimitVariance : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;

        /// <summary>
        /// Recordset columns of a party: C1 party, D1 credit limit (0 = none), D2 balance (a
        /// debit, owed by the party, positive).
        /// </summary>
        const string SRC_PARTY = "C1", SRC_LIMIT = "D1", SRC_BALANCE = "D2";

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
                ScreenReportData.Field(1, "Party", 2800, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Field(2, "Credit Limit", 1400, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
                ScreenReportData.Amount(3, "Balance", 1400),
                ScreenReportData.Field(4, "Variance", 1400, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
                ScreenReportData.Field(5, "Status", 1100, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
            };
            return mFieldList;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            double limit = ScreenReportData.Dbl(recordset, SRC_LIMIT), bal = ScreenReportData.Dbl(recordset, SRC_BALANCE);
            // Variance = limit − balance. For example, a limit of 50000 and a balance of 62000
            // give −12000 (Exceeded), while a balance of 40000 gives 10000 (Within).
            double variance = System.Math.Round(limit - bal, 2);
            // A limit of 0 or less counts as no limit, and it is checked before the variance, so
            // such a party is never marked Exceeded.
            string status = limit <= 0 ? "No Limit" : variance < 0 ? "Exceeded" : "Within";
            // With no limit, the Variance column shows 0 rather than the balance negated.
            return ScreenReportData.Row(new List<object> { ScreenReportData.Text(recordset, SRC_PARTY), limit, bal, limit <= 0 ? 0d : variance, status });
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }
    } // end public class CSR_CreditLimitVariance 
} // end namespace Controller.Reports.ReportClass 
