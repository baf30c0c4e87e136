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
        /// <summary>
        /// The landscape mode saved for the print report (false when none); notFound is true when none is saved.
        /// </summary>
        public bool getLandscapeMode(int repId, ref bool notFound)
        {
            bool isLandscape = false;
            notFound = !printRepository.getLandscapeMode(repId, ref isLandscape);
            return isLandscape;
        }

        public void saveLandscapeMode(int repId, bool isLandscape, bool isNewConfigSet = false, bool isReset = false) => printRepository.saveLandscapeMode(isLandscape, repId, isNewConfigSet, isReset);
    }
}
