using System;
using System.Collections.Generic;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    public partial class SubLedgerService
    {
        /// <summary>
        /// Closing balance of a sub-ledger account in the branch on the date (negative = debit).
        /// includeAll goes to the repository; exclVchCode and doZero are taken for the callers that pass them.
        /// </summary>
        public double getSubAccClosingBalForBranch(long subAccCode, long branchCode, DateTime date, long exclVchCode, bool includeAll, bool doZero)
        {
            return ServiceRegistry.Resolve<IMasterServiceRepository>()
                .getSubAccClosingBalForBranchTransBal((int)subAccCode, date, includeAll, new List<int> { (int)branchCode });
        }
    }
}
