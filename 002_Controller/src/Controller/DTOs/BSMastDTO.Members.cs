using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The BSMastDTO members the program reads and sets.
    /// </summary>
    public partial class BSMastDTO
    {
        public bool AddPBS { get; set; }
        public bool AdjustInPurcAmt { get; set; }
        public bool AdjustInSaleAmt { get; set; }
        public bool AdjustPurcInPartyAmt { get; set; }
        public bool AdjustSaleInPartyAmt { get; set; }
        public bool AffactMatIss { get; set; }
        public bool AffactMatRec { get; set; }
        public bool AffactPurc { get; set; }
        public bool AffactSale { get; set; }
        public bool AffactStkTfr { get; set; }
        public bool AffectAccInMI { get; set; }
        public bool AffectAccInMR { get; set; }
        public bool AffectAccInStk { get; set; }
        public bool AffectAccountingInPurc { get; set; }
        public bool AffectAccountingInSale { get; set; }
        public string Alias { get; set; }
        public int AmountBasis { get; set; }
        public ApprovalDetailsDTO ApprovalDetails { get; set; }
        public string BSNature { get; set; }
        public int BSNatureInt { get; set; }
        public double DefaultValue { get; set; }
        public bool IfSelectiveCalc { get; set; }
        public object IfSelectiveCalcOfBS { get; set; }
        public bool ImpactZeroTaxPurc { get; set; }
        public bool ImpactZeroTaxSale { get; set; }
        public bool IncludeAddCessAmt { get; set; }
        public bool IncludeDiscAmt1 { get; set; }
        public bool IncludeDiscAmt2 { get; set; }
        public bool IncludeDiscAmt3 { get; set; }
        public bool IncludeDiscAmt4 { get; set; }
        public bool IncludeDiscAmt5 { get; set; }
        public bool IncludeListAmt { get; set; }
        public bool IncludeMRPAmt { get; set; }
        public bool IncludeMarkUpAmt1 { get; set; }
        public bool IncludeMarkUpAmt2 { get; set; }
        public bool IncludeMarkUpAmt3 { get; set; }
        public bool IncludeMarkUpAmt4 { get; set; }
        public bool IncludeMarkUpAmt5 { get; set; }
        public bool IncludeSTAmt { get; set; }
        public bool IncludeTaxAmt { get; set; }
        public string ItemDescFormula { get; set; }
        public string MIAccName { get; set; }
        public bool MIAccSpecifiedInVch { get; set; }
        public bool MIAdjustInParty { get; set; }
        public bool MIOverNAbove { get; set; }
        public string MIPartyAccName { get; set; }
        public bool MIPartyAccSpecifiedInVch { get; set; }
        public string MRAccName { get; set; }
        public bool MRAccSpecifiedInVch { get; set; }
        public bool MRAdjustInParty { get; set; }
        public bool MROverNAbove { get; set; }
        public bool MRPOverNAbove { get; set; }
        public string MRPartyAccName { get; set; }
        public bool MRPartyAccSpecifiedInVch { get; set; }
        public bool MasterBlocked { get; set; }
        public bool MasterDeactive { get; set; }
        public string MasterSeriesGroup { get; set; }
        public string Name { get; set; }
        public int NoOfPBS { get; set; }
        public string OtherBSName { get; set; }
        public List<string> OtherBSNameCol { get; set; }
        public string PartyPurcAccName { get; set; }
        public bool PartyPurcAccToBeSpecifiedInVch { get; set; }
        public bool PartySaleAccToBeSpecifiedInVch { get; set; }
        public string PartySalesAccName { get; set; }
        public double PercentOfAmount { get; set; }
        public int PointOfCalculation { get; set; }
        public bool PostOverNAbovepurc { get; set; }
        public bool PostOverNAbovesale { get; set; }
        public string PrintName { get; set; }
        public string PurcAccName { get; set; }
        public bool PurcAccToBeSpecifiedInVch { get; set; }
        public double RoundOffNearestVal { get; set; }
        public int RoundOffType { get; set; }
        public bool SaleAccToBeSpecifiedInVch { get; set; }
        public string SalesAccName { get; set; }
        public string StkAccName { get; set; }
        public bool StkAccSpecifiedInVch { get; set; }
        public bool StkAdjustInParty { get; set; }
        public bool StkOverNAbove { get; set; }
        public string StkPartyAccName { get; set; }
        public bool StkPartyAccSpecifiedInVch { get; set; }
        public string SubTotalDesc { get; set; }
        public int Type { get; set; }
        public int tmpCode { get; set; }
    }
}
