namespace Controller.DTOs
{
    /// <summary>
    /// Scheme detail line members the scheme master reads when it checks lines for duplicates: the item or
    /// item group the line applies on, the optional-field value, the second quantity/value of a range and
    /// the unit type (main/alternate) of a quantity basis.
    /// </summary>
    public partial class SchemeDetailDTO
    {
        public string ItemName { get; set; }
        public string IGRPName { get; set; }
        public string OFValue { get; set; }
        public double Qty1 { get; set; }
        public double Value1 { get; set; }
        public int UnitType { get; set; }
    }
}
