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
    /// Register of GSTR-2A data, with switches for details and matched entries, read through a
    /// master service repository.
    /// </summary>
    public class CSR_GSTR2ARegister:IScreenReport
    {
        private RepOptionsDTO _repOptions;
        private int _numOfRecords;
        private List<SRFieldInfoDTO> _fieldInfos;
        private bool _showDetails;
        private bool _showMatched;
        private IMasterServiceRepository _MSRepo;

        public RepOptionsDTO RepOpt { get { return _repOptions; } set { _repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { _repOptions = p_RepOpt; _fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return _repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a supplier invoice in GSTR-2A: C1 supplier, C2 GSTIN, C3 invoice
        /// no., Date1 invoice date, D1 to D5 taxable value, IGST, CGST, SGST/UTGST and cess, I1 = 1
        /// when matched with the books.
        /// </summary>
        private static readonly string[] SRC = SR.Join(new[] { "C1", "C2", "C3", "Date1" }, SR.GstSources(1), new string[] { null });

        private void reset() { _numOfRecords = 0; _showDetails = _repOptions.FullDet; _showMatched = _repOptions.Bool1; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return _fieldInfos ?? (_fieldInfos = SR.Layout(SR.Join(new[] { "Supplier", "GSTIN", "Invoice No.", "@Date" }, SR.GST_HEADINGS, new[] { "Status" })));
        }

        /// <summary>
        /// Matched invoices show only with the matched option.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            bool matched = SR.Lng(recordset, "I1") == 1;
            if (matched && !_showMatched) return null;
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            SR.GstTotal(v, 4);
            v[10] = matched ? "Matched" : "Not in Books";
            _numOfRecords++;
            return SR.Row(v);
        }
    }
}
