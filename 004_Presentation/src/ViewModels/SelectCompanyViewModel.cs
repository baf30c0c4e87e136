/*
 * Drives the company-selection screen: it loads the company list on a pool thread into a bound
 * collection, can fill a data-size column in the background, and opens a chosen company. Opening
 * checks the disk binding, the licence claim and the financial year, sets up the database, and
 * then either asks the view to show a login popup or raises CompanySelected. Delete and split ask
 * for confirmation, then either run at once or store a pending action until the view reports
 * authentication through the matching completion or cancel method. IsOpeningCompany, the
 * pending-action fields and many GlobalVars values are shared across these flows. The nested
 * Company row reports menu opens to its parent so only one row menu stays open.
 */
using System;
using System.Linq;
using Controller.DTOs;
using Controller.Services;
using Controller.Constants;
using Controller.Helpers;
using Presentation.DatabaseInitializer;
using Presentation.Commands;
using Controller.Authorization;
using Controller.Authorization.AuthServices;
using Controller.Authorization.UserDTOs;
using Controller.Registry;
using Controller.Interfaces;
using Domain.Entities;
using Presentation.Views;
using Presentation.Services;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Windows;
using Microsoft.Win32;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    /// <summary>
    /// The view model for the list page. It exposes bindable state, raises events that ask the view
    /// to show login or authentication popups, and receives callbacks from the view when those
    /// popups finish. Most company context is written into GlobalVars, not kept here.
    /// </summary>
    public class SelectCompanyViewModel : INotifyPropertyChanged
    {
        // Background load of the data-size column; awaited by callers that need real sizes.
        private Task _dataSizeLoad;
        /// <summary>
        /// Bound to the list view. LoadCompaniesAsync clears it and refills it one row at a time on
        /// the UI thread. LoadDataSizesAsync works on a copy taken when it starts, so rows added
        /// later get no size from that run.
        /// </summary>
        public ObservableCollection<Company> Companies { get; set; }

        /// <summary>
        /// Created only in the constructor branch that also wires the commands and starts the load.
        /// Both open paths call setDbConfig on it to point the data layer at the chosen company and
        /// year.
        /// </summary>
        private DbConfigSetter dbConfigSetter;
        /// <summary>
        /// Optional and injected; only executeCreateCompany uses it, through a null-conditional
        /// call. Every other navigation in this class goes through NavigationService.Instance.
        /// </summary>
        private readonly INavigationService navigationService;

        // Number of crashes today from which the open flow runs the sync path
        private const short CRASH_COUNTER = 3;

        /// <summary>
        /// Plain bindable title; each set raises a change notification.
        /// </summary>
        private string _selectCompanyTitle = "List of Companies";
        public string SelectCompanyTitle
        {
            get => _selectCompanyTitle;
            set { _selectCompanyTitle = value; onPropertyChanged("SelectCompanyTitle"); }
        }
        /// <summary>
        /// Set only when the provider is Access. In the other branch the data path is cleared but
        /// this suffix keeps whatever text it already had.
        /// </summary>
        private string _dataPathSuffix = "";
        public string DataPathSuffix
        {
            get => _dataPathSuffix;
            set { _dataPathSuffix = value; onPropertyChanged("DataPathSuffix"); }
        }

        // Delete Authentication Popup
        public List<UserProfileEntity> UserProfilesForDeleteAuth { get; private set; }
        /// <summary>
        /// Raised by deleteCompany when the company has super users. The view is expected to show
        /// the password popup and then call OnDeleteAuthCompleted or CancelDeleteAuth.
        /// </summary>
        public event EventHandler RequestShowDeleteAuth;

        // Split Authentication Popup
        public event EventHandler RequestShowSplitAuth;
        /// <summary>
        /// These four fields hold the split context between splitCompanyWithAuth and
        /// OnSplitAuthCompleted. The users list is what the completion checks the authenticated
        /// name against.
        /// </summary>
        private Action _pendingSplitAction;
        private List<UserProfileEntity> _splitAuthUsers;
        private string _splitAuthCompName;
        private string _splitAuthCompCode;

        /// <summary>
        /// The setter also writes GlobalVars.showCompSize, and the backing field starts from that
        /// global, so a new instance of this view model picks up the last choice.
        /// StartDataSizePrefetch reads this property to decide whether to start loading sizes.
        /// </summary>
        public bool ShowDataSize
        {
            get => _showDataSize;
            set
            {
                _showDataSize = value;
                GlobalVars.showCompSize = value;
                onPropertyChanged("ShowDataSize");
            }
        }

        private Company SelectedCompany;

        /// <summary>
        /// Read from the global when the object is built. Changing the global elsewhere later does
        /// not update this field.
        /// </summary>
        private bool _showDataSize = GlobalVars.showCompSize;

        // Event to notify view that login is needed
        public event EventHandler<CompanyLoginEventArgs> CompanySelected;

        // Event to inform View to display login page
        public event EventHandler<LoginRequestEventArgs> RequestShowLogin;


        // Bindable properties
        public string SearchBarHint { get; set; } = "Search by Name, Code, GSTIN";
        public string CreateCompanyBtn { get; set; } = "Create Company";

        // Bindable properties
        private bool _isLoading;

        /// <summary>
        /// True for the whole of LoadCompaniesAsync, including the pool-thread part.
        /// OpenCompanyByCode polls it so it does not search a half-filled list.
        /// </summary>
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                onPropertyChanged("IsLoading");
            }
        }

        // Reentrancy guard against concurrent and rapid double-fire company opens
        private bool _isOpeningCompany;
        /// <summary>
        /// Serves as the reentrancy flag for openCompany and drives the busy overlay binding. Every
        /// set also flips the sidebar's enabled state to the opposite value when a main window view
        /// model exists; with no instance, only the notification is raised.
        /// </summary>
        public bool IsOpeningCompany
        {
            get => _isOpeningCompany;
            set
            {
                _isOpeningCompany = value;
                onPropertyChanged("IsOpeningCompany");
                // Disable the sidebar while a company is opening so the user can't queue another operation
                SideBarViewModel sidebar = MainWindowViewModel.Instance?.sideBarViewModel;
                if (sidebar != null)
                    sidebar.IsSidebarEnabled = !value;
            }
        }

        private bool _isLoadingSizes;
        public bool IsLoadingSizes
        {
            get => _isLoadingSizes;
            set
            {
                _isLoadingSizes = value;
                onPropertyChanged("IsLoadingSizes");
            }
        }

        private bool _isPopupOpen;
        /// <summary>
        /// Set to true just before a login or authentication event is raised. ClosePopup clears it.
        /// </summary>
        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set
            {
                _isPopupOpen = value;
                onPropertyChanged("IsPopupOpen");
            }
        }

        private object _currentPopupPage;
        /// <summary>
        /// Typed as object so the view can host any page in the popup.
        /// </summary>
        public object CurrentPopupPage
        {
            get => _currentPopupPage;
            set
            {
                _currentPopupPage = value;
                onPropertyChanged("CurrentPopupPage");
            }
        }

        /// <summary>
        /// Clears the popup content, its visibility and the opening flag together. Because the flag
        /// goes through its setter, closing any popup here also turns the sidebar back on.
        /// </summary>
        public void ClosePopup()
        {
            this.CurrentPopupPage = null;
            this.IsPopupOpen = false;
            this.IsOpeningCompany = false;
        }

        // Login properties
        private List<UserProfileDTO> _userList { get; set; }
        /// <summary>
        /// Written by both open paths and sent on in CompanySelected by OnLoginCompleted, so it
        /// must hold the value from the most recent open.
        /// </summary>
        private bool _authEnabled;
        // Action to run after delete authentication succeeds
        private Action _pendingDeleteAction;

        // Called after a successful login to finish opening the company
        public void OnLoginCompleted(bool oldCompSync = false)
        {
            // ClosePopup runs first, so the opening flag and sidebar are reset before navigation.
            // History and content are then cleared so back navigation cannot return to this list.
            // GlobalVars.currUser is expected to be set by the login flow before this is called.
            // oldCompSync defaults to false, which is what the async path uses.
            ClosePopup();
            NavigationService.Instance.ClearHistory();
            NavigationService.Instance.ClearContent();
            this.CompanySelected?.Invoke(this, new CompanyLoginEventArgs(GlobalVars.currUser, _authEnabled, _userList, oldCompSync));
        }

        // Constructor
        public SelectCompanyViewModel(bool getCompDet = false, INavigationService NavigationService = null)
        {
            // May be null with the default arguments. Creating a company then has no page to
            // navigate to.
            navigationService = NavigationService;
            this.Companies = new ObservableCollection<Company>();

            // For fetching company data only
            if (!getCompDet)
            {
                // If Company Details are not fetched simply get dbConfig and other stuff
                dbConfigSetter = new DbConfigSetter();
                // The company repository is loaded only when the service registry has none yet. An
                // earlier instance that already registered it is reused.
                if(!ServiceRegistry.IsRegistered<ICompanyRepository>())
                    dbConfigSetter.loadCompRep();

                // Initialize commands With lambdas to pass the correct parameters
                EnterPressedCommand = new RelayCommand(openCompany);
                CreateCompanyCommand = new RelayCommand(executeCreateCompany);

                // Fire-and-forget: the constructor returns before the list is filled. Callers wait
                // on IsLoading and do not await a task.
                LoadCompaniesAsync();
            }
        }


        /// <summary>
        /// Async void, so callers cannot await it. Any exception is swallowed and the method moves
        /// on to the empty-list check. It is also called after delete and split to refresh the
        /// rows.
        /// </summary>
        private async void LoadCompaniesAsync()
        {
            IsLoading = true;
            try
            {
                // Runs on the calling thread before any provider-specific path is worked out.
                CommonFnc.setBusyEnv();

                // Resolve the data path before the list is read
                if (GlobalVars.provider == Controller.Constants.Provider.access)
                {
                    // Access companies are found through a resolved data path, which is also shown
                    // in the title suffix. Other providers pass an empty path to the service.
                    GlobalVars.dataPath = CommonFnc.getAccessDataPath();
                    DataPathSuffix = "(Data Path: " + GlobalVars.dataPath + ")";
                }
                else
                {
                    GlobalVars.dataPath = "";
                }

                // Runs on the UI thread before the pool work starts. The collection is bound, so
                // it cannot be cleared from the worker.
                Companies.Clear();
                await Task.Run(() =>
                {
                    CompanyService companyService = new CompanyService();
                    List<CompanyInfoDTO> complist = companyService.getCompanyList(GlobalVars.dataPath, true);

                    // Only seed the shared company info list while no user is logged in
                    if (!GlobalVars.userLoggedIn)
                        GlobalVars.companyInfoList = complist;

                    foreach (var c in complist)
                    {
                        // Null LastLogin and data file path become empty strings, so rows never
                        // hold null for them. An empty LastLogin makes LastLoginSort return
                        // DateTime.MaxValue.
                        Company comp = new Company(c.Name, c.Code, c.CompFYStr, c.GSTNo, c.LastLogin ?? "", this, c.dataFilePath ?? "");

                        // Use Application.Current.Dispatcher.Invoke for synchronous UI updates
                        Application.Current?.Dispatcher?.Invoke(() =>
                        {
                            Companies.Add(comp);
                        });
                    }
                });
            }
            catch (Exception)
            {
            }
            finally
            {
                // Cleared even after a failure. This ends any OpenCompanyByCode poll, which then
                // finds no match in an empty list.
                IsLoading = false;
            }

            // Prompt the user only once the load (and any overlay) has settled, when the list is genuinely empty
            if (Companies.Count == 0)
            {
                // ContextIdle priority lets pending layout and rendering finish before the prompt
                // shows. A load that failed and left the list empty also reaches this prompt.
                Application.Current?.Dispatcher?.BeginInvoke((Action)promptForEmptyList,
                    System.Windows.Threading.DispatcherPriority.ContextIdle);
            }
        }

        // Size prefetch: the expensive read (FS walk or Access DB open) runs in the background.
        // Callers that need the sizes just wait for the prefetch.
        public void StartDataSizePrefetch()
        {
            // When the column is hidden, the stored task becomes null and
            // EnsureDataSizesLoadedAsync starts one on demand. Each call replaces any earlier task
            // with a new run over the current rows.
            _dataSizeLoad = ShowDataSize ? LoadDataSizesAsync() : null;
        }

        public Task EnsureDataSizesLoadedAsync()
        {
            // Starts a load on first need. Later calls return the same task, so sizes are read
            // once until StartDataSizePrefetch replaces it.
            if (_dataSizeLoad == null)
                _dataSizeLoad = LoadDataSizesAsync();
            return _dataSizeLoad;
        }

        // Only the DB / OS size calls run on the pool thread; the results are applied to the rows on the UI thread.
        private async Task LoadDataSizesAsync()
        {
            // Taken on the calling thread so the pool work iterates a separate list and not the
            // live bound collection.
            var rows = Companies.ToList();
            await Task.Run(() =>
            {
                CompanyService companyService = new CompanyService();
                var sizes = new ConcurrentDictionary<Company, (long Bytes, string Text)>();
                // Up to eight size reads run at once. The concurrent dictionary takes writes from
                // several threads and is keyed by the row objects.
                Parallel.ForEach(rows, new ParallelOptions { MaxDegreeOfParallelism = 8 }, row =>
                {
                    long bytes = 0;
                    string text;
                    try
                    {
                        bytes = companyService.getCompanyDataSizeBytes(row.Code, row.DataFilePath);
                        // Bytes are converted to megabytes and rounded to two places before
                        // formatting. Example: 1,572,864 bytes / 1,048,576 = 1.5, which stays 1.5
                        // after rounding.
                        text = CommonFnc.FormatNum(System.Math.Round(bytes / 1048576.0, 2), 16, 0, true, false);
                    }
                    catch
                    {
                        // A failed read gives a size of zero and blank text, so one bad company
                        // does not stop the others.
                        bytes = 0;
                        text = "";
                    }
                    sizes[row] = (bytes, text);
                });

                // All rows are updated in one UI-thread call after every read has finished, not as
                // each one completes.
                Application.Current?.Dispatcher?.Invoke(() =>
                {
                    foreach (var row in rows)
                        if (sizes.TryGetValue(row, out var size))
                        {
                            row.DataSizeBytes = size.Bytes;
                            row.DataSize = size.Text;
                        }
                });
            });
        }

        // Ask the user what to do when no companies are found.
        private void promptForEmptyList()
        {
            // In this mode the list is not editable from here: a warning is shown and the user is
            // sent back.
            if (GlobalVars.BusyOnline)
            {
                PopupService.Instance.ShowWarning("No Company found !!", "No Company found. Kindly contact Nimbus Softworks.", null);
                NavigationService.Instance.GoBack();
                return;
            }

            bool isAccess = GlobalVars.provider == Controller.Constants.Provider.access;
            // With Access and no full rights on the data folder, creating a company there is not
            // offered.
            if (isAccess && !CommonFnc.hasFullAccessOnDataPath(GlobalVars.dataPath))
            {
                PopupService.Instance.ShowError("Access Denied !", "You do not have 'Full Access' on specified data directory.", null);
                NavigationService.Instance.GoBack();
                return;
            }

            string serverName = "";
            if (!isAccess)
            {
                try { serverName = FileReader.getSqlCredentials()?.serverName; } catch { }
            }

            string empMessage = isAccess ? "No Company Found At Specified Data Path" : "No Company Found At Specified Data Server";
            string changecomp = isAccess ? "Change Data Path" : "Change Server Information";

            // Returns 1 for the first button and 2 for the second. Any other value, such as
            // closing the dialog, falls to the default branch and goes back.
            int res = PopupService.Instance.GetOption2(empMessage, "Create New Company", changecomp, "Select Company !");

            switch (res)
            {
                case 1:
                    // Create New Company
                    this.executeCreateCompany();
                    break;
                case 2:
                    // Change data path/server
                    NavigationService.Instance.NavigateTo(new DataMangement());
                    break;
                default:
                    // Go back
                    NavigationService.Instance.GoBack();
                    break;
            }
        }


        // Create New Company
        private void executeCreateCompany(object obj = null)
        {
            // License gate: route to the activation page only while the licence is genuinely action-required
            if (MainWindow.RequiresActivation())
            {
                // The flag is set before the activation page is shown, and the create page is not
                // opened.
                MainWindow.ActivationOpenedInApp = true;
                MainWindow.ShowActivationPage(new frmActivate());
                return;
            }

            // Block during an exclusive operation (backup, restore, reindex, data management).
            if (TopBarViewModel.exclusiveOperationInProgress())
                return;

            // If the creation gate refuses, the method returns with no message of its own.
            if (!CompanyCreationGate.TryAuthorize())
                return;

            var page = new CreateCompany();
            var createVm = page.DataContext as CreateCompanyViewModel;
            if (createVm != null)
            {
                // If the new company is opened from the create page, the callback raises
                // CompanySelected on this view model. It passes the current user or "User", auth
                // off, no user list and oldCompSync false.
                createVm.OnCompanySelectedCallback = () =>
                {
                    CompanySelected?.Invoke(this, new CompanyLoginEventArgs(GlobalVars.currUser ?? "User", false, null, false));
                };
            }

            // With no injected navigation service, nothing is shown.
            navigationService?.NavigateTo(page);
        }

        // Called when user clicked to open a specific company
        // Company Open command
        public ICommand EnterPressedCommand { get; }

        /// <summary>
        /// Assigned only in the constructor branch that loads the list; with getCompDet true it
        /// stays null.
        /// </summary>
        public ICommand CreateCompanyCommand { get; }


        // Called from the CodeBehind when enterkey is pressed on the page load
        public async void OpenCompanyByCode(string compCode)
        {
            // Wait until the company list has finished loading
            while (IsLoading)
                await Task.Delay(50);

            // Find the company with the matching code
            foreach(Company comp in Companies)
            {
                // The method polls IsLoading every 50 ms before searching, then opens the first
                // company whose code matches, ignoring case. With no match, nothing happens.
                if (string.Equals(comp.Code, compCode, StringComparison.OrdinalIgnoreCase))
                {
                    // Found the matching company and call openCompany with it
                    openCompany(comp);
                    break;
                }
            }
        }

        // Called when Enter key is pressed on the Select Company page
        public void onEnterKeyPressed()
        {
        }


        /// <summary>
        /// The row whose menu is currently open, or null. It is kept so opening another row's menu
        /// can close this one.
        /// </summary>
        private Company _lastOpenedPopup;

        /// <summary>
        /// Call this from the company's IsMenuOpen setter or popup Opened event.
        /// Closes the menu of any other company that is still open.
        /// </summary>
        public void onPopupOpened(Company opened)
        {
            // Setting the old row to closed runs its setter, which calls closeMenu with that row.
            // The field still points at that row, so it is cleared, and it is then reset to the
            // newly opened row.
            if (_lastOpenedPopup != null && _lastOpenedPopup != opened)
            {
                _lastOpenedPopup.IsMenuOpen = false;
            }
            _lastOpenedPopup = opened;
        }

        public void closeMenu(Company closing)
        {
            // Clears the field only when the closing row is the one being tracked, so closing a
            // row that is not tracked does not forget the current one.
            if (_lastOpenedPopup == closing)
                _lastOpenedPopup = null;
        }

        /// <summary>
        /// A synchronous version of the list load. It returns a new collection and does not touch
        /// Companies or GlobalVars.companyInfoList. Exceptions go to the caller.
        /// </summary>
        public ObservableCollection<Company> getCompanyList()
        {
            CommonFnc.setBusyEnv();

            ObservableCollection<Company> companies = new ObservableCollection<Company>();

            if (GlobalVars.provider == Controller.Constants.Provider.access)
            {
                GlobalVars.dataPath = CommonFnc.getAccessDataPath();
                DataPathSuffix = "(Data Path: " + GlobalVars.dataPath + ")";
            }
            else
                GlobalVars.dataPath = "";

            CompanyService companyservice = new CompanyService();
            var complist = companyservice.getCompanyList(GlobalVars.dataPath, true);
            foreach (var c in complist)
            {
                companies.Add(new Company(c.Name, c.Code, c.CompFYStr, c.GSTNo, c.LastLogin ?? "", this, c.dataFilePath ?? ""));
            }
            
            return companies;
        }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name. Callers pass literal strings, so the name
        /// must match the property exactly for bindings to update.
        /// </summary>
        public void onPropertyChanged(string p)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(p));
        }

        // Opening company View through condition and call
        private async void openCompany(object obj)
        {
            // The order of checks matters: wrong argument type, then a running exclusive
            // operation, then an open already in progress. Each one returns without a message.
            if (!(obj is Company)) return;
            // Block during an exclusive operation (backup, restore, reindex, data management).
            if (TopBarViewModel.exclusiveOperationInProgress())
                return;
            if (IsOpeningCompany) return;

            // Thresholded by today's crash count. At or above the threshold, the whole login/open flow goes sync.
            bool crashOccurred = CrashLogger.getTodayCrashCount() >= CRASH_COUNTER;
            // Example: with CRASH_COUNTER at 3, a third crash logged today makes the count 3, and
            // 3 >= 3 selects openCompanySync. Counts of 0 to 2 use openCompanyAsync.
            if (crashOccurred)
                openCompanySync(obj);
            else
                openCompanyAsync(obj);
        }

        // License enforcement at company selection. The licence is the single source of truth for the totals; the cloud claim mechanism adds the per-company identity and row-data through GlobalVars.LicenseInfo.
        private async Task<bool> EnsureCompanyAgainstLicenseAsync(Company selected)
        {
            
            // Returns true to allow the open. Demo builds and licences with no serial number skip
            // the check. Otherwise the company's GUID is looked up and registered through the
            // claim service. A missing GUID, a refusal or any exception shows an error and returns
            // false.
            try
            {
                // Demo builds, developer builds and licences carrying no serial number only get the licence file and no cloud-backed per-company identity to verify against
                if (GlobalVars.DEMO_COPY || GlobalVars.LicenseInfo == null
                    || string.IsNullOrWhiteSpace(GlobalVars.LicenseInfo.SerialNo))
                {
                    return true;
                }

                // The code is matched ignoring case. If the shared list was never seeded, the GUID
                // is null and the open is refused.
                var info = GlobalVars.companyInfoList?.FirstOrDefault(c => string.Equals(c.Code, selected.Code, StringComparison.OrdinalIgnoreCase));
                var guid = info?.GUID;
                if (string.IsNullOrWhiteSpace(guid))
                {
                    PopupService.Instance.ShowError("Company Restricted",
                        "This company is missing its unique identifier. Please contact your administrator.");
                    return false;
                }

                // The backend and connection-string override come from the resolver and go
                // straight to the claim service.
                var (backend, connectionStringOverride) = CompInfoConnectionResolver.Resolve();
                var claimService = new Heimdall.Licensing.CompanyClaimService(System.AppDomain.CurrentDomain.BaseDirectory, new Heimdall.Licensing.LicenseApiClient(null), backend, connectionStringOverride);
                // The claim is keyed by GUID and also sends the company's name and GSTIN.
                // result.Allowed alone decides the outcome.
                var result = await claimService.EnsureCompanyRegisteredAsync(guid, selected.Name, selected.GSTIN);
                if (result.Allowed)
                    return true;

                PopupService.Instance.ShowError("Company Restricted",
                    result.ErrorMessage ?? "This company could not be opened against the current licence.");
                return false;
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("EnsureCompanyAgainstLicenseAsync", ex.Message, ex);
                PopupService.Instance.ShowError("Company Restricted",
                    "Could not verify this company against the licence. Please try again or contact your administrator.");
                return false;
            }
        }

        // Used whenever today's crash count reaches the threshold.
        private async void openCompanySync(object obj)
        {
            // Used when there have been many crashes today; it is still async void. Unlike the
            // async path, it loads company config and settings and records the last login. It also
            // shows the login popup only when mapped user names exist, and it reports oldCompSync
            // as true.
            if (!(obj is Company selected)) return;

            IsOpeningCompany = true;
            // Yields once so the overlay bound to IsOpeningCompany can draw before the blocking
            // service calls.
            await Task.Delay(50); // let the overlay's busy spinner start before the work

            try
            {
                CompanyService companyService = new CompanyService();
                string strError = "";
                // On failure the service may fill strError. An empty message falls back to a fixed
                // text.
                if (!companyService.checkHDDBinding(selected.Code, ref strError))
                {
                    string errorMsg = string.IsNullOrWhiteSpace(strError) ? "Can't Login with current Hard Disk" : strError;
                    PopupService.Instance.ShowError("Can't Login !", errorMsg);
                    IsOpeningCompany = false;
                    return;
                }

                // License / company-count gate before anything flips to per-company state
                if (!await EnsureCompanyAgainstLicenseAsync(selected))
                {
                    IsOpeningCompany = false;
                    return;
                }

                // Setup connection for the selected company
                // Get latest financial year of the selected company
                List<string> arrFYNo = companyService.getAllFinYears(selected.Code);
                int curFy;
                if (arrFYNo != null && arrFYNo.Count > 0)
                {
                    // The saved year comes from the registry, keyed by company name. Example:
                    // years "2021", "2022", "2023" with a saved 2020; "2020" is not in the list,
                    // so curFy becomes 2023 and is saved back.
                    curFy = CommonFunctions.GetCurYearFromReg(selected.Name);
                    if (!arrFYNo.Contains(curFy.ToString()))
                    {

                        // int.Parse throws on a non-numeric entry; the outer catch shows it as an
                        // error popup and the finally block resets the flag.
                        curFy = int.Parse(arrFYNo[arrFYNo.Count - 1]);
                        CommonFunctions.SetCurYearToReg(selected.Name, curFy);
                    }
                }
                else
                {
                    PopupService.Instance.ShowError("Error !", "No financial year exists for this company.");
                    IsOpeningCompany = false;
                    return;
                }

                // A zero year can only reach here if a zero was saved and listed, or the last
                // entry parsed as zero. The last entry is then parsed again with Text2Int, and any
                // failure is ignored.
                if (curFy == 0)
                {
                    // Clear any leaked multi-user flag from a previous session
                    if (GlobalVars.provider == Controller.Constants.Provider.sqlserver)
                        companyService.restoreMultiUserMode(selected.Code);

                    // Ignore the saved FY and fall back to the latest existing year
                    try
                    {
                        if (arrFYNo != null && arrFYNo.Count > 0)
                        {
                            curFy = CommonFunctions.Text2Int(arrFYNo[arrFYNo.Count - 1]);
                            CommonFunctions.SetCurYearToReg(selected.Name, curFy);
                        }
                    }
                    catch { }
                }

                // Still zero after the retry means no usable year, so the open stops here.
                if (curFy == 0)
                {
                    PopupService.Instance.ShowError("Error !", "Unable to get Current Financial Year Information.");
                    IsOpeningCompany = false;
                    return;
                }

                // This path has no catch of its own here. A connection failure goes to the outer
                // catch and shows the exception message.
                dbConfigSetter.setDbConfig(selected.Code, curFy, GlobalVars.dataPath);

                // Name, year and code are written to GlobalVars only after the database config
                // call has returned.
                GlobalVars.compName = selected.Name;
                GlobalVars.curFy = curFy;
                GlobalVars.compCode = selected.Code;
            
                // Validate creation date integrity
                if (!companyService.validateCompanyCreationDate(selected.Code, curFy))
                {
                    PopupService.Instance.ShowError("Validation Error",
                        "Company Creation Date does not match the Financial Year records. Please restore the original company data or contact your administrator.");
                    IsOpeningCompany = false;
                    return;
                }
            
                // Company config, settings and the last-login time are handled only in this path,
                // in this order.
                companyService.loadCompanyConfig();
                companyService.loadCompSettings();
                companyService.updateLastLogin(DateTime.Now);

                if (GlobalVars.licenseDetDTO != null)
                { GlobalVars.licenseDetDTO = CommonFunctions.getLicenseDet(); }
                APIService apiService = new APIService(GlobalVars.licenseDetDTO);

                UserService userService = new UserService();
                List<string> existingusers = new List<string>();
                // The user list is filled only when auth is enabled; otherwise it stays empty.
                _authEnabled = userService.checkIfAuthEnabledInBusy();
                _userList = new List<UserProfileDTO>();

                if (_authEnabled)
                    _userList = userService.setupExistingUsers();

                if (_authEnabled)
                {
                    // In the sync path users are mapped first, so the login prompt depends on
                    // getUserList returning any names; the login request still carries the engine's
                    // users, whose first login stores the password typed (the engine gives none).
                    userService.mapUsers(_userList);
                    existingusers = userService.getUserList();
                }

                // When auth is off, existingusers keeps its initial empty list, so the company
                // opens directly as "User".
                if (existingusers.Count > 0)
                {
                    IsPopupOpen = true;
                    // The second argument is set only in this path. The opening flag is cleared
                    // right after raising the event, so the sidebar is enabled again while the
                    // popup is shown.
                    RequestShowLogin?.Invoke(this, new LoginRequestEventArgs(_userList, true));
                    IsOpeningCompany = false;
                }
                else
                {
                    LoginService loginService = new LoginService();
                    loginService.loadUserContext("User", _authEnabled);
                    GlobalVars.currUser = "User";

                    // Once this is set, later list loads stop replacing
                    // GlobalVars.companyInfoList.
                    GlobalVars.userLoggedIn = true;

                    NavigationService.Instance.ClearHistory();
                    NavigationService.Instance.ClearContent();
                    // Carries oldCompSync true, which the async path never sends.
                    this.CompanySelected?.Invoke(this, new CompanyLoginEventArgs(GlobalVars.currUser, _authEnabled, _userList, true));
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error !", "An error occurred while opening the company: " + ex.Message);
                IsOpeningCompany = false;
            }
            finally
            {
                // Runs on every exit, including the early returns inside the try, so the opening
                // flag is always cleared when this method ends.
                IsOpeningCompany = false;
            }
        }

        // Normal path, used while today's crash count stays below the threshold.
        private async void openCompanyAsync(object obj)
        {
            if (!(obj is Company selected)) return;

            IsOpeningCompany = true;
            // Same reason as in the sync path: the overlay gets a chance to draw before blocking
            // work starts.
            await Task.Delay(50); // let the overlay's busy spinner start before any work

            try
            {
                CompanyService companyService = new CompanyService();
                string strError = "";
                if (!companyService.checkHDDBinding(selected.Code, ref strError))
                {
                    string errorMsg = string.IsNullOrWhiteSpace(strError) ? "Can't Login with current Hard Disk" : strError;
                    PopupService.Instance.ShowError("Can't Login !", errorMsg);
                    IsOpeningCompany = false;
                    return;
                }

                // License / company-count gate before anything flips to per-company state
                if (!await EnsureCompanyAgainstLicenseAsync(selected))
                {
                    IsOpeningCompany = false;
                    return;
                }

                // Year resolution matches the sync path: the saved registry year if it is listed,
                // otherwise the last listed year, which is then saved back.
                List<string> arrFYNo = companyService.getAllFinYears(selected.Code);
                int curFy;
                if (arrFYNo != null && arrFYNo.Count > 0)
                {
                    curFy = CommonFunctions.GetCurYearFromReg(selected.Name);
                    if (!arrFYNo.Contains(curFy.ToString()))
                    {
                        // As in the sync path, a parse failure here is caught by the outer catch
                        // and shown as an error popup.
                        curFy = int.Parse(arrFYNo[arrFYNo.Count - 1]);
                        CommonFunctions.SetCurYearToReg(selected.Name, curFy);
                    }
                }
                else
                {
                    PopupService.Instance.ShowError("Error !", "No financial year exists for this company.");
                    IsOpeningCompany = false;
                    return;
                }

                if (curFy == 0)
                {
                    // Clear any leaked multi-user flag from a previous session
                    if (GlobalVars.provider == Controller.Constants.Provider.sqlserver)
                        companyService.restoreMultiUserMode(selected.Code);

                    // Ignore the saved FY and fall back to the latest existing year
                    try
                    {
                        if (arrFYNo != null && arrFYNo.Count > 0)
                        {
                            curFy = CommonFunctions.Text2Int(arrFYNo[arrFYNo.Count - 1]);
                            CommonFunctions.SetCurYearToReg(selected.Name, curFy);
                        }
                    }
                    catch { }
                }

                if (curFy == 0)
                {
                    PopupService.Instance.ShowError("Error !", "Unable to get Current Financial Year Information.");
                    IsOpeningCompany = false;
                    return;
                }

                try
                {
                    // A failure here shows a connection message and stops, without going through
                    // the outer catch.
                    dbConfigSetter.setDbConfig(selected.Code, curFy, GlobalVars.dataPath);
                }
                catch (Exception)
                {
                    PopupService.Instance.ShowError("Error !", "Unable to connect to the database.");
                    IsOpeningCompany = false;
                    return;
                }

                // Published only after the database config has been set up.
                GlobalVars.compName = selected.Name;
                GlobalVars.curFy = curFy;
                GlobalVars.compCode = selected.Code;

                // Validate creation date integrity
                if (!companyService.validateCompanyCreationDate(selected.Code, curFy))
                {
                    PopupService.Instance.ShowError("Validation Error",
                        "Company Creation Date does not match the Financial Year records. Please restore the original company data or contact your administrator.");
                    IsOpeningCompany = false;
                    return;
                }

                UserService userService = new UserService();
                List<string> existingusers = new List<string>();
                _authEnabled = userService.checkIfAuthEnabledInBusy();
                _userList = new List<UserProfileDTO>();

                if (_authEnabled)
                    _userList = userService.setupExistingUsers();

                // Here the login request is raised whenever auth is enabled, without checking
                // whether names exist. The view is expected to finish through OnLoginCompleted.
                if (_authEnabled)
                {
                    // The finally block clears IsOpeningCompany right after this, so the sidebar
                    // is enabled while the login popup is open.
                    IsPopupOpen = true;
                    RequestShowLogin?.Invoke(this, new LoginRequestEventArgs(_userList));
                }
                else
                {
                    // The user name is set before loadUserContext in this path.
                    GlobalVars.currUser = "User";

                    LoginService loginService = new LoginService();
                    loginService.loadUserContext(GlobalVars.currUser, _authEnabled);
                    GlobalVars.userLoggedIn = true;

                    NavigationService.Instance.ClearHistory();
                    NavigationService.Instance.ClearContent();
                    // Uses the default oldCompSync value of false.
                    this.CompanySelected?.Invoke(this, new CompanyLoginEventArgs(GlobalVars.currUser, _authEnabled, _userList));
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error !", "An error occurred while opening the company: " + ex.Message);
                IsOpeningCompany = false;
            }
            finally
            {
                IsOpeningCompany = false;
            }
        }


        //  Methods for Delete & Split
        private bool deleteCompany(object obj)
        {
            // The cast throws if the argument is not a Company. The method returns true when the
            // delete has run or is waiting for authentication, and false when it was refused or
            // cancelled.
            Company comp = (Company)obj;
            String compName = comp.Name;
            String compCode = comp.Code;
            // Fixed at 1. It selects which year's start date is read for the labels below.
            int curFyNo = 1;
            CompanyService companyService = new CompanyService();

            // A backup or another open instance blocks the delete before any prompt appears.
            if (companyService.isBackupInProgress(compCode))
            {
                PopupService.Instance.ShowError("Cannot Delete !", "Company cannot be deleted while backup is in progress.");
                return false;
            }

            // Check if company database is in use by another instance
            if (companyService.isCompanyDatabaseInUse(compCode))
            {
                PopupService.Instance.ShowError("Cannot Delete !", "This company is currently open in another instance. Please close it from all instances before deleting.");
                return false;
            }

            DateTime BegFY = companyService.getCompBegFYFromDatabase(compCode, curFyNo);
            // 0 cancels, 1 deletes a single year, and any other value deletes the whole company.
            int Result = PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Warning, "Complete Company", "Do you want to delete ", "Single F.Y.", "Delete Company");

            if (Result == 0)
                return false;

            Action pendingDeleteAction = null;
            if (Result == 1) // delete partial
            {
                List<String> allFinYears = companyService.getAllFinYears(compCode);
                // A company with only one year cannot drop a year, so the user is pointed to
                // deleting the whole company.
                if (allFinYears.Count <= 1)
                {
                    PopupService.Instance.ShowError("Can't Delete !", "You have only one F.Y. in this company. So this option can not be used.");
                    return false;
                }
                // Only the first and the last year are offered as choices.
                int resAllFinYears = PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Information, "Select F.Y. !", "Please specify the year to be deleted ( You can delete either the first or the last F.Y. ) ?", getFYInfoStr(CommonFunctions.Text2Int(allFinYears[0]), BegFY, curFyNo), getFYInfoStr(CommonFunctions.Text2Int(allFinYears[allFinYears.Count - 1]), BegFY, curFyNo));
                // 0 : Cancel, 1 : first year (e.g., 2020), 2 : last year (e.g., 2023)
                if (resAllFinYears == 0)
                    return false;

                int intYear = resAllFinYears == 1 ? CommonFunctions.Text2Int(allFinYears[0]) : CommonFunctions.Text2Int(allFinYears[allFinYears.Count - 1]);
                if (!PopupService.Instance.AskYesNo("You are going to delete " + getFYInfoStr(intYear, BegFY, curFyNo) + " from the specified company. Please remember that data once deleted is not recoverable. Would you like to proceed ?", "Data Deletion !"))
                    return false;

                // Copies the chosen year so the stored lambda uses the value picked now, even if
                // it runs later after authentication.
                int capturedYearDel = intYear;
                pendingDeleteAction = () =>
                {
                    System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                    // The saved registry year is read before deleting and written back only if the
                    // delete fails.
                    string regCurYear = getRegCurYear(compName);
                    if (!companyService.deleteCompany(compCode, capturedYearDel, out string error))
                    {
                        setRegCurYear(compName, regCurYear);
                        PopupService.Instance.ShowError("Could Not Delete !", "Specified F.Y. could not be deleted (" + error + ").");
                    }
                    else
                    {
                        PopupService.Instance.ShowSuccess("Data Deleted !", "Specified F.Y. deleted sucessfully.");
                    }

                    System.Windows.Input.Mouse.OverrideCursor = null;
                    // The list is reloaded whether the delete worked or not.
                    LoadCompaniesAsync();
                };
            }
            else // delete the whole company
            {
                string strMsg = "You are going to delete the complete data for the specified company. Please remember that data once deleted is not recoverable. Would you like to proceed ?";
                if (!PopupService.Instance.AskYesNo(strMsg, "Data Deletion !"))
                    return false;

                pendingDeleteAction = () =>
                {
                    System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                    string regCurYear = getRegCurYear(compName);
                    // Here -1 asks the service to delete the whole company. The error text from
                    // the service is not shown in this branch.
                    if (!companyService.deleteCompany(compCode, -1, out string error))
                    {
                        setRegCurYear(compName, regCurYear);
                        PopupService.Instance.ShowError("Could Not Delete !", "Some other user is working in this company. Can't proceed for deletion.");
                    }
                    else
                    {
                        PopupService.Instance.ShowSuccess("Company Deleted !", "Specified company deleted successfully.");
                    }

                    System.Windows.Input.Mouse.OverrideCursor = null;
                    LoadCompaniesAsync();
                };
            }

            // Fetch super users for authentication before executing
            List<UserProfileEntity> superUsers = new List<UserProfileEntity>();
            try
            {
                // Makes sure the repository is registered before the backup service reads user
                // data for this company.
                if (!Controller.Registry.ServiceRegistry.IsRegistered<Controller.Interfaces.ICompanyRepository>())
                    new Presentation.DatabaseInitializer.DbConfigSetter().loadCompRep();
                var (superList, _) = new Controller.Services.BackupRestoreService().getSuperUserForDeleteAuth(compCode);
                superUsers = superList ?? new List<UserProfileEntity>();
            }
            catch (Exception ex)
            {
                // Users could not be read, so the deletion cannot be authorised
                CommonFnc.logErrorToFile("deleteCompany", ex.Message, ex);
                // If users cannot be read, the delete is refused and not run without a check.
                PopupService.Instance.ShowError("Cannot Delete !", "User information for this company could not be read. Can't proceed for deletion.");
                return false;
            }

            // An empty super-user list means no authentication step is needed, so the delete runs
            // at once.
            if (superUsers.Count == 0)
            {
                // No users or already in superuser session — execute immediately
                pendingDeleteAction();
                return true;
            }

            // Show authentication popup
            this.UserProfilesForDeleteAuth = superUsers;
            // Only one pending delete is kept; starting another one before authenticating replaces
            // it. OnDeleteAuthCompleted runs it, and CancelDeleteAuth discards it.
            _pendingDeleteAction = pendingDeleteAction;
            this.IsPopupOpen = true;
            RequestShowDeleteAuth?.Invoke(this, EventArgs.Empty);
            return true;
        }


        /// <summary>
        /// Async void, started from the row's menu command. It shows an overlay and runs four
        /// checks, each of which hides the overlay and shows its own error. It then either
        /// navigates to the split page or stores the navigation and asks the view for
        /// authentication.
        /// </summary>
        public async void splitCompanyWithAuth(Company selected)
        {
            // Capture as locals for safety
            string compName = selected.Name;
            string compCode = selected.Code;

            PopupService.Instance.ShowBusyOverlay("Please wait...");
            // Yields at background priority so the overlay can render before the blocking checks.
            await Dispatcher.Yield(DispatcherPriority.Background);

            try
            {
                CompanyService companyService = new CompanyService();

                // Check if there are multiple financial years or not
                List<String> arrFYNo = companyService.getAllFinYears(compCode);
                // Splitting needs at least two years.
                if (arrFYNo.Count <= 1)
                {
                    PopupService.Instance.HideBusyOverlay();
                    PopupService.Instance.ShowError("Can't Split !", "You have only one F.Y. in this company. So this option can not be used.");
                    return;
                }

                // Check if current computer has proper access to split the selected company
                string strError = "";
                if (!companyService.checkHDDBinding(compCode, ref strError))
                {
                    PopupService.Instance.HideBusyOverlay();
                    PopupService.Instance.ShowError("Can't Split", "Can't Split Financial Year With Current HardDisk.");
                    return;
                }

                if (companyService.isCompanyDatabaseInUse(compCode))
                {
                    PopupService.Instance.HideBusyOverlay();
                    PopupService.Instance.ShowError("Can't Split Data !", "Some other user is working in this company. Can't proceed for Data Splitting.");
                    return;
                }

                if (companyService.isBackupInProgress(compCode))
                {
                    PopupService.Instance.HideBusyOverlay();
                    PopupService.Instance.ShowError("Can't Split Data !", "Some exclusive operation is being run in this company. Please Split after some time");
                    return;
                }

                // Builds the split page when it runs, not now. It passes the code and name, loads
                // the years, and reloads the company list when the split finishes.
                Action navigateAction = () =>
                {
                    var page = new FrmSplitCompany();
                    var vm = page.DataContext as FrmSplitCompanyViewModel;
                    if (vm != null)
                    {
                        vm.setCompanyCode(compCode);
                        vm.setCompanyName(compName);
                        vm.loadFinYears();
                        vm.OnSplitCompletedCallback = () =>
                        {
                            LoadCompaniesAsync();
                        };
                    }
                    NavigationService.Instance.NavigateTo(page);
                };

                // Both lists are fetched up front so the delete password dialog owns authentication.
                List<UserProfileEntity> superUsers = new List<UserProfileEntity>();
                List<UserProfileEntity> users = new List<UserProfileEntity>();
                try
                {
                    if (!Controller.Registry.ServiceRegistry.IsRegistered<Controller.Interfaces.ICompanyRepository>())
                        new Presentation.DatabaseInitializer.DbConfigSetter().loadCompRep();
                    var backupService = new Controller.Services.BackupRestoreService();
                    // The super-user list decides whether authentication is needed. The
                    // backup-auth users are what the popup shows and what OnSplitAuthCompleted
                    // checks against. Item1 is the list part of each returned tuple.
                    superUsers = backupService.getSuperUserForDeleteAuth(compCode).Item1 ?? new List<UserProfileEntity>();
                    users = backupService.getUsersForBackupAuth(compCode).Item1 ?? new List<UserProfileEntity>();
                }
                catch (Exception ex)
                {
                    // Auth data fetch failed; the split cannot be authorised
                    CommonFnc.logErrorToFile("splitCompanyWithAuth", ex.Message, ex);
                    PopupService.Instance.HideBusyOverlay();
                    PopupService.Instance.ShowError("Can't Split Data !", "User information for this company could not be read. Can't proceed for Data Splitting.");
                    return;
                }
    
                // The overlay is hidden before navigating or raising the auth event; finally hides
                // it again.
                PopupService.Instance.HideBusyOverlay();
    
                if (superUsers.Count == 0)
                {
                    // No users or already in superuser session — proceed directly
                    navigateAction();
                }
                else
                {
                    // Stores the whole context so OnSplitAuthCompleted can check the user and then
                    // run the navigation.
                    this._splitAuthUsers = users;
                    this._splitAuthCompName = compName;
                    this._splitAuthCompCode = compCode;
                    this._pendingSplitAction = navigateAction;
                    this.UserProfilesForDeleteAuth = users;
                    this.IsPopupOpen = true;
                    RequestShowSplitAuth?.Invoke(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("splitCompanyWithAuth", ex.Message, ex);
                PopupService.Instance.HideBusyOverlay();
                PopupService.Instance.ShowError("Can't Split Data !", "An error occurred while preparing to split the company: " + ex.Message);
            }
            finally
            {
                PopupService.Instance.HideBusyOverlay();
            }
        }

        // Called by SelectCompany.xaml.cs after split auth success
        public void OnSplitAuthCompleted(string authUser)
        {
            // The pending context is copied and cleared before checking, so a second completion
            // call finds nothing to run. The authenticated name must match a saved user, ignoring
            // case, who is a super user with a disk binding for this company. Otherwise an error
            // is shown and the split is dropped.
            ClosePopup();

            var pending = _pendingSplitAction;
            var savedUsers = _splitAuthUsers;
            var savedCompName = _splitAuthCompName;
            var savedCompCode = _splitAuthCompCode;
            _pendingSplitAction = null;
            _splitAuthUsers = null;
            _splitAuthCompCode = null;
            bool isSuperUser = savedUsers != null && savedUsers.Any(u => string.Equals(u.userName, authUser, StringComparison.OrdinalIgnoreCase) && u.isSuperUser);
            bool hasHDDBinding = false;
            if (isSuperUser)
            {
                // The per-user disk-binding check runs only for a matching super user; for anyone
                // else it stays false.
                hasHDDBinding = new Controller.Services.CompanyService().checkHDDBindingForUser(savedCompCode, authUser, out string _);
            }
            if (!isSuperUser || !hasHDDBinding)
            {
                PopupService.Instance.ShowError("Can't Split Data !", "You don't have that authority to Split Company - '" + savedCompName + "'.");
                return;
            }
            if (pending != null) pending();
        }

        // Called by SelectCompany.xaml.cs when user cancels split auth
        public void CancelSplitAuth()
        {
            // Drops the stored split context so a later completion call cannot run it, then closes
            // the popup.
            _pendingSplitAction = null;
            _splitAuthUsers = null;
            _splitAuthCompCode = null;
            ClosePopup();
        }

        // Called by SelectCompany.xaml.cs after authentication success
        public void OnDeleteAuthCompleted(string authUser)
        {
            // The user name is not checked here; the authentication popup has already approved it.
            // The action is cleared before it runs.
            ClosePopup();

            var pending = _pendingDeleteAction;
            _pendingDeleteAction = null;
            UserProfilesForDeleteAuth = null;
            pending?.Invoke();
        }

        // Called by SelectCompany.xaml.cs when user cancels
        public void CancelDeleteAuth()
        {
            
            // Discards the pending delete and the user list, then closes the popup.
            _pendingDeleteAction = null;
            UserProfilesForDeleteAuth = null;
            ClosePopup();
        }
        /// <summary>
        /// The label depends on the start month. Example: year 2023 with a start in April gives
        /// "F.Y. 2023-2024", and with a start in January gives "F.Y. 2023". The third parameter is
        /// not read.
        /// </summary>
        private string getFYInfoStr(int p_Year, DateTime p_BegFY, int p_DateType)
        {
            String strResult = "";

            if (p_BegFY.Month != 1)
                strResult = "F.Y. " + p_Year.ToString() + "-" + (p_Year + 1).ToString();
            else
                strResult = "F.Y. " + p_Year.ToString();

            return strResult;
        }

        /// <summary>
        /// Reads the company's saved current year under the current user's registry hive. Returns
        /// null when the key or value is missing or any error occurs.
        /// </summary>
        private string getRegCurYear(string compName)
        {
            try
            {
                const string keyInfo = @"Software\VB and VBA Program Settings\SyteRia\CurYear";
                using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey(keyInfo))
                {
                    if (regKey == null) return null;
                    var value = regKey.GetValue(compName, null);
                    return value?.ToString();
                }
            }
            catch { return null; }
        }

        /// <summary>
        /// Writes only when the key already exists and a value was captured. A company with no
        /// saved year is left unchanged, and errors are ignored.
        /// </summary>
        private void setRegCurYear(string compName, string yearValue)
        {
            try
            {
                const string keyInfo = @"Software\VB and VBA Program Settings\SyteRia\CurYear";
                using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey(keyInfo, true))
                {
                    if (regKey != null && yearValue != null)
                        regKey.SetValue(compName, yearValue);
                }
            }
            catch { }
        }

        /// <summary>
        /// Refreshed on each search change so the view's filter runs again.
        /// </summary>
        public ICollectionView CompaniesView { get; set; }
        private string _searchText;
        public string SearchText
        {
            get => _searchText;
            set
            {
                _searchText = value;
                onPropertyChanged("SearchText");
                CompaniesView?.Refresh();
            }
        }

        /// <summary>
        /// Blank or whitespace search text shows every row. Otherwise the text is lowercased and
        /// matched as a substring of name, code, GSTIN or year. Example: "abc" matches the name
        /// "ABC Traders". Items that are not Company rows are hidden.
        /// </summary>
        private bool filterCompanies(object obj)
        {
            if (obj is Company c)
            {
                if (string.IsNullOrWhiteSpace(SearchText)) return true;
                var s = SearchText.ToLower();
                return c.Name.ToLower().Contains(s) ||
                       c.Code.ToLower().Contains(s) ||
                       c.GSTIN.ToLower().Contains(s) ||
                       c.FinancialYear.ToLower().Contains(s);
            }
            return false;
        }
        #region Company
        // Company, Child View model
        public class Company : INotifyPropertyChanged
        {
            /// <summary>
            /// Back-reference used to keep a single row menu open and to start split and delete on
            /// the parent.
            /// </summary>
            private readonly SelectCompanyViewModel _parent;

            private bool _isMenuOpen;

            public string Name { get; set; }
            public string Code { get; set; }
            public string FinancialYear { get; set; }
            public string GSTIN { get; set; }
            public string LastLogin { get; set; }

            // Sort key for the Last Login column; rows without a parseable login return DateTime.MaxValue.
            public DateTime LastLoginSort
            {
                get
                {
                    // Parsed with the current culture. Rows with an empty or unreadable date sort
                    // after all dated rows in ascending order.
                    if (!DateTime.TryParse(LastLogin, System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out var dt))
                        return DateTime.MaxValue;
                    return dt;
                }
            }
            public string DataFilePath { get; set; }  // Path to the company's data file

            private string _dataSize = "";
            // Raw bytes captured during fetch; the Data Size column sorts on this.
            public long DataSizeBytes { get; set; }

            /// <summary>
            /// Notifies on each set so the column updates when LoadDataSizesAsync assigns sizes on
            /// the UI thread.
            /// </summary>
            public string DataSize
            {
                get => _dataSize;
                set
                {
                    _dataSize = value;
                    onPropertyChanged(nameof(DataSize));
                }
            }

            public bool IsMenuOpen
            {
                get => _isMenuOpen;
                set
                {
                    // The equality check stops repeat notifications. It also ends the loop when
                    // the parent sets a row to closed from onPopupOpened.
                    if (_isMenuOpen == value) return;
                    _isMenuOpen = value;
                    onPropertyChanged("IsMenuOpen");
                    // Opening tells the parent, which closes any other open row. Closing lets the
                    // parent stop tracking this row.
                    if (value)
                        _parent?.onPopupOpened(this);
                    else
                        _parent?.closeMenu(this);
                }
            }

            public ICommand BackupCommand { get; set; }
            public ICommand SplitFYCommand { get; set; }
            public ICommand DeleteCommand { get; set; }
            public ICommand ReindexCommand { get; set; }
            public ICommand CreateCompanyCommand { get; }

            /// <summary>
            /// Commands are built here with closures over this row, so each command acts on its own
            /// company.
            /// </summary>
            public Company(string name, string code, string fy, string gstin, string login, SelectCompanyViewModel parent, string dataFilePath = "")
            {
                Name = name;
                Code = code;
                FinancialYear = fy;
                GSTIN = gstin;
                LastLogin = login;
                DataFilePath = dataFilePath;
                _parent = parent;

                // Opens the backup page for this company by name and closes the menu after
                // navigating. It does nothing while an exclusive operation is running.
                BackupCommand = new RelayCommand(_ =>
                {
                    // Block during an exclusive operation (backup, restore, reindex, data management).
                    if (TopBarViewModel.exclusiveOperationInProgress())
                        return;
                    var page = new frmBackupMaster();
                    var backupViewModel = page.DataContext as frmBackupMasterViewModel;
                    backupViewModel?.InitializeForCompany(Name);
                    NavigationService.Instance.NavigateTo(page);

                    closeMenu();
                });
                // The menu closes before the parent's async split starts, so it does not stay open
                // behind the overlay.
                SplitFYCommand = new RelayCommand(_ =>
                {
                    closeMenu();
                    parent.splitCompanyWithAuth(this);
                });
                // The menu closes first. The parent then runs its in-use checks, prompts and
                // authentication.
                DeleteCommand = new RelayCommand(_ =>
                {
                    // Block during an exclusive operation (backup, restore, reindex, data management).
                    if (TopBarViewModel.exclusiveOperationInProgress())
                        return;
                    closeMenu();
                    parent.deleteCompany(this);
                });
                // The menu closes and the reindex runs here without going through the parent. It
                // is skipped while an exclusive operation is running.
                ReindexCommand = new RelayCommand(async _ =>
                {
                    // Block during an exclusive operation (backup, restore, reindex, data management).
                    if (TopBarViewModel.exclusiveOperationInProgress())
                        return;
                    closeMenu();
                    await reindexCompany();
                });
            }

            private void closeMenu()
            {
                IsMenuOpen = false;  // triggers the public setter which calls _parent?.closeMenu(this)
            }


            /// <summary>
            /// Lists the company's years through the dynamic object and sorts them ascending. It
            /// prepares the layer for the provider, then asks about each year in turn. For each
            /// accepted year it shows an overlay, compacts that year's databases and reports the
            /// result. One year's failure does not stop the others.
            /// </summary>
            private async Task reindexCompany()
            {
                try
                {
                    // Get all financial years for this company
                    dynamic compObj = Controller.BusyObjects.BusyObj.fi1.GetAllFinYearsOfSpecificCompCode(this.Code);
                    // The dynamic collection is read with indexes 1 to Count, as the loop below
                    // does, with Count cast to int.
                    int yearCount = (int)compObj.Count;
                    if (yearCount == 0)
                    {
                         PopupService.Instance.ShowWarning("Reindex", "No financial years found for company '" + this.Name + "'.");
                         return;
                    }

                    List<int> yearList = new List<int>();
                    for (int i = 1; i <= yearCount; i++)
                    {
                        yearList.Add((int)compObj[i]);
                    }
                    // Sorted ascending, so prompts start with the oldest year.
                    yearList.Sort();

                    // Prepare company path for reindex
                    string compPath = Controller.Constants.GlobalVars.dataPath + Code;

                    // Set in multiuser mode based on provider
                    try
                    {
                        // Multi-user mode is requested only for the SQL Server provider.
                        bool isMultiUser = Controller.Constants.GlobalVars.provider == Controller.Constants.Provider.sqlserver;
                        Controller.BusyObjects.BusyObj.fi1.InitLayerWithoutDB(isMultiUser);
                    }
                    catch (Exception ex)
                    {
                        PopupService.Instance.ShowError("Reindex", "Could not initialize for reindexing: " + ex.Message);
                        return;
                    }

                    // Loop through each year and reindex
                    foreach (int fy in yearList)
                    {
                        // This label always shows a two-year span, unlike getFYInfoStr, which
                        // checks the start month.
                        string fyStr = "F.Y. " + fy.ToString() + "-" + (fy + 1).ToString();
                        bool reindexYear = PopupService.Instance.AskYesNo(
                            "Do you want to reindex databases for '" + this.Name + "', " + fyStr + "?",
                            "Reindex " + fyStr);
                        
                        if (!reindexYear) continue;

                        // Prompt to take backup before reindex
                        int backupRes = PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Warning,
                            "Please Take Backup !",
                            "Before reindexing " + fyStr + ", we advise you to take the backup of your data.",
                            "Proceed", "Cancel");
                            
                        // Any result other than 1, the Proceed button, skips this year.
                        if (backupRes != 1) continue;

                        // Perform reindex
                        string strError = "";
                        bool success = false;
                        
                        PopupService.Instance.ShowBusyOverlay("Reindexing databases for '" + this.Name + "', " + fyStr + ". Please wait...");
                        try
                        {
                            // Lets the overlay render before the synchronous compact call holds
                            // the UI thread.
                            await System.Threading.Tasks.Task.Delay(50);
                            success = Controller.BusyObjects.BusyObj.dataManager.CompactDbWhenDbClosed(compPath, fy, ref strError, true);
                        }
                        catch (Exception ex)
                        {
                            strError = ex.Message;
                            success = false;
                        }
                        finally
                        {
                            // Hidden whether the compact succeeded or threw, so the overlay never
                            // stays up between years.
                            PopupService.Instance.HideBusyOverlay();
                        }

                        if (success)
                            PopupService.Instance.ShowSuccess("Reindex Successful !", "Databases for '" + this.Name + "', " + fyStr + " reindexed successfully.");
                        else
                            PopupService.Instance.ShowWarning("Reindex Failed !", "Could not reindex databases for '" + this.Name + "', " + fyStr + " (" + strError + ").");
                    }
                }
                catch (Exception ex)
                {
                    // Hides the overlay in case an exception escaped while it was showing.
                    PopupService.Instance.HideBusyOverlay();
                    PopupService.Instance.ShowError("Reindex Error", "Error: " + ex.Message);
                }
            }
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// Raises PropertyChanged for this row with the given name.
            /// </summary>
            public void onPropertyChanged(string p)
            {
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(p));
            }
        }
        #endregion
    }
}
