using System;
using Controller.Constants;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    public partial class ItemService
    {
        /// <summary>
        /// Gives items generated aliases prefix + running number + suffix, the number starting at startCounter
        /// and going up by one for each item in name order: all items, or those under the item group (and its
        /// sub-groups). Items that have an alias keep it unless overwrite is set. progress is told each item
        /// done. Returns the items updated, the items considered, and why nothing could be done ("" otherwise).
        /// </summary>
        public (int updated, int totalItems, string errorMessage) autoGenerateItemAliases(bool allItems, long itemGroupCode,
            string prefix, string suffix, int startCounter, bool overwrite, Action<int, int> progress)
        {
            // The listing's group filter takes the group and the groups below it.
            int? group = allItems ? (int?)null : (int)itemGroupCode;
            var items = ServiceRegistry.Resolve<IMastListingRepository>()
                .getMastListPaged(MasterConstants.ITEM_MAST, 0, int.MaxValue, null, "All", group, null, "Name", true);
            if (items == null || items.Count == 0)
                return (0, 0, allItems ? "No items found." : "No items found under the selected item group.");

            int updated = 0;
            int counter = startCounter;
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                if (overwrite || string.IsNullOrWhiteSpace(item.Alias))
                {
                    string alias = (prefix ?? "") + counter + (suffix ?? "");
                    counter++;
                    if (Repo.updateItemAlias(item.Code, alias, out _)) updated++;
                }
                progress?.Invoke(i + 1, items.Count);
            }
            return (updated, items.Count, "");
        }
    }
}
