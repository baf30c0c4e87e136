using System;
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
        /// Balance of the account of that name (see the code overload).
        /// </summary>
        public double getAccountBalance(string accName, DateTime balDate, long exclVchCode = 0L, bool doZero = false)
        {
            return Repo.getAccountBalance(MasterRepo.getMasterCode(accName, MasterConstants.ACC_MAST), balDate, exclVchCode, doZero);
        }

        /// <summary>
        /// Names of the series of a voucher type that the signed-in user may use.
        /// </summary>
        public List<string> GetSeriesList(int vchType)
        {
            return MasterRepo.getAllVchSeriesCodes(vchType, GlobalVars.currUser)
                .Select(code => Helpers.MasterHelper.MasterName2Series(MasterRepo.getMasterName(code)))
                .Where(name => !string.IsNullOrEmpty(name))
                .ToList();
        }
    }
}
