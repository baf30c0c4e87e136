using System;
using Controller.DTOs;

namespace Controller.Services
{
    public partial class InvoiceService
    {
        /// <summary>
        /// The item master of a voucher row as of the voucher date (the invoice and stock-journal
        /// screens pass it): the master by name, with tmpCode set to its master code.
        /// </summary>
        public ItemDTO getItemDetails(string itemName, DateTime vchDate)
        {
            ItemDTO item = getItemDetails(itemName);
            if (item != null && item.tmpCode == 0) item.tmpCode = item.Code;
            return item;
        }
    }
}
