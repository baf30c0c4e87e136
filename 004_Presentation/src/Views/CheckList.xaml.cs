/*
 * Runs a check-list page with two pick boxes, one for the details to show and one for a user. Each
 * box is a text box paired with a popup list whose items come from frmCheckListViewModel. Focusing
 * a box opens its popup. Leaving the box closes the popup unless focus went into its list.
 * Choosing an item copies its text into the box and closes the popup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Presentation.Controls;
using Presentation.Data;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class frmCheckList : Page
    {
        /// <summary>
        /// Created in the constructor and set as the DataContext; it supplies detailsTypeList and
        /// userList.
        /// </summary>
        private frmCheckListViewModel _viewModel;

        public frmCheckList()
        {
            InitializeComponent();

            _viewModel = new frmCheckListViewModel();
            this.DataContext = _viewModel;

            // Must run after the view model exists, because it binds both lists to the view
            // model's collections.
            initializeControls();
        }

        private void initializeControls()
        {
            LstDetailsToBeShown.Visibility = Visibility.Visible;
            // Items is emptied first because WPF refuses an ItemsSource while Items still holds
            // entries.
            LstDetailsToBeShown.Items.Clear();
            TxtDetailsToBeShown.BoxType = 4;
            TxtDetailsToBeShown.MaxChar = 40;
            TxtDetailsToBeShown.MaxElmt = 10;
            LstDetailsToBeShown.ItemsSource = _viewModel.detailsTypeList;
            TxtDetailsToBeShown.UpdateListBox(LstDetailsToBeShown);
            TxtDetailsToBeShown.ShowListAtStartup = true;

            LstSelectUser.Visibility = Visibility.Visible;
            LstSelectUser.Items.Clear();
            TxtSelectUser.BoxType = 4;
            TxtSelectUser.MaxChar = 40;
            TxtSelectUser.MaxElmt = 10;
            LstSelectUser.ItemsSource = _viewModel.userList;
            TxtSelectUser.UpdateListBox(LstSelectUser);
            TxtSelectUser.ShowListAtStartup = true;
        }

        private void txtDetailsToBeShown_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupDetailsToBeShown.IsOpen = true;
        }

        private void txtDetailsToBeShown_LostFocus(object sender, RoutedEventArgs e)
        {
            // Deferred to Background priority so the focus check runs after focus has moved, which
            // keeps the popup open when the user clicks into its list.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstDetailsToBeShown.IsKeyboardFocusWithin)
                    PopupDetailsToBeShown.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void lstDetailsToBeShown_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged also fires when the selection is cleared. A null SelectedItem is
            // skipped so the typed text is not overwritten.
            if (LstDetailsToBeShown.SelectedItem != null)
            {
                TxtDetailsToBeShown.Text = LstDetailsToBeShown.SelectedItem.ToString();
                PopupDetailsToBeShown.IsOpen = false;
            }
        }

        private void txtSelectUser_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupSelectUser.IsOpen = true;
        }

        private void txtSelectUser_LostFocus(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstSelectUser.IsKeyboardFocusWithin)
                    PopupSelectUser.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void lstSelectUser_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstSelectUser.SelectedItem != null)
            {
                TxtSelectUser.Text = LstSelectUser.SelectedItem.ToString();
                PopupSelectUser.IsOpen = false;
            }
        }
    }
}
