using System;
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CrossCutting.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Heimdall.Licensing
{
    /// <summary>
    /// HTTP client of the licence server. Each call posts a JSON object to {base}/{action}; reads
    /// go to the HeimdallRead host and writes to the Heimdall host, both taken from ApiConfig.
    /// The server answers {"success": bool, "message": text, "data": {...}}.
    /// </summary>
    public class LicenseApiClient
    {
        private const string DateFormat = "dd-MMM-yyyy";

        private static readonly HttpClient SharedHttp = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private readonly HttpClient _http;

        /// <summary>
        /// A null client uses one shared HttpClient.
        /// </summary>
        public LicenseApiClient(HttpClient http = null)
        {
            _http = http ?? SharedHttp;
        }

        public Task<ApiResponse> GetServerDateAsync()
            => postAsync(ApiServiceType.HeimdallRead, "getServerDate", new JObject());

        public async Task<KeyCheckResult> CheckKeyAsync(string activationKey, DateTime serverDate)
        {
            ApiResponse resp = await postAsync(ApiServiceType.HeimdallRead, "checkKey", new JObject
            {
                ["activationKey"] = activationKey,
                ["serverDate"] = formatDate(serverDate),
            }).ConfigureAwait(false);
            return new KeyCheckResult
            {
                Ok = resp.Success,
                IsNetworkError = resp.IsNetworkError,
                ErrorMessage = resp.ErrorMessage,
                IsReactivation = resp.Data?.Value<bool?>("isReactivation") ?? false,
                RegisteredMobile = resp.GetString("registeredMobile"),
                RegisteredEmail = resp.GetString("registeredEmail"),
            };
        }

        public Task<ApiResponse> PinLookupAsync(string pincode, DateTime serverDate)
            => postAsync(ApiServiceType.HeimdallRead, "pinLookup", new JObject
            {
                ["pincode"] = pincode,
                ["serverDate"] = formatDate(serverDate),
            });

        public Task<ApiResponse> SendOtpAsync(string mobile, string email, bool isForgotPassword)
            => postAsync(ApiServiceType.Heimdall, "sendOtp", new JObject
            {
                ["mobile"] = mobile ?? "",
                ["email"] = email ?? "",
                ["isForgotPassword"] = isForgotPassword,
            });

        public Task<ApiResponse> VerifyOtpAsync(string tokenId, string mobile_otp, string email_otp)
            => postAsync(ApiServiceType.Heimdall, "verifyOtp", new JObject
            {
                ["tokenId"] = tokenId,
                ["mobileOtp"] = mobile_otp ?? "",
                ["emailOtp"] = email_otp ?? "",
            });

        public Task<ApiResponse> GetRegisteredContactsAsync(string serialNo, DateTime serverDate)
            => postAsync(ApiServiceType.HeimdallRead, "getContacts", serialBody(serialNo, serverDate));

        public Task<ApiResponse> UpdateContactsAsync(string serialNo, string mobile, string email, DateTime serverDate)
        {
            JObject body = serialBody(serialNo, serverDate);
            body["mobile"] = mobile ?? "";
            body["email"] = email ?? "";
            return postAsync(ApiServiceType.Heimdall, "updateContacts", body);
        }

        public Task<ApiResponse> GetCompanyListAsync(string serialNo, DateTime serverDate)
            => postAsync(ApiServiceType.HeimdallRead, "getCompanies", serialBody(serialNo, serverDate));

        public Task<ApiResponse> UpdateCompanyListAsync(string serialNo, JArray companies, DateTime serverDate)
        {
            JObject body = serialBody(serialNo, serverDate);
            body["companies"] = companies ?? new JArray();
            return postAsync(ApiServiceType.Heimdall, "updateCompanies", body);
        }

        public Task<ApiResponse> GetUserListAsync(string serialNo, DateTime serverDate)
            => postAsync(ApiServiceType.HeimdallRead, "getUserSlots", serialBody(serialNo, serverDate));

        public Task<ApiResponse> UpdateUserListAsync(string serialNo, JArray userSlots, DateTime serverDate)
        {
            JObject body = serialBody(serialNo, serverDate);
            body["userSlots"] = userSlots ?? new JArray();
            return postAsync(ApiServiceType.Heimdall, "updateUserSlots", body);
        }

        public Task<ApiResponse> GetAvailableFeaturesAsync(string serialNo, string[] features, DateTime serverDate)
        {
            JObject body = serialBody(serialNo, serverDate);
            body["features"] = new JArray(features ?? new string[0]);
            return postAsync(ApiServiceType.HeimdallRead, "getAvailableFeatures", body);
        }

        /// <summary>
        /// A network failure throws (HttpRequestException or TaskCanceledException); the caller
        /// reports it as a connection problem.
        /// </summary>
        public async Task<PartnerValidationResult> ValidatePartnerAsync(string partnerCode, CancellationToken cancellationToken = default)
        {
            ApiResponse resp = await postAsync(ApiServiceType.HeimdallRead, "validatePartner",
                new JObject { ["partnerCode"] = partnerCode }, cancellationToken, throwOnNetworkError: true).ConfigureAwait(false);
            return new PartnerValidationResult
            {
                Valid = resp.Success,
                ErrorMessage = resp.ErrorMessage,
                Role = resp.GetString("role"),
            };
        }

        /// <summary>
        /// Activation and reactivation of a key on this machine; data carries the licence.
        /// </summary>
        public Task<ApiResponse> ActivateAsync(JObject request, bool reactivation)
            => postAsync(ApiServiceType.Heimdall, reactivation ? "reactivate" : "activate", request);

        /// <summary>
        /// validateUserIdentity: checks this machine's user against the licence's slots; data
        /// has the fields of SubuserValidationResult.
        /// </summary>
        public Task<ApiResponse> ValidateUserIdentityAsync(string serialNo, JObject identity, DateTime serverDate)
        {
            JObject body = serialBody(serialNo, serverDate);
            body["identity"] = identity;
            return postAsync(ApiServiceType.Heimdall, "validateUserIdentity", body);
        }

        private static JObject serialBody(string serialNo, DateTime serverDate)
        {
            return new JObject
            {
                ["serialNo"] = serialNo ?? "",
                ["serverDate"] = formatDate(serverDate),
            };
        }

        private static string formatDate(DateTime date)
        {
            return date == default(DateTime) ? "" : date.ToString(DateFormat, CultureInfo.InvariantCulture);
        }

        private async Task<ApiResponse> postAsync(ApiServiceType host, string action, JObject body,
            CancellationToken cancellationToken = default, bool throwOnNetworkError = false)
        {
            string url = ApiConfig.getUrl(host).TrimEnd('/') + "/" + action;
            string text;
            int status;
            try
            {
                using (var content = new StringContent(body.ToString(Formatting.None), Encoding.UTF8, "application/json"))
                using (HttpResponseMessage http = await _http.PostAsync(url, content, cancellationToken).ConfigureAwait(false))
                {
                    status = (int)http.StatusCode;
                    text = await http.Content.ReadAsStringAsync().ConfigureAwait(false);
                }
            }
            catch (Exception e) when (!throwOnNetworkError && (e is HttpRequestException || e is TaskCanceledException))
            {
                return new ApiResponse { IsNetworkError = true, ErrorMessage = null };
            }

            JObject envelope;
            try
            {
                envelope = JObject.Parse(text);
            }
            catch (JsonException)
            {
                return new ApiResponse { ErrorMessage = "The licence server sent an unreadable answer (HTTP " + status + ")." };
            }
            bool success = envelope.Value<bool?>("success") ?? false;
            string message = envelope.Value<string>("message");
            return new ApiResponse
            {
                Success = success && status >= 200 && status < 300,
                ErrorMessage = string.IsNullOrWhiteSpace(message) ? null : message,
                Data = envelope["data"] as JObject,
            };
        }
    }
}
