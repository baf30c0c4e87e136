// Which master the images/notes options page configures (with the members its callers use).
namespace Presentation.ViewModels
{
    public enum OptionsFormType
    {
        Account,
        Item
    }
}
