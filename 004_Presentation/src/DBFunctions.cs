// The database helpers CBrHelp1 calls: the provider of
// the open data (GlobalVars.provider: 1 Access, 2 SQL Server, 3 PostgreSQL - the one CBrHelp1 queries
// with ILIKE -, 4 SQLite) and a query run on the open company's database as an ADODB recordset, through
// the common repository Infrastructure registers.
using Controller.Constants;
using Controller.Interfaces;
using Controller.Registry;

public static class DBFunctions
{
    public static class DBPROVIDERS
    {
        public const int Access = 1;
        public const int SQLServer = 2;
        public const int PostgreSQL = 3;
        public const int SQLite = 4;
        /// <summary>Oracle (ODP.NET). No start-up parameter or data management choice sets it here.</summary>
        public const int ODP = 5;
    }

    public static int g_Provider => GlobalVars.provider;

    public static ADODB.Recordset GetRecordSet(string sql)
        => (ADODB.Recordset)ServiceRegistry.Resolve<ICommonRepository>().getRecordset(sql);
}

/// <summary>
/// Provider groups CBrHelp1 words its SQL for: Common is the database without SELECT TOP, which it asks
/// with FETCH FIRST instead (PostgreSQL, provider 3).
/// </summary>
public static class DBProvider
{
    public const int Common = DBFunctions.DBPROVIDERS.PostgreSQL;
}
