using System.Collections.Generic;
using Controller.Interfaces;

namespace Controller.Services
{
    /// <summary>
    /// Keeps the vouchers put on hold in memory, keyed by the identity the user gave; they last
    /// until ClearAll (company close, year change, program exit).
    /// </summary>
    public class HoldVoucherService : IHoldVoucherService
    {
        private readonly Dictionary<string, object> holds = new Dictionary<string, object>();

        /// <summary>
        /// Puts a voucher on hold under an identity, replacing an earlier hold of that identity.
        /// </summary>
        public void Hold(string identity, object voucher)
        {
            lock (holds)
            {
                holds[identity ?? string.Empty] = voucher;
            }
        }

        public bool HasAnyHolds()
        {
            lock (holds)
            {
                return holds.Count > 0;
            }
        }

        public void ClearAll()
        {
            lock (holds)
            {
                holds.Clear();
            }
        }
    }
}
