using System.Windows;
using System.Windows.Controls;
using Presentation.ViewModels;
using Presentation.Services;



namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for frmUploadUserImage.xaml
    /// </summary>
    public partial class frmUploadUserImage : Page
    {
        public frmUploadUserImage(bool isPopupMode = false)
        {
            InitializeComponent();
            ThemeManager.Attach(this); // Attach the theme manager to the current window
            // The view model holds all state and the page keeps no reference to it. isPopupMode
            // passes straight through.
            var vm = new frmUploadUserImageViewModel(isPopupMode);
            this.DataContext = vm;
        }
    }
}
