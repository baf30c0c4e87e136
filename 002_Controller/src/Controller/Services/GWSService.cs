using System.Threading.Tasks;
using CrossCutting.API.DTOs.GWS;
using CrossCutting.API.Http.Classes;
using CrossCutting.Configuration;
using Controller.Constants;

namespace Controller.Services
{
    /// <summary>
    /// Client of the GST web service (GWS); its address comes from ApiConfig (ApiServiceType.GWS).
    /// </summary>
    public partial class GWSService
    {
        private readonly ApiClient apiClient;

        public GWSService()
            : this(new ApiClient())
        {
        }

        public GWSService(ApiClient client)
        {
            apiClient = client;
        }

        /// <summary>
        /// True when the company's GSTIN (CompSettings.GSTNo) is a well-formed GSTIN with a right
        /// check character; the screen shows its own message (the one it passes) otherwise.
        /// </summary>
        public bool CheckForCompanyGSTIN(string invalidMessage)
        {
            return new MasterValidatorService(null).validateGstin(CompSettings.GSTNo, out _);
        }

        /// <summary>
        /// Asks GWS for the registration details of a GSTIN (legal and trade name, address) to fill
        /// the licence activation screen; null when GWS returns nothing.
        /// </summary>
        public async Task<GWSGSTINResponseDTO> GetGSTINDetailsForActivationAsync(string gstin)
        {
            var response = await apiClient.GetAsync<GWSGSTINResponseDTO>(
                ApiConfig.getUrl(ApiServiceType.GWS), ApiServiceType.GWS,
                new { SC = "GSTINDET", GSTIN = gstin }).ConfigureAwait(false);
            return response?.body;
        }
    }
}
