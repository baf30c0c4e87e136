namespace Controller.DTOs
{
    public partial class ReferenceDTO
    {
        /// <summary>A batch reference's conversion factor (alternate per main unit) of the batch, as BatchReference.BatchConFactor.</summary>
        public double tmpBatchConFactor { get; set; }
    }
}
