// The message popups a view model can be handed instead of PopupService.Instance
// (PopupService implements it, DiscountMasterViewModel and CreateTaxCategoryViewModel use it).
using System;
using Presentation.ViewModels;

namespace Presentation.Services
{
    public interface IPopupService
    {
        void ShowSuccess(string title, string message, Action onClose = null);
        void ShowWarning(string title, string message, Action onClose = null);
        void ShowError(string title, string message, Action onClose = null);
        void ShowMessageWithResult(MessageBoxType type, string title, string message,
            string primaryButtonText = "OK", string secondaryButtonText = "Close", Action<int> onResult = null);
    }
}
