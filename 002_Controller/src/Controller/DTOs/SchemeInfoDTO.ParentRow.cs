namespace Controller.DTOs
{
    public partial class SchemeInfoDTO
    {
        /// <summary>Serial number (1-based) of the invoice row whose scheme added this free row.</summary>
        public int ParentRowSrNo { get; set; }
    }
}
