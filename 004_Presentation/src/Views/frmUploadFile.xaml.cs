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
        }
    }
}
