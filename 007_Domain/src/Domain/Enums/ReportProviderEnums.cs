namespace Domain.Enums
{
    /// <summary>GlobalVars.provider: 1 the data-path (OleDb file) database, 2 a database server.</summary>
    public enum DBProviderSupported
    {
        OleDbFile = 1,
        SqlServer = 2,
    }

    /// <summary>Date mode of the sales/purchase (GST) reports (RepOptionsDTO.ReportDateMode): 1 month-wise, 2 quarter-wise.</summary>
    public enum ReportSalesPurDateType
    {
        Monthly = 1,
        Quarterly = 2,
    }
}
