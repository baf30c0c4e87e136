using System.Linq;

namespace Controller.Services
{
    public partial class InvoiceService
    {
        /// <summary>
        /// Brings an order still pending in the financial year fyYear into the open year (Select Pending
        /// Orders From Previous Year): an order of its type, series, number, date and party with the item
        /// lines still pending there, each at its pending quantity (the alternate one in proportion), so its references are pending here
        /// under its number. Its masters are found here by name. Refused when the order has nothing
        /// pending, or an order of its type, number and date is in the open year already.
        /// </summary>
        public bool carryForwardOrder(long vchCode, int fyYear, ref string errorMessage)
        {
            var pending = Repo.getPenOrderItemsInVchForYear(fyYear, vchCode)?.Items?.Values.ToDictionary(p => p.TLinNo);
            var dto = pending?.Count > 0 ? getInvoiceFromOtherFY(vchCode, 0, fyYear) : null;
            if (dto == null) { errorMessage = "Nothing of the order is pending."; return false; }
            if (Repo.lookupVchByVchNo(dto.VchNo, dto.VchType, 0, dto.Date) != null) { errorMessage = "Order " + dto.VchNo + " is in this year already."; return false; }
            dto.ItemEntries = dto.ItemEntries.Where(d => pending.ContainsKey(d.SrNo)).ToList();
            foreach (var d in dto.ItemEntries)
            {
                var p = pending[d.SrNo];
                if (d.Qty > 0) d.QtyAltUnit *= p.Quantity / d.Qty;
                d.Qty = d.QtyMainUnit = p.Quantity;
                d.Amt = d.NettAmount = p.Quantity * d.Price;
                d.tmpItemCode = d.tmpMCCode = 0;
            }
            dto.ItemDets = dto.ItemEntries;
            dto.VchCode = dto.tmpVchCode = 0;
            dto.tmpVchSeriesCode = dto.tmpMasterCode1 = dto.tmpOtherMCCode = 0;
            long code = 0;
            return createInvoice(dto, ref errorMessage, false, 0, ref code);
        }
    }
}
