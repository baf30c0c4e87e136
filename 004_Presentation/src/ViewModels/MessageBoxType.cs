// Kinds of message the option dialogs (Frm2Option, Frm3Option...) colour themselves by.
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
