/*
 * Builds one screen row per expense head: its name, taxable value, IGST, CGST, SGST and cess,
 * their sum, and taxable value plus tax. getFieldsInfo makes the eight-column layout once and
 * keeps it until init clears it, and getColumns derives the report columns from it. getSRRepData
 * reads the recordset through the SRC_ names and keeps no state between rows, so rows can come in
 * any order.
 */
using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;


namespace Controller.Reports.ReportClass
{
    public class CSR_GSTExpenseSummary : IScreenReport
    {
        private RepOptionsDTO _repOptions;
        private List<SRFieldInfoDTO> _fieldInfos;

        /// <summary>
        /// Recordset columns of an expense head: C1 expense account, D1 taxable value, D2 IGST,
        /// D3 CGST, D4 SGST, D5 cess.
        /// </summary>
        private const string SRC_EXPENSE = "C1", SRC_TAXABLE = "D1", SRC_IGST = "D2", SRC_CGST = "D3", SRC_SGST = "D4", SRC_CESS = "D5";

        public RepOptionsDTO RepOpt { get { return _repOptions; } set { _repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        /// <summary>
        /// Resets only the stored options and the layout cache, since there are no running totals
        /// to clear.
        /// </summary>
        public void init(RepOptionsDTO p_RepOpt)
        {
            _repOptions = p_RepOpt;
            _fieldInfos = null;
        }

        public bool generateReport()
        {
            // A run is possible whenever options have been set; nothing else is checked.
            return _repOptions != null;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            // Later calls return the same list object until init sets it back to null.
            if (_fieldInfos != null) return _fieldInfos;
            _fieldInfos = new List<SRFieldInfoDTO>
            {
                ScreenReportData.Field(1, "Expense", 2800, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Amount(2, "Taxable Value", 1400),
                ScreenReportData.Amount(3, "IGST", 1200),
                ScreenReportData.Amount(4, "CGST", 1200),
                ScreenReportData.Amount(5, "SGST", 1200),
                ScreenReportData.Amount(6, "Cess", 1100),
                ScreenReportData.Amount(7, "Total Tax", 1300),
                ScreenReportData.Amount(8, "Total", 1400),
            };
            return _fieldInfos;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            double taxable = ScreenReportData.Dbl(recordset, SRC_TAXABLE);
            // The tax total is worked out once and used for both the Total Tax and Total cells.
            double tax = ScreenReportData.TaxTotal(ScreenReportData.Dbl(recordset, SRC_IGST), ScreenReportData.Dbl(recordset, SRC_CGST),
                ScreenReportData.Dbl(recordset, SRC_SGST), ScreenReportData.Dbl(recordset, SRC_CESS));
            // Cells follow the eight layout columns in order. The last is taxable plus tax rounded
            // to two places, so 1000 taxable with 180 tax gives 1180.
            return ScreenReportData.Row(new List<object>
            {
                ScreenReportData.Text(recordset, SRC_EXPENSE), taxable, ScreenReportData.Dbl(recordset, SRC_IGST), ScreenReportData.Dbl(recordset, SRC_CGST),
                ScreenReportData.Dbl(recordset, SRC_SGST), ScreenReportData.Dbl(recordset, SRC_CESS), tax, System.Math.Round(taxable + tax, 2)
            });
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }
    }
}
