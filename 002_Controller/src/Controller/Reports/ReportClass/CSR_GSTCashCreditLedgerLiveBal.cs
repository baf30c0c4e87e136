using Controller.DTOs;
using Controller.Services;
using Domain.Masters;
using Domain.Reporting;
using Domain.Services;
using Domain.Utility;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// GST cash and credit ledger showing live balances.
    /// </summary>
    public class CSR_GSTCashCreditLedgerLiveBal : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        private List<SRFieldInfoDTO> mFieldList;
        List<SRRepDataDTO> mRepData;
        /// <summary>
        /// Separator used between master values.
        /// </summary>
        static readonly string mMastSep = ";";
        /// <summary>
        /// Balance entries are collected here before they are written out.
        /// </summary>
        List<LiveBalanceEntry> maMast = new List<LiveBalanceEntry>();

        string sFrTo;
        private string mSqyBillTable, sTo;
        Func<int, (string, bool)> LedNm; Func<string, string, bool> CheckDbCr;
        Action<string, string> WriteRepHeader;
        Action WriteEmptyRow;
        int lLedSel, mItemCnt;
        /// <summary>
        /// A single balance line; amounts are held as strings, with flags that mark whether it is a
        /// reference or an account.
        /// </summary>
        internal class LiveBalanceEntry
        {
            string RefDt;
            string RefNm, RefBalType, AccNm;
            string CrAmt, DrAmt;
            bool bRef, bAcc;
            long BillId;
        };
    } // end public class CSR_GSTCashCreditLedgerLiveBal 
} // end namespace Controller.Reports.ReportClass 
