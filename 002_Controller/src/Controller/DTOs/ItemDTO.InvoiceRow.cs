namespace Controller.DTOs
{
    public partial class ItemDTO
    {
        /// <summary>Notes given when the item was blocked (shown beside MasterBlocked, as AccountDTO.BlockedNotes).</summary>
        public string BlockedNotes { get; set; }

        /// <summary>Code of the unit the invoice row is entered in (main, alternate or packing unit).</summary>
        public int tmpUnitCode { get; set; }
    }
}
