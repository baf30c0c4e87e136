using System;
using Controller.BusyObjects;

namespace Controller.Services
{
    public partial class TranServices
    {
        /// <summary>
        /// Price a quantity of the item takes out of the material centre's stock on the date by the item's stock
        /// valuation method (FIFO, average ...), with mcQty the centre's stock to value it against and the voucher
        /// left out of the stock: the accounting engine values the stock (as it gives the closing balances).
        /// </summary>
        public double getItemMCPriceForQty(long itemCode, long mcCode, DateTime date, int stockValMethod, double mcQty, double qty, long vchCode)
        {
            return Convert.ToDouble(BusyObj.ms.GetItemMCPriceForQty(itemCode, mcCode, date, stockValMethod, mcQty, qty, vchCode));
        }
    }
}
