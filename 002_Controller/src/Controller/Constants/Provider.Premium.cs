namespace Controller.Constants
{
    public static partial class Provider
    {
        /// <summary>
        /// The premium data provider, whose temp PDF names go without the company-code prefix
        /// (frmBulkUploadBusyDocs). No code in the tree names a third provider for it: it is the
        /// server-held data, SQL Server, where company data is not kept per company folder.
        /// </summary>
        public const int BUSY_PREMIUM = mssql;
    }
}
