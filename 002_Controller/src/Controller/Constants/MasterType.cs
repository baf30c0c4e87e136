namespace Controller.Constants
{
    /// <summary>
    /// Master kinds under the names the master screens use (MasterConstants numbering: 2 accounts,
    /// 5 item groups, 8 units, 23 parties, 32 schemes).
    /// </summary>
    public enum MasterType
    {
        ACCOUNT_MASTER = MasterConstants.ACC_MAST,
        ITEM_GROUPS = MasterConstants.IGRP_MAST,
        UnitMeasurements = MasterConstants.UNIT_MAST,
        PARTY = MasterConstants.PARTY_MAST,
        SCHEME_MAST = MasterConstants.SCHEME_MAST,
        // The same kinds under the short names other screens use (FrmAccountOther, ItemMast...).
        Group = MasterConstants.AGRP_MAST,
        Account = MasterConstants.ACC_MAST,
        ItemGroup = MasterConstants.IGRP_MAST,
        Item = MasterConstants.ITEM_MAST,
        Unit = MasterConstants.UNIT_MAST,
        // The names the cost centre, data sync and barcode screens use.
        CostCentre = MasterConstants.CC_MAST,
        MCCentre = MasterConstants.MC_MAST,
        Series = MasterConstants.SERIES_MAST,
        VchSerie = MasterConstants.SERIES_MAST,
        VchSerieGrp = MasterConstants.VCH_SERIES_GRP_MAST,
        MB_SERIES = MasterConstants.SERIES_MAST,
        StockGroup = MasterConstants.IGRP_MAST,
        Stock = MasterConstants.ITEM_MAST
    }
}
