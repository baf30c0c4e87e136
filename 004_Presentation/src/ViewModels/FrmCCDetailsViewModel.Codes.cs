using Controller.Constants;

namespace Presentation.ViewModels;

public partial class FrmCCDetailsViewModel
{
    /// <summary>
    /// The code tables the cost-centre details screen names: voucher types (VoucherConstants codes)
    /// and the master kind its names are looked up under.
    /// </summary>
    private static class DBConstants
    {
        /// <summary>
        /// JournalAdj, OpeningStkAdj, StockIn, OpeningOrderAdj and OpeningDraftAdj are adjustment and
        /// opening kinds that no voucher type of this program has (VoucherConstants has no code for
        /// them, and OP_BAL is the opening-balance voucher, not an adjustment): they carry -1, which no
        /// voucher carries, so the accounting-voucher test never matches them.
        /// </summary>
        internal enum VchType
        {
            Purchase = VoucherConstants.PURCHASE,
            SalesReturn = VoucherConstants.SALE_RETURN,
            PurchaseReturn = VoucherConstants.PURCHASE_RETURN,
            Contra = VoucherConstants.CONTRA,
            Journal = VoucherConstants.JOURNAL,
            DebitNote = VoucherConstants.DR_NOTE,
            CreditNote = VoucherConstants.CR_NOTE,
            Payment = VoucherConstants.PAYMENT,
            JournalAdj = -1,
            OpeningStkAdj = -1,
            StockIn = -1,
            OpeningOrderAdj = -1,
            OpeningDraftAdj = -1,
        }

        /// <summary>
        /// The screen looks cost centres up by this kind (CheckCCMasterControl: "Cost Center ... is not
        /// allowed"), so its CC is the cost centre master.
        /// </summary>
        internal enum MasterType
        {
            CreditCardCompany = MasterConstants.CC_MAST,
        }
    }
}
