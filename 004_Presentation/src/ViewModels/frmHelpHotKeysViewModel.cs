/*
 * Supplies a hot-keys help screen with a top bar: a single TopBarMenuMasterViewModel titled "Help
 * Hot Keys", with star, back and settings icons. Its back command pops the navigation history when
 * there is any and otherwise closes the host window. ShortcutItem is a plain pairing of an action
 * with a key.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using Presentation.Commands;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Plain auto-properties with no change notification, so editing an item after binding does not
    /// refresh the view.
    /// </summary>
    public class ShortcutItem
    {
        public string Action { get; set; }
        public string Key { get; set; }
    }

    public class frmHelpHotKeysViewModel:INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public frmHelpHotKeysViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>()
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Help Hot Keys",
                UsedForListing=false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCmdExecute)
                                  }
                       };
            
        }

        /// <summary>
        /// Does nothing unless the parameter is a DependencyObject. It goes back when a navigation
        /// host has history and otherwise closes the containing window, with ?. skipping the close
        /// when GetWindow finds no window.
        /// </summary>
        private void backCmdExecute(object obj)
        {
            if (obj is System.Windows.DependencyObject d)
            {
                var navService = System.Windows.Navigation.NavigationService.GetNavigationService(d);
                if (navService != null && navService.CanGoBack) { navService.GoBack(); return; }

                var win = System.Windows.Window.GetWindow(d);
                win?.Close();
            }
        }
    }
}
