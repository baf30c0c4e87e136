using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The STPTMastDTO members the program reads and sets.
    /// </summary>
    public partial class STPTMastDTO
    {
        public string AddSchgAccName { get; set; }
        public double AddSchgPercent { get; set; }
        public bool AdjustTaxInSalesAcc { get; set; }
        public bool AppForECommSuppliesUnderSec9_5 { get; set; }
        public bool ApplicableForECommerce { get; set; }
        public ApprovalDetailsDTO ApprovalDetails { get; set; }
        public long Code { get; set; }
        public bool DeemedExport { get; set; }
        public string DocumentDescription { get; set; }
        public string EComPortalName { get; set; }
        public bool Exempted { get; set; }
        public bool ExportHighSeaSalePurc { get; set; }
        public bool ExportSalePurchase { get; set; }
        public bool FirstPointTaxPaid { get; set; }
        public bool FreezeTaxInSRPR { get; set; }
        public bool FreezeTaxInSalePurchase { get; set; }
        public string InvoiceHeading { get; set; }
        public bool IssueForm { get; set; }
        public bool LocalStkTransfer { get; set; }
        public bool LumpSumDealer { get; set; }
        public bool MRPOverNAbove { get; set; }
        public bool MasterBlocked { get; set; }
        public bool MasterDeactive { get; set; }
        public string MasterSeriesGroup { get; set; }
        public short MasterType { get; set; }
        public bool MultiTax { get; set; }
        public List<MultiTaxAccInfo> MultiTaxAccConfig { get; set; }
        public string Name { get; set; }
        public bool NilRated { get; set; }
        public double PercentOfAmount { get; set; }
        public string PurchaseAccount { get; set; }
        public bool ReceiveForm { get; set; }
        public bool RegDealer { get; set; }
        public bool SEZUnit { get; set; }
        public string SaleAccount { get; set; }
        public bool SaleInTransit { get; set; }
        public string SchgAccName { get; set; }
        public double SchgPercent { get; set; }
        public string ServiceAccName { get; set; }
        public bool ShowDeemedTax { get; set; }
        public bool SingleBSForMultiRate { get; set; }
        public bool SkipInVAT { get; set; }
        public int SpecifySalePurcAccType { get; set; }
        public string StateCessAccName { get; set; }
        public bool StockTransfer { get; set; }
        public string TaxAccName { get; set; }
        public string TaxAccName1 { get; set; }
        public bool TaxFree { get; set; }
        public bool TaxInclusive { get; set; }
        public bool TaxOnMRP { get; set; }
        public double TaxPercent { get; set; }
        public double TaxPercent1 { get; set; }
        public bool Taxable { get; set; }
        public int Type { get; set; }
        public bool UnRegDealer { get; set; }
        public int VATGSTType { get; set; }
    }
}
