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
    public partial class CreateAccVchDoubleEntry : Page
    {
        public CreateAccVchDoubleEntryViewModel ViewModel { get; }

        public CreateAccVchDoubleEntry(int vchType, int mode, long vchCode = 0, bool isPrevFyView = false, int prevFyYear = 0, object tag = null)
        {
            InitializeComponent();
            ViewModel = new CreateAccVchDoubleEntryViewModel((short)vchType, mode, vchCode, isPrevFyView, prevFyYear);
            DataContext = ViewModel;
            Tag = tag;
            // The view model closes the page after a modified voucher is saved, after a delete and on quit.
            ViewModel.RequestClose += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
            // After a save, each step the view model queued (buildPendingSteps) opens the print options page for the
            // saved voucher, and the next one is asked for once the user is back. A modified voucher's page is closed
            // before its first step, so the step waits for that navigation to finish.
            ViewModel.AfterSaveActionRequested += (step, savedVchCode) => Dispatcher.BeginInvoke(new System.Action(() =>
                VoucherOutputPages.openStep(vchType, savedVchCode, step, 1, isPrevFyView ? prevFyYear : 0, () =>
                {
                    if (ViewModel.HasPendingActions) ViewModel.dispatchNextPendingAction();
                })), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            // A committed cell goes to the view model under its grid column (0 Dr/Cr, 3 account, 4 debit,
            // 5 credit, 6 instrument type, 7 instrument no. and 8 short narration; short narration is 6 where
            // the instrument columns are hidden) once the binding has taken it: the account balance, amounts and
            // bill-by-bill details follow from it.
            grdEntries.CellEditEnding += (s, e) =>
            {
                if (e.EditAction != DataGridEditAction.Commit) return;
                int[] cols = ViewModel.ShowInstrumentColumns ? new[] { 0, 3, 4, 5, 6, 7, 8 } : new[] { 0, 3, 4, 5, -1, -1, 6 };
                int row = e.Row.GetIndex(), col = cols[grdEntries.Columns.IndexOf(e.Column)];
                string text = (e.EditingElement as TextBox)?.Text ?? "";
                Dispatcher.BeginInvoke(new System.Action(() => ViewModel.HandleColEntryDone(row, col, text)), System.Windows.Threading.DispatcherPriority.Background);
            };
            // The instrument columns show where the voucher keeps instrument details, the short narration unless the series skips it.
            void showColumns()
            {
                grdEntries.Columns[4].Visibility = grdEntries.Columns[5].Visibility = ViewModel.ShowInstrumentColumns ? Visibility.Visible : Visibility.Collapsed;
                grdEntries.Columns[6].Visibility = ViewModel.ShowShortNarrationColumn ? Visibility.Visible : Visibility.Collapsed;
            }
            showColumns();
            ViewModel.PropertyChanged += (s, e) => showColumns();
            // Where the entry goes next: a header box the view model names, the narration once the voucher
            // balances (or after the last row), Save, a grid cell ((row, column) counted as the entry grid
            // counts them: row 1 is the first entry, column 2 the account), and the series
            // again when the page is cleared for the next voucher. The grid follows Entries by its binding.
            ViewModel.FocusRequested += (s, field) => FieldFocus.To(this, field == "Series" ? "SeriesName" : field == "VchNo" ? "InvoiceNumber" : field, grdEntries);
            ViewModel.RequestFocusToNextRow += (s, row) => FieldFocus.To(this, "Narration", grdEntries);
            ViewModel.RequestFocusToSave += (s, e) => FieldFocus.To(this, "SaveCommand", grdEntries);
            ViewModel.RequestFocusToGridCell += (s, cell) =>
            {
                int row = cell.Item1 - 1;
                if (row < 0 || row >= grdEntries.Items.Count) return;
                grdEntries.Focus();
                grdEntries.CurrentCell = new DataGridCellInfo(grdEntries.Items[row], grdEntries.Columns[1]);
                grdEntries.BeginEdit();
            };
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
