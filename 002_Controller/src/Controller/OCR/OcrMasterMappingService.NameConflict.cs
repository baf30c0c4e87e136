using Controller.Constants;
using Controller.Helpers;

namespace Controller.OCR
{
    public static partial class OcrMasterMappingService
    {
        /// <summary>
        /// The clash a master about to be created from a scanned name would make with an existing
        /// master of its kind (unit, item, account, bill sundry); empty when the name is free.
        /// </summary>
        public static string createNameConflict(OcrMasterKind kind, string ocrName, string name)
        {
            int masterType;
            string kindName;
            switch (kind)
            {
                case OcrMasterKind.Unit: masterType = MasterConstants.UNIT_MAST; kindName = "Unit"; break;
                case OcrMasterKind.Item: masterType = MasterConstants.ITEM_MAST; kindName = "Item"; break;
                case OcrMasterKind.BillSundry: masterType = MasterConstants.BS_MAST; kindName = "Bill Sundry"; break;
                default: masterType = MasterConstants.ACC_MAST; kindName = "Account"; break;
            }
            if (MasterHelper.MasterNameExist(name, masterType))
                return "A " + kindName + " named '" + name.Trim() + "' already exists (for '" + ocrName + "'); map it instead of creating it.";
            return string.Empty;
        }
    }
}
