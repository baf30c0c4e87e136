/*
 * Holds one read-only IBSMastRepository for each service instance.
 */
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Services
{
    public partial class BSMastService
    {
        private readonly IBSMastRepository _repository;
    }
}
