/*
 * Holds the IShortMasterRepository that the service works through, fixed once constructed.
 */
using Controller.Interfaces;
using Domain.DTOs;

namespace Controller.Services
{
    public partial class ShortMasterService
    {
        private readonly IShortMasterRepository shortMasterRepository;
    }
}
