/*
 * Backs a dialog that edits transport, e-way bill and, optionally, e-invoice acknowledgement
 * details for one voucher, and also declares three small data types. The constructor resolves the
 * invoice and GST repositories, fills the fixed transport-mode list, loads the stored values
 * through getData and builds the place caption. The user then edits the bound properties, and the
 * indexer reports per-field errors. UpdateCommand runs update, which writes everything back, adds
 * entries to the help lists and, when cloud sync is enabled, posts JSON. It then sets EntryDone
 * and raises RequestClose. getData indexes into ModeOfTransportList, so the list must be filled
 * before getData runs.
 */
using Presentation.Helpers;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

using Controller.Helpers;
using HelperClass = Controller.Helpers;
using Cnst = Controller.Constants;
using Commands = Presentation.Commands;


using Controller.Interfaces;
using Newtonsoft.Json;
using EnumVchType = Controller.Constants.EnumVchType;
using Newtonsoft.Json.Linq;
using Controller.Constants;


namespace Presentation.ViewModels
{
    /// <summary>
    /// Dates travel as "dd-MM-yyyy" strings between the view and this class. They are parsed back
    /// to DateTime only when saving or validating.
    /// </summary>
    public class frmGetTransportDetViewModel : INotifyPropertyChanged, IDataErrorInfo
    {

        #region Popup Support

        /// <summary>
        /// Together with CurrentPopupPage, this lets the view host a child page, such as the
        /// short-master form from addNew, inside the same window instead of opening a separate one.
        /// </summary>
        private bool _isPopupOpen;
        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set { _isPopupOpen = value; onPropertyChanged(nameof(IsPopupOpen)); }
        }

        private object _currentPopupPage;
        public object CurrentPopupPage
        {
            get => _currentPopupPage;
            set { _currentPopupPage = value; onPropertyChanged(nameof(CurrentPopupPage)); }
        }

        /// <summary>
        /// Clears the page as well as hiding the popup, so the finished child view is not kept
        /// referenced after it closes.
        /// </summary>
        public void ClosePopup()
        {
            IsPopupOpen = false;
            CurrentPopupPage = null;
        }

        #endregion

        /// <summary>
        /// In this class only update sets this to true, just before raising RequestClose. If the
        /// dialog is closed any other way, it stays false.
        /// </summary>
        public bool EntryDone { get; set; }
        public event EventHandler RequestClose;
        public void FireRequestClose() => RequestClose?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Every editable field is held as a string so free text can be bound and validated.
        /// Distance and the dates are converted only in update.
        /// </summary>
        private string _transporter, _grNo, _grDate, _vehicleNo, _station, _pinCode, _modeOfTransport, _distance;
        private string _eWayBillNo, _eWayBillDate, _eInvoiceAckNo, _eInvoiceAckDate, _eInvoiceIRN, _eInvoiceIRNInfo;
        private string _vchInfoText, _fromPlace, _fromPIN, _fromPlaceInfoText;
        private bool _isEInvoiceVisible, _useForEInvoice;
        /// <summary>
        /// _mcCode is used to look up the from-place and PIN. _mcCode1 is used only for stock
        /// transfers to fill an empty station and PIN.
        /// </summary>
        private long _vchCode, _mcCode, _mcCode1;
        private DateTime _vchDate;
        private int _vchType;
        private string _vchNo;
        private string _portCode;

        private readonly IInvoiceRepository _repository;
        private readonly IGSTRepository _gstRepository;
        public TopBarMenuMasterViewModel TopMenu { get; set; }

        public ObservableCollection<string> TransporterList { get; set; }
        public ObservableCollection<string> ModeOfTransportList { get; set; }

        private string _transporterGSTIN = "";

