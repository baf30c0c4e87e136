/*
 * Asks whether balances should be carried forward when the financial year changes to one starting
 * on StartDate, and offers Yes and No commands plus a top bar whose back button raises
 * CloseRequested. MessageText is derived from StartDate: every assignment to StartDate rebuilds
 * the message, so the prompt follows the current date text.
 */
using Presentation.Commands;
using Presentation.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public class FrmQuestion3ViewModel : ViewModelBase
    {
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        private string _messageText;
        public string MessageText
        {
            get { return _messageText; }
            set { SetProperty(ref _messageText, value, nameof(MessageText)); }
        }

        private string _startDate;
        public string StartDate
        {
            get { return _startDate; }
            set
            {
                SetProperty(ref _startDate, value, nameof(StartDate));
                // Runs after every assignment, whether or not the value changed, so MessageText
                // never lags behind StartDate.
                updateMessageText();
            }
        }

        public ICommand YesCommand { get; }
        public ICommand NoCommand { get; }

        public event EventHandler CloseRequested;

        public FrmQuestion3ViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Carry Balances ?",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute),
                }
            };

            // Assigning through the property already builds MessageText from the placeholder,
            // giving "starting from DD-MM-YYYY".
            StartDate = "DD-MM-YYYY";
            
            updateMessageText();

            // Both lambdas ignore the command parameter.
            YesCommand = new RelayCommand(_ => onYes());
            NoCommand = new RelayCommand(_ => onNo());
        }

        private void backCommandExecute(object obj)
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The date is inserted as plain text; a null StartDate leaves a gap, because interpolation
        /// turns null into an empty string.
        /// </summary>
        private void updateMessageText()
        {
            MessageText = $"You are going to change to F.Y. starting from {StartDate}. Do You want to carry forward the balances ?";
        }

        private void onYes()
        {
        }

        private void onNo()
        {
        }
    }
}
