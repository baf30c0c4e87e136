using Controller.DTOs;
using Domain.Entities;
using Newtonsoft.Json;

namespace Controller.Services
{
    public partial class BranchService
    {
        /// <summary>
        /// Creates the branch master for a new branch (frmMultiBranchDetails): its name, alias and print
        /// name go to the repository as the branch's master record, as modifyBranch writes them; false
        /// with the reason in errorMessage when the repository refuses (e.g. the name exists).
        /// </summary>
        public bool createBranch(BranchDTO branch, ref string errorMessage)
        {
            var record = new Master1Entity
            {
                Name = branch.BranchName,
                Alias = branch.BranchAlias,
                PrintName = string.IsNullOrEmpty(branch.PrintName) ? branch.BranchName : branch.PrintName,
            };
            return _repository.createBranch(JsonConvert.SerializeObject(record), ref errorMessage);
        }
    }
}
