using System;

namespace Controller.DTOs
{
    /// <summary>
    /// GST details of one item or account line of a voucher: taxable amount, the two tax rates
    /// and amounts (CGST/SGST or IGST), cess, reverse-charge and ITC data, and the original
    /// invoice a note or advance refers to.
    /// </summary>
    public class ItemGstDetDTO
    {
        public int ItemSrNo { get; set; }
        public long ItemCode { get; set; }
        public string ItemName { get; set; }
        public string AccName { get; set; }
        public string PartyName { get; set; }
        public long VchCode { get; set; }
        public string HSNCode { get; set; }
        public string UnitName { get; set; }
        public string tmpMainUQC { get; set; }
        public string tmpAltUQC { get; set; }
        public long tmpUnitCode { get; set; }
        public double ItemMainQty { get; set; }
        public double ItemAltQty { get; set; }
        public double TaxableAmt { get; set; }
        public double ActualSaleAmt { get; set; }
        public double TaxPercent { get; set; }
        public double TaxPercent1 { get; set; }
        public double TaxAmt { get; set; }
        public double TaxAmt1 { get; set; }
        public double SchgPercent { get; set; }
        public double SchgAmt { get; set; }
        public double AddSchgPercent { get; set; }
        public double AddSchgAmt { get; set; }
        public double StateCessPercent { get; set; }
        public double StateCessAmt { get; set; }
        public double AdvanceAmt { get; set; }
        public bool TaxOnMRP { get; set; }
        public long TaxCategoryCode { get; set; }
        public short ZeroTaxType { get; set; }
        public short LocType { get; set; }
        public short DCNoteSection { get; set; }
        public string NatureOfTransaction { get; set; }
        public string OrgVchNo { get; set; }
        public DateTime OrgVchDate { get; set; }
        public short RCMNature { get; set; }
        public string RCMAccName { get; set; }
        public string RCMPartyName { get; set; }
        public string RCMGSTIN { get; set; }
        public long tmpRCMAccCode { get; set; }
        public long tmpRCMPartyCode { get; set; }
        public long tmpSPAccCodeForGST { get; set; }
        public string SENO { get; set; }
        public short ITCEligibility { get; set; }
        public short ITCClaimedStatus { get; set; }
        public short ITCClaimedMonth { get; set; }
        public short GSTR2BStatus { get; set; }
        public short GSTR2BMonth { get; set; }
        public short GSTR2BYear { get; set; }
    }
}
