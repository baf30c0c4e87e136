using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;

namespace Controller.Helpers
{
    public static partial class MasterHelper
    {
        /// <summary>
        /// The account master with the code as an AccountDTO: the whole record the account screen saved (price
        /// levels, address ...), as AccountService reads it by name, else its master row; null when there is none.
        /// </summary>
        public static AccountDTO getAccountDTO(long accCode)
        {
            if (accCode <= 0)
                return null;
            var master = ServiceRegistry.Resolve<IMastListingRepository>().getMaster1ByCode((int)accCode);
            var saved = master != null && ServiceRegistry.IsRegistered<IAccountRepository>() ? ServiceRegistry.Resolve<IAccountRepository>().getAccountDTOByName(master.Name) : null;
            return saved != null && saved.Code == master.Code ? saved : AccountService.toAccountDTO(master);
        }
    }
}
