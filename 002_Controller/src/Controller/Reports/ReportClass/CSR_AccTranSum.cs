/*
 * Summarises accounts, one row each: account, number of vouchers, debits, credits, and a net shown
 * as a balance with its side. No state is kept between rows.
 */
using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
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
    public class CSR_AccTranSum : IScreenReport
    {
        private RepOptionsDTO rO;
        private int recGrp;
        private List<SRFieldInfoDTO> srFields;
        private readonly TranServices tranService;
        private readonly int[] flds;

        public RepOptionsDTO RepOpt { get { return rO; } set { rO = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        /// <summary>
        /// init resets only the options and fields, since no running values exist.
        /// </summary>
        public void init(RepOptionsDTO p_RepOpt) { rO = p_RepOpt; srFields = null; }
        public bool generateReport() { return rO != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of an account: C1 account, L1 number of vouchers, D1 debits, D2
        /// credits of the period.
        /// </summary>
        private static readonly string[] SRC = { "C1", "L1", "D1", "D2" };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return srFields ?? (srFields = SR.Layout("Account", "!Vouchers", "#Debit", "#Credit", "Net"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            // The four sources fill the first four columns; the fifth is set below.
            List<object> vals = SR.Values(recordset, getFieldsInfo(), SRC);
            // Net is debit less credit: 300 and 450 give -150, a credit balance. The casts expect
            // doubles in the amount slots.
            vals[4] = SR.BalanceText(Math.Round((double)vals[2] - (double)vals[3], 2));
            return SR.Row(vals);
        }
    }
}
