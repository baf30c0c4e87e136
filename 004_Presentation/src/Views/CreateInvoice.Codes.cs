// The code tables and grid column numbers the CreateInvoice pieces name and no
// file declares. The column numbers are those the pieces give in their comments (ClearSchemeFreeRowsInGrid:
// 1 item, 2 item code, 3 alias, 4 qty editor, 5 qty, 6 free qty, 7 unit, 8 alt qty, 9 alt unit,
// 10 con. factor, 11 batch ... 26 amount). The voucher type codes are VoucherConstants'.
using Controller.Constants;

namespace Presentation.Views
{
    public partial class CreateInvoice
    {
        private const int CONTROL_ALTUNIT = 10;      // con. factor editor of the alt unit
        private const int CONTROL_BATCHNO = 11;
        private const int CONTROL_EXPIRY = 12;
        private const int CONTROL_BCN = 13;
        private const int CONTROL_SERIALNO = 14;
        private const int CONTROL_COSTPRICE = 15;
        private const int CONTROL_MARGIN = 16;
        private const int CONTROL_PRICE = 17;
        private const int CONTROL_DISCOUNT = 18;
        private const int CONTROL_DISCAMT = 19;
        private const int CONTROL_MARKUP = 20;
        private const int CONTROL_MARKUPAMT = 21;
        private const int CONTROL_NETTPRICE = 22;
        private const int CONTROL_TAXABLEAMT = 23;
        private const int CONTROL_TAXPERCENT = 24;
        private const int CONTROL_TAXAMT = 25;
        private const int CONTROL_NETTAMT = 26;

        /// <summary>Voucher types under the names this screen uses (VoucherConstants' codes).</summary>
        private enum VchType
        {
            Purchase = VoucherConstants.PURCHASE,
            SalesReturn = VoucherConstants.SALE_RETURN,
            DespatchAdvice = VoucherConstants.MATERIAL_RECEIPT,
            Sales = VoucherConstants.SALE,
            PurchaseReturn = VoucherConstants.PURCHASE_RETURN,
            SalesChallan = VoucherConstants.MATERIAL_ISSUE,
            RepairIssue = VoucherConstants.MATERIAL_ISSUE,
            SalesOrder = VoucherConstants.SALE_ORDER,
            DebitNote = VoucherConstants.DR_NOTE,
        }

        /// <summary>Tran types of a sale voucher: 0 is the plain invoice (the pieces test TranType 0 for 9 and 10).</summary>
        private enum SalesTranTypes { Invoice = 0 }

        /// <summary>Tran types of a sale order: 0 is the plain order.</summary>
        private enum SalesOrderTranTypes { Invoice = 0 }

        /// <summary>Tran types of material issue/receipt: 3 and 4 are the challans, 6 the repair issue (the pieces test TranType 6).</summary>
        private enum IssueReceiptTranTypes { SaleChallan = 3, PurchaseChallan = 4, RepairIssue = 6 }

        /// <summary>The unit a default price applies to (ItemDTO.DefaultPricesAppliedOnSales/Purc: 1 = alternate unit).</summary>
        private enum PriceAppliedOn { MainUnit = 0, AltUnit = 1 }

        /// <summary>Discount/markup structure kinds (DSMast.DSType as DiscountMasterViewModel saves it).</summary>
        private enum DiscountStructType { Simple = 0, Compound = 1, Compulsory = 2 }

        /// <summary>Database providers held in GlobalVars.provider (Controller.Constants.Provider).</summary>
        private static class SoftwareTypeOption
        {
            public const int BM = Provider.access;
        }
    }
}
