// The answers of the three-button Yes / No / Cancel message (PopupService.AskYesNoCancel /
// GetOption3 return these codes; 0 is a message closed without an answer).
namespace Presentation.Services
{
    public static class NewDialogResult
    {
        public const int Yes = 1;
        public const int No = 2;
        public const int Cancel = 3;
    }
}
