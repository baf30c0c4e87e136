/*
 * Shows B2C (others) sales for GSTR-1, one row per place of supply and tax rate, with the taxable
 * value, tax heads and total tax. Each line is copied into the layout by position through SRC, and
 * GstTotal fills the total. A counter records how many rows were made since init last ran with
 * options.
 */
using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using Controller.DTOs;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    public class CSR_GSTR1_Table7And10_OnEnter:IScreenReport
    {
        private RepOptionsDTO _repOptions;
        private int _numOfRecords;
        private List<SRFieldInfoDTO> _fieldInfos;

        public RepOptionsDTO RepOpt { get { return _repOptions; } set { _repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { _repOptions = p_RepOpt; _fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return _repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a B2C (others) line: C1 place of supply, D10 tax rate, D1 to D5
        /// taxable value, IGST, CGST, SGST/UTGST and cess.
        /// </summary>
        private static readonly string[] SRC = SR.Join(new[] { "C1", "D10" }, SR.GstSources(1));

        private void reset() { _numOfRecords = 0; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            // Place of supply and rate are the two leading columns, followed by the GST headings
            // that the GstSources part of SRC feeds.
            return _fieldInfos ?? (_fieldInfos = SR.Layout(SR.Join(new[] { "Place of Supply", "%Rate" }, SR.GST_HEADINGS)));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> vals = SR.Values(recordset, getFieldsInfo(), SRC);
            // Amounts begin at index 2, right after place of supply and rate.
            SR.GstTotal(vals, 2);
            _numOfRecords++;
            return SR.Row(vals);
        }
    }
}
