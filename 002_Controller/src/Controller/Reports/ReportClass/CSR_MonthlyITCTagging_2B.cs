using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;
using Controller.Services;
using Controller.Helpers;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Monthly ITC tagging report that uses OtherServices. showDetails switches to detail rows.
    /// </summary>
    public class CSR_MonthlyITCTagging_2B : IScreenReport
    {
        bool showDetails;
        OtherServices otherServices;
        RepOptionsDTO repOptions;
        List<SRFieldInfoDTO> fieldInfos;

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { repOptions = p_RepOpt; fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a supplier invoice in GSTR-2B: C1 month, C2 supplier, C3 GSTIN, C4
        /// invoice no., Date1 invoice date, D1 ITC available, D2 ITC tagged (claimed) for the month.
        /// </summary>
        static readonly string[] SRC = { "C1", "C2", "C3", "C4", "Date1", "D1", "D2", null };

        void reset() { showDetails = repOptions.FullDet; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return fieldInfos ?? (fieldInfos = SR.Layout("Month", "Supplier", "GSTIN", "Invoice No.", "@Date", "#ITC Available", "#ITC Tagged", "#Not Tagged"));
        }

        /// <summary>
        /// Without details only the invoices with ITC not yet tagged are shown.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            double pending = Math.Round((double)v[5] - (double)v[6], 2);
            if (pending == 0 && !showDetails) return null;
            v[7] = pending;
            return SR.Row(v);
        }
	}
}
