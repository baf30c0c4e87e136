using System.Threading.Tasks;
using Controller.Helpers;

namespace Controller.Services
{
    public partial class GWSService
    {
        /// <summary>
        /// Road distance in Kms between two PIN codes as the e-way bill portal gives it (GSTFunc.CheckDistanceWithValidations).
        /// Returns (success, distance, error text, whether the places were not found).
        /// </summary>
        public async Task<(bool success, int distance, string error, bool isPlacesNotFound)> GetDistanceForEwayBill(string fromPincode, string toPincode)
        {
            var r = await new GSTFunc().CheckDistanceWithValidations(fromPincode, toPincode);
            return (r.isValid, r.distance, r.errMsg, r.assumedValid);
        }
    }
}
