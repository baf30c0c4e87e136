using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Domain.DTOs;
using Domain.Entities;
using Domain.Enums;
using Domain.Enums.Constants;
using Domain.Inx.Wheat.Constants;
using Domain.Inx.Wheat.Extensions;
using Controller.Services;
using Heimdall.DBContext;
using Controller.Helpers;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Consolidated account summary.
    /// </summary>
    public class CSR_AccConSum : IScreenReport
    {
        /// <summary>
        /// Voucher type used when none is selected.
        /// </summary>
        private const int DEF_VCHTYPE_0 = 15;
        private RepOptionsDTO rOpt;
        private int recGrp;
        private List<SRFieldInfoDTO> srFields;

        public RepOptionsDTO RepOpt { get { return rOpt; } set { rOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { rOpt = p_RepOpt; srFields = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return rOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of an account: C1 account, C2 company (or branch) the figures come
        /// from, D1 opening balance (debit positive), D2 debits, D3 credits.
        /// </summary>
        private const string SRC_ACC = "C1", SRC_COMP = "C2", SRC_OPEN = "D1", SRC_DR = "D2", SRC_CR = "D3";
        private string curAcc;

        private void reset() { curAcc = null; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return srFields ?? (srFields = SR.Layout("Account", "Company", "Opening", "#Debit", "#Credit", "Closing"));
        }

        /// <summary>
        /// One line per account and company; the account is named on its first line.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            string acc = SR.Text(recordset, SRC_ACC);
            bool first = acc != curAcc;
            curAcc = acc;
            double op = SR.Dbl(recordset, SRC_OPEN), dr = SR.Dbl(recordset, SRC_DR), cr = SR.Dbl(recordset, SRC_CR);
            return SR.Row(new List<object> { first ? acc : "", SR.Text(recordset, SRC_COMP), SR.BalanceText(op), dr, cr, SR.BalanceText(Math.Round(op + dr - cr, 2)) });
        }
    }
}
