/*
 * Drives the dialog that restricts back-dated entries. It shows a grid of rows, each pairing a
 * voucher type and a series with a number of allowed back days, plus two header choices for the
 * date basis and the default behaviour. The constructor fills the voucher type options from the
 * master service, builds blank rows, then copies the caller's saved UserBackDateDTO list into
 * them. The view edits rows through updateEntryFromGrid and clearRow, and asks
 * getVoucherSeriesForVoucherType for series choices. On OK, validateInputs gates collectData,
 * whose result replaces the contents of the caller's list before RequestClose is raised; Back
 * raises RequestClose and leaves that list as it was.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Controller.Registry;
using Controller.Interfaces;
using Controller.Helpers;
using Controller.Constants;
using Controller.Authorization.UserDTOs;

namespace Presentation.ViewModels
{
    public class Config_UserBackDateViewModel : INotifyPropertyChanged
    {
        private readonly IUserRepository _userRepository;
        /// <summary>
        /// Holds the same list object the caller passed in, so executeOkCommand can replace its
        /// contents in place and the caller sees the result. When null is passed, this is a private
        /// empty list and the saved result reaches nothing outside this class.
        /// </summary>
        private System.Collections.Generic.List<UserBackDateDTO> _existingDataRef;

        public event PropertyChangedEventHandler PropertyChanged;
        private void onPropertyChanged([CallerMemberName] string name = "") =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        private ObservableCollection<BackDateEntryItem> _backDateEntries;
        public ObservableCollection<BackDateEntryItem> BackDateEntries
        {
            get => _backDateEntries;
            set { _backDateEntries = value; onPropertyChanged(nameof(BackDateEntries)); }
        }

        private ObservableCollection<string> _dateBasisOptions;
        public ObservableCollection<string> DateBasisOptions
        {
            get => _dateBasisOptions;
            set { _dateBasisOptions = value; onPropertyChanged(nameof(DateBasisOptions)); }
        }

        private string _selectedDateBasis;
        public string SelectedDateBasis
        {
            get => _selectedDateBasis;
            set { _selectedDateBasis = value; onPropertyChanged(nameof(SelectedDateBasis)); }
        }

        private ObservableCollection<string> _defaultDaysOptions;
        public ObservableCollection<string> DefaultDaysOptions
        {
            get => _defaultDaysOptions;
            set { _defaultDaysOptions = value; onPropertyChanged(nameof(DefaultDaysOptions)); }
        }

        private string _selectedDefaultDays;
        public string SelectedDefaultDays
        {
            get => _selectedDefaultDays;
            set { _selectedDefaultDays = value; onPropertyChanged(nameof(SelectedDefaultDays)); }
        }

        private bool _isDateBasisPopupOpen;
        public bool IsDateBasisPopupOpen
        {
            get => _isDateBasisPopupOpen;
            set { _isDateBasisPopupOpen = value; onPropertyChanged(nameof(IsDateBasisPopupOpen)); }
        }

        private bool _isDefaultDaysPopupOpen;
        public bool IsDefaultDaysPopupOpen
        {
            get => _isDefaultDaysPopupOpen;
            set { _isDefaultDaysPopupOpen = value; onPropertyChanged(nameof(IsDefaultDaysPopupOpen)); }
        }

        private List<string> _voucherTypeOptions;
        public List<string> VoucherTypeOptions
        {
            get => _voucherTypeOptions;
            set { _voucherTypeOptions = value; onPropertyChanged(nameof(VoucherTypeOptions)); }
        }

        private List<string> _voucherSeriesOptions;
        public List<string> VoucherSeriesOptions
        {
            get => _voucherSeriesOptions;
            set { _voucherSeriesOptions = value; onPropertyChanged(nameof(VoucherSeriesOptions)); }
        }

        public ICommand OkCommand { get; set; }
        public event EventHandler RequestClose;

        /// <summary>
        /// existingData is both the source of the initial rows and the list that OK overwrites;
        /// voucherTypeList holds the voucher type codes offered in the type column.
        /// </summary>
        public Config_UserBackDateViewModel(List<UserBackDateDTO> existingData, List<int> voucherTypeList)
        {
            // Used only by getVoucherSeriesForVoucherType to fetch series names for a type.
            _userRepository = ServiceRegistry.Resolve<IUserRepository>();
            _existingDataRef = existingData ?? new List<UserBackDateDTO>();

            initializeCommands();
            initializeTopMenu();
            initializeVoucherTypeOptions(voucherTypeList);
            // initializeData must run before loadExistingData, because loading writes into the
            // blank rows it creates (at least ten, more when there are more saved entries).
            initializeData(existingData?.Count ?? 0);

            if (existingData != null && existingData.Count > 0)
            {
                loadExistingData(existingData);
            }
        }

        private void initializeCommands()
        {
            OkCommand = new RelayCommand(executeOkCommand);
        }

        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Back Dated Entries Restriction",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = null,
                    BackCommand = new RelayCommand(executeBackCommand)
                }
            };
        }

        /// <summary>
        /// Offers only voucher types that have at least one series from loadAllVchSeries and a
        /// non-empty display name; a null or empty code list leaves the options empty. Options are
        /// stored as display text, so getVoucherTypeCode must map them back by scanning
        /// getAllVoucherTypeCodes, and a type whose code is not in that array maps to -1.
        /// </summary>
        private void initializeVoucherTypeOptions(List<int> voucherTypeList)
        {
            var voucherTypes = new List<string>();

            if (voucherTypeList != null && voucherTypeList.Count > 0)
            {
                var masterServiceRepository = ServiceRegistry.Resolve<IMasterServiceRepository>();

                foreach (int vchtype in voucherTypeList)
                {
                    var seriesList = masterServiceRepository.loadAllVchSeries(vchtype);
                    if (seriesList != null && seriesList.Count > 0)
                    {
                        string voucherTypeDisplay = CommonFnc.vchType2FullName(vchtype, 0);
                        if (!string.IsNullOrEmpty(voucherTypeDisplay))
                        {
                            voucherTypes.Add(voucherTypeDisplay);
                        }
                    }
                }
            }

            VoucherTypeOptions = voucherTypes;
        }

        private void initializeData(int savedCount)
        {
            DateBasisOptions = new ObservableCollection<string>
            {
                "Voucher Date",
                "System Date"
            };
            SelectedDateBasis = "System Date";

            DefaultDaysOptions = new ObservableCollection<string>
            {
                "Allow Back Date Entries",
                "Don't Allow Back Date Entries"
            };
            // Starts blank, so validateInputs rejects OK until the user or loadExistingData picks
            // one of the two options.
            SelectedDefaultDays = "";
            // Holds only All Series here; per-type series come from
            // getVoucherSeriesForVoucherType.
            VoucherSeriesOptions = new List<string> { "All Series" };

            BackDateEntries = new ObservableCollection<BackDateEntryItem>();
            // The grid has at least ten rows, and one row for each saved entry beyond the tenth.
            for (int i = 0; i < Math.Max(10, savedCount); i++)
            {
                // SN numbers rows from 1 and later becomes orderOfEntity in collectData.
                BackDateEntries.Add(new BackDateEntryItem
                {
                    SN = i + 1,
                    VoucherType = "",
                    VoucherSeries = "",
                    BackDaysAllowed = null
                });
            }
        }

        private void loadExistingData(List<UserBackDateDTO> existingData)
        {
            if (existingData == null || existingData.Count == 0)
                return;

            // The header choices come from the first saved entry only; collectData writes the same
            // header values into every entry, so the entries agree after a save.
            var first = existingData[0];
            SelectedDateBasis = first.checkWithSystemDate ? "System Date" : "Voucher Date";
            SelectedDefaultDays = first.allowBackDateEntry ? "Allow Back Date Entries" : "Don't Allow Back Date Entries";

            for (int i = 0; i < existingData.Count && i < BackDateEntries.Count; i++)
            {
                var dto = existingData[i];
                var entry = BackDateEntries[i];

                entry.VoucherType = CommonFnc.vchType2FullName(dto.vchtype, 0);
                // Series code 1 is what getVoucherSeriesCode returns for All Series, so it is
                // shown as that label rather than as the stored name.
                entry.VoucherSeries = dto.vchSeriesCode == 1 ? "All Series" : dto.vchSeriesName;
                entry.BackDaysAllowed = dto.maxBackDateDays;
            }
        }

        /// <summary>
        /// Builds one DTO per row that has a voucher type, in grid order. A row whose type|series
        /// key, compared without case, repeats an earlier one is skipped silently, and a row whose
        /// type name maps to no code is dropped. Blank back days become 0 in both maxBackDateDays
        /// and defaultDays. The date basis and default-behaviour flags come from the header
        /// choices, not from the row.
        /// </summary>
        private List<UserBackDateDTO> collectData()
        {
            var result = new List<UserBackDateDTO>();
            var seenKeys = new HashSet<string>();

            foreach (var entry in BackDateEntries)
            {
                if (!string.IsNullOrWhiteSpace(entry.VoucherType))
                {
                    string key = (entry.VoucherType + "|" + entry.VoucherSeries).ToLower();
                    if (seenKeys.Contains(key)) continue;
                    seenKeys.Add(key);

                    int vchtypeCode = getVoucherTypeCode(entry.VoucherType);
                    if (vchtypeCode > 0)
                    {
                        result.Add(new UserBackDateDTO
                        {
                            orderOfEntity = entry.SN,
                            vchTypeName = entry.VoucherType,
                            vchtype = vchtypeCode,
                            vchSeriesName = entry.VoucherSeries ?? "",
                            vchSeriesCode = getVoucherSeriesCode(entry.VoucherSeries, vchtypeCode),
                            maxBackDateDays = entry.BackDaysAllowed ?? 0,
                            dateBasis = SelectedDateBasis ?? "System Date",
                            checkWithSystemDate = SelectedDateBasis == "System Date",
                            allowBackDateEntry = SelectedDefaultDays == "Allow Back Date Entries",
                            defaultDays = entry.BackDaysAllowed ?? 0,
                            financialYear = GlobalVars.curFy
                        });
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Reverses vchType2FullName by trying each code in getAllVoucherTypeCodes with the same
        /// second argument 0, and returns the first code whose name matches exactly. Empty input or
        /// no match gives -1, which collectData and getVoucherSeriesForVoucherType treat as not
        /// found.
        /// </summary>
        private int getVoucherTypeCode(string voucherType)
        {
            if (string.IsNullOrEmpty(voucherType)) return -1;

            int[] allTypeCodes = getAllVoucherTypeCodes();
            foreach (int code in allTypeCodes)
            {
                if (CommonFnc.vchType2FullName(code, 0) == voucherType)
                {
                    return code;
                }
            }
            return -1;
        }

        private int[] getAllVoucherTypeCodes()
        {
            return new int[] { 9, 2, 3, 10, 19, 14, 16, 15, 17, 18, 12, 13, 26, 27, 31, 11, 4, 5, 6, 8, 61 };
        }

        /// <summary>
        /// Blank series gives 0 and All Series gives 1. Any other name is looked up in the series
        /// master as the voucher type padded to two digits followed by the series name; for
        /// example, type 9 with series A becomes the lookup name 09A.
        /// </summary>
        private int getVoucherSeriesCode(string voucherSeries, int vchtype)
        {
            if (string.IsNullOrEmpty(voucherSeries)) return 0;
            if (voucherSeries == "All Series") return 1;

            string typeDigits = vchtype.ToString();

            if (typeDigits.Length == 1) typeDigits = "0" + typeDigits;

            return MasterHelper.MasterName2CodeIfExist(typeDigits + voucherSeries, MasterConstants.SERIES_MAST);
        }

        /// <summary>
        /// Returns voucher series for a given voucher type.
        /// </summary>
        public List<string> getVoucherSeriesForVoucherType(string voucherTypeName)
        {
            // The list always starts with All Series. That is all the caller gets for an empty or
            // unknown type, or when the repository call throws, since the catch discards the
            // exception.
            var result = new List<string> { "All Series" };

            if (string.IsNullOrEmpty(voucherTypeName))
                return result;

            int vchtypeCode = getVoucherTypeCode(voucherTypeName);
            if (vchtypeCode <= 0)
                return result;

            try
            {
                var seriesList = _userRepository.getVoucherSeriesByVchType(vchtypeCode);

                if (seriesList != null)
                {
                    foreach (string seriesName in seriesList)
                    {
                        // Leading digits are stripped for display, so a name 05CASH would be
                        // offered as CASH; getVoucherSeriesCode puts a two-digit type prefix back
                        // in front when it looks the code up.
                        string cleanName = trimSeriesPrefix(seriesName);
                        if (!string.IsNullOrWhiteSpace(cleanName))
                        {
                            result.Add(cleanName);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Drops every leading digit, so 12AB becomes AB. A name made only of digits, such as 123,
        /// comes back unchanged rather than empty, and null or empty input is returned as is.
        /// </summary>
        private string trimSeriesPrefix(string seriesName)
        {
            if (string.IsNullOrEmpty(seriesName))
                return seriesName;

            int i = 0;
            while (i < seriesName.Length && char.IsDigit(seriesName[i]))
            {
                i++;
            }

            if (i >= seriesName.Length)
                return seriesName;

            return seriesName.Substring(i);
        }

        /// <summary>
        /// Updates a specific entry when a cell value changes.
        /// </summary>
        public BackDateEntryItem updateEntryFromGrid(int row, int col, string value)
        {
            if (row < 0 || row >= BackDateEntries.Count) return null;
            var entry = BackDateEntries[row];

            // Column 1 is the voucher type, 2 the series and 3 the back days; any other column
            // changes nothing, but the entry is still returned. An out-of-range row gives null.
            switch (col)
            {
                case 1:
                    string oldVchType = entry.VoucherType;
                    entry.VoucherType = value;
                    // A new type clears the series, because the series choices depend on the type;
                    // setting the same type again keeps the series.
                    if (oldVchType != value)
                    {
                        entry.VoucherSeries = "";
                    }
                    break;
                case 2:
                    entry.VoucherSeries = value;
                    break;
                case 3:
                    // A number replaces the days, blank clears them to null, and any other text
                    // leaves the previous value in place.
                    if (int.TryParse(value, out int days))
                    {
                        entry.BackDaysAllowed = days;
                    }
                    else if (string.IsNullOrWhiteSpace(value))
                    {
                        entry.BackDaysAllowed = null;
                    }
                    break;
                default: break;
            }
            return entry;
        }

        /// <summary>
        /// Resets one row to the blank state that initializeData creates, keeping its SN;
        /// out-of-range rows are ignored.
        /// </summary>
        public void clearRow(int row)
        {
            if (row < 0 || row >= BackDateEntries.Count) return;
            BackDateEntries[row].VoucherType = "";
            BackDateEntries[row].VoucherSeries = "";
            BackDateEntries[row].BackDaysAllowed = null;
        }

        /// <summary>
        /// Checks run in row order and stop at the first failure, whose text goes to errorMsg. Only
        /// rows with a voucher type are checked: each needs a series, may not come after an All
        /// Series row for the same type, and may not repeat a type|series pair compared without
        /// case.
        /// </summary>
        public bool validateInputs(out string errorMsg)
        {
            errorMsg = "";

            if (string.IsNullOrWhiteSpace(SelectedDefaultDays))
            {
                errorMsg = "Please select the default behavior for vouchers not mentioned above.";
                return false;
            }

            var allSeriesTracker = new HashSet<string>();
            var seenKeys = new HashSet<string>();
            foreach (var entry in BackDateEntries)
            {
                if (!string.IsNullOrWhiteSpace(entry.VoucherType))
                {
                    if (string.IsNullOrWhiteSpace(entry.VoucherSeries))
                    {
                        errorMsg = $"Series cannot be blank for voucher type '{entry.VoucherType}'.";
                        return false;
                    }

                    if (allSeriesTracker.Contains(entry.VoucherType))
                    {
                        errorMsg = $"You have already selected All Series for '{entry.VoucherType}'. Cannot add another series entry.";
                        return false;
                    }

                    if (entry.VoucherSeries == "All Series")
                    {
                        allSeriesTracker.Add(entry.VoucherType);
                    }

                    string key = (entry.VoucherType + "|" + entry.VoucherSeries).ToLower();
                    if (!seenKeys.Add(key))
                    {
                        errorMsg = $"Duplicate entry for '{entry.VoucherType} – {entry.VoucherSeries}'.";
                        return false;
                    }
                }
            }

            return true;
        }

        private void executeOkCommand(object obj)
        {
            string errorMsg;
            if (!validateInputs(out errorMsg))
            {
                PopupService.Instance.ShowError("Validation Error", errorMsg, null);
                return;
            }

            var result = collectData();

            // Clear then AddRange keeps the caller's list object instead of assigning a new one,
            // which is what makes the result visible outside this dialog.
            _existingDataRef.Clear();
            _existingDataRef.AddRange(result);

            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void executeBackCommand(object obj)
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// One grid row. Each setter raises PropertyChanged, so edits made through updateEntryFromGrid,
    /// clearRow or loadExistingData show in the view. BackDaysAllowed is null for a blank cell,
    /// which collectData saves as 0.
    /// </summary>
    public class BackDateEntryItem : INotifyPropertyChanged
    {
        private int _sn;
        private string _voucherType;
        private string _voucherSeries;
        private int? _backDaysAllowed;

        public event PropertyChangedEventHandler PropertyChanged;
        private void onPropertyChanged([CallerMemberName] string name = "") =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        public int SN
        {
            get => _sn;
            set { _sn = value; onPropertyChanged(nameof(SN)); }
        }
        public string VoucherType
        {
            get => _voucherType;
            set { _voucherType = value; onPropertyChanged(nameof(VoucherType)); }
        }
        public string VoucherSeries
        {
            get => _voucherSeries;
            set { _voucherSeries = value; onPropertyChanged(nameof(VoucherSeries)); }
        }
        public int? BackDaysAllowed
        {
            get => _backDaysAllowed;
            set { _backDaysAllowed = value; onPropertyChanged(nameof(BackDaysAllowed)); }
        }
    }
}
