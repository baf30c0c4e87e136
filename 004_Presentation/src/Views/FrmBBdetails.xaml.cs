// Plain view over FrmBBdetailsViewModel (opened from the
// voucher screens as a popup and from menu M10-17-06).
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmBBdetails : Page
    {
        public FrmBBdetailsViewModel ViewModel { get; }

        // The voucher screens host it as a popup and handle CloseRequested themselves.
        public FrmBBdetails() : this(true)
        {
        }

        public FrmBBdetails(bool isPopup)
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);
            ViewModel = new FrmBBdetailsViewModel(isPopup);
            DataContext = ViewModel;
            PreviewKeyDown += page_PreviewKeyDown;
            LstPending.MouseDoubleClick += (s, e) => ViewModel.adjustAgainstPending(LstPending.SelectedIndex);
            LstPending.KeyDown += (s, e) => { if (e.Key == Key.Enter) { ViewModel.adjustAgainstPending(LstPending.SelectedIndex); e.Handled = true; } };
            // A committed row counts in the total at once.
            GrdReferences.RowEditEnding += (s, e) => Dispatcher.BeginInvoke(new System.Action(ViewModel.UpdateReferenceTotal), System.Windows.Threading.DispatcherPriority.Background);
            // OK reads the rows: a cell still being edited is committed first.
            ViewModel.BeforeValidate += (s, e) => { GrdReferences.CommitEdit(DataGridEditingUnit.Row, true); ViewModel.UpdateReferenceTotal(); };
            // Opened from the menu it is the main page: closing goes back.
            ViewModel.CloseRequested += (s, e) =>
            {
                if (Presentation.Services.NavigationService.Instance.CurrentContent == this)
                    Presentation.Services.NavigationService.Instance.GoBack();
            };
        }

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                if (ViewModel.OkCommand.CanExecute(null)) ViewModel.OkCommand.Execute(null);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                ViewModel.CancelAndClose();
                e.Handled = true;
            }
        }
    }
}
