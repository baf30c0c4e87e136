using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using System.Collections.Generic;
using System;

namespace Controller.Services
{
    public partial class VchSeriesConfigService
    {
        public VchSeriesConfigService()
            : this(ServiceRegistry.Resolve<IVchSeriesConfigRepository>())
        {
        }

        public VchSeriesConfigService(IVchSeriesConfigRepository repository)
        {
            vchSeriesConfigRepository = repository;
        }

        public VchConfigDTO loadConfig(int vchSeriesCode) => vchSeriesConfigRepository.loadConfig(vchSeriesCode);
        public System.Collections.Generic.HashSet<int> getSeriesCodesTaggedInOtherGroups(int currentVchSeriesCode) => vchSeriesConfigRepository.getSeriesCodesTaggedInOtherGroups(currentVchSeriesCode);
        public void saveVchSeriesGrpConfig(VchSeriesGrpConfigDTO dto) => vchSeriesConfigRepository.saveVchSeriesGrpConfig(dto);
        public VchSeriesIDDTO getVchSeriesByCode(int intVchSeriesCode) => vchSeriesConfigRepository.getVchSeriesByCode(intVchSeriesCode);
        public void deleteVchSeriesGrpConfig(int vchSeriesCode) => vchSeriesConfigRepository.deleteVchSeriesGrpConfig(vchSeriesCode);
        public ControlMastersInVchDTO getControlMastersInVch(int intVchSeriesCode) => vchSeriesConfigRepository.getControlMastersInVch(intVchSeriesCode);
        public bool saveControlMastersInVch(ControlMastersInVchDTO dto) => vchSeriesConfigRepository.saveControlMastersInVch(dto);
        public bool saveVoucherConfiguration(VchConfigDTO configDto, ref string errMess) => vchSeriesConfigRepository.saveVoucherConfiguration(configDto, ref errMess);
        public void initAllTablesContainingOFMast(int masterCode, int defaultMaster, int compCode) => vchSeriesConfigRepository.initAllTablesContainingOFMast(masterCode, defaultMaster, compCode);
        public void savePOSGridConfig(long vchSeriesCode, POSGridConfigDTO configDTO) => vchSeriesConfigRepository.savePOSGridConfig(vchSeriesCode, configDTO);
        public POSGridConfigDTO loadPOSGridConfig(long vchSeriesCode, out bool isDirty) => vchSeriesConfigRepository.loadPOSGridConfig(vchSeriesCode, out isDirty);
        public void savePOSVchConfig(long vchSeriesCode, POSVchConfigDTO configDTO) => vchSeriesConfigRepository.savePOSVchConfig(vchSeriesCode, configDTO);
        public POSVchConfigDTO loadPOSVchConfig(long vchSeriesCode) => vchSeriesConfigRepository.loadPOSVchConfig(vchSeriesCode);
    }
}
