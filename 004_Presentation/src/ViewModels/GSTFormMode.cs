// Which GST documents the e-way bill / e-invoice voucher selection produces (with the members its callers use).
namespace Presentation.ViewModels
{
    public enum GSTFormMode
    {
        EWay,
        EInvoice,
        EInvoiceAndEWay
    }
}
