using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;

namespace Controller.Services
{
    /// <summary>
    /// Item prices kept per branch and date (ItemDTO.MaintainMultiBranchDet rows, BranchWisePriceInfo) and the
    /// item's own price fields, as the item master (ItemMast) moves between them: a row built from the item's
    /// prices, the item's prices taken from a row, and the row in force on a date (the latest whose WEFDate is
    /// not after the date; with none, the item's prices stay as they are).
    /// </summary>
    public partial class MasterService
    {
        /// <summary>A price row of the branch holding the item's current prices.</summary>
        public BranchWisePriceInfo buildPriceInfoFromItemDTO(ItemDTO dto, long branchCode) => new BranchWisePriceInfo
        {
            tmpBranchCode = branchCode,
            tmpItemCode = dto.Code,
            SalePrice = dto.SalePrice,
            PurchasePrice = dto.PurchasePrice,
            MRP = dto.MRP,
            MinSalePrice = dto.MinSalePrice,
            SelfValPrice = dto.StockValPrice,
            SalePriceDU = dto.SalePriceDU,
            PurcPriceDU = dto.PurchasePriceDU,
            MinSalePriceDU = dto.MinSalePriceDU,
            SalePricePU = dto.SalePricePU,
            PurcPricePU = dto.PurcPricePU,
            SalesDiscount = dto.SalesDiscount,
            PurcDiscount = dto.PurcDiscount,
            SalesMarkup = dto.SaleMarkup,
            PurcMarkup = dto.PurcMarkup,
            CompoundSaleDiscount = dto.CompoundSalesDisc,
            CompoundPurcDiscount = dto.CompoundPurcDisc,
            CompoundSaleMarkup = dto.CompoundSalesMarkup,
            CompoundPurcMarkup = dto.CompoundPurcMarkup
        };

        /// <summary>The item's price fields set from the row.</summary>
        public void updateItemDataFromPriceDet(ItemDTO dto, BranchWisePriceInfo p)
        {
            dto.SalePrice = p.SalePrice;
            dto.PurchasePrice = p.PurchasePrice;
            dto.MRP = p.MRP;
            dto.MinSalePrice = p.MinSalePrice;
            dto.StockValPrice = p.SelfValPrice;
            dto.SalePriceDU = p.SalePriceDU;
            dto.PurchasePriceDU = p.PurcPriceDU;
            dto.MinSalePriceDU = p.MinSalePriceDU;
            dto.SalePricePU = p.SalePricePU;
            dto.PurcPricePU = p.PurcPricePU;
            dto.SalesDiscount = p.SalesDiscount;
            dto.PurcDiscount = p.PurcDiscount;
            dto.SaleMarkup = p.SalesMarkup;
            dto.PurcMarkup = p.PurcMarkup;
            dto.CompoundSalesDisc = p.CompoundSaleDiscount ?? "";
            dto.CompoundPurcDisc = p.CompoundPurcDiscount ?? "";
            dto.CompoundSalesMarkup = p.CompoundSaleMarkup ?? "";
            dto.CompoundPurcMarkup = p.CompoundPurcMarkup ?? "";
        }

        /// <summary>The item's price fields set from the branch's date-wise row in force today.</summary>
        public void updateItemDataFromPriceDetDateWise(ItemDTO dto, List<BranchWisePriceInfo> rows, long branchCode)
        {
            var p = rowInForce(rows?.Where(r => r.tmpBranchCode == branchCode), DateTime.Today);
            if (p != null) updateItemDataFromPriceDet(dto, p);
        }

        /// <summary>The item's price fields set from its head-office date-wise row in force on the date.</summary>
        public void getUpdatedItemMastDateWisePricing(ItemDTO dto, DateTime asOfDate)
        {
            var p = rowInForce(dto.MaintainMultiBranchDet?.Where(r => r.tmpBranchCode == 0), asOfDate);
            if (p != null) updateItemDataFromPriceDet(dto, p);
        }

        /// <summary>
        /// The item's date-wise multiple price lists put in date order with one set per date (of sets entered for
        /// the same date the last one stays); with a date given (not DateTime.MinValue), sets taking effect after it
        /// are left out.
        /// </summary>
        public void getUpdatedItemMastMultiPricesDateWise(ItemDTO dto, DateTime asOfDate)
        {
            dto.SaleMultiPrices = byDate(dto.SaleMultiPrices, s => s.WEFDate, asOfDate);
            dto.PurcMultiPrices = byDate(dto.PurcMultiPrices, p => p.WEFDate, asOfDate);
        }

        private static BranchWisePriceInfo rowInForce(IEnumerable<BranchWisePriceInfo> rows, DateTime date)
            => rows?.Where(r => r.WEFDate <= date).OrderBy(r => r.WEFDate).LastOrDefault();

        private static List<T> byDate<T>(List<T> sets, Func<T, DateTime> wef, DateTime asOfDate)
        {
            if (sets == null) return null;
            return sets.Where(x => asOfDate == DateTime.MinValue || wef(x) <= asOfDate)
                .GroupBy(wef).Select(g => g.Last()).OrderBy(wef).ToList();
        }
    }
}
