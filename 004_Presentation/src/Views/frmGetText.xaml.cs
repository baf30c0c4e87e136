// The frmGetText view (see frmGetText.xaml). It hosts frmGetTextViewModel;
// as a page it goes back when the view model asks to close, as a popup its caller closes it.
using System;
using System.Windows.Controls;
using System.Windows.Threading;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class frmGetText : Page
    {
        public frmGetTextViewModel ViewModel { get; }

        public frmGetText(GetTextFormType formType, bool isPopupMode = false)
            : this(new frmGetTextViewModel(formType, isPopupMode))
        {
        }

        public frmGetText(frmGetTextViewModel viewModel)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            ViewModel = viewModel;
            DataContext = viewModel;
            // The back button of a popup raises CloseRequested; it ends the popup as a cancel.
            viewModel.CloseRequested += (s, e) => viewModel.FireRequestClose(false);
            // A page (not a popup) leaves the frame itself; popups are closed by whoever opened them.
            if (viewModel.ShowTopBar)
                viewModel.RequestClose += (s, success) => Presentation.Services.NavigationService.Instance.GoBack();
        }

        /// <summary>
        /// Shows the form as a popup and waits for it: the entered text, or null when cancelled.
        /// </summary>
        public static string ShowDialog(GetTextFormType formType, string initialValue)
        {
            var viewModel = new frmGetTextViewModel(formType, initialValue);
            var page = new frmGetText(viewModel);
            string result = null;
            var frame = new DispatcherFrame();
            viewModel.RequestClose += (s, success) =>
            {
                if (success) result = viewModel.GetResultValue();
                PopupService.Instance.Close();
                frame.Continue = false;
            };
            PopupService.Instance.Show(page);
            Dispatcher.PushFrame(frame);
            return result;
        }
    }
}
