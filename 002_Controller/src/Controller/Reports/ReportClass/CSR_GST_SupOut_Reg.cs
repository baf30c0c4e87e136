using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Screen report class; the header and total flags below are single bits (64 and 1), so one row
    /// can carry both.
    /// </summary>
    public class CSR_GST_SupOut_Reg : IScreenReport
    {
        RepOptionsDTO repOptions;
        List<SRFieldInfoDTO> fieldInfos;
        int repMode;
        const int highlightColor = 5592515;
        /// <summary>
        /// 64 is bit 6, which does not overlap totalRowFlag.
        /// </summary>
        const int headerRowFlag = 64;
        /// <summary>
        /// 1 is bit 0; test with a bitwise AND rather than equality when a row may also carry
        /// headerRowFlag.
        /// </summary>
        const int totalRowFlag = 1;

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { repOptions = p_RepOpt; fieldInfos = null; }
        public bool generateReport() { return repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a line: I1 flags (64 heading, 1 total), Date1 date, C1 voucher
        /// no., C2 party, C3 GSTIN, D1 to D5 taxable value, IGST, CGST, SGST/UTGST and cess, L1
        /// voucher code.
        /// </summary>
        static readonly string[] SRC = SR.Join(new[] { "Date1", "C1", "C2", "C3" }, SR.GstSources(1));

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return fieldInfos ?? (fieldInfos = SR.Layout(SR.Join(new[] { "@Date", "Vch. No.", "Party", "GSTIN" }, SR.GST_HEADINGS)));
        }

        /// <summary>
        /// The flags are bits, so a line can be both heading and total.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            long flags = SR.Lng(recordset, "I1");
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            SR.GstTotal(v, 4);
            if ((flags & totalRowFlag) != 0) return SR.Row(v, SpecialEffectsConstants.SPECIAL_EFFECTS_TOTALS);
            if ((flags & headerRowFlag) != 0) return SR.Row(v, SpecialEffectsConstants.SPECIAL_EFFECTS_HEADING);
            return SR.VchRow(recordset, "L1", v);
        }
	}
}
