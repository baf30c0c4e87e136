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
    /// Screen report for the clause 44 tax audit.
    /// </summary>
    public class CSR_Clause44TaxAudit : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        private List<SRFieldInfoDTO> mFieldList;

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { mRepOptions = p_RepOpt; mFieldList = null; }
        public bool generateReport() { return mRepOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of an expense head (Form 3CD clause 44): C1 head, D1 total
        /// expenditure, D2 on exempt or non-GST goods and services, D3 with composition dealers,
        /// D4 with other registered dealers.
        /// </summary>
        static readonly string[] SRC = { "C1", "D1", "D2", "D3", "D4", null, null };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return mFieldList ?? (mFieldList = SR.Layout("Particulars", "#Total Expenditure", "#Exempt / Non-GST", "#Composition Dealers", "#Other Registered", "#Total Registered", "#Unregistered"));
        }

        /// <summary>
        /// Registered covers the exempt, composition and other registered parts; what the total
        /// leaves beyond them was spent with unregistered dealers.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            double reg = Math.Round((double)v[2] + (double)v[3] + (double)v[4], 2);
            v[5] = reg;
            v[6] = Math.Round((double)v[1] - reg, 2);
            return SR.Row(v);
        }
    } // end public class CSR_Clause44TaxAudit 
} // end namespace Controller.Reports.ReportClass 
