using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Heimdall.Licensing
{
    /// <summary>
    /// Activates a key on this machine and revalidates the licence with the server. Only a
    /// server answer that confirms the licence writes the licence file and the cache; every other
    /// outcome leaves the licence out of force.
    /// </summary>
    public class LicenseValidationService
    {
        private const string DateFormat = "dd-MMM-yyyy";

        private readonly LicenseContext _context;
        private readonly LicenseApiClient _api;
        private readonly string _appPath;
        private readonly CompInfoLicenseStore _store;
        private readonly MachineIdentifierService _machine = new MachineIdentifierService();

        public LicenseValidationService(LicenseContext context, LicenseApiClient api, string appPath, CompInfoLicenseStore store)
        {
            _context = context ?? new LicenseContext();
            _api = api ?? new LicenseApiClient();
            _appPath = appPath;
            _store = store;
        }

        public Task<ActivationResult> ActivateAsync(string activationKey, string email, string mobile, string gstin,
            string companyName, string address, string gstCode, string state, string city, string country,
            string dealerCode, DateTime serverDate)
        {
            JObject request = new JObject
            {
                ["activationKey"] = activationKey ?? "",
                ["email"] = email ?? "",
                ["mobile"] = mobile ?? "",
                ["gstin"] = gstin ?? "",
                ["companyName"] = companyName ?? "",
                ["address"] = address ?? "",
                ["pincode"] = gstCode ?? "",
                ["state"] = state ?? "",
                ["city"] = city ?? "",
                ["country"] = country ?? "",
                ["dealerCode"] = dealerCode ?? "",
            };
            return activateAsync(request, serverDate, reactivation: false);
        }

        public Task<ActivationResult> ReactivateAsync(string activationKey, string email, string mobile, DateTime serverDate)
        {
            JObject request = new JObject
            {
                ["activationKey"] = activationKey ?? "",
                ["email"] = email ?? "",
                ["mobile"] = mobile ?? "",
            };
            return activateAsync(request, serverDate, reactivation: true);
        }

        /// <summary>
        /// Rechecks the licence named by this machine's licence file with the server and, when
        /// confirmed, refreshes the context's cache.
        /// </summary>
        public async Task<ManualRevalidateResult> ManualRevalidateAsync()
        {
            string machineId = _machine.GetMachineIDNew();
            LicenseFile.Content file = LicenseFile.Read(_appPath, machineId);
            if (file == null)
            {
                _context.StateReason = "No valid licence file was found on this machine.";
                return ManualRevalidateResult.InvalidLicenseFile;
            }
            return await revalidateAsync(file.SerialNo, machineId, writeFile: false);
        }

        /// <summary>
        /// Fetches the licence of serialNo onto this machine (its licence file lost, or the licence moved
        /// here): only when the server confirms the licence for this machine's user, as ManualRevalidateAsync
        /// requires, are the licence file written and the cache refreshed.
        /// </summary>
        public async Task<ManualRevalidateResult> RetrieveLicenseFileAsync(string serialNo)
        {
            if (string.IsNullOrWhiteSpace(serialNo))
            {
                _context.StateReason = "No serial number was given.";
                return ManualRevalidateResult.InvalidLicenseFile;
            }
            return await revalidateAsync(serialNo.Trim(), _machine.GetMachineIDNew(), writeFile: true);
        }

        private async Task<ManualRevalidateResult> revalidateAsync(string serialNo, string machineId, bool writeFile)
        {
            ApiResponse date = await _api.GetServerDateAsync();
            if (date.IsNetworkError)
                return ManualRevalidateResult.NetworkError;
            if (!date.Success || !DateTime.TryParseExact(date.GetString("date"), DateFormat,
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime serverDate))
            {
                _context.StateReason = date.ErrorMessage ?? "The licence server did not give its date.";
                return ManualRevalidateResult.ServerRefused;
            }

            ApiResponse resp = await _api.ValidateUserIdentityAsync(serialNo, identity(machineId), serverDate);
            if (resp.IsNetworkError)
                return ManualRevalidateResult.NetworkError;
            SubuserValidationResult validation = resp.Data?.ToObject<SubuserValidationResult>();
            if (!resp.Success || validation == null || !validation.Ok || validation.SlotLimitExceeded)
            {
                _context.StateReason = validation?.Reason ?? resp.ErrorMessage ?? "The licence server refused this licence.";
                return ManualRevalidateResult.ServerRefused;
            }

            DateTime validUpto = parseDate(validation.ValidateUntil);
            if (validUpto < serverDate)
            {
                _context.StateReason = "The licence expired on " + validUpto.ToString(DateFormat, CultureInfo.InvariantCulture) + ".";
                return ManualRevalidateResult.ServerRefused;
            }

            var cache = new LicenseCacheDTO
            {
                SerialNo = serialNo,
                ValidUpto = validUpto,
                MachineId = machineId,
                LastValidatedOn = serverDate,
                CompanyLimit = resp.Data.Value<int?>("maxCompanies"),
                Features = validation.Features ?? Array.Empty<FeatureEntryDTO>(),
                Companies = validation.Companys ?? Array.Empty<CompanyEntry>(),
                UsersInfo = validation.UsersInfo ?? Array.Empty<UserSlotIdentity>(),
            };
            if (writeFile)
                LicenseFile.Write(_appPath, new LicenseFile.Content { SerialNo = serialNo, MachineId = machineId });
            _store.Save(cache);
            publish(cache);
            return ManualRevalidateResult.Success;
        }

        private async Task<ActivationResult> activateAsync(JObject request, DateTime serverDate, bool reactivation)
        {
            string machineId = _machine.GetMachineIDNew();
            JObject who = identity(machineId);
            request["serverDate"] = serverDate.ToString(DateFormat, CultureInfo.InvariantCulture);
            request["identity"] = who;

            ApiResponse resp = await _api.ActivateAsync(request, reactivation);
            if (resp.IsNetworkError)
                return new ActivationResult { ErrorMessage = "Could not reach the licence server. Please check your internet connection." };
            string serialNo = resp.GetString("serialNo");
            if (!resp.Success || string.IsNullOrWhiteSpace(serialNo))
                return new ActivationResult { ErrorMessage = resp.ErrorMessage ?? "The licence server refused the activation." };

            // A licence that does not allow Remote Desktop is not activated from an RDP session.
            if (who.Value<string>("type") == UserSlotIdentity.TypeRdp && !(resp.Data.Value<bool?>("rdpAllowed") ?? false))
                return new ActivationResult
                {
                    Success = true,
                    BlockedByRdpPolicy = true,
                    ErrorMessage = "This licence does not allow use over Remote Desktop. The program will close.",
                };

            var cache = new LicenseCacheDTO
            {
                SerialNo = serialNo,
                ValidUpto = parseDate(resp.GetString("validUpto")),
                MachineId = machineId,
                LastValidatedOn = serverDate,
                CompanyLimit = resp.Data.Value<int?>("maxCompanies"),
                Features = resp.Data["features"]?.ToObject<FeatureEntryDTO[]>() ?? Array.Empty<FeatureEntryDTO>(),
                Companies = resp.Data["companies"]?.ToObject<CompanyEntry[]>() ?? Array.Empty<CompanyEntry>(),
                UsersInfo = resp.Data["usersInfo"]?.ToObject<UserSlotIdentity[]>() ?? Array.Empty<UserSlotIdentity>(),
            };
            LicenseFile.Write(_appPath, new LicenseFile.Content { SerialNo = serialNo, MachineId = machineId });
            _store.Save(cache);
            publish(cache);
            return new ActivationResult { Success = true };
        }

        private void publish(LicenseCacheDTO cache)
        {
            _context.SerialNo = cache.SerialNo;
            _context.Cache = cache;
            _context.StateReason = null;
        }

        /// <summary>
        /// This machine and user as the server's user slots describe them.
        /// </summary>
        private JObject identity(string machineId)
        {
            return new JObject
            {
                ["type"] = WtsSessionService.IsCurrentSessionRemote() ? UserSlotIdentity.TypeRdp : UserSlotIdentity.TypeNormal,
                ["windowsUser"] = Environment.UserName,
                ["computerName"] = Environment.MachineName,
                ["hddSerial"] = _machine.GetHDSerialNoNew(),
                ["machineId"] = machineId,
                ["ipInfo"] = _machine.GetIPInfoForSoftlock(),
            };
        }

        private static DateTime parseDate(string text)
        {
            if (DateTime.TryParseExact(text, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
                return date;
            return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? date : DateTime.MinValue;
        }
    }
}
