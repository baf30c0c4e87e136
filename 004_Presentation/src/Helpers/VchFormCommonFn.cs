using System.Windows.Controls;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Helpers
{
    /// <summary>Steps the voucher screens share.</summary>
    public static class VchFormCommonFn
    {
        /// <summary>
        /// Closes the masters-to-map popup (the candidates found for the scanned names) that the voucher
        /// screen on show holds open; the screen's modal wait then ends.
        /// </summary>
        public static void closeCandidateResearchForm()
        {
            object screen = (NavigationService.Instance.CurrentContent as Page)?.DataContext;
            if (screen is CreateAccVchSingleEntryViewModel single) single.ClosePopup();
            else if (screen is CreateAccVchDoubleEntryViewModel twin) twin.ClosePopup();
        }
    }
}
