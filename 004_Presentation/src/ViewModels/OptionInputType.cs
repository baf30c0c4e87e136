// Kind of input an option row takes (written for the build from the members its callers use).
namespace Presentation.ViewModels
{
    public enum OptionInputType
    {
        Bool,
        Text
    }
}
