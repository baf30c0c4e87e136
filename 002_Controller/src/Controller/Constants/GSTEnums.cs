namespace Controller.Constants
{
    /// <summary>
    /// Kind of GST dealer (CompSettings.TypeOfDealer): 0 regular, 1 composition, 2 unregistered
    /// dealer of another state.
    /// </summary>
    public enum DealerTypes
    {
        NORMAL_DEALER = 0,
        COMPOSITION_DEALER = 1,
        OTHERSTATE_DEALER_URD = 2
    }

    /// <summary>
    /// CompSettings.ReturnFillingMode beyond the periodic modes of GSTReturnFillingModes (0, 1,
    /// 2): 3 files returns offline.
    /// </summary>
    public enum FilingModes
    {
        Offline = 3
    }

    /// <summary>
    /// GST return period (Monthly 0, Quarterly 1, Dynamic 2).
    /// </summary>
    public enum GSTReturnFillingModes
    {
        Monthly = 0,
        Quarterly = 1,
        Dynamic = 2
    }

    /// <summary>
    /// Database providers as GlobalVars.provider holds them: 1 Access file, 2 SQL Server,
    /// 4 SQLite (start parameters "sy"/"ey").
    /// </summary>
    public static class DatabaseProviders
    {
        public const int Access = 1;
        public const int SQLServer = 2;
        public const int SQLite = 4;
    }

    /// <summary>
    /// Basis of item-wise discount and markup (CompSettings.ItemWiseDiscountType /
    /// ItemWiseMarkupType); 3 is HSN-wise.
    /// </summary>
    public enum ItemwiseDiscountMarkupHSNwise
    {
        HSN_WISE = 3
    }
}
