using Controller.Constants;

namespace Presentation.Views
{
    public partial class UpdateItemSalesPricefromPurchasePrice
    {
        /// <summary>
        /// Browse record types (HELP1) and master types the page's boxes use. The group box filters the items by
        /// their parent group (the view model compares it with ItemDTO.ParentGrpName), so it browses item groups.
        /// </summary>
        private static class BusyCockpit
        {
            internal static class RecordTypes
            {
                internal const int ItemGroup = MasterConstants.H1_IGRP;
            }

            internal static class Masters
            {
                internal const int ItemGroup = MasterConstants.IGRP_MAST;
                internal const int Item = MasterConstants.ITEM_MAST;
            }
        }
    }
}
