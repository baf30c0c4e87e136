namespace Controller.DTOs
{
    /// <summary>The reference number of a bill/order reference.</summary>
    public partial class ReferenceDTO
    {
        public string RefNo { get; set; }
    }
}
