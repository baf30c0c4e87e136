using System.Threading.Tasks;

namespace Controller.Services
{
    public partial class CSLoginService
    {
        /// <summary>
        /// Deletes the mobile-app data kept on the server under bdepId (see DeleteCloudSyncDataByBDEPIDAsync) and waits
        /// for the answer; false with the server's reason in errMsg.
        /// </summary>
        public bool DeleteCloudSyncDataByBDEPID(string bdepId, string password, ref string errMsg)
        {
            var (success, message) = Task.Run(() => DeleteCloudSyncDataByBDEPIDAsync(bdepId, password)).GetAwaiter().GetResult();
            errMsg = message;
            return success;
        }
    }
}
