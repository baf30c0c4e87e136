/*
 * Backs a dialog that sets up automatic round-off for a voucher configuration: a mode (automatic,
 * always upper, always lower), the bill sundries used for rounding, a nearest-to value, and
 * whether to ask before adding. SetData loads a VchConfigDTO into bound string and flag
 * properties, turning stored bill sundry codes into names through the master service. GetData
 * writes the edited values back into that same DTO instance, turning names back into codes.
 * Changing RoundOffMode decides which bill sundry fields are enabled. OkCommand runs validate,
 * which checks the chosen bill sundries against their master records and checks the nearest-to
 * value, and raises OnSaveCompleted only when every check passes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Controller.DTOs;
using Controller;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Presentation.Commands;
using Presentation.Services;

namespace Presentation.ViewModels
{
    public class FrmConfigAutoRoundOffViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        private readonly IMasterServiceRepository _masterService;
        private readonly BSMastService _bsMastService;
        /// <summary>
        /// Set only by SetData. GetData edits and returns this same instance, and returns null
        /// while it is unset.
        /// </summary>
        private VchConfigDTO _vchConfigDTO;
        private long _vsCode;

        /// <summary>
        /// Stored values of VchConfigDTO.RoundOffLimit. SetData treats any value other than 1 or 2
        /// as automatic.
        /// </summary>
        private const int UPPER_LIMIT = 1;
        private const int LOWER_LIMIT = 2;
        private const int AUTO_LIMIT = 3;

        /// <summary>
        /// Passed as the class argument every time a bill sundry name is turned into a master code.
        /// </summary>
        private const int BILL_SUNDRY_CLASS = 9;
        /// <summary>
        /// The BSNatureInt value that the validation messages call 'Rounded Off'; each chosen bill
        /// sundry must have it.
        /// </summary>
        private const int BS_NATURE_ROUNDED_OFF = 93;

        private string _currencySymbol = "₹";
        private ObservableCollection<string> _roundOffModeList;
        private string _roundOffMode;
        /// <summary>
        /// In the two single-direction modes this field holds the only bill sundry, whichever way
        /// it rounds; BillSundryLower is used only in Automatic mode.
        /// </summary>
        private string _billSundryUpper;
        private string _billSundryLower;
        private string _roundingOffNearest;
        /// <summary>
        /// Holds "Y" or "N"; GetData maps only an exact "Y" to true.
        /// </summary>
        private string _askBeforeAdding = "Y";
        private bool _isBillSundryUpperEnabled;
        private bool _isBillSundryLowerEnabled;

        public event PropertyChangedEventHandler PropertyChanged;
        public event Action OnSaveCompleted;

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public ObservableCollection<string> RoundOffModeList
        {
            get => _roundOffModeList;
            set
            {
                _roundOffModeList = value;
                onPropertyChanged(nameof(RoundOffModeList));
            }
        }

        public string RoundOffMode
        {
            get => _roundOffMode;
            set
            {
                _roundOffMode = value;
                onPropertyChanged(nameof(RoundOffMode));
                // Keeps field enablement in step with the mode, so the lower field is disabled as
                // soon as a single-direction mode is picked.
                updateBillSundryVisibility();
            }
        }

        public string BillSundryUpper
        {
            get => _billSundryUpper;
            set
            {
                _billSundryUpper = value;
                onPropertyChanged(nameof(BillSundryUpper));
            }
        }

        public string BillSundryLower
        {
            get => _billSundryLower;
            set
            {
                _billSundryLower = value;
                onPropertyChanged(nameof(BillSundryLower));
            }
        }

        public string RoundingOffNearest
        {
            get => _roundingOffNearest;
            set
            {
                _roundingOffNearest = value;
                onPropertyChanged(nameof(RoundingOffNearest));
            }
        }

        public string AskBeforeAdding
        {
            get => _askBeforeAdding;
            set
            {
                _askBeforeAdding = value;
                onPropertyChanged(nameof(AskBeforeAdding));
            }
        }

        public string CurrencySymbol
        {
            get => _currencySymbol;
            set
            {
                _currencySymbol = value;
                onPropertyChanged(nameof(CurrencySymbol));
            }
        }

        public bool IsBillSundryUpperEnabled
        {
            get => _isBillSundryUpperEnabled;
            set
            {
                _isBillSundryUpperEnabled = value;
                onPropertyChanged(nameof(IsBillSundryUpperEnabled));
            }
        }

        public bool IsBillSundryLowerEnabled
        {
            get => _isBillSundryLowerEnabled;
            set
            {
                _isBillSundryLowerEnabled = value;
                onPropertyChanged(nameof(IsBillSundryLowerEnabled));
            }
        }

        public ICommand OkCommand { get; }

        // Constructor
        public FrmConfigAutoRoundOffViewModel()
        {
            _masterService = ServiceRegistry.Resolve<IMasterServiceRepository>();
            _bsMastService = new BSMastService();
            // The list is filled before the defaults are set, so the default mode is one of its
            // entries. Setting RoundOffMode in initializeDefaults also runs
            // updateBillSundryVisibility.
            initializeRoundOffModeList();
            initializeDefaults();
            OkCommand = new RelayCommand(ok, canOk);
        }

        private void initializeRoundOffModeList()
        {
            RoundOffModeList = new ObservableCollection<string>
            {
                "Automatic",
                "Always Upper",
                "Always Lower"
            };
        }

        private void initializeDefaults()
        {
            RoundOffMode = "Automatic";
            RoundingOffNearest = "1";
            AskBeforeAdding = "Y";
            // Both fields start enabled, which is what updateBillSundryVisibility gives for
            // Automatic.
            IsBillSundryUpperEnabled = true;
            IsBillSundryLowerEnabled = true;
        }

        /// <summary>
        /// Loads a stored configuration into the bound properties. A null dto is ignored, leaving
        /// the defaults and no DTO, so GetData then returns null.
        /// </summary>
        public void SetData(VchConfigDTO dto, long vsCode, string currencySymbol)
        {
            if (dto == null)
                return;

            _vchConfigDTO = dto;
            _vsCode = vsCode;
            // A null symbol falls back to the same rupee sign the field starts with.
            CurrencySymbol = currencySymbol ?? "₹";

            switch (dto.RoundOffLimit)
            {
                case UPPER_LIMIT:
                    RoundOffMode = "Always Upper";
                    if (dto.RoundOffBsCodeUpper != 0)
                        BillSundryUpper = _masterService.getMasterName(dto.RoundOffBsCodeUpper);
                    break;
                case LOWER_LIMIT:
                    RoundOffMode = "Always Lower";
                    if (dto.RoundOffBsCodeLower != 0)
                        BillSundryUpper = _masterService.getMasterName(dto.RoundOffBsCodeLower);
                    break;
                // Any limit other than 1 or 2 shows as Automatic. A 0 is also written back to the
                // caller's dto as 3.
                default:
                    RoundOffMode = "Automatic";
                    if (dto.RoundOffBsCodeUpper != 0)
                        BillSundryUpper = _masterService.getMasterName(dto.RoundOffBsCodeUpper);
                    if (dto.RoundOffBsCodeLower != 0)
                        BillSundryLower = _masterService.getMasterName(dto.RoundOffBsCodeLower);
                    if (dto.RoundOffLimit == 0)
                        dto.RoundOffLimit = AUTO_LIMIT;
                    break;
            }

            AskBeforeAdding = dto.AskForRoundOff ? "Y" : "N";
            // A stored nearest value of 0 shows as "1"; for example 0 gives "1" and 5 gives "5".
            RoundingOffNearest = dto.RoundOffNearestVal == 0 ? "1" : dto.RoundOffNearestVal.ToString();
        }

        /// <summary>
        /// Blank bill sundry names become code 0. Both names are resolved here, but in the
        /// single-direction branches only the upper field's code is kept.
        /// </summary>
        public VchConfigDTO GetData()
        {
            if (_vchConfigDTO == null)
                return null;

            long upperBsCode = 0;
            long lowerBsCode = 0;

            if (!string.IsNullOrWhiteSpace(BillSundryUpper))
                upperBsCode = _masterService.getMasterCode(BillSundryUpper, BILL_SUNDRY_CLASS);
            if (!string.IsNullOrWhiteSpace(BillSundryLower))
                lowerBsCode = _masterService.getMasterCode(BillSundryLower, BILL_SUNDRY_CLASS);

            // Example: Always Lower with BillSundryUpper resolving to 57 gives RoundOffLimit 2,
            // RoundOffBsCodeLower 57 and RoundOffBsCodeUpper 0.
            if (RoundOffMode == "Always Upper")
            {
                _vchConfigDTO.RoundOffLimit = UPPER_LIMIT;
                _vchConfigDTO.RoundOffBsCodeUpper = upperBsCode;
                _vchConfigDTO.RoundOffBsCodeLower = 0;
            }
            else if (RoundOffMode == "Always Lower")
            {
                _vchConfigDTO.RoundOffLimit = LOWER_LIMIT;
                _vchConfigDTO.RoundOffBsCodeLower = upperBsCode;
                _vchConfigDTO.RoundOffBsCodeUpper = 0;
            }
            else
            {
                _vchConfigDTO.RoundOffLimit = AUTO_LIMIT;
                _vchConfigDTO.RoundOffBsCodeUpper = upperBsCode;
                _vchConfigDTO.RoundOffBsCodeLower = lowerBsCode;
            }

            _vchConfigDTO.AskForRoundOff = AskBeforeAdding == "Y";

            // If the text does not parse, the DTO keeps its earlier nearest value.
            if (int.TryParse(RoundingOffNearest, out int nearestVal))
                _vchConfigDTO.RoundOffNearestVal = nearestVal;

            return _vchConfigDTO;
        }

        private void updateBillSundryVisibility()
        {
            // The upper field stays enabled in every mode because it is the only selector in the
            // single-direction modes.
            IsBillSundryUpperEnabled = true;
            IsBillSundryLowerEnabled = RoundOffMode == "Automatic";
        }

        /// <summary>
        /// Checks run in a fixed order, and the first failure shows a popup and returns false, so
        /// the user sees one message at a time. Only enabled fields are resolved, so a leftover
        /// lower name is ignored in a single-direction mode.
        /// </summary>
        private bool validate()
        {
            long upperBsCode = 0;
            long lowerBsCode = 0;

            if (IsBillSundryUpperEnabled && !string.IsNullOrWhiteSpace(BillSundryUpper))
                upperBsCode = _masterService.getMasterCode(BillSundryUpper, BILL_SUNDRY_CLASS);
            if (IsBillSundryLowerEnabled && !string.IsNullOrWhiteSpace(BillSundryLower))
                lowerBsCode = _masterService.getMasterCode(BillSundryLower, BILL_SUNDRY_CLASS);

            if (upperBsCode != 0)
            {
                // The code is turned back into a name through CommonFnc before the bill sundry
                // master record is fetched; if no record comes back, the selection is reported as
                // invalid.
                var upperBsMast = _bsMastService.getBsMastByName(CommonFnc.masterCode2Name((int)upperBsCode));
                if (upperBsMast == null)
                {
                    PopupService.Instance.FieldInvalidMsg("Invalid Bill Sundry selected.", "Invalid Bill Sundry");
                    return false;
                }

                if (upperBsMast.BSNatureInt != BS_NATURE_ROUNDED_OFF)
                {
                    string fieldName = RoundOffMode == "Always Upper" ? "Upper Bill Sundry" : "Bill Sundry";
                    PopupService.Instance.FieldInvalidMsg(
                        $"The nature of Bill Sundry '{upperBsMast.Name}' is not set to 'Rounded Off'. Please select another Bill Sundry to continue.",
                        fieldName);
                    return false;
                }

                // Per the messages, Type 1 is additive and Type 0 is subtractive. Always Upper
                // needs an additive sundry and Always Lower needs a subtractive one.
                if (RoundOffMode == "Always Upper")
                {
                    if (upperBsMast.Type != 1)
                    {
                        PopupService.Instance.FieldInvalidMsg("Nature of Bill Sundry is Not Additive", "Upper Bill Sundry");
                        return false;
                    }
                }
                else if (RoundOffMode == "Always Lower")
                {
                    if (upperBsMast.Type != 0)
                    {
                        PopupService.Instance.FieldInvalidMsg("Nature of Bill Sundry is Not Subtractive", "Lower Bill Sundry");
                        return false;
                    }
                }
                else if (lowerBsCode != 0)
                {
                    // Automatic mode needs both sundries, each with the Rounded Off nature, an
                    // additive one for upper and a subtractive one for lower.
                    var lowerBsMast = _bsMastService.getBsMastByName(CommonFnc.masterCode2Name((int)lowerBsCode));
                    if (lowerBsMast == null)
                    {
                        PopupService.Instance.FieldInvalidMsg("Invalid Bill Sundry (Lower) selected.", "Invalid Bill Sundry");
                        return false;
                    }

                    if (lowerBsMast.BSNatureInt != BS_NATURE_ROUNDED_OFF)
                    {
                        PopupService.Instance.FieldInvalidMsg(
                            $"The nature of Bill Sundry '{lowerBsMast.Name}' is not set to 'Rounded Off'. Please select another Bill Sundry to continue.",
                            "Lower Bill Sundry");
                        return false;
                    }

                    // Example: upper Type 1 with lower Type 1 fails here as both additive. Upper 0
                    // with lower 1 passes this check but fails the next one on the upper field.
                    if (upperBsMast.Type == lowerBsMast.Type)
                    {
                        if (upperBsMast.Type == 1)
                            PopupService.Instance.FieldInvalidMsg("Nature of both Bill Sundry can not be additive", "Round off Bill Sundry");
                        else
                            PopupService.Instance.FieldInvalidMsg("Nature of both Bill Sundry can not be subtractive", "Round off Bill Sundry");
                        return false;
                    }

                    if (upperBsMast.Type == 0)
                    {
                        PopupService.Instance.FieldInvalidMsg("Nature of Upper Bill Sundry can not be subtractive", "Upper Bill Sundry");
                        return false;
                    }

                    if (lowerBsMast.Type == 1)
                    {
                        PopupService.Instance.FieldInvalidMsg("Nature of Lower Bill Sundry can not be additive", "Lower Bill Sundry");
                        return false;
                    }
                }
                else
                {
                    // Reached in Automatic mode when the upper sundry is set but the lower one is
                    // blank or resolved to code 0.
                    PopupService.Instance.FieldInvalidMsg("Bill Sundry(Lower) can not be Blank", "Invalid Bill Sundry (Lower)");
                    return false;
                }
            }
            else
            {
                // An upper name that is blank or resolves to code 0 ends validation here, with a
                // message worded for the current mode.
                if (RoundOffMode == "Automatic")
                    PopupService.Instance.FieldInvalidMsg("Bill Sundry(Upper) can not be blank", "Invalid Bill Sundry (Upper)");
                else
                    PopupService.Instance.FieldInvalidMsg("Rounding off Bill Sundry can not be blank", "Invalid Bill Sundry");

                return false;
            }

            if (string.IsNullOrWhiteSpace(RoundingOffNearest))
            {
                PopupService.Instance.FieldInvalidMsg("Rounding off nearest to is required.", "Validation Error");
                return false;
            }

            if (!int.TryParse(RoundingOffNearest, out int nearestVal))
            {
                PopupService.Instance.FieldInvalidMsg("Rounding off nearest to must be a valid number.", "Validation Error");
                return false;
            }

            // Zero is rejected, and the field is reset to "1" so the user starts again from a
            // usable value.
            if (nearestVal == 0)
            {
                PopupService.Instance.FieldInvalidMsg("Round off nearest to value cannot be Zero.", "Invalid Data!");
                RoundingOffNearest = "1";
                return false;
            }

            // Values above 100 are rejected and reset to "1" in the same way.
            if (nearestVal > 100)
            {
                PopupService.Instance.FieldInvalidMsg("Round off nearest to value cannot be greater than 100.", "Invalid Data!");
                RoundingOffNearest = "1";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Always true, so the button stays enabled and every check happens in validate when it is
        /// pressed.
        /// </summary>
        private bool canOk(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Saving is left to the OnSaveCompleted subscribers. An exception thrown by any of them is
        /// caught and shown as an error popup instead of escaping the command.
        /// </summary>
        private void ok(object parameter)
        {
            if (!validate())
                return;

            try
            {
                OnSaveCompleted?.Invoke();
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", $"Failed to save configuration: {ex.Message}", null);
            }
        }

        private void onPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #region IDataErrorInfo

        public string Error => string.Empty;

        /// <summary>
        /// Per-field validation for binding checks only RoundingOffNearest. It applies the same
        /// empty, non-numeric, zero and over-100 rules as validate, but shows no popups and does
        /// not reset the value. Other columns return an empty string, meaning no error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = string.Empty;

                if (columnName == nameof(RoundingOffNearest))
                {
                    if (string.IsNullOrWhiteSpace(RoundingOffNearest))
                    {
                        result = "Rounding off nearest to is required.";
                    }
                    else if (int.TryParse(RoundingOffNearest, out int val))
                    {
                        if (val == 0)
                            result = "Round off nearest-to value cannot be 0.";
                        else if (val > 100)
                            result = "Round off nearest-to value cannot be greater than 100.";
                    }
                    else
                    {
                        result = "Must be a valid number.";
                    }
                }

                return result;
            }
        }

        #endregion
    }
}
