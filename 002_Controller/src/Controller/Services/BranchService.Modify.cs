using Controller.DTOs;
using Domain.Entities;
using Newtonsoft.Json;

namespace Controller.Services
{
    public partial class BranchService
    {
        /// <summary>
        /// Writes a branch's details back to the branch master called branchName (CreateCompany in
        /// branch mode). The repository keeps a branch as its master record: name, alias and print
        /// name are written; false with the reason in errorMessage when the branch is missing.
        /// </summary>
        public bool modifyBranch(string branchName, BranchDTO branch, ref string errorMessage)
        {
            var record = new Master1Entity
            {
                Name = branchName,
                Alias = branch.BranchAlias,
                PrintName = string.IsNullOrEmpty(branch.PrintName) ? branchName : branch.PrintName,
            };
            return _repository.modifyBranch(JsonConvert.SerializeObject(record), "Name,Alias,PrintName", ref errorMessage);
        }
    }
}
