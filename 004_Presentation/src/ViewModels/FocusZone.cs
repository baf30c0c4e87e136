// Which part of the notes screen has focus (written for the build from the members its callers use).
namespace Presentation.ViewModels
{
    public enum FocusZone
    {
        Grid,
        NotesText
    }
}
