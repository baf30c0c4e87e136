namespace Controller.Constants
{
    /// <summary>
    /// Tables whose opening data CommonFnc.CanChangeOpBal guards, by the master kind it takes: the item opening
    /// stock is the item master's (MasterConstants.ITEM_MAST).
    /// </summary>
    public enum TableNames
    {
        STOCK = MasterConstants.ITEM_MAST,
    }
}
