// Codes the stock journal names: the material centre master type and the reserved main
// store, the centre that totals the stock of a company that keeps no separate godowns (MasterConstants).
using Controller.Constants;

namespace Presentation.ViewModels
{
    public partial class frmStockJournalVchViewModel
    {
        private static class eMasters
        {
            public const int MaterialCentre = MasterConstants.MC_MAST;
        }

        /// <summary>
        /// Voucher types of a batch reference (VoucherConstants) as allowExpiredBatches weighs them: the vouchers that
        /// bring stock in (purchase, production; a journal or a material receipt memo of tran type 4, goods coming
        /// back, as VchHelper's sales return challan) and the notes.
        /// </summary>
        private enum voucherTypes
        {
            pReceipt = VoucherConstants.PURCHASE,
            Production = VoucherConstants.PRODUCTION,
            Jv = VoucherConstants.JOURNAL,
            memoInvoice = VoucherConstants.MATERIAL_RECEIPT,
            Credit_Note = VoucherConstants.CR_NOTE,
            Debit_Note = VoucherConstants.DR_NOTE,
        }

        private enum eDefaultMaterialCentre
        {
            TOTALISATION = MasterConstants.MC_MAIN_STORE,
        }
    }
}
