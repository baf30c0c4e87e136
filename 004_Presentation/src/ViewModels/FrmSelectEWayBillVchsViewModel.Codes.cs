// Code tables the e-way bill / e-invoice voucher selection names. The voucher type codes are
// those of Controller.Constants.VoucherConstants; the screen's other names are the vouchers that move goods under
// the code that carries them: a proforma sale invoice is a sale quotation, an advance receipt a receipt, a receipt
// note the material receipt (GRN), a rejection out the purchase return, and a packing list (multi-godown companies)
// the stock transfer between godowns.
using Controller.Constants;

namespace Presentation.ViewModels
{
    public partial class FrmSelectEWayBillVchsViewModel
    {
        private enum VchType
        {
            SaleInvoice = VoucherConstants.SALE,
            MatIss = VoucherConstants.MATERIAL_ISSUE,
            DebitNote = VoucherConstants.DR_NOTE,
            CreditNote = VoucherConstants.CR_NOTE,
            ProformaSaleInvoice = VoucherConstants.SALE_QUOTATION,
            AdvanceReceipt = VoucherConstants.RECEIPT,
            ReceiptNote = VoucherConstants.MATERIAL_RECEIPT,
            RejectionOut = VoucherConstants.PURCHASE_RETURN,
            PackingList = VoucherConstants.STOCK_TRANSFER,
        }

        /// <summary>Approval status of a voucher (Domain.Enums.ApprovalStatus): not approved yet = to be approved.</summary>
        private enum EnumMstApprovalStatus
        {
            Not_Approved = (int)Domain.Enums.ApprovalStatus.ToBeApproved,
        }
    }
}
