using System.Collections.Generic;
using System.Linq;
using Controller.Constants;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    public partial class InvoiceService
    {
        private IMasterServiceRepository masterServiceRepository;

        private IMasterServiceRepository MasterRepo =>
            masterServiceRepository ?? (masterServiceRepository = ServiceRegistry.Resolve<IMasterServiceRepository>());

        /// <summary>
        /// Names of the series of a voucher type that the signed-in user may use.
        /// </summary>
        public List<string> GetSeriesList(int vchType)
        {
            return MasterRepo.getAllVchSeriesCodes(vchType, GlobalVars.currUser)
                .Select(code => MasterRepo.getMasterName(code))
                .Where(name => !string.IsNullOrEmpty(name))
                .ToList();
        }
    }
}
