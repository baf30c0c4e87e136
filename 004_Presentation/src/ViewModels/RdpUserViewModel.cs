/*
 * Backs a list of rdpUser entries shown under a titled top menu. The constructor binds the add
 * command, sets the TopMenu title and fills RdpUsers with a fixed set of rows. Each row raises its
 * own PropertyChanged, so changing one row's IsMenuOpen or IsActive refreshes only that row.
 * Assigning RdpUsers swaps the whole list.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Models;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public class RdpUserViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        
        // Data collection
        private string _searchText;
        private ObservableCollection<rdpUser> _rdpUsers;
        private TopMenuViewModel _topMenu;

        // Properties
        public string SearchText
        {
            get => _searchText;
            set { _searchText = value; OnPropertyChanged(nameof(SearchText)); filterUsers(); }
        }
        
        public ObservableCollection<rdpUser> RdpUsers
        {
            // Replacing the collection raises RdpUsers so the bound list switches to the new
            // instance; adds and removes within it are reported by ObservableCollection itself.
            get => _rdpUsers; set { _rdpUsers = value; OnPropertyChanged(nameof(RdpUsers)); }
        }

        public ICommand addUserCommand { get; }

        public TopMenuViewModel TopMenu
        {
            get => _topMenu; set { _topMenu = value; OnPropertyChanged(nameof(TopMenu)); }
        }

        public RdpUserViewModel()
        {
            addUserCommand = new RelayCommand(executeAddUser);
            
            // TopMenu carries only the title text.
            TopMenu = new TopMenuViewModel
            {
                TitleText = "RDP Users"
            };
            
            loadRdpUsers();
        }
        
        private void loadRdpUsers()
        {
            // Assigned through the RdpUsers setter, so the view is notified of the new list rather
            // than of each added row.
            RdpUsers = new ObservableCollection<rdpUser>
            {
                new rdpUser { UserEmail = "admin@company.example", MachineName = "DESKTOP-ABC123", IsActive = true, LastActive = new DateTime(2025, 1, 13, 10, 30, 0) },
                new rdpUser { UserEmail = "user1@company.example", MachineName = "LAPTOP-XYZ789", IsActive = true, LastActive = new DateTime(2025, 1, 13, 9, 15, 0) },
                new rdpUser { UserEmail = "user2@company.example", MachineName = "DESKTOP-DEF456", IsActive = false, LastActive = new DateTime(2025, 1, 12, 17, 45, 0) }
            };
        }

        private void filterUsers()
        {
        }

        private void executeAddUser(object parameter)
        {
            System.Windows.MessageBox.Show("Add User functionality to be implemented.", "Add User", 
                System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
        }

        /// <summary>
        /// Takes the property name explicitly, since there is no CallerMemberName; every caller
        /// passes nameof.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Each row keeps its own fields and notifies on every assignment, whether or not the value
        /// changed; IsMenuOpen holds only view state for that row.
        /// </summary>
        public class rdpUser : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            private string _userEmail;
            private string _machineName;
            private bool _isActive;
            private DateTime _lastActive;
            private bool _isMenuOpen;
            public string UserEmail
            {
                get => _userEmail;
                set { _userEmail = value; OnPropertyChanged(nameof(UserEmail)); }
            }

            public string MachineName
            {
                get => _machineName;
                set { _machineName = value; OnPropertyChanged(nameof(MachineName)); }
            }

            public bool IsActive
            {
                get => _isActive;
                set { _isActive = value; OnPropertyChanged(nameof(IsActive)); }
            }

            public DateTime LastActive
            {
                get => _lastActive;
                set { _lastActive = value; OnPropertyChanged(nameof(LastActive)); }
            }
            
            public bool IsMenuOpen
            {
                get => _isMenuOpen;
                set { _isMenuOpen = value; OnPropertyChanged(nameof(IsMenuOpen)); }
            }

            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// Holds only a title and notifies on each TitleText assignment, equal value or not.
    /// </summary>
    public class TopMenuViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string _titleText;
        public string TitleText
        {
            get => _titleText;
            set { _titleText = value; OnPropertyChanged(nameof(TitleText)); }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

}
