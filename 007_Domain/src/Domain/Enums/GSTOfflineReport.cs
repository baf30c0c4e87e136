namespace Domain.Enums
{
    /// <summary>
    /// GST return report types as the GST web service calls take them (reportType of GWSService.gspSelectionService
    /// and the download screen: GSTR-1 is 136).
    /// </summary>
    public enum GSTOfflineReport
    {
        GSTR1 = 136
    }
}
