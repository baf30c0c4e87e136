/*
 * Lists each party of the sales return with its invoice count, taxable value, four tax heads and
 * their total, and flags a GSTIN that fails a simple shape check. getSRRepData turns one recordset
 * line into one row and keeps no running state, so the cached ten-column layout is the only thing
 * shared between calls. The check looks only at the length and the first two characters, not at
 * the rest of the GSTIN.
 */
using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    public class CSR_GSTR1_PartyWiseSum:IScreenReport
    {
        private const long ErrorColor = 255L;
        private const long HighlightFlag = 64L;
        private bool _showDetails;
        private bool _showAmended;
        private RepOptionsDTO _repOptions;
        private List<SRFieldInfoDTO> _fieldInfos;

        /// <summary>
        /// Recordset columns of a party: C1 GSTIN, C2 party, L1 number of invoices, D1 taxable
        /// value, D2 IGST, D3 CGST, D4 SGST, D5 cess.
        /// </summary>
        private const string SRC_GSTIN = "C1", SRC_PARTY = "C2", SRC_INVOICES = "L1", SRC_TAXABLE = "D1", SRC_IGST = "D2", SRC_CGST = "D3", SRC_SGST = "D4", SRC_CESS = "D5";

        /// <summary>
        /// A GSTIN has 15 characters and starts with a two-digit state code.
        /// </summary>
        private static bool IsGstinWellFormed(string gstin)
        {
            // Null yields false before the length is read. A 15-character value starting with two
            // digits passes, while one of 14 or 16 characters, or one starting with a letter,
            // fails.
            return gstin != null && gstin.Length == 15 && char.IsDigit(gstin[0]) && char.IsDigit(gstin[1]);
        }

        public RepOptionsDTO RepOpt { get { return _repOptions; } set { _repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        /// <summary>
        /// Resets only the options and the layout cache; no per-run totals exist to clear.
        /// </summary>
        public void init(RepOptionsDTO p_RepOpt)
        {
            _repOptions = p_RepOpt;
            _fieldInfos = null;
        }

        public bool generateReport()
        {
            return _repOptions != null;
        }

        /// <summary>
        /// Rebuilt only after init has cleared the cache.
        /// </summary>
        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (_fieldInfos != null) return _fieldInfos;
            _fieldInfos = new List<SRFieldInfoDTO>
            {
                ScreenReportData.Field(1, "GSTIN", 1600, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Field(2, "Party", 2500, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Field(3, "Invoices", 800, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_LONG, true),
                ScreenReportData.Amount(4, "Taxable Value", 1400),
                ScreenReportData.Amount(5, "IGST", 1200),
                ScreenReportData.Amount(6, "CGST", 1200),
                ScreenReportData.Amount(7, "SGST", 1200),
                ScreenReportData.Amount(8, "Cess", 1100),
                ScreenReportData.Amount(9, "Total Tax", 1300),
                ScreenReportData.Field(10, "Remarks", 1300, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
            };
            return _fieldInfos;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            // Trimmed first, so leading or trailing spaces don't push a 15-character GSTIN off
            // length, and the trimmed value is what the row shows.
            string gstin = ScreenReportData.Text(recordset, SRC_GSTIN).Trim();
            double igst = ScreenReportData.Dbl(recordset, SRC_IGST), cgst = ScreenReportData.Dbl(recordset, SRC_CGST),
                sgst = ScreenReportData.Dbl(recordset, SRC_SGST), cess = ScreenReportData.Dbl(recordset, SRC_CESS);
            // The ten cells follow the layout. Remarks stays empty for a well-formed GSTIN and
            // reads Invalid GSTIN otherwise, including for an empty one.
            return ScreenReportData.Row(new List<object>
            {
                gstin, ScreenReportData.Text(recordset, SRC_PARTY), ScreenReportData.Lng(recordset, SRC_INVOICES), ScreenReportData.Dbl(recordset, SRC_TAXABLE),
                igst, cgst, sgst, cess, ScreenReportData.TaxTotal(igst, cgst, sgst, cess), IsGstinWellFormed(gstin) ? "" : "Invalid GSTIN"
            });
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }
    }
}
