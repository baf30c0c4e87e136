using Controller.Interfaces;

namespace Controller.Printing.Services
{
    public partial class PrintingService
    {
        /// <summary>
        /// The report's additional print fields (header / footer on every page, party balance), as the print
        /// repository keeps them (getAdditionalFldsForBusyMagic).
        /// </summary>
        public HeaderFooterDTO getAdditionalFldsForSyteRia(int repId) => printRepository.getAdditionalFldsForBusyMagic(repId);

        /// <summary>Saves the report's additional print fields; a null value leaves that field as it is.</summary>
        public void saveAdditionalFldsForSyteRia(int repId, bool printHeaderOnEveryPage, bool printFooterOnEveryPage,
            bool? printPartyBalance = null, double? amount1 = null, double? amount2 = null)
            => printRepository.saveAdditionalFldsForBusyMagic(repId, printHeaderOnEveryPage, printFooterOnEveryPage, printPartyBalance, amount1, amount2);
    }
}
