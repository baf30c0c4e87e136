using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    /// <summary>
    /// Account and item groups for the group screens, read through the master repository.
    /// </summary>
    public partial class GroupService
    {
        private IMasterServiceRepository masterServiceRepository;

        public GroupService()
        {
        }

        public GroupService(IMasterServiceRepository repository)
        {
            masterServiceRepository = repository;
        }

        private IMasterServiceRepository Repo =>
            masterServiceRepository ?? (masterServiceRepository = ServiceRegistry.Resolve<IMasterServiceRepository>());

        /// <summary>
        /// The group of that name and group type; null when there is none.
        /// </summary>
        public GroupMastDTO GetGroupByName(short grpType, string name)
        {
            int code = Repo.getMasterCode(name, grpType);
            return code > 0 ? Repo.getGrpMastData(code) : null;
        }
    }
}
