using System.Collections.Generic;
using Controller.Interfaces;
using Controller.Registry;
using Domain.Entities;

namespace Controller.Services
{
    public partial class BackupRestoreService
    {
        /// <summary>
        /// Users of the company who may take its backup, with each user's "may restore cloud
        /// backup" flag by user code.
        /// </summary>
        public (List<UserProfileEntity> authorizedUsers, Dictionary<int, bool> isRestoreCloudBackupFlags) getUsersForBackupAuth(string companyName) =>
            ServiceRegistry.Resolve<ICompanyRepository>().getUsersForBackupAuth(companyName);
    }
}
