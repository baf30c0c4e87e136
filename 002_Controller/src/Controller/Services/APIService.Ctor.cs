using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using CrossCutting.API.DTOs.Headers;
using CrossCutting.API.Http.Classes;

namespace Controller.Services
{
    public partial class APIService
    {
        /// <summary>
        /// The machine's licence details this client was set up with.
        /// </summary>
        public LicenseDetDTO LicenseDet { get; }

        /// <summary>
        /// Sets the client up for the open company: the process-wide request headers carry the
        /// company's code, and this instance keeps the licence details and its header provider.
        /// </summary>
        public APIService(LicenseDetDTO licenseDet)
        {
            LicenseDet = licenseDet;
            _apiRepo = ServiceRegistry.IsRegistered<IApiRepository>() ? ServiceRegistry.Resolve<IApiRepository>() : null;
            BusyHeaderStore.CompanyCode = GlobalVars.compCode;
            m_authHeader = new DefaultHeadersProvider();
        }
    }
}
