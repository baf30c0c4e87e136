using System.Collections.Generic;
using Controller.Interfaces;
using Controller.Registry;
using Domain.Entities;

namespace Controller.Services
{
    public partial class BackupRestoreService
    {
        /// <summary>
        /// Super users of the company who may authorise deleting it, with each user's flag by user code.
        /// </summary>
        public (List<UserProfileEntity> authorizedUsers, Dictionary<int, bool> isAuthorizedFlags) getSuperUserForDeleteAuth(string companyName) =>
            ServiceRegistry.Resolve<ICompanyRepository>().getSuperUserForDeleteAuth(companyName);
    }
}
