/*
 * Page with two pick-list boxes and three plain entry boxes, all configured in code. The
 * constructor passes mode and name to a new SelectRefNoViewModel, sets it as data context and only
 * then configures the controls, because the two lists are bound to the view model's
 * WouldYouLikeToList and SelectRefNoToAdjustList. Each pick-list box follows the same cycle: focus
 * opens its popup, losing focus closes it unless its list holds keyboard focus, and a selection
 * writes the item's text into the box and closes the popup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Presentation.ViewModels;
using Presentation.Controls;

namespace Presentation.Views
{
    public partial class SelectRefNo : Page
    {
        #region Declarations
        private SelectRefNoViewModel vm;
        #endregion

        #region Constructor
        public SelectRefNo(int mode, string name = "")
        {
            InitializeComponent();

            vm = new SelectRefNoViewModel(mode, name);
            DataContext = vm;
            // Must follow the vm assignment, since initializeControls reads vm's list properties
            // to bind the two lists.
            initializeControls();
        }
        #endregion

        #region Initialize Controls
        private void initializeControls()
        {
            TxtWouldYouLikeTo.BoxType = QuaraNex.BoxTypes.LISTBOX;
            TxtWouldYouLikeTo.MaxChar = 40;
            TxtWouldYouLikeTo.MaxElmt = 5;
            LstWouldYouLikeTo.Visibility = Visibility.Visible;
            // WPF refuses to set ItemsSource while Items holds directly added entries, so the list
            // is emptied first.
            LstWouldYouLikeTo.Items.Clear();
            LstWouldYouLikeTo.ItemsSource = vm.WouldYouLikeToList;
            TxtWouldYouLikeTo.UpdateListBox(LstWouldYouLikeTo);
            TxtWouldYouLikeTo.ShowListAtStartup = true;

            // Same setup as the first pick list, bound to the second view-model list.
            TxtSelectRefNoToAdjust.BoxType = QuaraNex.BoxTypes.LISTBOX;
            TxtSelectRefNoToAdjust.MaxChar = 40;
            TxtSelectRefNoToAdjust.MaxElmt = 5;
            LstSelectRefNoToAdjust.Visibility = Visibility.Visible;
            LstSelectRefNoToAdjust.Items.Clear();
            LstSelectRefNoToAdjust.ItemsSource = vm.SelectRefNoToAdjustList;
            TxtSelectRefNoToAdjust.UpdateListBox(LstSelectRefNoToAdjust);
            TxtSelectRefNoToAdjust.ShowListAtStartup = true;

            // The remaining three boxes get only a box type and limits; they have no popup or list
            // handlers.
            TxtReferenceNo.BoxType = QuaraNex.BoxTypes.Text;
            TxtReferenceNo.MaxChar = 40;
            TxtDueDate.BoxType = QuaraNex.BoxTypes.Date;
            TxtDueDate.MaxChar = 10;
            TxtAmount.BoxType = QuaraNex.BoxTypes.Num;
            TxtAmount.MaxChar = 15;
            TxtAmount.MaxDecimal = 2;
        }
        #endregion

        #region Control Events
        private void TxtWouldYouLikeTo_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupWouldYouLikeTo.IsOpen = true;
        }

        private void TxtWouldYouLikeTo_LostFocus(object sender, RoutedEventArgs e)
        {
            // Runs at Background priority after focus has settled, so a click into
            // LstWouldYouLikeTo keeps the popup open until the selection handler closes it.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstWouldYouLikeTo.IsKeyboardFocusWithin)
                {
                    PopupWouldYouLikeTo.IsOpen = false;
                }
            }), DispatcherPriority.Background);
        }

        private void LstWouldYouLikeTo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Null when the selection is cleared; then the box text and popup are left as they
            // are.
            if (LstWouldYouLikeTo.SelectedItem != null)
            {
                TxtWouldYouLikeTo.Text = LstWouldYouLikeTo.SelectedItem.ToString();
                PopupWouldYouLikeTo.IsOpen = false;
            }
        }

        private void TxtSelectRefNoToAdjust_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupSelectRefNoToAdjust.IsOpen = true;
        }

        private void TxtSelectRefNoToAdjust_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same deferred check as for the first box, made against LstSelectRefNoToAdjust.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstSelectRefNoToAdjust.IsKeyboardFocusWithin)
                {
                    PopupSelectRefNoToAdjust.IsOpen = false;
                }
            }), DispatcherPriority.Background);
        }

        private void LstSelectRefNoToAdjust_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstSelectRefNoToAdjust.SelectedItem != null)
            {
                TxtSelectRefNoToAdjust.Text = LstSelectRefNoToAdjust.SelectedItem.ToString();
                PopupSelectRefNoToAdjust.IsOpen = false;
            }
        }
        #endregion
    }
}
