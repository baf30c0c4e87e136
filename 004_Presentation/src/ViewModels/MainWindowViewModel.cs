/*
 * Holds the main window's sidebar and top bar view models and rebuilds both whenever the login
 * state changes, reattaching its own handlers to each new instance. The latest constructed object
 * is published through the static Instance. Logout refuses to run during an exclusive operation;
 * otherwise it drops back to the pre-login layout, clears navigation and report caches, and then
 * calls openSelectCompany. Favorite keys from the top bar are split into a menu code and an action
 * and routed to the same handlers the sidebar uses.
 */
using Controller.Constants;
using Controller.DTOs;
using Domain.Entities;
using Domain.Enums;
using Presentation.Data;
using Presentation.Services;
using Presentation.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Presentation.Controls;

namespace Presentation.ViewModels
{
    public partial class MainWindowViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Overwritten by every constructor call, so Instance always points at the most recently
        /// created view model.
        /// </summary>
        private static MainWindowViewModel _instance;
        public static MainWindowViewModel Instance { get { return _instance; } }      
        /// <summary>
        /// Read right after OnMenuItemSelected for a favorite key without a suffix; while false,
        /// OnPlusButtonClicked is also called for the same item.
        /// </summary>
        private bool _navigationHandled;
        private readonly INavigationService navigationService;
        /// <summary>
        /// Passed to the sidebar data provider and to the top bar constructor, so each rebuild
        /// reflects the current login state; the constructor and logout both set it to false.
        /// </summary>
        public bool isPostLogin { get; private set; }
        public SideBarViewModel sideBarViewModel { get; private set; }
        public TopBarViewModel topBarViewModel { get; private set; }

