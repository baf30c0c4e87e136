/*
 * Bundles the inputs for building or checking bill references on a voucher. These include the
 * voucher identity, tax totals, TCS settings, credit period, cancellation links and lists of
 * ReferenceDTO rows. No list is initialized, so each one is null until a caller assigns it.
 */
using Domain.Enums;
using CrossCutting;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace Controller.DTOs
{
    public partial class RefInputDTO
    {
        public string VocherType;
        public int vchTypeid;
        public string VocherSeries;
        public int CounterID;
        public int VoucherNoveri;
        public bool veriBackDatedInprogress;
        public bool IsRecalculateRelatedBack;
        /// <summary>
        /// listReferenceDTO and refLstMain both hold ReferenceDTO rows, but they are separate
        /// lists, and nothing here keeps them in step.
        /// </summary>
        public List<ReferenceDTO> listReferenceDTO;
        public double TotalBillAmt;
        public double TotalCGSTAmt;
        public double TotalSGSTAmt;
        public double TotalUGSTAmt;
        public DateTime EffectiveDate;
        public string TCSCategoryCode;
        public string TCSClassificationAppl;
        public bool IsApplTaxRep;
        public int TCSNatureTransactionId;
        public DateTime CurrentDateTime;
        public string AlterOrEdit;
        public bool DynamicAmtOrdering;
        public int DynamicAmtRateOn;
        /// <summary>
        /// These are untyped object lists, so a reader must cast each element back to the type that
        /// was stored.
        /// </summary>
        public List<object> listLedgerIdAndNameExcDegfs;
        public bool IsRounding;
        public string CreditperiodValues;
        public int intDiffId;
        public int intDiffOPTId;
        public int intDiffDaysId;
        public bool IsShortagesExess;
        public double TotalTCSAmt;
        public double TCSRate;
        public double TotalTaxableAmt;
        public string WhereToFetchRef;
        public int CancelSalesSourceTableId;
        public int CancelSalesFKId;
        public int CancelPurcSourceTableId;
        public int CancelPurcFKId; 
        public int EmployeeTypeId;
        public int SalesOrderType;
        public int PO_colType;
        public int isGstOnChainingAllowed;
        public int POTransfMRIId;
        public List<object> Period;
        public List<object> DepreciationInfo;
        public List<BillRefGrpBucket> BillRefDataItems;
        public List<ReferenceDTO> refLstMain;
        public long RcmBillRefId;
        public long RcmMRIId;
        public long RcmPayTerm;
        public long RcmPayMode;
        public bool RcmEdit;
        public bool IsSingleRefLedgerAmt;
        /// <summary>
        /// It starts as an empty string rather than null, so text can be appended to it straight
        /// away.
        /// </summary>
        public string TestLog = "";
        /// <summary>
        /// It has the same name and long type as the field on ReferenceDTO, so a value copies
        /// across without conversion.
        /// </summary>
        public long MRIReferenceId;
        public long MRRReferenceId;  
        public long OriginMRIRepTypeIDRef;
        public long OriginMRIRepTypeID;
        public long BaseTransactionId;
        public bool IsUpdateMRIInRef;
        public bool IsMatchRefOrder;
    }
}
