/*
 * Code-behind for a WPF page that sets up bulk master sync. The constructor creates the view
 * model, makes it the DataContext, configures two group picker boxes with their list boxes, and
 * makes the view model's close request navigate back. Scope boxes inside template rows are
 * configured as each one loads, and their popups open and close as focus moves. The scope helpers
 * find the popup by searching the box's parent Grid, so the XAML must keep each box and its Popup
 * as siblings, with a Border holding a ListBox inside the Popup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class frmDataSyncBulkMasters : Page
    {
        /// <summary>
        /// Created once in the constructor; page_KeyDown reads its OkCommand for F2.
        /// </summary>
        private frmDataSyncBulkMastersViewModel vm;

        public frmDataSyncBulkMasters()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new frmDataSyncBulkMastersViewModel();
            DataContext = vm;

            // Must come after InitializeComponent, because the named controls TxtAccGrp,
            // LstAccGrp, TxtItemGrp and LstItemGrp are assigned there.
            initializeGroupDropdowns();

            // Any close request raised by the view model goes back through the shared
            // NavigationService.
            vm.RequestClose += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
            KeyDown += page_KeyDown;
        }
        private void initializeGroupDropdowns() {
            initGroupBox(TxtAccGrp, LstAccGrp, 1, 2);

            initGroupBox(TxtItemGrp, LstItemGrp, 5, 4);
        }

        /// <summary>
        /// Gives a box and its list the same settings. The two callers differ only in masterType
        /// and recType: the TxtAccGrp call passes 1 and 2, the TxtItemGrp call passes 5 and 4.
        /// </summary>
        private static void initGroupBox(QuaraNex box, ListBox list,
                                          int masterType, int recType)
        {
            // The list is shown and emptied before UpdateListBox links it, so stale items are not
            // kept.
            list.Visibility = Visibility.Visible;
            list.Items.Clear();
            box.BoxType   = 5;
            box.MaxChar   = 40;
            box.MaxElmt   = 3;
            box.MasterType= masterType;
            box.RecType   = recType;
            // The browse helper gets the same recType as the box, but its own MaxElmt of 6 rather
            // than the box's 3.
            box.UpdateBrowse(new CBrHelp1 { MaxElmt = 6, RecType = recType, ShowAllMasters = false }, false);
            box.UpdateListBox(list);
            box.ShowListAtStartup = true;
        }

        // Group dropdown open/close

        private void txtGrp_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void txtGrp_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        // Scope special-master QuaraNex init

        private void scopeText_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs for each scope row. It does nothing unless the sender is a QuaraNex whose
            // DataContext is a SpecialMasterItem.
            if (sender is not QuaraNex txt || txt.DataContext is not SpecialMasterItem item) return;

            // Scope boxes use BoxType 4 and MaxElmt 5, unlike the group boxes' 5 and 3.
            txt.BoxType    = 4;
            txt.MaxElmt    = 5;
            txt.ShowListAtStartup = true;

            // If the layout yields no ListBox, the box keeps these settings but gets no options.
            var lb = findScopeListBox(txt);
            if (lb == null) return;
            lb.Items.Clear();
            // Clearing first means that if Loaded fires again, the row's ScopeOptions are not
            // added twice.
            foreach (string opt in item.ScopeOptions)
                lb.Items.Add(opt);
            txt.UpdateListBox(lb);
        }

        private void scopeText_GotFocus(object sender, RoutedEventArgs e)
        {
            // A sender that is not a QuaraNex becomes null, and findScopePopup then returns null.
            var popup = findScopePopup(sender as QuaraNex);
            if (popup != null) popup.IsOpen = true;
        }

        private void scopeText_LostFocus(object sender, RoutedEventArgs e)
        {
            var popup = findScopePopup(sender as QuaraNex);
            if (popup == null) return;
            // Checked at Background priority, after focus has settled. If focus moved into the
            // popup's content, such as its list, the popup stays open.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (popup.Child is FrameworkElement f && f.IsKeyboardFocusWithin)
                    return;
                popup.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Expects the QuaraNex and its Popup to share the same parent Grid. Returns the first
        /// Popup found there, or null if the box is not directly inside a Grid.
        /// </summary>
        private static Popup? findScopePopup(QuaraNex? txt)
        {
            if (txt?.Parent is Grid grid)
                foreach (var child in grid.Children)
                    if (child is Popup p) return p;
            return null;
        }

        private static ListBox? findScopeListBox(QuaraNex txt)
        {
            var popup = findScopePopup(txt);
            // Any other shape inside the Popup, such as a ListBox with no Border around it, gives
            // null.
            if (popup?.Child is Border border && border.Child is ListBox lb)
                return lb;
            return null;
        }

        /// <summary>
        /// Escape always navigates back. F2 runs OkCommand only when CanExecute allows it, but the
        /// key is marked handled either way.
        /// </summary>
        private void page_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Presentation.Services.NavigationService.Instance.GoBack();
                e.Handled = true;
            }
            else if (e.Key == Key.F2)
            {
                if (vm.OkCommand.CanExecute(null)) vm.OkCommand.Execute(null);
                e.Handled = true;
            }
        }
    }
}
