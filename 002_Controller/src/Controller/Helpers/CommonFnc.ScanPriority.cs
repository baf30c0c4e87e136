using System.Collections.Generic;
using System.Linq;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>
        /// What a code scanned at the POS voucher is matched against, in the order of the POS
        /// configuration's PriorityCol: 1 the item (always available), 2 the parameter BCN (multi
        /// parameter stock with BCN generation), 3 the serial number, 4 the batch.
        /// </summary>
        private static readonly Dictionary<int, string> posScanPriorities = new Dictionary<int, string>
        {
            { 1, "Item" },
            { 2, "Parameter BCN" },
            { 3, "Serial No." },
            { 4, "Batch No." }
        };

        public static string priorityConst2Str(int priority)
            => posScanPriorities.TryGetValue(priority, out string name) ? name : string.Empty;

        /// <summary>
        /// The priority constant of a caption (case ignored); 0 when the caption is none of them.
        /// </summary>
        public static int priorityStr2Const(string priority)
            => posScanPriorities.FirstOrDefault(p => string.Equals(p.Value, (priority ?? "").Trim(), System.StringComparison.OrdinalIgnoreCase)).Key;

        /// <summary>
        /// The default scanning order: every priority, in constant order.
        /// </summary>
        public static List<int> getDefaultPOSPriorityCol() => posScanPriorities.Keys.OrderBy(k => k).ToList();
    }
}
