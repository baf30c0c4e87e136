namespace Controller.DTOs
{
    /// <summary>
    /// ItemSerialNoDetail is another name for an ItemSerialNoDataDTO row: it carries the same members.
    /// </summary>
    public partial class ItemSerialNoDetail : ItemSerialNoDataDTO
    {
    }
}
