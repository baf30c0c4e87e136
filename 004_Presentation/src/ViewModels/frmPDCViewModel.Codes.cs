using Controller.Constants;

namespace Presentation.ViewModels
{
    // Code tables frmPDCViewModel names, valued from the Controller constants they stand for.
    public partial class frmPDCViewModel
    {
        private static class BusyEnums
        {
            /// <summary>Master types (MasterConstants).</summary>
            public enum enumUniMaster { Account = MasterConstants.ACC_MAST }

            /// <summary>Voucher types (VoucherConstants).</summary>
            public enum enumVchType
            {
                Receipt = VoucherConstants.RECEIPT,
                Journal = VoucherConstants.JOURNAL,
                // No voucher type "double entry" exists among VoucherConstants; -1 matches no voucher, and such a
                // voucher would open in the double-entry screen through the last branch anyway.
                DoubleEntry = -1
            }

            /// <summary>Report option ids the PDC filter offers (RepOptions.OPT_*).</summary>
            public enum enumAllowedRepFilters
            {
                AnyDateFilter = RepOptions.OPT_ANY_START_DATE,
                CustomAction1 = RepOptions.OPT_CUSTOM_ACTION1,
                Master1 = RepOptions.OPT_MASTER_NAME1,
                Master2 = RepOptions.OPT_MASTER_NAME2
            }
        }
    }
}
