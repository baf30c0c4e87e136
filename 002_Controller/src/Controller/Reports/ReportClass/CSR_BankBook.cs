/*
 * Builds a bank book grid where each entry shows its deposit, its withdrawal and a running
 * balance. init and generateReport both zero the running totals, so a fresh run starts from nil.
 * getSRRepData must then be called in entry order, because the balance on each row depends on
 * every row before it. The seven-column layout is cached, and building it also sets the column
 * numbers used for the cheque, deposit and withdrawal columns.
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
    public class CSR_BankBook : IScreenReport
    {
        TranServices mTranServ;

        /// <summary>
        /// Running sums of every deposit and withdrawal seen since the last reset. Their difference
        /// is the Balance column.
        /// </summary>
        double mGrandDr, mGrandCr;

        double iSubTotDr, mSubTotCr;

        int iColDr, iColCr, iColChequeOrRefNo;

        RepOptionsDTO mRepOptions;

        int mOptValue;

        private List<SRFieldInfoDTO> mFieldList;

        /// <summary>
        /// Recordset columns of a bank entry: Date1 date, C1 particulars, C2 voucher number, C3
        /// cheque or reference number, D1 deposit (debit), D2 withdrawal (credit).
        /// </summary>
        const string SRC_DATE = "Date1", SRC_PARTICULARS = "C1", SRC_VCHNO = "C2", SRC_CHQ = "C3", SRC_DR = "D1", SRC_CR = "D2", SRC_VCHCODE = "L1";

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt)
        {
            mRepOptions = p_RepOpt;
            mFieldList = null;
            mGrandDr = mGrandCr = iSubTotDr = mSubTotCr = 0;
        }

        public bool generateReport()
        {
            if (mRepOptions == null) return false;
            // Reset here as well as in init, so that generating the report again on the same
            // instance does not continue from the previous run's balance.
            mGrandDr = mGrandCr = iSubTotDr = mSubTotCr = 0;
            return true;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (mFieldList != null) return mFieldList;
            // These column numbers are assigned only when the layout is first built, so they hold
            // 0 until getFieldsInfo has run once.
            iColChequeOrRefNo = 4;
            iColDr = 5;
            iColCr = 6;
            mFieldList = new List<SRFieldInfoDTO>
            {
                ScreenReportData.Field(1, "Date", 1100, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_DATE),
                ScreenReportData.Field(2, "Particulars", 2800, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Field(3, "Vch. No.", 1100, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Field(iColChequeOrRefNo, "Cheque/Ref. No.", 1300, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Amount(iColDr, "Deposit", 1400),
                ScreenReportData.Amount(iColCr, "Withdrawal", 1400),
                ScreenReportData.Field(7, "Balance", 1500, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
            };
            return mFieldList;
        }

        /// <summary>
        /// Deposits and withdrawals build up into the grand totals; the balance column is deposits
        /// less withdrawals so far.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            double dr = ScreenReportData.Dbl(recordset, SRC_DR), cr = ScreenReportData.Dbl(recordset, SRC_CR);
            mGrandDr += dr;
            mGrandCr += cr;
            // Balance = total deposits − total withdrawals so far, rounded to 2 places. For
            // example, a deposit of 1000 and then a withdrawal of 300 give balances of 1000 and
            // 700. The balance goes negative when withdrawals exceed deposits, and no Dr/Cr text
            // is added to it.
            return ScreenReportData.VchRow(recordset, SRC_VCHCODE, new List<object>
            {
                ScreenReportData.Date(recordset, SRC_DATE), ScreenReportData.Text(recordset, SRC_PARTICULARS), ScreenReportData.Text(recordset, SRC_VCHNO),
                ScreenReportData.Text(recordset, SRC_CHQ), dr, cr, System.Math.Round(mGrandDr - mGrandCr, 2)
            });
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }
    } // end public class CSR_BankBook 
} // end namespace Controller.Reports.ReportClass 
