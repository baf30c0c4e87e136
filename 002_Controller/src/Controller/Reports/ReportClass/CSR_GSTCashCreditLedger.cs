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
    } // end public class CSR_GSTCashCreditLedger 
} // end namespace Controller.Reports.ReportClass 
