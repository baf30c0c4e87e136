using Controller.Interfaces;
using Newtonsoft.Json;

namespace Controller.Services
{
    // Service layer for BCN Auto Structure Fill-In.
    public partial class BCNAutoStructService
    {
        /// <summary>
        /// Repository injected so the service stays free of storage details.
        /// </summary>
        private readonly IBCNAutoStructRepository _repo;
    }
}
