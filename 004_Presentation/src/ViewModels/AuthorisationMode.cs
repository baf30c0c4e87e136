// Whether masters or vouchers are being authorised (written for the build from the members its callers use).
namespace Presentation.ViewModels
{
    public enum AuthorisationMode
    {
        Master,
        Voucher
    }
}
