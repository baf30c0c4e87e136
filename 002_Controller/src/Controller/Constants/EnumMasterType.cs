namespace Controller.Constants
{
    /// <summary>
    /// Master kinds under the names the screens use (values are the MasterConstants codes; Account,
    /// ACCOUNT and Accounts are the same kind).
    /// </summary>
    public enum EnumMasterType
    {
        AccountGroup = MasterConstants.AGRP_MAST,
        Account = MasterConstants.ACC_MAST,
        ACCOUNT = MasterConstants.ACC_MAST,
        Accounts = MasterConstants.ACC_MAST,
        ItemGroup = MasterConstants.IGRP_MAST,
        Item = MasterConstants.ITEM_MAST,
        Unit = MasterConstants.UNIT_MAST,
        BillSundry = MasterConstants.BS_MAST,
        SaleType = MasterConstants.ST_MAST,
        PurchaseType = MasterConstants.PT_MAST,
        Salesman = MasterConstants.SN_MAST,
        Broker = MasterConstants.BROKER_MAST,
        TDSCategory = MasterConstants.TDS_MAST,
        BranchCompany = MasterConstants.BRANCH_MAST,
        TaxCategory = MasterConstants.TAX_CATEGORY_MAST,
        DiscStructureHeader = MasterConstants.DS_MAST,
        MarkUpStructureHeader = MasterConstants.MS_MAST,
        Scheme = MasterConstants.SCHEME_MAST,
        BillRefGroup = MasterConstants.BILL_REFGRP_MAST
    }
}
