/*
 * Code-behind for the e-Invoice and e-Way Bill credentials page. It attaches theming to the page
 * and to both GSP popups and lists, makes frmEInvEWBCredViewModel the DataContext, and configures
 * the entry boxes. Both GSP pickers are bound to the same vm.GspList. Once the page has loaded,
 * focus goes to the e-Way Bill GSP box, and F2 anywhere on the page runs SaveCommand when it can
 * execute.
 */
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Presentation.Views
{
    /// <summary>
    /// e-Invoice & e-Way Bill credentials: GSP pickers, Webtel and Pinnacle user/password with validate buttons + Save.
    /// </summary>
    public partial class frmEInvEWBCred : Page
    {
        private frmEInvEWBCredViewModel vm;

        public frmEInvEWBCred()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            ThemeManager.Attach(PopupGSPEwbCard);
            ThemeManager.Attach(LstGSPEwb);
            ThemeManager.Attach(PopupGSPEInvCard);
            ThemeManager.Attach(LstGSPEInv);
            
            vm = new frmEInvEWBCredViewModel();
            DataContext = vm;

            // Runs after vm is assigned, because both GSP lists take vm.GspList as their
            // ItemsSource.
            InitializeControls();

            // Focus is queued at Input priority, which is below Loaded and Render, so it runs
            // after the page's pending layout and rendering work instead of inside the Loaded
            // handler.
            Loaded += (s, e) => Dispatcher.BeginInvoke(new Action(() =>
            {
                TxtGSPEwb.Focus();
            }), DispatcherPriority.Input);

            // PreviewKeyDown tunnels from the page down to the focused element, so F2 is caught
            // before any child box can handle the key.
            PreviewKeyDown += FrmEInvEWBCred_PreviewKeyDown;
        }

        private void InitializeControls()
        {
            TxtWebtelUserId.BoxType = BoxTypeEnum.TEXTBOXFIELD;
            TxtWebtelUserId.MaxChar = 50;
            TxtWebtelPassword.BoxType = BoxTypeEnum.TEXTBOXFIELD;
            TxtWebtelPassword.MaxChar = 50;
            TxtPinnacleUserId.BoxType = BoxTypeEnum.TEXTBOXFIELD;
            TxtPinnacleUserId.MaxChar = 50;
            TxtPinnaclePassword.BoxType = BoxTypeEnum.TEXTBOXFIELD;
            TxtPinnaclePassword.MaxChar = 50;

            LstGSPEwb.Visibility = Visibility.Visible;
            LstGSPEwb.Items.Clear();
            TxtGSPEwb.BoxType = BoxTypeEnum.LISTBOXFIELD;
            TxtGSPEwb.MaxChar = 50;
            TxtGSPEwb.MaxElmt = 3;
            LstGSPEwb.ItemsSource = vm.GspList;
            TxtGSPEwb.UpdateListBox(LstGSPEwb);
            TxtGSPEwb.ShowListAtStartup = true;

            LstGSPEInv.Visibility = Visibility.Visible;
            LstGSPEInv.Items.Clear();
            TxtGSPEInv.BoxType = BoxTypeEnum.LISTBOXFIELD;
            TxtGSPEInv.MaxChar = 50;
            TxtGSPEInv.MaxElmt = 3;
            LstGSPEInv.ItemsSource = vm.GspList;
            TxtGSPEInv.UpdateListBox(LstGSPEInv);
            TxtGSPEInv.ShowListAtStartup = true;
        }

        private void FrmEInvEWBCred_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                if (vm.SaveCommand.CanExecute(null))
                {
                    vm.SaveCommand.Execute(null);
                }
                // The key is marked handled even when saving is not allowed, so F2 never reaches
                // the focused control.
                e.Handled = true;
            }
        }

        private void TxtGSPEwb_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtGSPEwb_LostFocus(object sender, RoutedEventArgs e) { }
        private void TxtGSPEInv_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtGSPEInv_LostFocus(object sender, RoutedEventArgs e) { }
    }
}
