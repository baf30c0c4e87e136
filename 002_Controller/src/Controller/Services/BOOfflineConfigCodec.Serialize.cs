using Controller.DTOs;
using Newtonsoft.Json;

namespace Controller.Services
{
    public static partial class BOOfflineConfigCodec
    {
        /// <summary>
        /// The branch's sync configuration as the text kept in the branch's HO-offline config row
        /// (DataSyncBOConfigService.SaveSilentHOOfflineConfig, read back by LoadHOOfflineConfigStr):
        /// the configuration's members as JSON; "" for no configuration.
        /// </summary>
        public static string Serialize(HoBoSyncConfigDTO config)
            => config == null ? "" : JsonConvert.SerializeObject(config);
    }
}
