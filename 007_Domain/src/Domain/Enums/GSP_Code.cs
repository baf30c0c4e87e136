namespace Domain.Enums
{
    /// <summary>
    /// GST Suvidha Providers as GWSService.gspSelectionService returns them: 4 is GST Cafe (the download screen's
    /// "GST CAFE (gspCode == 4)", with its OTP request and token exchange); 3 is the other gateway, which retries an
    /// upload with a newly entered OTP (0: none chosen).
    /// </summary>
    public enum GSP_Code
    {
        complybooks = 3,
        gstcafe = 4
    }
}
