/*
 * Lists cost centres with their debits, credits and an unsigned balance with a Dr/Cr marker. Debit
 * and credit totals are kept across rows and zeroed by init and generateReport. The balance on
 * each row, however, is only that row's own debit less credit. The layout is cached until init.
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
    public class CSR_CCSumVer : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;
        double mTotDr, mTotCr, mGPDr, mGPCr;
        bool bDrCrShow, bGPDrCrShow;

        /// <summary>
        /// Recordset columns of a cost-centre line: C1 cost centre, D1 debits, D2 credits.
        /// </summary>
        const string SRC_CC = "C1", SRC_DR = "D1", SRC_CR = "D2";

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt)
        {
            mRepOptions = p_RepOpt;
            mFieldList = null;
            mTotDr = 0;
            mTotCr = 0;
            bDrCrShow = true;
        }

        public bool generateReport()
        {
            if (mRepOptions == null) return false;
            mTotDr = 0;
            mTotCr = 0;
            bDrCrShow = true;
            return true;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (mFieldList != null) return mFieldList;
            mFieldList = new List<SRFieldInfoDTO>
            {
                ScreenReportData.Field(1, "Cost Centre", 2800, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Amount(2, "Debit", 1400),
                ScreenReportData.Amount(3, "Credit", 1400),
                ScreenReportData.Field(4, "Balance", 1400, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
                ScreenReportData.Field(5, "Dr/Cr", 500, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
            };
            return mFieldList;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            double dr = ScreenReportData.Dbl(recordset, SRC_DR);
            double cr = ScreenReportData.Dbl(recordset, SRC_CR);
            mTotDr += dr;
            mTotCr += cr;
            // The balance is per row, not running. For example, debit 700 and credit 1000 give
            // −300, shown as 300 with DrCr(−300).
            double bal = System.Math.Round(dr - cr, 2);
            // bDrCrShow is set to true by both init and generateReport, so the Dr/Cr text is
            // filled in; with it false, the column would be blank.
            return ScreenReportData.Row(new List<object> { ScreenReportData.Text(recordset, SRC_CC), dr, cr, System.Math.Abs(bal), bDrCrShow ? ScreenReportData.DrCr(bal) : "" });
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }
    } // end public class CSR_CCSumVer 
} // end namespace Controller.Reports.ReportClass 
