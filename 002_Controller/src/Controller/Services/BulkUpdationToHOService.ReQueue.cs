using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    // Branch office side of the bulk voucher sync: the chosen vouchers already sent to the head office are marked as
    // not synced again (IDataSyncBORepository.ReArmVouchersForHoSend), so the next "Exchange Data with Head Office"
    // upload sends them once more.
    public partial class BulkUpdationToHOService
    {
        private static IDataSyncBORepository boRepo => ServiceRegistry.Resolve<IDataSyncBORepository>();

        /// <summary>
        /// Re-queues the vouchers dated fromDate..toDate of each voucher type in its chosen series (every series of the
        /// type when none is chosen); returns how many vouchers were re-queued.
        /// </summary>
        public int ReQueueVouchers(IList<(int vchType, IList<long> seriesCodes)> selections, DateTime fromDate, DateTime toDate)
        {
            int count = 0;
            foreach (var (vchType, seriesCodes) in selections ?? new List<(int, IList<long>)>())
            {
                IEnumerable<long> series = seriesCodes != null && seriesCodes.Count > 0
                    ? seriesCodes
                    : new MasterService().loadAllVchSeries(false, vchType).Select(s => (long)s.TmpCode);
                foreach (long code in series.Distinct())
                    count += boRepo.ReArmVouchersForHoSend((int)code, null, fromDate, toDate);
            }
            return count;
        }
    }
}
