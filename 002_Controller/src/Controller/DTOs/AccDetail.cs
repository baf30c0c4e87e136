/*
 * Holds one account line of a voucher: order number and date, amounts with adjusted and balance
 * parts, and instrument details. It also keeps reconciliation, cancellation and multi-currency
 * data, tracking strings, references, cheque status, an on-account master and TDS values, all as
 * private fields.
 */
using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// Account Detail
    /// </summary>
    public partial class AccDetail
    {
        private DateTime orderDate;
        private int orderNo;
        private string orderNoT;
        private int lineNo;
        private string bankName;
        private int orderType;
        /// <summary>
        /// amt, adjAmt and balAmt are stored separately. Nothing here keeps balAmt equal to amt
        /// minus adjAmt, so each one must be set on its own.
        /// </summary>
        private double amt;
        private double adjAmt;
        private double balAmt;
        private string narration;
        private bool isOrphan;
        private DateTime recoDate;
        private string recoNo;
        private DateTime instrumentDate;
        private string instrumentNo;
        private string barcode;
        private string instrumentDrawnOn;
        private string instrumentBranch;
        private int instrumentType;
        private double implAmt;
        private int implType;
        private bool hasTran;
        private bool isCancelled;
        private string cancelledByParams;
        private int cancelledBy;
        private string cancelledByT;
        private bool hasMultiCurr;
        private double orderCurrAmt;
        private double orderAmtCurrBal;
        private int createVNo;
        private int alterVNo;
        private string alterTrack;
        private string editTrack;
        private List<ReferenceDTO> referenceList;
        private int chequeStatus;
        private int withWhom;
        private int onAccOfLineNo;
        private AccountDTO onAccountOfMaster;
        private string lineNonEditableReason;
        private double tds;
        private double tdscess;
    }
}
