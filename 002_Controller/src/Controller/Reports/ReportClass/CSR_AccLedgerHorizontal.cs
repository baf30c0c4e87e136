using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Domain.Enums;
using Domain.Enums.Constants;
using Domain.Inx.Wheat.Constants;
using Domain.Inx.Wheat.Extensions;
using Domain.DTOs;
using Domain.Entities;
using R_ = Domain.Inx.Wheat.Constants.R_;
using ConstsA = Domain.Enums.Constants.Acc;
using ConstsR = Domain.Enums.Constants.Reports;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Ledger shown in horizontal layout.
    /// </summary>
    public class CSR_AccLedgerHorizontal : IScreenReport
    {
        private RepOptionsDTO rOpt;
        private int recGrp;
        private List<SRFieldInfoDTO> srFields;

        public RepOptionsDTO RepOpt { get { return rOpt; } set { rOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { rOpt = p_RepOpt; srFields = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return rOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a line: Date1, C1 and D1 a debit entry; Date2, C2 and D2 a credit
        /// entry beside it (either may be empty).
        /// </summary>
        private static readonly string[] SRC = { "Date1", "C1", "D1", "Date2", "C2", "D2" };
        private double totDr, totCr;

        private void reset() { totDr = totCr = 0; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return srFields ?? (srFields = SR.Layout("@Date", "Particulars (Dr)", "#Debit", "@Date", "Particulars (Cr)", "#Credit", "Balance"));
        }

        /// <summary>
        /// The balance after each line is what the debits so far exceed the credits by.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> vals = SR.Values(recordset, getFieldsInfo(), SRC);
            totDr += (double)vals[2];
            totCr += (double)vals[5];
            vals[6] = SR.BalanceText(Math.Round(totDr - totCr, 2));
            return SR.Row(vals);
        }
    }
}
