using SR = Controller.Reports.ReportClass.ScreenReportData;
using Controller.DTOs;
using Controller.Services;
using Domain.Issues;
using Domain.Masters;
using Domain.Reporting;
using Domain.Services;
using Domain.Utility;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// GST cash and credit ledger screen report; report building is split among the delegates held
    /// in fields.
    /// </summary>
    public class CSR_GSTCashCreditLedger : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        private List<SRFieldInfoDTO> mFieldList;
        List<SRRepDataDTO> mRepData;
        /// <summary>
        /// Ledger name lookup returns the name together with a flag; the debit and credit check
        /// compares two strings.
        /// </summary>
        string rMasters; Func<int, (string, bool)> LedNm; Func<string, string, bool> CheckDbCr;
        Action<string, string> WriteRepHeader; Action WriteEmptyRow;
        string MType;
        int LedSelInd;
        bool bSinglLed;
        long lngId;
        /// <summary>
        /// Entry limit held as a long; 32768 is two to the power fifteen.
        /// </summary>
        const long iERLimit = 32768;
        /// <summary>
        /// Ledger entries are collected here before they are written out.
        /// </summary>
        List<LedgerEntry> maOType = new List<LedgerEntry>();
        /// <summary>
        /// A single ledger line with its GST split by head, totals, and adjustment and remaining
        /// amounts.
        /// </summary>
        internal class LedgerEntry
        {
            DateTime NarrDt;
            string RefDt;
            string RefNo;
            string PosInTran;
            string Refkey;
            string ActPass;
            double SGST, CGST, IGST, Cess;
            double GSTTot;
            double GSTTotInv;
            /// <summary>
            /// The amount and the amount still remaining are kept as a pair, and so are the advance
            /// adjusted and the advance remaining.
            /// </summary>
            double AOT;
            double AOTRemng;
            double AdvAdj;
            double AdvRemng;
            bool bRFound, bInv, bAdj;
            long lngId;
        };

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { mRepOptions = p_RepOpt; mFieldList = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return mRepOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of an entry of the electronic cash or credit ledger: Date1 date, C1
        /// particulars, C2 reference no., D1 to D4 IGST, CGST, SGST/UTGST and cess, I1 = 1 for a
        /// credit (deposit or ITC), 0 for a debit (set off or paid), L1 entry id.
        /// </summary>
        static readonly string[] SRC = { "Date1", "C1", "C2", "D1", "D2", "D3", "D4" };
        double[] mBal;

        void reset() { mBal = new double[4]; mRepData = new List<SRRepDataDTO>(); maOType = new List<LedgerEntry>(); bSinglLed = true; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return mFieldList ?? (mFieldList = SR.Layout("@Date", "Particulars", "Reference", "%IGST", "%CGST", "%SGST/UTGST", "%Cess", "Dr/Cr", "%Bal. IGST", "%Bal. CGST", "%Bal. SGST", "%Bal. Cess", "%Balance"));
        }

        /// <summary>
        /// Credits add to the balance of each head and debits take from it.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            bool credit = SR.Lng(recordset, "I1") == 1;
            double total = 0;
            for (int i = 0; i < 4; i++)
            {
                mBal[i] = Math.Round(mBal[i] + (credit ? 1 : -1) * (double)v[3 + i], 2);
                v[8 + i] = mBal[i];
                total += mBal[i];
            }
            v[7] = credit ? "Cr" : "Dr";
            v[12] = Math.Round(total, 2);
            lngId = SR.Lng(recordset, "L1");
            SRRepDataDTO row = SR.Row(v);
            mRepData.Add(row);
            return row;
        }
    } // end public class CSR_GSTCashCreditLedger 
} // end namespace Controller.Reports.ReportClass 
