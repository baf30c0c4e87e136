namespace Controller.DTOs
{
    public partial class STPTMastDTO
    {
        /// <summary>The multi-tax of this type is charged through bill sundries, not item-wise (set on the voucher screen).</summary>
        public bool tmpTaxAppliedThroughBS { get; set; }
    }
}
