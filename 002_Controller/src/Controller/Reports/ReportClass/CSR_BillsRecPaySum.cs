/*
 * Summarises pending bills party by party. The pending amount is split into the part not yet due
 * and the overdue part, and the overdue share is shown as a percentage. Each row stands alone, so
 * no totals carry between calls. The layout is built once and cached until init.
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
    public class CSR_BillsRecPaySum : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;

        /// <summary>
        /// Recordset columns of a party: C1 party, L1 number of pending bills, D1 amount pending,
        /// D2 the part of it already past its due date.
        /// </summary>
        const string SRC_PARTY = "C1", SRC_BILLS = "L1", SRC_PENDING = "D1", SRC_OVERDUE = "D2";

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
                ScreenReportData.Field(1, "Party", 2800, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Field(2, "Bills", 700, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_LONG, true),
                ScreenReportData.Amount(3, "Pending", 1400),
                ScreenReportData.Amount(4, "Not Due", 1400),
                ScreenReportData.Amount(5, "Overdue", 1400),
                ScreenReportData.Field(6, "Overdue %", 900, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
            };
            return mFieldList;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            // Not Due is worked out as pending − overdue rather than read from the recordset. For
            // example, pending 5000 with 1200 overdue gives 3800 not due and 1200 overdue. Nothing
            // clamps the result, so an overdue figure larger than pending would give a negative
            // Not Due.
            double pending = ScreenReportData.Dbl(recordset, SRC_PENDING), overdue = ScreenReportData.Dbl(recordset, SRC_OVERDUE);
            // Percent is given the overdue amount first and the pending amount second. A party
            // with nothing pending hands it a zero base.
            return ScreenReportData.Row(new List<object>
            {
                ScreenReportData.Text(recordset, SRC_PARTY), ScreenReportData.Lng(recordset, SRC_BILLS), pending,
                System.Math.Round(pending - overdue, 2), overdue, ScreenReportData.Percent(overdue, pending)
            });
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }
    } // end public class CSR_BillsRecPaySum 
} // end namespace Controller.Reports.ReportClass 
