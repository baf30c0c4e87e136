// Which master the images/notes options page configures (written for the build from the members its callers use).
namespace Presentation.ViewModels
{
    public enum OptionsFormType
    {
        Account,
        Item
    }
}