        private bool _bulkProcessStarted;
        public bool BulkProcessStarted
        {
            get { return _bulkProcessStarted; }
            // Raises PropertyChanged on every assignment, even when the value is unchanged.
            set
            {
                _bulkProcessStarted = value;
                OnPropertyChanged(nameof(BulkProcessStarted));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;


        #region Scheduler Task Management

        private DispatcherTimer _automateSyncTimer;

        #endregion

        #region BO Fields

        private bool _boLoginSyncPending;
        private DateTime _boLastPeriodicSync = DateTime.MinValue;
        private bool _ocrResumePending;

        private const string LEDGER_MENU_CODE = "M09-02-02";

        #endregion

        private bool _imsErrorReportNavigated;

        #region Constructor
        /// <summary>
        /// The wait cursor covers sidebar, top bar and timer setup and is reset to null at the end.
        /// </summary>
        public MainWindowViewModel(INavigationService navigationService = null, bool switchUserLogin = false)
        {
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            // Assigned before any setup runs, so Instance already refers to this object during the
            // rest of the constructor.
            _instance = this;
            this.navigationService = navigationService;
            isPostLogin = false;
            SetupSideBar();
            SetupTopBar();
            startAutomateSyncTimer();
            System.Windows.Input.Mouse.OverrideCursor = null;
        }

        private void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        #endregion

        #region Logout
        public void logout()
        {
            // Returns after the warning without touching any state, so the user stays logged in.
            if (GlobalVars.exclusiveOperationInProgress)
            {
                PopupService.Instance.ShowWarning("Operation in Progress", "Please wait for the ongoing operation to complete before logging out.");
                return;
            }

            // The flag stays true while the sidebar, top bar, navigation and caches are reset, and
            // is cleared before openSelectCompany runs.
            GlobalVars.logingOut = true;
            // Cleared before the rebuild so the sidebar and top bar come back in their pre-login
            // form.
            isPostLogin = false;
            SetupSideBar();
            SetupTopBar();
            navigationService.ClearAll();
            // Clear static caches so next user doesn't see stale data
            Presentation.ViewModels.Reports.RepOptionsViewModel.ClearStaticCaches();
            GlobalVars.logingOut = false;
            openSelectCompany();
        }
        #endregion

        #region UI Setup
        /// <summary>
        /// Builds a new sidebar view model on each call and carries over the expanded and selected
        /// codes from the previous one; on the first call both saved values are null because no
        /// sidebar exists yet.
        /// </summary>
        private void SetupSideBar()
        {
            // Capture current state before rebuild WITHOUT firing SelectionChanged
            var savedExpanded = sideBarViewModel?.GetExpandedCodes();
            var savedSelectedCode = sideBarViewModel?.GetSelectedCode();

            var dataProvider = new SideBarDataProvider();
            sideBarViewModel = dataProvider.GetSideBarData(isPostLogin);
            sideBarViewModel.MenuItemSelected += OnMenuItemSelected;
            sideBarViewModel.PlusButtonClicked += OnPlusButtonClicked;

            // Subscribe NavigationService.NavigatedBack so the sidebar highlight
            // follows back navigation. Unsubscribe first to prevent stacking on re-setup.
            NavigationService.Instance.NavigatedBack -= OnNavigatedBack;
            NavigationService.Instance.NavigatedBack += OnNavigatedBack;

            // Restore expanded state if sidebar is expanded
            if (!sideBarViewModel.IsCollapsed)
            {
                sideBarViewModel.RestoreExpandedCodes(savedExpanded);
            }

            // Restore selection without firing SelectionChanged (prevents navigation)
            if (!string.IsNullOrEmpty(savedSelectedCode))
            {
                sideBarViewModel.SelectByCode(savedSelectedCode, false);
            }

            // Force-collapse sub-item expansions if sidebar is currently collapsed
            if (sideBarViewModel.IsCollapsed)
            {
                sideBarViewModel.CollapseAllExpansions();
            }

            // Bindings to sideBarViewModel update to the new instance only through this
            // notification.
            OnPropertyChanged(nameof(sideBarViewModel));
        }

        /// <summary>
        /// The back-navigation entry carries the menu code and input-form flag, which are passed
        /// straight to the sidebar selection.
        /// </summary>
        private void OnNavigatedBack(object sender, (string menuCode, bool isInputForm) entry)
        {
            sideBarViewModel?.SelectByCode(entry.menuCode, entry.isInputForm);
        }

        /// <summary>
        /// The old top bar is unhooked and disposed before its replacement is built, so its events
        /// no longer reach this view model.
        /// </summary>
        private void SetupTopBar()
        {
            if (topBarViewModel != null)
            {
                topBarViewModel.FavoriteNavigationRequested -= OnFavoriteNavigationRequested;
                topBarViewModel.CompanySwitchRequested -= OnCompanySwitchRequested;
                topBarViewModel.Dispose();
            }

            // Load favorites from DB when entering post-login state
            if (isPostLogin)
            {
                FavoritesService.LoadFavoritesFromDb();
            }

            // The new top bar receives the same login state and navigation service as the sidebar
            // rebuild.
            topBarViewModel = new TopBarViewModel(isPostLogin, navigationService);
            topBarViewModel.FavoriteNavigationRequested += OnFavoriteNavigationRequested;
            topBarViewModel.CompanySwitchRequested += OnCompanySwitchRequested;
            OnPropertyChanged(nameof(topBarViewModel));
        }

        /// <summary>
        /// The select-company handler is attached only when the view's DataContext is a
        /// SelectCompanyViewModel.
        /// </summary>
        private void OpenSelectCompanyAfterLogout()
        {
            var selectCompany = new SelectCompany(navigationService);

            var viewModel = selectCompany.DataContext as SelectCompanyViewModel;
            if (viewModel != null)
            {
                viewModel.CompanySelected += OnCompanySelected;
            }

            // History is cleared before navigating, so nothing from before the company selection
            // remains to go back to.
            navigationService.ClearHistory();
            navigationService.NavigateTo(selectCompany);
        }

        /// <summary>
        /// Refresh UI components after user switch
        /// </summary>
        public void RefreshAfterUserSwitch()
        {
            // Refresh UI components 
            SetupSideBar();
            SetupTopBar();            
        }

        /// <summary>
        /// Rebuilds only the sidebar; the top bar and its favorites stay as they are.
        /// </summary>
        public void refreshsidebar()
        {
            SetupSideBar();
        }
        #endregion

        #region Favorite Navigation
        private void OnFavoriteNavigationRequested(object sender, string nodeKey)
        {
            // Parse the node key to extract menuCode and action
            // Format: "menuCode" for expand, "menuCode-L" for List, "menuCode-F" for Form
            string menuCode = nodeKey;
            string actionSuffix = "";

            // Example: "M09-02-02-L" gives menu code "M09-02-02" with action L, and "M09-02-02-F"
            // gives action F. A key of two characters or fewer, such as "-L", or a null key keeps
            // the whole key as the menu code with no action.
            if (nodeKey != null && nodeKey.Length > 2)
            {
                if (nodeKey.EndsWith("-L"))
                {
                    menuCode = nodeKey.Substring(0, nodeKey.Length - 2);
                    actionSuffix = "L";
                }
                else if (nodeKey.EndsWith("-F"))
                {
                    menuCode = nodeKey.Substring(0, nodeKey.Length - 2);
                    actionSuffix = "F";
                }
            }

            // A stand-alone item carrying only the code is enough for the sidebar handlers to act
            // on.
            var item = new SideBarItemViewModel { Code = menuCode };

            if (actionSuffix == "F")
            {
                OnPlusButtonClicked(this, item);
            }
            else if (actionSuffix == "L")
            {
                OnMenuItemSelected(this, item);
            }
            else
            {
                OnMenuItemSelected(this, item);
                // A key without a suffix first tries list navigation and opens the form only if
                // that did not navigate.
                if (!_navigationHandled)
                {
                    OnPlusButtonClicked(this, item);
                }
            }
        }
        #endregion

        #region Performance

        /// <summary>
        /// Shows the wait cursor and queues its reset at Background priority, so the reset runs
        /// only after the dispatcher has finished higher-priority pending work.
        /// </summary>
        private void ShowFormOpenHourglass()
        {
            Mouse.OverrideCursor = Cursors.Wait;

            Application.Current?.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Background,
                new Action(() =>
                {
                    Mouse.OverrideCursor = null;
                }));
        }
        #endregion
    }
}
