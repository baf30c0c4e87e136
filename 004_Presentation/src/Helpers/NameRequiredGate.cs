using System;
using System.Windows;
using System.Windows.Input;
using Presentation.Controls;

namespace Presentation.Helpers
{
    /// <summary>
    /// Keeps a master screen's F12 (save and go on) from leaving while its name box is blank: the key
    /// is swallowed and onBlocked tells the user, unless the screen is navigating back (bypass) or
    /// one of its popups is open.
    /// </summary>
    public static class NameRequiredGate
    {
        public static void Attach(FrameworkElement page, QuaraNex nameBox, Func<bool> hasName, Action onBlocked,
            Func<bool> isNavigationBypass = null, Func<bool> isPopupOpen = null)
        {
            if (page == null || hasName == null) return;
            page.PreviewKeyDown += (s, e) =>
            {
                if (e.Key != Key.F12) return;
                if (isNavigationBypass?.Invoke() == true || isPopupOpen?.Invoke() == true) return;
                if (hasName()) return;
                e.Handled = true;
                onBlocked?.Invoke();
                nameBox?.Focus();
            };
        }
    }
}
