using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Interfaces;
using Controller.Printing.DTOs;
using Controller.Registry;

namespace Controller.Printing.Barcode_Printing.Services
{
    // Label rows for the items of vouchers (barcode printing from a voucher).
    public partial class BarCodeService
    {
        /// <summary>
        /// One label row per item of each voucher (all items, or those listed in req.itemCodes) that has item
        /// lines in it: the item's barcode data with barcodeQty the voucher's quantity of it, rounded up. The
        /// voucher lines keep quantities in the main unit, so unitType (main / alternate / ...) does not change them.
        /// </summary>
        public List<BCDataDTO> getBCPrintDataForVch(List<int> vchCodes, BCVchReqDTO req, int unitType)
        {
            var rows = new List<BCDataDTO>();
            var tran = ServiceRegistry.Resolve<ITranServicesRepository>();
            IEnumerable<int> items = req == null || req.allItems || req.itemCodes == null || req.itemCodes.Count == 0
                ? (getItemList() ?? new List<BCItemDetDTO>()).Select(i => i.Item_ID)
                : req.itemCodes;
            var itemList = items.Distinct().ToList();
            foreach (int vchCode in vchCodes ?? new List<int>())
            {
                foreach (int itemCode in itemList)
                {
                    var lines = tran.getTran2ItemDataForPricing(vchCode, itemCode, DateTime.MinValue, true);
                    double qty = lines?.Sum(l => Math.Abs(l.Qty)) ?? 0;
                    if (qty <= 0) continue;
                    BCDataDTO row = Repo.getBCData(itemCode) ?? new BCDataDTO { ItemId = itemCode };
                    row.barcodeQty = (int)Math.Ceiling(qty);
                    rows.Add(row);
                }
            }
            return rows;
        }
    }
}
