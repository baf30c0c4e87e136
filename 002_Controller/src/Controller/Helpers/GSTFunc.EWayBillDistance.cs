// Stand-in: the approximate road distance between two PIN codes is asked of the GST e-way bill portal (through a
// GST Suvidha Provider with the company's portal sign-in); neither that client nor its protocol is in this tree,
// so this member calls nothing: it reports that the distance check is not available, and no distance is made up.
using System.Threading.Tasks;

namespace Controller.Helpers
{
    public partial class GSTFunc
    {
        /// <summary>
        /// Asks the e-way bill portal for the distance in Kms from fromPincode to toPincode. Returns (isValid,
        /// distance, errMsg, assumedValid); assumedValid means the caller shows no error. Stand-in: always
        /// (false, 0, reason, false).
        /// </summary>
        public Task<(bool isValid, int distance, string errMsg, bool assumedValid)> CheckDistanceWithValidations(string fromPincode, string toPincode)
        {
            return Task.FromResult((false, 0, "Checking the distance from the e-way bill portal is not available in this build (no GST portal client).", false));
        }
    }
}
