// Which approval list is shown (written for the build from the members its callers use).
namespace Presentation.ViewModels
{
    public enum ApprovalMode
    {
        ToBeApproved,
        RejectedForUser
    }
}
