using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Controller.Constants;
using Controller.Services;
using CrossCutting.API.Http.Classes;
using CrossCutting.Configuration;
using Newtonsoft.Json.Linq;

namespace Controller.OCR
{
    /// <summary>
    /// The client of the AI scan service, reached under the utility host ApiConfig gives
    /// (ApiServiceType.Util): a sign-in token shared by all instances (asked again once when the
    /// service refuses it), the upload of the document (its reply carries the document id), the read
    /// with busy retries, and the check of the read data through BWS (SC_OCR_VALIDATE).
    /// </summary>
    public partial class OCRService
    {
        public const string AuthPath = "ocr/auth";
        public const string UploadPath = "ocr/upload";
        public const string ProcessPath = "ocr/process";
        private const string BusyStatus = "busy";

        static OCRService()
        {
            _supportedExtensions = new[] { ".pdf", ".png", ".jpg", ".jpeg" };
        }

        private readonly ApiClient _apiClient = new ApiClient();

        /// <summary>The service's raw reply to the last scan; null when none came.</summary>
        public string LastRawResponse => _rawResponse;

        /// <summary>The timing of the last scan.</summary>
        public OcrTimingBreakdown Timing => _timing;

        /// <summary>The timing of the scan before the last one.</summary>
        public OcrTimingBreakdown LastTiming => _lastTiming;

        /// <summary>
        /// Reads a scanned document of the type given ("receipt", "payment", "sales", ...). Returns the
        /// voucher data, or null with the reason in <paramref name="resp"/>: AiBusyMessage when the
        /// service stayed busy, ConnectionLostMessage when the connection went away. The document's data
        /// in standard form (the "json" part of the reply, with the check results under "validation")
        /// comes back in <paramref name="standardJson"/>; LastUnmappedData and LastValidation hold the rest.
        /// </summary>
        public Controller.DTOs.InvoiceDTO Scan(string filePath, string ocrType, out string resp, out string standardJson)
        {
            _lastTiming = _timing;
            _timing = new OcrTimingBreakdown();
            _hasResult = false;
            _unmappedData = null;
            _validation = null;
            _rawResponse = null;
            resp = null;
            standardJson = null;
            var total = Stopwatch.StartNew();
            try
            {
                if (Array.IndexOf(_supportedExtensions, Path.GetExtension(filePath ?? "").ToLowerInvariant()) < 0)
                {
                    resp = "Please select a PDF or image file (" + string.Join(", ", _supportedExtensions) + ").";
                    return null;
                }
                string file = Convert.ToBase64String(File.ReadAllBytes(filePath));

                JObject root;
                var roundTrip = Stopwatch.StartNew();
                try
                {
                    root = readDocument(Path.GetFileName(filePath), file, ocrType);
                }
                catch (Exception ex) when (isConnectionFailure(ex))
                {
                    resp = connectionAvailable() ? "We couldn't reach the AI service. Please try again." : ConnectionLostMessage;
                    return null;
                }
                _timing.RoundTripMs = roundTrip.ElapsedMilliseconds;
                if (root == null)
                {
                    resp = AiBusyMessage;
                    return null;
                }
                _rawResponse = root.ToString(Newtonsoft.Json.Formatting.None);

                var parse = Stopwatch.StartNew();
                OcrResponse reply = root.ToObject<OcrResponse>();
                JObject payload = root["data"]?["json"] as JObject;
                if (reply == null || !reply.status || payload == null)
                {
                    resp = reply?.message;
                    return null;
                }
                _timing.ParseMs = parse.ElapsedMilliseconds;

                var bws = Stopwatch.StartNew();
                OcrValidationDTO validation = validate(payload);
                _timing.BwsTotalMs = bws.ElapsedMilliseconds;
                if (validation != null)
                    payload["validation"] = JObject.FromObject(validation);

                standardJson = payload.ToString(Newtonsoft.Json.Formatting.None);
                var dto = JsonToInvoiceDTO(standardJson, out _unmappedData);
                _validation = validation;
                _hasResult = dto != null;
                if (dto == null) resp = reply.message;
                return dto;
            }
            finally
            {
                _timing.RequestTotalMs = total.ElapsedMilliseconds;
            }
        }

