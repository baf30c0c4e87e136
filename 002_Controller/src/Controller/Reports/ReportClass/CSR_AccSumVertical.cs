/*
 * Shows an account summary, one row per account: opening balance, the period's debits and credits,
 * and the closing balance worked out from them. Opening and closing are shown as text with the
 * balance side, while debits and credits stay numbers. totBO and totAc collect the openings and
 * closings of all rows, and both init and generateReport reset them.
 */
using System.Collections.Generic;
using Domain.Enums;
using Domain.Enums.Constants;
using Domain.Inx.Wheat.Constants;
using Domain.Inx.Wheat.Extensions;
using Domain.DTOs;
using Domain.Entities;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    public class CSR_AccSumVertical : IScreenReport
    {
        private RepOptionsDTO rOpt;
        private int recGrp;
        private List<SRFieldInfoDTO> srFields;
        private double totBO;
        private double totAc;
        private bool isAccPasswordAlreadyTyped;

        /// <summary>
        /// Recordset columns of an account line: C1 account, D1 opening balance (debit positive),
        /// D2 debits and D3 credits of the period.
        /// </summary>
        private const string SRC_ACCOUNT = "C1", SRC_OPENING = "D1", SRC_DR = "D2", SRC_CR = "D3";

        public RepOptionsDTO RepOpt { get { return rOpt; } set { rOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt)
        {
            rOpt = p_RepOpt;
            srFields = null;
            totBO = 0;
            totAc = 0;
        }

        public bool generateReport()
        {
            // Totals are cleared again so a second run does not add onto the first.
            if (rOpt == null) return false;
            totBO = 0;
            totAc = 0;
            return true;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (srFields != null) return srFields;
            // Field numbers 1 to 5 line up with the value list built in getSRRepData.
            srFields = new List<SRFieldInfoDTO>
            {
                ScreenReportData.Field(1, "Account", 2800, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Field(2, "Opening", 1500, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Amount(3, "Debit", 1400),
                ScreenReportData.Amount(4, "Credit", 1400),
                ScreenReportData.Field(5, "Closing", 1500, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
            };
            return srFields;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            double op = ScreenReportData.Dbl(recordset, SRC_OPENING);
            double dr = ScreenReportData.Dbl(recordset, SRC_DR);
            double cr = ScreenReportData.Dbl(recordset, SRC_CR);
            // Example: an opening of -200 (credit) with a debit of 500 and a credit of 100 gives a
            // closing of 200.
            double cl = System.Math.Round(op + dr - cr, 2);
            // Unlike the closing, the opening is added to its total without rounding.
            totBO += op;
            totAc += cl;
            // Each row depends only on its own record; only the totals need every row to have been
            // read.
            return ScreenReportData.Row(new List<object> { ScreenReportData.Text(recordset, SRC_ACCOUNT), ScreenReportData.BalanceText(op), dr, cr, ScreenReportData.BalanceText(cl) });
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }
    }
}
