namespace Controller.DTOs
{
    /// <summary>The deductee (payee) category code of one TDS category rate line.</summary>
    public partial class TDSCatDetDTO
    {
        public int PayeeCatCode { get; set; }
    }
}
