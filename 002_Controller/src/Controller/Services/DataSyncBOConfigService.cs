using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    /// <summary>
    /// Branch-office data-sync settings (central server config and the BO sync state) for the screens and the
    /// sync timer, over the registered IDataSyncBORepository.
    /// </summary>
    public static class DataSyncBOConfigService
    {
        private static IDataSyncBORepository repo => ServiceRegistry.Resolve<IDataSyncBORepository>();

        public static CentralServerConfigDTO LoadCentralServerConfig() => repo.LoadCentralServerConfig();

        public static void SaveCentralServerConfig(CentralServerConfigDTO dto) => repo.SaveCentralServerConfig(dto);

        public static void UpdateSyncStatusOfAllObjectsInBO(bool isRestrictSync) => repo.UpdateSyncStatusOfAllObjectsInBO(isRestrictSync);

        public static void ClearDataSyncForEntriesFromBO2HO() => repo.ClearDataSyncForEntriesFromBO2HO();

        public static void SaveSilentHOOfflineConfig(bool enabled, string serverName) => repo.SaveSilentHOOfflineConfig(enabled, serverName);
    }
}
