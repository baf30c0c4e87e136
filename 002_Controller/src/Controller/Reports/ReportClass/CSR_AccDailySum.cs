/*
 * Lists one row per day with its debits, its credits and the running closing balance, after an
 * opening row. The balance carries across calls, so rows must arrive in date order after a single
 * opening row. generateReport clears the balance before each run. init also writes a default
 * voucher type of 15 into the options when none is set.
 */
using System.Collections.Generic;
using Domain.Enums;
using Domain.Entities;
using Domain.Enums.Constants;
using Domain.Inx.Wheat.Constants;
using Domain.Inx.Wheat.Extensions;
using Domain.DTOs;
using Controller.Services;
using Heimdall.DBContext;
using Controller.Helpers;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    public class CSR_AccDailySum : IScreenReport
    {
        private const int DEF_VCHTYPE_0 = 15;
        private RepOptionsDTO repOptions;
        private int recGrp;
        private List<SRFieldInfoDTO> srFields;

        /// <summary>
        /// Recordset columns of a day: I1 = 0 marks the opening balance row (D1 - D2), Date1 the
        /// day, D1 debits, D2 credits.
        /// </summary>
        private const string SRC_ROWTYPE = "I1", SRC_DATE = "Date1", SRC_DR = "D1", SRC_CR = "D2";
        private double balance;

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt)
        {
            repOptions = p_RepOpt;
            srFields = null;
            if (repOptions != null && repOptions.tmpVchType == 0) repOptions.tmpVchType = DEF_VCHTYPE_0;
            balance = 0;
        }

        public bool generateReport()
        {
            if (repOptions == null) return false;
            // Reset here as well as in init, so running the report again starts from zero.
            balance = 0;
            return true;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (srFields != null) return srFields;
            srFields = new List<SRFieldInfoDTO>
            {
                ScreenReportData.Field(1, "Date", 1100, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_DATE),
                ScreenReportData.Amount(2, "Debit", 1400),
                ScreenReportData.Amount(3, "Credit", 1400),
                ScreenReportData.Field(4, "Closing Balance", 1600, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
            };
            return srFields;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            double dr = ScreenReportData.Dbl(recordset, SRC_DR), cr = ScreenReportData.Dbl(recordset, SRC_CR);
            // The opening row also adds its D1 less D2 and so seeds the balance; an opening of 500
            // debit followed by a day of 200 debit and 300 credit shows a balance of 400.
            balance = System.Math.Round(balance + dr - cr, 2);
            // The opening row shows no date and zero amounts, drawn in the static-details style.
            if (ScreenReportData.Lng(recordset, SRC_ROWTYPE) == 0)
                return ScreenReportData.Row(new List<object> { null, 0d, 0d, ScreenReportData.BalanceText(balance) }, SpecialEffectsConstants.SPECIAL_EFFECTS_STATIC_DETAILS);
            return ScreenReportData.Row(new List<object> { ScreenReportData.Date(recordset, SRC_DATE), dr, cr, ScreenReportData.BalanceText(balance) });
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }
    }
}
