namespace Controller.DTOs
{
    /// <summary>One HSN/SAC code of a portal search (frmSearchHSN): the code at its 2, 4, 6 and 8 digit levels and its description.</summary>
    public class HSNSearchResultDTO
    {
        public string HSN2 { get; set; }
        public string HSN4 { get; set; }
        public string HSN6 { get; set; }
        public string HSN8 { get; set; }
        public string Description { get; set; }
        public string Desc { get; set; }
    }
}
