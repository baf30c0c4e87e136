namespace Controller.Interfaces
{
    /// <summary>
    /// Provides connection strings for company databases.
    /// </summary>
    public interface IConnectionInfoProvider
    {
        /// <summary>
        /// Tells whether the data source is Access.
        /// </summary>
        bool IsAccess { get; }
        /// <summary>
        /// Connection strings for the current and previous financial years.
        /// </summary>
        string GetCurrentFyConnectionString();
        string GetPreviousFyConnectionString();
    }
}
