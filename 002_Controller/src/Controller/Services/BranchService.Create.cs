using Controller.DTOs;
using Domain.Entities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Controller.Services
{
    public partial class BranchService
    {
        /// <summary>
        /// Creates the branch master for a new branch (frmMultiBranchDetails): its name, alias and print
        /// name go to the repository as the branch's master record, with the whole branch (state, address,
        /// series groups, material centres, GST settings) under "Branch" for the repository to keep; false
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
            return _repository.createBranch(withBranch(record, branch), ref errorMessage);
        }

        /// <summary>The JSON of the master record with the whole branch under "Branch".</summary>
        private static string withBranch(Master1Entity record, BranchDTO branch)
        {
            var json = JObject.FromObject(record);
            json["Branch"] = JObject.FromObject(branch);
            return json.ToString(Formatting.None);
        }
    }
}
