namespace Controller.Constants
{
    /// <summary>
    /// Master kinds under the names the voucher master-control screen (FrmVchConfigControlMaster) uses;
    /// the values are the MasterConstants codes (the screen writes some of them as literals: 2 account,
    /// 4 cost centre, 9 bill sundry, 13 sale type, 14 purchase type).
    /// </summary>
    public enum EnumMasterTypes
    {
        AccGroup = MasterConstants.AGRP_MAST,
        Account = MasterConstants.ACC_MAST,
        AccountCode = MasterConstants.ACC_MAST,
        CostGroup = MasterConstants.CCGRP_MAST,
        CostCenter = MasterConstants.CC_MAST,
        CostCode = MasterConstants.CC_MAST,
        PrimaryGrp = MasterConstants.IGRP_MAST,
        Item = MasterConstants.ITEM_MAST,
        CategoryCode = MasterConstants.ITEM_MAST,
        BillSundry = MasterConstants.BS_MAST,
        MatCostGroup = MasterConstants.MCGRP_MAST,
        MatCostCentre = MasterConstants.MC_MAST,
        SaleType = MasterConstants.ST_MAST,
        PurchaseType = MasterConstants.PT_MAST,
        // The screen counts this kind among the groups; MasterConstants has no kind of this name
        // (and 34, the contact group, the screen names by number), so no master code carries it.
        CContraPrefix = -1,
    }
}
