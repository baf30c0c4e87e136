using System;
using System.Data.Common;
using Heimdall.DBContext;
using Newtonsoft.Json;

namespace Heimdall.Licensing
{
    /// <summary>
    /// Keeps the licence cache (what the server last confirmed) in the CompInfo database, one row
    /// per serial number in table HeimdallLicenseCache, created on first save.
    /// </summary>
    public class CompInfoLicenseStore
    {
        private readonly CompInfoBackend _backend;
        private readonly string _connectionString;

        public CompInfoLicenseStore(CompInfoBackend backend, string connectionString)
        {
            _backend = backend;
            _connectionString = connectionString;
        }

        /// <summary>
        /// The cached licence of this serial number, or null when none was saved.
        /// </summary>
        public LicenseCacheDTO Load(string serialNo)
        {
            using (DbConnection connection = CompInfoDb.Open(_backend, _connectionString))
            {
                object json;
                try
                {
                    using (DbCommand command = CompInfoDb.Command(connection, _backend,
                        "SELECT CacheJson FROM HeimdallLicenseCache WHERE SerialNo = ?", serialNo))
                        json = command.ExecuteScalar();
                }
                catch (DbException)
                {
                    // The table is created by the first save.
                    return null;
                }
                if (json == null || json is DBNull)
                    return null;
                return JsonConvert.DeserializeObject<LicenseCacheDTO>((string)json);
            }
        }

        public void Save(LicenseCacheDTO cache)
        {
            string json = JsonConvert.SerializeObject(cache);
            // Whole seconds: Access rejects date parameters that carry fractions of a second.
            DateTime now = DateTime.Now;
            now = now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond));
            using (DbConnection connection = CompInfoDb.Open(_backend, _connectionString))
            {
                int updated;
                try
                {
                    using (DbCommand command = CompInfoDb.Command(connection, _backend,
                        "UPDATE HeimdallLicenseCache SET CacheJson = ?, UpdatedOn = ? WHERE SerialNo = ?", json, now, cache.SerialNo))
                        updated = command.ExecuteNonQuery();
                }
                catch (DbException)
                {
                    string textType = _backend == CompInfoBackend.SqlServer ? "NVARCHAR(MAX)" : "MEMO";
                    using (DbCommand create = CompInfoDb.Command(connection, _backend,
                        "CREATE TABLE HeimdallLicenseCache (SerialNo VARCHAR(50), CacheJson " + textType + ", UpdatedOn DATETIME)"))
                        create.ExecuteNonQuery();
                    updated = 0;
                }
                if (updated == 0)
                {
                    using (DbCommand insert = CompInfoDb.Command(connection, _backend,
                        "INSERT INTO HeimdallLicenseCache (SerialNo, CacheJson, UpdatedOn) VALUES (?, ?, ?)", cache.SerialNo, json, now))
                        insert.ExecuteNonQuery();
                }
            }
        }
    }
}
