using System;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>
        /// Queues a changed voucher/master record for cloud sync: one incremental entry (data type,
        /// voucher type or master group, code, operation) whose payload is the given JSON/XML text.
        /// A failure is returned in errorMessage and as false; the local save it follows stands.
        /// </summary>
        public static bool SaveVchMastDataForCloudSync(int dataType, int vchType, long guid, int operationType,
            bool syncStatus, string ioXml, ref string errorMessage, int entryMode, string isApiCall, bool isOfflineCache)
        {
            try
            {
                var repo = ServiceRegistry.Resolve<ICloudSyncRepository>();
                repo.SaveEntryInCloudSyncIncr(operationType, dataType, (int)guid, entryMode,
                    dataType == 3 ? "1" : "0", vchType, isApiCall ?? "", syncStatus);
                repo.SaveXMLForCloudSyncIncr(repo.GetLastCodeFromCloudSyncIncr(), ioXml ?? "");
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }
    }
}
