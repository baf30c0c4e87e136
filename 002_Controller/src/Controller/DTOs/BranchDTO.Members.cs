using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The BranchDTO members the program reads and sets.
    /// </summary>
    public partial class BranchDTO
    {
        public string AddCessCaption { get; set; }
        public string Address1 { get { return address1; } set { address1 = value; } }
        public string Address2 { get { return address2; } set { address2 = value; } }
        public string Address3 { get { return address3; } set { address3 = value; } }
        public string Address4 { get { return address4; } set { address4 = value; } }
        public bool B2CQRCodeReq { get; set; }
        public string BranchAlias { get; set; }
        public string BranchName { get; set; }
        public string CompName { get; set; }
        public double CompositionTaxRate { get; set; }
        public bool ConfigureVAT { get; set; }
        public string DefaultHSNCode { get; set; }
        public bool DisableMastSeriesFilterOnReport { get; set; }
        public bool DisableVchSeriesFilterOnReport { get; set; }
        public string EInvoiceFromPINCode { get; set; }
        public string EInvoiceFromPlace { get; set; }
        public string EInvoiceGSTCafePassword { get; set; }
        public string EInvoiceGSTCafeUserName { get; set; }
        public bool EInvoiceReq { get; set; }
        public string EInvoiceWebtelPassword { get; set; }
        public string EInvoiceWebtelUserName { get; set; }
        public int EWayBillAmtType { get; set; }
        public double EWayBillApplicableOnAmt { get; set; }
        public double EWayBillApplicableOnLocalDist { get; set; }
        public double EWayBillLocalAmt { get; set; }
        public int EWayBillLocalTranApplicableOn { get; set; }
        public int EWayBillPrintMode { get; set; }
        public bool EWayBillReq { get; set; }
        public bool EWayBillRequiredInLocal { get; set; }
        public string Email { get { return email; } set { email = value; } }
        public bool EnableAddCess { get; set; }
        public string Fax { get; set; }
        public string FromPlace { get; set; }
        public int GSPSelectForEInv { get; set; }
        public int GSPSelectForEWB { get; set; }
        public string GST { get; set; }
        public string GSTR2APassword { get; set; }
        public string GSTR2AUserName { get; set; }
        public int GenEWBBYIRNReq { get; set; }
        public bool ITCTaggingReq { get; set; }
        public string ITPAN { get; set; }
        public string ITWard { get; set; }
        public List<string> MCNameCol { get; set; }
        public string MastSeriesGrpName { get; set; }
        public long MasterSeriesGrpCode { get; set; }
        public short MasterType { get; set; }
        public int MinHSNCodeDigits { get; set; }
        public string Pincode { get { return pinCode; } set { pinCode = value; } }
        public string PrintName { get; set; }
        public int ReturnFilingMode { get; set; }
        public bool STSurcharge { get; set; }
        public bool SalesTaxReport { get; set; }
        public int SalesTaxType { get; set; }
        public string SchgCaption { get; set; }
        public bool SchgOnCentral { get; set; }
        public string ShortName { get; set; }
        public bool ShowBranch { get; set; }
        public bool SpecifyMasterSeriesGrp { get; set; }
        public bool SpecifyVchSeriesGrp { get; set; }
        public bool StateCess { get; set; }
        public string StateCessCaption { get; set; }
        public int StateCode { get { int c; return int.TryParse(stateCode, out c) ? c : 0; } set { stateCode = value.ToString(); } }
        public string TANBasedGSTIN { get; set; }
        public string TelNo { get; set; }
        public bool TransDetInLocalSales { get; set; }
        public bool TreatSaleAmtAsTaxableAmt { get; set; }
        public int TypeOfDealer { get; set; }
        public string UPIBankAccNo { get; set; }
        public string UPIBankIFSC { get; set; }
        public string UPIId { get; set; }
        public string UPIName { get; set; }
        public string VATDesignation { get; set; }
        public string VATEmailID { get; set; }
        public string VATGuardianName { get; set; }
        public string VATMobileNo { get; set; }
        public string VATPANNo { get; set; }
        public string VATPersonName { get; set; }
        public long VchSeriesGrpCode { get; set; }
        public string VchSeriesGrpName { get; set; }
    }
}
