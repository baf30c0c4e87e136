using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// The popups the account and item master pages open when their view models ask for them: the
    /// yes/no options of a step (FrmMultiBoolOptions) and the category tagging (FrmTagMasterSeries).
    /// Each opens in the master's popup frame (open) and ends by closing it (close), which moves the
    /// master's validation chain on.
    /// </summary>
    internal static class AccountMasterPopups
    {
        /// <summary>Shows the captions with their values; on OK or back, apply gets the edited values.</summary>
        public static void ShowOptions(List<string> captions, List<object> values, string title,
            Action<List<object>> apply, Action<Page> open, Action close)
        {
            var page = new FrmMultiBoolOptions();
            page.ViewModel.Initialize(captions, values, title);
            page.ViewModel.CloseRequested += (s, e) => { apply(page.ViewModel.GetValues()); close(); };
            open(page);
        }

        /// <summary>
        /// Category tagging (1 account, 2 item categories): the names joined by ';' go in, and the
        /// saved names come back through apply; a cancel leaves them as they were.
        /// </summary>
        public static void ShowCategories(int categoryType, string categories, Action<string> apply, Action<Page> open, Action close)
        {
            var page = new FrmTagMasterSeries(categoryType);
            var pageVm = (FrmTagMasterSeriesViewModel)page.DataContext;
            pageVm.populateFromAccCatCol(categories);
            page.reloadGridFromViewModel();
            pageVm.RequestClose += (s, e) => { if (e.IsSaved) apply(pageVm.getAccCatCol()); close(); };
            open(page);
        }
    }
}
