namespace Controller.DTOs
{
    public partial class ReportRowsDTO
    {
        // Columns 23-28 of a master listing row (004 Mast_ListingConfig names columns up to C28 for some
        // master types), beside C1..C22.
        public string C23 { get; set; }
        public string C24 { get; set; }
        public string C25 { get; set; }
        public string C26 { get; set; }
        public string C27 { get; set; }
        public string C28 { get; set; }
    }
}
