// Which bill details page is shown (with the members its callers use).
namespace Presentation.ViewModels
{
    public enum BillDetailsMode
    {
        PurchaseBill,
        ExportShippingBill
    }
}
