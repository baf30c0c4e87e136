/*
 * Runs the head-office data sync settings page. A new view model is bound, its close event
 * navigates back, and the branch box becomes a pick list over the view model's BranchList that is
 * focused on Loaded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class frmConfigDataSyncHO : Page
    {
        private frmConfigDataSyncHOViewModel vm;

        public frmConfigDataSyncHO()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new frmConfigDataSyncHOViewModel();
            DataContext = vm;
            vm.RequestClose += (s, e) => { Services.NavigationService.Instance.GoBack(); };
            initializeControls();
            PreviewKeyDown += page_PreviewKeyDown;
            Loaded += page_Loaded;
        }

        private void initializeControls()
        {
            TxtSelectBranch.BoxType = Controls.QuaraNex.AllowedCharacter.List;
            TxtSelectBranch.MaxChar = 50;
            TxtSelectBranch.MaxElmt = vm.BranchList.Count;
            LstSelectBranch.Visibility = Visibility.Visible;
            // Items are cleared first because WPF rejects an ItemsSource while Items still holds
            // entries.
            LstSelectBranch.Items.Clear();
            LstSelectBranch.ItemsSource = vm.BranchList;
            TxtSelectBranch.UpdateListBox(LstSelectBranch);
            TxtSelectBranch.ShowListAtStartup = true;
        }

        private void page_Loaded(object sender, RoutedEventArgs e) { TxtSelectBranch.Focus(); }

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) { Services.NavigationService.Instance.GoBack(); e.Handled = true; return; }
            if(e.Key==Key.F2)
            {
                // Save runs only when the command exists and allows it, but F2 is marked handled
                // either way so it never reaches the focused box.
                if (vm?.SaveCommand?.CanExecute(null) == true)
                    vm.SaveCommand.Execute(null);
                e.Handled = true;
            }
        }
    }
}
