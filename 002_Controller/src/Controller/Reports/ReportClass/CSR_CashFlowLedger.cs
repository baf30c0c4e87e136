/*
 * Lists cash entries with voucher details, inflow, outflow and a running net flow, each linked to
 * its voucher code. The running figure is cleared by reset when init is given options, so rows
 * must come in order after init.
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
    public class CSR_CashFlowLedger : IScreenReport
    {
        readonly TranServices mTranServ;
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { mRepOptions = p_RepOpt; mFieldList = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return mRepOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of an entry: Date1 date, C1 voucher type, C2 voucher no., C3 account,
        /// D1 inflow, D2 outflow, L1 voucher code.
        /// </summary>
        const string SRC_VCHCODE = "L1";
        static readonly string[] SRC = { "Date1", "C1", "C2", "C3", "D1", "D2" };
        double mNet;

        void reset() { mNet = 0; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (mFieldList != null) return mFieldList;
            mFieldList = SR.VoucherFields();
            // These four fields are appended after the voucher fields as columns 4 to 7: the six
            // columns SRC reads, plus the computed one.
            mFieldList.Add(SR.TextCol(4, "Account", 2500));
            mFieldList.Add(SR.Amount(5, "Inflow", 1400));
            mFieldList.Add(SR.Amount(6, "Outflow", 1400));
            mFieldList.Add(SR.RateCol(7, "Net Flow", 1400));
            return mFieldList;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> vals = SR.Values(recordset, getFieldsInfo(), SRC);
            // The running figure is rounded at each step. For example, an inflow of 1000, an
            // outflow of 250 and an inflow of 100 give 1000, 750 and 850.
            mNet = Math.Round(mNet + (double)vals[4] - (double)vals[5], 2);
            vals[6] = mNet;
            return SR.VchRow(recordset, SRC_VCHCODE, vals);
        }
    } // end public class CSR_CashFlowLedger 
} // end namespace Controller.Reports.ReportClass 
