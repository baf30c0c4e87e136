/*
 * Lists commodity codes with closing quantity, closing value and average rate, one independent row
 * per recordset line. The layout is cached until init.
 */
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
    public class CSR_CommCodeWiseStock : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { mRepOptions = p_RepOpt; mFieldList = null; }
        public bool generateReport() { return mRepOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a commodity code: C1 code, C2 description, D1 closing quantity, D2
        /// closing value.
        /// </summary>
        static readonly string[] SRC = { "C1", "C2", "D1", "D2", null };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return mFieldList ?? (mFieldList = SR.Layout("Commodity Code", "Description", "%Quantity", "#Value", "%Avg. Rate"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            // Average rate = value ÷ quantity, rounded to 2 places; a zero quantity gives 0
            // instead of dividing. For example, 250 units worth 11250 give 45.
            v[4] = (double)v[2] == 0 ? 0d : Math.Round((double)v[3] / (double)v[2], 2);
            return SR.Row(v);
        }
    } // end public class CSR_CommCodeWiseStock 
} // end namespace Controller.Reports.ReportClass 
