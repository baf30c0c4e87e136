namespace Controller.DTOs
{
    /// <summary>Whether the voucher type is configured for POS billing.</summary>
    public partial class VchConfigDTO
    {
        public bool PosBilling { get; set; }
    }
}
