/*
 * Lists accounts under inflow and outflow groups, with a running total inside each group and a
 * running net flow across both. The totals live on the instance and are cleared by reset when init
 * is given options. Rows must arrive grouped by flow for the group totals and labels to come out
 * right.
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
    public class CSR_CashFlowDet : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;
        double mTot, mFinalTot, mAccTot;

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { mRepOptions = p_RepOpt; mFieldList = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return mRepOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a line, inflows first: I1 = 1 inflow, 2 outflow; C1 account, D1
        /// amount.
        /// </summary>
        const string SRC_FLOW = "I1", SRC_ACC = "C1", SRC_AMT = "D1";
        int mCurFlow;

        void reset() { mTot = mFinalTot = mAccTot = 0; mCurFlow = 0; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return mFieldList ?? (mFieldList = SR.Layout("Flow", "Account", "#Amount", "%Flow Total", "%Net Flow"));
        }

        /// <summary>
        /// The flow total runs within inflows and within outflows; the net flow adds inflows and
        /// takes off outflows.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            int flow = (int)SR.Lng(recordset, SRC_FLOW);
            double amt = SR.Dbl(recordset, SRC_AMT);
            // A change in the flow number starts a new group: the label is shown and the group
            // total restarts from 0.
            bool first = flow != mCurFlow;
            if (first) { mCurFlow = flow; mTot = 0; }
            mTot = Math.Round(mTot + amt, 2);
            // Outflows (flow 2) are subtracted and any other flow is added. For example, inflows
            // of 500 and 300 and then an outflow of 200 give net figures of 500, 800 and 600.
            mFinalTot = Math.Round(mFinalTot + (flow == 2 ? -amt : amt), 2);
            mAccTot++;
            // Any flow other than 2 is labelled Inflow.
            return SR.Row(new List<object> { first ? (flow == 2 ? "Outflow" : "Inflow") : "", SR.Text(recordset, SRC_ACC), amt, mTot, mFinalTot });
        }
    } // end public class CSR_CashFlowDet 
} // end namespace Controller.Reports.ReportClass 
