using System.Collections.Generic;

namespace CrossCutting.Configuration
{
    public static class ApiConfig
    {
        /// <summary>
        /// This maps each ApiServiceType to its base URL for the selected environment.
        /// </summary>
        private static readonly Dictionary<ApiServiceType, string> _serviceUrls;
        private static readonly string _environment;
        private static bool _initialized;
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
        Download
    }
    public enum ServiceEnv
    {
        QA,
        Prod
    }
    public static class UrlConstants
    {
        public const string GWS_QA = "https://gws.qa-services.example/GWSServices.ashx?";
        public const string GWS_PROD = "https://gws.services.example/GWSServices.ashx?";
        public const string BWS_QA = "https://bws.qa-services.example/BWSServices.ashx?";
        public const string BWS_PROD = "https://bws.services.example/BWSServices.ashx?";
        public const string BDEP_QA = "https://bdep.qa-services.example/BDEPServices.ashx?";
        /// <summary>
        /// Unlike the other service URLs, this production URL has no trailing "?", so query strings
        /// must not be joined to it the same way.
        /// </summary>
        public const string BDEP_PROD = "https://bdep.services.example/BDEPServices.ashx";
        public const string UWS_QA = "https://uws.qa-services.example/UMSServices.ashx?";
        public const string UWS_PROD = "https://uws.services.example/UMSServices.ashx?";
        public const string CSLOGIN_QA = "https://cslogin.qa-services.example/CSLoginServices.ashx?";
        /// <summary>
        /// The double slash is part of this constant as written.
        /// </summary>
        public const string CSLOGIN_PROD = "https://cslogin.services.example//CSLoginServices.ashx?";
        public const string UTIL = "https://util.services.example/";
        /// <summary>
        /// The read and write subscription calls use different hosts, HEIMDALL and HEIMDALL_READ.
        /// </summary>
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
