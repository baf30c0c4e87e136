/*
 * Holds the state for a bill-references adjustment options screen: a top bar with a back button,
 * four bound text selections that start with placeholder text, and an OK command. Pressing back
 * raises CloseRequested so the hosting view can close the screen, since the view model closes
 * nothing itself.
 */
using System;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Presentation.Commands;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    public class FrmPartyRefAdjOptionsViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing fields for the four bound strings; each is written only through its property's
        /// SetProperty call, so the constructor's defaults take the same path as edits coming from
        /// the view.
        /// </summary>
        private string _showBills;
        private string _selectAccount;
        private string _startDate;
        private string _endDate;

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public string ShowBills
        {
            get => _showBills;
            set => SetProperty(ref _showBills, value);
        }

        public string SelectAccount
        {
            get => _selectAccount;
            set => SetProperty(ref _selectAccount, value);
        }

        public string StartDate
        {
            get => _startDate;
            set => SetProperty(ref _startDate, value);
        }

        public string EndDate
        {
            get => _endDate;
            set => SetProperty(ref _endDate, value);
        }

        public ICommand OkCommand { get; }

        public event EventHandler CloseRequested;

        public FrmPartyRefAdjOptionsViewModel()
        {
            // One-item collection holding the title bar; only its back button gets a command
            // (backCommandExecute), while the star and settings icons are images with nothing
            // wired to them here.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Bill References Adjustment Wizard",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };

            ShowBills = "Select Bills";
            SelectAccount = "Select Acc.";
            // Dates are plain strings whose starting value is the format text, not a real date, so
            // code reading StartDate or EndDate has to parse it and allow for this placeholder.
            StartDate = "DD-MM-YYYY";
            EndDate = "DD-MM-YYYY";

            OkCommand = new RelayCommand(_ => onOk());
        }

        private void backCommandExecute(object obj)
        {
            // The null-conditional call means pressing back does nothing when no host has
            // subscribed.
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private void onOk()
        {
        }
    }
}
