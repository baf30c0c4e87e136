// Whether masters or vouchers are being authorised (with the members its callers use).
namespace Presentation.ViewModels
{
    public enum AuthorisationMode
    {
        Master,
        Voucher
    }
}
