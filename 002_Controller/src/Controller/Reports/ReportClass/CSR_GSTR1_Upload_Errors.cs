using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using Controller.DTOs;
using Controller.Interfaces;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Screen report listing GSTR-1 upload errors with per-head error amounts.
    /// </summary>
    public class CSR_GSTR1_Upload_Errors : IScreenReport
    {
        private RepOptionsDTO _repOptions;
        private List<SRFieldInfoDTO> _fieldInfos;
        private List<SRRepDataDTO> _resultList;
        private string _fieldName;
        
        /// <summary>
        /// Error amounts for a single entry: each tax head, the taxable value and the total.
        /// </summary>
        class ErrorAmounts
        {
            public double igstError;
            public double cgstError;
            public double sgstError;
            public double cessError;
            public double taxableError;
            public double totalError;
        }

        public RepOptionsDTO RepOpt { get { return _repOptions; } set { _repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { _repOptions = p_RepOpt; _fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return _repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of an invoice the portal reported: Date1 date, C1 invoice no., C2
        /// party, C3 GSTIN, C4 error, D1 to D5 taxable value, IGST, CGST, SGST/UTGST and cess in the
        /// books, D6 to D10 the same as uploaded.
        /// </summary>
        private static readonly string[] SRC = { "Date1", "C1", "C2", "C3", "C4" };

        private void reset() { _resultList = new List<SRRepDataDTO>(); }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return _fieldInfos ?? (_fieldInfos = SR.Layout("@Date", "Invoice No.", "Party", "GSTIN", "Error", "#Taxable Diff.", "#IGST Diff.", "#CGST Diff.", "#SGST Diff.", "#Cess Diff.", "#Total Diff."));
        }

        /// <summary>
        /// Each difference is the books' figure less the uploaded one; the total covers the taxes.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            ErrorAmounts e = new ErrorAmounts
            {
                taxableError = Math.Round(SR.Dbl(recordset, "D1") - SR.Dbl(recordset, "D6"), 2),
                igstError = Math.Round(SR.Dbl(recordset, "D2") - SR.Dbl(recordset, "D7"), 2),
                cgstError = Math.Round(SR.Dbl(recordset, "D3") - SR.Dbl(recordset, "D8"), 2),
                sgstError = Math.Round(SR.Dbl(recordset, "D4") - SR.Dbl(recordset, "D9"), 2),
                cessError = Math.Round(SR.Dbl(recordset, "D5") - SR.Dbl(recordset, "D10"), 2),
            };
            e.totalError = SR.TaxTotal(e.igstError, e.cgstError, e.sgstError, e.cessError);
            List<object> vals = SR.Values(recordset, getFieldsInfo(), SRC);
            vals[5] = e.taxableError; vals[6] = e.igstError; vals[7] = e.cgstError; vals[8] = e.sgstError; vals[9] = e.cessError; vals[10] = e.totalError;
            SRRepDataDTO row = SR.Row(vals);
            _resultList.Add(row);
            return row;
        }
    }
}
