using System.Collections.Generic;

namespace Controller.Services
{
    public partial class MasterService
    {
        /// <summary>Names and codes of the bank accounts under a group.</summary>
        public List<(string, int)> getBankAccountsUnderGroup(int groupCode) => Repo.getBankAccountsUnderGroup(groupCode);
    }
}
