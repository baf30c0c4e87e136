using System;
using Controller.DTOs;
using Controller.Constants;

namespace Controller.Services
{
    public partial class InvoiceService
    {
        /// <summary>Asks the screen to pick the MRP (and sale price) of a row; true when one was picked.</summary>
        public delegate bool ShowPickMRPDialogDelegate(ItemMRPInput input);

        /// <summary>The MRP dialog's input for a voucher row: the row's item, MRP and sale price, the side of the stock and the date.</summary>
        public ItemMRPInput PrepareMRPInput(int row, int vchType, int tranType, ItemDetail itemDetail, VchConfigDTO vchConfig,
            long vchSeriesCode, DateTime vchDate, string tranCurSymbol)
        {
            bool altCur = Helpers.CommonFnc.alternateCurrency(tranCurSymbol);
            return new ItemMRPInput
            {
                SrNo = row + 1,
                ItemName = itemDetail?.ItemName,
                ItemMRP = altCur ? (itemDetail?.ItemMRPAltCur ?? 0) : (itemDetail?.ItemMRP ?? 0),
                SalePrice = itemDetail?.SalesPrice ?? 0,
                SalesPriceReq = Constants.CompSettings.MaintainSalesPriceAlso,
                QtyIn = isQtyInward(vchType, tranType),
                tmpItemCode = itemDetail?.tmpItemMast?.tmpCode ?? 0,
                tmpMCCode = itemDetail?.tmpMCCode ?? 0,
                VchDate = vchDate
            };
        }

        /// <summary>
        /// For an item kept MRP-wise on an outward voucher: the screen is asked to pick the MRP the
        /// stock goes out at; a pick is copied to the row (rowAdded = 1). Returns whether the MRP
        /// dialog is still to be shown (nothing was picked).
        /// </summary>
        public bool ShowItemMRPWiseStock(int row, bool fromOrder, ItemDetail itemDetail, VchConfigDTO vchConfig, int vchType, int tranType,
            DateTime vchDate, string warehouseName, long vchCode, int inputMode, int consignmentType, string tranCurSymbol,
            out int rowAdded, ShowPickMRPDialogDelegate pickMRP)
        {
            rowAdded = 0;
            if (itemDetail == null || string.IsNullOrWhiteSpace(itemDetail.ItemName) || pickMRP == null) return true;
            ItemMRPInput input = PrepareMRPInput(row, vchType, tranType, itemDetail, vchConfig, 0, vchDate, tranCurSymbol);
            input.tmpMCCode = string.IsNullOrWhiteSpace(warehouseName) ? input.tmpMCCode
                : Helpers.MasterHelper.masterName2CodeIfExist(warehouseName, MasterConstants.MC_MAST);
            if (!pickMRP(input)) return true;
            if (Helpers.CommonFnc.alternateCurrency(tranCurSymbol)) itemDetail.ItemMRPAltCur = input.ItemMRP;
            else itemDetail.ItemMRP = input.ItemMRP;
            itemDetail.SalesPrice = input.SalePrice;
            rowAdded = 1;
            return false;
        }

        /// <summary>Stock comes in on purchases, sale returns, material receipts (other than the sale challan, tran type 4) and production.</summary>
        private static bool isQtyInward(int vchType, int tranType)
        {
            switch (vchType)
            {
                case Constants.VoucherConstants.PURCHASE:
                case Constants.VoucherConstants.SALE_RETURN:
                case Constants.VoucherConstants.PRODUCTION:
                case Constants.VoucherConstants.PURCHASE_ORDER:
                case Constants.VoucherConstants.PURCHASE_QUOTATION:
                case Constants.VoucherConstants.PURCHASE_INDENT:
                    return true;
                case Constants.VoucherConstants.MATERIAL_RECEIPT:
                    return tranType != 4;
                default:
                    return false;
            }
        }
    }
}
