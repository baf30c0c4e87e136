// What is copied from another company (with the members its callers use).
namespace Presentation.ViewModels
{
    public enum CopyCompanyMode
    {
        Config,
        MastersConfig,
        MastersConfigUsers
    }
}
