/*
 * Data sync settings: load and save the central server config, set the sync status of all objects
 * and check one voucher's sync state. It also stores the silent HO offline config and reads
 * controls from HO, whose two flags come back through out parameters.
 */
using Controller.DTOs;

namespace Controller.Interfaces
{
    public interface IDataSyncBORepository
    {
        // Load Data Sync Central Server Configuration
        CentralServerConfigDTO LoadCentralServerConfig();
        void SaveCentralServerConfig(CentralServerConfigDTO dto);
        void UpdateSyncStatusOfAllObjectsInBO(bool isRestrictSync);
        bool IsVoucherSynced(long vchCode);

        void ClearDataSyncForEntriesFromBO2HO();
        int GetBOMainDbVer();
        void SaveSilentHOOfflineConfig(bool enabled, string serverName);
        string LoadHOOfflineConfigStr();
        string LoadBOControlsFromHO(out bool isRestrictSync, out bool isAllowASRCYM);

        /// <summary>
        /// Re-arms the given voucher codes of series vsCode within dtFrom to dtTo and returns an
        /// int.
        /// </summary>
        int ReArmVouchersForHoSend(int vsCode, System.Collections.Generic.IReadOnlyList<long> VchCodes, System.DateTime dtFrom, System.DateTime dtTo);
    }
}
