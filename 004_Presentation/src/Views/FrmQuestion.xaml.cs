using System.Windows;
using System.Windows.Controls;
using Presentation.ViewModels;
using Presentation.Controls;

namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for FrmQuestion.xaml
    /// </summary>
    public partial class FrmQuestion : Page
    {
        private FrmQuestionViewModel vm;

        /// <summary>
        /// Shortcut for the non-popup form, since it passes isPopupMode as false.
        /// </summary>
        public FrmQuestion(string title, string message) : this(title, message, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the FrmQuestion class with popup mode support
        /// </summary>
        /// <param name="title">The title for the window</param>
        /// <param name="message">The message to display</param>
        /// <param name="isPopupMode">Whether to display in popup mode</param>
        public FrmQuestion(string title, string message, bool isPopupMode)
        {
            InitializeComponent();
            // Title, message and popup mode are all handed to the view model, which the page then
            // uses as its binding source.
            vm = new FrmQuestionViewModel(title, message, isPopupMode);
            this.DataContext = vm;
            // A popup host closes the popup itself; on a page, closing goes back.
            if (!isPopupMode) vm.RequestClose += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
        }
    }
}
