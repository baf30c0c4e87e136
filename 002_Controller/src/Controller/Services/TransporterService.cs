using Controller.Interfaces;
using Domain.DTOs;

namespace Controller.Services
{
    public class TransporterService
    {
        private readonly ITransporterRepository transporterRepository;
    }
}
