/*
 * Produces a cost-centre ledger in which each entry shows its voucher details, debit, credit and a
 * running Dr/Cr balance, linked to its voucher code. The debit and credit totals are kept on the
 * instance and zeroed by both init and generateReport, so rows must be requested in entry order
 * after one of these calls. The layout starts from the shared voucher fields and adds four
 * columns, and it is cached until init.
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
    public class CSR_CCLedger : IScreenReport
    {
        bool bActive;
        /// <summary>
        /// Cumulative debit and credit since the last reset. The balance shown is their difference.
        /// </summary>
        double mTotDr, mTotCr;
        int iColDr, iColCr;
        int mPageBreaks;
        RepOptionsDTO mRepOptions;
        private List<SRFieldInfoDTO> mFieldList;

        /// <summary>
        /// Recordset columns of a cost-centre ledger entry: D1 debit, D2 credit.
        /// </summary>
        const string SRC_DATE = "Date1", SRC_VCHTYPE = "C1", SRC_VCHNO = "C2", SRC_ACCOUNT = "C3",
            SRC_DR = "D1", SRC_CR = "D2", SRC_VCHCODE = "L1";

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt)
        {
            mRepOptions = p_RepOpt;
            mFieldList = null;
            mTotDr = 0;
            mTotCr = 0;
            mPageBreaks = 0;
            bActive = false;
        }

        public bool generateReport()
        {
            if (mRepOptions == null) return false;
            // Zeroed again here so that running the report twice does not carry the first run's
            // balance into the second.
            mTotDr = 0;
            mTotCr = 0;
            bActive = true;
            return true;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (mFieldList != null) return mFieldList;
            iColDr = 5;
            iColCr = 6;
            // The list is copied from VoucherFields and then extended, so the four fields added
            // here, numbered 4 to 7, follow the voucher fields.
            mFieldList = new List<SRFieldInfoDTO>(ScreenReportData.VoucherFields())
            {
                ScreenReportData.Field(4, "Account", 2500, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Amount(iColDr, "Debit", 1400),
                ScreenReportData.Amount(iColCr, "Credit", 1400),
                ScreenReportData.Field(7, "Balance", 1600, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_TEXT),
            };
            return mFieldList;
        }

        /// <summary>
        /// One entry; its debit and credit are added to the running totals, and the balance
        /// column shows their difference with Dr or Cr.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            double dr = ScreenReportData.Dbl(recordset, SRC_DR);
            double cr = ScreenReportData.Dbl(recordset, SRC_CR);
            mTotDr += dr;
            mTotCr += cr;
            // For example, a debit of 5000 and then a credit of 2000 give balances of 5000 and
            // 3000. A further credit of 4000 makes the balance −1000, which is passed to
            // BalanceText as a credit balance.
            double bal = System.Math.Round(mTotDr - mTotCr, 2);
            return ScreenReportData.VchRow(recordset, SRC_VCHCODE, new List<object>
            {
                ScreenReportData.Date(recordset, SRC_DATE),
                ScreenReportData.Text(recordset, SRC_VCHTYPE),
                ScreenReportData.Text(recordset, SRC_VCHNO),
                ScreenReportData.Text(recordset, SRC_ACCOUNT),
                dr,
                cr,
                ScreenReportData.BalanceText(bal),
            });
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }
    } // end public class CSR_CCLedger 
} // end namespace Controller.Reports.ReportClass 
