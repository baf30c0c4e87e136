/*
 * Transporter validation built from a GWSService, a GSTIN validation service, OtherServices and
 * the master-service repository, all readonly after construction.
 */
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Helpers;

namespace Controller.Services
{
    public partial class TransporterValidationService
    {
        private readonly GWSService gwsService;
        private readonly GSTINValidationService gstinValidationService;
        private readonly OtherServices otherServices;
        private readonly IMasterServiceRepository masterServiceRepository;
    }
}
