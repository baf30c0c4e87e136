using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The AccountDTO members the program reads and sets.
    /// </summary>
    public partial class AccountDTO
    {
        public string AccCatCol { get; set; }
        public AddressDTO Address { get { return _address; } set { _address = value; } }
        public string Alias { get; set; }
        public ApprovalDetailsDTO ApprovalDetails { get; set; }
        public string BDEPID { get; set; }
        public string BSScheduleIIIAc { get; set; }
        public bool BillByBillBalancing { get; set; }
        public List<BillByBillDetDto> BillByBillDetail { get; set; }
        public string BlockedVchType { get; set; }
        public bool BranchwiseBalReq { get; set; }
        public bool BrokerAssigned { get; set; }
        public string BrokerName { get; set; }
        public double Brokerage { get; set; }
        public int BrokerageMode { get; set; }
        public List<OpDetailDTO> ChequesDepositedDetails { get; set; }
        public List<OpDetailDTO> ChequesIssuedDetails { get; set; }
        public int Code { get; set; }
        public bool CostCenterApplicable { get; set; }
        public int CreditDaysForPurc { get; set; }
        public int CreditDaysForSale { get; set; }
        public double CreditInterestRate { get; set; }
        public List<DateWiseHSN> DateWiseHSNInfo { get => _dateWiseHSNList; set => _dateWiseHSNList = value; }
        public double DebitInterestRate { get; set; }
        public bool DefaultBrokerage { get; set; }
        public string DefaultPTName { get; set; }
        public string DefaultSTName { get; set; }
        public bool DefineCreditLimit { get; set; }
        public double DepAccordToCompAct { get; set; }
        public double DepForIIndHalf { get; set; }
        public double DepForIstHalf { get; set; }
        public bool FreezeBroker { get; set; }
        public bool FreezeBrokerage { get; set; }
        public bool FreezeDefPT { get; set; }
        public bool FreezeDefST { get; set; }
        public string GLName { get; set; }
        public int GSTReturnFilingPeriod { get; set; }
        public int GSTType { get; set; }
        public string HSNCode { get; set; }
        public bool ITReturnNotFiled { get; set; }
        public string ImagePath { get; set; }
        public int InputType { get; set; }
        public int MSMEType { get; set; }
        public bool MaintainZeroAmtTDSRef { get; set; }
        public bool MasterBlocked { get; set; }
        public bool MasterDeactive { get; set; }
        public string MasterNotes { get; set; }
        public string MasterSeriesGroup { get; set; }
        public int MasterType { get; set; }
        public double MaxCrdtLmt { get; set; }
        public string ModifyRemarks { get; set; }
        public List<MultipleAlias> MultipleAccAlias { get => _multipleAlias; set => _multipleAlias = value; }
        public string Name { get; set; }
        public double OPBal { get; set; }
        public double OPBalITAct { get; set; }
        public List<AccOpBalMultiCurrDTO> OpBalsBranchwise { get; set; }
        public string PLScheduleIIIAc { get; set; }
        public double PYBal { get; set; }
        public string ParentGroup { get; set; }
        public string PriceLevel { get; set; }
        public string PriceLevelForPurc { get; set; }
        public string PrintName { get; set; }
        public object RegDealer { get; set; }
        public string ReverseChargeType { get; set; }
        public bool SpecifyDefPT { get; set; }
        public bool SpecifyDefST { get; set; }
        public bool TDSApplicable { get; set; }
        public string TDSCatName { get; set; }
        public int TDSDeducteeCatCode { get; set; }
        public string TaxCategoryName { get; set; }
        public short TaxType { get; set; }
        public bool TxnApplicable115BAC { get; set; }
        public int TypeOfDealer { get; set; }
        public string TypeOfDealerGST { get; set; }
        public int TypeOfLedger { get; set; }
        public int tmpCode { get; set; }
        public int tmpParentGrpCode { get; set; }
    }
}
