/*
 * Shows, per party, the amount receivable, the amount payable, the net between them as a positive
 * figure, and a word for the side it falls on. No running state is kept, so each row is worked out
 * from its own record.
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
    public class CSR_AmtRecPay : IScreenReport
    {
        private RepOptionsDTO rOpt;
        private int recGrp;
        private List<SRFieldInfoDTO> srFields;

        /// <summary>
        /// Recordset columns of a party: C1 party, D1 amount receivable from it, D2 amount payable
        /// to it.
        /// </summary>
        private const string SRC_PARTY = "C1", SRC_RECEIVABLE = "D1", SRC_PAYABLE = "D2";

        public RepOptionsDTO RepOpt { get { return rOpt; } set { rOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt)
        {
            rOpt = p_RepOpt;
            srFields = null;
        }

        public bool generateReport()
        {
            // Nothing else needs preparing; null options stop the report.
            return rOpt != null;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (srFields != null) return srFields;
            srFields = new List<SRFieldInfoDTO>
            {
                ScreenReportData.Field(1, "Party", 2800, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Amount(2, "Receivable", 1400),
                ScreenReportData.Amount(3, "Payable", 1400),
                ScreenReportData.Field(4, "Net", 1400, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
                ScreenReportData.Field(5, "Rec./Pay.", 900, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
            };
            return srFields;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            double rec = ScreenReportData.Dbl(recordset, SRC_RECEIVABLE), pay = ScreenReportData.Dbl(recordset, SRC_PAYABLE);
            // Example: receivable 500 and payable 800 give a net of -300, shown as 300 with
            // Payable; equal amounts show 0 and no word.
            double net = System.Math.Round(rec - pay, 2);
            return ScreenReportData.Row(new List<object> { ScreenReportData.Text(recordset, SRC_PARTY), rec, pay, System.Math.Abs(net), net < 0 ? "Payable" : net > 0 ? "Receivable" : "" });
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }
    }
}
