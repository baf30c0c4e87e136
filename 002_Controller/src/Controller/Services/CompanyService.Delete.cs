using System;
using Controller.BusyObjects;
using Controller.Constants;

namespace Controller.Services
{
    public partial class CompanyService
    {
        /// <summary>
        /// True while an exclusive operation (a backup among them) holds the company's lock in the
        /// engine; the lock path is the data folder joined to the company code.
        /// </summary>
        public bool isBackupInProgress(string compCode)
            => Convert.ToBoolean(BusyObj.fi1.ExclusiveOperationInCompany(GlobalVars.dataPath + compCode, true));

        /// <summary>
        /// Beginning date of the company's financial year number fyNo, read from its database.
        /// </summary>
        public DateTime getCompBegFYFromDatabase(string compCode, int fyNo)
            => Repo.getCompBegFYFromDatabase(compCode, fyNo, "", GlobalVars.dataPath);

        /// <summary>
        /// Deletes the company's year fyStartYear, or every year when fyStartYear is -1; false with
        /// the reason in error when nothing was deleted.
        /// </summary>
        public bool deleteCompany(string compCode, int fyStartYear, out string error)
        {
            error = "";
            if (fyStartYear != -1)
                return Repo.deleteCompanyYear(compCode, fyStartYear, out error);
            if (Repo.deleteCompany(compCode, 0, out string _))
                return true;
            error = "Company not found";
            return false;
        }
    }
}
