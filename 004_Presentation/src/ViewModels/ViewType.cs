// How the voucher listing shows its rows: one row per voucher or per item.
namespace Presentation.ViewModels
{
    public enum ViewType
    {
        VoucherWise,
        ItemWise
    }
}
