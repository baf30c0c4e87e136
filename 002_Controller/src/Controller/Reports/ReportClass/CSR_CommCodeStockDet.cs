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
    /// Commodity code stock detail screen report, holding its options, option value and field list.
    /// </summary>
    public class CSR_CommCodeStockDet : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { mRepOptions = p_RepOpt; mFieldList = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return mRepOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of an item: C1 commodity code, C2 item, D1 opening quantity, D2
        /// received, D3 issued, D4 closing value.
        /// </summary>
        static readonly string[] SRC = { "C1", "C2", "D1", "D2", "D3", null, "D4" };
        string mCurCode;

        void reset() { mCurCode = null; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return mFieldList ?? (mFieldList = SR.Layout("Commodity Code", "Item", "%Opening", "%Received", "%Issued", "%Closing", "#Closing Value"));
        }

        /// <summary>
        /// The code is named on its first item; closing = opening + received - issued.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            if ((string)v[0] == mCurCode) v[0] = ""; else mCurCode = (string)v[0];
            v[5] = Math.Round((double)v[2] + (double)v[3] - (double)v[4], 3);
            mOptValue++;
            return SR.Row(v);
        }
    } // end public class CSR_CommCodeStockDet 
} // end namespace Controller.Reports.ReportClass 
