/*
 * Checks the PAN entered for each party and marks it as Not Given, Valid or Invalid. Each line
 * depends only on its own row, and the three-column layout is cached until init clears it.
 */
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    public class CSR_PANAudit : IScreenReport
    {
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;

        /// <summary>
        /// Recordset columns of a party: C1 party, C2 its PAN as entered.
        /// </summary>
        const string SRC_PARTY = "C1", SRC_PAN = "C2";

        /// <summary>
        /// A PAN is five letters, four digits and a letter, e.g. ABCDE1234F.
        /// </summary>
        static bool IsPanWellFormed(string pan)
        {
            // The pattern is anchored at both ends, so the PAN must be exactly ten characters in
            // upper case. A lower-case or padded entry fails.
            return System.Text.RegularExpressions.Regex.IsMatch(pan, "^[A-Z]{5}[0-9]{4}[A-Z]$");
        }

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt)
        {
            repOptions = p_RepOpt;
            fieldInfos = null;
        }

        public bool generateReport()
        {
            return repOptions != null;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (fieldInfos != null) return fieldInfos;
            fieldInfos = new List<SRFieldInfoDTO>
            {
                ScreenReportData.Field(1, "Party", 2800, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Field(2, "PAN", 1300, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Field(3, "Status", 1200, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
            };
            return fieldInfos;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            // The PAN is read with Code; an empty result counts as not given.
            string pan = ScreenReportData.Code(recordset, SRC_PAN);
            // Only a non-empty PAN is tested against the pattern.
            string status = pan.Length == 0 ? "Not Given" : IsPanWellFormed(pan) ? "Valid" : "Invalid";
            // The PAN is shown as read, even when it is invalid.
            return ScreenReportData.Row(new List<object> { ScreenReportData.Text(recordset, SRC_PARTY), pan, status });
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }

	}
}
