using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>Drops the kept footprint (cached description) of the master, so it is built again from the master.</summary>
        public static void DeleteMastFootPrint(long mastCode)
        {
            ServiceRegistry.Resolve<IMasterServiceRepository>().deleteMastFootPrint(mastCode);
        }
    }
}
