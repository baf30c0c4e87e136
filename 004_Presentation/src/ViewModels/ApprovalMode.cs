// Which approval list is shown (with the members its callers use).
namespace Presentation.ViewModels
{
    public enum ApprovalMode
    {
        ToBeApproved,
        RejectedForUser
    }
}
