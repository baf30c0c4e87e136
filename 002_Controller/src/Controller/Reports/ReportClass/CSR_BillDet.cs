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
    /// Bill detail screen report; the two totals build up across rows, and the return type is held
    /// as a field.
    /// </summary>
    public class CSR_BillDet : IScreenReport
    {
        readonly TranServices mTranServ;
        double mTot, mTotPR;
        int RetType;
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { mRepOptions = p_RepOpt; mFieldList = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return mRepOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of an entry against the bill: Date1 date, C1 voucher type, C2
        /// voucher no., D1 amount billed, D2 amount received (or paid) against it, L1 voucher code.
        /// </summary>
        const string SRC_VCHCODE = "L1";
        static readonly string[] SRC = { "Date1", "C1", "C2", "D1", "D2" };

        void reset() { mTot = mTotPR = 0; RetType = 0; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (mFieldList != null) return mFieldList;
            mFieldList = SR.VoucherFields();
            mFieldList.Add(SR.Amount(4, "Billed", 1400));
            mFieldList.Add(SR.Amount(5, "Received", 1400));
            mFieldList.Add(SR.RateCol(6, "Pending", 1400));
            return mFieldList;
        }

        /// <summary>
        /// mTot and mTotPR add up what was billed and what came in against it; the bill stays
        /// pending for the difference.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> vals = SR.Values(recordset, getFieldsInfo(), SRC);
            mTot += (double)vals[3];
            mTotPR += (double)vals[4];
            vals[5] = Math.Round(mTot - mTotPR, 2);
            return SR.VchRow(recordset, SRC_VCHCODE, vals);
        }
    } // end public class CSR_BillDet 
} // end namespace Controller.Reports.ReportClass 
