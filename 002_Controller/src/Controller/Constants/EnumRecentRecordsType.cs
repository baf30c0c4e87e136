namespace Controller.Constants
{
    /// <summary>
    /// Record types of the master browse / recent-records lists, named by master kind; the values are the
    /// browse's H1_ help codes (MasterConstants.H1_*).
    /// </summary>
    public enum EnumRecentRecordsType
    {
        Account = MasterConstants.H1_ACC,
        AccountGroup = MasterConstants.H1_AGRP,
        Item = MasterConstants.H1_ITEM,
        ItemGroup = MasterConstants.H1_IGRP,
        MaterialCentre = MasterConstants.H1_MC,
        MaterialCentreGroup = MasterConstants.H1_MCGRP,
    }
}
