/*
 * Shows cash-flow lines with inflow, outflow and net flow. Each row is computed alone. The layout
 * is cached until init, and generateReport only checks that options exist.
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
    public class CSR_CashFlow : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;
        /// <summary>
        /// Multiplied by 100 to give the width of each of the three amount columns, 1500.
        /// </summary>
        const int iColAC = 15;

        /// <summary>
        /// Recordset columns of a cash-flow line: C1 particulars, D1 inflow, D2 outflow.
        /// </summary>
        const string SRC_PARTICULARS = "C1", SRC_INFLOW = "D1", SRC_OUTFLOW = "D2";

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
                ScreenReportData.Field(1, "Particulars", 3000, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Amount(2, "Inflow", iColAC * 100),
                ScreenReportData.Amount(3, "Outflow", iColAC * 100),
                ScreenReportData.Amount(4, "Net Flow", iColAC * 100),
            };
            return mFieldList;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            double inflow = ScreenReportData.Dbl(recordset, SRC_INFLOW), outflow = ScreenReportData.Dbl(recordset, SRC_OUTFLOW);
            // Net flow = inflow − outflow, rounded to 2 places and left signed. For example,
            // inflow 4000 and outflow 6500 give −2500.
            return ScreenReportData.Row(new List<object> { ScreenReportData.Text(recordset, SRC_PARTICULARS), inflow, outflow, System.Math.Round(inflow - outflow, 2) });
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }
    } // end public class CSR_CashFlow 
} // end namespace Controller.Reports.ReportClass 
