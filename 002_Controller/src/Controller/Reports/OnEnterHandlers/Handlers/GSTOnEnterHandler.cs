using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;

namespace Controller.Reports.OnEnterHandlers.Handlers
{
    /// <summary>
    /// Option building for the Enter choices of the consolidated RCM payable summary (RepIDs.RID_GST_RCM_SUM).
    /// </summary>
    public static class GSTOnEnterHandler
    {
        /// <summary>
        /// Options of the RCM detail report (RepIDs.RID_GST_RCM_DET) for a summary row: the summary's own
        /// options (same period and entry status) for the detail report; a row that names a master (party)
        /// narrows it to that master by name, as the RCM reports read MasterName1.
        /// </summary>
        public static RepOptionsDTO buildRCMDetRepOptions(RepOptionsDTO p_RepOpt, SROnEnterInfoDTO p_OnEnterInfo)
        {
            RepOptionsDTO repOpt = p_RepOpt.Clone();
            repOpt.RepID = RepIDs.RID_GST_RCM_DET;
            if (p_OnEnterInfo != null && p_OnEnterInfo.MasterCode > 0)
            {
                string name = MasterHelper.masterCode2NameIfExist(p_OnEnterInfo.MasterCode);
                if (!string.IsNullOrEmpty(name)) repOpt.MasterName1 = name;
            }
            return repOpt;
        }
    }
}
