/*
 * Reconciles amounts in the books against those in a filed return, line by line, and adds a
 * difference column. Each line goes through SectionLine with the _tot array, and the difference is
 * then worked out on the returned row. Detail lines also add their difference to _tot[2]. init
 * must first run with options so that _tot exists.
 */
using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    public class CSR_GSTRtnReconSum:IScreenReport
    {
        private RepOptionsDTO _repOptions;
        private List<SRFieldInfoDTO> _fieldInfos;
        private bool _showDetails;

        public RepOptionsDTO RepOpt { get { return _repOptions; } set { _repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { _repOptions = p_RepOpt; _fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return _repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a line: I2 line kind (heading, detail, total), C1 particulars, D1
        /// amount in the books, D2 as filed (or on the portal).
        /// </summary>
        private static readonly string[] SRC = { "C1", "D1", "D2" };
        /// <summary>
        /// Three slots; this class itself adds only to index 2, the running difference.
        /// </summary>
        private double[] _tot;

        private void reset() { _showDetails = _repOptions.FullDet; _tot = new double[3]; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return _fieldInfos ?? (_fieldInfos = SR.Layout("Particulars", "#Books", "#Return", "#Difference"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            // Amounts start at index 1, after the particulars.
            SRRepDataDTO row = SR.SectionLine(recordset, getFieldsInfo(), SRC, 1, _tot);
            List<object> v = row.RepFields;
            // Lines whose amount cells don't both hold doubles keep the difference cell as
            // SectionLine left it.
            if (v[1] is double && v[2] is double)
            {
                // For example, books 1000.00 and return 950.50 give 49.50.
                v[3] = Math.Round((double)v[1] - (double)v[2], 2);
                // Only lines with effect 0 add to the sum, so heading and total lines don't count
                // into it.
                if (row.SpecialEffects == 0) _tot[2] += (double)v[3];
            }
            return row;
        }
    }
}
