/*
 * Builds a cash or bank book. A brought-forward row (I1 = 0) seeds the balance, later entries add
 * receipts and payments, and each row shows the balance so far. Totals live on the instance, and
 * init and generateReport both clear them through resetTotals. A run must therefore start with one
 * of those calls and feed rows in order, brought-forward first. The layout is cached, and building
 * it sets the receipt and payment column numbers.
 */
using Controller.DTOs;
using Controller.Services;
using Domain.Issues;
using Domain.Masters;
using Domain.Reporting;
using Domain.Services;
using Domain.Utility;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Controller.Reports.ReportClass
{
    public class CSR_CashBankBook : IScreenReport
    {
        bool bActive;
        readonly TranServices mTranServ;
        /// <summary>
        /// The grand totals include the brought-forward amounts, while the BF pair keeps only the
        /// brought-forward part.
        /// </summary>
        double mGrandDr, mGrandCr, mGrandBFDr, mGrandBFCr;
        /// <summary>
        /// The period totals cover only the entries after the brought-forward row.
        /// </summary>
        double mTotDr, mTotCr;
        int iColDr, iColCr;
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;

        /// <summary>
        /// Recordset columns of a cash or bank entry. I1 = 0 marks the balance brought forward
        /// (D1 debit, D2 credit); other lines carry Date1 date, C1 particulars, C2 voucher number,
        /// D1 receipt (debit) and D2 payment (credit).
        /// </summary>
        const string SRC_ROWTYPE = "I1", SRC_DATE = "Date1", SRC_PARTICULARS = "C1", SRC_VCHNO = "C2", SRC_DR = "D1", SRC_CR = "D2", SRC_VCHCODE = "L1";

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt)
        {
            mRepOptions = p_RepOpt;
            mFieldList = null;
            resetTotals();
        }

        void resetTotals()
        {
            mGrandDr = mGrandCr = mGrandBFDr = mGrandBFCr = mTotDr = mTotCr = 0;
            bActive = false;
        }

        public bool generateReport()
        {
            if (mRepOptions == null) return false;
            // resetTotals clears bActive, so bActive is set only after the reset.
            resetTotals();
            bActive = true;
            return true;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (mFieldList != null) return mFieldList;
            iColDr = 4;
            iColCr = 5;
            mFieldList = new List<SRFieldInfoDTO>
            {
                ScreenReportData.Field(1, "Date", 1100, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_DATE),
                ScreenReportData.Field(2, "Particulars", 2800, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Field(3, "Vch. No.", 1100, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Field(iColDr, "Receipt", 1400, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
                ScreenReportData.Field(iColCr, "Payment", 1400, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
                ScreenReportData.Field(6, "Balance", 1500, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
            };
            return mFieldList;
        }

        /// <summary>
        /// The brought-forward line starts the grand totals; each entry adds to the period totals
        /// and the grand totals, and the balance is grand receipts less grand payments.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            double dr = ScreenReportData.Dbl(recordset, SRC_DR), cr = ScreenReportData.Dbl(recordset, SRC_CR);
            // Every row whose I1 is 0 is treated as brought forward. If several come, all of their
            // amounts add up.
            if (ScreenReportData.Lng(recordset, SRC_ROWTYPE) == 0)
            {
                mGrandBFDr += dr;
                mGrandBFCr += cr;
                mGrandDr += dr;
                mGrandCr += cr;
                // The brought-forward row has no date or voucher number, and it is sent with Row
                // rather than VchRow, so it is linked to no voucher.
                return ScreenReportData.Row(new List<object> { null, "Balance B/F", "", dr, cr, System.Math.Round(mGrandDr - mGrandCr, 2) },
                    SpecialEffectsConstants.SPECIAL_EFFECTS_STATIC_DETAILS);
            }
            mTotDr += dr;
            mTotCr += cr;
            mGrandDr += dr;
            mGrandCr += cr;
            // Balance = grand receipts − grand payments. For example, a B/F debit of 10000, then a
            // receipt of 2500 and a payment of 4000, give balances of 10000, 12500 and 8500.
            return ScreenReportData.VchRow(recordset, SRC_VCHCODE, new List<object>
            {
                ScreenReportData.Date(recordset, SRC_DATE), ScreenReportData.Text(recordset, SRC_PARTICULARS), ScreenReportData.Text(recordset, SRC_VCHNO),
                dr, cr, System.Math.Round(mGrandDr - mGrandCr, 2)
            });
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }
    } // end public class CSR_CashBankBook 
} // end namespace Controller.Reports.ReportClass 
