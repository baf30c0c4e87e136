namespace Controller.Constants
{
    /// <summary>
    /// Database provider codes held in GlobalVars.provider (DataManagementViewModel sets 1 for MS Access, 2 for
    /// SQL Server; the repositories test provider == 1 for Access).
    /// </summary>
    public static partial class Provider
    {
        public const int access = 1;
        public const int mssql = 2;
        public const int sqlserver = mssql;
    }
}
