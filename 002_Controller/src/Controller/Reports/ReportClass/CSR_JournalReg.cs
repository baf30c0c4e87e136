/*
 * Lists journal lines as voucher rows, each showing its debit, its credit and the running
 * difference of all debits less all credits so far. The totals live in fields, so init and
 * generateReport clear them, and rows must come in display order.
 */
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    public class CSR_JournalReg : IScreenReport
    {
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;
        /// <summary>
        /// The debit and credit totals carried across rows.
        /// </summary>
        double totalDebit;
        double totalCredit;

        /// <summary>
        /// Recordset columns of a journal line: Date1 date, C1 voucher number, C2 account, D1
        /// debit, D2 credit.
        /// </summary>
        const string SRC_DATE = "Date1", SRC_VCHNO = "C1", SRC_ACCOUNT = "C2", SRC_DR = "D1", SRC_CR = "D2", SRC_VCHCODE = "L1";

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt)
        {
            repOptions = p_RepOpt;
            fieldInfos = null;
            totalDebit = 0;
            totalCredit = 0;
        }

        public bool generateReport()
        {
            if (repOptions == null) return false;
            // These are cleared again so that a repeated run starts from zero.
            totalDebit = 0;
            totalCredit = 0;
            return true;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (fieldInfos != null) return fieldInfos;
            fieldInfos = new List<SRFieldInfoDTO>
            {
                ScreenReportData.Field(1, "Date", 1100, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_DATE),
                ScreenReportData.Field(2, "Vch. No.", 1100, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Field(3, "Account", 2800, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Amount(4, "Debit", 1400),
                ScreenReportData.Amount(5, "Credit", 1400),
                ScreenReportData.Field(6, "Dr - Cr", 1400, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
            };
            return fieldInfos;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            double dr = ScreenReportData.Dbl(recordset, SRC_DR), cr = ScreenReportData.Dbl(recordset, SRC_CR);
            // The totals add the unrounded amounts; only the difference shown is rounded.
            totalDebit += dr;
            totalCredit += cr;
            // For example, Dr 1,000, then Cr 400, then Cr 600 show 1,000, 600 and 0. The running
            // figure returns to 0 wherever all lines so far balance.
            return ScreenReportData.VchRow(recordset, SRC_VCHCODE, new List<object>
            {
                ScreenReportData.Date(recordset, SRC_DATE), ScreenReportData.Text(recordset, SRC_VCHNO), ScreenReportData.Text(recordset, SRC_ACCOUNT),
                dr, cr, System.Math.Round(totalDebit - totalCredit, 2)
            });
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }

	}
}
