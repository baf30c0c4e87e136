namespace Domain._utils
{
    /// <summary>
    /// Master types a master-control row names, by the engine's master type codes as the screens
    /// use them (MasterHelper.masterName2CodeIfExist, MasterFormHelper): 1 account group, 2 account,
    /// 3 cost centre group, 4 cost centre, 5 item group, 6 item, 9 bill sundry, 10 material centre
    /// group, 11 material centre, 13 sale type, 14 purchase type.
    /// </summary>
    public enum MasterType
    {
        ACCOUNT_GROUP = 1,
        ACCOUNT = 2,
        CST_CTR_GROUP = 3,
        CST_CTR = 4,
        PROD_GROUP = 5,
        STOCK_ITEM = 6,
        BILL_SUNDRY = 9,
        MATL_CTR_GROUP = 10,
        MATL_CTR = 11,
        VCH_TYPE = 13,
        VCH_TYPE_GROUP = 14,
    }
}
