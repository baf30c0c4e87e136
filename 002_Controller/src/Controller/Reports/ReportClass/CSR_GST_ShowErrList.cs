/*
 * Lists GST errors one per voucher, with a running serial number, date, voucher type and number,
 * party and the error text. The leading null in SRC leaves column 0 for the serial. getSRRepData
 * fills that column from _currentLine before returning a voucher-linked row. Numbering starts at
 * FirstLine and restarts when init gets options.
 */
using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    public class CSR_GST_ShowErrList : IScreenReport
    {
        private RepOptionsDTO _repOptions;
        private List<SRFieldInfoDTO> _fieldInfos;
        private int _currentLine;
        
        const int ErrorColor = 5592515;
        const int HighlightFlag = 64;
        const int FirstLine = 1;

        public RepOptionsDTO RepOpt { get { return _repOptions; } set { _repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { _repOptions = p_RepOpt; _fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return _repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of an error: Date1 date, C1 voucher type, C2 voucher no., C3 party,
        /// C4 error, L1 voucher code.
        /// </summary>
        private static readonly string[] SRC = { null, "Date1", "C1", "C2", "C3", "C4" };

        /// <summary>
        /// Numbering starts at 1 on each run.
        /// </summary>
        private void reset() { _currentLine = FirstLine; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return _fieldInfos ?? (_fieldInfos = SR.Layout("!S.No.", "@Date", "Vch. Type", "Vch. No.", "Party", "Error"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            // Post-increment, so the first row gets 1, the next 2, and so on; the number is stored
            // as a long.
            v[0] = (long)_currentLine++;
            return SR.VchRow(recordset, "L1", v);
        }
    }
}
