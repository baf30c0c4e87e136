// Looks of ButtonControl: Primary is the default, Secondary follows the theme
// resources; the other looks the screens name are drawn like Primary by ButtonControl.ApplyButtonStyle.
namespace Presentation.Controls
{
    public enum ButtonStyleType
    {
        Primary,
        Secondary,
        Filled,
        Transparent
    }
}
