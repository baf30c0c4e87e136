using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Screen report for the input credit claim register, with a record count and a details switch.
    /// </summary>
    public class CSR_GSTInputClaimReg : IScreenReport
    {
        private RepOptionsDTO _repOptions;
        private List<SRFieldInfoDTO> _fieldInfos;

        private int _numOfRecords;
        private bool _showDetails;

        public RepOptionsDTO RepOpt { get { return _repOptions; } set { _repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { _repOptions = p_RepOpt; _fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return _repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a purchase: Date1 date, C1 voucher no., C2 supplier, C3 GSTIN, D1
        /// to D5 taxable value, IGST, CGST, SGST/UTGST and cess, D6 input tax claimed so far, L1
        /// voucher code.
        /// </summary>
        private static readonly string[] SRC = SR.Join(new[] { "Date1", "C1", "C2", "C3" }, SR.GstSources(1), new[] { "D6", null });

        private void reset() { _numOfRecords = 0; _showDetails = _repOptions.FullDet; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return _fieldInfos ?? (_fieldInfos = SR.Layout(SR.Join(new[] { "@Date", "Vch. No.", "Supplier", "GSTIN" }, SR.GST_HEADINGS, new[] { "#Claimed", "#To Claim" })));
        }

        /// <summary>
        /// Still to claim: the tax of the purchase less what has been claimed; without details
        /// fully claimed purchases are left out.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            SR.GstTotal(v, 4);
            double pending = Math.Round((double)v[9] - (double)v[10], 2);
            if (pending == 0 && !_showDetails) return null;
            v[11] = pending;
            _numOfRecords++;
            return SR.VchRow(recordset, "L1", v);
        }
    }
}
