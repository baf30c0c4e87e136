using Controller.Constants;

namespace Presentation.ViewModels
{
    public partial class ItemSNQtyInViewModel
    {
        /// <summary>
        /// Voucher types this screen compares its input with. Its "purchase challan" entry is the
        /// opening one: the screen fixes it to the first day of the year, checks it against stored
        /// serials without a voucher, and locks it after the first year with the can't-change-opening
        /// message; the item master opens the screen for opening stock with the opening code.
        /// </summary>
        private enum VchType { PurchaseChallan = VoucherConstants.OP_BAL }

        /// <summary>Input modes (ItemSerialNoInputDTO.InputMode): 1 new entry, 2 modification.</summary>
        private enum SaveMode { New = 1, Modify = 2 }
    }
}
