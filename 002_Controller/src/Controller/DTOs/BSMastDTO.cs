/*
 * Holds one account's settings as private fields: a short status code with its text, many boolean
 * switches for billing, metering, extracts and VAT, integer counts and terms, security deposit
 * amounts, free-text fields, a list of consumption item strings and a nested ApprovalDetailsDTO.
 * The class is partial, so its other declarations can add members over these fields.
 * System.Collections.Generic is imported only for the List<string> field.
 */
using System.Collections.Generic;

namespace Controller.DTOs
{
    public partial class BSMastDTO
    {
        /// <summary>
        /// A short, so the status code ranges from -32768 to 32767 and defaults to 0 until set.
        /// </summary>
        private short _Status_Nu;
        private string _StatusDesc_Tx;
        private string _SubAcctType_Tx;
        private string _SubAcctWelcome_tx;
        private string _FromSetup_tx;
        private string _ChangeInfo_tx;
        private int _SetupLetterGenerated_nu;
        private bool _BlockedForBilling_fl;
        private bool _StopAllBilling_fl;
        private bool _BlockedForExtracts_fl;
        private bool _OnHoldForBilling_fl;
        private bool _Suspended_fl;
        private bool _OurApproval_fl;
        private string _BlockreasonIfOnHold_tx;
        private string _Reference_tx;
        private bool _HasCCNumber_fl;
        private bool _Interim_fl;
        private string _FirstChargeDate_tx;
        private string _PreviousBillDate_tx;
        private bool _AnnualChargeProrata_fl;
        private bool _UndoLastSecurityAccrual_fl;
        private bool _UndoLastBillBeforeMove_fl;
        private bool _NonCTMeter_fl;
        private bool _UndoBreakSLG;
        private bool _SummaryBillPrint_fl;
        /// <summary>
        /// These int fields default to 0, so an unset count, cycle or terms value is
        /// indistinguishable here from a real zero.
        /// </summary>
        private int _PaymentTerms_nu;
        private int _BillingCycle_nu;
        private int _MeterCount_nu;
        /// <summary>
        /// The deposit is stored both as an amount and as a percent, both doubles, with the bool
        /// two lines down choosing between them; nothing in these fields stops both amounts from
        /// being non-zero at once.
        /// </summary>
        private double _SecurityDepositValue_mn;
        private bool _SecurityDepositIsPercentage_fl;
        private double _SecurityDepositPercent_mn;
        /// <summary>
        /// A plain int defaulting to 0, kept apart from the bool on the next line that records
        /// whether the multiplier changed.
        /// </summary>
        private int _MultiplierOverride;
        private bool _MultiplierChange_fl;
        private bool _SuppressSecDepInvoice_fl;
        private bool _CTApproved_fl;
        private int _ContractTypes_nu;
        private int _Currency_nu;
        private bool _StopMeterReadings_fl;
        private string _StopMeterReadingsReason_tx;
        private bool _ElecMetering_fl;
        private bool _WaterMetering_fl;
        private bool _AllowPDA_fl;
        private bool _GasMetering_fl;
        private bool _AllowOM_fl;
        private bool _ExtraFlag1_fl;
        /// <summary>
        /// Like every string field here, this defaults to null, so readers must allow for null as
        /// well as an empty string.
        /// </summary>
        private string _AccNoList_tx;
        private bool _ignoreBillThreshold_fl;
        private bool _StopPreviousChargesOnBill_fl;
        private string _GaugeList;
        private bool _ReplySlipHighlighted_fl;
        private bool _CarryOverFree_fl;
        private string _ExtraText1_tx;
        private bool _CarryOverVat_fl;
        private bool _DoNotApplyPFAdj;
        private string _ExtraText2_tx;
        private bool _DoNotBillInstalation_fl;
        private bool _DoNotBillManagement_fl;
        private string _ExtraText3_tx;
        private bool _DoNotBillConsumption_fl;
        private bool _DoNotBillCT_fl;
        private string _Notes_Mm;
        private bool _DoNotBillVAT_fl;
        private bool _DoNotBillRoundAdj_fl;
        private bool _DoNotUpdatePF;
        private bool _DoNotBillAnnual_fl;
        private bool _DoNotBillMinClosure;
        private bool _bankGiro_fl;
        private bool _creditCard_fl;
        private bool _IsVatRecoverableSPA;
        private bool _IsVatRecoverableAgreement;
        private bool _IsAsymmetric;
        private bool _IsNewAsymmetric;
        private bool _ExtraFlag2_fl;
        private bool _ExtraFlag3_fl;
        private bool _ExtraFlag4_fl;
        private bool _ExtraFlag5_fl;
        private bool _AutoAllocNegativeInvoices;
        private bool _IsLegacyGaugeData;
        private string _ContractId;
        private bool _Is96;
        private bool _LegacyAccount;
        private string _BillingManagerId;
        /// <summary>
        /// A reference-typed list that is null until assigned, so code that adds items or counts
        /// them must create it or check for null first.
        /// </summary>
        private List<string> _ConsumptionItems;
        private bool _IsSwg;
        private bool _HasSyncedWithHsp;
        private bool _AmendedCM014_fl;
        private int _Gcra_nu;
        private bool _IsasymmetricAdhoc_fl;
        private bool _IsBespokeAdhoc_fl;
        private bool _ExtraFlag6_fl;
        private string _SsoId_tx;
        /// <summary>
        /// A nested DTO that is null until assigned.
        /// </summary>
        private ApprovalDetailsDTO _Approval;
    }
}
