/*
 * Builds a columnar ledger: voucher columns, debit, credit and a running balance, then one amount
 * column for each contra account named in the options' GeneralList2Col, up to 50. init keeps the
 * names in order, skips empty ones and numbers them from 3. That number also names each column's
 * recordset source (D3, D4 and so on). Rows must come in order, since the balance carries from
 * call to call.
 */
using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Domain.Enums;
using Domain.Enums.Constants;
using Domain.Inx.Wheat.Constants;
using Domain.Inx.Wheat.Extensions;
using Domain.DTOs;
using Domain.Entities;
using Controller.Helpers;
using Controller.Services;
using Heimdall.DBContext;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    public class CSR_AccLedgerColumnar : IScreenReport
    {
        public const int MAX_DYNAMIC_COLUMNS = 50;
        private RepOptionsDTO mRepOptions;
        private List<SRFieldInfoDTO> mSRFields;
        private List<(int fieldNo, string name)> dynamicColumns;

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public bool generateReport() { return mRepOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of an entry: Date1 date, C1 voucher type, C2 voucher no., D1 debit,
        /// D2 credit, then D3 on: the entry's amount under each chosen contra account, in the
        /// order of the names in the options' GeneralList2Col; L1 voucher code.
        /// </summary>
        private const string SRC_DR = "D1", SRC_CR = "D2", SRC_VCHCODE = "L1";
        private static readonly string[] SRC_VCH = { "Date1", "C1", "C2" };
        private double balance;

        public void init(RepOptionsDTO p_RepOpt)
        {
            mRepOptions = p_RepOpt;
            mSRFields = null;
            balance = 0;
            dynamicColumns = new List<(int fieldNo, string name)>();
            if (p_RepOpt != null && p_RepOpt.GeneralList2Col != null)
                foreach (string name in p_RepOpt.GeneralList2Col)
                    if (!string.IsNullOrEmpty(name) && dynamicColumns.Count < MAX_DYNAMIC_COLUMNS)
                        dynamicColumns.Add((3 + dynamicColumns.Count, name));
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (mSRFields != null) return mSRFields;
            mSRFields = SR.VoucherFields();
            mSRFields.Add(SR.Amount(4, "Debit", 1300));
            mSRFields.Add(SR.Amount(5, "Credit", 1300));
            mSRFields.Add(SR.TextCol(6, "Balance", 1500));
            // Each contra column takes the next field number after the fixed ones; the ?? covers a
            // call made before init.
            foreach (var col in dynamicColumns ?? new List<(int fieldNo, string name)>())
                mSRFields.Add(SR.Amount(mSRFields.Count + 1, col.name, 1300));
            return mSRFields;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            // The three source names fill the voucher columns; the later slots are set below by
            // position.
            List<object> vals = SR.Values(recordset, getFieldsInfo(), SRC_VCH);
            double dr = SR.Dbl(recordset, SRC_DR), cr = SR.Dbl(recordset, SRC_CR);
            balance = Math.Round(balance + dr - cr, 2);
            // Positions 3 to 5 hold debit, credit and balance, and the contra amounts start at 6.
            vals[3] = dr; vals[4] = cr; vals[5] = SR.BalanceText(balance);
            int i = 6;
            foreach (var col in dynamicColumns ?? new List<(int fieldNo, string name)>())
                vals[i++] = SR.Dbl(recordset, "D" + col.fieldNo);
            return SR.VchRow(recordset, SRC_VCHCODE, vals);
        }
    }
}
