using Controller.DTOs;

namespace Controller.Helpers
{
    public static partial class MasterHelper
    {
        /// <summary>
        /// The markup structure with this name; null when there is none. Markup structures are kept as
        /// discount-structure masters (MasterConstants.DS_MAST), so the same lookup serves both.
        /// </summary>
        public static DSMastDTO GetMarkupStructDetails(string structName) => GetDiscountStructDetails(structName);
    }
}
