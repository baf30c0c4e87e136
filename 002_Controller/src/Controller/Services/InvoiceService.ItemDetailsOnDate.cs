using System;
using Controller.Constants;
using Controller.DTOs;

namespace Controller.Services
{
    public partial class InvoiceService
    {
        /// <summary>
        /// The item master of a voucher row as of the voucher date (the invoice and stock-journal
        /// screens pass it): the master by name, with tmpCode set to its master code; with date-wise
        /// pricing, its prices are the head office's in force on the date.
        /// </summary>
        public ItemDTO getItemDetails(string itemName, DateTime vchDate)
        {
            ItemDTO item = getItemDetails(itemName);
            if (item != null && item.tmpCode == 0) item.tmpCode = item.Code;
            if (item != null && CompSettings.EnableDatewisePricing) new MasterService().getUpdatedItemMastDateWisePricing(item, vchDate);
            return item;
        }
    }
}
