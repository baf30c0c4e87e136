// Plain view over frmGSTInDrCrNoteViewModel (opened as a
// popup by the voucher screens and from the GST menu).
using System.Windows.Controls;
using System.Windows.Input;
using Controller.DTOs;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class frmGSTInDrCrNote : Page
    {
        public frmGSTInDrCrNoteViewModel ViewModel { get; }

        public frmGSTInDrCrNote()
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);
            ViewModel = new frmGSTInDrCrNoteViewModel();
            DataContext = ViewModel;
            PreviewKeyDown += page_PreviewKeyDown;
            // Opened from the menu it is the main page: closing goes back.
            ViewModel.CloseRequested += (s, e) => goBackIfMainPage();
            ViewModel.RequestClose += (s, e) => goBackIfMainPage();
            ViewModel.RequestShowGSTINStatus += showGSTINStatus;
        }

        /// <summary>
        /// Validate GSTIN: the GSTIN's details (kept ones shown) in a dialog; Update &amp; Back puts them
        /// into the party's name, address, state and type of dealer.
        /// </summary>
        private void showGSTINStatus(string gstin, int accCode, int acType, Microsoft.VisualBasic.Collection info)
        {
            var page = new frmGSTINDet { m_GSTIN = gstin, AccDetCol = info, GetDataOnQuit = true };
            page.ViewModel.SpecifyGSTIN = gstin;
            page.ViewModel.IsPopupMode = true;
            var stored = new udtGeneral();
            if (new Controller.Services.MasterService().checkGSTINStatusDetInBusyDB(gstin, ref stored)) page.SetData(stored, info);
            var dialog = new System.Windows.Window
            {
                Title = "GSTIN Details", Content = page, SizeToContent = System.Windows.SizeToContent.WidthAndHeight,
                Owner = System.Windows.Window.GetWindow(this) ?? System.Windows.Application.Current.MainWindow,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner
            };
            page.ViewModel.RequestCloseWithoutData += () => dialog.Close();
            page.ViewModel.RequestClose += (s, e) =>
            {
                var details = page.GetDataCol();
                if (details.Count > 0) ViewModel.ProcessGSTINValidationResult(details);
                dialog.Close();
            };
            dialog.ShowDialog();
        }

        /// <summary>Fills the screen from the voucher's GST summary.</summary>
        public void setData(VchGstSumDTO dto, int inputMode, int recType)
        {
            ViewModel.setData(dto, inputMode, recType);
            RefreshGrid();
        }

        /// <summary>Shows the adjustment rows again after the view model changed them.</summary>
        public void RefreshGrid()
        {
            ViewModel.CalculateTotals();
            GrdAdjustment.Items.Refresh();
        }

        /// <summary>
        /// An original invoice no. committed in a row is checked against the books (and a purchase's against
        /// the GSTR-2A B2B invoices) and fills the row's date, HSN/SAC and unit; refused, the edit stays open.
        /// </summary>
        private void grdAdjustment_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (e.EditAction != DataGridEditAction.Commit || e.Column.DisplayIndex != 0 || !(e.EditingElement is TextBox box)) return;
            if (!ViewModel.ValidateOrgInvNo(e.Row.GetIndex(), box.Text, (row, column, text) => { })) e.Cancel = true;
        }

        private void goBackIfMainPage()
        {
            if (Presentation.Services.NavigationService.Instance.CurrentContent == this)
                Presentation.Services.NavigationService.Instance.GoBack();
        }

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                if (ViewModel.SaveCommand.CanExecute(null)) ViewModel.SaveCommand.Execute(null);
                e.Handled = true;
            }
        }
    }
}
