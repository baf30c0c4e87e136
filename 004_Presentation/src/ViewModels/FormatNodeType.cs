namespace Presentation.ViewModels
{
    /// <summary>
    /// Kinds of node in the print-format tree (FormatNodeViewModel): a voucher-type root, or a
    /// format under it.
    /// </summary>
    public enum FormatNodeType
    {
        VoucherTypeRoot,
        FormatLeaf
    }
}
