using System;
using System.Collections.Generic;
using Controller.Constants;
using Controller.Helpers;
using Controller.Printing.DTOs;
using Controller.Services;

namespace Controller.Printing.Barcode_Printing.Services
{
    // Label rows from the current stock and from a list of items (barcode printing from stock status and from an Excel sheet).
    public partial class BarCodeService
    {
        /// <summary>
        /// The items in stock (the named item only when one is named) at the named material centre (every centre when
        /// none is named) on date, PhyStock their stock; null when a named centre or item does not exist.
        /// </summary>
        public List<BCItemDetDTO> getItemStockList(string mcName, string itemName, DateTime date)
        {
            int mc = MasterHelper.MasterName2CodeIfExist(mcName, MasterConstants.MC_MAST);
            int item = MasterHelper.MasterName2CodeIfExist(itemName, MasterConstants.ITEM_MAST);
            if ((mc == 0 && !CommonFnc.BlankStr(mcName)) || (item == 0 && !CommonFnc.BlankStr(itemName))) return null;
            return Repo.getItemStockList(mc, item, date);
        }

        /// <summary>
        /// The label rows of (item, number of labels) pairs, the item named by its name or its barcode (alias), each
        /// row the item's barcode data with barcodeQty its number of labels; null, with notFound the item, when one
        /// names no item.
        /// </summary>
        public List<BCDataDTO> getBCDataForItems(IEnumerable<(string item, int qty)> rows, out string notFound)
        {
            notFound = null;
            var list = new List<BCDataDTO>();
            var masters = new MasterService();
            foreach (var (item, qty) in rows)
            {
                int code = masters.getMasterCodeByNameOrAlias((item ?? "").Trim(), MasterConstants.ITEM_MAST);
                BCDataDTO row = code > 0 ? Repo.getBCData(code) : null;
                if (row == null) { notFound = item; return null; }
                row.barcodeQty = qty;
                list.Add(row);
            }
            return list;
        }
    }
}
