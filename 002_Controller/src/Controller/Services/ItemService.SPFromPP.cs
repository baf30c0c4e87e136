using System.Collections.Generic;
using Controller.DTOs;
using Controller.Helpers;

namespace Controller.Services
{
    public partial class ItemService
    {
        /// <summary>
        /// Writes the sale prices worked out from a voucher's purchase prices (ItemDetail.SalesPrice, in the row's
        /// unit) into the item masters: the main, alternate or packing unit's sale price by the row's unit (the
        /// main unit's for any other unit), with the item's purchase-price basis; with updateMSP the minimum sale
        /// price of that unit too. Rows without a sale price are skipped. Returns how many items were updated;
        /// itemCode gets the names of the items that could not be saved (blank when all were).
        /// </summary>
        public int updateSPFromPPInItemMaster(List<ItemDetail> items, int basis, bool updateMSP, InvoiceDTO vch, ref string itemCode)
        {
            int updated = 0;
            var failed = new List<string>();
            foreach (ItemDetail item in items ?? new List<ItemDetail>())
            {
                if (item == null || CommonFnc.BlankStr(item.ItemName) || CommonFnc.IfZero(item.SalesPrice)) continue;
                ItemDTO dto = getItemByName(item.ItemName);
                if (dto == null) { failed.Add(item.ItemName); continue; }

                double price = item.SalesPrice;
                if (CommonFnc.CompareStr(item.UnitName, dto.AltUnitName, false) == 0 && !CommonFnc.BlankStr(dto.AltUnitName))
                {
                    dto.SalePriceDU = price;
                    if (updateMSP) dto.MinSalePriceDU = price;
                }
                else if (CommonFnc.CompareStr(item.UnitName, dto.PackingUnitName, false) == 0 && !CommonFnc.BlankStr(dto.PackingUnitName))
                {
                    dto.SalePricePU = price;
                }
                else
                {
                    dto.SalePrice = price;
                    if (updateMSP) dto.MinSalePrice = price;
                }
                if (item.tmpItemMast != null)
                {
                    dto.SPFromPPBasis = basis;
                    dto.SPFromPPMode = item.tmpItemMast.SPFromPPMode;
                    dto.SPFromPPValue = item.tmpItemMast.SPFromPPValue;
                    dto.SPFromPPRoundOffLimit = item.tmpItemMast.SPFromPPRoundOffLimit;
                    dto.SPFromPPRoundOffNearestTo = item.tmpItemMast.SPFromPPRoundOffNearestTo;
                }
                string err = "";
                if (modifyItem(dto.Name, dto, ref err)) updated++;
                else failed.Add(item.ItemName);
            }
            itemCode = failed.Count == 0 ? "" : "Sales Price could not be saved for: " + string.Join(", ", failed);
            return updated;
        }
    }
}
