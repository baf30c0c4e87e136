// Kinds of message the option dialogs (Frm2Option, Frm3Option...) colour themselves by (written for the build).
namespace Presentation.ViewModels
{
    public enum MessageBoxType
    {
        Information,
        Warning,
        Success,
        Attention
    }
}
