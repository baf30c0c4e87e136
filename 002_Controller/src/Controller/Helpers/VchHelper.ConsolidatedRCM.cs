using System;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Helpers
{
    public static partial class VchHelper
    {
        /// <summary>
        /// Number of consolidated RCM payable journal vouchers dated transDate (the RCM liability report
        /// opens the voucher itself when there is exactly one).
        /// </summary>
        public static int getNoOfConsolidatedRCMVch(DateTime transDate)
            => ServiceRegistry.Resolve<IVchListingRepository>().getNoOfConsolidatedRCMVch(transDate);
    }
}
