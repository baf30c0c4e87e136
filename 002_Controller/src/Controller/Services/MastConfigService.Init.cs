using Controller.Constants;
using Controller.DTOs;

namespace Controller.Services
{
    public partial class MastConfigService
    {
        /// <summary>
        /// A blank configuration of the master type, for a type that has none saved yet: no optional fields
        /// (room for 20, the optional fields screen's rows), no additional information (3 columns while selecting,
        /// 4 lines below), lists showing name and alias.
        /// </summary>
        public MastConfigDTO InitConfig(int masterType) => new MastConfigDTO
        {
            MasterType = masterType,
            NoOfFld = 0,
            OF = new string[20],
            OFType = new int[20],
            MastSubDetails = new int[20],
            NAType = NATypeConstants.NA_BOTH,
            AddnInfo = new int[3],
            AddnInfoLen = new int[3],
            AddnInfoBtLines = new string[4],
            AddnInfoBtReq = false
        };

        /// <summary>
        /// False with the reason when the additional information columns are wider in total than the master
        /// list allows: 60 characters for accounts and employees, 55 for the other masters (the limits the
        /// configuration screen states).
        /// </summary>
        public bool CanBeSaved(MastConfigDTO config, ref string errorMessage)
        {
            int limit = config.MasterType == MasterConstants.ACC_MAST || config.MasterType == MasterConstants.EMPLOYEE_MAST ? 60 : 55;
            int total = 0;
            if (config.AddnInfoLen != null)
                foreach (int w in config.AddnInfoLen) total += w;
            if (total > limit)
            {
                errorMessage = "Total width of fields can not be greater than " + limit + " characters.";
                return false;
            }
            return true;
        }
    }
}
