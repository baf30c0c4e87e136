// Whether the options dialog prints one voucher or a batch (with the members its callers use).
namespace Presentation.ViewModels
{
    public enum RepoptionMode
    {
        Single,
        Bulk
    }
}
