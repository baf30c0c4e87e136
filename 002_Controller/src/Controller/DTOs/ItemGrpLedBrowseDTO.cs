namespace Controller.DTOs
{
    /// <summary>
    /// One row of a paged master list (MastListingService.getMastListPaged): the master's code and name;
    /// C1 is the list's first column, the name, as the import screens read it.
    /// </summary>
    public class ItemGrpLedBrowseDTO
    {
        public long Code { get; set; }
        /// <summary>The master code again, where the screens read a listing row's code as L1 (as in ReportRowsDTO).</summary>
        public long L1 { get; set; }
        public string Name { get; set; }
        public string C1 { get; set; }
    }
}
