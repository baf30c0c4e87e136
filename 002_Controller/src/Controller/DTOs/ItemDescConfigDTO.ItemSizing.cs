namespace Controller.DTOs
{
    public partial class ItemDescConfigDTO
    {
        /// <summary>Whether the voucher takes item sizing information in the item description (the lines StartLine..EndLineForItemSizingInfo).</summary>
        public bool ItemSizingRequired { get; set; }
    }
}
