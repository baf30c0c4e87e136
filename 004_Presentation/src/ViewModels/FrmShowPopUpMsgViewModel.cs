/*
 * Presents a fixed announcement about using the same voucher series on desktop and mobile, with
 * the title and message set in the constructor and a DoNotShowAgain flag that starts true.
 * ConfigureCommand only runs CloseAction, leaving the next step to the host. The header's back
 * command navigates back from the view or, when there is no history, closes its window.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Presentation.Commands;

namespace Presentation.ViewModels
{
    public class FrmShowPopUpMsgViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        /// <summary>
        /// Called by ConfigureCommand; if the host sets nothing, that command has no effect.
        /// </summary>
        public Action CloseAction { get; set; }

        private string _title;
        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        private string _message;
        public string Message
        {
            get => _message;
            set
            {
                _message = value;
                OnPropertyChanged(nameof(Message));
            }
        }
        private bool _doNotShowAgain;
        public bool DoNotShowAgain
        {
            get => _doNotShowAgain;
            set
            {
                _doNotShowAgain = value;
                OnPropertyChanged(nameof(DoNotShowAgain));
            }
        }

        public ICommand ConfigureCommand { get; set; }

        public FrmShowPopUpMsgViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Show Pop Up Message",
                    UsedForListing = false,
                    StarSource = Presentation.Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = Presentation.Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = Presentation.Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };
            // The title and message are fixed text here; they can be replaced later through the
            // setters, which notify bindings.
            Title = "Same Voucher Series for Mobile App - Now Available";
            Message = "Now create vouchers in same series on both Desktop and Mobile app to Maintain consistency.";
            DoNotShowAgain = true;
            initializeCommands();
        }

        private void initializeCommands()
        {
            ConfigureCommand = new RelayCommand(configureExecute);
        }

        private void configureExecute(object obj)
        {
            CloseAction?.Invoke();
        }

        private void backCommandExecute(object obj)
        {
            // The command parameter must be a DependencyObject from the view, such as the button
            // itself; any other parameter, including null, makes the back button do nothing.
            if (obj is DependencyObject dep)
            {
                var nav = System.Windows.Navigation.NavigationService.GetNavigationService(dep);
                // Navigation history is preferred, and closing the owning window is only the
                // fallback when there is no navigation service or it cannot go back.
                if (nav != null && nav.CanGoBack)
                {
                    nav.GoBack();
                    return;
                }

                var window = Window.GetWindow(dep);
                window?.Close();
            }
        }
    }
}
