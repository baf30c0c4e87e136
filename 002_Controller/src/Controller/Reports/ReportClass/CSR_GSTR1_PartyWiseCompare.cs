using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using Controller.DTOs;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Party-wise comparison report for GSTR-1 that can show mismatches only.
    /// </summary>
    public class CSR_GSTR1_PartyWiseCompare:IScreenReport
    {
        /// <summary>
        /// The colour values and highlight flag are long constants.
        /// </summary>
        private const long ErrorColor = 255L;
        private const long WarningColor = 33023L;
        private const long HighlightFlag = 64L;
        private bool _showDetails;
        private bool _showAmended;
        private bool _showMismatchOnly;
        private RepOptionsDTO _repOptions;
        private List<SRFieldInfoDTO> _fieldInfos;

        public RepOptionsDTO RepOpt { get { return _repOptions; } set { _repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { _repOptions = p_RepOpt; _fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return _repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a party: C1 party, C2 GSTIN, D1 taxable value and D2 tax in the
        /// books, D3 taxable value and D4 tax as uploaded.
        /// </summary>
        private static readonly string[] SRC = { "C1", "C2", "D1", "D3", null, "D2", "D4", null, null };

        private void reset() { _showDetails = _repOptions.FullDet; _showAmended = _repOptions.IncludeReturn; _showMismatchOnly = _repOptions.Bool1; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return _fieldInfos ?? (_fieldInfos = SR.Layout("Party", "GSTIN", "#Taxable (Books)", "#Taxable (Uploaded)", "#Difference", "#Tax (Books)", "#Tax (Uploaded)", "#Difference", "Status"));
        }

        /// <summary>
        /// A party matches when neither its taxable value nor its tax differ by a rupee or more;
        /// with the mismatch option only the others are shown.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> vals = SR.Values(recordset, getFieldsInfo(), SRC);
            double dTax = Math.Round((double)vals[2] - (double)vals[3], 2), dAmt = Math.Round((double)vals[5] - (double)vals[6], 2);
            bool match = Math.Abs(dTax) < 1 && Math.Abs(dAmt) < 1;
            if (match && _showMismatchOnly) return null;
            vals[4] = dTax; vals[7] = dAmt; vals[8] = match ? "Matched" : "Mismatch";
            return SR.Row(vals, match ? 0 : SpecialEffectsConstants.SPECIAL_EFFECTS_SUB_DETAILS);
        }
    }
}
