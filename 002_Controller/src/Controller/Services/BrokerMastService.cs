using Controller.DTOs.Mast;
using Controller.Interfaces;
using Controller.Repositories;
using Controller.DTOs;

namespace Controller.Services
{
    public class BrokerMastService
    {
        /// <summary>
        /// Repository injected so the service stays free of storage details.
        /// </summary>
        private readonly IBrokerMastRepository _repository;
    }
}
