// Which GST document form is shown (with the members its callers use).
namespace Presentation.ViewModels
{
    public enum EWayBillFormType
    {
        EWayBill,
        EInvoice
    }
}
