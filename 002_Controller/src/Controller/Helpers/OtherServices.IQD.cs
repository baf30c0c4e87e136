using System;
using System.Collections.Generic;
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

        /// <summary>Saves the slabs (each carries its voucher type) as the master's structure with effect from the date.</summary>
        public void saveIQD(List<IQDData> iqdList, long masterCode, int vchType, int recType, DateTime wefDate)
            => itemRepository().saveIQD(iqdList, masterCode, recType, 0, wefDate);

        /// <summary>
        /// Date of the master's latest saved structure for the voucher type; null when none. The sets keep
        /// no branch, so branchCode does not narrow the search.
        /// </summary>
        public DateTime? GetLastDateForIQDAndPIR(int recType, long masterCode, int vchType, long branchCode)
            => itemRepository().GetLastDateForIQDAndPIR(vchType, masterCode, recType);
    }
}
