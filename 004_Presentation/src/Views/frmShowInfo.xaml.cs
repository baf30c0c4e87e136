/*
 * Code-behind for an information page. It binds a view model and exposes PopupTitle and
 * Description, which read and write the view model's Title and Description. Its CloseAction
 * navigates back.
 */
using System.Windows;
using System.Windows.Controls;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class frmShowInfo : Page
    {
        private frmShowInfoViewModel vm;

        /// <summary>
        /// vm is assigned in the constructor, so both pass-through properties can be used any time
        /// after construction.
        /// </summary>
        public string PopupTitle
        {
            get { return vm.Title;  }
            set { vm.Title = value; }
        }

        public string Description
        {
            get { return vm.Description; }
            set { vm.Description = value; }
        }

        public frmShowInfo()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            // The view model starts with an empty string and receives its text later through these
            // properties.
            this.DataContext = new frmShowInfoViewModel("");
            vm = (frmShowInfoViewModel)this.DataContext;
            vm.CloseAction = () => Presentation.Services.NavigationService.Instance.GoBack();
        }

    }
}
