/*
 * Backs an audit trail options screen. The constructor builds a one-item top bar carrying the
 * title, icons and back command, fills a fixed list of detail types and a user list holding only
 * "All Users", and selects the first entry of each. The OK command checks that both selections are
 * non-blank, then shows a message box summarizing the selection and the four inclusion flags. The
 * back command only shows a message.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Presentation.Helpers;
using Presentation.Commands;

namespace Presentation.ViewModels
{
    public class frmCheckListViewModel : ViewModelBase
    {
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>
        /// DetailsToBeShown is defaulted to an entry of this list, but the property itself accepts
        /// any string.
        /// </summary>
        public ObservableCollection<string> detailsTypeList { get; set; }
        public ObservableCollection<string> userList { get; set; }

        private string _detailsToBeShown;
        public string DetailsToBeShown
        {
            get => _detailsToBeShown;
            set => SetProperty(ref _detailsToBeShown, value);
        }

        private string _selectUser;
        public string SelectUser
        {
            get => _selectUser;
            set => SetProperty(ref _selectUser, value);
        }

        /// <summary>
        /// All four flags start true, so the OK summary reports True for each until the user
        /// changes it.
        /// </summary>
        private bool _addedEnabled = true;
        public bool AddedEnabled
        {
            get => _addedEnabled;
            set => SetProperty(ref _addedEnabled, value);
        }

        private bool _modifiedEnabled = true;
        public bool ModifiedEnabled
        {
            get => _modifiedEnabled;
            set => SetProperty(ref _modifiedEnabled, value);
        }

        private bool _deletedEnabled = true;
        public bool DeletedEnabled
        {
            get => _deletedEnabled;
            set => SetProperty(ref _deletedEnabled, value);
        }

        private bool _otherInfoEnabled = true;
        public bool OtherInfoEnabled
        {
            get => _otherInfoEnabled;
            set => SetProperty(ref _otherInfoEnabled, value);
        }

        public ICommand okCommand { get; }
        public ICommand backCommand { get; }

        /// <summary>
        /// backCommand is created before TopMenu because the menu item's initializer copies the
        /// current value into BackCommand; creating it later would leave the menu item holding
        /// null.
        /// </summary>
        public frmCheckListViewModel()
        {
            // Commands
            backCommand = new RelayCommand(backExecute);

            // Top Menu
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Audit Trail",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = backCommand
                }
            };

            // Details Type
            detailsTypeList = new ObservableCollection<string>
            {
                "Accounts Day Book",
                "Inventory Day Book",
                "Other Vouchers",
                "List of Masters"
            };

            // User List
            userList = new ObservableCollection<string>
            {
                "All Users"
            };

            // Defaults
            DetailsToBeShown = "Accounts Day Book";
            // Both defaults match existing list entries, so the selectors open with a valid choice
            // and OK passes validation without user input.
            SelectUser = "All Users";

            AddedEnabled = true;
            ModifiedEnabled = true;
            DeletedEnabled = true;
            OtherInfoEnabled = true;

            okCommand = new RelayCommand(okExecute);
        }

        private void okExecute(object obj)
        {
            // IsNullOrWhiteSpace rejects null, empty and blank strings alike, and the early return
            // means only the first missing selection is reported.
            if (string.IsNullOrWhiteSpace(DetailsToBeShown))
            {
                MessageBox.Show(
                    "Please select Details to be Shown.",
                    "Validation",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            if (string.IsNullOrWhiteSpace(SelectUser))
            {
                MessageBox.Show(
                    "Please select a User.",
                    "Validation",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            // Booleans print as True or False, so with the defaults the text reads "Audit Trail
            // for All Users", "Details: Accounts Day Book", then "Added: True" and so on.
            MessageBox.Show($"Audit Trail for {SelectUser}\n" +
                            $"Details: {DetailsToBeShown}\n" +
                            $"Added: {AddedEnabled}\n" +
                            $"Modified: {ModifiedEnabled}\n" +
                            $"Deleted: {DeletedEnabled}\n" +
                            $"Other Info: {OtherInfoEnabled}",
                "Audit Trail",
                MessageBoxButton.OK,
                MessageBoxImage.Information);
        }

        private void backExecute(object obj)
        {
            // Only shows a message box and changes no state in this view model.
            MessageBox.Show("Back Command Executed");
        }
    }
}
