/*
 * Builds every menu of the application's top bar when the view model is created: a left menu with
 * the user, an optional Favourites entry, Housekeeping and Help, and, after login only, a center
 * menu with company and financial-year dropdowns. Nearly every Housekeeping command runs the same
 * guards in the same order: the busy-sync check, then the bulk-process flag, then often an
 * other-user check and a backup prompt. Only then does it navigate or start a process. Menu
 * contents are read once from shared global state (GlobalVars, CompSettings, BusyObj), so later
 * changes to that state are not reflected. Company switching is not done here; it is raised
 * through CompanySwitchRequested for subscribers to handle.
 */
using Controller.BusyObjects;
using Controller.Constants;
using Controller.Reports;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Domain.Users.Policies;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Presentation.ViewModels
{
    public partial class TopBarViewModel: INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// postLogin decides whether the company, financial-year and favourites parts are built.
        /// Without it only the left menu exists and CenterMenu is not assigned here.
        /// navigationService and onLogoutCallback may be null; only the Apply Data Patch item uses
        /// the injected navigation service.
        /// </summary>
        public TopBarViewModel(bool postLogin= false, INavigationService navigationService = null,
            Action onLogoutCallback = null)
        {
            // The bar starts enabled; nothing in this constructor disables it.
            _isTopBarEnabled = true;
            this.navigationService = navigationService;
            // Uses the NavigationService singleton, not the injected service. ClearAll runs before
            // NavigateTo, so the landing page opens only after everything the singleton held has
            // been cleared. An exclusive operation in progress makes the click do nothing.
            HomeCommand = new RelayCommand(o => { if (exclusiveOperationInProgress()) return; NavigationService.Instance.ClearAll(); NavigationService.Instance.NavigateTo(NavigationService.landingPage()); }, null);
            this.onLogoutCallback = onLogoutCallback;
            IsPostLogin = postLogin;
            // Both the property and the backing field receive the same value.
            isPostLogin = postLogin;
                       

            // Starts empty; this constructor adds nothing to it.
            BusySubMenu = new ObservableCollection<TopBarMenuItemViewModel>();

            LeftMenu = new ObservableCollection<TopBarMenuItemViewModel>
            {
                new TopBarMenuItemViewModel
                {
                    // The user name is copied once at construction, so a later change to
                    // GlobalVars.currUser does not update this caption.
                    Caption = GlobalVars.currUser,
                    AccessKey = "U",
                    IconSource = ImageLoader.LoadImage("Assets/Icons/Grey_Color_Icons/users.png"),
                    DownArrowSource = ImageLoader.LoadImage("Assets/Icons/Grey_Color_Icons/chevron-down.png"),
                    HoverDownArrowSource = ImageLoader.LoadImage("Assets/Icons/Blue_Color_Icons/chevron-down.png"),
                    HoverIconSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/users.png"),
                    ShowArrow = true,
                    ShowIcon = false,
                    SubMenuItems = buildUserSubMenu()
                },
                new TopBarMenuItemViewModel
                {
                    Caption = "Favourites",
                    AccessKey = "F",
                    IconSource = ImageLoader.LoadImage("Assets/Icons/Grey_Color_Icons/star-empty.png"),
                    DownArrowSource = ImageLoader.LoadImage("Assets/Icons/Grey_Color_Icons/chevron-down.png"),
                    HoverDownArrowSource = ImageLoader.LoadImage("Assets/Icons/Blue_Color_Icons/chevron-down.png"),
                    HoverIconSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    ShowArrow = true,
                    ShowIcon = false,
                    SubMenuItems = new ObservableCollection<PopupItemsViewModel>
                    {
                        new PopupItemsViewModel
                        {
                            // An informational entry with no Command; it only shows text in the
                            // dropdown.
                            Text = "To create a favorite, click the star icon next to any header."
                        }
                    }
                },
                new TopBarMenuItemViewModel
                {
                    Caption = "Housekeeping",
                    AccessKey = "K",
                    IconSource = ImageLoader.LoadImage("Assets/Icons/Grey_Color_Icons/settings.png"),
                    DownArrowSource = ImageLoader.LoadImage("Assets/Icons/Grey_Color_Icons/chevron-down.png"),
                    HoverDownArrowSource = ImageLoader.LoadImage("Assets/Icons/Blue_Color_Icons/chevron-down.png"),
                    HoverIconSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    ShowArrow = true,
                    ShowIcon = false,
                    SubMenuItems = new ObservableCollection<PopupItemsViewModel>
                    {
                        new PopupItemsViewModel
                        {
                            // Reindex flow: guards, then a check that no other user is in the
                            // company, then a backup prompt. Only after that are the start log and
                            // navigation to the rebuild form done.
                            Text = "Reindex Databases",
                            Command = new RelayCommand(o =>
                            {
                                // The busy-sync check runs before the bulk-process check, so when
                                // both apply, only the busy-sync handling happens and no warning
                                // is shown.
                                if (isBusyMagicSyncBlocking())
                                    return;

                                // While a bulk process runs, the user gets a warning and nothing
                                // else happens: no log entry, no navigation.
                                if (MainWindowViewModel.Instance.BulkProcessStarted)
                                {
                                    PopupService.Instance.ShowWarning("Operation In Progress", "Another process is currently in progress. Please wait until it completes.", null);
                                    return; // Prevent navigation and log creation when busy
                                }

                                // The company data path is the data folder string with the company
                                // code appended directly, so the folder value must already end
                                // with its separator.
                                string path1 = GlobalVars.dataPath + BusyObj.compCode;
                                // Access databases are checked by folder path through fi1; every
                                // other provider asks companyService by company code.
                                // companyService is only assigned in the post-login block further
                                // down, and the lambda reads the field when clicked, not now.
                                bool chkUser = (bool)(GlobalVars.provider == (short)DatabaseProviders.Access ? BusyObj.fi1.UserExistInCompany(path1, 0) : companyService.userExistsInCompany(BusyObj.compCode));
                                if (chkUser)
                                {
                                    PopupService.Instance.ShowError(" Can't Reindex Database !", "Some other user is working in this company. Can't proceed for reindexing of databases.", null);
                                    return;
                                }
                                // Only a result of 1 continues. Any other result returns without
                                // logging or navigating.
                                int flg = PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Warning, "Please Take Backup Before Reindexing Databases !", "Before starting this operation, we advise you to take the backup of your data.", "Proceed", "Cancel");
                                if (flg == 1)
                                {
                                    int d = 0, m = 0, y = 0;
                                    // Splits the current financial-year date into day, month and
                                    // year according to CompSettings.DateType; only the year y is
                                    // passed on to the rebuild form.
                                    CommonFnc.GetDayMonthYear(ref d, ref m, ref y, CompSettings.CurFY.ToOADate(), CompSettings.DateType);
                                    string log = "'ReIndexing Databases' started on " + DateTime.Now.ToString("dd-MM-yyyy") + " at " + DateTime.Now.ToString("HH:mm:ss") + "";
                                    // A failure to write the start log is swallowed, so logging
                                    // problems never stop the reindex from opening.
                                    try { BusyObj.os.SaveAdminTaskUserLog("M06-01", log, "", 3, log); } catch { }
                                    // The current node key is set before navigating so the opened
                                    // form is tied to this node.
                                    FavoritesService.CurrentNodeKey = "M10-16-59-L";
                                    // The rebuild form gets the year and a callback that receives
                                    // whether the rebuild succeeded; the completion log is written
                                    // only when it reports true.
                                    NavigationService.Instance.NavigateTo(new FrmRebuild(y, true,
                                        dataRebuild =>
                                        {
                                            if (dataRebuild)
                                            {
                                                string log1 = "'ReIndexing Databases' completed on " + DateTime.Now.ToString("dd-MM-yyyy") + " at " + DateTime.Now.ToString("HH:mm:ss") + "";
                                                // Log creation is switched on just for this save and
                                                // then set to true again. It ends set to true
                                                // whatever it was before, and any exception along
                                                // the way is swallowed.
                                                try { BusyObj.os.DontCreateLog(false); BusyObj.os.SaveAdminTaskUserLog("M06-01", log1, "", 3, log1); BusyObj.os.DontCreateLog(true); } catch { }
                                            }
                                        }));
                                }
                            }, null)
                        },

                        new PopupItemsViewModel
                        {
                            Text = "Rewrite Books",
                            Command = new RelayCommand(o =>
                            {
                                // Same guard order as Reindex: busy-sync check first, then the
                                // bulk-process flag.
                                if (isBusyMagicSyncBlocking())
                                    return;

                                if (MainWindowViewModel.Instance.BulkProcessStarted)
                                {
                                    PopupService.Instance.ShowWarning("Operation In Progress", "Another process is currently in progress. Please wait until it completes.", null);
                                    return; // Prevent navigation and log creation when busy
                                }

                                string path1 = GlobalVars.dataPath + BusyObj.compCode;
                                // Same other-user check as Reindex: Access by folder path, other
                                // providers through companyService.
                                bool chkUser = (bool)(GlobalVars.provider == (short)DatabaseProviders.Access ? BusyObj.fi1.UserExistInCompany(path1, 0) : companyService.userExistsInCompany(BusyObj.compCode));
                                if (chkUser)
                                {
                                    PopupService.Instance.ShowError(" Can't Rewrite Books !", "Some other user is working in this company. Can't proceed for rewriting of books.", null);
                                    return;
                                }
                                // Unlike Reindex, no log entry is written here; a result of 1 only
                                // sets the node key and opens the rewrite form.
                                int flg = PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Warning, "Please Take Backup Before Rewriting!", "Before starting this operation, we advise you to take the backup of your data.", "Proceed", "Cancel");
                                if (flg == 1)
                                {
                                    FavoritesService.CurrentNodeKey = "M10-16-80-19-L";
                                    NavigationService.Instance.NavigateTo(new FrmRewrite());
                                }
                            }, null)
                        },

                        new PopupItemsViewModel
                        {
                            Text = "Update Master Balances", 
                            Command = new RelayCommand(o =>
                            {
                                if (isBusyMagicSyncBlocking())
                                    return;

                                if (MainWindowViewModel.Instance.BulkProcessStarted)
                                {
                                    PopupService.Instance.ShowWarning("Operation In Progress", "Another process is currently in progress. Please wait until it completes.", null);
                                    return; // Prevent navigation and log creation when busy
                                }

                                // No other-user check or backup prompt; after the two guards it
                                // goes straight to the update form.
                                FavoritesService.CurrentNodeKey = "M10-17-62-L";
                                NavigationService.Instance.NavigateTo(new FrmUpdateMasterBalances());
                            }, null)
                        },

                         new PopupItemsViewModel
                         {
                             Text = "Regenerate Master Help Files",
                             Command = new RelayCommand(o =>
                             {
                                 if (isBusyMagicSyncBlocking())
                                     return;

                                 if (MainWindowViewModel.Instance.BulkProcessStarted)
                                 {
                                     PopupService.Instance.ShowWarning("Operation In Progress", "Another process is currently in progress. Please wait until it completes.", null);
                                     return; // Prevent navigation and log creation when busy
                                 }

                                 // Opens the same update form with argument 3 and, unlike the item
                                 // above, sets no node key.
                                 NavigationService.Instance.NavigateTo(new FrmUpdateMasterBalances(3));
                             }, null)
                         },
                         new PopupItemsViewModel
                         {
                             Text = "Update Voucher GST Summary",
                             Command = new RelayCommand(o =>
                             {
                                 if (isBusyMagicSyncBlocking())
                                     return;

                                if (MainWindowViewModel.Instance.BulkProcessStarted)
                                {
                                    PopupService.Instance.ShowWarning("Operation In Progress", "Another process is currently in progress. Please wait until it completes.", null);
                                    return; // Prevent navigation and log creation when busy
                                }

                                // Starts the process through CommonFunctions with flag 4 instead
                                // of navigating to a form directly.
                                CommonFunctions.showUpdateMasterBalances(4);
                             }, null)
                         },
                         new PopupItemsViewModel
                         {
                             Text = "Update Batch/Order/Challan/Parameter Prices",
                             Command = new RelayCommand(o =>
                             {
                                 if (isBusyMagicSyncBlocking())
                                     return;

                                 if (MainWindowViewModel.Instance.BulkProcessStarted)
                                 {
                                     PopupService.Instance.ShowWarning("Operation In Progress", "Another process is currently in progress. Please wait until it completes.", null);
                                     return;
                                 }

                                 // Each entry pairs the option text, the flag passed to
                                 // showUpdateMasterBalances and a short name for the dialog title.
                                 // Only options whose company setting is on are added, in the
                                 // fixed order Batch, Order, Challan, Parameter.
                                 var availablePriceUpdates = new List<(string Text, int Flag, string Option)>();
                                 if (CompSettings.BatchByBatch)
                                     availablePriceUpdates.Add(("Update Batch Prices", 1, "Batch"));
                                 if (CompSettings.OrderProcessing)
                                     availablePriceUpdates.Add(("Update Order Prices", 2, "Order"));
                                 if (CompSettings.EnableChallan)
                                     availablePriceUpdates.Add(("Update Challan Prices", 5, "Challan"));
                                 if (CompSettings.EnableMultiParamStock)
                                     availablePriceUpdates.Add(("Update Parameter Nett Amount", 9, "Parameter"));

                                 // When no related setting is enabled the click does nothing and
                                 // shows no message.
                                 if (availablePriceUpdates.Count == 0)
                                     return;

                                 // The short names build the dialog title. With only BatchByBatch
                                 // and EnableChallan on, the list is Batch (flag 1) and Challan
                                 // (flag 5), and the title is "Update Batch/Challan Prices".
                                 var optionList = availablePriceUpdates.Select(x => x.Option).ToList();
                                 int choice = PopupService.Instance.showOptionsGST(
                                     0,
                                     "Select the price updation process to run:",
                                     availablePriceUpdates.Select(x => x.Text).ToList(),
                                     "Update " + string.Join("/", optionList) + " Prices");

                                 // The dialog result is 1-based. In the example above, choice 2
                                 // maps to index 1 and runs flag 5. A result of 0 or anything past
                                 // the list count runs nothing.
                                 if (choice >= 1 && choice <= availablePriceUpdates.Count)
                                     CommonFunctions.showUpdateMasterBalances(availablePriceUpdates[choice - 1].Flag);
                             }, null)
                        },
                        new PopupItemsViewModel
                        {
                            Text = "Regenerate Dual Vouchers",
                            Command = new RelayCommand(o =>
                            {
                                if (isBusyMagicSyncBlocking())
                                    return;

                                if (MainWindowViewModel.Instance.BulkProcessStarted)
                                {
                                    PopupService.Instance.ShowWarning("Operation In Progress", "Another process is currently in progress. Please wait until it completes.", null);
                                    return; // Prevent navigation and log creation when busy
                                }

                                // No other-user check here; after the guards only the backup
                                // prompt stands between the click and the form.
                                int flg = PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Warning, "Please Take Backup Before Regenerate Dual Voucher!", "Before starting this operation, we advise you to take the backup of your data.", "Proceed", "Cancel");
                                if (flg == 1)
                                {
                                    NavigationService.Instance.NavigateTo(new FrmRegenDualVch());
                                }
                            }, null)
                        },
                        new PopupItemsViewModel
                        {
                            Text = "Check Incomplete Vouchers",
                            Command = new RelayCommand(o =>
                            {
                                if (isBusyMagicSyncBlocking())
                                    return;

                                if (MainWindowViewModel.Instance.BulkProcessStarted)
                                {
                                    PopupService.Instance.ShowWarning("Operation In Progress", "Another process is currently in progress. Please wait until it completes.", null);
                                    return; // Prevent navigation and log creation when busy
                                }

                                // isServer starts true, so only SQL Server installations can ever
                                // see the server warning; every other provider skips it.
                                bool isServer = true;
                                if(GlobalVars.provider == (short)DatabaseProviders.SQLServer)
                                {
                                    // On SQL Server the answer comes from WorkingOnServer. When it
                                    // is false the user must confirm with a result of 1 to
                                    // continue.
                                    isServer = BusyObj.os.WorkingOnServer;
                                }
                                bool proceed = true;
                                if (!isServer)
                                {
                                    // Prompt the user with a message box
                                    proceed = PopupService.Instance.ShowMessageWithResultSync(
                                        MessageBoxType.Warning,
                                        "Warning !",
                                        "It is recommended to run this process only from the server system. Would you like to continue?",
                                        "Yes",
                                        "No"
                                    ) == 1;
                                }
                                if (proceed)
                                {
                                    string path1 = GlobalVars.dataPath + BusyObj.compCode;
                                    // Runs only after the server question, so declining that
                                    // question skips the other-user check too.
                                    bool chkUser = (bool)(GlobalVars.provider == (short)DatabaseProviders.Access ? BusyObj.fi1.UserExistInCompany(path1, 0) : companyService.userExistsInCompany(BusyObj.compCode));
                                    if (chkUser)
                                    {
                                        PopupService.Instance.ShowError(" Can't check vouchers !", "Some other user is working in this company. Can't proceed for Checking of Incomplete Vouchers.", null);
                                        return;
                                    }
                                    // Exclusive mode is set before the backup prompt. On a result
                                    // other than 1 it is reset in the else branch; on 1 it is left
                                    // set while process 7 starts.
                                    BusyObj.fi1.SetExclusiveMode(path1);
                                    int flg = PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Warning, "Please Take Backup Before Checking Incomplete Vouchers !!", "Before starting this operation, we advise you to take the backup of your data.", "Proceed", "Cancel");
                                    if (flg == 1)
                                    {
                                        FavoritesService.CurrentNodeKey = "M10-16-104-L";
                                        CommonFunctions.showUpdateMasterBalances(7);
                                    }
                                    else
                                    {
                                        // A failure to reset exclusive mode is ignored.
                                        try { BusyObj.fi1.ResetExclusiveMode(); } catch { }
                                    }
                                }
                            }, null)
                        },

                        new PopupItemsViewModel
                        {
                            Text = "Check Junk Characters",
                            Command = new RelayCommand(o =>
                            {
                                if (isBusyMagicSyncBlocking())
                                    return;

                                if (MainWindowViewModel.Instance.BulkProcessStarted)
                                {
                                    PopupService.Instance.ShowWarning("Operation In Progress", "Another process is currently in progress. Please wait until it completes.", null);
                                    return; // Prevent navigation and log creation when busy
                                }

                                // The list order defines the dialog result: 1 is Masters, 2 is
                                // Vouchers, and 0 means nothing was chosen.
                                List<string> checkType = new List<string> { "Masters", "Vouchers" };
                                int selectedOption = PopupService.Instance.showOptionsGST(0, "Check Junk Characters for", checkType, "Select Option");
                                // A result of 0 stops here, before any report is launched.
                                if (selectedOption == 0)
                                {
                                    return;
                                }

                                // The choice is copied into a local that the report-options
                                // callback captures.
                                int chk = selectedOption;
                                // The callback fills the report options before launch. Int1
                                // carries the choice; the caption is the masters text for 1 and
                                // the vouchers text for any other value.
                                ReportLauncher.LaunchByRepID(4951, "", (repOpt) =>
                                {
                                    repOpt.Int1 = chk;
                                    if (chk == 1)
                                        repOpt.Caption = "List of Masters with Junk Characters";
                                    else
                                        repOpt.Caption = "Remove Junk Characters from Vouchers";
                                });
                            }, null)
                        },
                        new PopupItemsViewModel
                        {
                            Text = "Apply Data Patch",
                            Command = new RelayCommand(o =>
                            {
                                // This item skips the busy-sync and bulk-process guards used by
                                // the other Housekeeping items and starts directly with the server
                                // check.
                                bool isServer = true;
                                bool proceed = true;
                                if (GlobalVars.provider == (short)DatabaseProviders.SQLServer)
                                {
                                    isServer = BusyObj.os.WorkingOnServer;
                                }

                                if (!isServer)
                                {
                                    // Prompt the user with a message box
                                    proceed = PopupService.Instance.ShowMessageWithResultSync(
                                        MessageBoxType.Warning,
                                        "Warning !",
                                        "It is recommended to run this process only from the server system. Would you like to continue?",
                                        "Yes",
                                        "No"
                                    ) == 1;
                                }

                                // Uses the injected navigationService with a null-conditional
                                // call, so when none was passed to the constructor a confirmed
                                // click does nothing.
                                if (proceed)
                                {
                                    navigationService?.NavigateTo(new frmGetText(GetTextFormType.ApplyDataPatch));
                                }
                            }, null)
                        }
                    }
                },
                new TopBarMenuItemViewModel
                {
                    Caption = "Help",
                    AccessKey = "H",
                    IconSource = ImageLoader.LoadImage("Assets/Icons/Grey_Color_Icons/help-circle.png"),
                    DownArrowSource = ImageLoader.LoadImage("Assets/Icons/Grey_Color_Icons/chevron-down.png"),
                    HoverDownArrowSource = ImageLoader.LoadImage("Assets/Icons/Blue_Color_Icons/chevron-down.png"),
                    HoverIconSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/help-circle.png"),
                    ShowArrow = true,
                    ShowIcon = false,
                    SubMenuItems = new ObservableCollection<PopupItemsViewModel>
                    {
                        new PopupItemsViewModel
                        {
                            Text = "Shortcuts",
                            Command = new RelayCommand(o =>
                            {
                                // Help items open as popups through PopupService rather than
                                // navigating, so the current page stays in place.
                                PopupService.Instance.Show(new FrmHelpShortcut());
                            }, null)
                        },
                        new PopupItemsViewModel
                        {
                            Text = "System Information",
                            Command = new RelayCommand(o =>
                            {
                                // The System Information popup is the license page constructed
                                // with true.
                                PopupService.Instance.Show(new CreateLicensePage(true));
                            }, null)
                        }
                    }
                }
            };

            // When the feature gate is off, the Favourites entry is removed by matching its
            // caption. The caption text set above and this string must stay identical, or the
            // entry stays visible.
            if (!Controller.Constants.FeatureGate.IsEnabled("BMG_USER_WISE_FAVOURITES"))
            {
                // FirstOrDefault returns null when no caption matches, and the null check then
                // leaves the menu untouched.
                var favMenu = LeftMenu.FirstOrDefault(m => m.Caption == "Favourites");
                if (favMenu != null)
                    LeftMenu.Remove(favMenu);
            }

            // Runs after LeftMenu is fully built and after Favourites may have been removed.
            finalizeBatchOrderPricesItem();

            // Everything below exists only after login: the company service, the company and
            // financial-year dropdowns and the favourites event subscriptions.
            if (postLogin)
            {
                // This is the instance that the Housekeeping commands above read when clicked.
                // Before a post-login construction the field is not assigned by this constructor.
                companyService = new CompanyService();
                // Financial years come back as strings and are parsed to integers below; a value
                // that is not a number makes int.Parse throw out of the constructor.
                List<string> fyList = companyService.getAllFinYears(GlobalVars.compCode);
                ObservableCollection<PopupItemsViewModel> editCompanyMenu = new ObservableCollection<PopupItemsViewModel>();
                ObservableCollection<PopupItemsViewModel> finYearsMenu = new ObservableCollection<PopupItemsViewModel>();
                // Company entries come from the globally held list, not from the company service.
                companies = GlobalVars.companyInfoList;                
                // Log Out is always the first entry of the company dropdown.
                editCompanyMenu.Add(new PopupItemsViewModel
                {
                    Text = "Log Out",
                    IsLogout = true,
                    Command = new RelayCommand(o => {
                        // Logging out is blocked while the busy-sync check says so; that check
                        // decides what happens instead.
                        if (isBusyMagicSyncBlocking())
                            return;
                        logOut();
                    }, null)
                });
                // allowCompModification returns a delegate, and the second pair of parentheses
                // invokes it for the current answer.
                if (GeneralPermissionPolicy.allowCompModification()())
                {
                    editCompanyMenu.Add(new PopupItemsViewModel
                    {
                        Text = "Edit Company",
                        IsSeparatorBefore = true,
                        Command = new RelayCommand(o =>
                        {
                            // Edit Company opens the company form with argument 2, unless an
                            // exclusive operation is in progress.
                            if (exclusiveOperationInProgress()) return;
                            NavigationService.Instance.NavigateTo(new CreateCompany(2));
                        }, null)
                    });
                }
                // The separator is placed on Create Company only when Edit Company was not added,
                // so exactly one separator follows Log Out either way.
                editCompanyMenu.Add(new PopupItemsViewModel
                {
                    Text = "Create Company",
                    IsSeparatorBefore = !GeneralPermissionPolicy.allowCompModification()(),
                    Command = new RelayCommand(o => {
                        if (isBusyMagicSyncBlocking())
                            return;
                        // The create-company flow opens only when logOut reports success; a failed
                        // or refused logout leaves the user in place.
                        if (!logOut())
                            return;
                        // MainWindowViewModel.Instance is null-checked, so without a main window
                        // the successful logout happens but nothing further opens.
                        MainWindowViewModel.Instance?.OpenCreateCompanyAfterLogout();
                    }, null)
                });
                // Marks the first company actually listed, so only that one draws a separator
                // above the company list.
                bool isFirstCompany = true;
                foreach (CompanyInfoDTO comp in companies)
                {
                    // The current company is skipped using a case-insensitive code comparison, so
                    // the dropdown lists only other companies to switch to.
                    if (!string.Equals(comp.Code, GlobalVars.compCode, StringComparison.OrdinalIgnoreCase))
                    {
                        var capturedComp = comp;
                        editCompanyMenu.Add(new PopupItemsViewModel
                        {
                            Text = comp.Name,
                            IsSeparatorBefore = isFirstCompany,
                            Command = new RelayCommand(o =>
                            {
                                // Raises the switch request with this view model as sender and the
                                // captured company; the switch itself is left to subscribers, and
                                // nothing happens when there are none.
                                CompanySwitchRequested?.Invoke(this, capturedComp);
                            }, null)
                        });
                        isFirstCompany = false;
                    }
                }

                #region FIN. YEAR.
                int curD = 0, curM = 0, curY = 0;
                // Only the year from the current financial-year date is used, to exclude the
                // current year from the list.
                CommonFnc.GetDayMonthYear(ref curD, ref curM, ref curY, CompSettings.CurFY.ToOADate(), CompSettings.DateType);
                foreach (string fyy in fyList)
                {
                    // fyInt is declared inside the loop, so each command captures its own year
                    // value.
                    int fyInt = int.Parse(fyy);
                    if (fyInt != curY)
                    {
                        // Every listed year except the current one becomes an entry that calls
                        // adminChangeFY with that year.
                        finYearsMenu.Add(new PopupItemsViewModel
                        {
                            Text = formatFY(fyInt),
                            Command = new RelayCommand(o => { adminChangeFY(fyInt); }, null)
                        });
                    }
                }

                // The create-new-year entry is added only when at least one year exists.
                if (fyList.Count > 0)
                {
                    // The next year is one past the highest listed year. For "2022", "2023" and
                    // "2024", the target is 2025, shown through formatFY.
                    int maxYear = fyList.Max(f => int.Parse(f));
                    int createNewYearTarget = maxYear + 1;

                    finYearsMenu.Add(new PopupItemsViewModel
                    {
                        Text = "Create New Year " + formatFY(createNewYearTarget),
                        IsSeparatorBefore = true,
                        Command = new RelayCommand(o => {
                            adminChangeFY(createNewYearTarget, isCreateNewYear: true);
                        }, null)
                    });
                }

                // Any exception while checking the conditions or working out the date is
                // swallowed, and the ITC entry is simply not added.
                try
                {
                    // All four conditions must hold: a next year exists, ITC tagging is required,
                    // the dealer type is not 1, and Indian GST applies.
                    if (BusyObj.dataManager.NextYearExist && CompSettings.ITCTaggingReq && CompSettings.TypeOfDealer != 1 && CompSettings.ApplicableGSTIndia)
                    {
                        int d = 0, m1 = 0, y = 0;
                        // Only the month of the financial-year start date is kept, as m2; the day
                        // and the year from this call are not used.
                        CommonFnc.GetDayMonthYear(ref d, ref m1, ref y, CompSettings.BegFY.ToOADate(), CompSettings.DateType);
                        int m2 = m1;
                        int d1 = 0, m = 0;
                        y = 0;
                        // y is reset to 0 before this call and then receives the year of the
                        // current financial-year date.
                        CommonFnc.GetDayMonthYear(ref d1, ref m, ref y, CompSettings.CurFY.ToOADate(), CompSettings.DateType);
                        DateTime startDate = DateTime.MinValue;
                        DateTime endDate = DateTime.MinValue;
                        // Requests the start date of the month m2 in the following year. With a
                        // start month of 4 and a current year of 2024, it asks for year 2025,
                        // month 4; only startDate is used for the caption.
                        BusyObj.cl.GetStartDateEndDateFromYearMonth((Int16)(y + 1), (Int16)m2, ref startDate, ref endDate, (Int16)CompSettings.DateType);
                        string formattedDate = CommonFnc.formatDate(startDate, true);

                        finYearsMenu.Add(new PopupItemsViewModel
                        {
                            Text = $"Carry Pending ITC Entries to F.Y. {formattedDate}",
                            IsSeparatorBefore = true,
                            Command = new RelayCommand(o => { openCarryITCEntries(); }, null)
                        });
                    }
                } catch(Exception)
                {

                }

                try
                {
                    // Same date derivation as the ITC entry, applied to bank reconciliation, which
                    // needs only an existing next year and EnableBankReco.
                    if (BusyObj.dataManager.NextYearExist && CompSettings.EnableBankReco)
                    {
                        int d = 0, m1 = 0, y = 0;
                        CommonFnc.GetDayMonthYear(ref d, ref m1, ref y, CompSettings.BegFY.ToOADate(), CompSettings.DateType);
                        int m2 = m1;
                        int d1 = 0, m = 0;
                        y = 0;
                        CommonFnc.GetDayMonthYear(ref d1, ref m, ref y, CompSettings.CurFY.ToOADate(), CompSettings.DateType);
                        DateTime startDate = DateTime.MinValue;
                        DateTime endDate = DateTime.MinValue;
                        BusyObj.cl.GetStartDateEndDateFromYearMonth((Int16)(y + 1), (Int16)m2, ref startDate, ref endDate, (Int16)CompSettings.DateType);
                        string formattedDate = CommonFnc.formatDate(startDate, true);

                        // The separator is drawn only when ITC tagging is not required.
                        finYearsMenu.Add(new PopupItemsViewModel
                        {
                            Text = $"Carry Bank Reconciliation Entries to F.Y. {formattedDate}",
                            IsSeparatorBefore = !CompSettings.ITCTaggingReq,
                            Command = new RelayCommand(o => { openCarryPendingBankEntries(); }, null)
                        });
                    }
                }
                catch (Exception)
                {

                }

                #endregion
                CenterMenu = new ObservableCollection<TopBarMenuItemViewModel>
                {
                    new TopBarMenuItemViewModel
                    {
                        // The company name is trimmed through a null-conditional call, so a null
                        // name leaves the caption null instead of throwing.
                        Caption = CompSettings.compName()?.Trim(),
                        DownArrowSource = ImageLoader.LoadImage("Assets/Icons/Grey_Color_Icons/chevron-down.png"),
                        HoverDownArrowSource = ImageLoader.LoadImage("Assets/Icons/Blue_Color_Icons/chevron-down.png"),
                        ShowArrow = true,
                        IsCompanyName = true,
                        SubMenuItems = editCompanyMenu
                    },
                    new TopBarMenuItemViewModel
                    {
                        Caption = formatFY(GlobalVars.curFy),
                        DownArrowSource = ImageLoader.LoadImage("Assets/Icons/Grey_Color_Icons/chevron-down.png"),
                        HoverDownArrowSource = ImageLoader.LoadImage("Assets/Icons/Blue_Color_Icons/chevron-down.png"),
                        ShowArrow = true,
                        IsFinYr= true,
                        SubMenuItems = finYearsMenu
                    }
                };

                // These are static events, so they keep a reference to this view model until the
                // handlers are removed. They are attached before the saved favourites load.
                FavoritesService.FavoriteAdded += OnFavoriteAdded;
                FavoritesService.FavoriteRemoved += OnFavoriteRemoved;
                FavoritesService.FavoriteRenamed += OnFavoriteRenamed;
                // Existing favourites are loaded only after the handlers are attached.
                LoadExistingFavorites();
            }
        }
    }
}
