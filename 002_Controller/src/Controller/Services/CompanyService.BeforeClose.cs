using System;

namespace Controller.Services
{
    public partial class CompanyService
    {
        /// <summary>
        /// Runs before the open company is closed (the program sets it to its cloud-sync steps at start,
        /// CloudSyncUIHelper.InitializeCloudSyncDelegates); null runs nothing.
        /// </summary>
        public static Action<CompanyService> BeforeCloseCompanyAction { get; set; }
    }
}
