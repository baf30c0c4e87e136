/*
 * Backs a screen for creating a price category. It holds the entered category name and a title,
 * and builds one top bar menu entry whose title follows this view model's title. Setting TitleText
 * stores the value and then copies it to the first menu entry, so TopMenu must exist before the
 * title is assigned. The save command calls a parameterless save routine, and the menu's back
 * command steps back through the shared navigation service.
 */
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public class PriceCategoryMasterViewModel : ViewModelBase
    {
        #region PriceCategory
        private string _priceCategory;
        #endregion

        public string PriceCategory
        {
            get => _priceCategory;
            set => SetProperty(ref _priceCategory, value);
        }
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        #region TitleText
        private string _titleText;
        #endregion

        public string TitleText
        {
            get => _titleText; set 
            {
                SetProperty(ref _titleText, value);
                // The guard skips the copy when TopMenu is null or empty, for example if the
                // public setter replaced it with an empty collection.
                if (TopMenu != null && TopMenu.Count > 0) {
                    TopMenu[0].TitleText = value;              
                }
            }
        }
        #region SaveCommand
        public ICommand SaveCommand { get; }
        #endregion

        public PriceCategoryMasterViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
                {
                    new TopBarMenuMasterViewModel()
                    {
                        TitleText = "Create Price Category",
                        UsedForListing = false,
                        StarSource=ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                        BackCommandSource=ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                        SettingSource=ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                        BackCommand=new RelayCommand(backCmdExectute)
                    }
                 };
            // This runs after TopMenu is built so that the setter's copy reaches the menu entry.
            // The entry already holds the same text, so the main effect is filling the backing
            // field.
            TitleText = "Create Price Category";
            #region SaveCommand
            SaveCommand = new RelayCommand(_ => SavePriceCategory());
            #endregion
        }

        private void SavePriceCategory()
        {
           
        }
        private void backCmdExectute(object obj)
        {
            // Checking CanGoBack first makes the back button do nothing when navigation reports no
            // earlier page.
            if (NavigationService.Instance.CanGoBack)
            {
                NavigationService.Instance.GoBack();
            }
        }
    }
}
