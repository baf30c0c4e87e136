// Which bill details page is shown (written for the build from the members its callers use).
namespace Presentation.ViewModels
{
    public enum BillDetailsMode
    {
        PurchaseBill,
        ExportShippingBill
    }
}
