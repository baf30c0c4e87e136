/*
 * Maps each ApiServiceType to its endpoint URL for the QA or Prod environment, chosen once from
 * the ApiEnvironment app setting. getUrl fills the map on first use through initialize, which can
 * also be called again to rebuild it. An ApiBaseUrl app setting or API_BASE_URL variable then
 * moves every service to one host while keeping each path. UrlConstants holds the URLs and some
 * relative file paths.
 */
using System;
using System.Collections.Generic;
using System.Configuration;

namespace CrossCutting.Configuration
{
    public static class ApiConfig
    {
        private static readonly Dictionary<ApiServiceType, string> _serviceUrls = new Dictionary<ApiServiceType, string>();
        /// <summary>
        /// Read once, when the class is first used. Any value other than QA (case ignored) selects
        /// the Prod URLs, and a missing setting defaults to Prod.
        /// </summary>
        private static readonly string _environment = ConfigurationManager.AppSettings["ApiEnvironment"] ?? nameof(ServiceEnv.Prod);
        /// <summary>
        /// Set only after the map is complete, so getUrl's check skips initialize once it has run.
        /// </summary>
        private static bool _initialized;

        /// <summary>
        /// Fills the URL map for the selected environment. The setting "ApiBaseUrl" (app setting, or the
        /// environment variable API_BASE_URL) points every service at another host, keeping each service's path.
        /// </summary>
        public static void initialize()
        {
            lock (_serviceUrls)
            {
                bool qa = string.Equals(_environment, nameof(ServiceEnv.QA), StringComparison.OrdinalIgnoreCase);
                // Clearing first makes a repeated call rebuild the map from scratch rather than
                // keep hosts from an earlier override.
                _serviceUrls.Clear();
                _serviceUrls[ApiServiceType.GWS] = qa ? UrlConstants.GWS_QA : UrlConstants.GWS_PROD;
                _serviceUrls[ApiServiceType.GWSManual] = qa ? UrlConstants.GWS_QA : UrlConstants.GWS_PROD;
                _serviceUrls[ApiServiceType.BWS] = qa ? UrlConstants.BWS_QA : UrlConstants.BWS_PROD;
                _serviceUrls[ApiServiceType.BDEP] = qa ? UrlConstants.BDEP_QA : UrlConstants.BDEP_PROD;
                _serviceUrls[ApiServiceType.UWS] = qa ? UrlConstants.UWS_QA : UrlConstants.UWS_PROD;
                _serviceUrls[ApiServiceType.CSLogin] = qa ? UrlConstants.CSLOGIN_QA : UrlConstants.CSLOGIN_PROD;
                _serviceUrls[ApiServiceType.RWS] = qa ? UrlConstants.RWS_QA : UrlConstants.RWS_PROD;
                // These services use one URL in both environments, and several pairs share a URL:
                // GWS and GWSManual, Util and ExportExcel, Download and Files.
                _serviceUrls[ApiServiceType.Util] = UrlConstants.UTIL;
                _serviceUrls[ApiServiceType.ExportExcel] = UrlConstants.UTIL;
                _serviceUrls[ApiServiceType.Heimdall] = UrlConstants.HEIMDALL;
                _serviceUrls[ApiServiceType.HeimdallRead] = UrlConstants.HEIMDALL_READ;
                _serviceUrls[ApiServiceType.Download] = UrlConstants.DOWNLOAD;
                _serviceUrls[ApiServiceType.Files] = UrlConstants.DOWNLOAD;

                // The app setting wins; the environment variable is read only when the setting is
                // absent.
                string baseUrl = ConfigurationManager.AppSettings["ApiBaseUrl"] ?? Environment.GetEnvironmentVariable("API_BASE_URL");
                if (!string.IsNullOrWhiteSpace(baseUrl))
                {
                    // new Uri throws UriFormatException for a relative or malformed value, and
                    // initialize then fails before _initialized is set.
                    var host = new Uri(baseUrl);
                    foreach (var key in new List<ApiServiceType>(_serviceUrls.Keys))
                    {
                        var url = new Uri(_serviceUrls[key]);
                        _serviceUrls[key] = host.GetLeftPart(UriPartial.Authority) + _serviceUrls[key].Substring(url.GetLeftPart(UriPartial.Authority).Length);
                    }
                }
                _initialized = true;
            }
        }

        public static string getUrl(ApiServiceType serviceType)
        {
            if (!_initialized) initialize();
            // Every ApiServiceType member has an entry, so only an integer cast outside the enum
            // throws KeyNotFoundException here.
            return _serviceUrls[serviceType];
        }
    }
    public enum ApiServiceType
    {
        GWS,
        GWSManual,
        BWS, 
        BDEP, 
        UWS, 
        CSLogin, 
        Util, 
        Heimdall, 
        HeimdallRead, 
        Download,
        Files,
        ExportExcel,
        RWS
    }
    public enum ServiceEnv
    {
        QA,
        Prod
    }
    /// <summary>
    /// Full endpoint URLs per service and environment, followed by relative paths that carry no
    /// host.
    /// </summary>
    public static class UrlConstants
    {
        public const string GWS_QA = "https://gws.qa-services.example/GWSServices.ashx?";
        public const string GWS_PROD = "https://gws.services.example/GWSServices.ashx?";
        public const string BWS_QA = "https://bws.qa-services.example/BWSServices.ashx?";
        public const string BWS_PROD = "https://bws.services.example/BWSServices.ashx?";
        public const string BDEP_QA = "https://bdep.qa-services.example/BDEPServices.ashx?";
        public const string BDEP_PROD = "https://bdep.services.example/BDEPServices.ashx";
        public const string UWS_QA = "https://uws.qa-services.example/UMSServices.ashx?";
        public const string UWS_PROD = "https://uws.services.example/UMSServices.ashx?";
        public const string CSLOGIN_QA = "https://cslogin.qa-services.example/CSLoginServices.ashx?";
        public const string CSLOGIN_PROD = "https://cslogin.services.example//CSLoginServices.ashx?";
        public const string RWS_QA = "https://rws.qa-services.example/RWSServices.ashx?";
        public const string RWS_PROD = "https://rws.services.example/RWSServices.ashx?";
        public const string UTIL = "https://util.services.example/";
        public const string HEIMDALL = "https://bifrostw.services.example/subscription/magic";
        public const string HEIMDALL_READ = "https://bifrost.services.example/subscription/magic";
        public const string DOWNLOAD = "https://download.services.example/";
        public const string UTIL_GETMYIP_PATH = "GetMyIP.aspx";
        public const string SAMPLE_ITEM_MASTER = "DownExcelFile/Sample_ItemMaster.xlsx";
        public const string SAMPLE_ACC_MASTER = "DownExcelFile/Sample_AccMaster.xlsx";
        public const string SAMPLE_SALE_VCH = "DownExcelFile/Sample_SaleVch.xlsx";
        public const string SAMPLE_VCH_DIR = "downexcelfile/";
    }
}
