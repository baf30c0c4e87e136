using System.Collections.Generic;
using Controller.Constants;
using Controller.DTOs;

namespace Controller.Services
{
    public partial class CompanyService
    {
        public void closeCompany()
        {
            BeforeCloseCompanyAction?.Invoke(this);
            Repo.closeCompany();
        }

        /// <summary>True when the open company has financial years besides the current one.</summary>
        public bool checkIfOtherFinYearsExist() => Repo.getAllFinYears(string.Empty).Count > 1;

        /// <summary>
        /// Companies in the data folder given (the repository scans GlobalVars.dataPath, which is
        /// pointed there for the call).
        /// </summary>
        public List<CompanyInfoDTO> getCompanyList(string dataPath, bool listBackupFYCompForcefully = false)
        {
            string saved = GlobalVars.dataPath;
            GlobalVars.dataPath = dataPath;
            try
            {
                return Repo.getCompanyList(out _, string.Empty, string.Empty, listBackupFYCompForcefully);
            }
            finally
            {
                GlobalVars.dataPath = saved;
            }
        }

        /// <summary>Copies the users of another company into the open one.</summary>
        public bool copyUsers(string companyCode, ref string errorMessage) => Repo.copyUsersFromCompany(companyCode, ref errorMessage);

        public bool checkHDDBinding(string companyCode, ref string errorMessage)
        {
            bool bound = Repo.checkHDDBinding(companyCode, out string error);
            errorMessage = error;
            return bound;
        }

        public bool checkHDDBindingForUser(string companyCode, string userCode, out string errorMessage)
            => Repo.checkHDDBindingForUser(companyCode, userCode, out errorMessage);
    }
}
