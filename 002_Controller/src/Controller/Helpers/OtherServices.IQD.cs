using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Helpers
{
    public partial class OtherServices
    {
        // Item quantity-wise price/discount structures (frmQtySlabDiscount) and the last-entry date the
        // date-wise pricing screens (frmQtySlabDiscount, frmPIRConfig) show, over the item repository's
        // IQD sets: a set belongs to a master (accNo) at a level (hierarchyCount = the screen's record
        // type) and holds rows per voucher type.
        private static IItemRepository itemRepository() => Controller.Registry.ServiceRegistry.Resolve<IItemRepository>();

        /// <summary>The slabs of the master's structure for the voucher type in force on the date (any date when null).</summary>
        public List<IQDData> loadIQD(int recType, long masterCode, int vchType, DateTime? wefDate)
            => itemRepository().loadIQD(vchType, masterCode, recType, wefDate) ?? new List<IQDData>();

        /// <summary>
        /// Saves the slabs of the voucher type as the master's structure with effect from the date; the set
        /// of the date keeps the other side's (sale or purchase) slabs of that date.
        /// </summary>
        public void saveIQD(List<IQDData> iqdList, long masterCode, int vchType, int recType, DateTime wefDate)
        {
            int other = vchType == VoucherConstants.PURCHASE ? VoucherConstants.SALE : VoucherConstants.PURCHASE;
            var kept = loadIQD(recType, masterCode, other, wefDate).Where(r => r.IQDWEF is DateTime d && d.Date == wefDate.Date);
            itemRepository().saveIQD((iqdList ?? new List<IQDData>()).Concat(kept).ToList(), masterCode, recType, 0, wefDate);
        }

        /// <summary>
        /// Date of the master's latest saved structure for the voucher type; null when none. Party-item
        /// structures (record types 1 to 4) are looked up for the branch; quantity-discount sets keep no
        /// branch.
        /// </summary>
        public DateTime? GetLastDateForIQDAndPIR(int recType, long masterCode, int vchType, long branchCode)
            => recType >= 1 && recType <= 4
                ? masterRepository().loadPIR(recType, masterCode, vchType, null, -1L, true, branchCode).Select(r => (DateTime?)r.PIRWEF).Max()
                : itemRepository().GetLastDateForIQDAndPIR(vchType, masterCode, recType);
    }
}
