/*
 * Builds a cost-centre trial balance. Opening, period debit and credit are read, the closing
 * balance is computed, and it is put in either the Closing Dr or the Closing Cr column. Rows are
 * independent, and the layout is cached until init.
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
    public class CSR_CCTrialBal : IScreenReport
    {
        const int iColsCount = 15;
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;

        /// <summary>
        /// Recordset columns of a cost centre: C1 cost centre, D1 opening balance (debit
        /// positive), D2 debits, D3 credits of the period.
        /// </summary>
        const string SRC_CC = "C1", SRC_OPENING = "D1", SRC_DR = "D2", SRC_CR = "D3";

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt)
        {
            mRepOptions = p_RepOpt;
            mFieldList = null;
        }

        public bool generateReport()
        {
            return mRepOptions != null;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (mFieldList != null) return mFieldList;
            mFieldList = new List<SRFieldInfoDTO>
            {
                ScreenReportData.Field(1, "Cost Centre", 2800, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Amount(2, "Opening", 1400),
                ScreenReportData.Amount(3, "Debit", 1400),
                ScreenReportData.Amount(4, "Credit", 1400),
                ScreenReportData.Amount(5, "Closing Dr", 1400),
                ScreenReportData.Amount(6, "Closing Cr", 1400),
            };
            return mFieldList;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            double op = ScreenReportData.Dbl(recordset, SRC_OPENING), dr = ScreenReportData.Dbl(recordset, SRC_DR), cr = ScreenReportData.Dbl(recordset, SRC_CR);
            // Rounded to 2 places before the sign test, so a residue left by floating-point
            // arithmetic does not land as a tiny figure in either column.
            double cl = System.Math.Round(op + dr - cr, 2);
            // A positive closing goes to Closing Dr, and a negative one goes to Closing Cr with
            // its sign removed; zero leaves both at 0. For example, opening 2000, debit 500 and
            // credit 3000 give −500, so Closing Cr shows 500. Opening itself is shown signed and
            // not split.
            return ScreenReportData.Row(new List<object> { ScreenReportData.Text(recordset, SRC_CC), op, dr, cr, cl > 0 ? cl : 0d, cl < 0 ? -cl : 0d });
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }
    } // end public class CSR_CCTrialBal 
} // end namespace Controller.Reports.ReportClass 
