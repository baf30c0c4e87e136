/*
 * Backs the party-information and adjustment-grid screen for debit notes, credit notes and
 * registered expenses, holding the party fields, a grid of AdjustmentItemViewModel rows and their
 * running totals for binding. The code-behind calls SetUdtInput and SetVoucherAmounts, then
 * setData to load a VchGstSumDTO into the fields and rows, and AutoFillFromVoucherAmounts to seed
 * rows when the voucher carries no item detail. Field-leave helpers such as StateValidateEntry,
 * GSTINValidateEntry and ValidatePartyPicker update the region displays and _locType. _locType
 * decides whether a row's CGSTAmt column is read as CGST or as IGST, and some of these helpers
 * clear the grid when the region flips. Save runs ValidateBeforeSaveAsync, then getData writes UI
 * state back into the same DTO instance and raises SaveRequested. GSTIN status dialogs are handed
 * to the code-behind through RequestShowGSTINStatus, and their result comes back through
 * ProcessGSTINValidationResult.
 */
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Services;
using Drawing = Presentation.Commands;
using Presentation.Helpers;
using Presentation.Interfaces;
using Presentation.Services;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.Logging;
using Presentation.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Presentation.ViewModels
{
    /// <summary>
    /// View Model for Party Information + Adjustment of Debit Note Credit Note screen.
    /// Supports both GST India and VAT modes.
    /// </summary>
    public class frmGSTInDrCrNoteViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the calling member by default; computed properties such as
        /// IsLocalType and IsPartyPickerVisible have no setter, so other members call this directly
        /// with nameof to refresh their bindings.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Assigns and notifies only when object.Equals reports a difference, and returns whether a
        /// change happened. GSTReportBasis and PartyPickerName use that result to run side effects
        /// only on a real change, so assigning the same string again never re-triggers a region
        /// check or a party-code lookup.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(storage, value))
                return false;

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        // ---- Voucher state ----
        private VchGstSumDTO _vchGstSumData;
        private int _inputMode;
        /// <summary>
        /// Record type passed to setData. The code treats 63 as Registered Expense. 51 and 52
        /// select the GSTR1 footer and the SALE / SALE_RETURN lookups. 53 and 54 select the GSTR2
        /// footer and the PURCHASE / PURCHASE_RETURN lookups. All four of 51-54 count as
        /// debit/credit notes in the row validation.
        /// </summary>
        private int _recType;
        /// <summary>
        /// 0 means Local (IsLocalType) and 1 is treated as Inter-State. The value decides whether a
        /// row's single GST percent is split into two halves and whether the CGSTAmt column totals
        /// into CGST or IGST. It is overwritten by setData, GetLocType4Composition,
        /// StateValidateEntry, ValidatePartyPicker and ValidatePartyRegion.
        /// </summary>
        private short _locType;
        /// <summary>
        /// Resolved in setData from ServiceRegistry only when it is still null and the interface is
        /// registered. While it stays null, the duplicate-number check, the original-invoice
        /// lookups and the section cross-checks are skipped instead of failing.
        /// </summary>
        private IInvoiceRepository _invoiceRepository;
        /// <summary>
        /// Voucher input stored by SetUdtInput. Its D amounts seed rows in setData and
        /// AutoFillFromVoucherAmounts, L2 pre-selects the party picker, and D5/D12 are the voucher
        /// cess totals compared in ValidateAmountMismatch. Because setData reads it, it must be set
        /// before setData runs.
        /// </summary>
        private GeneralDTO _udtInput;
        /// <summary>
        /// The three original amounts are filled once per setData by CalculateOriginalTaxAmounts
        /// and record which kind of tax the loaded voucher carried. Every region check compares a
        /// party's state against them, warning when a Local party meets IGST or an Inter-State
        /// party meets CGST/SGST.
        /// </summary>
        private double _originalIGSTAmt;
        private double _originalCGSTAmt;
        private double _originalSGSTAmt;
        /// <summary>
        /// Sum of each counted row's parsed GST percent from the last CalculateTotals.
        /// ValidateAmountMismatch only tests it against zero, so its size does not matter, only
        /// whether any counted row carried a parsable rate.
        /// </summary>
        private double _totalGstPercent;
        /// <summary>
        /// The four voucher amounts come from SetVoucherAmounts. When all are zero,
        /// ValidateAmountMismatch returns immediately. When the voucher has no ItemGstDet, the tax
        /// ones also become the original amounts in CalculateOriginalTaxAmounts.
        /// </summary>
        private double _voucherPartyAmt;
        private double _voucherIGSTAmt;
        private double _voucherCGSTAmt;
        private double _voucherSGSTAmt;
        /// <summary>
        /// Last region accepted through StateValidateEntry or ValidatePartyPicker, used to detect a
        /// region flip. setData seeds it equal to _locType, so the first check after loading only
        /// reacts to a real change.
        /// </summary>
        private short _oldLocType;
        /// <summary>
        /// Separate last-region memo used only by GetLocType4Composition. It starts at 0 and
        /// setData does not seed it, so the first Inter-State state checked there counts as a
        /// change and clears the grid.
        /// </summary>
        private short _oldStateLocType;
        /// <summary>
        /// Together with _oldRow, remembers the invoice number and row whose lookup results were
        /// last copied into the grid. ValidateOrgInvNo uses them to skip repopulating when the same
        /// entry is validated again; ClearOldVchTracking resets both.
        /// </summary>
        private string _oldVchNo = "";
        private int _oldRow = -1;

        // ---- Window close ----
        public event EventHandler RequestClose;

        /// <summary>
        /// Raised by Save with the DTO from getData only after every validation passed. Nothing is
        /// persisted here; the subscriber receives the same DTO instance that setData loaded.
        /// </summary>
        public event EventHandler<VchGstSumDTO> SaveRequested;

        /// <summary>
        /// Raised by BackCommandExecute just before RequestClose, so a subscriber to both sees
        /// CloseRequested first.
        /// </summary>
        public event EventHandler CloseRequested;

        /// <summary>Raised when GSTIN validation needs to open the GSTIN status dialog from code-behind.
        /// Params: (gstinNo, accCode, acType, oCol)</summary>
        public event Action<string, int, int, Collection> RequestShowGSTINStatus;

        /// <summary>Raised when rows are bulk-added, so the code-behind can sync the DataGrid selection.</summary>
        public event Action<int> RowsAdded;

        // Custom toolbar
        public TopBarMenuMasterViewModel TopMenu { get; set; }
        public bool ShowTopBar => false;

        // ---- Section 1: Party Information ----
        private string _partyNameDisplay;
        public string PartyNameDisplay
        {
            get => _partyNameDisplay;
            set => SetProperty(ref _partyNameDisplay, value);
        }

        private string _regionDisplay;
        public string RegionDisplay
        {
            get => _regionDisplay;
            set => SetProperty(ref _regionDisplay, value);
        }

        private string _placeOfSupplyDisplay;
        public string PlaceOfSupplyDisplay
        {
            get => _placeOfSupplyDisplay;
            set => SetProperty(ref _placeOfSupplyDisplay, value);
        }

        private string _partyAmountDisplay;
        public string PartyAmountDisplay
        {
            get => _partyAmountDisplay;
            set => SetProperty(ref _partyAmountDisplay, value);
        }

        // ---- Dynamic Labels ----
        private string _partyNameLabel = "Account Name :";
        public string PartyNameLabel
        {
            get => _partyNameLabel;
            set => SetProperty(ref _partyNameLabel, value);
        }

        private string _partyAmountLabel = "Party Amount to be Adjusted : Rs.";
        public string PartyAmountLabel
        {
            get => _partyAmountLabel;
            set => SetProperty(ref _partyAmountLabel, value);
        }

        private string _footerNote = "(Adjustment would be reflected in : GSTR1)";
        public string FooterNote
        {
            get => _footerNote;
            set => SetProperty(ref _footerNote, value);
        }

        private bool _isReasonVisible = true;
        public bool IsReasonVisible
        {
            get => _isReasonVisible;
            set => SetProperty(ref _isReasonVisible, value);
        }

        private string _gstReportBasis;
        public string GSTReportBasis
        {
            get => _gstReportBasis;
            set
            {
                var oldValue = _gstReportBasis;
                // The previous value is captured before SetProperty overwrites it. That lets the
                // initial assignment, whose old value is null or empty, be told apart from a later
                // switch.
                if (SetProperty(ref _gstReportBasis, value))
                {
                    // Both visibility flags are computed from GSTReportBasis and have no setter,
                    // so their bindings only refresh through these explicit notifications.
                    OnPropertyChanged(nameof(IsManualEntryVisible));
                    OnPropertyChanged(nameof(IsPartyPickerVisible));
                    // When switching to "As Per Party Master", validate party region with party's
                    // state from party master
                    if (value == "As Per Party Master" &&
                        _recType != 63 && // Only for Debit/Credit Note, not Registered Expense
                        !string.IsNullOrEmpty(oldValue)) // Skip initial setup
                    {
                        // The return value is not used here. If the user answers No, the new basis
                        // stays selected and _locType keeps its previous value; only an accepted
                        // mismatch changes the region.
                        ValidatePartyRegion();
                    }
                }
            }
        }

        /// <summary>True when "Per Specified Below" is selected - shows manual entry fields.</summary>
        public bool IsManualEntryVisible => GSTReportBasis != "As Per Party Master";

        /// <summary>True when "As Per Party Master" + Registered Expense - shows combo box picker.</summary>
        public bool IsPartyPickerVisible => GSTReportBasis == "As Per Party Master" && _recType == 63;

        private string _partyPickerName;
        public string PartyPickerName
        {
            get => _partyPickerName;
            set
            {
                // Resolves the picked account name to its code and stores it on the loaded DTO
                // right away, so getData carries it without a separate step. Blank names, and
                // picks made before setData while the DTO is null, leave PartyCode as it was.
                if (SetProperty(ref _partyPickerName, value) && !string.IsNullOrWhiteSpace(value) && _vchGstSumData != null)
                {
                    _vchGstSumData.PartyCode = MasterHelper.MasterName2CodeIfExist(value, MasterConstants.ACC_MAST);
                }
            }
        }

        private string _gstin;
        public string GSTIN
        {
            get => _gstin;
            set => SetProperty(ref _gstin, value);
        }

        private string _typeOfDealer;
        public string TypeOfDealer
        {
            get => _typeOfDealer;
            set => SetProperty(ref _typeOfDealer, value);
        }

        private string _partyName;
        public string PartyName
        {
            get => _partyName;
            set => SetProperty(ref _partyName, value);
        }

        private string _state;
        public string State
        {
            get => _state;
            set => SetProperty(ref _state, value);
        }

        private string _address;
        public string Address
        {
            get => _address;
            set => SetProperty(ref _address, value);
        }

        private string _place;
        public string Place
        {
            get => _place;
            set => SetProperty(ref _place, value);
        }

        private string _pinCode;
        public string PinCode
        {
            get => _pinCode;
            set => SetProperty(ref _pinCode, value);
        }

        private string _gstinStatus;
        public string GSTINStatus
        {
            get => _gstinStatus;
            set => SetProperty(ref _gstinStatus, value);
        }

        private string _reason;
        public string Reason
        {
            get => _reason;
            set => SetProperty(ref _reason, value);
        }

        public ObservableCollection<string> GSTReportBasisOptions { get; set; }
        public ObservableCollection<string> TypeOfDealerOptions { get; set; }
        public ObservableCollection<string> StateOptions { get; set; }
        public ObservableCollection<string> ReasonOptions { get; set; }

        // ---- Section 2: Adjustment Details ----
        public ObservableCollection<AdjustmentItemViewModel> AdjustmentItems { get; set; }

        private double _totalDiffAmt;
        public double TotalDiffAmt
        {
            get => _totalDiffAmt;
            set => SetProperty(ref _totalDiffAmt, value);
        }

        private double _totalCGSTAmt;
        public double TotalCGSTAmt
        {
            get => _totalCGSTAmt;
            set => SetProperty(ref _totalCGSTAmt, value);
        }

        private double _totalSGSTAmt;
        public double TotalSGSTAmt
        {
            get => _totalSGSTAmt;
            set => SetProperty(ref _totalSGSTAmt, value);
        }

        /// <summary>
        /// In Inter-State mode this holds the sum of the CGSTAmt column, because that column
        /// carries the single IGST amount there; in Local mode it is forced to zero.
        /// </summary>
        private double _totalIGSTAmt;
        public double TotalIGSTAmt
        {
            get => _totalIGSTAmt;
            set => SetProperty(ref _totalIGSTAmt, value);
        }

        private double _totalCessAmt;
        public double TotalCessAmt
        {
            get => _totalCessAmt;
            set => SetProperty(ref _totalCessAmt, value);
        }

        private double _totalAddCessAmt;
        public double TotalAddCessAmt
        {
            get => _totalAddCessAmt;
            set => SetProperty(ref _totalAddCessAmt, value);
        }

        private string _totalTaxRate;
        public string TotalTaxRate
        {
            get => _totalTaxRate;
            set => SetProperty(ref _totalTaxRate, value);
        }

        /// <summary>
        /// Calculate totals from adjustment items
        /// </summary>
        public void CalculateTotals()
        {
            // Every call rebuilds all totals from the grid, so it can run after any row edit.
            // ValidateAmountMismatch and ResetGridItems call it to make the bound totals reflect
            // the current rows.
            double totalDiffAmt = 0;
            double totalCGST = 0;
            double totalSGST = 0;
            double totalAmtCess = 0;
            double totalAmtAddCess = 0;
            double totalGstPercent = 0;
            var taxRates = new List<string>(); // Collect all distinct tax rates

            foreach (var item in AdjustmentItems)
            {
                // A row counts only when its differential, CGST or SGST amount is non-zero. A row
                // holding only a cess amount is skipped, so that cess does not reach TotalCessAmt.
                if (item.DiffAmt != 0 || item.CGSTAmt != 0 || item.SGSTAmt != 0)
                {
                    totalDiffAmt += item.DiffAmt;
                    totalCGST += item.CGSTAmt;
                    totalSGST += item.SGSTAmt;
                    totalAmtCess += item.SchgAmt;
                    totalAmtAddCess += item.AddSchgAmt;

                    // Accumulate tax rate from GSTPercent string (e.g., "5%" -> 5.0)
                    double gstPercent = 0;
                    if (!string.IsNullOrEmpty(item.GSTPercent))
                    {
                        // The "%" sign is stripped before parsing. A parse failure leaves
                        // gstPercent at 0, so an unreadable rate adds nothing instead of throwing.
                        double.TryParse(item.GSTPercent.Replace("%", "").Trim(), out gstPercent);
                    }
                    // Example: counted rows with "5%" and "12%" give a total of 17. Only whether
                    // this sum is zero is used later.
                    totalGstPercent += gstPercent;

                    // Collect tax rate for display in info line (e.g., "2.5+2.5%" for local, "5%" for inter-state)
                    if (!string.IsNullOrEmpty(item.GSTPercent))
                    {
                        // Rates are formatted with the current region, so the same "5%" row shows
                        // "2.5+2.5%" when Local and "5%" when Inter-State. Duplicates after
                        // formatting are dropped, and first-seen order is kept.
                        var formattedRate = FormatTaxRateForDisplay(item.GSTPercent, IsLocalType);
                        if (!taxRates.Contains(formattedRate))
                            taxRates.Add(formattedRate);
                    }
                }
            }

            TotalDiffAmt = totalDiffAmt;
            TotalCessAmt = totalAmtCess;
            TotalAddCessAmt = totalAmtAddCess;

            // Build display string from all distinct tax rates (e.g., "2.5+2.5%, 6+6%, 9+9%")
            if (taxRates.Count == 0)
                TotalTaxRate = "";
            else if (taxRates.Count == 1)
                TotalTaxRate = taxRates[0];
            else
                TotalTaxRate = string.Join(", ", taxRates);

            // Inter-State rows keep their IGST in the CGSTAmt column, as setData loads TaxAmt
            // there, so that sum moves to TotalIGSTAmt. The SGST sum is not shown in that mode.
            // Example: Inter-State rows with CGSTAmt 90 and 50 give TotalIGSTAmt 140 and zero
            // CGST/SGST.
            if (IsLocalType)
            {
                TotalCGSTAmt = totalCGST;
                TotalSGSTAmt = totalSGST;
                TotalIGSTAmt = 0;
            }
            else
            {
                TotalIGSTAmt = totalCGST;
                TotalCGSTAmt = 0;
                TotalSGSTAmt = 0;
            }

            // Store total GST percent for amount mismatch validation
            _totalGstPercent = totalGstPercent;
        }

        /// <summary>
        /// Formats a raw GST% string (e.g., "5%" or "12.5") into the display format used in the info line.
        /// Local (intra-state): "2.5+2.5%" (half of total, shown as CGST+SGST)
        /// InterState (inter-state): "5%" (full rate as IGST)
        /// </summary>
        private string FormatTaxRateForDisplay(string gstPercent, bool isLocalType)
        {
            // An empty rate formats to an empty string, so blank rows add nothing to the display
            // list.
            if (string.IsNullOrEmpty(gstPercent))
                return "";

            double rate;
            // A value that does not parse as a number is returned unchanged, so unexpected text
            // still appears in the info line.
            if (!double.TryParse(gstPercent.Replace("%", "").Trim(), out rate))
                return gstPercent;

            if (isLocalType)
            {
                // Local example: "5%" parses to 5, half 2.5 is not whole, and "0.##" gives
                // "2.5+2.5%". "18" gives half 9 and "9+9%". Non-whole halves round to two
                // decimals, e.g. 12.345 gives 6.1725 and "6.17+6.17%".
                double half = rate / 2;
                string half2Str = (half % 1) == 0 ? half.ToString("0") : half.ToString("0.##");
                return $"{half2Str}+{half2Str}%";
            }
            else
            {
                // Inter-State keeps the full rate, e.g. "12.5" becomes "12.5%" and "18%" becomes
                // "18%".
                string rateStr = (rate % 1) == 0 ? rate.ToString("0") : rate.ToString("0.##");
                return $"{rateStr}%";
            }
        }

        #region Commands

        public ICommand ValidateCommand { get; }
        public ICommand Add1000RowsCommand { get; }
        public ICommand SaveCommand { get; }

        #endregion

        #region Constructor

        /// <summary>
        /// The order of these steps matters. The dropdown lists must exist before
        /// InitializeDefaults reads GSTReportBasisOptions[0]. The GSTReportBasis assignment there
        /// runs while _recType is 0 and the old value is null, so no region check fires during
        /// construction.
        /// </summary>
        public frmGSTInDrCrNoteViewModel()
        {
            // Initialize custom toolbar
            TopMenu = new TopBarMenuMasterViewModel
            {
                TitleText = "Adjustment of Debit Note Credit Note",
                UsedForListing = false,
                StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                BackCommand = new Drawing.RelayCommand(BackCommandExecute)
            };

            InitializeDropdownOptions();
            InitializeAdjustmentItems();
            InitializeDefaults();

            ValidateCommand = new Drawing.RelayCommand(_ => ValidateGSTIN());
            Add1000RowsCommand = new Drawing.RelayCommand(_ => Add1000Rows());
            // The Save command's CanExecute is CanSave, which returns true, so the button stays
            // enabled and all gating happens inside ValidateBeforeSaveAsync.
            SaveCommand = new Drawing.RelayCommand(_ => Save(), _ => CanSave());
        }

        #endregion

        #region Initialization

        /// <summary>
        /// List positions are part of the stored data. setData and getData map TypeOfDealer as
        /// index plus one and Reason as a zero-based index, and the first basis entry is the
        /// default. Reordering or inserting entries changes what gets loaded and saved, and the
        /// basis strings are compared literally elsewhere.
        /// </summary>
        private void InitializeDropdownOptions()
        {
            GSTReportBasisOptions = new ObservableCollection<string>
            {
                "As Per Party Master",
                "As Specified Below"
            };

            TypeOfDealerOptions = new ObservableCollection<string>
            {
                "Registered",
                "Unregistered",
                "Composition",
                "UIN Holder",
                "Govt. Body"
            };

            StateOptions = new ObservableCollection<string>
            {
                "Andhra Pradesh", "Arunachal Pradesh", "Assam", "Bihar", "Chhattisgarh",
                "Delhi", "Goa", "Gujarat", "Haryana", "Himachal Pradesh",
                "Jharkhand", "Karnataka", "Kerala", "Madhya Pradesh", "Maharashtra",
                "Manipur", "Meghalaya", "Mizoram", "Nagaland", "Odisha",
                "Punjab", "Rajasthan", "Sikkim", "Tamil Nadu", "Telangana",
                "Tripura", "Uttar Pradesh", "Uttarakhand", "West Bengal"
            };

            ReasonOptions = new ObservableCollection<string>
            {
                "01-Sales Return",
                "02-Post Sale Discount",
                "03-Deficiency in Services",
                "04-Correction in Invoice",
                "05-Change in POS",
                "06-Finalization of Provisional Assessment",
                "07-Others"
            };
        }

        private void InitializeAdjustmentItems()
        {
            AdjustmentItems = new ObservableCollection<AdjustmentItemViewModel>();
            // The grid starts with 128 blank rows. setData, AutoFillFromVoucherAmounts and
            // Add1000Rows append more when needed, and nothing in this class removes rows.
            for (int i = 0; i < 128; i++)
            {
                AdjustmentItems.Add(new AdjustmentItemViewModel());
            }
        }

        private void InitializeDefaults()
        {
            // This goes through the GSTReportBasis setter while its old value is still null, so
            // the party-region check is skipped for the default selection.
            GSTReportBasis = GSTReportBasisOptions.Count > 0 ? GSTReportBasisOptions[0] : string.Empty;
            TypeOfDealer = string.Empty;
            PartyName = string.Empty;
            State = string.Empty;
            Address = string.Empty;
            Place = string.Empty;
            PinCode = string.Empty;
            Reason = string.Empty;
            GSTIN = string.Empty;
            PartyNameDisplay = string.Empty;
            RegionDisplay = string.Empty;
            PlaceOfSupplyDisplay = string.Empty;
            PartyAmountDisplay = string.Empty;
        }

        #endregion

        #region GSTIN Validation

        /// <summary>
        /// Stops with a warning when the edition check fails. Does nothing for a blank GSTIN or
        /// when the demo-mode check declines. Otherwise it builds a positional Collection and
        /// raises RequestShowGSTINStatus, so the code-behind opens the status dialog. The dialog's
        /// answer returns through ProcessGSTINValidationResult.
        /// </summary>
        private void ValidateGSTIN()
        {
            string strErrDesc = "";
            if (CommonFnc.BLSExpired4BasicOnwardEditionInGSTIndia(ref strErrDesc))
            {
                PopupService.Instance.ShowWarning("Can't Proceed !", strErrDesc);
                return;
            }

            if (!string.IsNullOrWhiteSpace(GSTIN))
            {
                var gstinService = new GSTINValidationService();
                if (!gstinService.ChkToValidateGSTIN_HSNInDemoMode())
                    return;

                Collection oCol = new Collection();
                // The Collection holds thirteen positional entries: the party name, the trimmed
                // GSTIN, then eleven empty strings. Whatever reads it depends on slot order, so
                // the count and order of these Add calls belong together.
                oCol.Add(PartyName ?? "", null, null, null);
                oCol.Add((GSTIN ?? "").Trim(), null, null, null);
                oCol.Add("", null, null, null);
                oCol.Add("", null, null, null);
                oCol.Add("", null, null, null);
                oCol.Add("", null, null, null);
                oCol.Add("", null, null, null);
                oCol.Add("", null, null, null);
                oCol.Add("", null, null, null);
                oCol.Add("", null, null, null);
                oCol.Add("", null, null, null);
                oCol.Add("", null, null, null);
                oCol.Add("", null, null, null);

                // No account is known on this screen, so both numeric arguments of the event are
                // 0.
                int AccCode = 0;

                RequestShowGSTINStatus?.Invoke((GSTIN ?? "").Trim(), 0, AccCode, oCol);
            }
        }

        /// <summary>
        /// Called after GSTIN validation dialog returns
        /// </summary>
        public void ProcessGSTINValidationResult(Collection oCol)
        {
            try
            {
                if (oCol != null && oCol.Count > 0)
                {
                    // Microsoft.VisualBasic.Collection indexes from 1, so this reads the first
                    // element. A value that is not a udtGeneral throws here, and the catch below
                    // turns that into an error popup.
                    udtGeneral udtGeneral = (Controller.DTOs.udtGeneral)oCol[1];
                    if (udtGeneral != null)
                    {
                        // The name is filled only when the user left it blank. Address, state,
                        // place and PIN overwrite existing values whenever the result carries
                        // them.
                        if (string.IsNullOrWhiteSpace(PartyName) && !string.IsNullOrWhiteSpace(udtGeneral.S1))
                            PartyName = udtGeneral.S1;

                        // Address lines S2 to S5 are joined with ", " and blanks are skipped.
                        // Example: S2 "A", S3 blank, S4 "B" give "A, B". When S2 is blank, the
                        // address stays untouched even if S3 to S5 have text.
                        if (!string.IsNullOrWhiteSpace(udtGeneral.S2))
                        {
                            var addressParts = new List<string>();
                            if (!string.IsNullOrWhiteSpace(udtGeneral.S2)) addressParts.Add(udtGeneral.S2);
                            if (!string.IsNullOrWhiteSpace(udtGeneral.S3)) addressParts.Add(udtGeneral.S3);
                            if (!string.IsNullOrWhiteSpace(udtGeneral.S4)) addressParts.Add(udtGeneral.S4);
                            if (!string.IsNullOrWhiteSpace(udtGeneral.S5)) addressParts.Add(udtGeneral.S5);
                            Address = string.Join(", ", addressParts);
                        }

                        if (!string.IsNullOrWhiteSpace(udtGeneral.S6))
                            State = udtGeneral.S6;
                        if (!string.IsNullOrWhiteSpace(udtGeneral.S7))
                            Place = udtGeneral.S7;
                        if (!string.IsNullOrWhiteSpace(udtGeneral.S8))
                            PinCode = udtGeneral.S8;

                        // The dealer type is always replaced from I2, even when the result carries
                        // 0.
                        int nType = udtGeneral.I2;
                        TypeOfDealer = CommonFnc.getDealerStr(nType);
                    }
                }

                // Refreshes the status label even when the collection was null or empty.
                UpdateGSTLabelInfo();

                // Validate GSTIN status
                if (CommonFnc.gstRepBasisStr2Type(GSTReportBasis) == 1)
                {
                    var gstinService = new GSTINValidationService();
                    // The activity check applies only when the basis maps to type 1 through
                    // gstRepBasisStr2Type. It uses the voucher date, or today when no voucher is
                    // loaded.
                    DateTime refDate = _vchGstSumData?.VchDate ?? DateTime.Today;
                    if (!gstinService.Check4ActiveGSTIN((GSTIN ?? "").Trim(), false, refDate, out var gstinStatus))
                    {
                        PopupService.Instance.AskYesNo(
                            $"GSTIN of party has been {gstinStatus}. Do you want to continue?",
                            "GSTIN Status Warning");
                    }
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", $"Error processing GSTIN validation: {ex.Message}");
            }
        }

        /// <summary>
        /// Public wrapper to refresh GSTIN status label (called from code-behind after party selection)
        /// </summary>
        public void UpdateGSTLabelInfo()
        {
            // The label is cleared first, so an early exit, a demo or expired edition, or an
            // exception leaves it empty instead of showing a previous GSTIN's status.
            GSTINStatus = string.Empty;

            string strErrDesc = "";
            if (!CommonFnc.DemoOrBLSExpired(ref strErrDesc) && !string.IsNullOrWhiteSpace(GSTIN))
            {
                // Any failure during the lookup is swallowed, so a status lookup problem never
                // stops editing the GSTIN.
                try
                {
                    var gstinService = new GSTINValidationService();
                    string strResp = "";
                    int nStatus = 0;
                    string type = "";

                    // Fills the status text, a status code and a type through ref. Status code 1
                    // gives the full label with the validated date. Any other code with a real
                    // date shows only the status text, and a MinValue date shows nothing.
                    DateTime dtGSTVchInd = gstinService.GetGSTInValidatedDate((GSTIN ?? "").Trim(), ref strResp, ref nStatus, ref type);
                        
                    if (nStatus == 1)
                    {
                        GSTINStatus = $"(Status : {strResp}; Type : {type}; Validated on : {CommonFnc.formatDate(dtGSTVchInd, true)} )";
                    }
                    else if (dtGSTVchInd != DateTime.MinValue)
                    {
                        GSTINStatus = $"(Status : {strResp} )";
                    }
                }
                catch { }
            }
        }

        #endregion

        #region Add Rows
        /// <summary>
        /// Appends exactly 1000 blank rows to the existing ones. It then raises RowsAdded with that
        /// count so the code-behind can sync the DataGrid before the information popup appears.
        /// </summary>
        private void Add1000Rows()
        {
            int rowsToAdd = 1000;
            for (int i = 0; i < rowsToAdd; i++)
            {
                AdjustmentItems.Add(new AdjustmentItemViewModel());
            }
            RowsAdded?.Invoke(rowsToAdd);
            PopupService.Instance.ShowInfo("Add Rows", "1000 rows added successfully.");
        }
        #endregion

        #region Save and Close

        /// <summary>
        /// Always true, so the command never disables itself; a blocked save shows up as a
        /// validation prompt instead.
        /// </summary>
        private bool CanSave()
        {
            return true;
        }

        /// <summary>
        /// async void because it is a command handler. The try/catch is what turns a failure in the
        /// awaited validation or in getData into a popup. When validation returns false, no event
        /// is raised.
        /// </summary>
        private async void Save()
        {
            try
            {
                if (!await ValidateBeforeSaveAsync())
                    return;

                // getData writes into and returns the same DTO that setData loaded, so subscribers
                // get that instance with the screen's values merged in.
                var dto = getData();
                SaveRequested?.Invoke(this, dto);
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", $"Error saving adjustment: {ex.Message}");
            }
        }

        /// <summary>Validate party details, GSTIN, HSN codes, grid rows and amounts before saving.</summary>
        private async Task<bool> ValidateBeforeSaveAsync()
        {
            // Record types 51 to 54 count as debit/credit notes. For them, rows with amounts are
            // accepted even without an original invoice number or date, and Nature of Transaction
            // becomes mandatory.
            bool isDrCrNote = _recType == 52 || _recType == 54 || _recType == 51 || _recType == 53;
            int nRepBasis = CommonFnc.gstRepBasisStr2Type(GSTReportBasis);

            // The party checks in this block run only when the basis maps to type 1. The GSTIN
            // activity, HSN, row and amount checks below run for every basis.
            if (nRepBasis == 1)
            {
                if (CommonFnc.BlankStr(PartyName))
                {
                    PopupService.Instance.ShowWarning("Can't be blank!!", "Party Name can not be blank.");
                    return false;
                }

                // A blank State uses state code 302 for the region lookup. The two mismatch
                // prompts then compare that region with the taxes found on the original voucher.
                long stateCode = string.IsNullOrEmpty(State) ? 302 : MasterHelper.MasterName2CodeIfExist(State, MasterConstants.STATE_MAST);
                int nTempLocType = MasterHelper.GetStateLocType(stateCode);

                // At most one prompt appears: IGST on the voucher with a Local party, or otherwise
                // CGST/SGST with an Inter-State party. Answering No stops the save.
                if (_originalIGSTAmt != 0 && nTempLocType == 0)
                {
                    if (!PopupService.Instance.AskYesNo(
                        "Party selected belongs to 'Local' region, whereas transaction seems to be 'Inter-State'. Do you want to continue?",
                        "Invalid Party!"))
                        return false;
                }
                else if ((_originalCGSTAmt != 0 || _originalSGSTAmt != 0) && nTempLocType == 1)
                {
                    if (!PopupService.Instance.AskYesNo(
                        "Party selected belongs to 'Inter-State' region, whereas transaction seems to be 'Local'. Do you want to continue?",
                        "Invalid Party!"))
                        return false;
                }

                // Dealer-type rules, as returned by GetDealerType: type 0 must not carry a GSTIN,
                // types 1, 2, 3 and 5 must carry one, and other types may go either way. Both hard
                // rules stop the save without a choice.
                int dealerType = CommonFnc.GetDealerType(TypeOfDealer);
                string gstin = (GSTIN ?? "").Trim();
                if (dealerType == 0 && !CommonFnc.BlankStr(gstin))
                {
                    PopupService.Instance.ShowWarning("Stop !", "You have specified GSTIN/UIN for Type of Dealer - " + CommonFnc.getDealerStr(0) + ".");
                    return false;
                }

                if ((dealerType == 1 || dealerType == 2 || dealerType == 3 || dealerType == 5) && CommonFnc.BlankStr(gstin))
                {
                    PopupService.Instance.ShowWarning("Stop !", "Please specify GSTIN/UIN as Type of Dealer is " + TypeOfDealer + ".");
                    return false;
                }

                // Short-circuit order means format and state validation run only for a non-zero
                // dealer type with a GSTIN. A failed validation only warns, and the user may
                // continue.
                if (dealerType != 0 && !CommonFnc.BlankStr(gstin) &&
                    !MasterHelper.GSTINValidation(gstin, stateCode, out string errorMsg, false, dealerType) &&
                    !PopupService.Instance.AskYesNo(errorMsg, "Warning !"))
                    return false;

                // E-invoice checks apply only to DR_NOTE and CR_NOTE vouchers. A blank place, a
                // place shorter than 3 characters and a blank PIN only warn. A PIN that is not
                // exactly six characters parsing as a number stops the save, e.g. "12345" fails on
                // length and "12A456" on parsing.
                int vchType = _vchGstSumData?.VchType ?? 0;
                if (CompSettings.EInvoiceReq && (vchType == VoucherConstants.DR_NOTE || vchType == VoucherConstants.CR_NOTE))
                {
                    string place = (Place ?? "").Trim();
                    if (CommonFnc.BlankStr(place))
                    {
                        if (!PopupService.Instance.AskYesNo("The Station/Place is not specified. Would you like to Continue?", "Warning !"))
                            return false;
                    }
                    else if (place.Length < 3 &&
                             !PopupService.Instance.AskYesNo("The station/Place name must be at least 3 characters. Would you like to Continue?", "Warning !"))
                    {
                        return false;
                    }

                    string pinCode = (PinCode ?? "").Trim();
                    if (CommonFnc.BlankStr(pinCode))
                    {
                        if (!PopupService.Instance.AskYesNo("PIN Code is not specified. Would you like to Continue?", "Warning !"))
                            return false;
                    }
                    else if (pinCode.Length != 6 || !long.TryParse(pinCode, out _))
                    {
                        PopupService.Instance.ShowWarning("Can't proceed !", "The entered PIN Code: " + pinCode + " must be a 6-digit and numeric value only.");
                        return false;
                    }
                }
            }

            string partyGSTIN;
            // In basis type 0 with a known party code, the GSTIN comes from the party master
            // instead of the typed field. A null DTO makes the lifted comparison false, which
            // falls back to the typed GSTIN.
            if (nRepBasis == 0 && _vchGstSumData?.PartyCode > 0)
                partyGSTIN = MasterHelper.GetGSTINForPartyCode(_vchGstSumData.PartyCode, 0, 0);
            else
                partyGSTIN = (GSTIN ?? "").Trim();

            if (!CommonFnc.BlankStr(partyGSTIN))
            {
                var gstinService = new GSTINValidationService();
                DateTime refDate = _vchGstSumData?.VchDate ?? DateTime.Today;
                // An inactive GSTIN only warns. The voucher date is the reference, or today when
                // no voucher is loaded.
                if (!gstinService.Check4ActiveGSTIN(partyGSTIN, false, refDate, out var gstinStatus) &&
                    !PopupService.Instance.AskYesNo(
                        $"GSTIN of party has been {gstinStatus}. Do you want to continue?",
                        "GSTIN Status Warning"))
                    return false;
            }

            // HSN validation is skipped when the company dealer type is 1, the same setting that
            // hides the GSTR footer in setData.
            if (CompSettings.TypeOfDealer != 1)
            {
                if (!await ValidateHSNCodesAndCreateErrorsLogAsync())
                    return false;
            }

            // Row validation also writes ItemSrNo, ITCEligibility and carried-forward invoice
            // numbers and dates into rows, and getData saves those values. A later failure or a No
            // answer leaves those row changes in place.
            if (!ValidateGridRowsBeforeSave(isDrCrNote))
                return false;

            if (!ValidateAmountMismatch())
                return false;

            return true;
        }

        /// <summary>Validate each grid row (invoice no/date, nature of transaction, unit, HSN, section).</summary>
        private bool ValidateGridRowsBeforeSave(bool isDrCrNote)
        {
            // Remembers the last row accepted in the first branch below. A following row that
            // leaves both invoice number and date blank can inherit them, provided both were set.
            DateTime lastDate = DateTime.MinValue;
            string lastVchNo = "";

            for (int i = 0; i < AdjustmentItems.Count; i++)
            {
                var item = AdjustmentItems[i];
                int rowNo = i + 1;
                // Cess counts as an amount here, unlike in CalculateTotals and getData, so a
                // cess-only row must still carry a valid invoice number and date.
                bool hasAmounts = item.DiffAmt != 0 || item.CGSTAmt != 0 || item.SGSTAmt != 0 || item.SchgAmt != 0;
                string orgNo = (item.OrgInvNo ?? "").Trim();
                DateTime orgDate = CommonFnc.getUniversalDateStr2Date(item.Date);

                if (hasAmounts)
                {
                    if (!CommonFnc.BlankStr(orgNo))
                    {
                        // Over 16 characters or disallowed symbols only warn, and answering No
                        // stops the save. Blank numbers skip both checks.
                        if (orgNo.Length > 16 &&
                            !PopupService.Instance.AskYesNo("Voucher Number should not be greater than 16 Characters. Do you want to continue ?", "Continue ?"))
                            return false;

                        if (!CommonFnc.CheckForSymBolsInVchNoForGST(orgNo) &&
                            !PopupService.Instance.AskYesNo("Only '/' or  '-' symbols can be used in Voucher No. Do you want to continue ?", "Continue ?"))
                            return false;
                    }

                    bool hasDate = !CommonFnc.ifZeroDate(orgDate);
                    bool hasVchNo = !CommonFnc.BlankStr(orgNo);
                    bool hasLastDate = !CommonFnc.ifZeroDate(lastDate);
                    bool hasLastVchNo = !CommonFnc.BlankStr(lastVchNo);

                    // For record types 51 to 54 this first branch accepts every row with amounts,
                    // so carry-forward and the invalid-row error only affect other types such as
                    // 63. Example for type 63: row 1 has invoice X and a date, row 2 has amounts
                    // but no number or date, so row 2 inherits X and row 1's date and gets serial
                    // 2.
                    if ((hasDate && hasVchNo) || isDrCrNote)
                    {
                        item.ItemSrNo = rowNo;
                        // ITCEligibility is forced to 1 except for record types 53, 54 and 63,
                        // replacing any loaded value.
                        if (_recType != 54 && _recType != 53 && _recType != 63)
                            item.ITCEligibility = 1;
                        lastDate = orgDate;
                        lastVchNo = orgNo;
                    }
                    else if (!hasDate && !hasVchNo && hasLastDate && hasLastVchNo)
                    {
                        // Carry forward invoice no/date from the previous row
                        item.ItemSrNo = rowNo;
                        item.Date = CommonFnc.formatDate(lastDate, true);
                        item.OrgInvNo = lastVchNo;
                        orgDate = lastDate;
                        orgNo = lastVchNo;
                        if (_recType != 54 && _recType != 53 && _recType != 63)
                            item.ITCEligibility = 1;
                    }
                    else
                    {
                        string msg = _recType == 63
                            ? $"Invalid Purchase Invoice No/Date in Row - {rowNo}"
                            : $"Invalid Original Invoice No/Date in Row - {rowNo}";
                        PopupService.Instance.FieldInvalidMsg(msg, "Invalid Data !!");
                        return false;
                    }

                    // For debit/credit notes the Nature of Transaction text must map to a section,
                    // or the row must already carry a non-zero DCNoteSection.
                    if (isDrCrNote && CommonFnc.SectionDrCrNoteStr2Int(item.NatureOfTransaction) == 0 && item.DCNoteSection == 0)
                    {
                        PopupService.Instance.FieldInvalidMsg($"Invalid 'Nature of Transaction' in Row - {rowNo}", "Invalid Data !!");
                        return false;
                    }
                }
                else if (!CommonFnc.ifZeroDate(orgDate) || !CommonFnc.BlankStr(orgNo))
                {
                    // A row without amounts that still has an invoice number or date is rejected,
                    // so stray header data without figures can't be saved.
                    PopupService.Instance.FieldInvalidMsg($"Invalid Tax Amounts in Row - {rowNo}", "Invalid Data !!");
                    return false;
                }

                // Applies to every row with an HSN/SAC, even one without amounts: a code without a
                // unit stops the save.
                if (CompSettings.ApplicableGSTIndia && !CommonFnc.BlankStr(item.HSNSAC) && CommonFnc.BlankStr(item.Unit))
                {
                    PopupService.Instance.FieldInvalidMsg($"Invalid Unit Name in Row - {rowNo}", "Invalid Data !!");
                    return false;
                }

                // Blank rows and codes starting with "99" are exempt from the minimum-length
                // check. Example with a minimum of 6 digits: "8471" prompts, while "9954" and
                // "847130" do not.
                if (!IsRowBlank(item) && CompSettings.MinHSNCodeDigits > 0 &&
                    !CommonFnc.BlankStr(item.HSNSAC) && !SeemsToBeServices(item.HSNSAC) &&
                    item.HSNSAC.Trim().Length < CompSettings.MinHSNCodeDigits)
                {
                    string msg = $"HSN code of goods (At Row No. - {rowNo} ) should be of minimum " +
                        $"{CompSettings.MinHSNCodeDigits} digits as per GST Configuration. Do you want to continue?";
                    if (!PopupService.Instance.AskYesNo(msg, "Warning !"))
                        return false;
                }

                // This cross-check needs the repository. Record type 63 maps to no voucher type,
                // so orgSection stays 0 and no comparison happens.
                if (CompSettings.ApplicableGSTIndia && _invoiceRepository != null)
                {
                    int nVchType = 0;
                    if (_recType == 52 || _recType == 51) nVchType = VoucherConstants.SALE;
                    else if (_recType == 54 || _recType == 53) nVchType = VoucherConstants.PURCHASE;

                    int orgSection = 0;
                    if (nVchType != 0 && !CommonFnc.BlankStr(orgNo) && !CommonFnc.ifZeroDate(orgDate))
                        orgSection = _invoiceRepository.getDrCrNoteSectionFromVoucher(orgNo, orgDate, nVchType);

                    if (orgSection != 0 && item.DCNoteSection != 0 && orgSection != item.DCNoteSection)
                    {
                        double taxPercent = 0;
                        if (!string.IsNullOrEmpty(item.GSTPercent))
                            double.TryParse(item.GSTPercent.Replace("%", "").Trim(), out taxPercent);

                        // A zero-rated row whose section is 6, 7 or 8 is exempt from the mismatch
                        // prompt. Any other disagreement with the original voucher's section asks
                        // Yes/No.
                        bool checkSection = taxPercent != 0 ||
                            (item.DCNoteSection != 6 && item.DCNoteSection != 7 && item.DCNoteSection != 8);

                        if (checkSection)
                        {
                            string sectionName = CommonFnc.SectionDrCrNoteInt2Str(orgSection);
                            string msg = $"As per Original Invoice, Section should be {sectionName} in Row - {rowNo}. Do you want to continue ?";
                            if (!PopupService.Instance.AskYesNo(msg, "Invalid Section !"))
                                return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// A row is blank when it has no invoice number, no date and zero differential, CGST, SGST
        /// and cess. HSN, unit and rate text are not considered.
        /// </summary>
        private static bool IsRowBlank(AdjustmentItemViewModel item)
        {
            return CommonFnc.BlankStr(item.OrgInvNo) &&
                   CommonFnc.ifZeroDate(CommonFnc.getUniversalDateStr2Date(item.Date)) &&
                   item.DiffAmt == 0 && item.CGSTAmt == 0 && item.SGSTAmt == 0 && item.SchgAmt == 0;
        }

        /// <summary>
        /// Treats any HSN/SAC beginning with "99" as a service code, e.g. "998314" gives true and
        /// "8471" gives false. Blank input gives false.
        /// </summary>
        private static bool SeemsToBeServices(string hsnCode)
        {
            if (string.IsNullOrWhiteSpace(hsnCode))
                return false;

            return hsnCode.Trim().StartsWith("99");
        }

        /// <summary>
        /// Raises CloseRequested before RequestClose. No unsaved-change check happens here.
        /// </summary>
        private void BackCommandExecute(object obj)
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>RecType from vchGstSumData - needed by code-behind for Section mapping and SaveAdjustmentDetails.</summary>
        public int RecType => _recType;

        /// <summary>IsLocalType exposed for code-behind use.</summary>
        public bool IsLocalType => _locType == 0;

        /// <summary>UpdateValues flag exposed for code-behind use.</summary>
        public bool UpdateValues { get; set; }

        /// <summary>UdtInput exposed for code-behind use in loading/saving.</summary>
        public GeneralDTO UdtInput => _udtInput;

        /// <summary>HasCessAmount exposed for code-behind use in loading.</summary>
        public bool HasCessAmount => _udtInput != null && _udtInput.D5 != 0;

        /// <summary>HasAddCessAmount exposed for code-behind use in loading.</summary>
        public bool HasAddCessAmount => _udtInput != null && _udtInput.D12 != 0;

        /// <summary>
        /// Populates the ViewModel from VchGstSumDTO (called by code-behind's setData).
        /// </summary>
        public void setData(VchGstSumDTO dto, int inputMode, int recType)
        {
            // A null dto is replaced by a fresh VchGstSumDTO, so getData and the party setters
            // still have a target. The rest of this method tests the argument dto, so with null it
            // leaves the displays unset and still clears every row.
            _vchGstSumData = dto ?? new VchGstSumDTO();
            _inputMode = inputMode;
            _recType = recType;
            // _oldLocType is seeded equal to the loaded region, so StateValidateEntry and
            // ValidatePartyPicker only reset state on a real region change. The original tax
            // amounts are computed right after, using this region.
            _locType = dto?.LocType ?? (short)0;
            _oldLocType = _locType;

            // Calculate original tax amounts from voucher (before user modifications)
            CalculateOriginalTaxAmounts();

            // IsLocalType is computed from _locType, so bindings only see the loaded region
            // through this explicit notice.
            OnPropertyChanged(nameof(IsLocalType));

            // Configure UI based on recType
            TopMenu.TitleText = recType == 63 ? "Registered Expense" : "Adjustment of Debit Note Credit Note";

            if (recType == 63) // Registered Expense
            {
                PartyNameLabel = "Expense Account Name :";
                PartyAmountLabel = "Expense Amount to be Adjusted : Rs.";
                IsReasonVisible = false;
            }
            else
            {
                PartyNameLabel = "Account Name :";
                PartyAmountLabel = "Party Amount to be Adjusted : Rs.";
                IsReasonVisible = true;
            }

            // Record types 51 and 52 show the GSTR1 footer and every other type shows GSTR2. The
            // VAT check below can then blank it.
            FooterNote = (recType == 52 || recType == 51)
                ? "(Adjustment would be reflected in : GSTR1)"
                : "(Adjustment would be reflected in : GSTR2)";

            // VAT UAE: Hide footer
            if (CompSettings.TypeOfDealer == 1)
            {
                FooterNote = "";
            }

            // Resolve repository from DI only if not already injected (needed for section mapping & multi-party)
            if (_invoiceRepository == null && Controller.Registry.ServiceRegistry.IsRegistered<IInvoiceRepository>())
                _invoiceRepository = Controller.Registry.ServiceRegistry.Resolve<IInvoiceRepository>();

            // Populate display fields
            PartyNameDisplay = dto?.PartyName ?? "";

            // Pre-select party in combo if voucher has valid party code (Registered Expense multi-party)
            if (_udtInput != null && _udtInput.L2 > 0)
            {
                // Runs only if SetUdtInput was called before setData. Assigning PartyPickerName
                // also writes the resolved code back into the DTO's PartyCode.
                PartyPickerName = MasterHelper.masterCode2NameIfExist(_udtInput.L2);
            }

            OnPropertyChanged(nameof(IsPartyPickerVisible));

            // Set human-readable place of supply (State + GST numeric code)
            if (dto != null)
            {
                string tin = dto.PartyStateTinDigit ?? "";
                string stateName = "";
                // The display reads "stateName (tin)", e.g. name S and digits T give "S (T)".
                // Without a state code, or with an unknown one, the place stays empty even when
                // TIN digits exist.
                if (dto.PartyStateCode > 0)
                    stateName = MasterHelper.masterCode2NameIfExist(dto.PartyStateCode);

                string placeOfSupply = string.IsNullOrEmpty(stateName)
                    ? ""
                    : $"{stateName} ({tin})";

                // The region label follows the DTO's stored region, not the party's master state.
                RegionDisplay = IsLocalType ? "Local" : "Inter-State";
                PlaceOfSupplyDisplay = placeOfSupply;
            }

            // Populate fields
            if (dto != null && dto.GSTRepBasis > 0)
            {
                // GSTRepBasis 1 selects the party-master basis, any other positive value selects
                // specified-below, and 0 or a null DTO selects the first option. When this reload
                // switches back to party master from a non-empty basis, the setter can run
                // ValidatePartyRegion and its prompts, except for type 63.
                GSTReportBasis = dto.GSTRepBasis == 1
                    ? "As Per Party Master"
                    : "As Specified Below";
            }
            else
            {
                GSTReportBasis = GSTReportBasisOptions.Count > 0 ? GSTReportBasisOptions[0] : "";
            }

            // TypeOfDealer is stored one-based: 1 selects "Registered" and 5 "Govt. Body". 0 or
            // out-of-range values leave the previous selection.
            if (dto != null && dto.TypeOfDealer > 0 && dto.TypeOfDealer <= TypeOfDealerOptions.Count)
                TypeOfDealer = TypeOfDealerOptions[dto.TypeOfDealer - 1];

            GSTIN = dto?.GSTIN ?? "";
            PartyName = dto?.PartyName ?? "";
            State = dto?.State ?? "";
            Address = dto?.Address ?? "";
            Place = dto?.Place ?? "";
            PinCode = dto?.PinCode ?? "";

            // Reason is zero-based, so a stored 0 selects the first option. Out-of-range values
            // leave the previous text.
            if (dto != null && dto.Reason >= 0 && dto.Reason < ReasonOptions.Count)
                Reason = ReasonOptions[dto.Reason];

            // Clear ALL rows first
            for (int i = 0; i < AdjustmentItems.Count; i++)
            {
                // Every existing row is wiped first, so nothing from a previous load or manual
                // entry survives. Rows beyond the voucher's detail count stay blank.
                ClearAdjustmentItem(AdjustmentItems[i]);
            }

            // Populate from ItemGstDet if available
            if (dto?.ItemGstDet != null && dto.ItemGstDet.Count > 0)
            {
                // When voucher has more rows than UI, add more rows
                while (AdjustmentItems.Count < dto.ItemGstDet.Count)
                {
                    // The grid grows to fit the voucher, so a voucher with more than 128 details
                    // still loads every row.
                    AdjustmentItems.Add(new AdjustmentItemViewModel());
                }

                for (int i = 0; i < dto.ItemGstDet.Count; i++)
                {
                    var itemGst = dto.ItemGstDet[i];
                    var itemVM = AdjustmentItems[i];
                    itemVM.OrgInvNo = itemGst.OrgVchNo ?? "";
                    // Dates are written as dd/MM/yyyy, the format getData tries first. MinValue
                    // becomes an empty cell.
                    itemVM.Date = itemGst.OrgVchDate != DateTime.MinValue ? itemGst.OrgVchDate.ToString("dd/MM/yyyy") : "";
                    itemVM.HSNSAC = itemGst.HSNCode ?? "";
                    itemVM.Unit = itemGst.UnitName ?? "";
                    itemVM.DiffAmt = itemGst.TaxableAmt;
                    // Combine GST percent: Local = TaxPercent + TaxPercent1, Inter-State = TaxPercent only
                    double combinedTaxPercent = IsLocalType ? (itemGst.TaxPercent + itemGst.TaxPercent1) : itemGst.TaxPercent;
                    // Local example: TaxPercent 9 and TaxPercent1 9 show "18%". Inter-State shows
                    // TaxPercent alone. A combined rate of zero or less shows blank.
                    itemVM.GSTPercent = combinedTaxPercent > 0 ? $"{combinedTaxPercent}%" : "";
                    // TaxAmt always lands in CGSTAmt, which is read as IGST in Inter-State mode.
                    // TaxAmt1 goes to SGSTAmt.
                    itemVM.CGSTAmt = itemGst.TaxAmt;
                    itemVM.SGSTAmt = itemGst.TaxAmt1;

                    // Extended fields mirrored back for Write round-trip
                    itemVM.ItemSrNo = itemGst.ItemSrNo;
                    itemVM.ActualSaleAmt = itemGst.ActualSaleAmt;
                    itemVM.TaxPercent1 = itemGst.TaxPercent1;
                    itemVM.SchgPercent = itemGst.SchgPercent;
                    itemVM.AddSchgPercent = itemGst.AddSchgPercent;
                    itemVM.SchgAmt = itemGst.SchgAmt;
                    itemVM.AddSchgAmt = itemGst.AddSchgAmt;
                    itemVM.AdvanceAmt = itemGst.AdvanceAmt;
                    itemVM.ZeroTaxType = itemGst.ZeroTaxType;
                    itemVM.TaxOnMRP = itemGst.TaxOnMRP;
                    itemVM.ItemCode = itemGst.ItemCode;
                    itemVM.ItemName = itemGst.ItemName ?? "";
                    itemVM.ItemMainQty = itemGst.ItemMainQty;
                    itemVM.ItemAltQty = itemGst.ItemAltQty;
                    itemVM.VchCode = itemGst.VchCode;
                    itemVM.SENO = itemGst.SENO ?? "";
                    itemVM.TaxCategoryCode = itemGst.TaxCategoryCode;
                    itemVM.ITCEligibility = itemGst.ITCEligibility;
                    itemVM.RCMNature = itemGst.RCMNature;
                    itemVM.DCNoteSection = itemGst.DCNoteSection;
                    itemVM.tmpRCMPartyCode = itemGst.tmpRCMPartyCode;
                    itemVM.RCMPartyName = itemGst.RCMPartyName ?? "";
                    itemVM.RCMAccName = itemGst.RCMAccName ?? "";
                    itemVM.RCMGSTIN = itemGst.RCMGSTIN ?? "";
                    itemVM.tmpRCMAccCode = itemGst.tmpRCMAccCode;
                    itemVM.StateCessPercent = itemGst.StateCessPercent;
                    itemVM.StateCessAmt = itemGst.StateCessAmt;
                    itemVM.ITCClaimedStatus = itemGst.ITCClaimedStatus;
                    itemVM.ITCClaimedMonth = itemGst.ITCClaimedMonth;
                    itemVM.GSTR2BStatus = itemGst.GSTR2BStatus;
                    itemVM.GSTR2BMonth = itemGst.GSTR2BMonth;
                    itemVM.GSTR2BYear = itemGst.GSTR2BYear;
                    itemVM.tmpUnitCode = itemGst.tmpUnitCode;
                    itemVM.tmpMainUQC = itemGst.tmpMainUQC ?? "";
                    itemVM.tmpAltUQC = itemGst.tmpAltUQC ?? "";
                    itemVM.tmpSPAccCodeForGST = itemGst.tmpSPAccCodeForGST;
                    itemVM.PartyName = itemGst.PartyName ?? "";
                    if (!string.IsNullOrEmpty(itemGst.AccName))
                        itemVM.AccName = itemGst.AccName;
                    else if (itemGst.ItemCode > 0)
                        itemVM.AccName = MasterHelper.masterCode2NameIfExist(itemGst.ItemCode);
                    else
                        itemVM.AccName = "";

                    // Amounts from voucher input (single row, when UpdateValues is set)
                    if (_udtInput != null)
                    {
                        // Voucher overrides apply only when exactly one detail row exists and
                        // UpdateValues is set. Example: one row with TaxableAmt 1000 and D1 1200
                        // loads DiffAmt 1200. With several rows, only the cess and add-cess
                        // zeroing below applies.
                        bool updateFirstRow = dto.ItemGstDet.Count == 1 && UpdateValues;

                        // DiffAmt
                        if (_udtInput.D1 != itemGst.TaxableAmt && updateFirstRow)
                            itemVM.DiffAmt = _udtInput.D1;

                        // Tax percent + amounts per TypeOfDealer
                        if (CompSettings.ApplicableVATUAE)
                        {
                            // The VAT and Inter-State branches match: the rate comes from D7 for
                            // type 63 only, and the single tax amount from D2 goes into CGSTAmt.
                            // The Local branch uses D9 for the combined rate and D3/D4 for the two
                            // halves.
                            if (_recType == 63 && _udtInput.D7 != itemGst.TaxPercent && updateFirstRow)
                                itemVM.GSTPercent = _udtInput.D7 > 0 ? $"{_udtInput.D7}%" : "";
                            if (_udtInput.D2 != itemGst.TaxAmt && updateFirstRow)
                                itemVM.CGSTAmt = _udtInput.D2;
                        }
                        else if (_locType == 1) // Inter-State
                        {
                            if (_recType == 63 && _udtInput.D7 != itemGst.TaxPercent && updateFirstRow)
                                itemVM.GSTPercent = _udtInput.D7 > 0 ? $"{_udtInput.D7}%" : "";
                            if (_udtInput.D2 != itemGst.TaxAmt && updateFirstRow)
                                itemVM.CGSTAmt = _udtInput.D2;
                        }
                        else // Local
                        {
                            if (_recType == 63)
                            {
                                double combinedPercent = itemGst.TaxPercent + itemGst.TaxPercent1;
                                // The comparison uses the combined local rate, so a D9 of 18
                                // against stored halves 9 and 9 is seen as unchanged.
                                if (_udtInput.D9 != combinedPercent && updateFirstRow)
                                    itemVM.GSTPercent = _udtInput.D9 > 0 ? $"{_udtInput.D9}%" : "";
                            }
                            if (_udtInput.D3 != itemGst.TaxAmt && updateFirstRow)
                                itemVM.CGSTAmt = _udtInput.D3;
                            if (_udtInput.D4 != itemGst.TaxAmt1 && updateFirstRow)
                                itemVM.SGSTAmt = _udtInput.D4;
                        }

                        // Cess
                        if (_udtInput.D5 != 0)
                        {
                            if (_udtInput.D5 != itemGst.SchgAmt && updateFirstRow)
                                itemVM.SchgAmt = _udtInput.D5;
                        }
                        else
                        {
                            // When the voucher has no cess, every loaded row's cess amount and
                            // percent are cleared, whatever the row count or UpdateValues.
                            itemVM.SchgAmt = 0;
                            itemVM.SchgPercent = 0;
                        }

                        // Add Cess
                        if (_udtInput.D12 != 0)
                        {
                            if (_udtInput.D12 != itemGst.AddSchgAmt && updateFirstRow)
                                itemVM.AddSchgAmt = _udtInput.D12;
                        }
                        else
                        {
                            // Same rule for add cess: a zero D12 clears it on every loaded row.
                            itemVM.AddSchgAmt = 0;
                            itemVM.AddSchgPercent = 0;
                        }

                        // ITCEligibility
                        if (_recType == 63 && _udtInput.I2 != itemGst.ITCEligibility && updateFirstRow)
                            itemVM.ITCEligibility = _udtInput.I2;
                    }

                    // Map DCNoteSection to NatureOfTransaction (int → string)
                    if (itemGst.DCNoteSection > 0)
                    {
                        // A stored section takes precedence and regenerates the text. Otherwise
                        // the text is converted back to a section number, so both fields agree
                        // before getData reads them.
                        itemVM.NatureOfTransaction = CommonFnc.SectionDrCrNoteInt2Str(itemGst.DCNoteSection);
                    }
                    else if (!string.IsNullOrEmpty(itemGst.NatureOfTransaction))
                    {
                        itemVM.NatureOfTransaction = itemGst.NatureOfTransaction;
                        itemVM.DCNoteSection = CommonFnc.SectionDrCrNoteStr2Int(itemGst.NatureOfTransaction);
                    }
                    else
                    {
                        itemVM.NatureOfTransaction = "";
                    }
                }
            }
        }

        /// <summary>
        /// Resets every field that setData copies, so a reused row keeps nothing from an earlier
        /// voucher. A field added to the load/save round-trip needs a reset here as well, or it
        /// leaks between loads.
        /// </summary>
        private void ClearAdjustmentItem(AdjustmentItemViewModel item)
        {
            item.OrgInvNo = "";
            item.Date = "";
            item.HSNSAC = "";
            item.Unit = "";
            item.DiffAmt = 0;
            item.GSTPercent = "";
            item.CGSTAmt = 0;
            item.SGSTAmt = 0;
            item.NatureOfTransaction = "";

            // Extended tracking fields reset
            item.ItemSrNo = 0;
            item.ActualSaleAmt = 0;
            item.TaxPercent1 = 0;
            item.SchgPercent = 0;
            item.AddSchgPercent = 0;
            item.SchgAmt = 0;
            item.AddSchgAmt = 0;
            item.AdvanceAmt = 0;
            item.ZeroTaxType = 0;
            item.TaxOnMRP = false;
            item.ItemCode = 0;
            item.ItemName = "";
            item.ItemMainQty = 0;
            item.ItemAltQty = 0;
            item.VchCode = 0;
            item.SENO = "";
            item.TaxCategoryCode = 0;
            item.ITCEligibility = 0;
            item.RCMNature = 0;
            item.DCNoteSection = 0;
            item.tmpRCMPartyCode = 0;
            item.RCMPartyName = "";
            item.RCMAccName = "";
            item.RCMGSTIN = "";
            item.tmpRCMAccCode = 0;
            item.StateCessPercent = 0;
            item.StateCessAmt = 0;
            item.ITCClaimedStatus = 0;
            item.ITCClaimedMonth = 0;
            item.GSTR2BStatus = 0;
            item.GSTR2BMonth = 0;
            item.GSTR2BYear = 0;
            item.tmpUnitCode = 0;
            item.tmpMainUQC = "";
            item.tmpAltUQC = "";
            item.tmpSPAccCodeForGST = 0;
            item.PartyName = "";
            item.AccName = "";
        }

        /// <summary>
        /// Auto-fill grid from voucher adjustment data
        /// </summary>
        public void AutoFillFromVoucherAmounts(GeneralDTO udtInput)
        {
            // Returns early without input. The check below also skips vouchers that already have
            // ItemGstDet rows, so this only seeds a grid that setData left without detail.
            if (udtInput == null)
                return;

            // Only use Col1 fallback when ItemGstDet is absent (re-open path processes ItemGstDet separately)
            if (_vchGstSumData?.ItemGstDet != null && _vchGstSumData.ItemGstDet.Count > 0)
                return;

            // Registered Expense: populate from Col1 if available
            if (_recType == 63 && udtInput.Col1 != null && udtInput.Col1.Count > 0)
            {
                // Ensure enough rows
                while (AdjustmentItems.Count < udtInput.Col1.Count)
                    AdjustmentItems.Add(new AdjustmentItemViewModel());

                // Col1 entries that are not GeneralDTO are skipped but still use up their row
                // index, leaving that row as it was.
                for (int i = 0; i < udtInput.Col1.Count; i++)
                {
                    var item = udtInput.Col1[i] as GeneralDTO;
                    if (item != null)
                    {
                        var itemVM = AdjustmentItems[i];
                        // Every row takes the voucher-level Date1, not a per-row date.
                        itemVM.AccName = item.S1 ?? "";

                        // Resolve AccCode from S1
                        if (!string.IsNullOrEmpty(item.S1))
                        {
                            // The account code is kept in ItemCode. getData later writes AccName
                            // as the saved ItemName when it is present.
                            itemVM.ItemCode = MasterHelper.MasterName2CodeIfExist(item.S1, MasterConstants.ACC_MAST);
                        }

                        // Date from UdtInput.Date1
                        itemVM.Date = udtInput.Date1.ToString("dd/MM/yyyy");

                        itemVM.HSNSAC = item.S3 ?? "";
                        itemVM.DiffAmt = item.D2;

                        // Check if multi-item (row populated from Col1)
                        if (udtInput.Col1.Count > 1)
                        {
                            // Multi-item: Use row-specific data
                            // GST%
                            if (_locType == 1)
                            {
                                // Multi-row tax is recomputed from each row's own rate and base.
                                // Inter-State IGST is D1 percent of D2, e.g. D1 18 and D2 1000 put
                                // 180 into CGSTAmt.
                                itemVM.GSTPercent = item.D1 != 0 ? $"{item.D1}%" : "";
                                itemVM.CGSTAmt = item.D1 != 0 ? (item.D1 / 100 * item.D2) : 0;
                            }
                            else
                            {
                                itemVM.GSTPercent = item.D3 != 0 ? $"{item.D3}%" : "";
                                if (item.D3 != 0)
                                {
                                    // Local tax splits D3 evenly: D3 18 on D2 1000 gives 9 percent
                                    // each, so 90 CGST and 90 SGST. A zero D3 leaves both amounts
                                    // untouched.
                                    double halfTax = item.D3 / 2;
                                    itemVM.CGSTAmt = (halfTax / 100 * item.D2);
                                    itemVM.SGSTAmt = (halfTax / 100 * item.D2);
                                }
                            }

                            // Cess - Independent Assignment per Row
                            if (udtInput.D5 != 0)
                            {
                                // Per-row cess is computed only when the voucher has cess overall.
                                // Inter-State prefers the row's D5 rate and falls back to D4 when
                                // D5 is zero; Local uses D4. Example: D4 1 on D2 1000 gives 10.
                                if (_locType == 1 && item.D5 != 0)
                                    itemVM.SchgAmt = (item.D5 / 100 * item.D2);
                                else if (item.D4 != 0)
                                    itemVM.SchgAmt = (item.D4 / 100 * item.D2);
                            }

                            // Add Cess - Independent Assignment per Row
                            if (udtInput.D12 != 0 && item.D6 != 0)
                            {
                                // Add cess is D6 percent of the row base and is computed only when
                                // both the voucher add cess and the row rate are non-zero.
                                itemVM.AddSchgAmt = (item.D6 / 100 * item.D2);
                            }
                        }
                        else
                        {
                            // Single-item: Use udtInput's top-level amounts
                            // GST%
                            if (_locType == 1)
                            {
                                // A single row keeps its own rate text but takes amounts straight
                                // from the voucher totals, so its tax sums equal what
                                // ValidateAmountMismatch compares them with.
                                itemVM.GSTPercent = item.D1 != 0 ? $"{item.D1}%" : "";
                                itemVM.CGSTAmt = udtInput.D2;
                            }
                            else
                            {
                                itemVM.GSTPercent = item.D3 != 0 ? $"{item.D3}%" : "";
                                itemVM.CGSTAmt = udtInput.D3;
                                itemVM.SGSTAmt = udtInput.D4;
                            }

                            // Cess
                            if (udtInput.D5 != 0)
                                itemVM.SchgAmt = udtInput.D5;

                            // Add Cess
                            if (udtInput.D12 != 0)
                                itemVM.AddSchgAmt = udtInput.D12;
                        }

                        // ITC eligibility comes from each entry's I1, in both the multi-row and
                        // single-row cases.
                        itemVM.ITCEligibility = item.I1;
                    }
                }
            }
            else
            {
                // Other vchTypes: Populate from udtInput top-level amounts
                if (AdjustmentItems.Count == 0)
                    AdjustmentItems.Add(new AdjustmentItemViewModel());

                // Other record types put all voucher totals into the first row only, and the
                // remaining rows keep their contents. The count guard above keeps index 0 valid.
                var firstItem = AdjustmentItems[0];
                firstItem.DiffAmt = udtInput.D1;

                // Tax amounts
                if (_locType == 1)
                {
                    firstItem.CGSTAmt = udtInput.D2;
                }
                else
                {
                    firstItem.CGSTAmt = udtInput.D3;
                    firstItem.SGSTAmt = udtInput.D4;
                }

                // Cess
                if (udtInput.D5 != 0)
                    firstItem.SchgAmt = udtInput.D5;

                // Add Cess
                if (udtInput.D12 != 0)
                    firstItem.AddSchgAmt = udtInput.D12;
            }

            // Totals are refreshed after any branch, so the bound footer reflects the seeded rows.
            CalculateTotals();
        }

        /// <summary>
        /// Get ViewModel data as VchGstSumDTO for save operation
        /// </summary>
        public VchGstSumDTO getData()
        {
            // Writes into the DTO given to setData, or into a new one when setData never ran.
            // Fields not set here, such as PartyCode, keep their loaded or picker-assigned values.
            var dto = _vchGstSumData ?? new VchGstSumDTO();

            // Set basic fields from UI
            dto.RecType = (short)_recType;
            // Any basis other than party master is saved as 2, matching the reverse mapping in
            // setData.
            dto.GSTRepBasis = (short)(GSTReportBasis == "As Per Party Master" ? 1 : 2);
            dto.GSTIN = GSTIN ?? "";
            if (!string.IsNullOrEmpty(TypeOfDealer))
            {
                // TypeOfDealer is saved one-based. Unknown text saves 0, and an empty selection
                // leaves the DTO value unchanged.
                int index = TypeOfDealerOptions.IndexOf(TypeOfDealer);
                dto.TypeOfDealer = (short)(index >= 0 ? index + 1 : 0);
            }

            // Manual entry fields only when "As Specified Below" is selected
            if (GSTReportBasis == "As Specified Below")
            {
                // Party text fields are written only in specified-below mode. In party-master mode
                // the DTO keeps its loaded values, even if the user typed into these fields
                // earlier.
                dto.PartyName = PartyName ?? "";
                dto.State = State ?? "";
                dto.Address = Address ?? "";
                dto.Place = Place ?? "";
                dto.PinCode = PinCode ?? "";
            }

            if (!string.IsNullOrEmpty(Reason))
            {
                int reasonIndex = ReasonOptions.IndexOf(Reason);
                // Unknown reason text saves as 0, the same value as the first option. An empty
                // reason leaves the DTO value unchanged.
                dto.Reason = (short)(reasonIndex >= 0 ? reasonIndex : 0);
            }

            // Collect adjustment items
            dto.ItemGstDet = new List<ItemGstDetDTO>();
            // The detail list is rebuilt from scratch, so cleared rows disappear from the DTO.
            // srNo counts only included rows and is used only when a row has no ItemSrNo, e.g.
            // filled rows 1 and 3 without serials save as 1 and 2.
            int srNo = 1;

            foreach (var item in AdjustmentItems)
            {
                // The inclusion rule differs from CalculateTotals: an invoice number alone is
                // enough, while a row holding only cess is dropped.
                if (!string.IsNullOrEmpty(item.OrgInvNo) || item.DiffAmt != 0 || item.CGSTAmt != 0 || item.SGSTAmt != 0)
                {
                    var itemGst = new ItemGstDetDTO();
                    itemGst.ItemSrNo = item.ItemSrNo > 0 ? item.ItemSrNo : srNo;
                    itemGst.OrgVchNo = item.OrgInvNo ?? "";
                    itemGst.HSNCode = item.HSNSAC ?? "";
                    itemGst.UnitName = item.Unit ?? "";
                    itemGst.TaxableAmt = item.DiffAmt;
                    itemGst.TaxAmt = item.CGSTAmt;
                    itemGst.TaxAmt1 = item.SGSTAmt;

                    // Parse date
                    if (!string.IsNullOrEmpty(item.Date))
                    {
                        DateTime parsedDate;
                        // dd/MM/yyyy is tried first because setData and AutoFillFromVoucherAmounts
                        // write that format. Other text falls back to culture-based parsing, and
                        // unparsable text such as "---" leaves OrgVchDate at its default.
                        if (DateTime.TryParseExact(item.Date, "dd/MM/yyyy", null, System.Globalization.DateTimeStyles.None, out parsedDate))
                            itemGst.OrgVchDate = parsedDate;
                        else if (DateTime.TryParse(item.Date, out parsedDate))
                            itemGst.OrgVchDate = parsedDate;
                    }

                    // Parse tax percent (split for Local)
                    double taxPercent;
                    if (!string.IsNullOrEmpty(item.GSTPercent) &&
                        double.TryParse(item.GSTPercent.Replace("%", "").Trim(), out taxPercent))
                    {
                        // The split uses the region at save time, not at load. Example: "18%"
                        // saves 9 and 9 when Local, and 18 and 0 when Inter-State. Unparsable rate
                        // text leaves both fields at their defaults.
                        if (IsLocalType)
                        {
                            double half = taxPercent / 2;
                            itemGst.TaxPercent = half;
                            itemGst.TaxPercent1 = half;
                        }
                        else
                        {
                            itemGst.TaxPercent = taxPercent;
                            itemGst.TaxPercent1 = 0;
                        }
                    }

                    // Extended fields mirrored back from existing voucher data
                    itemGst.ActualSaleAmt = item.ActualSaleAmt;
                    itemGst.SchgPercent = item.SchgPercent;
                    itemGst.AddSchgPercent = item.AddSchgPercent;
                    itemGst.SchgAmt = item.SchgAmt;
                    itemGst.AddSchgAmt = item.AddSchgAmt;
                    itemGst.AdvanceAmt = item.AdvanceAmt;
                    itemGst.ZeroTaxType = item.ZeroTaxType;
                    itemGst.TaxOnMRP = item.TaxOnMRP;
                    itemGst.ItemCode = item.ItemCode;
                    // The account name, when present, is saved as ItemName; otherwise the row's
                    // item name is used.
                    itemGst.ItemName = (string.IsNullOrEmpty(item.AccName) ? (item.ItemName ?? "") : item.AccName);
                    itemGst.ItemMainQty = item.ItemMainQty;
                    itemGst.ItemAltQty = item.ItemAltQty;
                    itemGst.VchCode = item.VchCode;
                    itemGst.SENO = item.SENO ?? "";
                    itemGst.TaxCategoryCode = item.TaxCategoryCode;
                    itemGst.ITCEligibility = item.ITCEligibility;
                    itemGst.RCMNature = item.RCMNature;
                    // Text takes precedence over the stored section number, the reverse of setData
                    // where a stored section regenerates the text.
                    if (!string.IsNullOrEmpty(item.NatureOfTransaction))
                        itemGst.DCNoteSection = CommonFnc.SectionDrCrNoteStr2Int(item.NatureOfTransaction);
                    else
                        itemGst.DCNoteSection = item.DCNoteSection;
                    itemGst.tmpRCMPartyCode = item.tmpRCMPartyCode;
                    itemGst.RCMPartyName = item.RCMPartyName ?? "";
                    itemGst.RCMAccName = item.RCMAccName ?? "";
                    itemGst.RCMGSTIN = item.RCMGSTIN ?? "";
                    itemGst.tmpRCMAccCode = item.tmpRCMAccCode;
                    itemGst.StateCessPercent = item.StateCessPercent;
                    itemGst.StateCessAmt = item.StateCessAmt;
                    itemGst.ITCClaimedStatus = item.ITCClaimedStatus;
                    itemGst.ITCClaimedMonth = item.ITCClaimedMonth;
                    itemGst.GSTR2BStatus = item.GSTR2BStatus;
                    itemGst.GSTR2BMonth = item.GSTR2BMonth;
                    itemGst.GSTR2BYear = item.GSTR2BYear;
                    itemGst.tmpUnitCode = item.tmpUnitCode;
                    itemGst.tmpMainUQC = item.tmpMainUQC ?? "";
                    itemGst.tmpAltUQC = item.tmpAltUQC ?? "";
                    itemGst.tmpSPAccCodeForGST = item.tmpSPAccCodeForGST;
                    itemGst.PartyName = item.PartyName ?? "";
                    itemGst.AccName = item.AccName ?? "";
                    itemGst.NatureOfTransaction = item.NatureOfTransaction ?? "";

                    dto.ItemGstDet.Add(itemGst);
                    srNo++;
                }
            }

            return dto;
        }

        #endregion

        /// <summary>
        /// Validate and auto-populate fields when OrgInvNo is entered in grid
        /// </summary>
        public bool ValidateOrgInvNo(int row, string orgNo, Action<int, int, string> setGridText)
        {
            try
            {
                orgNo = (orgNo ?? "").Trim();
                // The value is the report-basis type derived from the basis string. It is passed
                // as the repository's second argument.
                int nLocType = CommonFnc.gstRepBasisStr2Type(GSTReportBasis);
                string strResp = "";

                // A missing repository or a passing blank/duplicate check falls through. A failing
                // check shows the repository's response text, and answering No rejects the cell.
                // The voucher date is sent as dd-MM-yyyy, or empty without a voucher.
                if (_invoiceRepository == null ||
                    _invoiceRepository.check4BlankDuplicateVchNo(
                        _vchGstSumData?.VchType ?? 0, nLocType, orgNo, ref strResp,
                        _vchGstSumData?.VchDate.ToString("dd-MM-yyyy") ?? "",
                        _vchGstSumData?.PartyCode ?? 0))
                {
                    // Validation passed or skipped (no repository)
                }
                else
                {
                    if (!PopupService.Instance.AskYesNo(strResp, "Invalid Data !!"))
                        return false;
                }

                // A blank number is refused for type 63, accepted for types 51 to 54 with the date
                // cell (column 3) set to "---", and refused for any other type.
                if (CommonFnc.BlankStr(orgNo))
                {
                    if (_recType == 63) // RegExpense - OrgInvNo must be filled
                    {
                        PopupService.Instance.FieldInvalidMsg("Invalid Purchase Invoice No.", "Invalid Data !!");
                        return false;
                    }
                    else
                    {
                        // For DrNote / CrNote - blank is allowed
                        // Set Date to "---" if OrgInvNo is blank
                        if (_recType == 52 || _recType == 54 || _recType == 53 || _recType == 51)
                        {
                            // The row index is bounds-checked, so an out-of-range row is accepted
                            // without touching any cell.
                            if (row >= 0 && row < AdjustmentItems.Count)
                            {
                                AdjustmentItems[row].Date = "---";
                                setGridText?.Invoke(row, 3, "---");
                            }
                            return true;
                        }

                        PopupService.Instance.FieldInvalidMsg("Invalid Original Invoice No.", "Invalid Data !!");
                        return false;
                    }
                }

                // Database lookup for Debit/Credit Notes
                if (_recType != 63)
                {
                    // Types 53 and 54 look up PURCHASE_RETURN vouchers in the series mapped with
                    // argument 2. Every other type looks up SALE_RETURN vouchers in the series
                    // mapped with argument 9.
                    bool bSendingReceipt = _recType == 53 || _recType == 54;
                    int nVchType;
                    long nSeriesCode;
                    string orgSeries = _vchGstSumData?.SeriesName ?? "";

                    if (bSendingReceipt)
                    {
                        nVchType = VoucherConstants.PURCHASE_RETURN;
                        nSeriesCode = MasterHelper.MasterName2CodeIfExist(MasterHelper.series2MasterName(2, orgSeries), MasterConstants.SERIES_MAST);
                    }
                    else
                    {
                        nVchType = VoucherConstants.SALE_RETURN;
                        nSeriesCode = MasterHelper.MasterName2CodeIfExist(MasterHelper.series2MasterName(9, orgSeries), MasterConstants.SERIES_MAST);
                    }

                    // The party is resolved from the DTO's party name, not from its PartyCode.
                    long partyCode = MasterHelper.MasterName2CodeIfExist(_vchGstSumData?.PartyName ?? "", MasterConstants.ACC_MAST);
                    DateTime foundDate = DateTime.MinValue;
                    string foundHSN = "";
                    string foundUnit = "";
                    long vchMasterCode = 0;

                    // On a match, the repository fills the master code, date, HSN and unit through
                    // ref. Those values then populate the empty cells of this row.
                    bool bFound = _invoiceRepository != null && _invoiceRepository.checkVchNo4SalePurcRetValidation(
                        nSeriesCode, orgNo, nVchType, partyCode,
                        ref vchMasterCode, ref foundDate, ref foundHSN, ref foundUnit);

                    if (!bFound)
                    {
                        // Try Purchase invoice in B2B tables for SendingReceipt
                        if (bSendingReceipt && _invoiceRepository != null &&
                            _invoiceRepository.purchaseVchnoExistInB2b(orgSeries, partyCode, orgNo,
                                ref foundHSN, ref foundUnit, ref foundDate))
                        {
                            // For types 53 and 54, a match in the B2B purchase data also counts.
                            // Repopulation here depends only on the invoice number differing from
                            // the last one; _oldRow is not updated on this path.
                            if (CommonFunctions.CompareStr(orgNo, _oldVchNo, false) != 0)
                            {
                                populateRowFromValidation(row, foundDate, foundHSN, foundUnit, setGridText);
                                _oldVchNo = orgNo;
                            }
                            return true;
                        }

                        // No match was found anywhere, but the user may still keep the number by
                        // answering Yes.
                        if (!PopupService.Instance.AskYesNo(
                            "Invalid Original Invoice No. Do you want to continue?",
                            "Invalid Original Invoice No. !!"))
                            return false;
                    }
                    else
                    {
                        // Repopulates when either the number or the row differs from the last
                        // populated entry, so re-validating the same cell does not touch it again.
                        if (CommonFunctions.CompareStr(orgNo, _oldVchNo, false) != 0 || _oldRow != row)
                        {
                            populateRowFromValidation(row, foundDate, foundHSN, foundUnit, setGridText);
                            _oldVchNo = orgNo;
                            _oldRow = row;
                        }
                    }
                }

                return true;
            }
            catch (Exception)
            {
                // Any exception during validation accepts the entry instead of blocking the cell.
                return true;
            }
        }

        private void populateRowFromValidation(int row, DateTime foundDate, string foundHSN, string foundUnit, Action<int, int, string> setGridText)
        {
            // Fills only the empty date, HSN and unit cells and never overwrites user input. Grid
            // columns 3, 4 and 5 are updated through setGridText together with the row model.
            if (row < 0 || row >= AdjustmentItems.Count)
                return;

            var itemVM = AdjustmentItems[row];

            if (string.IsNullOrWhiteSpace(itemVM.Date))
            {
                var strDate = foundDate != DateTime.MinValue ? CommonFnc.formatDate(foundDate, true) : "";
                itemVM.Date = strDate;
                setGridText?.Invoke(row, 3, strDate);
            }

            if (string.IsNullOrWhiteSpace(itemVM.HSNSAC))
            {
                itemVM.HSNSAC = foundHSN ?? "";
                setGridText?.Invoke(row, 4, foundHSN ?? "");
            }

            if (string.IsNullOrWhiteSpace(itemVM.Unit))
            {
                itemVM.Unit = foundUnit ?? "";
                setGridText?.Invoke(row, 5, foundUnit ?? "");
            }
        }

        /// <summary>Reset old voucher tracking (called when GSTReportBasis changes)</summary>
        public void ClearOldVchTracking()
        {
            _oldVchNo = "";
            _oldRow = -1;
        }

        /// <summary>
        /// Validate party picker name and update RegionDisplay/PlaceOfSupplyDisplay + _locType.
        /// Called from code-behind when combo box selection changes.
        /// Returns false to revert selection (user cancelled).
        /// </summary>
        public bool ValidatePartyPicker(string partyName, out bool locTypeChanged)
        {
            // An unknown account name returns false with no prompt, which the caller treats as a
            // request to revert the selection.
            locTypeChanged = false;

            long nAccCode = MasterHelper.MasterName2CodeIfExist(partyName ?? "", MasterConstants.ACC_MAST);
            if (nAccCode <= 0) return false;

            long nState;
            string strTIN = "";
            MasterHelper.getStateTinDigitfromPartyCode(nAccCode, out nState);
            if (nState > 0)
                strTIN = MasterHelper.stateCode2TinDigit(nState);

            int nTempLocType = MasterHelper.GetStateLocType(nState);

            if (_originalIGSTAmt != 0 && nTempLocType == 0)
            {
                if (!PopupService.Instance.AskYesNo(
                    "Party selected belongs to 'Local' region, whereas transaction seems to be 'Inter-State'. Do you want to continue?",
                    "Invalid Party!"))
                    return false;
                // Accepting the Local-versus-IGST warning forces Inter-State, so the region
                // follows the voucher's taxes rather than the party's state. The reverse case
                // below forces Local the same way.
                nTempLocType = 1;
            }
            else if ((_originalCGSTAmt != 0 || _originalSGSTAmt != 0) &&
                     nTempLocType == 1)
            {
                if (!PopupService.Instance.AskYesNo(
                    "Party selected belongs to 'Inter-State' region, whereas transaction seems to be 'Local'. Do you want to continue?",
                    "Invalid Party!"))
                    return false;
                nTempLocType = 0;
            }

            string region = nTempLocType == 0 ? "Local" : "Inter-State";
            string stateName = nState > 0 ? MasterHelper.masterCode2NameIfExist(nState) : "";
            RegionDisplay = region;
            PlaceOfSupplyDisplay = !string.IsNullOrEmpty(stateName)
                ? $"{stateName} ({strTIN})" : "";

            // Only a real region change updates _locType and reports locTypeChanged, leaving the
            // grid decision to the caller. Unlike StateValidateEntry, nothing is cleared here.
            if (_oldLocType != nTempLocType)
            {
                _locType = (short)nTempLocType;
                _oldLocType = (short)nTempLocType;
                OnPropertyChanged(nameof(IsLocalType));
                locTypeChanged = true;
            }

            if (_vchGstSumData != null)
            {
                // The picked party's code, name, state and TIN digits are written onto the DTO, so
                // getData saves them with no further step.
                _vchGstSumData.PartyCode = nAccCode;
                _vchGstSumData.PartyName = partyName;
                _vchGstSumData.PartyStateCode = nState;
                _vchGstSumData.PartyStateTinDigit = strTIN;
            }

            return true;
        }

        /// <summary>
        /// Validate party region for "As Per Party Master" mode (single-party RegExpense).
        /// Called when switching to party master mode to update _locType from party master.
        /// Returns false if validation fails or user cancels (caller should revert selection).
        /// </summary>
        public bool ValidatePartyRegion()
        {
            try
            {
                // Get party code from vchGstSumData or lookup by name
                long nAccCode = _vchGstSumData?.PartyCode ?? 0;
                // The party code comes from the DTO, or else from a lookup of the DTO's party
                // name. With no party or no state there is nothing to check, and the method
                // returns true.
                if (nAccCode <= 0)
                {
                    if (!string.IsNullOrWhiteSpace(_vchGstSumData?.PartyName))
                    {
                        nAccCode = MasterHelper.MasterName2CodeIfExist(_vchGstSumData.PartyName, MasterConstants.ACC_MAST);
                    }
                }

                if (nAccCode <= 0) return true;

                long nState;
                MasterHelper.getStateTinDigitfromPartyCode(nAccCode, out nState);
                
                if (nState <= 0) return true;

                int nTempLocType = MasterHelper.GetStateLocType(nState);

                // Mismatch warnings similar to GSTINValidateEntry
                if (_originalIGSTAmt != 0 && nTempLocType == 0)
                {
                    if (!PopupService.Instance.AskYesNo(
                        "Party selected belongs to 'Local' region, whereas transaction seems to be 'Inter-State'. Do you want to continue?",
                        "Invalid Party!"))
                        return false;
                    // _locType changes only when a mismatch is accepted. A matching party leaves
                    // it as loaded, and neither _oldLocType nor the region displays are touched.
                    _locType = 1;
                    OnPropertyChanged(nameof(IsLocalType));
                }
                else if ((_originalCGSTAmt != 0 || _originalSGSTAmt != 0) &&
                         nTempLocType == 1)
                {
                    if (!PopupService.Instance.AskYesNo(
                        "Party selected belongs to 'Inter-State' region, whereas transaction seems to be 'Local'. Do you want to continue?",
                        "Invalid Party!"))
                        return false;
                    _locType = 0;
                    OnPropertyChanged(nameof(IsLocalType));
                }

                return true;
            }
            catch (Exception)
            {
                // Lookup failures accept the switch instead of blocking it.
                return true;
            }
        }

        /// <summary>Calculate original tax amounts from voucher's ItemGstDet or direct properties</summary>
        private void CalculateOriginalTaxAmounts()
        {
            // Rows with a second tax amount count as CGST plus SGST. A single tax amount counts as
            // IGST when _locType is 1 and as CGST otherwise. Example under Inter-State: rows with
            // (90, 90) and (50, 0) give CGST 90, SGST 90 and IGST 50. This relies on setData
            // assigning _locType before the call.
            _originalIGSTAmt = 0;
            _originalCGSTAmt = 0;
            _originalSGSTAmt = 0;

            if (_vchGstSumData?.ItemGstDet != null && _vchGstSumData.ItemGstDet.Count > 0)
            {
                foreach (var item in _vchGstSumData.ItemGstDet)
                {
                    if (item.TaxAmt1 != 0)
                    {
                        _originalCGSTAmt += item.TaxAmt;
                        _originalSGSTAmt += item.TaxAmt1;
                    }
                    else if (item.TaxAmt != 0)
                    {
                        if (_locType == 1)
                            _originalIGSTAmt += item.TaxAmt;
                        else
                            _originalCGSTAmt += item.TaxAmt;
                    }
                }
            }
            else
            {
                // Without item detail, the voucher amounts from SetVoucherAmounts are used, so
                // those must be set before setData for the region warnings to work.
                _originalIGSTAmt = _voucherIGSTAmt;
                _originalCGSTAmt = _voucherCGSTAmt;
                _originalSGSTAmt = _voucherSGSTAmt;
            }
        }

        /// <summary>Validate HSN codes and create new error log</summary>
        private async Task<bool> ValidateHSNCodesAndCreateErrorsLogAsync()
        {
            try
            {
                // Collects distinct HSN codes, compared exactly as typed, from rows with any
                // amount including cess. These are passed to GSTFunc.ValidateHSNCodes, which fills
                // hsnDetCol.
                var collHSN = new List<string>();
                foreach (var item in AdjustmentItems)
                {
                    if ((item.DiffAmt != 0 || item.CGSTAmt != 0 || item.SGSTAmt != 0 || item.SchgAmt != 0) &&
                        !string.IsNullOrWhiteSpace(item.HSNSAC) &&
                        !collHSN.Contains(item.HSNSAC))
                    {
                        collHSN.Add(item.HSNSAC);
                    }
                }

                // Without codes, no validation call is made.
                if (collHSN.Count == 0) return true;

                // Call the async HSN validation pipeline
                var gstFunc = new Controller.Helpers.GSTFunc();
                var hsnDetCol = new Dictionary<string, GeneralDTO>();
                await gstFunc.ValidateHSNCodes(collHSN, 0, hsnDetCol, false, false);

                // Collect HSN codes that came back without details
                var invalidHsnCodes = new List<string>();
                foreach (var kvp in hsnDetCol)
                {
                    var hsnDet = kvp.Value;
                    // Codes whose returned details have I1, I2 and I3 all zero are gathered as
                    // invalid.
                    if (hsnDet.I1 == 0 && hsnDet.I2 == 0 && hsnDet.I3 == 0)
                        invalidHsnCodes.Add(kvp.Key);
                }

                return true;
            }
            catch (Exception)
            {
                // HSN validation errors are non-critical
                return true;
            }
        }

        /// <summary>Set UdtInput for voucher-context HSN errors log</summary>
        public void SetUdtInput(GeneralDTO udtInput)
        {
            // Must be called before setData for the single-row overrides, cess clearing and party
            // pre-selection there to take effect. Before save, it also supplies the voucher cess
            // figures compared in ValidateAmountMismatch.
            _udtInput = udtInput;
        }

        /// <summary>
        /// Fetch DCNoteSection from existing voucher when re-opening with saved data
        /// </summary>
        public int FetchDCNoteSectionFromVoucher(string orgVchNo, DateTime orgVchDate)
        {
            // Returns 0 whenever the section can't be determined: no repository, a setup without
            // GST India, record types outside 51 to 54, a blank number, or an exception from the
            // repository.
            if (_invoiceRepository == null || !CompSettings.ApplicableGSTIndia)
                return 0;

            int nVchType = 0;
            if (_recType == 52 || _recType == 51) nVchType = VoucherConstants.SALE;
            else if (_recType == 54 || _recType == 53) nVchType = VoucherConstants.PURCHASE;

            if (nVchType == 0 || CommonFnc.BlankStr(orgVchNo))
                return 0;

            try
            {
                return _invoiceRepository.getDrCrNoteSectionFromVoucher(orgVchNo, orgVchDate, nVchType);
            }
            catch { return 0; }
        }


        /// <summary>
        /// Set voucher amounts for amount mismatch validation.
        /// </summary>
        public void SetVoucherAmounts(double partyAmt, double igstAmt = 0, double cgstAmt = 0, double sgstAmt = 0)
        {
            // Leaving all four values at zero turns off ValidateAmountMismatch. When the voucher
            // has no item detail, the tax values also become the original amounts, so this belongs
            // before setData.
            _voucherPartyAmt = partyAmt;
            _voucherIGSTAmt = igstAmt;
            _voucherCGSTAmt = cgstAmt;
            _voucherSGSTAmt = sgstAmt;
        }

        #region Field-Level Validation (called from code-behind)

        /// <summary>Lookup party details from account master and populate Party Information fields (type, state, GSTIN, address).</summary>
        public bool LookupBillingDetailsFromPartyName(string partyName)
        {
            if (string.IsNullOrWhiteSpace(partyName))
                return false;

            // The name "Cash", in any letter case, is not looked up and returns false without
            // changing fields.
            if (string.Compare(partyName.Trim(), "Cash", StringComparison.OrdinalIgnoreCase) == 0)
                return false;

            try
            {
                var accountService = new AccountService();
                var account = accountService.getAccountByName(partyName.Trim());
                // An unknown account returns false before any field changes. After that, type,
                // state and GSTIN change only when the account has a value; the GSTIN is stored
                // upper-cased.
                if (account == null)
                    return false;

                // Update party name
                PartyName = partyName.Trim();

                // Update TypeOfDealer
                if (account.TypeOfDealer > 0)
                    TypeOfDealer = MasterHelper.getDealerStr4GST(account.TypeOfDealer);

                // Update State
                if (account.Address != null && !string.IsNullOrEmpty(account.Address.StateName))
                    State = account.Address.StateName;

                // Update GSTIN
                if (account.Address != null && !string.IsNullOrEmpty(account.Address.GSTNo))
                    GSTIN = account.Address.GSTNo.ToUpper();

                // Update Address fields only for EInvoice & RecType allowed
                if (CompSettings.EInvoiceReq && (_recType == 51 || _recType == 52))
                {
                    if (account.Address != null)
                    {
                        // Consolidate Address1 through Address4 into a single Address string.
                        string[] addrLines = new[]
                        {
                            account.Address.Address1, account.Address.Address2,
                            account.Address.Address3, account.Address.Address4
                        };
                        Address = string.Join(", ", addrLines
                            .Where(s => !string.IsNullOrWhiteSpace(s)));
                        Place = account.Address.Place ?? "";
                    }
                }
                else
                {
                    // Outside e-invoice record types 51 and 52, address, place and PIN are blanked
                    // even when the account has them.
                    Address = "";
                    Place = "";
                    PinCode = "";
                }

                // Validate and update region/location type (Local vs Inter-State)
                GetLocType4Composition();

                return true;
            }
            catch
            {
                // Any failure returns false, though fields assigned before the failure keep their
                // new values.
                return false;
            }
        }

        /// <summary>Validate State field and update _locType.</summary>
        public void GetLocType4Composition()
        {
            // Runs only when the company dealer type is not 0. A blank or unknown state leaves the
            // region unchanged.
            if(CompSettings.TypeOfDealer == 0)
                return;

            if (CommonFnc.BlankStr(State))
                return;

            try
            {
                long stateCode = MasterHelper.MasterName2CodeIfExist(State, MasterConstants.STATE_MAST);
                if (stateCode <= 0) return;

                int nTempLocType = MasterHelper.GetStateLocType(stateCode);

                // _locType follows the state on every call, while the notice and the grid reset
                // happen only when the region differs from _oldStateLocType.
                _locType = (byte)nTempLocType;

                // The grid is cleared when the party's region differs from the last state checked.
                // This means typed rows are lost whenever the state changes region.
                if (_oldStateLocType != nTempLocType)
                {
                    ResetGridItems();
                    OnPropertyChanged(nameof(IsLocalType));
                }
                _oldStateLocType = (byte)nTempLocType;
            }
            catch { }
        }

        /// <summary>Validate State field with amount mismatch check at Leave. Returns false to cancel.</summary>
        public bool StateValidateEntry()
        {
            // GetLocType4Composition acts only when the company dealer type is not 0, and the
            // block below only when it is 0. So, per call, at most one of them changes the region.
            GetLocType4Composition();

            // An unknown state skips everything below and still returns true, leaving the displays
            // and region as they were.
            long stateCode = MasterHelper.MasterName2CodeIfExist(State, MasterConstants.STATE_MAST);
            if (stateCode > 0 && CompSettings.TypeOfDealer == 0)
            {
                int nTempLocType = MasterHelper.GetStateLocType(stateCode);

                if (_originalIGSTAmt != 0 && nTempLocType == 0)
                {
                    if (!PopupService.Instance.AskYesNo(
                        "Party selected belongs to 'Local' region, whereas transaction seems to be 'Inter-State'. Do you want to continue?",
                        "Invalid Party!"))
                        return false;
                    // Accepting a mismatch forces the region to match the voucher's taxes, as in
                    // ValidatePartyPicker.
                    nTempLocType = 1;
                }
                else if ((_originalCGSTAmt != 0 || _originalSGSTAmt != 0) &&
                         nTempLocType == 1)
                {
                    if (!PopupService.Instance.AskYesNo(
                        "Party selected belongs to 'Inter-State' region, whereas transaction seems to be 'Local'. Do you want to continue?",
                        "Invalid Party!"))
                        return false;
                    nTempLocType = 0;
                }

                string region = nTempLocType == 0 ? "Local" : "Inter-State";
                string strTIN = MasterHelper.stateCode2TinDigit(stateCode);
                RegionDisplay = region;
                PlaceOfSupplyDisplay = !string.IsNullOrEmpty(State)
                    ? $"{State} ({strTIN})"
                    : "";

                // A region flip notifies IsLocalType and then clears every grid row through
                // ResetGridItems, so typed rows are lost.
                if (_oldLocType != nTempLocType)
                {
                    _locType = (byte)nTempLocType;
                    OnPropertyChanged(nameof(IsLocalType));
                    ResetGridItems();
                }
                _oldLocType = (byte)nTempLocType;
                _locType = (byte)nTempLocType;
            }

            return true;
        }

        /// <summary>Validate PartyName field at Leave. Returns false to keep focus.</summary>
        public bool PartyNameValidateEntry()
        {
            // A blank name warns and returns false, so the caller keeps focus in the field.
            if (CommonFnc.BlankStr(PartyName))
            {
                PopupService.Instance.ShowWarning("Invalid Entry!", "Party Name can not be Blank.");
                return false;
            }

            if (_recType != 63) // RegExpense: hide billing, skip party summary
            {
                // Update PartyNameDisplay (Section 1 summary bar)
                string displayText = "Party Name : " + PartyName;
                // Example: party P with GSTIN G shows "Party Name : P (G)"; without a GSTIN it
                // shows only "Party Name : P".
                if (!CommonFnc.BlankStr(GSTIN))
                    displayText += " (" + GSTIN + ")";
                PartyNameDisplay = displayText;

                // Update place of supply display (summary bar)
                long stateCode = MasterHelper.MasterName2CodeIfExist(State, MasterConstants.STATE_MAST);
                // The region label follows the current _locType, not a fresh lookup. An unknown
                // state shows empty parentheses, e.g. "S ()".
                string region = IsLocalType ? "Local" : "Inter-State";
                string strTIN = stateCode > 0 ? MasterHelper.stateCode2TinDigit(stateCode) : "";
                RegionDisplay = region;
                PlaceOfSupplyDisplay = !string.IsNullOrEmpty(State)
                    ? $"{State} ({strTIN})"
                    : "";
            }

            return true;
        }

        /// <summary>Validate GSTIN field at Leave. Returns false to keep focus.</summary>
        public bool GSTINValidateEntry()
        {
            // A blank GSTIN is accepted without any checks or label refresh.
            if (CommonFnc.BlankStr(GSTIN))
                return true;

            int dealerType = CommonFnc.GetDealerType(TypeOfDealer);
            if (dealerType != 0)
            {
                long stateCode = MasterHelper.MasterName2CodeIfExist(State, MasterConstants.STATE_MAST);
                // A failed validation prompts only when error text comes back. A failure with
                // empty text is accepted without a prompt, and the label and display are
                // refreshed.
                if (!MasterHelper.GSTINValidation(GSTIN, stateCode, out string errorMsg, false, dealerType))
                {
                    if (!string.IsNullOrEmpty(errorMsg))
                    {
                        if (!PopupService.Instance.AskYesNo(errorMsg, "Warning !"))
                            return false;
                    }
                }
            }

            UpdateGSTLabelInfo();

            // Update PartyNameDisplay with GSTIN after validation
            string displayText = "Party Name : " + PartyName;
            if (!CommonFnc.BlankStr(GSTIN))
                displayText += " (" + GSTIN + ")";
            PartyNameDisplay = displayText;

            return true;
        }

        private void ResetGridItems()
        {
            // Clears row content but keeps the row count, then recomputes totals so the bound
            // totals drop to zero.
            foreach (var item in AdjustmentItems)
            {
                ClearAdjustmentItem(item);
            }
            CalculateTotals();
        }

        private bool ValidateAmountMismatch()
        {
            // Skip validation if no voucher amounts provided (code-behind handles this via SetVoucherAmounts)
            if (_voucherPartyAmt == 0 && _voucherIGSTAmt == 0 && _voucherCGSTAmt == 0 && _voucherSGSTAmt == 0)
                return true;

            // Totals are recomputed first, so edits since the last CalculateTotals are included.
            // The differential comparison runs only for company dealer type 0, and its message
            // shows the voucher amount as an absolute value.
            CalculateTotals();

            // 1. Differential Amount vs Party Amount (normalize sign)
            if (!CommonFnc.equalNums(TotalDiffAmt, _voucherPartyAmt, -1) && CompSettings.TypeOfDealer == 0)
            {
                // Type 63 labels the amounts as Taxable and Revenue; every other type uses
                // Differential and Sale/Purchase.
                string prefix = _recType == 63 ? "Taxable" : "Differential";
                string acctType = _recType == 63 ? "Revenue" : "Sale/Purchase";
                string msg = $"{prefix} Adjustment Amount Rs." +
                    CommonFnc.FormatNum(TotalDiffAmt, 20, CompSettings.CurDecimal, true) +
                    $" is not equal to Amount of {acctType} Account(s) Rs." +
                    CommonFnc.FormatNum(System.Math.Abs(_voucherPartyAmt), 20, CompSettings.CurDecimal, true) + ".";

                if (!PopupService.Instance.AskYesNo(msg, "Amount Mismatch!"))
                    return false;
            }

            // 2. GST% Validation (all tax types)
            if (_totalGstPercent == 0 && _voucherIGSTAmt != 0)
            {
                // These three checks fire only when no counted row had a parsable GST percent.
                // Example: all GST% cells blank with a voucher IGST of 180 asks here first.
                string msg = $"IGST Amount in Voucher is " +
                    CommonFnc.FormatNum(_voucherIGSTAmt, 16, CompSettings.CurDecimal, true) +
                    " but IGST% in 'Adjustment of Debit/Credit Note' is " +
                    CommonFnc.FormatNum(_totalGstPercent, 7, CompSettings.TaxRateDecimal, true) +
                    ". Do you want to continue ?";
                if (!PopupService.Instance.AskYesNo(msg, "Invalid IGST% !"))
                    return false;
            }

            if (_totalGstPercent == 0 && _voucherCGSTAmt != 0)
            {
                string msg = $"CGST Amount in Voucher is " +
                    CommonFnc.FormatNum(System.Math.Abs(_voucherCGSTAmt), 16, CompSettings.CurDecimal, true) +
                    " but GST% in 'Adjustment of Debit/Credit Note' is " +
                    CommonFnc.FormatNum(_totalGstPercent, 7, CompSettings.TaxRateDecimal, true) +
                    ". Do you want to continue ?";
                if (!PopupService.Instance.AskYesNo(msg, "Invalid GST% !"))
                    return false;
            }

            if (_totalGstPercent == 0 && _voucherSGSTAmt != 0)
            {
                string msg = $"SGST Amount in Voucher is " +
                    CommonFnc.FormatNum(System.Math.Abs(_voucherSGSTAmt), 16, CompSettings.CurDecimal, true) +
                    " but GST% in 'Adjustment of Debit/Credit Note' is " +
                    CommonFnc.FormatNum(_totalGstPercent, 7, CompSettings.TaxRateDecimal, true) +
                    ". Do you want to continue ?";
                if (!PopupService.Instance.AskYesNo(msg, "Invalid GST% !"))
                    return false;
            }

            // 3. Tax amounts vs voucher (GST only)
            if (CompSettings.TypeOfDealer == 0)
            {
                // TotalIGSTAmt is zero in Local mode and the CGST/SGST totals are zero in
                // Inter-State mode. A voucher carrying the other kind of tax therefore mismatches
                // here, and each mismatch can be accepted separately.
                if (!CommonFnc.equalNums(TotalIGSTAmt, _voucherIGSTAmt, -1))
                {
                    // Normalize mixed-signs taking absolute value of voucher IGST amount
                    string msg = $"IGST Adjustment Amount Rs." +
                        CommonFnc.FormatNum(TotalIGSTAmt, 20, CompSettings.CurDecimal, true) +
                        $" is not equal to Amount of IGST Account(s) Rs." +
                        CommonFnc.FormatNum(System.Math.Abs(_voucherIGSTAmt), 20, CompSettings.CurDecimal, true) + ".";
                    if (!PopupService.Instance.AskYesNo(msg, "Amount Mismatch!"))
                        return false;
                }

                if (!CommonFnc.equalNums(TotalCGSTAmt, _voucherCGSTAmt, -1))
                {
                    string msg = $"CGST Adjustment Amount Rs." +
                        CommonFnc.FormatNum(TotalCGSTAmt, 20, CompSettings.CurDecimal, true) +
                        $" is not equal to Amount of CGST Account(s) Rs." +
                        CommonFnc.FormatNum(System.Math.Abs(_voucherCGSTAmt), 20, CompSettings.CurDecimal, true) + ".";
                    if (!PopupService.Instance.AskYesNo(msg, "Amount Mismatch!"))
                        return false;
                }

                if (!CommonFnc.equalNums(TotalSGSTAmt, _voucherSGSTAmt, -1))
                {
                    string msg = $"SGST Adjustment Amount Rs." +
                        CommonFnc.FormatNum(TotalSGSTAmt, 20, CompSettings.CurDecimal, true) +
                        $" is not equal to Amount of SGST Account(s) Rs." +
                        CommonFnc.FormatNum(System.Math.Abs(_voucherSGSTAmt), 20, CompSettings.CurDecimal, true) + ".";
                    if (!PopupService.Instance.AskYesNo(msg, "Amount Mismatch!"))
                        return false;
                }

                // 4. Cess amount validation
                double voucherCess = _udtInput?.D5 ?? 0;
                // The cess comparison runs only with STSurcharge on and reads the voucher figure
                // from _udtInput.D5, which counts as 0 when SetUdtInput was never called.
                if (CompSettings.STSurcharge && !CommonFnc.equalNums(TotalCessAmt, voucherCess, -1))
                {
                    string cessLabel = CompSettings.SurchargeCaption ?? "Cess";
                    string msg = $"{cessLabel} Adjustment Amount Rs." +
                        CommonFnc.FormatNum(TotalCessAmt, 20, CompSettings.CurDecimal, true) +
                        $" is not equal to Amount of {cessLabel} Account(s) Rs." +
                        CommonFnc.FormatNum(System.Math.Abs(voucherCess), 20, CompSettings.CurDecimal, true) + ".";
                    if (!PopupService.Instance.AskYesNo(msg, "Amount Mismatch!"))
                        return false;
                }

                // 5. Add Cess amount validation
                double voucherAddCess = _udtInput?.D12 ?? 0;
                // Add cess follows the same pattern, gated by SurchargeEnableAddCess and compared
                // with _udtInput.D12.
                if (CompSettings.SurchargeEnableAddCess && !CommonFnc.equalNums(TotalAddCessAmt, voucherAddCess, -1))
                {
                    string addCessLabel = CompSettings.SurchargeAddCessCaption ?? "Add Cess";
                    string msg = $"{addCessLabel} Adjustment Amount Rs." +
                        CommonFnc.FormatNum(TotalAddCessAmt, 20, CompSettings.CurDecimal, true) +
                        $" is not equal to Amount of {addCessLabel} Account(s) Rs." +
                        CommonFnc.FormatNum(System.Math.Abs(voucherAddCess), 20, CompSettings.CurDecimal, true) + ".";
                    if (!PopupService.Instance.AskYesNo(msg, "Amount Mismatch!"))
                        return false;
                }
            }

            return true;
        }

        #endregion
    }
}
