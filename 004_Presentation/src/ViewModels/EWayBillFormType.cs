// Which GST document form is shown (written for the build from the members its callers use).
namespace Presentation.ViewModels
{
    public enum EWayBillFormType
    {
        EWayBill,
        EInvoice
    }
}
