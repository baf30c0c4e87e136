using System;
using System.Collections.Generic;
using Controller.Authorization.AuthServices;
using Controller.Interfaces;
using Controller.Registry;
using Newtonsoft.Json;

namespace Controller.Services
{
    /// <summary>
    /// The login cache kept in the company database's cache table (ICompanyRepository's cache rows):
    /// company configuration, company settings (+ the values kept beside them) and each user's
    /// context, per company and financial year. The row's type is COMPANY_CONFIG, COMP_SETTINGS or
    /// USER_CONTEXT, its flag the financial year.
    /// </summary>
    public static class CacheServices
    {
        public const string TYPE_COMPANY_CONFIG = "COMPANY_CONFIG";
        public const string TYPE_COMP_SETTINGS = "COMP_SETTINGS";
        public const string TYPE_USER_CONTEXT = "USER_CONTEXT";

        private static ICompanyRepository Repo => ServiceRegistry.Resolve<ICompanyRepository>();

        private static string key(string type, string compCode, int finYear, string userName = null)
            => type + "|" + compCode + "|" + finYear + (userName == null ? "" : "|" + userName.ToUpperInvariant());

        private static void save(string type, string compCode, int finYear, string value, string userName = null)
            => Repo.upsertCache(key(type, compCode, finYear, userName), value, type, finYear,
                   int.Parse(DateTime.Today.ToString("yyyyMMdd")), finYear.ToString());

        private static bool tryLoad(string type, string compCode, int finYear, out string value, string userName = null)
        {
            value = Repo.getCacheValue(key(type, compCode, finYear, userName));
            return !string.IsNullOrEmpty(value);
        }

        public static bool tryLoadCompanyConfigCache(string compCode, int finYear, out string companyConfigXml)
            => tryLoad(TYPE_COMPANY_CONFIG, compCode, finYear, out companyConfigXml);

        public static void saveCompanyConfigCache(string compCode, int finYear, string companyConfigXml)
            => save(TYPE_COMPANY_CONFIG, compCode, finYear, companyConfigXml);

        /// <summary>
        /// The cached settings XML and the values kept beside it; false when nothing is cached or the
        /// cached row does not read back.
        /// </summary>
        public static bool tryLoadCompSettingsCache(string compCode, int finYear, out string compSettingsXml, out Dictionary<string, object> configOverlay)
        {
            compSettingsXml = null;
            configOverlay = null;
            if (!tryLoad(TYPE_COMP_SETTINGS, compCode, finYear, out string json)) return false;
            try
            {
                var entry = JsonConvert.DeserializeObject<CompSettingsCacheEntry>(json);
                if (entry == null || string.IsNullOrEmpty(entry.Xml)) return false;
                compSettingsXml = entry.Xml;
                configOverlay = entry.Overlay;
                return true;
            }
            catch (JsonException)
            {
                return false;
            }
        }

        public static void saveCompSettingsCache(string compCode, int finYear, string compSettingsXml, Dictionary<string, object> configOverlay)
            => save(TYPE_COMP_SETTINGS, compCode, finYear,
                   JsonConvert.SerializeObject(new CompSettingsCacheEntry { Xml = compSettingsXml, Overlay = configOverlay }));

        /// <summary>
        /// The user's cached context records; false when none is cached or it does not read back.
        /// </summary>
        public static bool tryLoadUserContextCache(string compCode, int finYear, string userName, out UserContextEntities userContext)
        {
            userContext = null;
            if (!tryLoad(TYPE_USER_CONTEXT, compCode, finYear, out string json, userName ?? "")) return false;
            try
            {
                userContext = JsonConvert.DeserializeObject<UserContextEntities>(json);
                return userContext?.UserProfile != null;
            }
            catch (JsonException)
            {
                return false;
            }
        }

        public static void saveUserContextCache(string compCode, int finYear, string userName, UserContextEntities userContext)
            => save(TYPE_USER_CONTEXT, compCode, finYear, JsonConvert.SerializeObject(userContext), userName ?? "");

        internal sealed class CompSettingsCacheEntry
        {
            public string Xml { get; set; }
            public Dictionary<string, object> Overlay { get; set; }
        }
    }
}
