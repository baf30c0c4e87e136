namespace Controller.DTOs
{
    /// <summary>
    /// Setup file names and download links of the Tally-to-Busy and Marg-to-Busy data migration
    /// tools, as the BWS service gives them (SC_GET_TALLY_MARG_DOWNLOAD_DET).
    /// </summary>
    public class TallyMargDownloadDTO
    {
        public string tally2BusyExe { get; set; }
        public string tallyDownloadLink { get; set; }
        public string marg2BusyExe { get; set; }
        public string margDownloadLink { get; set; }
    }
}
