using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    /// <summary>
    /// Voucher configuration of a series, kept through the voucher series configuration repository.
    /// </summary>
    public partial class VchConfigService
    {
        public VchConfigService()
            : this(ServiceRegistry.Resolve<IVchSeriesConfigRepository>())
        {
        }

        public VchConfigService(IVchSeriesConfigRepository repository)
        {
            vchSeriesConfigRepository = repository;
        }

        public VchConfigDTO Load(long vchSeriesCode) => vchSeriesConfigRepository.loadConfig((int)vchSeriesCode);

        public bool Save(VchConfigDTO dto, ref string errMess) => vchSeriesConfigRepository.saveConfig(dto, ref errMess);
    }
}
