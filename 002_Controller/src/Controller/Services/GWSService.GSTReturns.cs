// Stand-in: GST returns (GSTR-1, GSTR-2A/2B, GSTR-3B ...) are read from the GST web service's store or
// downloaded from the GST portal through a GST Suvidha Provider (GSP code 3 Webtel, 4 Pinnacle, with the
// GST Cafe OTP sign-in); neither that client nor its protocol is in this tree. These members call nothing:
// they report that the service is not available, return no data and never make up a return.
using System.Threading.Tasks;

namespace Controller.Services
{
    public partial class GWSService
    {
        private const string ReturnsNotAvailable = "GST return services are not available in this build (no GST portal client).";

        /// <summary>The GSP the company's returns go through (0: none chosen). Stand-in: 0.</summary>
        public Task<int> gspSelectionService(int reportType, bool withMessage)
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// The return of the period (MMyyyy) kept in the GST web service's store. Returns (success, GSP code,
        /// JSON, error, status code, do not show the error). Stand-in: never found.
        /// </summary>
        public Task<(bool success, int gspCode, string responseStr, string errStr, int returnDataStatusCode, bool doNotShowGWSErr)>
            getGSTReturnDetFromGWS(string retPeriod, int reportType, string mode)
        {
            return Task.FromResult((false, 0, string.Empty, ReturnsNotAvailable, 0, false));
        }

        /// <summary>
        /// Downloads the return of the period from the portal through the GSP. Returns (success, JSON, error,
        /// error code). Stand-in: always fails.
        /// </summary>
        public Task<(bool success, string jsonStr, string errStr, int errorCode)> downloadGSTReturnsFromGWS(int gspCode, int reportType,
            string retPeriod, string otp, string finYear)
        {
            return Task.FromResult((false, string.Empty, ReturnsNotAvailable, 0));
        }

        /// <summary>Keeps a downloaded/uploaded return in the GST web service's store. Stand-in: not kept (false).</summary>
        public Task<bool> saveGSTReturnDetInGWS(string retPeriod, int reportType, string mode, int gspCode, string json,
            double value1, double value2)
        {
            return Task.FromResult(false);
        }

        /// <summary>Asks the portal (GST Cafe) to send the sign-in OTP. Stand-in: always fails.</summary>
        public Task<(bool success, string errStr)> otpRequestWithGSTCafeFromGWS(string retPeriod, int reportType)
        {
            return Task.FromResult((false, ReturnsNotAvailable));
        }

        /// <summary>Signs in to the portal (GST Cafe) with the OTP. Stand-in: always fails.</summary>
        public Task<(bool success, string errStr)> authTokenWithGSTCafeFromGWS(string retPeriod, string otp, int reportType)
        {
            return Task.FromResult((false, ReturnsNotAvailable));
        }
    }
}
