using System;
using System.Linq;
using Controller.DTOs;
using Controller.Services;

namespace Controller.Helpers
{
    public static partial class MasterHelper
    {
        /// <summary>
        /// The details one of the item's multiple aliases carries: S1 the alias, I1 its basis, D3 its
        /// MRP, D4 its sale price of the main unit, D5 its quantity. Empty when the item has no such alias.
        /// </summary>
        public static udtGeneral GetDetailsFromMultipleAliasofItem(int itemCode, string alias)
        {
            var result = new udtGeneral();
            if (itemCode == 0 || string.IsNullOrWhiteSpace(alias)) return result;
            string itemName = masterCode2NameIfExist(itemCode);
            if (string.IsNullOrWhiteSpace(itemName)) return result;
            ItemDTO item = new ItemService().getItemByName(itemName);
            var entry = item?.MultipleItemAliases?.FirstOrDefault(a => string.Equals((a?.Alias ?? "").Trim(), alias.Trim(), StringComparison.OrdinalIgnoreCase));
            if (entry == null) return result;
            result.S1 = entry.Alias;
            result.I1 = entry.MultipleAliasBasis;
            result.D3 = entry.MRP;
            result.D4 = entry.SalePriceOfMU;
            result.D5 = entry.Qty;
            return result;
        }

        /// <summary>
        /// The unit is one the item is entered in: its main unit, its alternate unit, or its packing
        /// unit when it keeps one; a blank unit only when <paramref name="allowBlank"/>.
        /// </summary>
        public static bool ValidItemMainUnit(string itemName, string unit, bool allowBlank, ItemDTO itemMast)
        {
            if (string.IsNullOrWhiteSpace(unit)) return allowBlank;
            ItemDTO item = itemMast ?? (string.IsNullOrWhiteSpace(itemName) ? null : new ItemService().getItemByName(itemName));
            if (item == null) return false;
            bool same(string u) => !string.IsNullOrWhiteSpace(u) && string.Equals(u.Trim(), unit.Trim(), StringComparison.OrdinalIgnoreCase);
            return same(item.MainUnitName) || same(item.MainUnit) || same(item.AltUnitName) || same(item.AltUnit)
                || (item.PackingUnitReq && same(item.PackingUnitName));
        }
    }
}
