/*
 * Lists payments and receipts as voucher lines, with a running net of receipts less payments. The
 * net lives in a field that carries across rows, and it is cleared only by init with options, so
 * rows must come in display order.
 */
using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    public class CSR_PmtRecRegister : IScreenReport
    {
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { repOptions = p_RepOpt; fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a payment or receipt: Date1 date, C1 voucher type, C2 voucher no.,
        /// C3 account, C4 mode (cash, cheque, ...), D1 receipt, D2 payment, L1 voucher code.
        /// </summary>
        static readonly string[] SRC = { "Date1", "C1", "C2", "C3", "C4", "D1", "D2", null };
        /// <summary>
        /// The running receipts less payments.
        /// </summary>
        double net;

        /// <summary>
        /// This runs from init only; generateReport does not clear the net.
        /// </summary>
        void reset() { net = 0; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return fieldInfos ?? (fieldInfos = SR.Layout("@Date", "Vch. Type", "Vch. No.", "Account", "Mode", "#Receipt", "#Payment", "%Net"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            // For example, a receipt of 10,000 and then a payment of 4,000 show 10,000 and then
            // 6,000.
            net = Math.Round(net + (double)v[5] - (double)v[6], 2);
            v[7] = net;
            return SR.VchRow(recordset, "L1", v);
        }
	}
}
