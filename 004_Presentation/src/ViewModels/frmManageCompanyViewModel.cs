/*
 * Backs a WPF page that lists the companies registered under the active license, lets the user
 * remove rows locally, and posts the remaining list to the licensing server on Save.
 * initializeAsync must run first: it takes the serial number from GlobalVars, fetches the server
 * date, then loads the company list and the allowed count. Save will not run until that date is
 * set. Deletions only change CompanyList and set a dirty flag, which Back checks before raising
 * RequestClose. A successful Save rebinds the grid from the server's reply and tries to copy that
 * list into a local cache.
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
    public class frmManageCompanyViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// A single client instance serves the date request, the list request and the update
        /// request made by this view model.
        /// </summary>
        private readonly LicenseApiClient _api = new LicenseApiClient();
        /// <summary>
        /// Only the parse in initializeAsync sets this. It stays DateTime.MinValue until a date is
        /// read, and executeSaveAsync tests for that value.
        /// </summary>
        private DateTime _serverDate;
        /// <summary>
        /// Stays empty until initializeAsync copies it from the global license info. Save checks it
        /// again rather than assuming initialisation succeeded.
        /// </summary>
        private string _serialNo = "";
        /// <summary>
        /// This is set before any other check in initializeAsync, so a repeated Loaded call does
        /// nothing even if the first attempt ended in an error popup.
        /// </summary>
        private bool _isInitialized = false;

        // Tracks whether the user has any unsaved changes (e.g. a deletion) so the
        // page can prompt before discarding. Reset to false whenever the list is reloaded.
        private bool _isDirty;

        /// <summary>
        /// Holds the server's value as text, so it is shown unchanged in the display label.
        /// </summary>
        private string _companiesAllowed = "";
        private ObservableCollection<CompanyItem> _companyList;
        private bool _isBusy;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Asks the hosting view to close the page. It is raised by Back and by the callbacks
        /// passed to the error and success popups.
        /// </summary>
        public event EventHandler RequestClose;
        protected void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        // ── TopMenu ──────────────────────────────────────────

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // ── Slot counts ───────────────────────────────────────

        /// <summary>Number of companies allowed by the license, as returned by the server.</summary>
        public string CompaniesAllowed {
            get => _companiesAllowed;
            set {
                _companiesAllowed = value;
                onPropertyChanged(nameof(CompaniesAllowed));
                // CompaniesAllowedDisplay is computed and has no setter of its own, so its change
                // is raised here. With a null list and an empty count the label reads "0 / ".
                onPropertyChanged(nameof(CompaniesAllowedDisplay));
            }
        }

        /// <summary>
        /// Single label, format "{used} / {allowed}" – e.g. "3 / 5". The used count is
        /// always just the live number of rows in CompanyList.
        /// </summary>
        public string CompaniesAllowedDisplay =>
            $"{CompanyList?.Count ?? 0} / {CompaniesAllowed}";

        public ObservableCollection<CompanyItem> CompanyList {
            get => _companyList;
            set {
                // Detaching from the outgoing collection means its later changes no longer refresh
                // the label.
                if (_companyList != null)
                    _companyList.CollectionChanged -= onCompanyListChanged;
                _companyList = value;
                // Attaching to the new collection makes each add or remove, from deletions or from
                // populateCompanyList, refresh the used count.
                if (_companyList != null)
                    _companyList.CollectionChanged += onCompanyListChanged;
                onPropertyChanged(nameof(CompanyList));
                // Replacing the collection changes the count without any CollectionChanged event,
                // so the label is refreshed here as well.
                onPropertyChanged(nameof(CompaniesAllowedDisplay));
            }
        }
        /// <summary>
        /// Runs on every change to the current list. populateCompanyList adding three rows raises
        /// the label change three times.
        /// </summary>
        private void onCompanyListChanged(object sender, NotifyCollectionChangedEventArgs e)
            => onPropertyChanged(nameof(CompaniesAllowedDisplay));

        public bool IsBusy {
            get => _isBusy;
            // IsBusy decides whether Save and Delete can execute, so WPF is asked to re-query
            // command state at once.
            set { _isBusy = value; onPropertyChanged(); CommandManager.InvalidateRequerySuggested(); }
        }

        // ── Commands ─────────────────────────────────────────

        public ICommand SaveCommand { get; set; }
        public ICommand DeleteCommand { get; set; }

        // ── Constructor ───────────────────────────────────────

        public frmManageCompanyViewModel()
        {
            initializeTopMenu();
            // The list is assigned through the property so the change handler is attached from the
            // start. The grid stays empty until initializeAsync loads data.
            CompanyList = new ObservableCollection<CompanyItem>();

            // executeSaveAsync is async void, so the lambda starts it and returns without waiting.
            // The method repeats the IsBusy test itself.
            SaveCommand = new RelayCommand(_ => { executeSaveAsync(); }, _ => !IsBusy);
            DeleteCommand = new RelayCommand(executeDelete, _ => !IsBusy);
        }

        // ─────────────────────────────────────────────────────
        //  Delete
        //
        //  Every company row is deletable after confirmation. Deletion is applied
        //  locally only; the updated list is sent to the server when the user
        //  clicks Save.
        // ─────────────────────────────────────────────────────
        private void executeDelete(object parameter)
        {
            // The row comes in as the command parameter. Anything that is not a CompanyItem,
            // including null, is ignored.
            if (!(parameter is CompanyItem item))
                return;

            // Skips rows that are not in the current collection, such as a row from a collection
            // that a reload has replaced.
            if (CompanyList == null || !CompanyList.Contains(item))
                return;

            var result = PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Warning,
                "Delete Company?",
                $"Remove '{item.CompanyName}' from the company list? " +
                "This change will take effect when you click Save.",
                "Yes", "No");
            // Only a result of 1 goes on to remove the row; any other answer leaves the list as it
            // was.
            if (result != 1)
                return;

            CompanyList.Remove(item);
            // Keeps SN contiguous: removing row 2 of 4 leaves rows numbered 1, 2, 3.
            renumberRows();
            // Back reads this flag, and only populateCompanyList clears it.
            _isDirty = true;
        }

        private void renumberRows()
        {
            if (CompanyList == null)
                return;
            for (int i = 0; i < CompanyList.Count; i++)
                CompanyList[i].SN = i + 1;
        }

        // ── Initialise top menu ───────────────────────────────

        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>();

            // The single top-bar entry wires its back button to executeBack, so leaving the page
            // goes through the unsaved-changes prompt.
            TopMenu.Add(new TopBarMenuMasterViewModel {
                TitleText = "Manage Companies",
                UsedForListing = false,
                ShowStarButton = false,
                BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                BackCommand = new RelayCommand(executeBack)
            });
        }

        private void executeBack(object obj)
        {
            // With no pending deletions the page closes at once without asking.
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
            // No server request can be made without a serial number, so the error popup's callback
            // closes the page.
            if (string.IsNullOrWhiteSpace(_serialNo)) {
                PopupService.Instance.ShowError("License Not Active",
                    "No active license found. Please activate the product first.",
                    () => RequestClose?.Invoke(this, EventArgs.Empty));
                return;
            }

            // This is set only after the license check, so that early return never leaves the page
            // busy. The finally block clears it on every later path, including the error returns.
            IsBusy = true;
            try {
                // ── Step 1: Server Date ───────────────────────
                var dateResp = await _api.GetServerDateAsync();
                // A failed date request is reported as a connection error, using the server's own
                // message when one is given.
                if (dateResp.IsNetworkError || !dateResp.Success) {
                    PopupService.Instance.ShowError("Connection Error",
                        dateResp.ErrorMessage ?? "Could not reach the server. Please check your internet connection.",
                        () => RequestClose?.Invoke(this, EventArgs.Empty));
                    return;
                }
                // The date must be in dd-MMM-yyyy form under the invariant culture. When the parse
                // fails, TryParseExact leaves _serverDate at DateTime.MinValue.
                if (!DateTime.TryParseExact(dateResp.GetString("date"),
                        "dd-MMM-yyyy", CultureInfo.InvariantCulture,
                        DateTimeStyles.None, out _serverDate)) {
                    PopupService.Instance.ShowError("Server Error", "Could not read server date.",
                        () => RequestClose?.Invoke(this, EventArgs.Empty));
                    return;
                }

                // ── Step 2: Company List ──────────────────────
                var companyResp = await _api.GetCompanyListAsync(_serialNo, _serverDate);
                // Network failures and server-reported failures get different messages. Both close
                // the page through the popup callback.
                if (companyResp.IsNetworkError) {
                    PopupService.Instance.ShowError("Connection Error",
                        "Could not reach the server. Please check your internet connection.",
                        () => RequestClose?.Invoke(this, EventArgs.Empty));
                    return;
                }
                if (!companyResp.Success) {
                    PopupService.Instance.ShowError("Could not load companies",
                        companyResp.ErrorMessage ?? "Please try again in a moment.",
                        () => RequestClose?.Invoke(this, EventArgs.Empty));
                    return;
                }

                // A missing Data object or maxCompanies field yields "0". A JSON number such as 5
                // becomes the text "5".
                CompaniesAllowed = companyResp.Data?["maxCompanies"]?.ToString() ?? "0";

                // A missing or non-array companies field arrives as null, and populateCompanyList
                // turns null into an empty list.
                populateCompanyList(companyResp.Data?["companies"] as JArray);
            }
            finally {
                IsBusy = false;
            }
        }

        private void populateCompanyList(JArray companies)
        {
            // A fresh collection is assigned through the property, so the handler moves to it and
            // the label refreshes.
            CompanyList = new ObservableCollection<CompanyItem>();
            // The list now matches the server, so any pending deletions no longer count.
            _isDirty = false;
            if (companies == null)
                return;

            int sn = 1;
            foreach (var token in companies) {
                // Entries that are not JSON objects are skipped without using a number: for
                // [object, 7, object] the rows get SN 1 and 2.
                if (!(token is JObject obj))
                    continue;

                // Missing fields become empty strings instead of null.
                CompanyList.Add(new CompanyItem {
                    SN = sn++,
                    CompanyId = obj.Value<string>("companyId") ?? "",
                    CompanyName = obj.Value<string>("name") ?? "",
                    GSTIN = obj.Value<string>("gstin") ?? "",
                });
            }
        }

        // ─────────────────────────────────────────────────────
        //  Save – push the full current company list to the server
        //
        //  The returned companies[] is rebound to the grid exactly as the first-time
        //  load is, so the grid reflects what the server now holds.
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
                    "Company list has not finished loading. Please wait and try again.");
                return;
            }

            // At least one company must remain - if every row was deleted,
            // stop here rather than post an empty companies[] to the server.
            if (CompanyList == null || CompanyList.Count == 0) {
                PopupService.Instance.ShowWarning("Nothing to Save",
                    "At least one company must remain on the list. Cancel a deletion or reload the page to start over.");
                return;
            }

            // Only companyId, name and gstin are sent. SN is display-only and is rebuilt from the
            // reply.
            var companies = new JArray();
            foreach (var r in CompanyList) {
                companies.Add(new JObject {
                    ["companyId"] = r.CompanyId,
                    ["name"] = r.CompanyName,
                    ["gstin"] = r.GSTIN,
                });
            }

            // Busy is set only after all checks pass, so none of the early returns above has to
            // reset it.
            IsBusy = true;
            try {
                var resp = await _api.UpdateCompanyListAsync(_serialNo, companies, _serverDate);

                if (resp.IsNetworkError) {
                    PopupService.Instance.ShowError("Connection Error",
                        "Could not reach the server. Please check your internet connection.");
                    return;
                }

                if (!resp.Success) {
                    PopupService.Instance.ShowError("Could not update companies",
                        resp.ErrorMessage ?? "Please try again in a moment.");
                    return;
                }

                // If the update endpoint doesn't echo the updated list back, keep the
                // locally-edited view rather than blanking the grid.
                var returnedCompanies = resp.Data?["companies"] as JArray;
                if (returnedCompanies == null) {
                    PopupService.Instance.ShowError("Unexpected Response",
                        "Server did not return the updated company list. Your local view has been kept; please try again.");
                    return;
                }

                // Rebinding from the reply also clears the dirty flag, so Back no longer prompts.
                populateCompanyList(returnedCompanies);

                // Mirror the server's company list into the local cache. Best-effort only -
                // populateCompanyList already refreshed the visible page from the server
                // response above, so a failed mirror never turns into a "Save failed" popup.
                try {
                    // Uses the resolved backend and connection string together with the
                    // application base directory. Any exception from resolving or mirroring is
                    // swallowed.
                    var (backend, connStr) = CompInfoConnectionResolver.Resolve();
                    new CompanyClaimService(AppDomain.CurrentDomain.BaseDirectory, _api, backend, connStr)
                        .MirrorCompaniesToCache(returnedCompanies);
                } catch { /* ignore – cache mirroring is non-critical */ }

                // The callback raises RequestClose, so a successful save also leaves the page.
                PopupService.Instance.ShowSuccess("Saved",
                    "Company list has been updated successfully.",
                    () => RequestClose?.Invoke(this, EventArgs.Empty));
            }
            finally {
                // Runs on every exit from the try block, including the error returns.
                IsBusy = false;
            }
        }
    }

    // ────────────────────── Row Model ──────────────────────

    public class CompanyItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        private int _sn;
        /// <summary>
        /// Each notifying setter makes changes such as renumbering show in the grid at once.
        /// </summary>
        public int SN { get => _sn; set { _sn = value; onPropertyChanged(); } }

        private string _companyName;
        public string CompanyName { get => _companyName; set { _companyName = value; onPropertyChanged(); } }

        private string _gstin;
        public string GSTIN { get => _gstin; set { _gstin = value; onPropertyChanged(); } }

        /// <summary>
        /// Raises no change notification. This view model sets it only when building rows and reads
        /// it only when building the save request.
        /// </summary>
        public string CompanyId { get; set; }
    }
}
