/*
 * Shows each stock movement of an item as a voucher line. A signed quantity is split into a
 * receipt column and an issue column, and an absolute rate and value are shown with it. Each line
 * depends only on its own row; init and generateReport just fix the rounding to two places for
 * quantity, value and rate.
 */
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    public class CSR_ItemRecIss : IScreenReport
    {
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;
        int qtyDecimals;
        int valueDecimals;
        int rateDecimals;

        /// <summary>
        /// Recordset columns of a movement: Date1 date, C1 voucher type, C2 voucher number, C3
        /// particulars, D1 quantity (a receipt positive, an issue negative), D2 value.
        /// </summary>
        const string SRC_DATE = "Date1", SRC_VCHTYPE = "C1", SRC_VCHNO = "C2", SRC_PARTICULARS = "C3", SRC_QTY = "D1", SRC_VALUE = "D2", SRC_VCHCODE = "L1";

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt)
        {
            repOptions = p_RepOpt;
            fieldInfos = null;
            // Quantity, value and rate are all rounded to two places.
            qtyDecimals = 2;
            valueDecimals = 2;
            rateDecimals = 2;
        }

        public bool generateReport()
        {
            if (repOptions == null) return false;
            qtyDecimals = 2;
            valueDecimals = 2;
            rateDecimals = 2;
            return true;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (fieldInfos != null) return fieldInfos;
            // The added fields are numbered 4 to 8, after the voucher fields, and the row starts
            // with date, voucher type and number to match.
            fieldInfos = new List<SRFieldInfoDTO>(ScreenReportData.VoucherFields())
            {
                ScreenReportData.Field(4, "Particulars", 2500, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Amount(5, "Rcpt. Qty.", 1100),
                ScreenReportData.Amount(6, "Issue Qty.", 1100),
                ScreenReportData.Field(7, "Rate", 1000, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
                ScreenReportData.Amount(8, "Value", 1300),
            };
            return fieldInfos;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            // The quantity is rounded before its sign is tested, so a residue such as 0.001
            // becomes 0 and lands in neither column.
            double qty = System.Math.Round(ScreenReportData.Dbl(recordset, SRC_QTY), qtyDecimals);
            double value = System.Math.Round(ScreenReportData.Dbl(recordset, SRC_VALUE), valueDecimals);
            // The rate is |value / quantity|, so it is positive for receipts and issues alike. For
            // example, an issue of -4 valued at -100 gives 25. A zero quantity gives a rate of 0.
            double rate = qty == 0 ? 0 : System.Math.Round(System.Math.Abs(value / qty), rateDecimals);
            return ScreenReportData.VchRow(recordset, SRC_VCHCODE, new List<object>
            {
                ScreenReportData.Date(recordset, SRC_DATE), ScreenReportData.Text(recordset, SRC_VCHTYPE), ScreenReportData.Text(recordset, SRC_VCHNO),
                ScreenReportData.Text(recordset, SRC_PARTICULARS), qty > 0 ? qty : 0d, qty < 0 ? -qty : 0d, rate, System.Math.Abs(value)
            });
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }

	}
}