        /// <summary>
        /// Distance is set to "0" before getData, which then overwrites it with the stored value.
        /// The from-place fields are filled after getData and then passed to setInfo1Caption, so
        /// the caption must be built last.
        /// </summary>
        public frmGetTransportDetViewModel(long vchCode, DateTime vchDate, int vchType, string vchNo, long mcCode = 0, long mcCode1 = 0, bool useForEInvoice = false)
        {

            _vchCode = vchCode;
            _vchDate = vchDate;
            _vchType = vchType;
            _vchNo = vchNo;
            _mcCode = mcCode;
            _mcCode1 = mcCode1;
            _useForEInvoice = useForEInvoice;

            _repository = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IInvoiceRepository>();
            _gstRepository = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IGSTRepository>();

            EntryDone = false;

            _fromPlace = "";
            _fromPIN = "";

            if (_useForEInvoice)
                TopMenu = new TopBarMenuMasterViewModel { TitleText = "Update Transport Details / E-Way Bill No. / E-Invoice Ack. No." };
            else
                TopMenu = new TopBarMenuMasterViewModel { TitleText = "Update Transport Details / E-Way Bill No." };

            IsEInvoiceVisible = _useForEInvoice;

            TransporterList = new ObservableCollection<string>();
            ModeOfTransportList = new ObservableCollection<string> { "Road", "Air", "Rail", "Ship" };

            AddNewCommand = new Commands.RelayCommand(addNew, null);
            UpdateCommand = new Commands.RelayCommand(update, canUpdate);

            Distance = "0";
            getData();

            // Company settings give the default place and PIN. A non-zero _mcCode replaces each
            // part separately, and only when the lookup returns a non-empty value, so a blank PIN
            // from the lookup keeps the default PIN.
            _fromPlace = Cnst.CompSettings.EWayBillFromPlace ?? "";
            _fromPIN = Cnst.CompSettings.EWayBillPinCode ?? "";

            if (_mcCode != 0)
            {
                var fromPlaceData = _gstRepository.getFromPlacePINFromMCMast(_mcCode);
                if (!string.IsNullOrEmpty(fromPlaceData.Item1)) _fromPlace = fromPlaceData.Item1;

                if (!string.IsNullOrEmpty(fromPlaceData.Item2)) _fromPIN = fromPlaceData.Item2;
            }


            string vchTypeName = MasterHelper.VchType2ShortName(_vchType);
            string dt = _vchDate.ToString("dd-MM-yyyy");
            VchInfoText = $"VchType : {vchTypeName}  ;  Date : {dt}  ;  VchNo : {_vchNo}";
            setInfo1Caption();
        }

        /// <summary>
        /// Parameterless overload for designers or XAML. It passes zeros and an empty voucher
        /// number, with e-invoice fields hidden.
        /// </summary>
        public frmGetTransportDetViewModel() : this(0, DateTime.Now, 9, "") { }

        public string VchInfoText
        {
            get => _vchInfoText;
            set { _vchInfoText = value; onPropertyChanged(nameof(VchInfoText)); }
        }

        public bool IsEInvoiceVisible
        {
            get => _isEInvoiceVisible;
            set { _isEInvoiceVisible = value; onPropertyChanged(nameof(IsEInvoiceVisible)); }
        }

        public string FromPlaceInfoText
        {
            get => _fromPlaceInfoText;
            set { _fromPlaceInfoText = value; onPropertyChanged(nameof(FromPlaceInfoText)); }
        }

        public string Transporter
        {
            get => _transporter;
            // Each assignment, including the one made by getData and by the popup callback in
            // addNew, looks the GSTIN up again.
            set { _transporter = value; onPropertyChanged(nameof(Transporter)); RefreshTransporterGSTIN(); }
        }

        public string TransporterGSTIN
        {
            get => _transporterGSTIN;
            set { _transporterGSTIN = value; onPropertyChanged(nameof(TransporterGSTIN)); }
        }

        /// <summary>
        /// Reloads the whole transporter list from TransporterService on each call and finds the
        /// first entry whose S10 matches the name, trimmed and case-insensitively. That entry's S11
        /// becomes the GSTIN. A blank name, no match or any exception all give an empty GSTIN.
        /// </summary>
        public void RefreshTransporterGSTIN()
        {
            if (string.IsNullOrWhiteSpace(Transporter))
            {
                TransporterGSTIN = "";
                return;
            }
            try
            {
                Controller.Services.TransporterService svc = new Controller.Services.TransporterService();
                Controller.DTOs.GeneralDTO found = svc.LoadTransporters().Find(t =>
                    string.Equals(t.S10?.Trim(), Transporter?.Trim(), StringComparison.OrdinalIgnoreCase));
                TransporterGSTIN = found?.S11 ?? "";
            }
            catch { TransporterGSTIN = ""; }
        }

