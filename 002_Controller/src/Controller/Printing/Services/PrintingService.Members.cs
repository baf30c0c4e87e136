using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Domain.DTOs;
using Domain.Entities;
using System.Collections.Generic;
using System;

namespace Controller.Printing.Services
{
    public partial class PrintingService
    {
        public PrintingService()
            : this(ServiceRegistry.Resolve<IPrintRepository>())
        {
        }

        public PrintingService(IPrintRepository repository)
        {
            printRepository = repository;
        }

        public PrinterConfigDTO getHardwareConfig() => printRepository.getHardwareConfig();
        public bool checkIfStdFormatExisits(int repId) => printRepository.checkIfStdFormatExisits(repId);
        public bool checkIfAnyStdFormatExist() => printRepository.checkIfAnyStdFormatExist();
        public void saveDocCopyConfiguration(ConfigEntity configEntity) => printRepository.saveDocCopyConfiguration(configEntity);
        public bool getLandscapeMode(int vchCode, ref bool isLandscape) => printRepository.getLandscapeMode(vchCode, ref isLandscape);
        public void saveLandscapeMode(int repId, bool isLandscape, bool isNewConfigSet = false, bool isReset = false) => printRepository.saveLandscapeMode(isLandscape, repId, isNewConfigSet, isReset);
    }
}
