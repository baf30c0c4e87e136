namespace Controller.Constants
{
    /// <summary>
    /// Task type the admin task user log records with each entry (the fourth argument of
    /// SaveAdminTaskUserLog). The M06 data maintenance tasks
    /// (rebuild, rewrite, update balances, regeneration) log with 3.
    /// </summary>
    public enum AdminTaskType
    {
        Rebuild = 3
    }
}
