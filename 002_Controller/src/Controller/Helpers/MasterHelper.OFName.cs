using Controller.Constants;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Helpers
{
    public static partial class MasterHelper
    {
        /// <summary>
        /// Caption of the optional field whose values form the short master of masterType: the OF1_* ranges of
        /// MasterConstants hold the ten fields of items, accounts, material centres, employees, contacts and cost
        /// centres; the caption is the one the parent master's configuration gives the field. "" when none.
        /// </summary>
        public static string GetOFName(short masterType)
        {
            short[] bases = { MasterConstants.OF1_ITEM_MAST, MasterConstants.OF1_ACC_MAST, MasterConstants.OF1_MC_MAST,
                MasterConstants.OF1_EMP_MAST, MasterConstants.OF1_CONTACT_MAST, MasterConstants.OF1_CC_MAST };
            short[] parents = { MasterConstants.ITEM_MAST, MasterConstants.ACC_MAST, MasterConstants.MC_MAST,
                MasterConstants.EMPLOYEE_MAST, MasterConstants.CONTACT_MAST, MasterConstants.CC_MAST };
            for (int i = 0; i < bases.Length; i++)
            {
                int index = masterType - bases[i];
                if (index < 0 || index > 9) continue;
                var config = ServiceRegistry.Resolve<IMastConfigRepository>().LoadConfig(parents[i]);
                return config?.OF != null && index < config.OF.Length ? (config.OF[index] ?? "") : "";
            }
            return "";
        }
    }
}
