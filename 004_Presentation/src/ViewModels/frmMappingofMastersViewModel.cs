/*
 * Backs the mapping-of-masters screen with a master type chosen from a fixed list of five, a
 * popup-open flag and a single top bar entry. Save and add-rows do no work here. They raise
 * SaveRequested and AddRowsRequested for the view to handle, and do nothing if no handler is
 * attached. Back pops the hosting navigation history when it can, and otherwise closes the window
 * that holds the element.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using Presentation.Commands;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    public class frmMappingofMastersViewModel : ViewModelBase
    {
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        private string _masterTypeText;
        public string MasterTypeText
        {
            get => _masterTypeText;
            set => SetProperty(ref _masterTypeText, value);
        }

        private bool _isMasterTypePopupOpen;
        public bool IsMasterTypePopupOpen
        {
            get => _isMasterTypePopupOpen;
            set => SetProperty(ref _isMasterTypePopupOpen, value);
        }

        /// <summary>
        /// Filled once in the constructor with the five master types; MasterTypeText holds the
        /// chosen or typed type.
        /// </summary>
        public ObservableCollection<string> MasterTypeList { get; set; }

        public ICommand SaveCommand { get; }
        /// <summary>
        /// Raised by SaveCommand; the subscribing view does the actual save.
        /// </summary>
        public event Action? SaveRequested;

        public ICommand AddRowsCommand { get; }
        /// <summary>
        /// Raised by AddRowsCommand; the command's parameter is ignored.
        /// </summary>
        public event Action? AddRowsRequested;

        public frmMappingofMastersViewModel()
        {
            initializeTopMenu();
            initializeMasterTypeList();
            SaveCommand = new RelayCommand(saveExecute);
            AddRowsCommand = new RelayCommand(_ => AddRowsRequested?.Invoke());
        }

        private void initializeMasterTypeList()
        {
            MasterTypeList = new ObservableCollection<string>
            {
                "Account",
                "Bill Sundry",
                "Item",
                "Warehouse",
                "Unit"
            };
        }

        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Mapping of Masters",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backExecute)
                }
            };
        }

        //Save
        private void saveExecute(object obj)
        {
            SaveRequested?.Invoke();
        }

        //Return
        public void quitRec(DependencyObject depObj) => backExecute(depObj);

        //Back
        private void backExecute(object obj)
        {
            // A parameter that is not a DependencyObject, null included, makes back do nothing.
            DependencyObject depObj = obj as DependencyObject;

            if (depObj != null)
            {
                NavigationService navService = NavigationService.GetNavigationService(depObj);

                // GoBack is used only when the element sits in a navigation host that has history;
                // otherwise the method falls through to closing the window.
                if (navService != null && navService.CanGoBack)
                {
                    navService.GoBack();
                    return;
                }

                // GetWindow returns null for an element not inside a window, in which case nothing
                // is closed.
                Window window = Window.GetWindow(depObj);

                if (window != null)
                {
                    window.Close();
                }
            }
        }        
    }
}
