using Controller.Constants;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    public static partial class FreezingService
    {
        /// <summary>
        /// Rereads the company's freeze configuration into the static fields the freeze checks read
        /// (CompSettings.FREEZE_INFO / FreezConfig and FREEZE_STATUS, the account-balance freeze flag).
        /// </summary>
        public static void ReloadFreezeConfig()
        {
            IFreezingRepository repo = ServiceRegistry.Resolve<IFreezingRepository>();
            var config = repo.LoadFreezeConfig();
            CompSettings.FREEZE_INFO = config;
            CompSettings.FreezConfig = config;
            CompSettings.FREEZE_STATUS = repo.LoadDataFreezed4Account();
        }
    }
}
