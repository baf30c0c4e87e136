using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Domain.Enums;
using Domain.Enums.Constants;
using Domain.Inx.Wheat.Constants;
using Domain.Inx.Wheat.Extensions;
using ConstsR=Domain.Enums.Constants.Reports;
using ConstsA = Domain.Enums.Constants.Acc;
using Domain.DTOs;
using Domain.Entities;
using R_ = Domain.Inx.Wheat.Constants.R_;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Ledger for a selected set of accounts.
    /// </summary>
    public class CSR_AccLedgerSelected : IScreenReport
    {
        private RepOptionsDTO rOpt;
        private int recGrp;
        private List<SRFieldInfoDTO> srFields;
        /// <summary>
        /// Identifies which set each selected account belongs to.
        /// </summary>
        private List<int> setNos;
        private double totPOpen;
        private double totPClose;
        private double totOpen;
        private double totClose;
        private int nextDR;
        private int nextCR;
        private int nextStat;

        public RepOptionsDTO RepOpt { get { return rOpt; } set { rOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { rOpt = p_RepOpt; srFields = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return rOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns: I1 = 0 opens an account (C3 its name, D1 - D2 its opening balance);
        /// other lines are its entries with Date1 date, C1 voucher type, C2 voucher no., C3
        /// particulars, C4 short narration, D1 debit, D2 credit, L1 voucher code.
        /// </summary>
        private const string SRC_ROWTYPE = "I1", SRC_PARTICULARS = "C3", SRC_NARRATION = "C4", SRC_DR = "D1", SRC_CR = "D2", SRC_VCHCODE = "L1";
        private static readonly string[] SRC_VCH = { "Date1", "C1", "C2" };

        private void reset()
        {
            totPOpen = totPClose = totOpen = totClose = 0;
            nextDR = nextCR = nextStat = 0;
            setNos = new List<int>();
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (srFields != null) return srFields;
            srFields = SR.VoucherFields();
            srFields.Add(SR.TextCol(4, "Particulars", 2800));
            srFields.Add(SR.Amount(5, "Debit", 1400));
            srFields.Add(SR.Amount(6, "Credit", 1400));
            srFields.Add(SR.TextCol(7, "Balance", 1600));
            srFields.Add(SR.TextCol(8, "Narration", 2500));
            return srFields;
        }

        /// <summary>
        /// Each account's balance runs from its own opening; totPOpen and totPClose add up the
        /// openings and closings of all accounts shown.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            double dr = SR.Dbl(recordset, SRC_DR), cr = SR.Dbl(recordset, SRC_CR);
            if (SR.Lng(recordset, SRC_ROWTYPE) == 0)
            {
                totPClose = Math.Round(totPClose - totClose, 2);
                totOpen = totClose = Math.Round(dr - cr, 2);
                totPOpen = Math.Round(totPOpen + totOpen, 2);
                totPClose = Math.Round(totPClose + totClose, 2);
                setNos.Add(setNos.Count + 1);
                return SR.Row(new List<object> { null, "", "", SR.Text(recordset, SRC_PARTICULARS) + " - Opening Balance", Math.Max(0, totOpen), Math.Max(0, -totOpen), SR.BalanceText(totOpen), "" },
                    SpecialEffectsConstants.SPECIAL_EFFECTS_SUB_DETAILS);
            }
            if (dr != 0) nextDR++;
            if (cr != 0) nextCR++;
            totPClose = Math.Round(totPClose - totClose, 2);
            totClose = Math.Round(totClose + dr - cr, 2);
            totPClose = Math.Round(totPClose + totClose, 2);
            List<object> vals = SR.Values(recordset, getFieldsInfo(), SRC_VCH);
            vals[3] = SR.Text(recordset, SRC_PARTICULARS);
            vals[4] = dr; vals[5] = cr; vals[6] = SR.BalanceText(totClose); vals[7] = SR.Text(recordset, SRC_NARRATION);
            return SR.VchRow(recordset, SRC_VCHCODE, vals);
        }
    }
}
