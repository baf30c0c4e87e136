using System;
using Controller.BusyObjects;

namespace Controller.Services
{
    public partial class CompanyService
    {
        /// <summary>
        /// Splits the company at the financial year: the accounting engine creates a new company holding the data
        /// from finYear on (its code comes back in newCode) and, with deleteAfterSplitting, removes those years from
        /// this company. False with the engine's reason in err; err may also carry a warning on success. Progress
        /// is reported from 0 to 100.
        /// </summary>
        public bool splitCompany(string compCode, string compName, int finYear, bool deleteAfterSplitting, ref string newCode, ref string err,
            IProgress<int> progress)
        {
            progress?.Report(0);
            string code = newCode ?? "", msg = err ?? "";
            bool ok = Convert.ToBoolean(BusyObj.cProcess.SplitCompany(compCode, compName, finYear, deleteAfterSplitting, ref code, ref msg));
            newCode = code;
            err = msg;
            progress?.Report(100);
            return ok;
        }
    }
}
