/*
 * Runs the branch-side data sync settings page. The view model is bound as DataContext, its close
 * event navigates back, and its file-name request focuses TxtFileName. The constructor sets input
 * rules for each box and fills the auto-sync pick list. F2 and Escape are routed to the view
 * model's save and quit methods.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class frmConfigDataSyncBO : Page
    {
        private frmConfigDataSyncBOViewModel vm;

        public frmConfigDataSyncBO()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new frmConfigDataSyncBOViewModel();
            DataContext = vm;

            vm.RequestClose += (s, e) => { Services.NavigationService.Instance.GoBack(); };
            vm.RequestFocusFileName += (s, e) => { TxtFileName.Focus(); };

            initializeControls();
            PreviewKeyDown += page_PreviewKeyDown;
            Loaded += page_Loaded;
        }

        /// <summary>
        /// Chaining to this() means the view model already exists and all wiring is done before
        /// HandShakeDone is set.
        /// </summary>
        public frmConfigDataSyncBO(bool handShakeDone) : this()
        {
            vm.HandShakeDone = handShakeDone;
        }

        private void initializeControls()
        {
            TxtServerName.BoxType = Controls.QuaraNex.AllowedCharacter.Alphabets;
            TxtUserId.BoxType = Controls.QuaraNex.AllowedCharacter.Alphabets;

            TxtPassword.BoxType = Controls.QuaraNex.AllowedCharacter.Alphabets;
            TxtPassword.IsPassword = true;
            TxtPassword.PasswordChar = '*';

            TxtCompanyCode.BoxType = Controls.QuaraNex.AllowedCharacter.Alphabets;
            TxtBranchNameAlias.BoxType = Controls.QuaraNex.AllowedCharacter.Alphabets;
            TxtBranchNameAlias.MaxChar = 255;

            TxtUserNameForLogin.BoxType = Controls.QuaraNex.AllowedCharacter.Alphabets;
            TxtUserNameForLogin.MaxChar = 20;

            TxtFileName.BoxType = Controls.QuaraNex.AllowedCharacter.Alphabets;
            TxtFileName.MaxChar = 255;

            TxtPeriodicity.BoxType = Controls.QuaraNex.AllowedCharacter.Numerals;
            TxtPeriodicity.MaxChar = 3;
            TxtPeriodicity.MaxDecimal = 0;

            TxtEnableAutoSync.BoxType = Controls.QuaraNex.AllowedCharacter.List;
            // MaxElmt is taken from the option count at construction and is not refreshed if the
            // list changes later.
            TxtEnableAutoSync.MaxElmt = vm.AutoSyncOptions.Count;
            LstEnableAutoSync.Visibility = Visibility.Visible;
            // Items must be empty before ItemsSource is assigned, or WPF throws
            // InvalidOperationException.
            LstEnableAutoSync.Items.Clear();
            LstEnableAutoSync.ItemsSource = vm.AutoSyncOptions;
            TxtEnableAutoSync.UpdateListBox(LstEnableAutoSync);
            TxtEnableAutoSync.ShowListAtStartup = true;
        }

        private void page_Loaded(object sender, RoutedEventArgs e)
        {
            TxtServerName.Focus();
        }

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Both keys are marked handled so child boxes never receive them. Escape goes through
            // QuitRec here rather than navigating back directly.
            if (e.Key == Key.F2) { vm.SaveRec(); e.Handled = true; return; }
            if (e.Key == Key.Escape) { vm.QuitRec(); e.Handled = true; }
        }
    }
}
