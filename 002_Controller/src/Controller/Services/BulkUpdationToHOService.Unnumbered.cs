using System.Collections.Generic;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    public partial class BulkUpdationToHOService
    {
        /// <summary>
        /// The first (voucher type, series code) of the selection that still holds a voucher without a number
        /// (IDataSyncBOCountRepository.AnyUnnumberedVch); null when every chosen series is numbered. Such a
        /// voucher can not be matched at the head office, so the bulk send stops on it.
        /// </summary>
        public (int, long)? FirstUnnumbered(IList<(int vchType, IList<long> seriesCodes)> selections)
        {
            var repo = ServiceRegistry.Resolve<IDataSyncBOCountRepository>();
            foreach (var (vchType, seriesCodes) in selections ?? new List<(int, IList<long>)>())
                foreach (long code in seriesCodes ?? new List<long>())
                    if (repo.AnyUnnumberedVch(0, new List<long> { code })) return (vchType, code);
            return null;
        }
    }
}
