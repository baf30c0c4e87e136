using Controller.DTOs;

namespace Controller.Services
{
    public partial class InvoiceService
    {
        /// <summary>The item master of the name (as ItemService reads it), null when there is no such item.</summary>
        public ItemDTO getItemDetails(string itemName) => string.IsNullOrWhiteSpace(itemName) ? null : new ItemService().getItemByName(itemName);
    }
}