        public string GRNo
        {
            get => _grNo;
            set { _grNo = value; onPropertyChanged(nameof(GRNo)); }
        }

        public string GRDate
        {
            get => _grDate;
            set { _grDate = value; onPropertyChanged(nameof(GRDate)); }
        }

        public string VehicleNo
        {
            get => _vehicleNo;
            set { _vehicleNo = value; onPropertyChanged(nameof(VehicleNo)); }
        }

        public string Station
        {
            get => _station;
            set { _station = value; onPropertyChanged(nameof(Station)); }
        }

        public string PINCode
        {
            get => _pinCode;
            set { _pinCode = value; onPropertyChanged(nameof(PINCode)); }
        }

        public string ModeOfTransport
        {
            get => _modeOfTransport;
            set { _modeOfTransport = value; onPropertyChanged(nameof(ModeOfTransport)); }
        }

        public string Distance
        {
            get => _distance;
            set { _distance = value; onPropertyChanged(nameof(Distance)); }
        }

        public string EWayBillNo
        {
            get => _eWayBillNo;
            // Also raises a change for IsEWayBillDateEnabled, because that value is computed from
            // this field and has no setter of its own.
            set { _eWayBillNo = value; onPropertyChanged(nameof(EWayBillNo)); onPropertyChanged(nameof(IsEWayBillDateEnabled)); }
        }

        public bool IsEWayBillDateEnabled => !string.IsNullOrWhiteSpace(_eWayBillNo);

        public string EWayBillDate
        {
            get => _eWayBillDate;
            set { _eWayBillDate = value; onPropertyChanged(nameof(EWayBillDate)); }
        }

        public string EInvoiceAckNo
        {
            get => _eInvoiceAckNo;
            // Raises IsEInvoiceAckDateEnabled too, for the same reason as EWayBillNo.
            set { _eInvoiceAckNo = value; onPropertyChanged(nameof(EInvoiceAckNo)); onPropertyChanged(nameof(IsEInvoiceAckDateEnabled)); }
        }

        public bool IsEInvoiceAckDateEnabled => !string.IsNullOrWhiteSpace(_eInvoiceAckNo);

        public string EInvoiceAckDate
        {
            get => _eInvoiceAckDate;
            set { _eInvoiceAckDate = value; onPropertyChanged(nameof(EInvoiceAckDate)); }
        }

        public string EInvoiceIRN
        {
            get => _eInvoiceIRN;
            set { _eInvoiceIRN = value; onPropertyChanged(nameof(EInvoiceIRN)); }
        }

        public string EInvoiceIRNInfo
        {
            get => _eInvoiceIRNInfo;
            set { _eInvoiceIRNInfo = value; onPropertyChanged(nameof(EInvoiceIRNInfo)); }
        }

        public ICommand AddNewCommand { get; }
        public ICommand UpdateCommand { get; }

        public event PropertyChangedEventHandler PropertyChanged;

        

