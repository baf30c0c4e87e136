using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Party-wise detail report for GSTR-1, with switches for details and amended entries.
    /// </summary>
    public class CSR_GSTR1_PartyWiseDet:IScreenReport
    {
        private bool _showDetails;
        private bool _showAmended;
        private RepOptionsDTO _repOptions;
        private List<SRFieldInfoDTO> _fieldInfos;

        public RepOptionsDTO RepOpt { get { return _repOptions; } set { _repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { _repOptions = p_RepOpt; _fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return _repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of an invoice: C1 party, C2 GSTIN, Date1 date, C3 invoice no., I1 = 1
        /// for an amendment, D1 to D5 taxable value, IGST, CGST, SGST/UTGST and cess, L1 voucher
        /// code.
        /// </summary>
        private static readonly string[] SRC = SR.Join(new[] { "C1", "C2", "Date1", "C3" }, SR.GstSources(1));
        private string _curParty;

        private void reset() { _showDetails = _repOptions.FullDet; _showAmended = _repOptions.IncludeReturn; _curParty = null; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return _fieldInfos ?? (_fieldInfos = SR.Layout(SR.Join(new[] { "Party", "GSTIN", "@Date", "Invoice No." }, SR.GST_HEADINGS)));
        }

        /// <summary>
        /// Amendments are left out unless asked for; the party and GSTIN show on the party's first
        /// invoice.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            if (SR.Lng(recordset, "I1") == 1 && !_showAmended) return null;
            List<object> vals = SR.Values(recordset, getFieldsInfo(), SRC);
            SR.GstTotal(vals, 4);
            string party = (string)vals[0] + "|" + vals[1];
            if (party == _curParty) { vals[0] = ""; vals[1] = ""; } else _curParty = party;
            return SR.VchRow(recordset, "L1", vals);
        }
    }
}
