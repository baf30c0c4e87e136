/*
 * Hosts a searchable page of remote-desktop users: the constructor binds a new RdpUserViewModel as
 * the data context and keeps the default collection view over its RdpUsers list. Typing in the
 * search box toggles the placeholder and reattaches filterUsers to that view, which narrows the
 * shown users by email or machine name.
 */
using Presentation.Controls;
using Presentation.Data;
using Presentation.ViewModels;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Forms;

namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for RDPUser.xaml
    /// </summary>
    public partial class RDPUser : Page
    {
        RdpUserViewModel _viewModel;
        /// <summary>
        /// Default view shared with any control bound to RdpUsers, so a filter set here also
        /// applies to that control's list.
        /// </summary>
        private ICollectionView _collectionView;
        public RDPUser()
        {
            InitializeComponent();
            _viewModel = new RdpUserViewModel();
            this.DataContext = _viewModel;
            _collectionView = CollectionViewSource.GetDefaultView(_viewModel.RdpUsers);
        }

        private void TxtSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            TxtSearchPlaceholder.Visibility = Visibility.Collapsed;
        }

        private void TxtSearch_LostFocus(object sender, RoutedEventArgs e)
        {
            // The placeholder only returns when the box is left empty or holds only whitespace.
            if (string.IsNullOrWhiteSpace(TxtSearch.Text))
            {
                TxtSearchPlaceholder.Visibility = Visibility.Visible;
            }
        }

        private void TxtSearch_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(TxtSearch.Text))
            {
                TxtSearchPlaceholder.Visibility = Visibility.Visible;
            }
            else
            {
                TxtSearchPlaceholder.Visibility = Visibility.Collapsed;
            }

            // Apply filter
            if (_collectionView != null)
            {
                // Assigning the predicate again makes the view re-evaluate every item against the
                // current search text.
                _collectionView.Filter = new Predicate<object>(filterUsers);
            }
        }

        /// <summary>
        /// Blank search text passes every item; otherwise a non-rdpUser item is hidden and a user
        /// is kept when either field contains the text, ignoring case, so "lab" keeps a machine
        /// named "LAB-PC01". A null field never matches.
        /// </summary>
        private bool filterUsers(object obj)
        {
            if (string.IsNullOrWhiteSpace(TxtSearch.Text))
                return true;

            var user = obj as RdpUserViewModel.rdpUser;
            if (user == null)
                return false;

            var criteria = TxtSearch.Text.ToLower();

            return (user.UserEmail?.ToLower().Contains(criteria) == true) ||
                   (user.MachineName?.ToLower().Contains(criteria) == true);
        }

        private void BtnLock_Click(object sender, RoutedEventArgs e)
        {
            // Shows an informational message box naming the button.
            System.Windows.MessageBox.Show("Lock is clicked", "Action", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        private void BtnTrash_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.MessageBox.Show("Trash is clicked", "Action", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
    }
}
