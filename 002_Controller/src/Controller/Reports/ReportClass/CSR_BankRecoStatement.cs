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
    /// Bank reconciliation statement screen report, holding only its options, option value and
    /// field list.
    /// </summary>
    public class CSR_BankRecoStatement : IScreenReport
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
        /// Recordset columns of a line: I1 = 0 the balance as per books (D1, debit positive), 1 a
        /// cheque issued but not presented, 2 a deposit not yet cleared; C1 particulars, Date1
        /// date, D1 amount.
        /// </summary>
        const string SRC_KIND = "I1", SRC_PART = "C1", SRC_DATE = "Date1", SRC_AMT = "D1";
        double mBankBal;

        void reset() { mBankBal = 0; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return mFieldList ?? (mFieldList = SR.Layout("Particulars", "@Date", "%Add", "%Less", "Balance as per Bank"));
        }

        /// <summary>
        /// From the balance as per books, cheques not presented are added and deposits not cleared
        /// taken off, giving the balance the bank should show.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            int kind = (int)SR.Lng(recordset, SRC_KIND);
            double amt = SR.Dbl(recordset, SRC_AMT);
            if (kind == 0)
            {
                mBankBal = amt;
                return SR.Row(new List<object> { "Balance as per Books", SR.Date(recordset, SRC_DATE), null, null, SR.BalanceText(amt) }, SpecialEffectsConstants.SPECIAL_EFFECTS_SUB_DETAILS);
            }
            mBankBal = Math.Round(mBankBal + (kind == 1 ? amt : -amt), 2);
            return SR.Row(new List<object> { SR.Text(recordset, SRC_PART), SR.Date(recordset, SRC_DATE), kind == 1 ? (object)amt : null, kind == 2 ? (object)amt : null, SR.BalanceText(mBankBal) });
        }
    } // end public class CSR_BankRecoStatement 
} // end namespace Controller.Reports.ReportClass 
