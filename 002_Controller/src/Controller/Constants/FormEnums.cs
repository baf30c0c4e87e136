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

    public enum FormOpenType
    {
        CREATE = 1,
        MODIFY = 2
    }

    public enum INPUT_MODE
    {
        CREATE = 1,
        MODIFY = 2
    }

    /// <summary>
    /// Master tags of the short masters (MasterConstants numbering: 9 bill sundries).
    /// </summary>
    public enum MastTag
    {
        BILLSUNDRY = MasterConstants.BS_MAST
    }

    /// <summary>
    /// Master types as the material-centre screens name them (MasterConstants.MC_MAST).
    /// </summary>
    public enum MastType
    {
        Warehouses = MasterConstants.MC_MAST
    }
}