        private void onPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// A zero GR date falls back to the voucher date, so the date field is never shown blank.
        /// The e-way bill and ack dates use the same fallback, but only when their numbers are
        /// present; otherwise the date is cleared.
        /// </summary>
        private void getData()
        {
            var vchOtherInfo = _gstRepository.loadVchOtherInfo(_vchCode);

            Transporter = vchOtherInfo.Transport;
            GRNo = vchOtherInfo.GRNo;
            DateTime grDate = vchOtherInfo.GrDate;
            if (CommonFnc.ifZeroDate(grDate)) grDate = _vchDate;
            GRDate = grDate.ToString("dd-MM-yyyy");

            // The stored code is a position in ModeOfTransportList. For example, 2 gives "Rail".
            // An out-of-range code such as 4 or -1 leaves ModeOfTransport unset.
            int mode = vchOtherInfo.TransportModeCode;
            if (mode >= 0 && mode < ModeOfTransportList.Count)
                ModeOfTransport = ModeOfTransportList[mode];

            Distance = vchOtherInfo.Distance.ToString();
            VehicleNo = vchOtherInfo.VehicleNo;
            string station = vchOtherInfo.Station;
            string pinCode = vchOtherInfo.PINCode;

            // For a stock transfer with no saved station, the station and PIN are taken from
            // _mcCode1's record. Both are replaced together, even if the lookup's PIN is empty.
            if (_vchType == VoucherConstants.STOCK_TRANSFER && String.IsNullOrWhiteSpace(station) && _mcCode1 != 0)
            {
                var data = _gstRepository.getFromPlacePINFromMCMast(_mcCode1);
                station = data.Item1;

                pinCode = data.Item2;
            }

            Station = station;
            PINCode = pinCode;


            EWayBillNo = vchOtherInfo.EWayBillNo;
            // The port code has no property. It is kept only so update can write the same value
            // back unchanged.
            _portCode = vchOtherInfo.PortCode;
            if (String.IsNullOrWhiteSpace(EWayBillNo)) EWayBillDate = "";
            else
            {
                DateTime EWayBilldt = vchOtherInfo.EWayBillDate;
                if (CommonFnc.ifZeroDate(EWayBilldt)) EWayBilldt = _vchDate;
                EWayBillDate = EWayBilldt.ToString("dd-MM-yyyy");
            }

            if (_useForEInvoice)
            {
                // The tuple holds the ack number in Item1, a nullable ack date in Item2 and the
                // IRN in Item3. A null date becomes MinValue and then, through the zero-date
                // check, the voucher date.
                var eInvDetails = _gstRepository.loadEInvDetails(_vchCode);
                EInvoiceAckNo = eInvDetails.Item1;
                EInvoiceIRN = eInvDetails.Item3;
                EInvoiceIRNInfo = $"(IRN : {eInvDetails.Item3} )";
                if (String.IsNullOrWhiteSpace(EInvoiceAckNo)) EInvoiceAckDate = "";
                else
                {
                    DateTime dt = eInvDetails.Item2 ?? DateTime.MinValue;
                    if (CommonFnc.ifZeroDate(dt)) dt = _vchDate;
                    EInvoiceAckDate = dt.ToString("dd-MM-yyyy");
                }
            }
        }

        /// <summary>
        /// Opens the short-master form as an embedded popup set to quit after saving. When it asks
        /// to close, the last added name, if any, becomes Transporter, which also refreshes the
        /// GSTIN. The popup is then closed whether or not anything was added.
        /// </summary>
        private void addNew(object parameter)
        {
            Views.FrmShortMaster smView = new Views.FrmShortMaster((short)0, 33, 1, 0);

            if (smView.DataContext is FrmShortMasterViewModel smVm)
            {
                smVm.IsPopupMode = true;
                smVm.SetQuitAfterSaving(true);

                smVm.CloseRequested += (s, args) =>
                {
                    var lastAdded = smVm.GetLastAdded();

                    if (!string.IsNullOrWhiteSpace(lastAdded))
                        Transporter = lastAdded;

                    ClosePopup();
                };

                smView.Title = smVm.TitleText;

                CurrentPopupPage = smView;
                IsPopupOpen = true;
            }
        }


