using Controller.DTOs;
using Domain.Entities;
using Newtonsoft.Json;

namespace Controller.Services
{
    public partial class BranchService
    {
        /// <summary>
        /// The branch master with this name as a BranchDTO (null when there is none). The repository keeps a branch as
        /// its master record: name, alias, print name and master type are filled from it; the branch settings that
        /// record does not hold stay at their defaults.
        /// </summary>
        public BranchDTO getBranch(string branchName)
        {
            string json = _repository.getBranchByName(branchName);
            if (string.IsNullOrWhiteSpace(json)) return null;
            var master = JsonConvert.DeserializeObject<Master1Entity>(json);
            if (master == null) return null;
            return new BranchDTO
            {
                BranchName = master.Name,
                BranchAlias = master.Alias,
                PrintName = master.PrintName,
                MasterType = master.MasterType,
            };
        }
    }
}
