using System.Windows;
using System.Windows.Controls;

namespace Presentation.Helpers
{
    /// <summary>A voucher screen that shows its popups in its own popup area.</summary>
    public interface IVchPopupHost
    {
        void ClosePopup();
    }

    /// <summary>Steps the voucher screens share.</summary>
    public static class VchFormCommonFn
    {
        /// <summary>
        /// Closes the masters-to-map popup (the candidates found for the scanned names) that the voucher
        /// screen on show in the main window holds open; the screen's modal wait then ends.
        /// </summary>
        public static void closeCandidateResearchForm()
        {
            findPopupHost(Application.Current?.MainWindow)?.ClosePopup();
        }

        /// <summary>The first page, in the window's frames, whose view model is a voucher screen with a popup area.</summary>
        private static IVchPopupHost findPopupHost(object node)
        {
            if (node is Page page && page.DataContext is IVchPopupHost host) return host;
            if (node is Frame frame) return findPopupHost(frame.Content);
            if (!(node is DependencyObject d)) return null;
            foreach (object child in LogicalTreeHelper.GetChildren(d))
            {
                IVchPopupHost found = findPopupHost(child);
                if (found != null) return found;
            }
            return null;
        }
    }
}
