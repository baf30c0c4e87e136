using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using System.Collections.Generic;
using System;

namespace Controller.Services
{
    /// <summary>
    /// MCMastService for the screens: each member goes to the IMCMastRepository registered in ServiceRegistry
    /// (looked up on first use, so a screen can create the service before a company is open).
    /// </summary>
    public partial class MCMastService
    {
        private IMCMastRepository repository;

        public MCMastService()
        {
        }

        public MCMastService(IMCMastRepository repository)
        {
            this.repository = repository;
        }

        private IMCMastRepository Repo => repository ?? (repository = ServiceRegistry.Resolve<IMCMastRepository>());

        public bool modifyMCMaster(Int16 codeMstType, string code, string xmlData, ref string barcodeQRValue) => Repo.modifyMCMaster(codeMstType, code, xmlData, ref barcodeQRValue);
        public MCMastDTO getMCMasterByName(Int16 codeMstType, string name) => mcMasterDto(Repo.getMCMasterByName(codeMstType, name));
    }
}
