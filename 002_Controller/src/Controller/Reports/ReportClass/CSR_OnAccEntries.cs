/*
 * Lists on-account entries as voucher lines: party, amount, the part adjusted against bills and
 * the unadjusted balance. Each line depends only on its own row and can be opened by its voucher
 * code.
 */
using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;
using Controller.Services;

namespace Controller.Reports.ReportClass
{
    public class CSR_OnAccEntries : IScreenReport
    {
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;
        readonly TranServices tranServices;

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { repOptions = p_RepOpt; fieldInfos = null; }
        public bool generateReport() { return repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of an on-account entry: Date1 date, C1 voucher type, C2 voucher no.,
        /// C3 party, D1 amount, D2 amount adjusted against bills since, L1 voucher code.
        /// </summary>
        const string SRC_PARTY = "C3", SRC_AMT = "D1", SRC_ADJ = "D2", SRC_VCHCODE = "L1";
        /// <summary>
        /// Only the three voucher columns are read through Values; the rest are filled in by hand
        /// below.
        /// </summary>
        static readonly string[] SRC_VCH = { "Date1", "C1", "C2" };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (fieldInfos != null) return fieldInfos;
            // The columns added are numbered 4 to 7, after the voucher fields.
            fieldInfos = SR.VoucherFields();
            fieldInfos.Add(SR.TextCol(4, "Party", 2500));
            fieldInfos.Add(SR.Amount(5, "Amount", 1400));
            fieldInfos.Add(SR.Amount(6, "Adjusted", 1400));
            fieldInfos.Add(SR.Amount(7, "Unadjusted", 1400));
            return fieldInfos;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            // Values fills slots 0 to 2 from SRC_VCH, leaving slots 3 to 6 to be set below.
            List<object> vals = SR.Values(recordset, getFieldsInfo(), SRC_VCH);
            double amt = SR.Dbl(recordset, SRC_AMT), adj = SR.Dbl(recordset, SRC_ADJ);
            vals[3] = SR.Text(recordset, SRC_PARTY);
            // Unadjusted is amount less adjusted; for example, 5,000 with 3,200 adjusted leaves
            // 1,800.
            vals[4] = amt; vals[5] = adj; vals[6] = Math.Round(amt - adj, 2);
            return SR.VchRow(recordset, SRC_VCHCODE, vals);
        }
	}
}
