namespace CrossCutting.API.DTOs.Headers
{
    public static class BusyHeaderStore
    {
        /// <summary>
        /// These values are static and shared by every request in the process.
        /// </summary>
        private static string _environment;
        private static string _companyCode;
        private static string _databaseDsn;
    }
}
