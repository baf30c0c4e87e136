using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Heimdall.Licensing
{
    /// <summary>
    /// Whether a company may be created or opened under the licence, with the reason when not.
    /// </summary>
    public class CompanyClaimResult
    {
        public bool Allowed { get; set; }
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// Registers companies against the licence on this machine (its serial number comes from the
    /// licence file in the program folder) and mirrors the server's lists into the CompInfo cache.
    /// </summary>
    public class CompanyClaimService
    {
        private readonly string _appPath;
        private readonly LicenseApiClient _api;
        private readonly CompInfoLicenseStore _store;

        public CompanyClaimService(string appPath, LicenseApiClient api, CompInfoBackend backend, string connectionString)
        {
            _appPath = appPath;
            _api = api ?? new LicenseApiClient();
            _store = new CompInfoLicenseStore(backend, connectionString);
        }

        /// <summary>
        /// Asks the server whether one more company fits the licence; when the server cannot be
        /// reached, the cached list and limit decide.
        /// </summary>
        public async Task<CompanyClaimResult> CheckCapacityFreshAsync(string serialNo)
        {
            var (list, error, networkError) = await fetchCompaniesAsync(serialNo);
            int count;
            int limit;
            if (networkError)
            {
                LicenseCacheDTO cache = _store.Load(serialNo);
                if (cache == null || cache.CompanyLimit == null)
                    return refused("Could not reach the licence server to check the company limit.");
                count = cache.Companies?.Length ?? 0;
                limit = cache.CompanyLimit.Value;
            }
            else if (list == null)
                return refused(error);
            else
            {
                count = (list["companies"] as JArray)?.Count ?? 0;
                limit = list.Value<int?>("maxCompanies") ?? 0;
            }
            return count < limit
                ? new CompanyClaimResult { Allowed = true }
                : refused("You have reached the limit of " + limit + " companies on your licence.");
        }

        /// <summary>
        /// A company already on the cached list is allowed at once; otherwise it is added to the
        /// server's list if the limit allows, and the returned list is mirrored into the cache.
        /// </summary>
        public async Task<CompanyClaimResult> EnsureCompanyRegisteredAsync(string companyGuid, string companyName, string gstin)
        {
            string serialNo = LicenseFile.Read(_appPath, new MachineIdentifierService().GetMachineIDNew())?.SerialNo;
            if (serialNo == null)
                return refused("No valid licence file was found on this machine.");

            LicenseCacheDTO cache = _store.Load(serialNo);
            if (cache?.Companies != null && cache.Companies.Any(c => string.Equals(c.CompanyId, companyGuid, StringComparison.OrdinalIgnoreCase)))
                return new CompanyClaimResult { Allowed = true };

            var (list, error, networkError) = await fetchCompaniesAsync(serialNo);
            if (networkError)
                return refused("Could not reach the licence server to register this company.");
            if (list == null)
                return refused(error);

            JArray companies = list["companies"] as JArray ?? new JArray();
            if (companies.OfType<JObject>().Any(c => string.Equals(c.Value<string>("companyId"), companyGuid, StringComparison.OrdinalIgnoreCase)))
            {
                mirror(serialNo, companies, list.Value<int?>("maxCompanies"));
                return new CompanyClaimResult { Allowed = true };
            }
            int limit = list.Value<int?>("maxCompanies") ?? 0;
            if (companies.Count >= limit)
                return refused("You have reached the limit of " + limit + " companies on your licence.");

            var updated = new JArray(companies);
            updated.Add(new JObject { ["companyId"] = companyGuid, ["name"] = companyName ?? "", ["gstin"] = gstin ?? "" });
            ApiResponse resp = await _api.UpdateCompanyListAsync(serialNo, updated, _serverDate);
            if (resp.IsNetworkError)
                return refused("Could not reach the licence server to register this company.");
            if (!resp.Success)
                return refused(resp.ErrorMessage ?? "The licence server refused to register this company.");
            mirror(serialNo, resp.Data?["companies"] as JArray ?? updated, limit);
            return new CompanyClaimResult { Allowed = true };
        }

        public void MirrorCompaniesToCache(JArray companies)
        {
            string serialNo = LicenseFile.Read(_appPath, new MachineIdentifierService().GetMachineIDNew())?.SerialNo;
            if (serialNo != null)
                mirror(serialNo, companies, null);
        }

        public void MirrorUserSlotsToCache(JArray userSlots)
        {
            string serialNo = LicenseFile.Read(_appPath, new MachineIdentifierService().GetMachineIDNew())?.SerialNo;
            if (serialNo == null)
                return;
            LicenseCacheDTO cache = _store.Load(serialNo) ?? new LicenseCacheDTO { SerialNo = serialNo };
            cache.UsersInfo = (userSlots ?? new JArray()).OfType<JObject>().Select((slot, i) => new UserSlotIdentity
            {
                Type = slot.Value<string>("type"),
                UserName = slot.Value<string>("windowsUser"),
                MacId = slot.Value<string>("machineId"),
                SlotIndex = i,
            }).ToArray();
            _store.Save(cache);
        }

        private DateTime _serverDate;

        private async Task<(JObject list, string error, bool networkError)> fetchCompaniesAsync(string serialNo)
        {
            ApiResponse date = await _api.GetServerDateAsync();
            if (date.IsNetworkError)
                return (null, null, true);
            if (!date.Success || !DateTime.TryParseExact(date.GetString("date"), "dd-MMM-yyyy",
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out _serverDate))
                return (null, date.ErrorMessage ?? "Could not read the licence server's date.", false);
            ApiResponse resp = await _api.GetCompanyListAsync(serialNo, _serverDate);
            if (resp.IsNetworkError)
                return (null, null, true);
            if (!resp.Success)
                return (null, resp.ErrorMessage ?? "The licence server refused the company list.", false);
            return (resp.Data ?? new JObject(), null, false);
        }

        private void mirror(string serialNo, JArray companies, int? limit)
        {
            LicenseCacheDTO cache = _store.Load(serialNo) ?? new LicenseCacheDTO { SerialNo = serialNo };
            cache.Companies = (companies ?? new JArray()).OfType<JObject>().Select(c => new CompanyEntry
            {
                CompanyId = c.Value<string>("companyId"),
                Name = c.Value<string>("name"),
                Gstin = c.Value<string>("gstin"),
            }).ToArray();
            if (limit != null)
                cache.CompanyLimit = limit;
            _store.Save(cache);
        }

        private static CompanyClaimResult refused(string message)
        {
            return new CompanyClaimResult { Allowed = false, ErrorMessage = message };
        }
    }
}
