using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The ItemDTO members the program reads and sets.
    /// </summary>
    public partial class ItemDTO
    {
        public double AddCess { get; set; }
        public int AddCessBasis { get; set; }
        public AddressDTO Address { get; set; }
        public string Alias { get; set; }
        public string AltUnit { get; set; }
        public string AltUnitName { get; set; }
        public bool AltUnitReq { get; set; }
        public ApprovalDetailsDTO ApprovalDetails { get { return _approvalDetails; } set { _approvalDetails = value; } }
        public bool AssignDefaultMC { get; set; }
        public bool BatchByBatch { get; set; }
        public bool BatchByBatchDetails { get; set; }
        public int BatchSpecifyDate { get; set; }
        public bool BrokerAssigned { get; set; }
        public string BrokerName { get; set; }
        public double Brokerage { get; set; }
        public int BrokerageMode { get; set; }
        public int CFMode { get; set; }
        public int CessBasis { get; set; }
        public bool ChangeGrpNameInOtherFY { get; set; }
        public bool ChangeNameInOtherFY { get; set; }
        public int Code { get; set; }
        public string CompoundPurcDisc { get; set; }
        public string CompoundPurcMarkup { get; set; }
        public string CompoundSalesDisc { get; set; }
        public string CompoundSalesMarkup { get; set; }
        public double ConFactor { get; set; }
        public double ConFactorPU { get; set; }
        public short ConFactorType { get; set; }
        public double ConversionFactor { get; set; }
        public bool CriticalLevels { get; set; }
        public List<DateWiseHSN> DateWiseHSNInfo { get { return _dateWiseHSNInfo; } set { _dateWiseHSNInfo = value; } }
        public bool DefaultBrokerage { get; set; }
        public string DefaultMCName { get; set; }
        public short DefaultPricesAppliedOnPurc { get; set; }
        public short DefaultPricesAppliedOnSales { get; set; }
        public short DefaultUnitPurc { get; set; }
        public short DefaultUnitSales { get; set; }
        public bool DoNotMaintainStkBal { get; set; }
        public bool EnableBCN { get; set; }
        public bool EnableItemSizingInfo { get; set; }
        public bool EnableMRPWiseStock { get; set; }
        public bool EnableMultiParamStock { get; set; }
        public bool FreezeBroker { get; set; }
        public bool FreezeBrokerage { get; set; }
        public bool FreezeDefaultMC { get; set; }
        public string HSNCode { get { return _hsnCode; } set { _hsnCode = value; } }
        public string HSNCodeGST { get; set; }
        public string ImagePath { get { return _imagePath; } set { _imagePath = value; } }
        public int InstallWarrMonth { get; set; }
        public int ItemAutoBatchNum { get; set; }
        public int ItemAutoSrNum { get; set; }
        public int ItemBatchNoFrequency { get; set; }
        public string ItemBatchNoStructure { get; set; }
        public short ItemBatchNoType { get; set; }
        public string ItemCatCol { get; set; }
        public int ItemSrNoFrequency { get; set; }
        public string ItemSrNoStructure { get; set; }
        public short ItemSrNoType { get; set; }
        public List<MCWiseCriticalInfo> MCWiseCriticalLevel { get; set; }
        public double MRP { get; set; }
        public bool MRPOverNAbove { get; set; }
        public string MainUnit { get; set; }
        public string MainUnitName { get; set; }
        public bool MaintainItemSrNoTracking { get; set; }
        public List<BranchWisePriceInfo> MaintainMultiBranchDet { get; set; }
        public bool MaintainSerialNoTracking { get; set; }
        public bool MasterBlocked { get; set; }
        public bool MasterDeactive { get; set; }
        public string MasterNotes { get; set; }
        public string MasterSeriesGroup { get; set; }
        public int MasterType { get; set; }
        public int MaximumDays { get; set; }
        public double MaximumLevel { get; set; }
        public double MinSalePrice { get; set; }
        public double MinSalePriceDU { get; set; }
        public int MinimumDays { get; set; }
        public double MinimumLevel { get; set; }
        public string ModifyRemarks { get; set; }
        public List<ParamStockDetails> MultiParamStockOpDet { get; set; }
        public List<MultipleAlias> MultipleItemAliases { get; set; }
        public bool MultiplePriceListForSale { get; set; }
        public string Name { get; set; }
        public AddressDTO OFInfo { get; set; }
        public double OPAmount { get; set; }
        public List<OPMCStockDetail> OPStockDetails { get; set; }
        public string OPStockInAltUnit { get; set; }
        public string OPStockInMainUnit { get; set; }
        public string PackingUnitName { get; set; }
        public bool PackingUnitReq { get; set; }
        public string ParentGroup { get; set; }
        public string ParentGrpName { get; set; }
        public double PercentOfAmount { get; set; }
        public string PrintName { get; set; }
        public List<PurcDiscStructTaggingInfo> PurcDiscStructTagging { get; set; }
        public double PurcDiscount { get; set; }
        public double PurcMarkup { get; set; }
        public List<PurcMarkupStructTaggingInfo> PurcMarkupStructTagging { get; set; }
        public List<PurcMultiPricesInfo> PurcMultiPrices { get; set; }
        public double PurcPricePU { get; set; }
        public int PurcWarrMonth { get; set; }
        public string PurchaseAccount { get; set; }
        public double PurchasePrice { get; set; }
        public double PurchasePriceDU { get; set; }
        public int ReorderDays { get; set; }
        public double ReorderLevel { get { return _reorderLevel; } set { _reorderLevel = value; } }
        public int SPFromPPBasis { get; set; }
        public int SPFromPPLevel { get; set; }
        public int SPFromPPMode { get; set; }
        public int SPFromPPRoundOffLimit { get; set; }
        public int SPFromPPRoundOffNearestTo { get; set; }
        public double SPFromPPValue { get; set; }
        public List<SaleDiscStructTaggingInfo> SaleDiscStructTagging { get; set; }
        public double SaleMarkup { get; set; }
        public List<SaleMarkupStructTaggingInfo> SaleMarkupStructTagging { get; set; }
        public List<SaleMultiPricesInfo> SaleMultiPrices { get; set; }
        public double SalePrice { get; set; }
        public double SalePriceDU { get; set; }
        public double SalePricePU { get; set; }
        public int SaleWarrMonth { get; set; }
        public string SalesAccount { get; set; }
        public double SalesDiscount { get; set; }
        public double SavedBatchExpDays { get; set; }
        public double SchgRateCentral { get; set; }
        public double SchgRateLocal { get; set; }
        public short SizingInfoAppliedOn { get; set; }
        public bool SkipInGST { get; set; }
        public bool SkipWindowForBatchQtyIn { get; set; }
        public int Source { get; set; }
        public bool SpecifyDiscStructureTaggingForPurc { get; set; }
        public bool SpecifyDiscStructureTaggingForSale { get; set; }
        public bool SpecifyMarkupStructureTaggingForPurc { get; set; }
        public bool SpecifyMarkupStructureTaggingForSale { get; set; }
        public bool SpecifyPurcAcc { get; set; }
        public bool SpecifyPurcAccInVch { get; set; }
        public bool SpecifySalesAcc { get; set; }
        public bool SpecifySalesAccInVch { get; set; }
        public bool SrNoManualGeneration { get; set; }
        public int StockValMethod { get; set; }
        public double StockValPrice { get; set; }
        public string TaxCategory { get; set; }
        public bool TaxInclPurcPrice { get; set; }
        public bool TaxInclSalePrice { get; set; }
        public bool TaxOnMRP { get; set; }
        public double TaxRateCentral { get; set; }
        public double TaxRateLocal { get; set; }
        public double TaxRateLocal1 { get; set; }
        public bool TrackInstallWarranty { get; set; }
        public bool TrackPurcWarranty { get; set; }
        public bool TrackSaleWarranty { get; set; }
        public short WarrantyMonths { get { return _warrantyMonths; } set { _warrantyMonths = value; } }
        public bool WarrantyRequired { get; set; }
        public long tmpAltUnitCode { get; set; }
        public int tmpBrokerCode { get; set; }
        public int tmpCode { get; set; }
        public long tmpGroupCode { get; set; }
        public long tmpMainUnitCode { get; set; }
        public int tmpTaxCategoryCode { get; set; }
        /// <summary>Voucher types the item is blocked in (empty/null: none).</summary>
        public List<int> BlockedVchTypeCol { get; set; }
    }
}
