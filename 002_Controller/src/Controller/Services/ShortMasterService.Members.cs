using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using System.Collections.Generic;
using System;

namespace Controller.Services
{
    public partial class ShortMasterService
    {
        public ShortMasterService()
            : this(ServiceRegistry.Resolve<IShortMasterRepository>())
        {
        }

        public ShortMasterService(IShortMasterRepository repository)
        {
            shortMasterRepository = repository;
        }

        public bool createShortMaster(ShortMasterDTO dto, ref string errorMessage) => shortMasterRepository.createShortMaster(dto, ref errorMessage);
        public bool modifyShortMaster(string oldName, ShortMasterDTO dto, ref string errorMessage) => shortMasterRepository.modifyShortMaster(oldName, dto, ref errorMessage);
        public ShortMasterDTO getShortMasterByName(string name, short mastType) => shortMasterRepository.getShortMasterByName(name, mastType);
        public bool canDeleteShortMaster(long masterCode, short mastType, ref string errorMessage) => shortMasterRepository.canDeleteShortMaster(masterCode, mastType, ref errorMessage);
        public bool deleteShortMaster(long masterCode, short mastType, ref string errMsg) => shortMasterRepository.deleteShortMaster(masterCode, mastType, ref errMsg);
        public bool saveTransporter(string name, string gstinNo, ref string errorMessage, TransporterDetDTO transporterDetDTO = null) => shortMasterRepository.saveTransporter(name, gstinNo, ref errorMessage, transporterDetDTO);
    }
}
