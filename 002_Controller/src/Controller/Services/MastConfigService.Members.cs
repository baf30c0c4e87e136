using System;
using System.Collections.Generic;
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    /// <summary>
    /// Optional-field configuration of masters, kept through the master configuration repository,
    /// and the names the configuration and approval screens show for master types.
    /// </summary>
    public partial class MastConfigService
    {
        /// <summary>
        /// The master types the configuration screen lists, under the names it lists them by.
        /// </summary>
        private static readonly Dictionary<string, int> configTypes = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            ["Item"] = MasterConstants.ITEM_MAST,
            ["Account"] = MasterConstants.ACC_MAST,
            ["Warehouse"] = MasterConstants.MC_MAST,
            ["Employee"] = MasterConstants.EMPLOYEE_MAST,
            ["Contact"] = MasterConstants.CONTACT_MAST,
            ["Cost Centre"] = MasterConstants.CC_MAST,
        };

        private static readonly Dictionary<int, string> typeNames = new Dictionary<int, string>
        {
            [MasterConstants.AGRP_MAST] = "Account Group",
            [MasterConstants.ACC_MAST] = "Account",
            [MasterConstants.CCGRP_MAST] = "Cost Centre Group",
            [MasterConstants.CC_MAST] = "Cost Centre",
            [MasterConstants.IGRP_MAST] = "Item Group",
            [MasterConstants.ITEM_MAST] = "Item",
            [MasterConstants.CUR_MAST] = "Currency",
            [MasterConstants.UNIT_MAST] = "Unit",
            [MasterConstants.BS_MAST] = "Bill Sundry",
            [MasterConstants.MCGRP_MAST] = "Warehouse Group",
            [MasterConstants.MC_MAST] = "Warehouse",
            [MasterConstants.BOM_MAST] = "Bill of Material",
            [MasterConstants.UNITCON_MAST] = "Unit Conversion",
            [MasterConstants.CURCON_MAST] = "Currency Conversion",
            [MasterConstants.BROKER_MAST] = "Salesman",
            [MasterConstants.BRANCH_MAST] = "Branch",
            [MasterConstants.TAX_CATEGORY_MAST] = "Tax Category",
            [MasterConstants.EMPLOYEE_MAST] = "Employee",
            [MasterConstants.EMP_GRP_MAST] = "Employee Group",
            [MasterConstants.SCHEME_MAST] = "Scheme",
            [MasterConstants.CONT_GRP_MAST] = "Contact Group",
            [MasterConstants.CONTACT_MAST] = "Contact",
        };

        private IMastConfigRepository repository;

        public MastConfigService()
        {
        }

        public MastConfigService(IMastConfigRepository repository)
        {
            this.repository = repository;
        }

        private IMastConfigRepository Repo => repository ?? (repository = ServiceRegistry.Resolve<IMastConfigRepository>());

        /// <summary>
        /// The master type of a name the configuration screen lists, else of a master type's name
        /// (the mapping screen lists Bill Sundry and Unit too); 0 for any other text.
        /// </summary>
        public int MasterName2Type(string name)
        {
            if (name != null && configTypes.TryGetValue(name.Trim(), out int type)) return type;
            foreach (var pair in typeNames)
            {
                if (string.Equals(pair.Value, name?.Trim(), StringComparison.OrdinalIgnoreCase)) return pair.Key;
            }
            return 0;
        }

        public string MasterType2Name(int masterType)
        {
            return typeNames.TryGetValue(masterType, out string name) ? name : string.Empty;
        }

        public MastConfigDTO Load(int masterType) => Repo.LoadConfig(masterType);

        public bool Save(MastConfigDTO config, ref string statusMessage) => Repo.SaveConfig(config, ref statusMessage);

        public bool HasOptionalFields(int vchType) => Repo.HasOptionalFields(vchType);
        public void SaveActionData(int vchType, bool actionData) => Repo.SaveActionData(vchType, actionData);
        public void SaveRetainPDCDateForVch(bool maintainPDC, bool reIssue, bool IsDefault) => Repo.SaveRetainPDCDateForVch(maintainPDC, reIssue, IsDefault);
        public void LoadRetainPDCDateForVch(out bool maintainPDC, out bool reIssue, out bool IsDefault) => Repo.LoadRetainPDCDateForVch(out maintainPDC, out reIssue, out IsDefault);
    }
}
