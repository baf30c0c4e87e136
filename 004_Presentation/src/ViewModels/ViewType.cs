// How the voucher listing shows its rows (written for the build): one row per voucher or per item.
namespace Presentation.ViewModels
{
    public enum ViewType
    {
        VoucherWise,
        ItemWise
    }
}
