namespace Controller.Constants
{
    /// <summary>
    /// How a master screen is opened: to add a new master or to modify one.
    /// </summary>
    public enum ScreenMode
    {
        Add = 1,
        Modify = 2
    }

    public static class FormOpenType
    {
        public const int CREATE = 1;
        public const int MODIFY = 2;
    }

    public static class INPUT_MODE
    {
        public const int CREATE = 1;
        public const int MODIFY = 2;
    }

    /// <summary>
    /// Master tags of the short masters (MasterConstants numbering: 9 bill sundries).
    /// </summary>
    public enum MastTag
    {
        BILLSUNDRY = MasterConstants.BS_MAST
    }

    /// <summary>
    /// Master types as the material-centre and account voucher screens name them (MasterConstants).
    /// </summary>
    public enum MastType
    {
        Warehouses = MasterConstants.MC_MAST,
        // The names the account voucher screens use.
        tAccount = MasterConstants.ACC_MAST,
        tVoucherSeries = MasterConstants.SERIES_MAST
    }
}
