namespace Controller.DTOs
{
    /// <summary>
    /// The item's description lines as one array, 1-based (Desc[1]..Desc[20]; Desc[0] is unused), as the
    /// item description screen reads and writes them beside Description1..Description10.
    /// </summary>
    public partial class ItemDescInfoDTO
    {
        public string[] Desc { get; set; } = new string[21];
    }
}
