/*
 * Process-wide values that DefaultHeadersProvider reads on each header build, so a change reaches
 * every later request from any ApiClient; an unset or empty value sends no header.
 */
namespace CrossCutting.API.DTOs.Headers
{
    public static class BusyHeaderStore
    {
        private static string _environment;
        private static string _companyCode;
        private static string _databaseDsn;

        public static string Environment { get => _environment; set => _environment = value; }
        public static string CompanyCode { get => _companyCode; set => _companyCode = value; }
        public static string DatabaseDsn { get => _databaseDsn; set => _databaseDsn = value; }
    }
}
