using System.Collections.Generic;
using System.Linq;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    // Branch office side of the bulk master sync: the chosen masters already sent to the head office are marked as
    // not synced again, so the next "Exchange Data with Head Office" upload sends them once more.
    public partial class BulkUpdationToHOService
    {
        /// <summary>
        /// Re-queues the masters of each type (only those under the group and its sub-groups when grpCode > 0);
        /// returns how many masters were re-queued.
        /// </summary>
        public int ReQueueMasters(List<(int masterType, long grpCode)> selections)
        {
            var countRepo = ServiceRegistry.Resolve<IDataSyncBOCountRepository>();
            var masters = ServiceRegistry.Resolve<IMasterServiceRepository>();
            int count = 0;
            foreach (var (masterType, grpCode) in selections ?? new List<(int, long)>())
            {
                if (grpCode <= 0)
                {
                    count += countRepo.ReArmMastersByType(0, masterType);
                    continue;
                }
                var codes = masters.getAllChildsFromDataBase(grpCode, true, masterType) ?? new List<long>();
                if (codes.Count == 0) continue;
                countRepo.ReArmMasterSync(0, string.Join(",", codes.Distinct()));
                count += codes.Distinct().Count();
            }
            return count;
        }
    }
}