        /// <summary>
        /// A date that fails to parse leaves its variable at DateTime.MinValue, and that value is
        /// what gets saved. The mode name maps back to its list position, and an unknown or empty
        /// mode becomes 0, "Road". A distance such as "12.5" saves as 12.5, while "abc" saves as 0.
        /// </summary>
        private void update(object parameter)
        {
            DateTime grDate = DateTime.MinValue;
            DateTime.TryParseExact(GRDate, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out grDate);

            DateTime rwnDate = DateTime.MinValue;
            DateTime.TryParseExact(EWayBillDate, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out rwnDate);

            int mode = ModeOfTransportList.IndexOf(ModeOfTransport);

            if (mode < 0) mode = 0;

            double d = 0;
            Double.TryParse(Distance, out d);

            _gstRepository.saveVchOtherInfo(_vchCode, Transporter, GRNo, grDate, mode, d, VehicleNo, Station, EWayBillNo, _portCode, rwnDate, false, false, PINCode ?? "");

            // Stores the transporter, station, GR number and vehicle number through AddToHelp2,
            // each under its own numeric category.
            _repository.AddToHelp2(0, 11, Transporter);

            _repository.AddToHelp2(0, 13, Station);

            _repository.AddToHelp2(0, 12, GRNo);

            _repository.AddToHelp2(0, 14, VehicleNo);

            // The cloud payload writes GRDate as "MM/dd/yyyy", unlike the "dd-MM-yyyy" used on
            // screen. EWayBillReq is true whenever an e-way bill number was entered, and the
            // number itself goes out as Form31NO.
            if (Cnst.CompSettings.EnableCloudSync)
            {
                JObject jsonObj = new JObject
                {
                    ["tmpVchCode"] = _vchCode,
                    ["Transport"] = Transporter ?? "",
                    ["GRNo"] = GRNo ?? "",
                    ["GRDate"] = grDate.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture),
                    ["VehicleNo"] = VehicleNo ?? "",
                    ["Station"] = Station ?? "",
                    ["PinCode"] = PINCode ?? "",
                    ["EWayBillReq"] = !String.IsNullOrWhiteSpace(EWayBillNo),
                    ["Distance"] = d,
                    ["Mode"] = mode,
                    ["Form31NO"] = EWayBillNo ?? ""
                };

                string json = JsonConvert.SerializeObject(jsonObj, Formatting.None);

                string eTag = "";
                CommonFnc.SaveVchMastDataForCloudSync(18, 0, 0, 2, false, json, ref eTag, 2, CommonFnc.vchType2FullName(_vchType, 0, false), true);

                // A second sync builds the e-way bill JSON through a COM object. Any failure there
                // is only logged, so the save and the dialog close still go ahead.
                if (!String.IsNullOrEmpty(EWayBillNo)) //Fire for EWay also
                {
                    try
                    {
                        dynamic comService2 = Controller.BusyObjects.BusyObj.createObject("BMExt.CTranServices");

                        string jsonEWayUpdate = (string)comService2.GetEWayBillJSON((int)_vchCode, EWayBillNo, rwnDate);
                        string eTagEWay = "";

                        CommonFnc.SaveVchMastDataForCloudSync(15, _vchType, _vchCode, 2, false, jsonEWayUpdate, ref eTagEWay, 2, CommonFnc.vchType2FullName(_vchType, 0, false), true);
                    }
                    catch (Exception ex)
                    {
                        CommonFnc.logErrorToFile("EWayBillCloudSync", ex.Message, ex, "update", "", 0);
                    }
                }
            }

            // E-invoice details are saved only when the dialog was opened for e-invoice. Their
            // cloud sync is wrapped in a try block and failures are logged, just as for the e-way
            // bill.
            if (_useForEInvoice)
            {
                DateTime InvAckdt = DateTime.MinValue;
                DateTime.TryParseExact(EInvoiceAckDate, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out InvAckdt);
                _gstRepository.updateEInvDetails(_vchCode, EInvoiceAckNo, InvAckdt, EInvoiceIRN, null);

                if (Cnst.CompSettings.EnableCloudSync)
                {
                    try
                    {
                        dynamic comService3 = Controller.BusyObjects.BusyObj.createObject("BMExt.CTranServices");

                        string jsonEInvoiceUpdate = (string)comService3.GetEInvJSON((int)_vchCode, (EInvoiceIRN ?? ""), (EInvoiceAckNo ?? ""), InvAckdt, "", "", (EWayBillNo ?? ""), rwnDate, false);
                        string eTagEInvoice = "";

                        CommonFnc.SaveVchMastDataForCloudSync(16, _vchType, _vchCode, 2, false, jsonEInvoiceUpdate, ref eTagEInvoice, 2, "", true);
                    }
                    catch (Exception ex)
                    {
                        CommonFnc.logErrorToFile("EInvoiceCloudSync", ex.Message, ex, "update", "", 0);
                    }
                }

            }

