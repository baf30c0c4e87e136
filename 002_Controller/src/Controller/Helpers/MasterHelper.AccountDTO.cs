using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;

namespace Controller.Helpers
{
    public static partial class MasterHelper
    {
        /// <summary>The account master with the code as an AccountDTO; null when there is none.</summary>
        public static AccountDTO getAccountDTO(long accCode)
        {
            if (accCode <= 0)
                return null;
            return AccountService.toAccountDTO(ServiceRegistry.Resolve<IMastListingRepository>().getMaster1ByCode((int)accCode));
        }
    }
}
