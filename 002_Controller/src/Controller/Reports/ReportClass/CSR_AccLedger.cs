/*
 * Produces a ledger: an opening balance row, then one row per voucher entry. Each entry row shows
 * date, type, number, particulars, debit, credit, the running balance and a short narration. The
 * opening row sets totOpen and totClose, and every later row adds its debit and takes off its
 * credit, so rows must come in date order after the opening. A balance reads as an absolute amount
 * followed by Dr, or by Cr when negative. generateReport resets the running totals and counts
 * before each run.
 */
using System.Collections.Generic;
using Domain.Enums;
using Domain.Entities;
using Domain.DTOs;
using Controller.Services;
using Controller.Helpers;
using Domain.Enums.Constants;
using Heimdall.DBContext;
using Domain.Inx.Wheat.Constants;
using Domain.Inx.Wheat.Extensions;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    public class CSR_AccLedger : IScreenReport
    {
        private string dispApplicCrWord;
        private bool isChequeInABC;
        private bool isUpdateClsBal;
        private readonly TranServices tranService;
        private double totPOpen;
        private double totPClose;
        private double totPOpenFC;
        private double totPCloseFC;
        private double totOpen;
        private double totClose;
        private int nextDR;
        private int nextCR;
        private int nextStat;
        private RepOptionsDTO rO;
        private int recGrp;
        private List<SRFieldInfoDTO> srFields;

        /// <summary>
        /// Recordset columns of a ledger line. I1 = 0 marks the opening balance (D1 - D2); other
        /// lines carry Date1 date, C1 voucher type, C2 voucher number, C3 particulars, C4 short
        /// narration, D1 debit and D2 credit.
        /// </summary>
        private const string SRC_ROWTYPE = "I1", SRC_DATE = "Date1", SRC_VCHTYPE = "C1", SRC_VCHNO = "C2", SRC_PARTICULARS = "C3",
            SRC_NARRATION = "C4", SRC_DR = "D1", SRC_CR = "D2", SRC_VCHCODE = "L1";

        public RepOptionsDTO RepOpt { get { return rO; } set { rO = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt)
        {
            rO = p_RepOpt;
            srFields = null;
            // Credit balances carry this word; debit and zero balances read Dr.
            dispApplicCrWord = "Cr";
            resetTotals();
        }

        private void resetTotals()
        {
            totOpen = totClose = 0;
            nextDR = nextCR = nextStat = 0;
        }

        public bool generateReport()
        {
            if (rO == null) return false;
            resetTotals();
            return true;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (srFields != null) return srFields;
            srFields = new List<SRFieldInfoDTO>(ScreenReportData.VoucherFields())
            {
                ScreenReportData.Field(4, "Particulars", 2800, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Amount(5, "Debit", 1400),
                ScreenReportData.Amount(6, "Credit", 1400),
                ScreenReportData.Field(7, "Balance", 1600, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Field(8, "Narration", 2500, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
            };
            return srFields;
        }

        private string balanceText(double bal)
        {
            // The invariant culture keeps a point as the decimal mark: -1250.5 gives "1250.50 Cr"
            // and 0 gives "0.00 Dr".
            return System.Math.Abs(bal).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " " + (bal < 0 ? dispApplicCrWord : "Dr");
        }

        /// <summary>
        /// The opening line sets the balance brought forward; each entry moves the running balance
        /// by its debit less its credit. nextDR and nextCR count the debit and credit entries.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            double dr = ScreenReportData.Dbl(recordset, SRC_DR), cr = ScreenReportData.Dbl(recordset, SRC_CR);
            // I1 = 0 marks the opening row; any other value is an entry.
            if (ScreenReportData.Lng(recordset, SRC_ROWTYPE) == 0)
            {
                // An opening of D1 300 and D2 500 gives -200, shown as 200 in the credit column
                // and as "200.00 Cr".
                totOpen = System.Math.Round(dr - cr, 2);
                totClose = totOpen;
                return ScreenReportData.Row(new List<object> { null, "", "", "Opening Balance", totOpen > 0 ? totOpen : 0d, totOpen < 0 ? -totOpen : 0d, balanceText(totOpen), "" },
                    SpecialEffectsConstants.SPECIAL_EFFECTS_STATIC_DETAILS);
            }
            // An entry with both sides non-zero counts in both tallies.
            if (dr != 0) nextDR++;
            if (cr != 0) nextCR++;
            // Rounding at each step stops small floating errors from building up over a long
            // ledger.
            totClose = System.Math.Round(totClose + dr - cr, 2);
            // VchRow ties the row to its voucher code from L1; the opening row uses Row because it
            // has no voucher.
            return ScreenReportData.VchRow(recordset, SRC_VCHCODE, new List<object>
            {
                ScreenReportData.Date(recordset, SRC_DATE), ScreenReportData.Text(recordset, SRC_VCHTYPE), ScreenReportData.Text(recordset, SRC_VCHNO),
                ScreenReportData.Text(recordset, SRC_PARTICULARS), dr, cr, balanceText(totClose), ScreenReportData.Text(recordset, SRC_NARRATION)
            });
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }
    }
}
