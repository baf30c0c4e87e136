/*
 * Service built on vch-series config, master-service and tran-services repositories, all fixed
 * once constructed.
 */
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Services
{
    public partial class TranServices
    {
        private readonly IVchSeriesConfigRepository vchSeriesConfigRepository;
        private readonly IMasterServiceRepository masterServiceRepository;
        private readonly ITranServicesRepository tranServicesRepository;
    }
}
