using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// GSTR-2 party-wise detail report over a month range that keeps column totals.
    /// </summary>
    public class CSR_GSTR2_PartyWiseDet : IScreenReport
    {
        /// <summary>
        /// Colour used to mark mismatched rows.
        /// </summary>
        private const long MismatchColor = 7697919L;
        private RepOptionsDTO _repOptions;
        private List<SRFieldInfoDTO> _fieldInfos;
        private int _fromMonth;
        private int _toMonth;
        private string _fromPeriod;
        private string _toPeriod;
        private bool _showDetails;
        private double[] _totals;

        public RepOptionsDTO RepOpt { get { return _repOptions; } set { _repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { _repOptions = p_RepOpt; _fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return _repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a line: I2 line kind (heading, detail, total), C1 party, C2
        /// GSTIN, D1 taxable value and D2 tax in the books, D3 taxable value and D4 tax in
        /// GSTR-2A/2B.
        /// </summary>
        private static readonly string[] SRC = { "C1", "C2", "D1", "D2", "D3", "D4" };

        private void reset() { _totals = new double[6]; _showDetails = _repOptions.FullDet; _fromMonth = _repOptions.StartMonth; _toMonth = _repOptions.EndMonth; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return _fieldInfos ?? (_fieldInfos = SR.Layout("Party", "GSTIN", "#Taxable (Books)", "#Tax (Books)", "#Taxable (Portal)", "#Tax (Portal)", "#Taxable Diff.", "#Tax Diff.", "Status"));
        }

        /// <summary>
        /// The differences are the books less the portal; the total line shows the column totals.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            SRRepDataDTO row = SR.SectionLine(recordset, getFieldsInfo(), SRC, 2, _totals);
            List<object> v = row.RepFields;
            if (v[2] is double && v[4] is double)
            {
                double dAmt = Math.Round((double)v[2] - (double)v[4], 2), dTax = Math.Round((double)v[3] - (double)v[5], 2);
                v[6] = dAmt; v[7] = dTax;
                if (row.SpecialEffects == 0) { v[8] = Math.Abs(dAmt) < 1 && Math.Abs(dTax) < 1 ? "Matched" : "Mismatch"; _totals[4] += dAmt; _totals[5] += dTax; }
            }
            return row;
        }
    }
}
