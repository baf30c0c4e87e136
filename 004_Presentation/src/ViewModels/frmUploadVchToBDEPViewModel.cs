/*
 * Lists vouchers that can be sent to BDEP and uploads the ones the user ticks. Each filter setter
 * (voucher type, series, start and end date, party filter, party) stores a changed value,
 * notifies, and calls loadVouchers. loadVouchers clears VoucherDataList and, once the indexer
 * finds no error in the four required fields, refills it from
 * BDEPService.Instance.GetVchsForUpload and updates the record count. Each VoucherDataItem row
 * carries a tick box, the party's BDEP ID and display text for the voucher, plus the voucher code
 * used for the upload. The Upload command rechecks the fields, sends each ticked row through
 * BDEPService.Instance.UploadVch, and reports successes and per-voucher failures in one message.
 */
using Controller.Helpers;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace Presentation.ViewModels
{
    /// <summary>
    /// One listed voucher. Every setter raises PropertyChanged even when the value is unchanged,
    /// and the names are written out by hand to match the property names.
    /// </summary>
    public class VoucherDataItem : INotifyPropertyChanged
    {
        private bool _isSelected;
        private string _bdepId;
        private string _partyName;
        private string _vchNo;
        /// <summary>
        /// Date and amount are held as text already formatted by loadVouchers.
        /// </summary>
        private string _vchDate;
        private string _billAmount;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string prop = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        public bool isSelected { get { return _isSelected; } set { _isSelected = value; OnPropertyChanged("isSelected"); } }

        public string bdepId { get { return _bdepId; } set { _bdepId = value; OnPropertyChanged("bdepId"); } }

        public string partyName { get { return _partyName; } set { _partyName = value; OnPropertyChanged("partyName"); } }

        public string vchNo { get { return _vchNo; } set { _vchNo = value; OnPropertyChanged("vchNo"); } }

        public string vchDate { get { return _vchDate; } set { _vchDate = value; OnPropertyChanged("vchDate"); } }

        public string billAmount { get { return _billAmount; } set { _billAmount = value; OnPropertyChanged("billAmount"); } }

        /// <summary>The voucher's code, which the upload sends.</summary>
        public long vchCode { get; set; }
    }


    public class frmUploadVchToBDEPViewModel : INotifyPropertyChanged , IDataErrorInfo
    {
        private string _voucherType;
        private string _vchSeries;
        private string _startDate;
        private string _endDate;
        private string _filterOnParty;
        private string _party;
        private bool _isPartyEnabled;
        /// <summary>
        /// Starts as "Party", the same label updatePartyFieldState sets for every filter value
        /// except Group.
        /// </summary>
        private string _partyLabel = "Party";
        private int _noOfRecords;
        private bool _isAllVouchersSelected;

        // ====================================================
        // NOTIFY PROPERTY CHANGED
        // ====================================================
        public event PropertyChangedEventHandler PropertyChanged;
        private void onPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        // ====================================================
        // PROPERTIES
        // ====================================================

        public List<string> VoucherTypeOptions { get; } = new List<string>
        {
            "Sales", "Purchase", "Receipt", "Payment", "Journal", "Contra"
        };

        public string VoucherType
        {
            get => _voucherType;
            set
            {
                // The equality check matters: assigning the same value again would otherwise rerun
                // the voucher query.
                if (_voucherType != value)
                {
                    _voucherType = value;
                    onPropertyChanged(nameof(VoucherType));
                    loadVouchers();
                }
            }
        }

        /// <summary>The series of the listed voucher types that the user may use.</summary>
        public List<string> VchSeriesOptions { get; }

        public string VchSeries
        {
            get => _vchSeries;
            set
            {
                if (_vchSeries != value)
                {
                    _vchSeries = value;
                    onPropertyChanged(nameof(VchSeries));
                    loadVouchers();
                }
            }
        }

        /// <summary>
        /// Dates are held as dd-MM-yyyy text. A value that does not parse still triggers
        /// loadVouchers, which then leaves the list empty.
        /// </summary>
        public string StartDate
        {
            get => _startDate;
            set
            {
                if (_startDate != value)
                {
                    _startDate = value;
                    onPropertyChanged(nameof(StartDate));
                    loadVouchers();
                }
            }
        }

        public string EndDate
        {
            get => _endDate;
            set
            {
                if (_endDate != value)
                {
                    _endDate = value;
                    onPropertyChanged(nameof(EndDate));
                    loadVouchers();
                }
            }
        }

        public List<string> FilterOnPartyOptions { get; } = new List<string>
        {
            "All", "Group", "One"
        };

        public string FilterOnParty
        {
            get => _filterOnParty;
            set
            {
                if (_filterOnParty != value)
                {
                    _filterOnParty = value;
                    onPropertyChanged(nameof(FilterOnParty));
                    // The party field is enabled, disabled or cleared before the reload. Switching
                    // to All while a party is entered clears Party, which runs its own reload
                    // before this line reloads once more.
                    updatePartyFieldState();
                    loadVouchers();
                }
            }
        }


        /// <summary>
        /// All disables and empties the party field. Group and One enable it, labelled Party Group
        /// or Party. Any other value, including null, disables it but keeps its text.
        /// </summary>
        private void updatePartyFieldState()
        {
            switch (_filterOnParty)
            {
                case "All":
                    IsPartyEnabled = false;
                    PartyLabel = "Party";
                    Party = string.Empty;
                    break;

                case "Group":
                    IsPartyEnabled = true;
                    PartyLabel = "Party Group";
                    break;

                case "One":
                    IsPartyEnabled = true;
                    PartyLabel = "Party";
                    break;

                default:
                    IsPartyEnabled = false;
                    PartyLabel = "Party";
                    break;
            }
        }

        /// <summary>
        /// Party takes no part in validation, so whatever it holds, empty included, is passed to
        /// the voucher query unchanged.
        /// </summary>
        public string Party
        {
            get => _party;
            set
            {
                if (_party != value)
                {
                    _party = value;
                    onPropertyChanged(nameof(Party));
                    loadVouchers();
                }
            }
        }

        public bool IsPartyEnabled
        {
            get => _isPartyEnabled;
            set
            {
                if (_isPartyEnabled != value)
                {
                    _isPartyEnabled = value;
                    onPropertyChanged(nameof(IsPartyEnabled));
                }
            }
        }

        public string PartyLabel
        {
            get => _partyLabel;
            set
            {
                if (_partyLabel != value)
                {
                    _partyLabel = value;
                    onPropertyChanged(nameof(PartyLabel));
                }
            }
        }

        /// <summary>
        /// Also notifies NoOfRecordsDisplay, because that text is computed from this value and has
        /// no setter of its own to raise the event.
        /// </summary>
        public int NoOfRecords
        {
            get => _noOfRecords;
            set
            {
                if (_noOfRecords != value)
                {
                    _noOfRecords = value;
                    onPropertyChanged(nameof(NoOfRecords));
                    onPropertyChanged(nameof(NoOfRecordsDisplay));
                }
            }
        }

        public string NoOfRecordsDisplay => $"No. of Records : {NoOfRecords}";

        public ObservableCollection<VoucherDataItem> VoucherDataList { get; set; }

        /// <summary>
        /// There is no equality check, so every set, even to the same value, rewrites isSelected on
        /// every row currently listed. Rows added by a later reload start unticked, whatever this
        /// flag holds.
        /// </summary>
        public bool IsAllVouchersSelected
        {
            get => _isAllVouchersSelected;
            set
            {
                _isAllVouchersSelected = value;
                onPropertyChanged(nameof(IsAllVouchersSelected));
                selectAllVouchers(value);
            }
        }

        private void selectAllVouchers(bool isSelected)
        {
            foreach (var voucher in VoucherDataList)
            {
                voucher.isSelected = isSelected;
            }
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public ICommand UploadCommand { get; }
        public ICommand BackCommand { get; }
        public ICommand ScrollUpCommand { get; }
        public ICommand ScrollDownCommand { get; }


        // ====================================================
        // CONSTRUCTOR
        // ====================================================

        public frmUploadVchToBDEPViewModel()
        {
            // Initialize Commands
            BackCommand = new RelayCommand(executeBack);
            // canExecuteUpload only checks that the four required fields are non-blank; the date
            // format is checked when the command runs.
            UploadCommand = new RelayCommand(executeUpload, canExecuteUpload);
            ScrollUpCommand = new RelayCommand(executeScrollUp);
            ScrollDownCommand = new RelayCommand(executeScrollDown);

            // Initialize Top Bar
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Upload Voucher to BDEP",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = BackCommand
                }
            };
            var invoices = new InvoiceService();
            // Gathers the series of every listed voucher type, converting each display name with
            // CommonFnc.fullName2VchType. Names are merged case-insensitively, so a series
            // returned for several types, or differing only in case, appears once, in the order
            // first met.
            VchSeriesOptions = VoucherTypeOptions.SelectMany(t => invoices.GetSeriesList(CommonFnc.fullName2VchType(t))).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            // The list must exist before loadVouchers adds rows to it.
            VoucherDataList = new ObservableCollection<VoucherDataItem>();
            // Runs with every field still empty, so validation fails and the screen opens with no
            // rows and NoOfRecords at 0.
            loadVouchers();
        }

        /// <summary>
        /// Lists the company's vouchers of the chosen type, series, period and party filter, each with its party's BDEP
        /// ID; none until every field is filled in correctly.
        /// </summary>
        private void loadVouchers()
        {
            // Returns without change while VoucherDataList is null; the property has a public
            // setter.
            if (VoucherDataList == null) return;
            // Clearing comes before validation, so rows from a previous filter never stay on
            // screen beside invalid input.
            VoucherDataList.Clear();
            if (validateAll())
            {
                // Party filter code for the query: One gives 1, Group gives 2, and All or no
                // choice gives 0.
                int accRange = _filterOnParty == "One" ? 1 : _filterOnParty == "Group" ? 2 : 0;
                // ParseExact does not throw here because validateAll has already accepted both
                // dates with the same pattern and culture.
                foreach (var (vch, bdepId) in BDEPService.Instance.GetVchsForUpload(CommonFnc.fullName2VchType(VoucherType), VchSeries,
                    DateTime.ParseExact(StartDate, "dd-MM-yyyy", CultureInfo.InvariantCulture), DateTime.ParseExact(EndDate, "dd-MM-yyyy", CultureInfo.InvariantCulture), accRange, Party))
                    VoucherDataList.Add(new VoucherDataItem
                    {
                        vchCode = vch.VchCode, bdepId = bdepId, partyName = vch.MasterName1, vchNo = vch.VchNo,
                        vchDate = vch.Date.ToString("dd-MM-yyyy"), billAmount = vch.Amount.ToString("0.00")
                    });
            }
            // Set after each reload, including when validation failed and the list stayed empty,
            // so the count matches the rows shown.
            NoOfRecords = VoucherDataList.Count;
        }

        // ====================================================
        // COMMAND HANDLERS
        // ====================================================

        private bool canExecuteUpload(object parameter)
        {
            return !string.IsNullOrWhiteSpace(VoucherType) &&
                   !string.IsNullOrWhiteSpace(VchSeries) &&
                   !string.IsNullOrWhiteSpace(StartDate) &&
                   !string.IsNullOrWhiteSpace(EndDate);
        }

        private void executeUpload(object parameter)
        {

            // Revalidates because the command's availability check ignores the date format.
            if (!validateAll())
            {
                MessageBox.Show("Please fill all required fields correctly.",
                    "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Each selected voucher goes to the BDEP ID of its party.
            var selected = VoucherDataList.Where(v => v.isSelected).ToList();
            // Only rows ticked in the list as it stands now are uploaded.
            if (selected.Count == 0)
            {
                MessageBox.Show("Please select the vouchers to upload.", "Upload", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            var errors = new List<string>();
            // A failure does not stop the loop. Each one is recorded with its voucher number and
            // the error text UploadVch returned.
            foreach (var v in selected)
                if (!BDEPService.Instance.UploadVch(v.vchCode, v.bdepId, out string err)) errors.Add("Vch No. " + v.vchNo + ": " + err);
            // Example: 5 ticked with 2 failures shows "3 voucher(s) uploaded to BDEP." followed by
            // the two error lines and a warning icon. With no failures the icon is informational.
            MessageBox.Show((selected.Count - errors.Count) + " voucher(s) uploaded to BDEP." + (errors.Count == 0 ? "" : "\n" + string.Join("\n", errors)),
                "Upload", MessageBoxButton.OK, errors.Count == 0 ? MessageBoxImage.Information : MessageBoxImage.Warning);
        }

        private void executeBack(object obj)
        {
            // A parameter that is not a DependencyObject makes Back do nothing. Otherwise the
            // journal is tried before the window is closed.
            if (obj is DependencyObject dep)
            {
                var nav = NavigationService.GetNavigationService(dep);
                if (nav != null && nav.CanGoBack)
                {
                    nav.GoBack();
                    return;
                }

                var window = Window.GetWindow(dep);
                window?.Close();
            }
        }

        private void executeScrollUp(object parameter)
        {
        }

        private void executeScrollDown(object parameter)
        {
        }

        // ====================================================
        // VALIDATION 
        // ====================================================
        private bool validateAll()
        {
            // The literal names must stay equal to the nameof cases in the indexer; a mismatch
            // falls through to null, and that field would count as valid.
            return string.IsNullOrEmpty(this["VoucherType"]) &&
                   string.IsNullOrEmpty(this["VchSeries"]) &&
                   string.IsNullOrEmpty(this["StartDate"]) &&
                   string.IsNullOrEmpty(this["EndDate"]);
        }

        public string Error => null;
        /// <summary>
        /// Returns null for a valid field and for any other name, including Party and
        /// FilterOnParty, so those never block loading or upload.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = null;

                switch (columnName)
                {
                    case nameof(VoucherType):
                        if (string.IsNullOrWhiteSpace(VoucherType))
                            result = "Voucher Type is required.";
                        break;

                    case nameof(VchSeries):
                        if (string.IsNullOrWhiteSpace(VchSeries))
                            result = "Vch Series is required.";
                        break;

                    // A blank date gets the required message; only non-blank text reaches the
                    // format check.
                    case nameof(StartDate):
                        if (string.IsNullOrWhiteSpace(StartDate))
                            result = "Start Date is required.";
                        else if (!isValidDate(StartDate))
                            result = "Invalid date format. Use DD-MM-YYYY.";
                        break;

                    case nameof(EndDate):
                        if (string.IsNullOrWhiteSpace(EndDate))
                            result = "End Date is required.";
                        else if (!isValidDate(EndDate))
                            result = "Invalid date format. Use DD-MM-YYYY.";
                        break;
                }
                return result;
            }
        }

        private bool isValidDate(string dateString)
        {
            if (string.IsNullOrWhiteSpace(dateString))
                return false;

            // The exact pattern rejects a day or month written without its leading zero, and a day
            // the month does not have. Invariant culture keeps the result the same on every
            // machine.
            return DateTime.TryParseExact(dateString, "dd-MM-yyyy",
                CultureInfo.InvariantCulture, DateTimeStyles.None, out _);
        }



    }
}
