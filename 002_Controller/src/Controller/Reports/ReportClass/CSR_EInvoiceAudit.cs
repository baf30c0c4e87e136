using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using Controller.DTOs;
using Controller.Services;
using Domain.Issues;
using Domain.Masters;
using Domain.Reporting;
using Domain.Services;
using Domain.Utility;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// E-invoice audit screen report.
    /// </summary>
    public class CSR_EInvoiceAudit : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        private List<SRFieldInfoDTO> mFieldList;

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { mRepOptions = p_RepOpt; mFieldList = null; }
        public bool generateReport() { return mRepOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a sale: Date1 date, C1 voucher type, C2 voucher no., C3 party, C4
        /// party GSTIN, D1 invoice value, C5 IRN, L1 voucher code.
        /// </summary>
        static readonly string[] SRC = { "Date1", "C1", "C2", "C3", "C4", "D1", "C5", null };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return mFieldList ?? (mFieldList = SR.Layout("@Date", "Vch. Type", "Vch. No.", "Party", "GSTIN", "#Value", "IRN", "Remarks"));
        }

        /// <summary>
        /// A sale to a registered party (with a GSTIN) needs an IRN; one to an unregistered party
        /// does not.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            bool b2b = ((string)v[4]).Trim() != "", hasIrn = ((string)v[6]).Trim() != "";
            v[7] = hasIrn ? "IRN generated" : b2b ? "IRN not generated" : "Not applicable (B2C)";
            return SR.VchRow(recordset, "L1", v, b2b && !hasIrn ? SpecialEffectsConstants.SPECIAL_EFFECTS_SUB_DETAILS : 0);
        }
    } // end public class CSR_EInvoiceAudit 
} // end namespace Controller.Reports.ReportClass 
