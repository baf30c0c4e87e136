// The navigation contract view models are handed (taken from NavigationService,
// which implements every member).
using System;
using System.Windows.Controls;

namespace Presentation.Services
{
    public interface INavigationService
    {
        event EventHandler<(string sibling, bool isPlus)> NavigatedBack;

        bool IsNavigating { get; }
        bool SuppressFieldValidation { get; set; }
        Type CurrentPageType { get; }
        object CurrentContent { get; }
        bool CanGoBack { get; }

        void Initialize(Frame mainFrame);
        bool NavigateTo(Page page);
        void NavigateToVchList(int vchType, bool isChallanMode = false);
        void NavigateToAndOnReturn(Page page, Action onReturn);
        void PushSideBarCode(string code, bool isPlus = false);
        void RemoveLastBackEntry();
        Page FindPage(Type pageType);
        void BringToFront(Page page);
        void SuspendPagePreview();
        void ResumePagePreview();
        void GoBack();
        bool IsCurrentPage(Type pageType);
        void SuppressNextQuitPrompt();
        void SuppressInitialEnterOnNextNavigation();
        void ClearContent();
        void ClearHistory();
        void ClosePage(Type pageType);
        void ClearAll();
    }
}
