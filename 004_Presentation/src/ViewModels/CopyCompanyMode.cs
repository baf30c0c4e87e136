// What is copied from another company (written for the build from the members its callers use).
namespace Presentation.ViewModels
{
    public enum CopyCompanyMode
    {
        Config,
        MastersConfig,
        MastersConfigUsers
    }
}
