// Stand-in: the e-invoice / e-way bill credentials of a GST Suvidha Provider (3 Webtel, 4 Pinnacle) are
// checked by signing in to that provider; neither its client nor its protocol is in this tree, so the check
// reports that it is not available. No credentials are ever taken as valid.
using System.Threading.Tasks;

namespace Controller.Services
{
    public partial class GWSService
    {
        /// <summary>
        /// Checks the user id and password with the GSP. Returns (success, error, invalidCredentials).
        /// Stand-in: never succeeds.
        /// </summary>
        public Task<(bool success, string error, bool invalidCredentials)> ValidateGSPCredentials(int gspCode, string userId, string password)
        {
            return Task.FromResult((false, "validation with the GST Suvidha Provider is not available in this build (no GSP client).", false));
        }
    }
}
