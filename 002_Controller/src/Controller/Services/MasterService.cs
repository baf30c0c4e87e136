using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    /// <summary>
    /// Master lookups and edits for the screens; each member goes to the master repository that
    /// InfrastructureInitializer registers in ServiceRegistry.
    /// </summary>
    public partial class MasterService
    {
        private IMasterServiceRepository masterServiceRepository;

        public MasterService()
        {
        }

        public MasterService(IMasterServiceRepository repository)
        {
            masterServiceRepository = repository;
        }

        /// <summary>
        /// The repository given, else the one registered (looked up on first use, so a screen can
        /// create the service before the company is opened).
        /// </summary>
        private IMasterServiceRepository Repo =>
            masterServiceRepository ?? (masterServiceRepository = ServiceRegistry.Resolve<IMasterServiceRepository>());
    }
}
