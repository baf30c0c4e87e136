using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using System.Collections.Generic;
using System;

namespace Controller.Services
{
    public partial class TransporterService
    {
        public TransporterService()
            : this(ServiceRegistry.Resolve<ITransporterRepository>())
        {
        }

        public TransporterService(ITransporterRepository repository)
        {
            transporterRepository = repository;
        }

        public List<GeneralDTO> LoadTransporters() => transporterRepository.LoadTransporters();
        public List<GeneralDTO> LoadPortDetails() => transporterRepository.LoadPortDetails();
        public List<GeneralDTO> LoadTransportersFromVouchers() => transporterRepository.LoadTransportersFromVouchers();
        public List<GeneralDTO> LoadPortsFromVouchers() => transporterRepository.LoadPortsFromVouchers();
        public bool SaveTransporters(List<GeneralDTO> transporters, ref string errorMessage) => transporterRepository.SaveTransporters(transporters, ref errorMessage);
        public bool SavePortDetails(List<GeneralDTO> portDetails, ref string errorMessage) => transporterRepository.SavePortDetails(portDetails, ref errorMessage);
    }
}
