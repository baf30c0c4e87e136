namespace Controller.DTOs
{
    /// <summary>
    /// ItemSerialNoDetail is the first commit's other name for an ItemSerialNoDataDTO row: it carries the same members.
    /// </summary>
    public partial class ItemSerialNoDetail : ItemSerialNoDataDTO
    {
    }
}
