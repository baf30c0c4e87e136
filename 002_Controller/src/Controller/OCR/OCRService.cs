/*
 * Part of the OCR service, holding user-facing messages, retry and timeout limits, and
 * per-instance result state. OcrSyncHolder is static, so its lock object and cached token are
 * shared by every instance in the process. OcrTimingBreakdown records the millisecond figures of
 * one request.
 */
using Controller.DTOs;

namespace Controller.OCR
{
    public partial class OCRService
    {
        private const string AiBusyMessage = "The AI service is busy right now. Please try again in a few minutes — your voucher is unchanged.";
        /// <summary>
        /// With a 600 ms delay and a 6000 ms ceiling, at most ten retry intervals fit into the busy
        /// wait.
        /// </summary>
        private const int BusyRetryDelayMs = 600;
        private const int BusyMaxWaitMs = 6000;
        private const string ConnectionLostMessage = "Unable to process the request because the internet connection was lost. Please check your connection and try again — your voucher is unchanged.";
        private const int ConnectionCheckTimeoutMs = 4000;

        private OcrUnmappedDataDTO _unmappedData;
        private OcrValidationDTO _validation;
        private string _rawResponse;
        private bool _hasResult;
        /// <summary>
        /// There are two timing slots: _timing for the request in progress and _lastTiming for the
        /// previous one.
        /// </summary>
        private OcrTimingBreakdown _timing;
        private OcrTimingBreakdown _lastTiming;

        private static readonly string[] _supportedExtensions;

        private static class OcrSyncHolder
        {
            /// <summary>
            /// Any code that reads or writes CachedToken should lock on this object, because both
            /// are shared across all instances.
            /// </summary>
            internal static readonly object SyncRoot = new object();
            internal static string CachedToken;
        }

        /// <summary>
        /// Timing figures of one OCR request, in milliseconds
        /// </summary>
        public sealed class OcrTimingBreakdown
        {
            public long RequestTotalMs;
            public long RoundTripMs;
            public long ParseMs;
            public long GstinEnrichMs;
            public long BwsLicenseMs;
            public long BwsTokenMs;
            public long BwsCallMs;
            public long BwsMapMs;
            public long BwsTotalMs;
        }
    }
}
