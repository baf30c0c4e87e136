// State of a bank statement line in reconciliation (with the members its callers use).
namespace Presentation.ViewModels
{
    public enum ReconRowState
    {
        Unmatched,
        Clearable,
        NeedsReview,
        AlreadyReconciled
    }
}
