using System.Windows.Controls;
using System.Windows.Input;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// Accounting voucher page (written: the first commit has only its view model). The page shows
    /// the view model's header, entry grid, totals and narration; the view model does the work
    /// and opens its popups in CurrentPopupPage. F2 saves.
    /// </summary>
    public partial class CreateAccVchSingleEntry : Page
    {
        public CreateAccVchSingleEntryViewModel ViewModel { get; }

        public CreateAccVchSingleEntry(int vchType, int mode, long vchCode = 0, bool isPrevFyView = false, int prevFyYear = 0, object tag = null)
        {
            InitializeComponent();
            ViewModel = new CreateAccVchSingleEntryViewModel((short)vchType, mode, vchCode, isPrevFyView, prevFyYear);
            DataContext = ViewModel;
            Tag = tag;
            PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.F2 && ViewModel.SaveCommand != null && ViewModel.SaveCommand.CanExecute(null))
                {
                    ViewModel.SaveCommand.Execute(null);
                    e.Handled = true;
                }
            };
        }
    }
}
