using Controller.Constants;

namespace Presentation.ViewModels
{
    // Code tables the single-entry voucher view model names; the values are those of the existing
    // constants (INPUT_MODE, VoucherConstants, MasterConstants) and of the view model's own GST
    // nature list (getGSTNatureListCol / gstRecTypeNum2Str).
    public partial class CreateAccVchSingleEntryViewModel
    {
        /// <summary>Input modes of the voucher (_inputMode): 1 create, 2 modify.</summary>
        private enum VchProcess
        {
            CreateVoucher = INPUT_MODE.CREATE,
            ModifyVoucher = INPUT_MODE.MODIFY,
        }

        private enum IMode
        {
            Add = INPUT_MODE.CREATE,
            Modify = INPUT_MODE.MODIFY,
        }

        private static class VchDataInputMode
        {
            public const int Add = INPUT_MODE.CREATE;
            public const int Modify = INPUT_MODE.MODIFY;
        }

        // GST natures (gstRecTypeNum2Str): 0 not applicable; the sale-side advance natures are the
        // advance receipt (56) and its refund (57), which export advances use as well.
        private const int GSTRecNone = 0;
        private const int GSTRecSales = 56;
        private const int GSTRecSalesReturn = 57;
        private const int GSTRecExportSales = GSTRecSales;
        private const int GSTRecExportSalesReturn = GSTRecSalesReturn;

        /// <summary>Voucher types (VoucherConstants) the e-invoice and GST steps test; a sale challan is a material issue.</summary>
        private enum VchCode
        {
            SaleGST = VoucherConstants.SALE,
            SaleInvoice = VoucherConstants.SALE,
            SaleChallan = VoucherConstants.MATERIAL_ISSUE,
            DebitNote = VoucherConstants.DR_NOTE,
            CreditNote = VoucherConstants.CR_NOTE,
            Contra = VoucherConstants.CONTRA,
            Payment = VoucherConstants.PAYMENT,
            Receipt = VoucherConstants.RECEIPT,
            Journal = VoucherConstants.JOURNAL,
        }

        private static class MasterEnum
        {
            public const int M_Currencies = MasterConstants.CUR_MAST;
        }

        /// <summary>Grid columns of the entry grid (1 account, 2 amount).</summary>
        private enum ColIndex
        {
            AccountCol = 1,
            AmountCol = 2,
        }
    }
}
