/*
 * Lists parties with their Udyam registration number, enterprise type and the amount outstanding
 * to them. A remark flags a missing or malformed number. Each line depends only on its own row.
 */
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    public class CSR_MSMEDet : IScreenReport
    {
        RepOptionsDTO repOptions;
        List<SRFieldInfoDTO> fieldInfos;

        /// <summary>
        /// Recordset columns of a party: C1 party, C2 Udyam registration number, C3 enterprise
        /// type (Micro, Small or Medium), D1 amount outstanding to it.
        /// </summary>
        const string SRC_PARTY = "C1", SRC_REGNO = "C2", SRC_TYPE = "C3", SRC_OUTSTANDING = "D1";

        /// <summary>
        /// A Udyam registration number reads UDYAM-SS-00-0000000 (state letters, district digits,
        /// serial).
        /// </summary>
        static bool IsUdyamNoWellFormed(string regNo)
        {
            // The pattern is anchored at both ends and matches upper-case letters only, so lower
            // case, spaces or extra characters make a number fail.
            return System.Text.RegularExpressions.Regex.IsMatch(regNo, "^UDYAM-[A-Z]{2}-[0-9]{2}-[0-9]{7}$");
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
                ScreenReportData.Field(2, "Udyam Reg. No.", 2000, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Field(3, "Type", 900, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Amount(4, "Outstanding", 1400),
                ScreenReportData.Field(5, "Remarks", 1600, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
            };
            return fieldInfos;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            // The number is read with Code, the same reader used for the PAN.
            string regNo = ScreenReportData.Code(recordset, SRC_REGNO);
            // There are three outcomes: an empty number gives "Not Registered", a well-formed one
            // gives an empty remark, and anything else gives "Invalid Reg. No.".
            string remarks = regNo.Length == 0 ? "Not Registered" : IsUdyamNoWellFormed(regNo) ? "" : "Invalid Reg. No.";
            // The registration number is shown exactly as read, even when it fails the check.
            return ScreenReportData.Row(new List<object>
            {
                ScreenReportData.Text(recordset, SRC_PARTY), regNo, ScreenReportData.Text(recordset, SRC_TYPE), ScreenReportData.Dbl(recordset, SRC_OUTSTANDING), remarks
            });
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }

	}
}
