// Stand-in part: the GSTR-1 JSON upload to the GST portal through the GST web service (upload, then status by
// reference id) and the report API version it serves. The portal client is not in this tree (see
// GWSService.GSTReturns.cs), so nothing is sent: the upload and status calls fail with the "not available" message,
// and no reference id or status is made up.
using System.Threading.Tasks;
using Controller.DTOs;

namespace Controller.Services
{
    public partial class GWSService
    {
        /// <summary>
        /// Uploads the GSTR-1 JSON of the options' period. Returns (success, response JSON with reference_id, error).
        /// </summary>
        public Task<(bool success, string response, string errStr)> uploadGSTR1JSONFromGWS(RepOptionsDTO repOpt, string jsonStr,
            string otp, int gspCode, int recType)
        {
            return Task.FromResult((false, string.Empty, ReturnsNotAvailable));
        }

        /// <summary>
        /// Reads the portal's processing status of an uploaded GSTR-1 by its reference id. Returns (success, status
        /// JSON, error).
        /// </summary>
        public Task<(bool success, string response, string errStr)> validateGSTR1JSONOnGWS(RepOptionsDTO repOpt, string refID,
            string otp, int gspCode, int recType)
        {
            return Task.FromResult((false, string.Empty, ReturnsNotAvailable));
        }

        /// <summary>The report API version the service uses for the report type (0: not known). Stand-in: 0.</summary>
        public Task<int> getReportAPIVersionFromGWS(int reportType, bool withMessage)
        {
            return Task.FromResult(0);
        }
    }
}
