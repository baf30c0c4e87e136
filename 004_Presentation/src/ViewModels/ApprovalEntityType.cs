// What an approval entry is about (written for the build from the members its callers use).
namespace Presentation.ViewModels
{
    public enum ApprovalEntityType
    {
        Master,
        Masters,
        Vouchers
    }
}