            // EntryDone must be set before raising RequestClose so that handlers already see it as
            // true.
            EntryDone = true;
            RequestClose?.Invoke(this, EventArgs.Empty);

        }

        /// <summary>
        /// Always returns true, so field errors from the indexer show in the view but do not
        /// disable UpdateCommand.
        /// </summary>
        private bool canUpdate(object parameter)
        {
           
            return true;
        }

        #region Validation

        public string Error => null;

        /// <summary>
        /// Returning null means the field is valid. Blank dates, PIN and distance are accepted.
        /// Transporter must not be blank, and VehicleNo is flagged only when both Transporter and
        /// VehicleNo are blank.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = null;
                switch (columnName)
                {
                    case "Transporter": if (string.IsNullOrWhiteSpace(Transporter)) result = "Transporter is required"; break;
                    case "GRDate": if (!string.IsNullOrWhiteSpace(GRDate) && !isValidDate(GRDate)) result = "Invalid date format (DD-MM-YYYY)"; break;
                    case "VehicleNo": if (string.IsNullOrWhiteSpace(Transporter) && string.IsNullOrWhiteSpace(VehicleNo)) result = "Vehicle No. is required for unregistered transporter"; break;
                    case "PINCode": if (!string.IsNullOrWhiteSpace(PINCode) && !isValidPINCode(PINCode)) result = "Invalid PIN Code (6 digits required)"; break;
                    case "Distance": if (!string.IsNullOrWhiteSpace(Distance) && !isValidDistance(Distance)) result = "Distance must be a valid number"; break;
                    case "EWayBillDate": if (!string.IsNullOrWhiteSpace(EWayBillDate) && !isValidDate(EWayBillDate)) result = "Invalid date format"; break;
                    case "EInvoiceAckDate": if (!string.IsNullOrWhiteSpace(EInvoiceAckDate) && !isValidDate(EInvoiceAckDate)) result = "Invalid date format"; break;
                    case "EInvoiceAckNo": break;
                }
                return result;
            }
        }

        /// <summary>
        /// Uses the same exact "dd-MM-yyyy" invariant-culture parse as update, so any date that
        /// passes here will also parse when saved.
        /// </summary>
        private bool isValidDate(string dateString)
        {
            if (string.IsNullOrWhiteSpace(dateString)) return true; // Allow empty dates
            DateTime result;
            return DateTime.TryParseExact(dateString, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out result);
        }

        /// <summary>
        /// Needs exactly six characters that parse as an int. For example, "12345" fails on length
        /// and "12345a" fails on parsing.
        /// </summary>
        private bool isValidPINCode(string pinCode)
        {
            if (string.IsNullOrWhiteSpace(pinCode)) return true; // Allow empty PIN codes
            int result;
            return pinCode.Length == 6 && int.TryParse(pinCode, out result);
        }

        /// <summary>
        /// Accepts anything decimal.TryParse reads under the current culture, while update parses
        /// with Double.TryParse.
        /// </summary>
        private bool isValidDistance(string distance)
        {
            if (string.IsNullOrWhiteSpace(distance)) return true; // Allow empty distance
            decimal result;
            return decimal.TryParse(distance, out result);
        }

        #endregion

        /// <summary>
        /// The label reads "To Place" for sales-side voucher types and "From Place" for all others.
        /// The PIN part is added only when present, for example "To Place : X ; PIN Code : Y  (
        /// Picked from GST Configuration / Warehouse)".
        /// </summary>
        private void setInfo1Caption()
        {
            string p = "From Place";
            if (_vchType == (short)EnumVchType.SalesInvoice || _vchType == (short)EnumVchType.POS || _vchType == (short)EnumVchType.SalesReturn || _vchType == (short)EnumVchType.AdditionalSalesVoucher || _vchType == (short)EnumVchType.CreditCharges) p = "To Place";

            string s = $"{p} : {_fromPlace}";

            if (!String.IsNullOrWhiteSpace(_fromPIN)) s = $"{s} ; PIN Code : {_fromPIN}";
            s = $"{s}  ( Picked from GST Configuration / Warehouse)";

            FromPlaceInfoText = s;
        }
    }

    /// <summary>
    /// A selectable list item that a lock can hold in the selected state.
    /// </summary>
    public class UserSelectItem : INotifyPropertyChanged
    {
        private bool _isSelected;
        public string Name { get; set; }

        public bool IsLocked { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // OR-ing with IsLocked keeps a locked item selected whatever value is assigned.
                // IsLocked must be set before IsSelected, because changing IsLocked later neither
                // updates _isSelected nor raises a change.
                _isSelected = IsLocked | value;
                onPropertyChanged(nameof(IsSelected));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string p = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(p));
        }
    }

    /// <summary>
    /// Holds the narration text entered when cancelling.
    /// </summary>
    public class CancellationNarrationData
    {
        public string CancellationNarration { get; set; }
    }

    /// <summary>
    /// Pairs a numeric cancellation reason code with a free-text remark.
    /// </summary>
    public class EWBEInvCancellationData
    {
        public int ReasonCode { get; set; }
        public string ReasonRemark { get; set; }
    }

}
