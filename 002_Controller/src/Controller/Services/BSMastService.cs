using Controller.DTOs;
using Controller.Interfaces;
using Controller.Repositories;

namespace Controller.Services
{
    public class BSMastService
    {
        /// <summary>
        /// Repository injected so the service stays free of storage details.
        /// </summary>
        private readonly IBSMastRepository _repository;
    }
}
