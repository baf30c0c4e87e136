/*
 * Lists vouchers in a register with particulars, amount, tax, an optional cess column, a running
 * total, narration and an optional passed-by column. init reads the options to choose the optional
 * columns: TaxBifurcation adds cess and PrintAdditionalInfo adds passed by. The field list and the
 * per-row source names are both built from the same two flags, so their positions line up.
 */
using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Domain.Enums;
using Domain.Enums.Constants;
using ConstsR = Domain.Enums.Constants.Reports;
using Domain.Inx.Wheat.Extensions;
using Domain.Inx.Wheat.Constants;
using Domain.DTOs;
using Domain.Entities;
using Controller.Helpers;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    public class CSR_AccRegister : IScreenReport
    {
        private RepOptionsDTO rOpt;
        private int recGrp;
        private List<SRFieldInfoDTO> srFields;
        private bool bGetPassingVchFields;
        private bool bGetGSTCessVals;

        public RepOptionsDTO RepOpt { get { return rOpt; } set { rOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public bool generateReport() { return rOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a voucher: Date1 date, C1 voucher type, C2 voucher no., C3 party,
        /// D1 amount, D2 tax, D3 GST cess, C4 narration, C5 passed by, L1 voucher code.
        /// </summary>
        private const string SRC_AMT = "D1", SRC_VCHCODE = "L1";
        private double total;

        public void init(RepOptionsDTO p_RepOpt)
        {
            rOpt = p_RepOpt;
            srFields = null;
            total = 0;
            // The flags are fixed at init; changing the options later does not add columns to a
            // list already built.
            bGetGSTCessVals = p_RepOpt != null && p_RepOpt.TaxBifurcation;
            bGetPassingVchFields = p_RepOpt != null && p_RepOpt.PrintAdditionalInfo;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (srFields != null) return srFields;
            srFields = SR.VoucherFields();
            srFields.Add(SR.TextCol(4, "Particulars", 2800));
            srFields.Add(SR.Amount(5, "Amount", 1400));
            srFields.Add(SR.Amount(6, "Tax", 1200));
            if (bGetGSTCessVals) srFields.Add(SR.Amount(srFields.Count + 1, "Cess", 1100));
            // Field numbers after Tax follow the running count, so they shift by one when cess is
            // present.
            srFields.Add(SR.RateCol(srFields.Count + 1, "Running Total", 1500));
            srFields.Add(SR.TextCol(srFields.Count + 1, "Narration", 2500));
            if (bGetPassingVchFields) srFields.Add(SR.TextCol(srFields.Count + 1, "Passed By", 1500));
            return srFields;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            // Source names follow the column order; null marks the running-total slot, which is
            // filled after reading.
            List<string> src = new List<string> { "Date1", "C1", "C2", "C3", "D1", "D2" };
            if (bGetGSTCessVals) src.Add("D3");
            src.Add(null);
            src.Add("C4");
            if (bGetPassingVchFields) src.Add("C5");
            List<object> vals = SR.Values(recordset, getFieldsInfo(), src.ToArray());
            // Example: amounts of 100 and then 250.5 give running totals of 100 and 350.5.
            total = Math.Round(total + SR.Dbl(recordset, SRC_AMT), 2);
            // IndexOf(null) finds that slot: position 6, or 7 when cess is present.
            vals[src.IndexOf(null)] = total;
            return SR.VchRow(recordset, SRC_VCHCODE, vals);
        }
    }
}
