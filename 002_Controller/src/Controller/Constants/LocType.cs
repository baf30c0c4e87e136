namespace Controller.Constants
{
    /// <summary>
    /// Region of a GST transaction (VchGstSumDTO.LocType): Local = within the company's state (CGST+SGST),
    /// Central = another state (IGST), as the voucher screens read it.
    /// </summary>
    public enum LocType
    {
        Local = 0,
        Central = 1
    }
}
