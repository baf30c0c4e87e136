using Controller.Constants;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    public static partial class FreezingService
    {
        /// <summary>
        /// Rereads the company's freeze configuration into the static fields the freeze checks read
        /// (CompSettings.FREEZE_INFO / FreezConfig, and DataFreezed4Account / FREEZE_STATUS, the
        /// account-balance freeze flag); the account freeze rows are read again on their next use.
        /// </summary>
        public static void ReloadFreezeConfig()
        {
            IFreezingRepository repo = ServiceRegistry.Resolve<IFreezingRepository>();
            var config = repo.LoadFreezeConfig();
            CompSettings.FREEZE_INFO = config;
            CompSettings.FreezConfig = config;
            CompSettings.DataFreezed4Account = CompSettings.FREEZE_STATUS = repo.LoadDataFreezed4Account();
            CompSettings.FREEZE_INFO_COLL = null;
        }
    }
}
