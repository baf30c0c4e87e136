// Carries the CompInfo licence record (table HeimdallLicenseCache, kept by Heimdall's CompInfoLicenseStore) over to the
// new storage when the data management screen switches the data folder or the provider (Access file database / SQL
// Server), so the licence already confirmed by the server is found again at the new place.
using System;
using System.Collections.Generic;
using System.Data.Common;
using Controller.Helpers;
using Heimdall.DBContext;
using Heimdall.Licensing;
using Newtonsoft.Json;

namespace Presentation.Services
{
    public static class CompInfoDataPathMigrator
    {
        /// <summary>
        /// Copies every licence record of the old CompInfo storage (sourceBackend / sourceConnStr; an Access store
        /// with no data folder is the one in the program folder baseDir) into the new one (targetBackend /
        /// targetConnStr). Nothing happens when both are the same; the old copy stays. A storage that cannot be
        /// opened is logged and skipped: the connection change itself is already saved.
        /// </summary>
        public static void HandleConfigChange(string baseDir, CompInfoBackend sourceBackend, string sourceConnStr, string oldDataPath,
            CompInfoBackend targetBackend, string targetConnStr)
        {
            if (sourceBackend == CompInfoBackend.Access && string.IsNullOrWhiteSpace(oldDataPath))
                sourceConnStr = CompInfoConnectionResolver.BuildJetConnectionStringFor(baseDir ?? string.Empty);
            if (sourceBackend == targetBackend && string.Equals(sourceConnStr, targetConnStr, StringComparison.OrdinalIgnoreCase))
                return;

            var records = new List<LicenseCacheDTO>();
            try
            {
                using (DbConnection connection = CompInfoDb.Open(sourceBackend, sourceConnStr))
                using (DbCommand command = CompInfoDb.Command(connection, sourceBackend, "SELECT CacheJson FROM HeimdallLicenseCache"))
                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        if (reader.IsDBNull(0)) continue;
                        LicenseCacheDTO cache = JsonConvert.DeserializeObject<LicenseCacheDTO>(reader.GetString(0));
                        if (cache != null && !string.IsNullOrEmpty(cache.SerialNo)) records.Add(cache);
                    }
                }
            }
            catch (Exception ex)
            {
                // No old store (or no licence table in it yet): nothing to carry over.
                CommonFnc.logErrorToFile("CompInfoDataPathMigrator.HandleConfigChange", "reading the old CompInfo store failed", ex, "", "", 0);
                return;
            }
            if (records.Count == 0) return;

            try
            {
                var target = new CompInfoLicenseStore(targetBackend, targetConnStr);
                foreach (LicenseCacheDTO cache in records)
                    target.Save(cache);
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("CompInfoDataPathMigrator.HandleConfigChange", "writing the new CompInfo store failed", ex, "", "", 0);
            }
        }
    }
}
