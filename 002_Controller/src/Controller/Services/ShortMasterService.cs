using Controller.Interfaces;
using Domain.DTOs;

namespace Controller.Services
{
    public class ShortMasterService
    {
        private readonly IShortMasterRepository shortMasterRepository;
    }
}
