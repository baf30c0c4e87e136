using Controller.Constants;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Code names the batch entry screen compares with: voucher types (VoucherConstants' numbers;
    /// item opening stock is the opening-balance type, an inward branch transfer the stock transfer
    /// type), input modes, the batch warning settings (1 allow, 2 ask, 3 block, as
    /// frmStockJournalVch reads CompSettings.TreatDuplicateBatches) and the batch date formats
    /// (0 days, 1 months, 2 no date kept).
    /// </summary>
    public partial class BatchAtItemEntryViewModel
    {
        private enum VchTypes
        {
            StockItemOpening = VoucherConstants.OP_BAL,
            Purchase = VoucherConstants.PURCHASE,
            SalesReturn = VoucherConstants.SALE_RETURN,
            MaterialReceipt = VoucherConstants.MATERIAL_RECEIPT,
            BranchTransferIn = VoucherConstants.STOCK_TRANSFER,
            Production = VoucherConstants.PRODUCTION,
            StockJournal = VoucherConstants.STOCK_JOURNAL,
            Sales = VoucherConstants.SALE,
            PurchaseReturn = VoucherConstants.PURCHASE_RETURN,
            MaterialIssue = VoucherConstants.MATERIAL_ISSUE,
            PurchaseOrder = VoucherConstants.PURCHASE_ORDER,
        }

        private enum InputModes
        {
            Add = 1,
            Modify = 2,
            OrderBookingAdjustment = 3,
        }

        private enum TreatNegativeStock
        {
            Allow = 1,
            AlertAndAsk = 2,
            AlertAsError = 3,
        }

        private enum ExpDateFormat
        {
            DayWise = 0,
            MonthWise = 1,
            NoExpiry = 2,
        }
    }
}
