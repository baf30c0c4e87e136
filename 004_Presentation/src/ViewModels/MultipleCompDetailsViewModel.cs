/*
 * View model for a state-wise company details form. It holds six string fields (GSTIN, address,
 * state, mobile, email and ITPAN) for two-way binding, a one-entry top bar and a save command.
 * Each property setter raises PropertyChanged through OnPropertyChanged only when the value
 * actually changes. SaveCommand is always enabled and currently only shows a message box; it reads
 * none of the fields.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    public class MultipleCompDetailsViewModel : INotifyPropertyChanged
    {



        // Fields
        private string _gstin;
        private string _address;
        private string _state;
        private string _mobile;
        private string _email;
        private string _itpan;

        public event PropertyChangedEventHandler PropertyChanged;

        #region --- TOP BAR MENU ---
        /// <summary>
        /// Exposed as a collection so the view can bind it as an items source. It holds exactly one
        /// top-bar entry. The setter raises no change notification, so a replacement collection is
        /// only picked up by bindings made afterwards.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        #endregion

        public MultipleCompDetailsViewModel()
        {
            // SaveCommand is a get-only auto-property, so it can only be assigned here in the
            // constructor. It does not depend on the top menu, so these two steps can run in
            // either order.
            SaveCommand = new RelayCommand(executeSave, canExecuteSave);
            initializeTopMenu();
        }

        private void initializeTopMenu()
        {
            // The entry sets a title, the star, back and settings icons, and UsedForListing =
            // false. No BackCommand is assigned, so the back icon is not wired to any action.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "State Wise Company Details",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png")
                }
            };
        }
        private void backCmdExecute(object obj)
        {

        }

        // ✅✅✅ Corporate Properties
        public string GSTIN
        {
            get => _gstin;
            set
            {
                // String != compares by value, so assigning an equal string (or null over null)
                // raises no event and causes no needless binding refresh. The other five setters
                // follow the same pattern.
                if (_gstin != value)
                {
                    _gstin = value;
                    OnPropertyChanged(nameof(GSTIN));
                }
            }
        }

        public string Address
        {
            get => _address;
            set
            {
                if (_address != value)
                {
                    _address = value;
                    OnPropertyChanged(nameof(Address));
                }
            }
        }

        public string State
        {
            get => _state;
            set
            {
                if (_state != value)
                {
                    _state = value;
                    OnPropertyChanged(nameof(State));
                }
            }
        }

        public string Mobile
        {
            get => _mobile;
            set
            {
                if (_mobile != value)
                {
                    _mobile = value;
                    OnPropertyChanged(nameof(Mobile));
                }
            }
        }

        public string Email
        {
            get => _email;
            set
            {
                if (_email != value)
                {
                    _email = value;
                    OnPropertyChanged(nameof(Email));
                }
            }
        }

        public string ITPAN
        {
            get => _itpan;
            set
            {
                if (_itpan != value)
                {
                    _itpan = value;
                    OnPropertyChanged(nameof(ITPAN));
                }
            }
        }

        /// <summary>
        /// This has no setter; the constructor assigns it to run executeSave.
        /// </summary>
        public ICommand SaveCommand { get; }

        private bool canExecuteSave(object parameter)
        {
            // Always returns true, so the save button is never disabled whatever the field values
            // are.
            return true;
        }

        private void executeSave(object parameter)
        {
            // Only the message box call is guarded. Any exception from it is caught and reported
            // in a second, error-styled box that shows ex.Message.
            try
            {
                // ✅ Show success message
                MessageBox.Show(
                    "State Wise Company Details saved successfully.",
                    "Success",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information
                );
            }
            catch (Exception ex)
            {
                // ✅ Show error message
                MessageBox.Show(
                    $"Error saving details: {ex.Message}",
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscribers, the null-conditional call does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }


}
