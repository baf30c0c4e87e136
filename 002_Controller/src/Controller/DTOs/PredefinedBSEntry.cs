namespace Controller.DTOs
{
    /// <summary>
    /// DTO for predefined bill-settlement entry data.
    /// </summary>
    public partial class PredefinedBSEntry
    {
        public string PreDefinedID { get; set; }
        public string BName { get; set; }
        public string Name { get; set; }
    }
}
