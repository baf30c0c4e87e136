/*
 * Drives a simple message dialog that shows a title and a message, with a top bar and an OK
 * button. OK raises RequestClose so the host can close the window, and so does the close button in
 * popup mode. Popup mode removes the back and star icons and turns the settings slot into that
 * close button.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    public class FrmQuestionViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged([CallerMemberName] string name = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        // Popup mode flag
        private bool _isPopupMode;
        public bool IsPopupMode
        {
            get { return _isPopupMode; }
            set
            {
                _isPopupMode = value;
                onPropertyChanged("IsPopupMode");
            }
        }

        // Close event for popup action
        public event EventHandler RequestClose;

        // Top menu VM
        public TopBarMenuMasterViewModel TopMenu { get; set; }

        // Header
        private string _titleText;
        public string TitleText
        {
            get { return _titleText; }
            set
            {
                _titleText = value;
                onPropertyChanged("TitleText");
            }
        }

        // Message text displayed in the body
        private string _messageText;
        public string MessageText
        {
            get { return _messageText; }
            set
            {
                _messageText = value;
                onPropertyChanged("MessageText");
            }
        }

        // Commands

        public ICommand OkCommand { get; }

        // Constructors

        public FrmQuestionViewModel(string title, string message) : this(title, message, false)
        {
        }

        public FrmQuestionViewModel(string title, string message, bool isPopupMode)
        {
            // Written to the field, so no notification is raised during construction.
            _isPopupMode = isPopupMode;
            // The title must be set before initializeTopMenu, which copies the current text. Later
            // changes to TitleText do not reach TopMenu.
            TitleText = title;
            MessageText = message;
            initializeTopMenu();

            if (isPopupMode)
            {
                // Runs after initializeTopMenu because it edits the TopMenu created there.
                configureForPopupMode();
            }

            OkCommand = new RelayCommand(executeOk);
        }

        // Constructs the top navigation bar
        private void initializeTopMenu()
        {
            TopMenu = new TopBarMenuMasterViewModel
            {
                TitleText = TitleText,
                UsedForListing = false,
                StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                BackCommand = new RelayCommand(executeBackCommand)
            };
        }

        // Configures TopMenu for popup mode: removes back arrow, shows X close button
        private void configureForPopupMode()
        {
            TopMenu.BackCommandSource = null;
            TopMenu.StarSource = null;
            TopMenu.SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/x.png");
            // The settings toggle command is reused as the close action, matching the x icon
            // placed in the settings slot.
            TopMenu.ToggleSettingsCommand = new RelayCommand(_ => onCloseClicked());
        }
        private void onCloseClicked()
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }
        private void executeBackCommand(object obj)
        {
        }
        /// <summary>
        /// If no host has subscribed to RequestClose, OK does nothing.
        /// </summary>
        private void executeOk(object obj)
        {
            // Closes the window on OK
            RequestClose?.Invoke(this, EventArgs.Empty);
        }
    }
}
