using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// Accounting voucher page. The page shows
    /// the view model's header, entry grid, totals and narration; the view model does the work
    /// and opens its popups in CurrentPopupPage. F2 saves; the print, e-mail and SMS its series
    /// sets follow a save.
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
            // The view model closes the page after a modified voucher is saved, after a delete and on quit.
            ViewModel.RequestClose += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
            // After a save, each step the view model queued (buildPendingSteps) opens the print options page for the
            // saved voucher, and the next one is asked for once the user is back. A modified voucher's page is closed
            // before its first step, so the step waits for that navigation to finish.
            ViewModel.AfterSaveActionRequested += (step, savedVchCode) => Dispatcher.BeginInvoke(new System.Action(() =>
                VoucherOutputPages.openStep(vchType, savedVchCode, (CreateAccVchDoubleEntryViewModel.AfterSaveActionType)(int)step, 1, isPrevFyView ? prevFyYear : 0, () =>
                {
                    if (ViewModel.HasPendingActions) ViewModel.dispatchNextPendingAction();
                })), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            // A committed cell goes to the view model under its grid column (1 account, 2 amount) once the
            // binding has taken it: the account balance, amounts and bill-by-bill details follow from it.
            grdEntries.CellEditEnding += (s, e) =>
            {
                if (e.EditAction != DataGridEditAction.Commit) return;
                int row = e.Row.GetIndex(), col = grdEntries.Columns.IndexOf(e.Column) + 1;
                string text = (e.EditingElement as TextBox)?.Text ?? "";
                Dispatcher.BeginInvoke(new System.Action(() => ViewModel.HandleColEntryDone(row, col, text)), System.Windows.Threading.DispatcherPriority.Background);
            };
            // The instrument columns show where the voucher keeps instrument details, the short narration unless the series skips it.
            void showColumns()
            {
                grdEntries.Columns[2].Visibility = grdEntries.Columns[3].Visibility = ViewModel.ShowInstrumentColumns ? Visibility.Visible : Visibility.Collapsed;
                grdEntries.Columns[4].Visibility = ViewModel.ShowShortNarrationColumn ? Visibility.Visible : Visibility.Collapsed;
            }
            showColumns();
            ViewModel.PropertyChanged += (s, e) => showColumns();
            // A header box the view model names (after the date with an automatic number, the cash/bank
            // account), and the series again when the page is cleared for the next voucher. The grid follows
            // Entries by its binding.
            ViewModel.FocusRequested += (s, field) => FieldFocus.To(this, field == "Series" ? "SeriesName" : field == "VchNo" ? "InvoiceNumber"
                : field == "NextAfterDate" ? "PaymentMode" : field, grdEntries);
            ViewModel.RequestReset += (s, e) => FieldFocus.To(this, "SeriesName", grdEntries);
            // The voucher image menu opens only where the view model offers it, with the image's stored state read afresh.
            BdrVchImage.ContextMenuOpening += (s, e) => { if (!ViewModel.IsVoucherImageMenuAvailable) e.Handled = true; else ViewModel.refreshVoucherImageInDbCache(); };
            // F2 in a popup of the page (optional fields) is the popup's own.
            PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.F2 && !ViewModel.IsPopupOpen && ViewModel.SaveCommand != null && ViewModel.SaveCommand.CanExecute(null))
                {
                    grdEntries.CommitEdit(DataGridEditingUnit.Row, true);   // the amount being typed counts
                    ViewModel.SaveCommand.Execute(null);
                    e.Handled = true;
                }
            };
        }
    }
}
