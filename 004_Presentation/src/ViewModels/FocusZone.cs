// Which part of the notes screen has focus (with the members its callers use).
namespace Presentation.ViewModels
{
    public enum FocusZone
    {
        Grid,
        NotesText
    }
}
