/*
 * Backs a screen of video guide links. The constructor sets up a top bar whose Back command goes
 * through NavigationService.Instance, fills a fixed list of four VideoLinkItem entries and creates
 * PlayVideoCommand. Playing a link navigates to a new FrmVideoPlayer built from the URL passed as
 * the command parameter.
 */
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Plain data with no change notification, so edits made to an item after it is bound do not
    /// reach the view.
    /// </summary>
    public class VideoLinkItem
    {
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string Url { get; set; }
    }

    public class frmVideoLinksViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public ObservableCollection<VideoLinkItem> VideoLinks { get; set; }

        public ICommand PlayVideoCommand { get; }

        public frmVideoLinksViewModel()
        {
            // ✅ TopBar Setup
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Data Migration Guides",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(goBack)
                }
            };

            // ✅ Static links
            VideoLinks = new ObservableCollection<VideoLinkItem>
            {
                new VideoLinkItem { Title = "Busy 21",  Subtitle = "Watch Video", Url = "" },
                new VideoLinkItem { Title = "Excel",    Subtitle = "Watch Video", Url = "" },
                new VideoLinkItem { Title = "Tally",    Subtitle = "Watch Video", Url = "" },
                new VideoLinkItem { Title = "Marg",     Subtitle = "Watch Video", Url = "" },


            };

            PlayVideoCommand = new RelayCommand(playVideo);
        }

        private void goBack(object obj)
        {
            // This NavigationService is the Presentation.Services singleton, not the
            // System.Windows.Navigation class.
            NavigationService.Instance.GoBack();
        }

        private void playVideo(object url)
        {
            // The parameter must be a non-empty string; null, any other type or an empty URL
            // leaves the command doing nothing.
            if (url is string videoUrl && !string.IsNullOrEmpty(videoUrl))
            {
                NavigationService.Instance.NavigateTo(new FrmVideoPlayer(videoUrl));
            }
        }
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// No validation errors are reported: Error and every column lookup return null.
        /// </summary>
        public string Error => null;

        public string this[string columnName] => null;
    }
}
