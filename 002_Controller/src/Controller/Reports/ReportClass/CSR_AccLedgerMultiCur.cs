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
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Ledger that shows amounts in more than one currency.
    /// </summary>
    public class CSR_AccLedgerMultiCur : IScreenReport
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
        /// Recordset columns: I1 = 0 the opening line (D1 - D2, D3 - D4 in foreign currency);
        /// other lines Date1 date, C1 voucher type, C2 voucher no., C3 particulars, C4 currency,
        /// D1 debit, D2 credit, D3 debit and D4 credit in the foreign currency, L1 voucher code.
        /// </summary>
        private const string SRC_ROWTYPE = "I1", SRC_CUR = "C4", SRC_DR = "D1", SRC_CR = "D2", SRC_FCDR = "D3", SRC_FCCR = "D4", SRC_VCHCODE = "L1";
        private static readonly string[] SRC_VCH = { "Date1", "C1", "C2", "C3", "C4", "D3", "D4", "D1", "D2" };
        private double bal, balFC;

        private void reset() { bal = balFC = 0; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (srFields != null) return srFields;
            srFields = SR.VoucherFields();
            srFields.AddRange(SR.Layout("Particulars", "Currency", "#Debit (FC)", "#Credit (FC)", "#Debit", "#Credit", "Balance (FC)", "Balance"));
            for (int i = 3; i < srFields.Count; i++) { srFields[i].ColumnID = i + 1; srFields[i].Name = "F" + (i + 1); }
            return srFields;
        }

        /// <summary>
        /// The balance runs in the base and in the foreign currency side by side.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            double dr = SR.Dbl(recordset, SRC_DR), cr = SR.Dbl(recordset, SRC_CR), fdr = SR.Dbl(recordset, SRC_FCDR), fcr = SR.Dbl(recordset, SRC_FCCR);
            bool opening = SR.Lng(recordset, SRC_ROWTYPE) == 0;
            bal = Math.Round((opening ? 0 : bal) + dr - cr, 2);
            balFC = Math.Round((opening ? 0 : balFC) + fdr - fcr, 2);
            List<object> vals = SR.Values(recordset, getFieldsInfo(), SRC_VCH);
            vals[9] = SR.BalanceText(balFC) + " " + SR.Text(recordset, SRC_CUR);
            vals[10] = SR.BalanceText(bal);
            if (opening) { vals[3] = "Opening Balance"; return SR.Row(vals, SpecialEffectsConstants.SPECIAL_EFFECTS_STATIC_DETAILS); }
            return SR.VchRow(recordset, SRC_VCHCODE, vals);
        }
    }
}
