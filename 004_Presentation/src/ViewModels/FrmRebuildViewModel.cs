/*
 * Runs a "reindex databases" dialog that compacts the current company's data for one financial
 * year and then reopens the company. The constructor reads the company name and code from
 * GlobalVars and builds the title bar with a back command. It also sets the starting message. The
 * OK command sets the exclusive-operation flag and shows a busy overlay. It then compacts and
 * closes the company, runs the closed-database compact on a background thread, reopens the
 * database, and restores the DbContext and user profile. It finishes by showing one of four
 * outcome popups, calling the result callback and raising RequestClose. State shared with the rest
 * of the program is GlobalVars.exclusiveOperationInProgress,
 * MainWindowViewModel.Instance.BulkProcessStarted and the BusyObj data manager.
 */
using Controller.Authorization.AuthServices;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public class FrmRebuildViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Not read here except to pass unchanged to the closed-database compact call.
        /// </summary>
        private readonly bool _checkNull;
        /// <summary>
        /// Invoked once, at the end of okClicked: true whenever compaction succeeded, even if the
        /// reopen failed, and false otherwise. It is not invoked when the user leaves through the
        /// back command.
        /// </summary>
        private readonly Action<bool> _onResult;
        /// <summary>
        /// Read once from GlobalVars in the constructor, so a later change to the global is not
        /// reflected in this dialog's messages.
        /// </summary>
        private readonly string _compName;
        private readonly string _compCode;
        private readonly int _year;
        /// <summary>
        /// Built from _year, e.g. 2023 gives "F.Y. 2023-2024"; used in every message and popup
        /// text.
        /// </summary>
        private readonly string _yearStr;

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        private String message;
        public String Message
        {
            get { return message; }
            set
            {
                message = value;
                onPropertyChanged("Message");
            }
        }

        /// <summary>
        /// True from the start of okClicked until just before the outcome popup; while set, the
        /// back command does nothing.
        /// </summary>
        bool _isWorking;
        public bool IsWorking
        {
            get { return _isWorking; }
            set
            {
                _isWorking = value;
                onPropertyChanged(nameof(IsWorking));
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised by the back command and again at the end of okClicked, after the outcome popup
        /// has been shown.
        /// </summary>
        public event EventHandler RequestClose;

        /// <summary>
        /// With no argument, CallerMemberName supplies the calling member's name; both properties
        /// here pass the name explicitly.
        /// </summary>
        private void onPropertyChanged(
            [System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }


        public ICommand OKCommand { get; set; }

        public FrmRebuildViewModel(int year, bool checkNull, Action<bool> onResult)
        {
            _checkNull = checkNull;
            _onResult = onResult;
            _compName = GlobalVars.compName;
            _compCode = GlobalVars.compCode;
            _year = year;
            _yearStr = "F.Y. " + _year + "-" + (_year + 1);

            initializeTopMenu();

            Message = "Proceeding to reindex databases for the company '" + _compName + "', " + _yearStr + ".";
            OKCommand = new RelayCommand(okClicked);
        }

        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel> {
                new TopBarMenuMasterViewModel {
                    TitleText = "Reindex Database Process",
                    UsedForListing = false,
                    ShowStarButton = false,
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };
        }

        private void backCommandExecute(object obj)
        {
            // Ignoring back while working keeps the exclusive-operation flag set and the dialog
            // open until the rebuild finishes.
            if (IsWorking) return;

            GlobalVars.exclusiveOperationInProgress = false;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }


        /// <summary>
        /// Declared async void because it is a command handler. Only the compact step is awaited,
        /// so the rest runs on the UI thread, and the cursor, overlay and flags are reset in one
        /// place after both try paths.
        /// </summary>
        private async void okClicked(object obj)
        {
            GlobalVars.exclusiveOperationInProgress = true;
            IsWorking = true;
            MainWindowViewModel.Instance.BulkProcessStarted = true;

            System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;

            PopupService.Instance.ShowBusyOverlay(
              "Reindex Databases process is running. Please wait...", "");

            Message = "Please wait, reindexing databases for the company '" + _compName + "', " + _yearStr + ".";
            string strError = "";
            bool compactSucceeded = false;
            bool databaseReopened = false;

            try
            {
                // Compacts up to a fixed date while the company is still open; any failure is
                // swallowed so the close below still runs.
                try { BusyObj.dataManager.CompactDbUptoDate(new DateTime(1995, 10, 24)); } catch { }
                // The company is closed before the closed-database compact; a failed close is also
                // swallowed and does not stop the compact attempt.
                try { ServiceRegistry.Resolve<ICompanyRepository>().closeCompany(); } catch { }

                // Run compact on a background thread so the UI stays responsive
                await Task.Run(() =>
                {
                    string localError = "";
                    // The path is GlobalVars.dataPath with the company code appended directly,
                    // with no separator added here.
                    bool compacted = CompactDbWhenDbClosed(GlobalVars.dataPath + _compCode, _year, ref localError, _checkNull);
                    compactSucceeded = compacted;
                    strError = localError;
                });

                // Reopen the database regardless of whether compact succeeded
                databaseReopened = reopenDatabase();

                if (databaseReopened)
                {
                    // Refresh the DbContext for the reopened database.
                    try
                    {
                        var companyService = new CompanyService();
                        // Refreshes the DbContext for the same year that was compacted; a failure
                        // here does not change the reported outcome.
                        companyService.refreshDbContextForFY(_year);
                    }
                    catch { }

                    // Restore user profile
                    try
                    {
                        string currentUser = GlobalVars.currUser;
                        // The busy user profile is restored only if the current user still exists
                        // after reopening.
                        if (new UserService().checkIfUserExists(currentUser))
                            BusyObj.dataManager.setBusyUserProfile(BusyObj.fi1, currentUser);
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                // Mainly reached when the background compact throws, because that exception
                // surfaces through the await; the error text is then shown in the failure popup.
                strError = ex.Message;
                compactSucceeded = false;

                // Always attempt to reopen the database even if compact threw
                databaseReopened = reopenDatabase();

                if (databaseReopened)
                {
                    try
                    {
                        var companyService = new CompanyService();
                        companyService.refreshDbContextForFY(_year);
                    }
                    catch { }

                    try
                    {
                        string currentUser = GlobalVars.currUser;
                        if (new UserService().checkIfUserExists(currentUser))
                            BusyObj.dataManager.setBusyUserProfile(BusyObj.fi1, currentUser);
                    }
                    catch { }
                }
            }

            // The UI is restored before the outcome popup so the wait cursor and overlay do not
            // stay over it.
            Mouse.OverrideCursor = null;
            IsWorking = false;
            GlobalVars.exclusiveOperationInProgress = false;
            PopupService.Instance.HideBusyOverlay();

            // Four outcomes: both true gives success; compact-only gives a reopen warning with
            // result true; reopen-only shows the compact error with result false; neither gives
            // the data-corruption error with result false.
            if (compactSucceeded && databaseReopened)
            {
                PopupService.Instance.ShowSuccess("Databases Reindexed Successfully !",
                    "Databases for the company '" + _compName + "', " + _yearStr + " reindexed successfully.");
                _onResult?.Invoke(true);
            }
            else if (compactSucceeded && !databaseReopened)
            {
                PopupService.Instance.ShowWarning("Reopen Required",
                    "Reindexing completed but the company could not be reopened automatically. " +
                    "Please close and reopen the company manually.");
                _onResult?.Invoke(true);
            }
            else if (!compactSucceeded && databaseReopened)
            {
                PopupService.Instance.ShowWarning("Could Not Reindex Databases !",
                    "Could not reindex databases for the company '" + _compName + "', " + _yearStr +
                    "( " + strError + " ).");
                _onResult?.Invoke(false);
            }
            else
            {
                PopupService.Instance.ShowError("Data Corruption !",
                    "It appears there is corruption in the data. Please perform manual reindexing to resolve this issue. " +
                    "If the problem persists, contact customer support for further assistance.");
                _onResult?.Invoke(false);
            }

            MainWindowViewModel.Instance.BulkProcessStarted = false;
            // Cleared a second time after the popup; it was already cleared above, before the
            // outcome was shown.
            GlobalVars.exclusiveOperationInProgress = false;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private bool reopenDatabase()
        {
            try
            {
                // The SQL branch opens the database with server credentials from the credentials
                // file, passing an empty path and 0 for the year. The other branch passes the
                // Access path and _year instead.
                string busyPath = BusyObj.detectBusyPath();
                if (BusyObj.isSqlDb)
                {
                    SqlDTO sqlCredentials = FileReader.getSqlCredentials();
                    // If the returned value is not a bool, the cast throws, and the catch below
                    // turns that into false.
                    return (bool)BusyObj.dataManager.OpenDBForBusyMagic(BusyObj.fi1, true,
                        busyPath, BusyObj.compCode, "", 0,
                        sqlCredentials.serverName, sqlCredentials.sqlUserName, sqlCredentials.sqlPassword);
                }
                else
                {
                    return (bool)BusyObj.dataManager.OpenDBForBusyMagic(BusyObj.fi1, false,
                        busyPath, BusyObj.compCode, BusyObj.accessDbPath, _year);
                }
            }
            catch { return false; }
        }

        /// <summary>
        /// Static and free of instance state, so it can run on a thread-pool thread inside
        /// Task.Run.
        /// </summary>
        private static bool CompactDbWhenDbClosed(string path, int year, ref string error, bool checkNull)
        {
            return BusyObj.dataManager.CompactDbWhenDbClosed(path, year, ref error, checkNull);
        }
    }
}
