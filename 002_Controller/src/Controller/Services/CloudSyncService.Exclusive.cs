using Controller.BusyObjects;

namespace Controller.Services
{
    public partial class CloudSyncService
    {
        /// <summary>Ends the engine's exclusive use of the company taken for a bulk upload (the engine's ResetExclusiveMode).</summary>
        public void ResetExclusiveMode()
        {
            dynamic fi = BusyObj.fi1;
            fi.ResetExclusiveMode();
        }
    }
}
