// Kind of input an option row takes (with the members its callers use).
namespace Presentation.ViewModels
{
    public enum OptionInputType
    {
        Bool,
        Text
    }
}
