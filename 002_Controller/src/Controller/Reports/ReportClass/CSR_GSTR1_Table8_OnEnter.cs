/*
 * Shows nil rated, exempted and non-GST supplies for GSTR-1, with a total on each line.
 * getSRRepData fills the four source columns and sums the three amounts into the fifth. Depending
 * on L1, it returns either a row tied to a voucher or a plain summary row. The cached layout and a
 * row counter are all it keeps between calls.
 */
using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using Controller.DTOs;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    public class CSR_GSTR1_Table8_OnEnter:IScreenReport
    {
        /// <summary>
        /// Compared with 2 when choosing a summary row's effect.
        /// </summary>
        private const int DetailLevel = 2;
        private RepOptionsDTO _repOptions;
        private int _numOfRecords;
        private List<SRFieldInfoDTO> _fieldInfos;

        public RepOptionsDTO RepOpt { get { return _repOptions; } set { _repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { _repOptions = p_RepOpt; _fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return _repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a line: C1 description (inter or intra state, registered or not),
        /// D1 nil rated, D2 exempted, D3 non-GST supplies, L1 voucher code (0 on a summary line).
        /// </summary>
        private static readonly string[] SRC = { "C1", "D1", "D2", "D3" };

        private void reset() { _numOfRecords = 0; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            // SRC fills the first four columns; the fifth, Total, is set in getSRRepData.
            return _fieldInfos ?? (_fieldInfos = SR.Layout("Description", "#Nil Rated", "#Exempted", "#Non-GST", "#Total"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> vals = SR.Values(recordset, getFieldsInfo(), SRC);
            // For example, 100.10 nil rated, 200.20 exempted and 0 non-GST give 300.30.
            vals[4] = Math.Round((double)vals[1] + (double)vals[2] + (double)vals[3], 2);
            _numOfRecords++;
            // A non-zero L1 makes a voucher-linked row. Zero marks a summary line, which gets
            // effect 0 because DetailLevel is 2.
            return SR.Lng(recordset, "L1") != 0 ? SR.VchRow(recordset, "L1", vals) : SR.Row(vals, DetailLevel == 2 ? 0 : SpecialEffectsConstants.SPECIAL_EFFECTS_SUB_DETAILS);
        }
    }
}
