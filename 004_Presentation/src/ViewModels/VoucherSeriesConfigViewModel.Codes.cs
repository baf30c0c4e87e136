using Controller.Constants;

namespace Presentation.ViewModels
{
    public partial class VoucherSeriesConfigViewModel
    {
        /// <summary>
        /// Voucher types the series tree lists, with the codes of VoucherConstants. POS bills carry the sale
        /// code (as EnumVchType.POS); the debit / credit note adjustments are the Dr. / Cr. Note vouchers.
        /// </summary>
        private enum TranType
        {
            INDENT = VoucherConstants.PURCHASE_INDENT,
            SALEQUOT = VoucherConstants.SALE_QUOTATION,
            PURCHASEQUOT = VoucherConstants.PURCHASE_QUOTATION,
            PURCHASEORD = VoucherConstants.PURCHASE_ORDER,
            SALEORD = VoucherConstants.SALE_ORDER,
            SALE = VoucherConstants.SALE,
            POS = EnumVchType.POS,
            PURCHASE = VoucherConstants.PURCHASE,
            SALERETURN = VoucherConstants.SALE_RETURN,
            PURCHASERETURN = VoucherConstants.PURCHASE_RETURN,
            RECEIPT = VoucherConstants.RECEIPT,
            PAYMENT = VoucherConstants.PAYMENT,
            CONTRA = VoucherConstants.CONTRA,
            JOURNAL = VoucherConstants.JOURNAL,
            /// <summary>No voucher type of this name is in the tree (VoucherConstants, the voucher names): 0, which
            /// names no voucher type, so its node has no name and no series.</summary>
            FINALREPORT = 0,
            STOCKTRANSFER = VoucherConstants.STOCK_TRANSFER,
            PHYSICALSTOCK = VoucherConstants.PHYSICAL_STOCK,
            DEBITNOTEADJ = VoucherConstants.DR_NOTE,
            CREDITNOTEADJ = VoucherConstants.CR_NOTE,
        }

        /// <summary>Where a series was made (VchSeriesIDDTO.Source): 1 from the menu (tagged "SNM" in the tree, as the user master controls do).</summary>
        private static class VoucherSource
        {
            public const int MENU = 1;
        }

        /// <summary>Input modes the series and numbering pages open in.</summary>
        private enum EboSta : short
        {
            Add = CompSettings.INPUT_MODE_ADD,
            Modify = CompSettings.INPUT_MODE_MODIFY,
        }

        /// <summary>CompSettings.SeriesType: one voucher series shared by every device (MenuCodes.SeriesType).</summary>
        private static class VchSeriesType
        {
            public const int SAME_SERIES = SeriesType.Same;
        }

        /// <summary>What a delete of the series configuration removes: a voucher series (its master type).</summary>
        private static class VchSeriesConfigKind
        {
            public const int SERIES = MasterConstants.SERIES_MAST;
        }
    }
}
