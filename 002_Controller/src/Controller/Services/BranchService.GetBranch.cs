using System.Collections.Generic;
using Controller.DTOs;
using Domain.Entities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Controller.Services
{
    public partial class BranchService
    {
        /// <summary>
        /// The branch master with this name as a BranchDTO (null when there is none): the branch kept with
        /// it (under "Branch"), its name, alias, print name and master type from its master record; a
        /// branch kept without details opens with its settings at their defaults and no material centres.
        /// </summary>
        public BranchDTO getBranch(string branchName)
        {
            string json = _repository.getBranchByName(branchName);
            if (string.IsNullOrWhiteSpace(json)) return null;
            var master = JsonConvert.DeserializeObject<Master1Entity>(json);
            if (master == null) return null;
            var dto = JObject.Parse(json)["Branch"]?.ToObject<BranchDTO>() ?? new BranchDTO();
            dto.BranchName = master.Name;
            dto.BranchAlias = master.Alias;
            dto.PrintName = master.PrintName;
            dto.MasterType = master.MasterType;
            dto.MCNameCol = dto.MCNameCol ?? new List<string>();
            return dto;
        }
    }
}
