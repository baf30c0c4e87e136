using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// GSTR-1 reconciliation screen with switches for details, amended, mismatched and uploaded
    /// entries.
    /// </summary>
    public class CSR_GSTR1_Reconcile:IScreenReport
    {
        private const long ErrorColor = 255L;
        private const long HighlightFlag = 64L;
        private bool _showDetails;
        private bool _showAmended;
        private bool _showMismatchOnly;
        private bool _showUploaded;
        private RepOptionsDTO _repOptions;
        private List<SRFieldInfoDTO> _fieldInfos;

        public RepOptionsDTO RepOpt { get { return _repOptions; } set { _repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { _repOptions = p_RepOpt; _fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return _repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of an invoice: Date1 date, C1 invoice no., C2 party, C3 GSTIN, D1
        /// invoice value in the books, D2 as uploaded, I1 = 1 when it has been uploaded, L1
        /// voucher code.
        /// </summary>
        private static readonly string[] SRC = { "Date1", "C1", "C2", "C3", "D1", "D2" };

        private void reset() { _showDetails = _repOptions.FullDet; _showAmended = _repOptions.IncludeReturn; _showMismatchOnly = _repOptions.Bool1; _showUploaded = _repOptions.Bool2; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return _fieldInfos ?? (_fieldInfos = SR.Layout("@Date", "Invoice No.", "Party", "GSTIN", "#Books", "#Uploaded", "#Difference", "Status"));
        }

        /// <summary>
        /// Status: not uploaded, matched (difference under a rupee) or mismatch. Uploaded invoices
        /// show only with the uploaded option, matched ones not with the mismatch option.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> vals = SR.Values(recordset, getFieldsInfo(), SRC);
            bool uploaded = SR.Lng(recordset, "I1") == 1;
            double diff = Math.Round((double)vals[4] - (double)vals[5], 2);
            string status = !uploaded ? "Not Uploaded" : Math.Abs(diff) < 1 ? "Matched" : "Mismatch";
            if (uploaded && !_showUploaded && status == "Matched") return null;
            if (status == "Matched" && _showMismatchOnly) return null;
            vals[6] = diff; vals[7] = status;
            return SR.VchRow(recordset, "L1", vals, status == "Matched" ? 0 : SpecialEffectsConstants.SPECIAL_EFFECTS_SUB_DETAILS);
        }
    }
}
