// Which button closed a two-option or three/four-option dialog.
namespace Presentation.ViewModels
{
    public enum DialogResult
    {
        None,
        Primary,
        Secondary
    }

    public enum DialogResult3
    {
        None,
        Primary,
        Secondary,
        Tertiary,
        Quaternary
    }
}
