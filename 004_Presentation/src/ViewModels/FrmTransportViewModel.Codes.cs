// Voucher type codes the transport details screen names: the codes of
// Controller.Constants.VoucherConstants. Service vouchers are the notes without items, which share the note codes
// (the screen's own comment: "Service voucher (17/18)"). Local purchase and the MRP-wise sale and purchase have no
// voucher type code in this tree; their values are no voucher type's, so no voucher matches them.
using Controller.Constants;

namespace Presentation.ViewModels
{
    public partial class FrmTransportViewModel
    {
        private enum VoucherTypeEnums
        {
            ePurchase = VoucherConstants.PURCHASE,
            eSalesReturn = VoucherConstants.SALE_RETURN,
            eSales = VoucherConstants.SALE,
            eDebitNote = VoucherConstants.DR_NOTE,
            eCreditNote = VoucherConstants.CR_NOTE,
            eSalesService = VoucherConstants.DR_NOTE,
            ePurchaseService = VoucherConstants.CR_NOTE,
            ePurchaseLocal = -1,
            eMRPSale = -2,
            eMRPPurchase = -3,
        }

        /// <summary>Groups of the general masters: the other material centres (warehouses) are the MC master.</summary>
        private enum GTGroupReferenceEnum
        {
            OtherMC = MasterConstants.MC_MAST,
        }
    }
}
