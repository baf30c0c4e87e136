/*
 * Shows a day book: one row per voucher line with date, voucher type and number, account, debit
 * and credit. Each row passes through VchRow with the voucher code from L1. No running total is
 * kept, so every row is worked out from its own record alone. The field list is built once per
 * init and then reused.
 */
using System.Collections.Generic;
using System.Data.OleDb;
using Domain.DTOs;
using Domain.Entities;
using Domain.Enums;
using Domain.Enums.Constants;
using Domain.Inx.Wheat.Constants;
using Domain.Inx.Wheat.Extensions;
using Heimdall.DBContext;
using Controller.Services;
using Controller.Helpers;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    public class CSR_AccDayBook : IScreenReport
    {
        private double totPOpen;
        private double totPClose;
        private double totOpen;
        private double totClose;
        private int nextDR;
        private int nextCR;
        private RepOptionsDTO rO;
        private int recGrp;
        private List<SRFieldInfoDTO> srFields;

        /// <summary>
        /// Recordset columns of a day-book line: Date1 date, C1 voucher type, C2 voucher number, C3
        /// account, D1 debit, D2 credit.
        /// </summary>
        private const string SRC_DATE = "Date1", SRC_VCHTYPE = "C1", SRC_VCHNO = "C2", SRC_ACCOUNT = "C3", SRC_DR = "D1", SRC_CR = "D2", SRC_VCHCODE = "L1";

        public RepOptionsDTO RepOpt { get { return rO; } set { rO = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt)
        {
            rO = p_RepOpt;
            srFields = null;
        }

        public bool generateReport()
        {
            // Without options there is nothing to run, so false stops the report.
            if (rO == null) return false;
            return true;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (srFields != null) return srFields;
            // The shared voucher columns come first, and the columns added here are numbered from
            // 4 on.
            srFields = new List<SRFieldInfoDTO>(ScreenReportData.VoucherFields())
            {
                ScreenReportData.Field(4, "Account", 2800, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Amount(5, "Debit", 1400),
                ScreenReportData.Amount(6, "Credit", 1400),
            };
            return srFields;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            // The values follow the field order: the three voucher columns, then account, debit
            // and credit.
            return ScreenReportData.VchRow(recordset, SRC_VCHCODE, new List<object>
            {
                ScreenReportData.Date(recordset, SRC_DATE), ScreenReportData.Text(recordset, SRC_VCHTYPE), ScreenReportData.Text(recordset, SRC_VCHNO),
                ScreenReportData.Text(recordset, SRC_ACCOUNT), ScreenReportData.Dbl(recordset, SRC_DR), ScreenReportData.Dbl(recordset, SRC_CR)
            });
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }
    }
}
