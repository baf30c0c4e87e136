/*
 * Backs a WPF page that lists the user slots registered under the active license, lets the user
 * remove non-primary slots locally, and posts the remaining slots to the licensing server on Save.
 * initializeAsync must run first: it takes the serial number from GlobalVars, fetches the server
 * date, then loads the slot list and the allowed count. Later requests carry that date. Deletions
 * only change UserList and set a dirty flag, which Back checks before raising RequestClose. A
 * successful Save rebinds the grid from the reply's userSlots and tries to copy them into a local
 * cache.
 */
using Controller.Constants;
using Heimdall.Licensing;
using Newtonsoft.Json.Linq;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    // ────────────────────── ViewModel ──────────────────────
    public class FrmManageRDPUserViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// A single client instance serves the date request, the slot-list request and the update
        /// request made by this view model.
        /// </summary>
        private readonly LicenseApiClient _api = new LicenseApiClient();
        /// <summary>
        /// Only the parse in initializeAsync sets this. It stays DateTime.MinValue until a date is
        /// read, which is the value executeSaveAsync tests for.
        /// </summary>
        private DateTime _serverDate;
        /// <summary>
        /// Stays empty until initializeAsync copies it from the global license info. Save checks it
        /// again before sending anything.
        /// </summary>
        private string _serialNo = "";
        /// <summary>
        /// This is set before the license check, so a second Loaded call never retries, even after
        /// an error popup.
        /// </summary>
        private bool _isInitialized = false;

        // Tracks whether the user has any unsaved changes (e.g. a deletion) so the
        // page can prompt before discarding. Reset to false whenever the list is reloaded.
        private bool _isDirty;

        /// <summary>
        /// Holds the server's maxUsers value as text, shown unchanged after the slash in the label.
        /// </summary>
        private string _rdpAllowed = "";
        private ObservableCollection<RDPUserItem> _userList;
        private bool _isBusy;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Asks the hosting view to close the page. It is raised by Back and by the callbacks
        /// passed to error and success popups.
        /// </summary>
        public event EventHandler RequestClose;
        protected void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        // ── TopMenu ──────────────────────────────────────────

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // ── Slot counts ───────────────────────────────────────

        /// <summary>Number of user slots allowed by the license, as returned by the server.</summary>
        public string RDPAllowed {
            get => _rdpAllowed;
            set {
                _rdpAllowed = value;
                onPropertyChanged(nameof(RDPAllowed));
                // RDPAllowedDisplay is computed and has no setter, so its change is raised here.
                // With a null list and an empty count the label reads "0 / ".
                onPropertyChanged(nameof(RDPAllowedDisplay));
            }
        }

        /// <summary>
        /// Single label, format "{used} / {allowed}" – e.g. "3 / 5". The used count is
        /// always just the live number of rows in UserList.
        /// </summary>
        public string RDPAllowedDisplay =>
            $"{UserList?.Count ?? 0} / {RDPAllowed}";

        public ObservableCollection<RDPUserItem> UserList {
            get => _userList;
            set {
                // Detaching from the outgoing collection stops its later changes from refreshing
                // the label.
                if (_userList != null)
                    _userList.CollectionChanged -= onUserListChanged;
                _userList = value;
                // Attaching to the new collection makes each deletion or loaded row refresh the
                // used count.
                if (_userList != null)
                    _userList.CollectionChanged += onUserListChanged;
                onPropertyChanged(nameof(UserList));
                // Swapping the collection changes the count without a CollectionChanged event, so
                // the label is refreshed directly.
                onPropertyChanged(nameof(RDPAllowedDisplay));
            }
        }
        /// <summary>
        /// Runs on every change to the current list. Loading four slots raises the label change
        /// four times.
        /// </summary>
        private void onUserListChanged(object sender, NotifyCollectionChangedEventArgs e)
            => onPropertyChanged(nameof(RDPAllowedDisplay));

        public bool IsBusy {
            get => _isBusy;
            // IsBusy controls whether Save and Delete can execute, so WPF is asked to re-query
            // command state at once.
            set { _isBusy = value; onPropertyChanged(); CommandManager.InvalidateRequerySuggested(); }
        }

        // ── Commands ─────────────────────────────────────────

        public ICommand SaveCommand { get; set; }
        public ICommand DeleteCommand { get; set; }

        // ── Constructor ───────────────────────────────────────

        public FrmManageRDPUserViewModel()
        {
            initializeTopMenu();
            // The list is assigned through the property so the change handler is attached from the
            // start.
            UserList = new ObservableCollection<RDPUserItem>();

            // executeSaveAsync is async void, so the lambda starts it without waiting. The method
            // repeats the IsBusy test itself.
            SaveCommand = new RelayCommand(_ => { executeSaveAsync(); }, _ => !IsBusy);
            DeleteCommand = new RelayCommand(executeDelete, _ => !IsBusy);
        }

        // ─────────────────────────────────────────────────────
        //  Delete
        //
        //  The primary row (IsPrimary) cannot be removed. Any other row can be
        //  deleted after confirmation.
        //
        //  Deletion is applied locally only; the updated list is sent to the
        //  server when the user clicks Save.
        // ─────────────────────────────────────────────────────
        private void executeDelete(object parameter)
        {
            // Anything other than an RDPUserItem, including null, is ignored.
            if (!(parameter is RDPUserItem item))
                return;

            // Rows that are not in the current collection, for example from a list a reload has
            // replaced, are skipped.
            if (UserList == null || !UserList.Contains(item))
                return;

            // This test comes before the confirmation prompt, so a primary row never reaches the
            // Yes/No dialog. Because of it, a list that contains a primary row can never be
            // emptied through Delete.
            if (item.IsPrimary) {
                PopupService.Instance.ShowWarning(
                    "Cannot Delete",
                    "The primary user slot cannot be removed.");
                return;
            }

            var result = PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Warning,
                "Delete User?",
                $"Remove '{item.UserName}' ({item.ComputerName}) from the user list? " +
                "This change will take effect when you click Save.",
                "Yes", "No");
            // Only a result of 1 goes on to remove the slot.
            if (result != 1)
                return;

            UserList.Remove(item);
            // Keeps SN contiguous: removing row 3 of 5 leaves rows numbered 1 to 4.
            renumberRows();
            // Back reads this flag, and only populateUserList clears it.
            _isDirty = true;
        }

        private void renumberRows()
        {
            if (UserList == null)
                return;
            for (int i = 0; i < UserList.Count; i++)
                UserList[i].SN = i + 1;
        }

        // ── Initialise top menu ───────────────────────────────

        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>();

            // The single top-bar entry wires its back button to executeBack, so leaving the page
            // goes through the unsaved-changes prompt.
            TopMenu.Add(new TopBarMenuMasterViewModel {
                TitleText = "Manage Users",
                UsedForListing = false,
                ShowStarButton = false,
                BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                BackCommand = new RelayCommand(executeBack)
            });
        }

        private void executeBack(object obj)
        {
            // With no pending deletions the page closes without asking.
            if (_isDirty) {
                var result = PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Warning,
                    "Discard Changes?",
                    "You have unsaved changes. Discard them and go back?",
                    "Yes", "No");
                // Any result other than 1 keeps the page open with its pending changes.
                if (result != 1)
                    return;
            }
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        // ─────────────────────────────────────────────────────
        //  Initialise – called from View.Loaded
        // ─────────────────────────────────────────────────────
        public async void initializeAsync()
        {
            if (_isInitialized) return;
            _isInitialized = true;

            // ── Serial No from global license info ────────────
            _serialNo = GlobalVars.LicenseInfo?.SerialNo ?? "";
            // No request can be made without a serial number, so the error popup's callback closes
            // the page.
            if (string.IsNullOrWhiteSpace(_serialNo)) {
                PopupService.Instance.ShowError("License Not Active",
                    "No active license found. Please activate the product first.",
                    () => RequestClose?.Invoke(this, EventArgs.Empty));
                return;
            }

            // This is set only after the license check. The finally block clears it on every later
            // path, including each error return.
            IsBusy = true;
            try {
                // ── Step 1: Server Date ───────────────────────
                var dateResp = await _api.GetServerDateAsync();
                // A failed date request is reported as a connection error, preferring the server's
                // message when one is given.
                if (dateResp.IsNetworkError || !dateResp.Success) {
                    PopupService.Instance.ShowError("Connection Error",
                        dateResp.ErrorMessage ?? "Could not reach the server. Please check your internet connection.",
                        () => RequestClose?.Invoke(this, EventArgs.Empty));
                    return;
                }
                // The date must be in dd-MMM-yyyy form under the invariant culture. When parsing
                // fails, _serverDate is left at DateTime.MinValue, which keeps Save refusing to
                // run.
                if (!DateTime.TryParseExact(dateResp.GetString("date"),
                        "dd-MMM-yyyy", CultureInfo.InvariantCulture,
                        DateTimeStyles.None, out _serverDate)) {
                    PopupService.Instance.ShowError("Server Error", "Could not read server date.",
                        () => RequestClose?.Invoke(this, EventArgs.Empty));
                    return;
                }

                // ── Step 2: User List ─────────────────────────
                var userResp = await _api.GetUserListAsync(_serialNo, _serverDate);
                // Network failures and server-reported failures get separate messages. Both close
                // the page through the popup callback.
                if (userResp.IsNetworkError) {
                    PopupService.Instance.ShowError("Connection Error",
                        "Could not reach the server. Please check your internet connection.",
                        () => RequestClose?.Invoke(this, EventArgs.Empty));
                    return;
                }
                if (!userResp.Success) {
                    PopupService.Instance.ShowError("Could not load users",
                        userResp.ErrorMessage ?? "Please try again in a moment.",
                        () => RequestClose?.Invoke(this, EventArgs.Empty));
                    return;
                }

                // A missing Data object or maxUsers field yields "0". A JSON number such as 3
                // becomes "3".
                RDPAllowed = userResp.Data?["maxUsers"]?.ToString() ?? "0";

                // A missing or non-array userSlots field arrives as null, and populateUserList
                // turns null into an empty list.
                populateUserList(userResp.Data?["userSlots"] as JArray);
            }
            finally {
                IsBusy = false;
            }
        }

        private void populateUserList(JArray slots)
        {
            // A fresh collection is assigned through the property so the handler and label follow
            // it.
            UserList = new ObservableCollection<RDPUserItem>();
            // The list now matches the server, so any pending deletions no longer count.
            _isDirty = false;
            if (slots == null)
                return;

            int sn = 1;
            foreach (var token in slots) {
                // Entries that are not JSON objects are skipped without consuming a number: for
                // [object, null, object] the rows get SN 1 and 2.
                if (!(token is JObject obj))
                    continue;

                // Missing string fields become empty strings. isPrimary is read as a nullable
                // bool, so an absent or null value gives false.
                UserList.Add(new RDPUserItem {
                    SN = sn++,
                    UserName = obj.Value<string>("windowsUser") ?? "",
                    UserType = obj.Value<string>("type") ?? "",
                    ComputerName = obj.Value<string>("computerName") ?? "",
                    HddSerial = obj.Value<string>("hddSerial") ?? "",
                    MachineId = obj.Value<string>("machineId") ?? "",
                    IpInfo = obj.Value<string>("ipInfo") ?? "",
                    IsPrimary = obj.Value<bool?>("isPrimary") ?? false,
                });
            }
        }

        // ─────────────────────────────────────────────────────
        //  Save – push the full current user list to the server
        // ─────────────────────────────────────────────────────
        private async void executeSaveAsync()
        {
            // Repeats the command's !IsBusy condition inside the method.
            if (IsBusy) return;

            if (string.IsNullOrWhiteSpace(_serialNo)) {
                PopupService.Instance.ShowError("License Not Active",
                    "No active license found. Please activate the product first.");
                return;
            }

            // Keeps the request from ever going out without the server date.
            if (_serverDate == DateTime.MinValue) {
                PopupService.Instance.ShowError("Not Ready",
                    "User list has not finished loading. Please wait and try again.");
                return;
            }

            // Every field read at load time is sent back, including type and isPrimary. SN and
            // DisplayUserType are not sent.
            var userSlots = new JArray();
            foreach (var r in UserList) {
                userSlots.Add(new JObject {
                    ["type"] = r.UserType,
                    ["windowsUser"] = r.UserName,
                    ["hddSerial"] = r.HddSerial,
                    ["machineId"] = r.MachineId,
                    ["ipInfo"] = r.IpInfo,
                    ["computerName"] = r.ComputerName,
                    ["isPrimary"] = r.IsPrimary,
                });
            }

            // Busy is set only after all checks pass, so the early returns above do not need to
            // reset it.
            IsBusy = true;
            try {
                var resp = await _api.UpdateUserListAsync(_serialNo, userSlots, _serverDate);

                if (resp.IsNetworkError) {
                    PopupService.Instance.ShowError("Connection Error",
                        "Could not reach the server. Please check your internet connection.");
                    return;
                }

                if (!resp.Success) {
                    PopupService.Instance.ShowError("Could not update users",
                        resp.ErrorMessage ?? "Please try again in a moment.");
                    return;
                }

                var returnedSlots = resp.Data?["userSlots"] as JArray;
                // The grid is rebuilt from the reply's userSlots, and the dirty flag is cleared.
                populateUserList(returnedSlots);

                // Mirror the server's userSlots into the local cache. Best-effort only -
                // populateUserList already refreshed the visible page from the server
                // response above, so a failed mirror never turns into a "Save failed" popup.
                try {
                    // Uses the resolved backend and connection string with the application base
                    // directory. Any exception here is swallowed and the save still counts as
                    // successful.
                    var (backend, connStr) = CompInfoConnectionResolver.Resolve();
                    new CompanyClaimService(AppDomain.CurrentDomain.BaseDirectory, _api, backend, connStr)
                        .MirrorUserSlotsToCache(returnedSlots);
                } catch { /* ignore – cache mirroring is non-critical */ }

                // The callback raises RequestClose, so a successful save also leaves the page.
                PopupService.Instance.ShowSuccess("Saved",
                    "User list has been updated successfully.",
                    () => RequestClose?.Invoke(this, EventArgs.Empty));
            }
            finally {
                // Runs on every exit from the try block, including the error returns.
                IsBusy = false;
            }
        }
    }

    // ────────────────────── Row Model ──────────────────────

    public class RDPUserItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        private int _sn;
        /// <summary>
        /// Notifying setters make renumbering after a delete show in the grid at once.
        /// </summary>
        public int SN { get => _sn; set { _sn = value; onPropertyChanged(); } }

        private string _userName;
        public string UserName { get => _userName; set { _userName = value; onPropertyChanged(); } }

        // Raw server value, persisted as-is on save - the primary row is labelled
        // "Primary" for display, see DisplayUserType.
        private string _userType;
        public string UserType {
            get => _userType;
            // DisplayUserType is derived from UserType for non-primary rows, so a change to it is
            // raised as well.
            set { _userType = value; onPropertyChanged(); onPropertyChanged(nameof(DisplayUserType)); }
        }

        /// <summary>
        /// Type shown on screen: "Primary" for the primary row, otherwise the raw UserType.
        /// </summary>
        public string DisplayUserType => IsPrimary ? "Primary" : UserType;
        /// <summary>
        /// Raises change notification, and the delete prompt shows it next to the user name.
        /// </summary>
        public string ComputerName {
            get => _computerName;
            set { _computerName = value; onPropertyChanged(); }
        }

        /// <summary>
        /// These three values raise no change notification. They are set when rows are built and
        /// sent back unchanged on save.
        /// </summary>
        public string HddSerial { get; set; }
        public string MachineId { get; set; }
        public string IpInfo { get; set; }
        /// <summary>
        /// Set when rows are built and sent back on save. It decides both whether Delete refuses
        /// the row and what DisplayUserType shows, but it raises no change notification.
        /// </summary>
        public bool IsPrimary { get; set; }

        private string _computerName;
    }
}