        /// <summary>
        /// Uploads the document and reads it. Returns the service's reply, or null when it was still
        /// busy after BusyMaxWaitMs (busy replies are tried again every BusyRetryDelayMs). A refused
        /// token is dropped and asked for again once.
        /// </summary>
        private JObject readDocument(string fileName, string file, string ocrType)
        {
            string baseUrl = ApiConfig.getUrl(ApiServiceType.Util);
            for (int attempt = 0; ; attempt++)
            {
                string token = getToken();
                try
                {
                    JObject upload = post(baseUrl + UploadPath, new { token, type = ocrType, fileName, file });
                    OcrRefreshResponse uploaded = upload?.ToObject<OcrRefreshResponse>();
                    if (uploaded == null || !uploaded.status || string.IsNullOrEmpty(uploaded.data?._id))
                        return upload ?? new JObject { ["status"] = false };

                    var waited = Stopwatch.StartNew();
                    while (true)
                    {
                        JObject read = null;
                        bool busy;
                        try
                        {
                            read = post(baseUrl + ProcessPath, new { token, id = uploaded.data._id, type = ocrType });
                            busy = string.Equals((string)read?["data"]?["processingstatus"], BusyStatus, StringComparison.OrdinalIgnoreCase);
                        }
                        catch (HttpRequestException ex) when (httpStatus(ex) == 429 || httpStatus(ex) == 503)
                        {
                            busy = true;
                        }
                        if (!busy) return read;
                        if (waited.ElapsedMilliseconds + BusyRetryDelayMs > BusyMaxWaitMs) return null;
                        Thread.Sleep(BusyRetryDelayMs);
                    }
                }
                catch (HttpRequestException ex) when (httpStatus(ex) == 401 && attempt == 0)
                {
                    lock (OcrSyncHolder.SyncRoot)
                    {
                        if (OcrSyncHolder.CachedToken == token) OcrSyncHolder.CachedToken = null;
                    }
                }
            }
        }

        /// <summary>The cached sign-in token, or a new one from the service.</summary>
        private string getToken()
        {
            lock (OcrSyncHolder.SyncRoot)
            {
                if (!string.IsNullOrEmpty(OcrSyncHolder.CachedToken)) return OcrSyncHolder.CachedToken;
                JObject reply = post(ApiConfig.getUrl(ApiServiceType.Util) + AuthPath,
                    new { subscriptionID = GlobalVars.subscriptionID, product = GlobalVars.productName });
                OcrAuthResponse auth = reply?.ToObject<OcrAuthResponse>();
                if (auth == null || !auth.success || string.IsNullOrEmpty(auth.data?.token))
                    throw new InvalidOperationException(auth?.message ?? auth?.data?.message ?? "The AI service refused the sign-in.");
                OcrSyncHolder.CachedToken = auth.data.token;
                return OcrSyncHolder.CachedToken;
            }
        }

        /// <summary>The read data's check by BWS (SC_OCR_VALIDATE); null when BWS gives none or can't be reached.</summary>
        private OcrValidationDTO validate(JObject payload)
        {
            try
            {
                var call = Stopwatch.StartNew();
                var response = _apiClient.PostAsync<OcrValidationDTO>(ApiConfig.getUrl(ApiServiceType.BWS), ApiServiceType.BWS,
                    new { SC = BWSConstants.SC_OCR_VALIDATE, Json = payload.ToString(Newtonsoft.Json.Formatting.None) })
                    .GetAwaiter().GetResult();
                _timing.BwsCallMs = call.ElapsedMilliseconds;
                return response?.body;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private JObject post(string url, object body)
        {
            var response = _apiClient.PostAsync<string>(url, ApiServiceType.Util, body).GetAwaiter().GetResult();
            return string.IsNullOrWhiteSpace(response?.body) ? null : JObject.Parse(response.body);
        }

        /// <summary>The HTTP status an ApiClient failure names ("429 Too Many Requests: ..."); 0 for a network failure.</summary>
        private static int httpStatus(HttpRequestException ex)
        {
            string m = ex.Message ?? "";
            return m.Length >= 3 && int.TryParse(m.Substring(0, 3), out int code) ? code : 0;
        }

        /// <summary>A failure of the network itself (no answer at all), not an answer of the service.</summary>
        private static bool isConnectionFailure(Exception ex)
        {
            if (ex is AggregateException agg) ex = agg.GetBaseException();
            return ex is TaskCanceledException || ex is SocketException || ex is System.Net.WebException
                || (ex is HttpRequestException h && httpStatus(h) == 0);
        }

        /// <summary>Whether the internet answers within ConnectionCheckTimeoutMs.</summary>
        private static bool connectionAvailable()
        {
            try
            {
                Task<bool> check = new BWSService().isInternetAvailable();
                return check.Wait(ConnectionCheckTimeoutMs) && check.Result;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
