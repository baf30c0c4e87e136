/*
 * A view model for a dialog offering up to three options under a single top bar, with a back or
 * close button. Each option command stores its number in SelectedOption and then raises both close
 * events, so a host reads the choice once closing is requested. Back and the popup close button
 * raise the same events but leave SelectedOption at 0. Popup mode is applied only during
 * construction, where it swaps the top bar's back and star icons for a close button.
 */
using System;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    public class FrmOptionsViewModel : ViewModelBase
    {
        public System.Collections.ObjectModel.ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        private string _option1Text;
        public string Option1Text
        {
            get { return _option1Text; }
            set { SetProperty(ref _option1Text, value); }
        }

        private string _option2Text;
        public string Option2Text
        {
            get { return _option2Text; }
            set { SetProperty(ref _option2Text, value); }
        }

        private string _option3Text;
        public string Option3Text
        {
            get { return _option3Text; }
            // IsOption3Visible is computed from the field, so its change is raised here by hand; a
            // null or empty text hides the third option.
            set { SetProperty(ref _option3Text, value); OnPropertyChanged(nameof(IsOption3Visible)); }
        }
        
        public bool IsOption3Visible => !string.IsNullOrEmpty(_option3Text);

        /// <summary>
        /// Back and close never change this, so 0 after closing means the dialog was dismissed
        /// without a choice.
        /// </summary>
        public int SelectedOption { get; private set; } // 0: None, 1: One, 2: All, 3: Self

        public ICommand Option1Command { get; }
        public ICommand Option2Command { get; }
        public ICommand Option3Command { get; }

        /// <summary>
        /// Every close path raises CloseRequested then RequestClose, so a host may listen to either
        /// one.
        /// </summary>
        public event EventHandler CloseRequested;
        public event EventHandler RequestClose;
        
        private bool _isPopupMode;
        public bool IsPopupMode
        {
            get { return _isPopupMode; }
            set { SetProperty(ref _isPopupMode, value); }
        }

        public FrmOptionsViewModel(bool isPopupMode = false)
        {
            _isPopupMode = isPopupMode;
            // The menu entry must exist before configureForPopupMode runs, since that method edits
            // TopMenu[0].
            TopMenu = new System.Collections.ObjectModel.ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Select Party to View Filing Status",
                    UsedForListing = false,
                    StarSource = Presentation.Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = Presentation.Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = Presentation.Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new Presentation.Commands.RelayCommand(backCommandExecute)
                }
            };
            Option1Text = "One Party";
            Option2Text = "All Transacted Parties";
            Option3Text = "Self";
            SelectedOption = 0;

            Option1Command = new RelayCommand(_ => selectOption1());
            Option2Command = new RelayCommand(_ => selectOption2());
            Option3Command = new RelayCommand(_ => selectOption3());
            
            if (isPopupMode)
            {
                configureForPopupMode();
            }
        }
        
        /// <summary>
        /// This runs only from the constructor; setting IsPopupMode later just stores the flag and
        /// leaves the menu unchanged.
        /// </summary>
        private void configureForPopupMode()
        {
            TopMenu[0].BackCommandSource = null;
            TopMenu[0].StarSource = null;
            TopMenu[0].SettingSource = Presentation.Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/x.png");
            // In popup mode the settings button acts as the close button.
            TopMenu[0].ToggleSettingsCommand = new Presentation.Commands.RelayCommand(_ => 
            {
                CloseRequested?.Invoke(this, EventArgs.Empty);
                RequestClose?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// This chains with false, so popup mode is off; passing null or empty for option3 hides
        /// the third button.
        /// </summary>
        public FrmOptionsViewModel(string title, string option1, string option2, string option3) : this(false)
        {
            if (TopMenu.Count > 0)
            {
                TopMenu[0].TitleText = title;
            }
            Option1Text = option1;
            Option2Text = option2;
            Option3Text = option3;
        }

        /// <summary>
        /// This closes without touching SelectedOption, so it keeps its earlier value.
        /// </summary>
        private void backCommandExecute(object obj)
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void selectOption1()
        {
            // The value is set before the events are raised, so handlers already see 1.
            SelectedOption = 1;
            CloseRequested?.Invoke(this, EventArgs.Empty);
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void selectOption2()
        {
            SelectedOption = 2;
            CloseRequested?.Invoke(this, EventArgs.Empty);
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void selectOption3()
        {
            SelectedOption = 3;
            CloseRequested?.Invoke(this, EventArgs.Empty);
            RequestClose?.Invoke(this, EventArgs.Empty);
        }
    }
}
