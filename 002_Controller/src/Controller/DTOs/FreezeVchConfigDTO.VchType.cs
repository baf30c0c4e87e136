namespace Controller.DTOs
{
    public partial class FreezeVchConfigDTO
    {
        /// <summary>The voucher type of the row (the data-freezing screen's name for VchTypeId).</summary>
        public int VchType { get { return VchTypeId; } set { VchTypeId = value; } }
    }
}
