using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Drill-down summary opened on entry; its 4 amounts fill columns 2 to 5 of 11.
    /// </summary>
    public class CSR_GSTSummary_OnEnter : IScreenReport
    {
        private const int ColumnCount = 11;
        private const int AmountStartColumn = 2;
        private const int AmountColumnCount = 4;
        private RepOptionsDTO _repOptions;
        private List<SRFieldInfoDTO> _fieldInfos;

        public RepOptionsDTO RepOpt { get { return _repOptions; } set { _repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { _repOptions = p_RepOpt; _fieldInfos = null; }
        public bool generateReport() { return _repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a voucher: C1 party, D1 taxable value, D2 tax, D3 cess, D4 invoice
        /// value, Date1 date, C2 voucher type, C3 voucher no., C4 GSTIN, C5 place of supply, C6
        /// remarks, L1 voucher code.
        /// </summary>
        private static readonly string[] SRC = { "C1", "D1", "D2", "D3", "D4", "Date1", "C2", "C3", "C4", "C5", "C6" };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return _fieldInfos ?? (_fieldInfos = SR.Layout("Party", "#Taxable Value", "#Tax", "#Cess", "#Invoice Value", "@Date", "Vch. Type", "Vch. No.", "GSTIN", "Place of Supply", "Remarks"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            return SR.VchRow(recordset, "L1", SR.Values(recordset, getFieldsInfo(), SRC));
        }
    }
}
