namespace Controller.Constants
{
    /// <summary>
    /// Audit status of a voucher as InvoiceService.getAuditStatus gives it: the voucher screens treat only 1 as
    /// audited (CreateAccVchSingleEntry/DoubleEntry disable saving for it).
    /// </summary>
    public enum VchAuditStatus
    {
        Audited = 1
    }

    /// <summary>
    /// Bank-clearing status of a voucher as InvoiceService.getVchClearingStatus gives it: 0 = not reconciled
    /// (CreateAccVchDoubleEntry treats any other value as reconciled).
    /// </summary>
    public enum VchClearingStatus
    {
        UnClear = 0
    }
}
