/*
 * Backs the company-details step of license activation. It holds the form fields, fills them
 * automatically from a GSTIN lookup and a pincode lookup, and then activates through
 * LicenseValidationService. Setting Gstin clears verification and the dependent address fields.
 * ValidateGstin then checks length and checksum, marks the GSTIN verified and fills only the
 * fields that are still empty. LookupPincode overwrites State and City. FinishSetup checks the
 * fields in a fixed order, activates, hides the overlay and refreshes heartbeat state. Three flags
 * keep the async void methods from overlapping: _validatingGstin, _lookingUpPincode and IsBusy.
 */
using Controller.Helpers;
using Controller.Services;
using CrossCutting.API.DTOs.GWS;
using Heimdall.Licensing;
using Newtonsoft.Json.Linq;
using Presentation.Commands;
using Presentation.Services;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;


namespace Presentation.ViewModels
{
    public class frmActivateLicenseNewViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        // ── Backing fields ─────────────────────────────────────────────────────
        private string _gstin;
        private string _companyName;
        private string _registeredAddress;
        private string _country;
        private string _pincode;
        private string _state;
        private string _city;
        private bool _isGstinVerified;
        private string _dealerCode;
        /// <summary>
        /// Set while ValidateGstin is running, so a second call during the lookup await returns at
        /// once and changes nothing.
        /// </summary>
        private bool _validatingGstin;
        /// <summary>
        /// Same reentrancy guard for LookupPincode.
        /// </summary>
        private bool _lookingUpPincode;
        /// <summary>
        /// Holds the last pincode whose lookup came back, even with an unsuccessful response. The
        /// same pin is then not requested again. It is not set when the request throws, so that pin
        /// can be retried.
        /// </summary>
        private string _lastLookedUpPincode;

        // Passed in from frmValidateOtpForActivation — needed only when activating
        internal readonly string ActivationKey;
        internal readonly string Mobile;
        internal readonly string Email;
        /// <summary>
        /// Passed to both PinLookupAsync and ActivateAsync.
        /// </summary>
        internal readonly DateTime ServerDate;

        private bool _isBusy;

        // ── Properties ─────────────────────────────────────────────────────────

        public string Gstin
        {
            get => _gstin;
            set
            {
                // Without this equality check, a binding that writes back the same text would wipe
                // the auto-filled fields.
                if (_gstin == value) return;
                _gstin = value;
                // A changed GSTIN invalidates any prior verification. This is
                // also what disables "Finish Setup" until the user actually
                // validates again. The dependent fields are cleared as well.
                IsGstinVerified = false;
                // Clear the CompanyName text
                _companyName = null;
                // The backing fields are written directly and the notifications raised by hand, so
                // the user sees the fields empty out right away.
                OnPropertyChanged(nameof(CompanyName));
                // Clear the RegisteredAddress text
                _registeredAddress = null;
                OnPropertyChanged(nameof(RegisteredAddress));
                // Clear the City text
                _city = null;
                OnPropertyChanged(nameof(City));
                // Clear the Pincode text
                _pincode = null;
                OnPropertyChanged(nameof(Pincode));
                // Clear the State text
                _state = null;
                OnPropertyChanged(nameof(State));
                
                OnPropertyChanged();
            }
        }

        public string CompanyName
        {
            get => _companyName;
            set { _companyName = value; OnPropertyChanged(); }
        }

        public string RegisteredAddress
        {
            get => _registeredAddress;
            set { _registeredAddress = value; OnPropertyChanged(); }
        }

        public string Country
        {
            get => _country;
            set { _country = value; OnPropertyChanged(); }
        }

        public string Pincode
        {
            get => _pincode;
            set { _pincode = value; OnPropertyChanged(); }
        }

        public string State
        {
            get => _state;
            set { _state = value; OnPropertyChanged(); }
        }

        public string City
        {
            get => _city;
            set { _city = value; OnPropertyChanged(); }
        }

        public bool IsGstinVerified
        {
            get => _isGstinVerified;
            set { _isGstinVerified = value; OnPropertyChanged(); }
        }

        public string DealerCode
        {
            get => _dealerCode;
            set { _dealerCode = value; OnPropertyChanged(); }
        }

