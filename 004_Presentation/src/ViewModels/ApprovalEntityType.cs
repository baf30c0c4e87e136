// What an approval entry is about (with the members its callers use).
namespace Presentation.ViewModels
{
    public enum ApprovalEntityType
    {
        Master,
        Masters,
        Vouchers
    }
}
