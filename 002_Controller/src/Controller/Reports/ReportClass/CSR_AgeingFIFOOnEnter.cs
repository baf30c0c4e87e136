/*
 * Lists the bills of one party opened from the FIFO ageing: number, date, age, bill amount, amount
 * pending, and a running total of the pending amounts. The running total carries across calls, so
 * rows must come in order. init resets it; generateReport does not.
 */
using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Domain.Enums;
using Domain.Entities;
using Domain.DTOs;
using Controller.Services;
using Controller.Helpers;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    public class CSR_AgeingFIFOOnEnter : IScreenReport
    {
        private RepOptionsDTO rO;
        private int recGrp;
        private List<SRFieldInfoDTO> srFields;

        public RepOptionsDTO RepOpt { get { return rO; } set { rO = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { rO = p_RepOpt; srFields = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return rO != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a bill of the party opened from the ageing: C1 bill no., Date1
        /// bill date, D1 bill amount, D2 amount pending, L1 voucher code.
        /// </summary>
        private const string SRC_BILLNO = "C1", SRC_DATE = "Date1", SRC_AMT = "D1", SRC_PENDING = "D2", SRC_VCHCODE = "L1";
        private double totPending;

        private void reset() { totPending = 0; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return srFields ?? (srFields = SR.Layout("Bill No.", "@Date", "!Days", "#Bill Amount", "#Pending", "%Cumulative"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            double pending = SR.Dbl(recordset, SRC_PENDING);
            // Example: pending amounts of 40 and then 25.5 show running totals of 40 and 65.5.
            totPending = Math.Round(totPending + pending, 2);
            DateTime? date = SR.Date(recordset, SRC_DATE);
            // Each row is tied to its bill's voucher through the code in L1.
            return SR.VchRow(recordset, SRC_VCHCODE, new List<object>
            {
                SR.Text(recordset, SRC_BILLNO), date, SR.Days(SR.AsOn(rO), date), SR.Dbl(recordset, SRC_AMT), pending, totPending
            });
        }
    }
}