        public bool IsBusy
        {
            get => _isBusy;
            set { _isBusy = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Built once for each view model instance from CommonFnc.getStatesList.
        /// </summary>
        public ObservableCollection<string> States { get; } = CommonFnc.getStatesList(1, false);

        // ── Commands ───────────────────────────────────────────────────────────
        public ICommand FinishSetupCommand   { get; }
        /// <summary>
        /// Calls ValidateGstin with no argument, so the current Gstin property value is the one
        /// validated.
        /// </summary>
        public ICommand ValidateGstinCommand { get; }

        /// <summary>Raised after a GSTIN validation or a pincode lookup that
        /// filled fields — the view uses this to scroll the auto-filled
        /// fields into view.</summary>
        public event EventHandler AutoFillCompleted;

        /// <summary>
        /// Used here for pincode lookups and also handed to LicenseValidationService during
        /// activation.
        /// </summary>
        private readonly LicenseApiClient _api = new LicenseApiClient();

        // ── Constructor ────────────────────────────────────────────────────────
        public frmActivateLicenseNewViewModel(
            string activationKey,
            string mobile,
            string email,
            DateTime serverDate)
        {
            ActivationKey = activationKey;
            Mobile        = mobile;
            Email         = email;
            ServerDate    = serverDate;
            // Assigned through the setter, so the default shows in the bound field from the start.
            Country       = "India";

            FinishSetupCommand = new RelayCommand(_ => FinishSetup());

            ValidateGstinCommand = new RelayCommand(_ => ValidateGstin());
        }

        // ── GSTIN validation ───────────────────────────────────────────────────

        public async void ValidateGstin(string rawGstin = null)
        {
            if (_validatingGstin) return;
            // The argument wins over the property, and null falls back to "". For example, " 27abc
            // " becomes "27ABC".
            var g = (rawGstin ?? Gstin ?? "").Trim().ToUpper();
            // Empty GSTIN: nothing to validate.
            if (string.IsNullOrWhiteSpace(g)) { IsGstinVerified = false; return; }

            _validatingGstin = true;
            try
            {
                // The normalized value goes through the setter only when the text differs. When it
                // does, the setter clears verification and the dependent fields, so the lookup
                // below fills them fresh.
                if (Gstin != g) Gstin = g;
                // A GSTIN must be exactly 15 characters before the checksum is tried. Example: a
                // 14-character value stops here, unverified.
                if (g.Length != 15) { IsGstinVerified = false; return; }
                string checksumMessage = null;
                if (!MasterHelper.GSTINValidation4CheckSum(g, ref checksumMessage)) { IsGstinVerified = false; return; }

                // Checksum passed — set verification immediately so "Finish
                // Setup" unlocks even if the lookup below comes back empty or
                // throws.
                IsGstinVerified = true;

                GWSGSTINResponseDTO gstinData = null;
                // A new GWSService is created for each validation.
                try { gstinData = await new GWSService().GetGSTINDetailsForActivationAsync(g); }
                catch { /* lookup failure must not change the verified state */ }

                if (gstinData == null)
                {
                    // No lookup data to fill fields from, but the GSTIN itself
                    // is checksum-valid — still bring the field the user was
                    // just working in back into view.
                    AutoFillCompleted?.Invoke(this, EventArgs.Empty);
                    return;
                }

                // Every fill step below writes only into a field that is still blank, so anything
                // the user typed is kept. The legal name is used first, and the trade name only
                // when the legal name is blank.
                if (string.IsNullOrWhiteSpace(CompanyName))
                    CompanyName = !string.IsNullOrWhiteSpace(gstinData.Lgnm)
                        ? gstinData.Lgnm : gstinData.TradeNam;

                if (string.IsNullOrWhiteSpace(RegisteredAddress))
                {
                    var addr = gstinData.Pradr?.Addr;
                    if (addr != null)
                    {
                        // Address parts are joined in this order, with blank ones dropped.
                        // Example: Bno "12", Flno "", Bnm "Tower A", St "MG Road", Loc null gives
                        // "12, Tower A, MG Road".
                        var parts = new[] { addr.Bno, addr.Flno, addr.Bnm, addr.St, addr.Loc }
                            .Where(p => !string.IsNullOrWhiteSpace(p));
                        var combined = string.Join(", ", parts);
                        // Only the first 160 characters are kept, so the cut can fall in the
                        // middle of a word.
                        if (combined.Length > 160) combined = combined.Substring(0, 160);
                        RegisteredAddress = combined;
                    }
                }

                if (string.IsNullOrWhiteSpace(City))
                    City = gstinData.Pradr?.Addr?.Dst ?? gstinData.Pradr?.Addr?.City;

                if (string.IsNullOrWhiteSpace(Pincode))
                    Pincode = gstinData.Pradr?.Addr?.Pncd;

                if (string.IsNullOrWhiteSpace(State))
                    State = gstinData.Pradr?.Addr?.Stcd;

                if (string.IsNullOrWhiteSpace(Country))
                    Country = "India";

                AutoFillCompleted?.Invoke(this, EventArgs.Empty);
            }
            catch { /* GSTIN API failure is non-fatal */ }
            finally { _validatingGstin = false; }
        }


        public async void LookupPincode(string rawPincode = null)
        {
            // Silent by design — a failed lookup just leaves the State/City
            // fields for the user to fill in themselves.
            if (_lookingUpPincode) return;
            var pin = (rawPincode ?? Pincode ?? "").Trim();
            // Requires exactly six characters that are all digits. char.IsDigit also accepts
            // Unicode decimal digits.
            if (pin.Length != 6 || !pin.All(char.IsDigit)) return;
            if (_lastLookedUpPincode == pin) return;

            _lookingUpPincode = true;
            try
            {
                var res = await _api.PinLookupAsync(pin, ServerDate);
                _lastLookedUpPincode = pin;
                // The pin has already been recorded at this point, so an unsuccessful answer is
                // not retried for the same pin.
                if (!res.Success || res.Data == null) return;

                // The response can carry several place entries per pincode;
                // take the first entry whose CityId is a non-negative id.
                var list = res.Data["pincode_city_list"] as JArray;
                if (list == null || list.Count == 0) return;
                string stateName = null, cityName = null;
                foreach (var item in list)
                {
                    var cityIdTok = item["CityId"];
                    var cityIdInt = cityIdTok == null ? (int?)null : cityIdTok.Value<int?>();
                    // A missing or null CityId counts as -1 and is skipped. If no entry qualifies,
                    // both names stay null and nothing is filled.
                    if ((cityIdInt ?? -1) >= 0)
                    {
                        stateName = item["State"]?.ToString();
                        cityName  = item["City"]?.ToString();
                        break;
                    }
                }
                bool filled = false;
                // Unlike the GSTIN fill, this overwrites State and City even when the user has
                // typed them. Each of the two is updated separately.
                if (!string.IsNullOrWhiteSpace(stateName))
                {
                    State = stateName;
                    filled = true;
                }
                if (!string.IsNullOrWhiteSpace(cityName))
                {
                    City = cityName;
                    filled = true;
                }
                // The view is signalled only when at least one field actually changed.
                if (filled) AutoFillCompleted?.Invoke(this, EventArgs.Empty);
            }
            catch
            {
                // Silent failure — fields stay editable.
            }
            finally { _lookingUpPincode = false; }
        }

        // ── Finish setup ───────────────────────────────────────────────────────
        private async void FinishSetup()
        {
            // GSTIN is optional. A blank value passes, while a non-blank value must be verified
            // first. This check returns without any popup.
            if (!string.IsNullOrWhiteSpace(Gstin) && !IsGstinVerified) return;
            // Fields are checked in the order of the form, and only the first failure shows a
            // popup.
            if (string.IsNullOrWhiteSpace(CompanyName))
            {
                PopupService.Instance.ShowError("Company Name Required", "Please enter your company name to continue.");
                return;
            }
            if (string.IsNullOrWhiteSpace(RegisteredAddress))
            {
                PopupService.Instance.ShowError("Address Required", "Please enter your registered address to continue.");
                return;
            }
            if (string.IsNullOrWhiteSpace(Country))
            {
                PopupService.Instance.ShowError("Country Required", "Please select a country to continue.");
                return;
            }
            if (string.IsNullOrWhiteSpace(Pincode))
            {
                PopupService.Instance.ShowError("Pincode Required", "Please enter a pincode to continue.");
                return;
            }
            // Only the trimmed length is checked here. Example: "56001" has length 5 and gets
            // "Invalid Pincode". Digits are not checked.
            if (Pincode.Trim().Length != 6)
            {
                PopupService.Instance.ShowError("Invalid Pincode", "Pincode must be 6 digits.");
                return;
            }
            if (string.IsNullOrWhiteSpace(State))
            {
                PopupService.Instance.ShowError("State Required", "Please select a state to continue.");
                return;
            }
            if (string.IsNullOrWhiteSpace(City))
            {
                PopupService.Instance.ShowError("City Required", "Please enter a city to continue.");
                return;
            }

            // This busy check comes after validation, so a second click while activation is
            // running stops here.
            if (IsBusy) return;
            IsBusy = true;
            // The wait cursor and IsBusy are always reset in the finally block, on early returns
            // as well.
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

            try
            {
                var appPath = AppDomain.CurrentDomain.BaseDirectory;
                // The same license context is used to hide the overlay and to refresh the
                // heartbeat afterwards.
                var licContext = MainWindow.GetOrCreateLicenseContext();

                // Resolve where the CompInfo activation record is stored.
                var (compBackend, compConnStr) = CompInfoConnectionResolver.Resolve();
                var compStore = new CompInfoLicenseStore(compBackend, compConnStr);

                var svc = new LicenseValidationService(licContext, _api, appPath, compStore);
                var result = await svc.ActivateAsync(
                    activationKey:    ActivationKey?.Trim(),
                    email:            Email?.Trim(),
                    mobile:           Mobile?.Trim(),
                    gstin:            Gstin?.Trim(),
                    companyName:      CompanyName,
                    address:          RegisteredAddress,
                    gstCode:          Pincode,
                    state:            State,
                    city:             City,
                    country:          Country,
                    dealerCode:       DealerCode?.Trim(),
                    serverDate:       ServerDate);

                // On failure the form stays open with its values, so the user can retry.
                if (!result.Success)
                {
                    PopupService.Instance.ShowError(
                        "Registration Failed",
                        result.ErrorMessage ?? "Could not complete activation. Please try again.");
                    return;
                }

                // This is reached only after a successful call. The activation went through, but
                // the popup's close handler shuts the application down.
                if (result.BlockedByRdpPolicy)
                {
                    // App not activated → close outright; nothing usable without a license.
                    PopupService.Instance.ShowError(
                        "Remote Desktop Not Allowed",
                        result.ErrorMessage,
                        onClose: () => Application.Current.Shutdown());
                    return;
                }

                MainWindow.HideActivationOverlay(licContext.Cache);

                // Activation just wrote the brand-new CompInfo row. Recompute the
                // grace & heartbeat state from that fresh row so the status line
                // reads correctly without a restart.
                try
                {
                    MainWindow.AdoptLicenseStateForHeartbeat(licContext, appPath, compBackend, compConnStr);
                }
                catch { }
            }
            finally
            {
                IsBusy = false;
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
        }

        // ── IDataErrorInfo ─────────────────────────────────────────────────────
        public string Error => null;

        /// <summary>
        /// Gstin and Pincode fall to the default case and never show a binding error here.
        /// FinishSetup is what enforces the pincode rules.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case nameof(CompanyName):
                        return string.IsNullOrWhiteSpace(CompanyName) ? "Company name is required" : null;
                    case nameof(RegisteredAddress):
                        return string.IsNullOrWhiteSpace(RegisteredAddress) ? "Address is required" : null;
                    case nameof(Country):
                        return string.IsNullOrWhiteSpace(Country) ? "Country is required" : null;
                    case nameof(State):
                        return string.IsNullOrWhiteSpace(State) ? "State is required" : null;
                    case nameof(City):
                        return string.IsNullOrWhiteSpace(City) ? "City is required" : null;
                    default:
                        return null;
                }
            }
        }

        // ── INotifyPropertyChanged ─────────────────────────────────────────────
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises on every set, with no equality check.
        /// </summary>
        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
    }
}
