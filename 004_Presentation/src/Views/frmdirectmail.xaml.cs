using Presentation.ViewModels;
using System.Windows.Controls;

namespace Presentation.Views
{
    /// <summary>
    /// Send documents in email: recipients, account group, voucher type/series, dates,
    /// body format, To / CC / BCC / Subject, header-body-footer, attachments + Send.
    /// </summary>
    public partial class frmDirectMail : Page
    {
        private frmDirectMailViewModel vm;
        public frmDirectMail()
        {
            InitializeComponent();
            DataContext = new frmDirectMailViewModel();
            // The cast reads back the view model just assigned, so vm and DataContext are the same
            // instance.
            vm = (frmDirectMailViewModel)DataContext;
        }
    }
}
