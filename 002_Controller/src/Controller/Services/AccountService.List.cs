using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;

namespace Controller.Services
{
    public partial class AccountService
    {
        /// <summary>All accounts as AccountDTOs (code, name, alias, print name, master type, parent group).</summary>
        public List<AccountDTO> getAccountList()
        {
            var processedCheques = new Dictionary<int, string>();
            return (_repository.getAccountList(ref processedCheques) ?? new List<Domain.Entities.Master1Entity>())
                .Select(toAccountDTO).ToList();
        }
    }
}
