/*
 * Holds one read-only broker master repository for each service instance.
 */
using Controller.Interfaces;
using Controller.DTOs;

namespace Controller.Services
{
    public partial class BrokerMastService
    {
        private readonly IBrokerMastRepository _repository;
    }
}
