/*
 * Declares loading transporters and ports both as stored and as found in vouchers, saving each as
 * a whole list, and duplicate-name checks given a name and master code.
 */
using Controller.DTOs;
using System.Collections.Generic;

namespace Controller.Interfaces
{
    public interface ITransporterRepository
    {
        List<GeneralDTO> LoadTransporters();
        List<GeneralDTO> LoadPortDetails();
        List<GeneralDTO> LoadTransportersFromVouchers();
        List<GeneralDTO> LoadPortsFromVouchers();
        bool SaveTransporters(List<GeneralDTO> transporters, ref string errorMessage);
        bool SavePortDetails(List<GeneralDTO> portDetails, ref string errorMessage);
        bool IsDuplicateTransporter(string name, int masterCode);
        bool IsDuplicatePort(string name, int masterCode);
    }
}
