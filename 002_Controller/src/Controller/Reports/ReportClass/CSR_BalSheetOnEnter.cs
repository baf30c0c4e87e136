/*
 * Lists the accounts under an opened balance sheet head with opening balance, period debits and
 * credits, and closing balance. The layout is cached after the first call. Each row reads the
 * mapped columns, then overwrites the opening and closing cells with balance text.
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
    public class CSR_BalSheetOnEnter : IScreenReport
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
        /// Recordset columns of an account under the balance sheet head opened: C1 account, D1
        /// opening balance (debit positive), D2 debits, D3 credits.
        /// </summary>
        static readonly string[] SRC = { "C1", null, "D2", "D3" };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return mFieldList ?? (mFieldList = SR.Layout("Account", "Opening", "#Debit", "#Credit", "Closing"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            // SRC has a null in the second slot, so the opening cell is not read from the
            // recordset by Values; D1 is read separately on the next line.
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            double op = SR.Dbl(recordset, "D1");
            v[1] = SR.BalanceText(op);
            // Closing = opening + debits − credits, rounded to 2 places. For example, opening 500,
            // debits 200 and credits 900 give −200, a credit balance, which is handed to
            // BalanceText signed.
            v[4] = SR.BalanceText(Math.Round(op + (double)v[2] - (double)v[3], 2));
            mOptValue++;
            return SR.Row(v);
        }
    } // end class CSR_BalSheetOnEnter 
} // end namespace Controller.Reports.ReportClass 
