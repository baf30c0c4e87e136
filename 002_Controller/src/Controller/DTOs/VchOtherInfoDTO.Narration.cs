namespace Controller.DTOs
{
    /// <summary>
    /// The voucher's two narration lines, as the voucher screens set them on the voucher's other
    /// info (CreateAccVchDoubleEntry/SingleEntry repeat data, AdvanceRCMJV, stock journal).
    /// </summary>
    public partial class VchOtherInfoDTO
    {
        public string Narration1 { get; set; }
        public string Narration2 { get; set; }
    }
}
