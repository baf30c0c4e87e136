using System.Windows.Controls;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// Main part of the invoice page (beside CreateInvoice.xaml and
    /// the other pieces of this class). The constructor takes the forms the menus, listings and
    /// helpers call: (vchType, mode[, vchCode, asChallan, prevYear, prevFyYear, usedForDuplicate,
    /// tag]). The view model holds the voucher.
    /// </summary>
    public partial class CreateInvoice : Page
    {
        private readonly CreateInvoiceViewModel viewModel;
        private readonly short _vchType;
        private readonly int _inputMode;
        private readonly long _vchCode;

        public CreateInvoice(short vchType, int mode, long vchCode = 0, bool asChallan = false, bool isPrevFyView = false,
            int prevFyYear = 0, bool usedForDuplicateVch = false, object tag = null)
        {
            InitializeComponent();
            _vchType = vchType;
            _inputMode = mode;
            _vchCode = vchCode;
            viewModel = new CreateInvoiceViewModel(vchType, mode, vchCode, asChallan, isPrevFyView, prevFyYear)
            {
                UsedForDuplicateVch = usedForDuplicateVch
            };
            DataContext = viewModel;
            viewModel.SaveRequested += (s, e) => SaveInvoice_Click(s, null);
            Tag = tag;
            Loaded += (s, e) => initItemGrid();
            // A typed percentage of a bill sundry gives its amount from the items' total; a typed amount stands.
            grdBillSundries.CellEditEnding += (s, e) =>
            {
                int col = grdBillSundries.Columns.IndexOf(e.Column);
                if (e.EditAction != DataGridEditAction.Commit || col == 0 || !(e.Row.Item is CreateInvoiceViewModel.BillSundryViewModel bs)) return;
                Dispatcher.BeginInvoke(new System.Action(() => { bs.AmtOverridden = col == 2; UpdateBSAmtsBasedOnAmt(); }), System.Windows.Threading.DispatcherPriority.Background);
            };
        }

        public CreateInvoiceViewModel ViewModel => viewModel;
    }
}
