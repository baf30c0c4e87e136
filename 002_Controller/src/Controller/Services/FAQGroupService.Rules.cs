using System;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    public partial class FAQGroupService
    {
        private IMasterServiceRepository masterServiceRepository;

        private IMasterServiceRepository MasterRepo =>
            masterServiceRepository ?? (masterServiceRepository = ServiceRegistry.Resolve<IMasterServiceRepository>());

        /// <summary>
        /// A group needs a name, and the name must be free among the groups of its master type,
        /// unless (mode 2, modify) it is the group's name as loaded.
        /// </summary>
        public bool validateFAQGroup(FAQGroupDTO group, int mode, string oldName, ref string errorMessage)
        {
            string name = (group?.Name ?? string.Empty).Trim();
            if (name.Length == 0)
            {
                errorMessage = "Name can not be blank.";
                return false;
            }
            if (mode == 2 && string.Equals(name, (oldName ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase))
                return true;
            if (Repo.faqGroupName2Code(name, group.MasterType) > 0)
            {
                errorMessage = "Name '" + name + "' already exists.";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Saves in the screen's argument order: the mode (1 add, 2 modify), the group and the code
        /// of the group as loaded (text; blank or not a number when adding).
        /// </summary>
        public bool saveFAQGroup(int mode, FAQGroupDTO group, string oldCode, ref string errorMessage)
        {
            int.TryParse((oldCode ?? string.Empty).Trim(), out int groupCode);
            return Repo.saveFAQGroup(groupCode, group, mode, ref errorMessage);
        }

        /// <summary>Code of the group before / after the named one of the master type.</summary>
        public long getPrevFAQGroup(string name, short masterType) => MasterRepo.getPrevMaster(name, masterType);

        public long getNextFAQGroup(string name, short masterType) => MasterRepo.getNextMaster(name, masterType);
    }
}
