/*
 * Summarises receipts and issues by item, each line showing the quantities and values received and
 * issued and the net of each. Each line depends only on its own row, and the seven-column layout
 * is built once per init.
 */
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    public class CSR_ItemRecIssSum : IScreenReport
    {
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;

        /// <summary>
        /// Recordset columns of an item: C1 item, D1/D2 quantity and value received, D3/D4
        /// quantity and value issued.
        /// </summary>
        const string SRC_ITEM = "C1", SRC_RCPTQTY = "D1", SRC_RCPTVAL = "D2", SRC_ISSQTY = "D3", SRC_ISSVAL = "D4";

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt)
        {
            repOptions = p_RepOpt;
            fieldInfos = null;
        }

        public bool generateReport()
        {
            return repOptions != null;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            // The layout is cached until init clears fieldInfos.
            if (fieldInfos != null) return fieldInfos;
            fieldInfos = new List<SRFieldInfoDTO>
            {
                ScreenReportData.Field(1, "Item", 2800, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Amount(2, "Rcpt. Qty.", 1100),
                ScreenReportData.Amount(3, "Rcpt. Value", 1300),
                ScreenReportData.Amount(4, "Issue Qty.", 1100),
                ScreenReportData.Amount(5, "Issue Value", 1300),
                ScreenReportData.Amount(6, "Net Qty.", 1100),
                ScreenReportData.Amount(7, "Net Value", 1300),
            };
            return fieldInfos;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            // All four figures are used as read, without rounding.
            double rq = ScreenReportData.Dbl(recordset, SRC_RCPTQTY), rv = ScreenReportData.Dbl(recordset, SRC_RCPTVAL),
                iq = ScreenReportData.Dbl(recordset, SRC_ISSQTY), iv = ScreenReportData.Dbl(recordset, SRC_ISSVAL);
            // The net quantity is rounded to four places and the net value to two. For example,
            // receipts of 10.5 worth 1,050 and issues of 3.25 worth 325 give a net of 7.25 worth
            // 725. A net is negative when more was issued than received.
            return ScreenReportData.Row(new List<object>
            {
                ScreenReportData.Text(recordset, SRC_ITEM), rq, rv, iq, iv, System.Math.Round(rq - iq, 4), System.Math.Round(rv - iv, 2)
            });
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }

	}
}
