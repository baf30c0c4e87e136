/*
 * Lists the entries behind a data explorer line with a cumulative amount, and links each row to
 * the voucher code in L1. reset runs from init when options are given; it zeroes the running
 * amount and starts a fresh list. Each row produced is also added to that list.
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

namespace Controller.Reports.ReportClass
{
    public class CSR_DSExplorerDet : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        private List<SRFieldInfoDTO> mFieldList;
        List<SRRepDataDTO> _PRepData;
        readonly TranServices mTranServ;
        readonly MastConfigService travMastService;
        const int iWidthName = 101;

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { mRepOptions = p_RepOpt; mFieldList = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return mRepOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of an entry behind a data explorer line: Date1 date, C1 voucher type,
        /// C2 voucher no., C3 name, D1 amount, L1 voucher code.
        /// </summary>
        static readonly string[] SRC = { "Date1", "C1", "C2", "C3", "D1", null };
        /// <summary>
        /// Running sum of the amounts since reset, rounded at each step.
        /// </summary>
        double mRunning;

        void reset() { mRunning = 0; _PRepData = new List<SRRepDataDTO>(); }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (mFieldList != null) return mFieldList;
            mFieldList = SR.Layout("@Date", "Vch. Type", "Vch. No.", "Name", "#Amount", "%Cumulative");
            // The Name column width set by Layout is replaced here: 101 × 25 = 2525.
            mFieldList[3].Width = iWidthName * 25;
            return mFieldList;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            // For example, amounts of 100, 250 and −50 give cumulative figures of 100, 350 and
            // 300.
            mRunning = Math.Round(mRunning + (double)v[4], 2);
            v[5] = mRunning;
            SRRepDataDTO row = SR.VchRow(recordset, "L1", v);
            // The row is kept in _PRepData as well as returned, and the list is replaced on every
            // reset.
            _PRepData.Add(row);
            return row;
        }
    } // end public class CSR_DSExplorerDet 
} // end namespace Controller.Reports.ReportClass 
