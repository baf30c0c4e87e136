using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    /// <summary>
    /// Hands the screens the engine objects and checks SQL Server sign-in details, through the
    /// common repository registered in ServiceRegistry.
    /// </summary>
    public class CommonServices
    {
        private ICommonRepository repository;

        public CommonServices()
        {
        }

        public CommonServices(ICommonRepository repository)
        {
            this.repository = repository;
        }

        private ICommonRepository Repo => repository ?? (repository = ServiceRegistry.Resolve<ICommonRepository>());

        public dynamic getBusyObjMS() => Repo.getBusyObjMS();
        public dynamic getBusyObjComp() => Repo.getBusyObjComp();
        public dynamic getBusyObjOS() => Repo.getBusyObjOS();
        public dynamic getBusyObjCL() => Repo.getBusyObjCL();
        public dynamic getBusyObjFI() => Repo.getBusyObjFI();

        /// <summary>
        /// Signs in to the server with the login (the repository checks against its master
        /// database, which is the one the screens name); the server's message comes back on failure.
        /// </summary>
        public bool ValidateSqlCredentials(string serverName, string databaseName, string userId, string password, ref string message)
        {
            bool valid = Repo.ValidateSqlCredentials(userId, password, serverName, string.Empty, out string error);
            if (!valid) message = error;
            return valid;
        }
    }
}
