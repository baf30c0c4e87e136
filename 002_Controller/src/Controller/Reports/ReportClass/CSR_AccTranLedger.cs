/*
 * Lists vouchers line by line with account, debit and credit, and shows date, type and number only
 * on a voucher's first line. lastVch remembers the previous line's voucher code, so the lines of
 * one voucher must come together. receiptGroup counts the vouchers seen.
 */
using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Domain.Enums;
using Domain.Enums.Constants;
using Domain.Inx.Wheat.Constants;
using Domain.Inx.Wheat.Extensions;
using Domain.DTOs;
using Controller.Services;
using Domain.Entities;
using Controller.Helpers;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    public class CSR_AccTranLedger : IScreenReport
    {
        private readonly TranServices tranService;
        private RepOptionsDTO repOption;
        private int receiptGroup;
        private List<SRFieldInfoDTO> srFields;

        public RepOptionsDTO RepOpt { get { return repOption; } set { repOption = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { repOption = p_RepOpt; srFields = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return repOption != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a voucher line: Date1 date, C1 voucher type, C2 voucher no., C3
        /// account, D1 debit, D2 credit, L1 voucher code.
        /// </summary>
        private const string SRC_VCHCODE = "L1";
        private static readonly string[] SRC = { "Date1", "C1", "C2", "C3", "D1", "D2" };
        private long lastVch;

        /// <summary>
        /// Cleared by init only, not by generateReport.
        /// </summary>
        private void reset() { lastVch = 0; receiptGroup = 0; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (srFields != null) return srFields;
            srFields = SR.VoucherFields();
            srFields.Add(SR.TextCol(4, "Account", 2800));
            srFields.Add(SR.Amount(5, "Debit", 1400));
            srFields.Add(SR.Amount(6, "Credit", 1400));
            return srFields;
        }

        /// <summary>
        /// The date, type and number are shown on a voucher's first line only; receiptGroup counts
        /// the vouchers.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> vals = SR.Values(recordset, getFieldsInfo(), SRC);
            long vch = SR.Lng(recordset, SRC_VCHCODE);
            // A code of 0 never counts as a repeat; codes 7, 7, 9 give headers on the first and
            // third lines and a count of 2.
            if (vch != 0 && vch == lastVch) { vals[0] = null; vals[1] = ""; vals[2] = ""; }
            else receiptGroup++;
            lastVch = vch;
            // Blanked lines still carry their voucher code through VchRow.
            return SR.VchRow(recordset, SRC_VCHCODE, vals);
        }
    }
}
