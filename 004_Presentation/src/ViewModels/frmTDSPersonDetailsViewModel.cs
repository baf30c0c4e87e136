/*
 * Holds the responsible person's details for a TDS form and decides when the form may close. The
 * state list is loaded once from TDSService at construction. OK runs the checks in a fixed order
 * and stops at the first failure. It shows an error popup whose callback raises FocusRequested
 * with the failing property's name, and only when every check passes does it raise CloseRequested
 * with true. Quit raises it with false, and handling of both events is left to their subscribers.
 */
using Controller.Services;
using Presentation.Commands;
using Presentation.Services;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Presentation.ViewModels {
    public class frmTDSPersonDetailsViewModel : INotifyPropertyChanged {
        private string _titleText;
        /// <summary>
        /// Chooses popup or standalone hosting; IsStandaloneMode is always its inverse.
        /// </summary>
        private bool _isPopupMode;

        private string _name;
        private string _sonOfDaughterOfWifeOf;
        private string _designation;
        private string _pan;

        private string _flatNo;
        private string _premisesBuilding;
        private string _roadStreetLane;
        private string _areaLocation;
        private string _townCityDistrict;
        private string _state;
        private string _pinCode;

        private string _stdCode;
        private string _telNo;
        private string _mobileNo;
        private string _alternateSTDCode;
        private string _alternateTelNo;
        private string _email;
        private string _alternateEmail;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<bool> CloseRequested; // true = Ok, false = Cancel
        /// <summary>
        /// Carries the name of the property whose field should get focus, e.g. "PAN" or "MobileNo".
        /// </summary>
        public event EventHandler<string> FocusRequested;

        /// <summary>
        /// Filled once in the constructor from getTDSStateList and not reloaded later.
        /// </summary>
        public ObservableCollection<string> StateList { get; set; }

        public ICommand OkCommand { get; }
        public ICommand QuitCommand { get; }

        public frmTDSPersonDetailsViewModel() {
            TitleText = "Responsible Person's Details";

            var objTDSService = new TDSService();
            StateList = new ObservableCollection<string>(objTDSService.getTDSStateList());

            OkCommand = new RelayCommand((_) => ok());
            QuitCommand = new RelayCommand((_) => quit());
        }

        /// <summary>
        /// This setter, and every binding property below, raises PropertyChanged on each
        /// assignment, even when the value is unchanged.
        /// </summary>
        public string TitleText {
            get => _titleText;
            set {
                _titleText = value;
                onPropertyChanged(nameof(TitleText));
            }
        }

        /// <summary>
        /// Also notifies IsStandaloneMode, because that computed property has no setter to raise
        /// its own change.
        /// </summary>
        public bool IsPopupMode {
            get => _isPopupMode;
            set {
                _isPopupMode = value;
                onPropertyChanged(nameof(IsPopupMode));
                onPropertyChanged(nameof(IsStandaloneMode));
            }
        }

        public bool IsStandaloneMode => !IsPopupMode;

        // BINDING PROPERTIES
        public string Name { get => _name; set { _name = value; onPropertyChanged(nameof(Name)); } }
        public string SonOfDaughterOfWifeOf { get => _sonOfDaughterOfWifeOf; set { _sonOfDaughterOfWifeOf = value; onPropertyChanged(nameof(SonOfDaughterOfWifeOf)); } }
        public string Designation { get => _designation; set { _designation = value; onPropertyChanged(nameof(Designation)); } }
        public string PAN { get => _pan; set { _pan = value; onPropertyChanged(nameof(PAN)); } }

        public string FlatNo { get => _flatNo; set { _flatNo = value; onPropertyChanged(nameof(FlatNo)); } }
        public string PremisesBuilding { get => _premisesBuilding; set { _premisesBuilding = value; onPropertyChanged(nameof(PremisesBuilding)); } }
        public string RoadStreetLane { get => _roadStreetLane; set { _roadStreetLane = value; onPropertyChanged(nameof(RoadStreetLane)); } }
        public string AreaLocation { get => _areaLocation; set { _areaLocation = value; onPropertyChanged(nameof(AreaLocation)); } }
        public string TownCityDistrict { get => _townCityDistrict; set { _townCityDistrict = value; onPropertyChanged(nameof(TownCityDistrict)); } }
        public string State { get => _state; set { _state = value; onPropertyChanged(nameof(State)); } }
        public string PinCode { get => _pinCode; set { _pinCode = value; onPropertyChanged(nameof(PinCode)); } }

        public string STDCode { get => _stdCode; set { _stdCode = value; onPropertyChanged(nameof(STDCode)); } }
        public string TelNo { get => _telNo; set { _telNo = value; onPropertyChanged(nameof(TelNo)); } }
        public string MobileNo { get => _mobileNo; set { _mobileNo = value; onPropertyChanged(nameof(MobileNo)); } }
        public string AlternateSTDCode { get => _alternateSTDCode; set { _alternateSTDCode = value; onPropertyChanged(nameof(AlternateSTDCode)); } }
        public string AlternateTelNo { get => _alternateTelNo; set { _alternateTelNo = value; onPropertyChanged(nameof(AlternateTelNo)); } }
        public string Email { get => _email; set { _email = value; onPropertyChanged(nameof(Email)); } }
        public string AlternateEmail { get => _alternateEmail; set { _alternateEmail = value; onPropertyChanged(nameof(AlternateEmail)); } }

        /// <summary>
        /// Checks run in this order: Name, Designation, PAN, Email, MobileNo, AlternateEmail. The
        /// first failure shows its popup and returns, so only one error appears per click. Address,
        /// state, pin code and telephone fields are not checked.
        /// </summary>
        private void ok() {
            if (string.IsNullOrWhiteSpace(Name)) {
                PopupService.Instance.ShowError("Validation", "Person Name can not be blank.", () => FocusRequested?.Invoke(this, "Name"));
                return;
            }
            if (string.IsNullOrWhiteSpace(Designation)) {
                PopupService.Instance.ShowError("Validation", "Designation can not be blank.", () => FocusRequested?.Invoke(this, "Designation"));
                return;
            }

            // Null becomes empty and surrounding spaces are dropped before checking, but the
            // trimmed value is not written back to PAN.
            string panTrim = (PAN ?? "").Trim();
            if (string.IsNullOrEmpty(panTrim)) {
                PopupService.Instance.ShowError("Validation", "Pan number can not be blank.", () => FocusRequested?.Invoke(this, "PAN"));
                return;
            }
            // Only length is checked: "ABCDE1234F" passes, and so would any other 10 characters.
            if (panTrim.Length != 10) {
                PopupService.Instance.ShowError("Validation", "Pan number must be exactly 10 characters long.", () => FocusRequested?.Invoke(this, "PAN"));
                return;
            }

            string emailTrim = (Email ?? "").Trim();
            if (string.IsNullOrEmpty(emailTrim)) {
                PopupService.Instance.ShowError("Validation", "Email ID can not be Blank.", () => FocusRequested?.Invoke(this, "Email"));
                return;
            }
            // The only format rule is that an "@" appears somewhere, so "a@" passes.
            if (!emailTrim.Contains("@")) {
                PopupService.Instance.ShowError("Validation", "Invalid Email ID.", () => FocusRequested?.Invoke(this, "Email"));
                return;
            }

            string mobileTrim = (MobileNo ?? "").Trim();
            if (string.IsNullOrEmpty(mobileTrim)) {
                PopupService.Instance.ShowError("Validation", "Mobile No. can not be blank.", () => FocusRequested?.Invoke(this, "MobileNo"));
                return;
            }
            // Every character must be a digit, so "+919876543210" fails here on the plus sign.
            if (!mobileTrim.All(char.IsDigit)) {
                PopupService.Instance.ShowError("Validation", "Mobile No. should be numeric starting with country code without '+' sign or '0'. (E.g. 9199XXXXXXXX)", () => FocusRequested?.Invoke(this, "MobileNo"));
                return;
            }
            // Ten digits is the minimum; "9876543210" passes this and the next checks.
            if (mobileTrim.Length < 10) {
                PopupService.Instance.ShowError("Validation", "Mobile No. cannot be less than 10 characters.", () => FocusRequested?.Invoke(this, "MobileNo"));
                return;
            }
            // A leading zero is accepted only at exactly 10 digits: "0987654321" passes,
            // "09876543210" fails.
            if (mobileTrim.StartsWith("0") && mobileTrim.Length > 10) {
                PopupService.Instance.ShowError("Validation", "Mobile No. should be starting with country code without '+' sign or '0'. (E.g. 9199XXXXXXXX)", () => FocusRequested?.Invoke(this, "MobileNo"));
                return;
            }
            // The country code is checked only at 12 digits: "919876543210" passes and
            // "449876543210" fails. Numbers of 11 or 13+ digits without a leading zero skip this
            // check.
            if (mobileTrim.Length == 12 && !mobileTrim.StartsWith("91")) {
                PopupService.Instance.ShowError("Validation", "Mobile No. should start with valid country code (91).", () => FocusRequested?.Invoke(this, "MobileNo"));
                return;
            }

            // The alternate email is optional; only a non-empty value must contain "@".
            string altEmailTrim = (AlternateEmail ?? "").Trim();
            if (!string.IsNullOrEmpty(altEmailTrim) && !altEmailTrim.Contains("@")) {
                PopupService.Instance.ShowError("Validation", "Invalid Alternate Email ID.", () => FocusRequested?.Invoke(this, "AlternateEmail"));
                return;
            }

            // Successfully validated
            CloseRequested?.Invoke(this, true); // True indicates Save
        }

        private void quit() {
            // Returns false, indicating a Quit/Cancel
            CloseRequested?.Invoke(this, false);
        }

        /// <summary>
        /// Lets code outside the commands raise CloseRequested with either result, without ok()'s
        /// validation.
        /// </summary>
        public void RequestClose(bool saved) {
            CloseRequested?.Invoke(this, saved);
        }

        /// <summary>
        /// Protected, so a derived class can raise change notifications for its own properties too.
        /// </summary>
        protected void onPropertyChanged([CallerMemberName] string propertyName = null) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
