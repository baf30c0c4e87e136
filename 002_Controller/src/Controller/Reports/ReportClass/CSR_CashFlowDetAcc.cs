/*
 * Lists each account's cash inflow, outflow and net flow, one independent row per recordset line.
 * The layout is cached until init.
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
    public class CSR_CashFlowDetAcc : IScreenReport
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
        /// Recordset columns of an account: C1 account, D1 cash brought in by it, D2 cash paid out
        /// to it.
        /// </summary>
        static readonly string[] SRC = { "C1", "D1", "D2" };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return mFieldList ?? (mFieldList = SR.Layout("Account", "#Inflow", "#Outflow", "#Net Flow"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            // SRC maps only the first three columns; the fourth is filled on the next line.
            List<object> vals = SR.Values(recordset, getFieldsInfo(), SRC);
            // Net = inflow − outflow, rounded. For example, 1200 in and 1500 out give −300.
            vals[3] = Math.Round((double)vals[1] - (double)vals[2], 2);
            return SR.Row(vals);
        }
    } // end public class CSR_CashFlowDetAcc 
} // end namespace Controller.Reports.ReportClass 
