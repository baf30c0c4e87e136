using System;
using Controller.BusyObjects;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>
        /// Closing stock of an item in a material centre on the date, leaving out the voucher being edited
        /// (vchCode, 0 = none): the main-unit quantity is returned, the alternate-unit quantity comes back in altQty.
        /// Asked of the accounting engine's master services, as CBrHelp1's stock column does.
        /// </summary>
        public static double GetItemMCClosingBals(long itemCode, long mcCode, DateTime date, ref double altQty, long vchCode)
        {
            double alt;
            double main = Convert.ToDouble(BusyObj.ms.GetItemMCClosingBals(itemCode, mcCode, date, out alt, vchCode));
            altQty = alt;
            return main;
        }
    }
}
