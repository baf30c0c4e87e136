/*
 * Summarises a voucher type. IsRefTracking and IsTaxible are shorts rather than bools, and
 * IsReverseCharges is an int.
 */
namespace Controller.DTOs
{
    public partial class ShortMasterDTO
    {
        public string BalOrRef { get; set; }
        public long F_VchTypeID { get; set; }
        public short IsRefTracking { get; set; }
        public int IsReverseCharges { get; set; }
        public short IsTaxible { get; set; }
        public string VchTypeDesc { get; set; }
    }
}
