using Controller.DTOs;
using Domain.Entities;
using Newtonsoft.Json;

namespace Controller.Services
{
    public partial class BranchService
    {
        /// <summary>
        /// Writes a branch's details back to the branch master called branchName (frmMultiBranchDetails,
        /// CreateCompany in branch mode, the GST page): the record is found by its code, so a new
        /// branch.BranchName renames it; alias, print name and the whole branch are kept as createBranch
        /// keeps them; false with the reason in errorMessage when the branch is missing or the name is taken.
        /// </summary>
        public bool modifyBranch(string branchName, BranchDTO branch, ref string errorMessage)
        {
            var stored = JsonConvert.DeserializeObject<Master1Entity>(_repository.getBranchByName(branchName) ?? "null");
            if (stored == null)
            {
                errorMessage = "Branch not found.";
                return false;
            }
            string name = string.IsNullOrWhiteSpace(branch.BranchName) ? branchName : branch.BranchName;
            var record = new Master1Entity
            {
                Code = stored.Code,
                Name = name,
                Alias = branch.BranchAlias,
                PrintName = string.IsNullOrEmpty(branch.PrintName) ? name : branch.PrintName,
            };
            return _repository.modifyBranch(withBranch(record, branch), "Name,Alias,PrintName", ref errorMessage);
        }
    }
}
