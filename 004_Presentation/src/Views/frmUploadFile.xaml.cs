using System.Windows.Controls;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// The first commit has no view for this screen: this is its plainest working form. It hosts
    /// frmUploadFileViewModel (the bank-reconciliation landing page: totals and the uploaded statements, filled by
    /// ApplyLanding) and goes back when the view model asks to close.
    /// </summary>
    public partial class frmUploadFile : Page
    {
        private readonly frmUploadFileViewModel vm;

        public frmUploadFile()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new frmUploadFileViewModel();
            DataContext = vm;
            vm.CloseRequested += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
            vm.ImportRequested += (s, e) => importStatement();
        }

        /// <summary>
        /// Import: the bank statement file the user picks goes to the statement details page
        /// (bank account, bank name), from which the reconciliation goes on.
        /// </summary>
        private void importStatement()
        {
            var dlg = new Microsoft.Win32.OpenFileDialog
            {
                Title = "Select Bank Statement",
                Filter = "Bank statements (*.pdf;*.xlsx;*.xls;*.csv)|*.pdf;*.xlsx;*.xls;*.csv|All files (*.*)|*.*"
            };
            if (dlg.ShowDialog() != true) return;
            var details = new frmAIBankRecoDetails(new frmBankRecoDetailsViewModel(dlg.FileName));
            details.RequestClose += (s, ok) => Presentation.Services.NavigationService.Instance.GoBack();
            Presentation.Services.NavigationService.Instance.NavigateTo(details);
        }
    }
}
