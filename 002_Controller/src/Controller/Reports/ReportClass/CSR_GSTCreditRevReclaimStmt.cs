using Controller.DTOs;
using Domain;
using Heimdall;
using System;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Screen report for the credit reversal and reclaim statement, keeping group and grand totals
    /// across rows alongside the report options and field layout.
    /// </summary>
    public class CSR_GSTCreditRevReclaimStmt: IScreenReport
    {
        private RepOptionsDTO _repOptions;
        private List<SRFieldInfoDTO> _fieldInfos;
        private List<SRRepDataDTO> _resultList;
        private string _fieldName;

        /// <summary>
        /// Callbacks supplied from outside the class; the voucher type lookup returns a name and a
        /// flag for a given type number.
        /// </summary>
        private Func<int, (string, bool)> voucherTypeProperties;
        private Func<string, string, bool> isPropertySet;
        private Action<string, string> updatePropertyInfoByRef;
        private Action updateFieldInfo;

        private string ml_groupName;
        private int ml_vchType;

        private long ml_recNo;
        /// <summary>
        /// Group totals and grand totals are kept as separate arrays.
        /// </summary>
        private double[] _groupTotals,_grandTotals;
        
        private List<ReclaimEntry> _entries;
        /// <summary>
        /// One statement row: original tax per head, the amounts reversed and reclaimed, and the
        /// balance, with a flag marking group rows.
        /// </summary>
        internal class ReclaimEntry
        {
            private DateTime _date;
            private string _particulars;
            private double _taxableValue;
            private double _igst;
            private double _cgst;
            private double _sgst;
            private double _cess;
            private double _reversedIgst;
            private double _reversedCgst;
            private double _reversedSgst;
            private double _reversedCess;
            private double _reclaimedIgst;
            private double _reclaimedCgst;
            private double _reclaimedSgst;
            private double _reclaimedCess;
            private double _balanceIgst;
            private double _balanceCgst;
            private double _balanceSgst;
            private double _balanceCess;
            private bool _isGroupRow;
            private long _recNo;
        }
    }
}
