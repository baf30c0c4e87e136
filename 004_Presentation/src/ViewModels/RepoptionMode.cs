// Whether the options dialog prints one voucher or a batch (written for the build from the members its callers use).
namespace Presentation.ViewModels
{
    public enum RepoptionMode
    {
        Single,
        Bulk
    }
}
