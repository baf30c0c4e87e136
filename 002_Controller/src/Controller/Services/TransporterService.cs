/*
 * Holds the ITransporterRepository that the service works through, fixed once constructed.
 */
using Controller.Interfaces;
using Domain.DTOs;

namespace Controller.Services
{
    public partial class TransporterService
    {
        private readonly ITransporterRepository transporterRepository;
    }
}
