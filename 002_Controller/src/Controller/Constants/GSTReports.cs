namespace Controller.Constants
{
    /// <summary>
    /// GST return types (the record types the GST return data is kept under and the GST web service takes as
    /// reportType), as SaveGSTR2AViewModel and frmDownloadGSTReturnsViewModel number them; the GST return
    /// dashboard (FrmGSTReturnDashboard) is opened with one of them (the menu opens it with GSTR1, 136).
    /// </summary>
    public enum GSTReports
    {
        GSTR2A = 135,
        GSTR1 = 136,
        GSTR3B = 138,
        GSTR2B = 143,
        GSTR4A = 144,
        GSTR1A = 180,
        GSTR4 = 186,
        GSTR9 = 192,
    }
}
