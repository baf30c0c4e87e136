/*
 * Edits the settlement settings of a voucher configuration. There are five modes (cash, three
 * credit cards and cheque), each with an allow flag, account name, caption, change-account flag
 * and enforce-narration flag, plus defaults for settlement mode, party posting and invoice
 * printing. The expected sequence is: construction, which loads blank defaults; SetData, which
 * copies a VchConfigDTO's SettlementConfig into the bindable properties; user edits; then
 * OkCommand. OkCommand validates the properties and writes them back into the SettlementConfigDTO
 * held in _settlementConfig, raising OnSaveCompleted only when every check passes. Callers then
 * read the result through GetData, which returns that same object.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Windows;
using Controller.Helpers;
using Controller.DTOs;
using Presentation.Commands;
using Presentation.Services;
using Controller.Constants;

namespace Presentation.ViewModels
{
    public class FrmSettlementConfigViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        // Cash
        private bool _cashAllow;
        /// <summary>
        /// Each mode's account name is kept as typed. checkSettlementEntries turns it into an
        /// account code and accepts the mode only when the name resolves.
        /// </summary>
        private string _cashAccName;
        private string _cashCaption;
        private bool _cashCanChangeAcc;
        private bool _cashEnforceNarr;

        // Credit Card 1
        private bool _creditCard1Allow;
        private string _creditCard1AccName;
        private string _creditCard1Caption;
        private bool _creditCard1CanChangeAcc;
        private bool _creditCard1EnforceNarr;

        // Credit Card 2
        private bool _creditCard2Allow;
        private string _creditCard2AccName;
        private string _creditCard2Caption;
        private bool _creditCard2CanChangeAcc;
        private bool _creditCard2EnforceNarr;

        // Credit Card 3
        private bool _creditCard3Allow;
        private string _creditCard3AccName;
        private string _creditCard3Caption;
        private bool _creditCard3CanChangeAcc;
        private bool _creditCard3EnforceNarr;

        // Cheque
        private bool _chequeAllow;
        private string _chequeAccName;
        private string _chequeCaption;
        private bool _chequeCanChangeAcc;
        private bool _chequeEnforceNarr;

        // Bottom Section
        private bool _specifySettlementDetails;
        private bool _enforceFullAdjustment;
        /// <summary>
        /// Holds display text from DefaultSettlementModes, converted to and from the stored mode
        /// value by CommonFnc in SetData and on save.
        /// </summary>
        private string _defaultSettlementMode;
        /// <summary>
        /// Both popup flags are view state only and are not written to the configuration by any
        /// code here.
        /// </summary>
        private bool _isDefaultModePopupOpen;
        private bool _postSettlementWithParty;
        private bool _printInvoiceAfterSaving;
        /// <summary>
        /// Holds text of the form "Format N". checkSettlementEntries reads the number back out of
        /// this text.
        /// </summary>
        private string _printFormat;
        private bool _isPrintFormatPopupOpen;
        
        // Data for view
        private VchConfigDTO _vchConfigDTO;
        /// <summary>
        /// The DTO being edited. When the config passed to SetData already had a SettlementConfig,
        /// it is that same object, so saving also changes what vchConfig holds. GetData returns it
        /// as is.
        /// </summary>
        private SettlementConfigDTO _settlementConfig;
        private int _vchType;
        private long _seriesCode;
        public event PropertyChangedEventHandler PropertyChanged;
        protected void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        // Cash Properties
        public bool CashAllow
        {
            get => _cashAllow;
            set { _cashAllow = value; onPropertyChanged(nameof(CashAllow)); }
        }

        public string CashAccName
        {
            get => _cashAccName;
            set { _cashAccName = value; onPropertyChanged(nameof(CashAccName)); }
        }

        public string CashCaption
        {
            get => _cashCaption;
            set { _cashCaption = value; onPropertyChanged(nameof(CashCaption)); }
        }

        public bool CashCanChangeAcc
        {
            get => _cashCanChangeAcc;
            set { _cashCanChangeAcc = value; onPropertyChanged(nameof(CashCanChangeAcc)); }
        }

        public bool CashEnforceNarr
        {
            get => _cashEnforceNarr;
            set { _cashEnforceNarr = value; onPropertyChanged(nameof(CashEnforceNarr)); }
        }

        // Credit Card 1 Properties
        public bool CreditCard1Allow
        {
            get => _creditCard1Allow;
            set { _creditCard1Allow = value; onPropertyChanged(nameof(CreditCard1Allow)); }
        }

        public string CreditCard1AccName
        {
            get => _creditCard1AccName;
            set { _creditCard1AccName = value; onPropertyChanged(nameof(CreditCard1AccName)); }
        }

        public string CreditCard1Caption
        {
            get => _creditCard1Caption;
            set { _creditCard1Caption = value; onPropertyChanged(nameof(CreditCard1Caption)); }
        }

        public bool CreditCard1CanChangeAcc
        {
            get => _creditCard1CanChangeAcc;
            set { _creditCard1CanChangeAcc = value; onPropertyChanged(nameof(CreditCard1CanChangeAcc)); }
        }

        public bool CreditCard1EnforceNarr
        {
            get => _creditCard1EnforceNarr;
            set { _creditCard1EnforceNarr = value; onPropertyChanged(nameof(CreditCard1EnforceNarr)); }
        }

        // Credit Card 2 Properties
        public bool CreditCard2Allow
        {
            get => _creditCard2Allow;
            set { _creditCard2Allow = value; onPropertyChanged(nameof(CreditCard2Allow)); }
        }

        public string CreditCard2AccName
        {
            get => _creditCard2AccName;
            set { _creditCard2AccName = value; onPropertyChanged(nameof(CreditCard2AccName)); }
        }

        public string CreditCard2Caption
        {
            get => _creditCard2Caption;
            set { _creditCard2Caption = value; onPropertyChanged(nameof(CreditCard2Caption)); }
        }

        public bool CreditCard2CanChangeAcc
        {
            get => _creditCard2CanChangeAcc;
            set { _creditCard2CanChangeAcc = value; onPropertyChanged(nameof(CreditCard2CanChangeAcc)); }
        }

        public bool CreditCard2EnforceNarr
        {
            get => _creditCard2EnforceNarr;
            set { _creditCard2EnforceNarr = value; onPropertyChanged(nameof(CreditCard2EnforceNarr)); }
        }

        // Credit Card 3 Properties
        public bool CreditCard3Allow
        {
            get => _creditCard3Allow;
            set { _creditCard3Allow = value; onPropertyChanged(nameof(CreditCard3Allow)); }
        }

        public string CreditCard3AccName
        {
            get => _creditCard3AccName;
            set { _creditCard3AccName = value; onPropertyChanged(nameof(CreditCard3AccName)); }
        }

        public string CreditCard3Caption
        {
            get => _creditCard3Caption;
            set { _creditCard3Caption = value; onPropertyChanged(nameof(CreditCard3Caption)); }
        }

        public bool CreditCard3CanChangeAcc
        {
            get => _creditCard3CanChangeAcc;
            set { _creditCard3CanChangeAcc = value; onPropertyChanged(nameof(CreditCard3CanChangeAcc)); }
        }

        public bool CreditCard3EnforceNarr
        {
            get => _creditCard3EnforceNarr;
            set { _creditCard3EnforceNarr = value; onPropertyChanged(nameof(CreditCard3EnforceNarr)); }
        }

        // Cheque Properties
        public bool ChequeAllow
        {
            get => _chequeAllow;
            set { _chequeAllow = value; onPropertyChanged(nameof(ChequeAllow)); }
        }

        public string ChequeAccName
        {
            get => _chequeAccName;
            set { _chequeAccName = value; onPropertyChanged(nameof(ChequeAccName)); }
        }

        public string ChequeCaption
        {
            get => _chequeCaption;
            set { _chequeCaption = value; onPropertyChanged(nameof(ChequeCaption)); }
        }

        public bool ChequeCanChangeAcc
        {
            get => _chequeCanChangeAcc;
            set { _chequeCanChangeAcc = value; onPropertyChanged(nameof(ChequeCanChangeAcc)); }
        }

        public bool ChequeEnforceNarr
        {
            get => _chequeEnforceNarr;
            set { _chequeEnforceNarr = value; onPropertyChanged(nameof(ChequeEnforceNarr)); }
        }

        // Bottom Section Properties
        public bool SpecifySettlementDetails
        {
            get => _specifySettlementDetails;
            // Also raises IsDefaultSettlementModeVisible, because that computed property depends
            // on this value and has no setter to raise its own change.
            set
            {
                _specifySettlementDetails = value;
                onPropertyChanged(nameof(SpecifySettlementDetails));
                onPropertyChanged(nameof(IsDefaultSettlementModeVisible));
            }
        }

        public bool EnforceFullAdjustment
        {
            get => _enforceFullAdjustment;
            // Turning this on also makes checkSettlementEntries save Automatic as the default
            // mode, whatever DefaultSettlementMode shows.
            set
            {
                _enforceFullAdjustment = value;
                onPropertyChanged(nameof(EnforceFullAdjustment));
                onPropertyChanged(nameof(IsDefaultSettlementModeVisible));
            }
        }

        /// <summary>
        /// True only when both flags are off. Turning on either one makes it false.
        /// </summary>
        public bool IsDefaultSettlementModeVisible => !SpecifySettlementDetails && !EnforceFullAdjustment;

        public string DefaultSettlementMode
        {
            get => _defaultSettlementMode;
            set { _defaultSettlementMode = value; onPropertyChanged(nameof(DefaultSettlementMode)); }
        }

        public bool IsDefaultModePopupOpen
        {
            get => _isDefaultModePopupOpen;
            set { _isDefaultModePopupOpen = value; onPropertyChanged(nameof(IsDefaultModePopupOpen)); }
        }

        public bool PostSettlementWithParty
        {
            get => _postSettlementWithParty;
            set { _postSettlementWithParty = value; onPropertyChanged(nameof(PostSettlementWithParty)); }
        }

        public bool PrintInvoiceAfterSaving
        {
            get => _printInvoiceAfterSaving;
            set { _printInvoiceAfterSaving = value; onPropertyChanged(nameof(PrintInvoiceAfterSaving)); }
        }

        public string PrintFormat
        {
            get => _printFormat;
            set { _printFormat = value; onPropertyChanged(nameof(PrintFormat)); }
        }

        public bool IsPrintFormatPopupOpen
        {
            get => _isPrintFormatPopupOpen;
            set { _isPrintFormatPopupOpen = value; onPropertyChanged(nameof(IsPrintFormatPopupOpen)); }
        }

        // Dropdown Collections
        public ObservableCollection<string> DefaultSettlementModes { get; } = new ObservableCollection<string> { "Automatic", "First Settlement" };

        /// <summary>
        /// Filled by SetData with one entry per print format; it stays empty until then.
        /// </summary>
        public ObservableCollection<string> PrintFormatList { get; set; } = new ObservableCollection<string>();

        // Commands
        public ICommand OkCommand { get; }

        // Events
        public event Action OnSaveCompleted;

        /// <summary>
        /// initializeDefaults runs after OkCommand is created, so the properties hold blank values
        /// if SetData is never called.
        /// </summary>
        public FrmSettlementConfigViewModel()
        {
            OkCommand = new RelayCommand(okCommandExecute);
            initializeDefaults();
        }

        // Method to receive data from Window
        public void SetData(VchConfigDTO vchConfig)
        {
            // A null config leaves the current property values and any earlier _settlementConfig
            // untouched.
            if (vchConfig == null) return;

            _vchConfigDTO = vchConfig;
            // When the config has no settlement block, a new one is created here. It is not
            // attached to vchConfig, so the caller must take it from GetData.
            _settlementConfig = vchConfig.SettlementConfig ?? new SettlementConfigDTO();

            // Populate UI from configuration
            CashAllow = _settlementConfig.AllowCash;
            // Only names are loaded, not account codes; the codes are worked out again from these
            // names on OK. Null names and captions become empty strings.
            CashAccName = _settlementConfig.tmpCashAccName ?? string.Empty;
            CashCaption = _settlementConfig.CashCaption ?? string.Empty;
            CashCanChangeAcc = _settlementConfig.CanChangeCashAcc;
            CashEnforceNarr = _settlementConfig.EnforceCashNarr;

            // Each card slot has its own flags, caption and name field. Nothing compares the
            // slots, so two modes may name the same account.
            CreditCard1Allow = _settlementConfig.AllowCreditCard1;
            CreditCard1AccName = _settlementConfig.tmpCCAccName1 ?? string.Empty;
            CreditCard1Caption = _settlementConfig.CCCaption1 ?? string.Empty;
            CreditCard1CanChangeAcc = _settlementConfig.CanChangeCC1Acc;
            CreditCard1EnforceNarr = _settlementConfig.EnforceCCNarr1;

            CreditCard2Allow = _settlementConfig.AllowCreditCard2;
            CreditCard2AccName = _settlementConfig.tmpCCAccName2 ?? string.Empty;
            CreditCard2Caption = _settlementConfig.CCCaption2 ?? string.Empty;
            CreditCard2CanChangeAcc = _settlementConfig.CanChangeCC2Acc;
            CreditCard2EnforceNarr = _settlementConfig.EnforceCCNarr2;

            CreditCard3Allow = _settlementConfig.AllowCreditCard3;
            CreditCard3AccName = _settlementConfig.tmpCCAccName3 ?? string.Empty;
            CreditCard3Caption = _settlementConfig.CCCaption3 ?? string.Empty;
            CreditCard3CanChangeAcc = _settlementConfig.CanChangeCC3Acc;
            CreditCard3EnforceNarr = _settlementConfig.EnforceCCNarr3;

            ChequeAllow = _settlementConfig.AllowCheque;
            ChequeAccName = _settlementConfig.tmpChequeAccName ?? string.Empty;
            ChequeCaption = _settlementConfig.ChequeCaption ?? string.Empty;
            ChequeCanChangeAcc = _settlementConfig.CanChangeChequeAcc;
            ChequeEnforceNarr = _settlementConfig.EnforceChequeNarr;

            // Specify-details and the print flag show the saved AddSettlementDetailsFromUtilityOnly
            // and TagPrintFormat.
            SpecifySettlementDetails = _settlementConfig.AddSettlementDetailsFromUtilityOnly;
            EnforceFullAdjustment = _settlementConfig.EnforceCompleteAmountAdjustment;
            // Converts the stored mode into one of the display strings;
            // posDefaultSettlementStr2Mode reverses this on save.
            DefaultSettlementMode = CommonFnc.posDefaultSettlementMode2Str(_settlementConfig.DefaultSettlementMode);
            PostSettlementWithParty = _settlementConfig.PostSettlementWithParty;
            PrintInvoiceAfterSaving = _settlementConfig.TagPrintFormat;

            // Build list up to NoOfFormats
            PrintFormatList.Clear();
            if (_vchConfigDTO != null)
            {
                // The list is cleared first so repeated SetData calls do not stack entries. For a
                // NoOfFormats of 3 it becomes Format 1, Format 2, Format 3; zero or a negative
                // value adds nothing.
                for (int i = 1; i <= _vchConfigDTO.NoOfFormats; i++)
                {
                    PrintFormatList.Add("Format " + i.ToString());
                }
            }

            // Selects the saved format only when it lies in 1..NoOfFormats. For example, FormatNo
            // 4 with 3 formats leaves PrintFormat empty.
            if (_settlementConfig.FormatNo > 0 && _vchConfigDTO != null && _settlementConfig.FormatNo <= _vchConfigDTO.NoOfFormats)
            {
                PrintFormat = "Format " + _settlementConfig.FormatNo.ToString();
            }
            else
            {
                PrintFormat = string.Empty;
            }
        }

        // Method to retrieve configuration
        public SettlementConfigDTO GetData()
        {
            // Returns the same object that OkCommand updates. It is null if neither SetData with a
            // config nor OkCommand has run.
            return _settlementConfig;
        }

        // Method to set voucher type
        public void SetVchType(int vchType)
        {
            _vchType = vchType;
        }

        // Method to set series code
        public void SetSeriesCode(long seriesCode)
        {
            _seriesCode = seriesCode;
        }

        // Initialize default values
        private void initializeDefaults()
        {
            // Cash
            CashAllow = false;
            // These blank values show before SetData. DefaultSettlementMode starts as Automatic,
            // the first entry of DefaultSettlementModes.
            CashAccName = "";
            CashCaption = "";
            CashCanChangeAcc = false;
            CashEnforceNarr = false;

            // Credit Card 1
            CreditCard1Allow = false;
            CreditCard1AccName = "";
            CreditCard1Caption = "";
            CreditCard1CanChangeAcc = false;
            CreditCard1EnforceNarr = false;

            // Credit Card 2
            CreditCard2Allow = false;
            CreditCard2AccName = "";
            CreditCard2Caption = "";
            CreditCard2CanChangeAcc = false;
            CreditCard2EnforceNarr = false;

            // Credit Card 3
            CreditCard3Allow = false;
            CreditCard3AccName = "";
            CreditCard3Caption = "";
            CreditCard3CanChangeAcc = false;
            CreditCard3EnforceNarr = false;

            // Cheque
            ChequeAllow = false;
            ChequeAccName = "";
            ChequeCaption = "";
            ChequeCanChangeAcc = false;
            ChequeEnforceNarr = false;

            // Bottom
            SpecifySettlementDetails = false;
            EnforceFullAdjustment = false;
            DefaultSettlementMode = "Automatic";
            PostSettlementWithParty = false;
            PrintInvoiceAfterSaving = false;
            PrintFormat = "";
        }

        /// <summary>
        /// On a failed check a popup has already been shown and OnSaveCompleted is not raised, so
        /// subscribers only hear about a fully validated DTO.
        /// </summary>
        private void okCommandExecute(object obj)
        {
            if (!checkSettlementEntries())
            {
                return;
            }
            OnSaveCompleted?.Invoke();
        }

        /// <summary>
        /// Validates the screen and writes it into _settlementConfig in one pass: cash, card 1,
        /// card 2, card 3, cheque, then the full-adjustment rule and the print format. It returns
        /// false at the first failure after showing a popup, so modes handled before that point
        /// have already been written to the DTO. It returns true only when every check passes.
        /// </summary>
        private bool checkSettlementEntries()
        {
            // A code of 0 from masterName2CodeIfExist is treated below as no matching account.
            long tmpCashAccCode = 0;
            long tmpCCAccCode1 = 0;
            long tmpCCAccCode2 = 0;
            long tmpCCAccCode3 = 0;
            long tmpChequeAccCode = 0;

            // Covers OK being pressed without an earlier SetData that supplied a config.
            if (_settlementConfig == null)
            {
                _settlementConfig = new SettlementConfigDTO();
            }

            // Turning a mode off clears only its allow flag. Its saved account code, name and
            // caption stay in the DTO.
            if (!CashAllow)
            {
                _settlementConfig.AllowCash = false;
            }
            else
            {
                // Looks the name up among account masters. The name is stored untrimmed while the
                // caption is trimmed, and a null caption is saved as an empty string.
                tmpCashAccCode = MasterHelper.masterName2CodeIfExist(CashAccName, MasterConstants.ACC_MAST);
                if (tmpCashAccCode == 0)
                {
                    PopupService.Instance.FieldInvalidMsg("Please specify a valid Account Name for Cash Settlement mode.", "Validation Error");
                    return false;
                }
                else
                {
                    _settlementConfig.CashAccCode = (int)tmpCashAccCode;
                    _settlementConfig.AllowCash = true;
                    _settlementConfig.CashCaption = CashCaption?.Trim() ?? "";
                    _settlementConfig.EnforceCashNarr = CashEnforceNarr;
                    _settlementConfig.CanChangeCashAcc = CashCanChangeAcc;
                    _settlementConfig.tmpCashAccName = CashAccName;
                }
            }

            // Card 1, card 2, card 3 and cheque follow the same steps as cash, each with its own
            // message, so a failure stops the remaining modes from being written.
            if (!CreditCard1Allow)
            {
                _settlementConfig.AllowCreditCard1 = false;
            }
            else
            {
                tmpCCAccCode1 = MasterHelper.masterName2CodeIfExist(CreditCard1AccName, MasterConstants.ACC_MAST);
                if (tmpCCAccCode1 == 0)
                {
                    PopupService.Instance.FieldInvalidMsg("Please specify a valid Account Name for Credit Card 1 Settlement mode.", "Validation Error");
                    return false;
                }
                else
                {
                    _settlementConfig.CCAccCode1 = (int)tmpCCAccCode1;
                    _settlementConfig.tmpCCAccName1 = CreditCard1AccName;
                    _settlementConfig.AllowCreditCard1 = true;
                    _settlementConfig.CCCaption1 = CreditCard1Caption?.Trim() ?? "";
                    _settlementConfig.EnforceCCNarr1 = CreditCard1EnforceNarr;
                    _settlementConfig.CanChangeCC1Acc = CreditCard1CanChangeAcc;
                }
            }

            if (!CreditCard2Allow)
            {
                _settlementConfig.AllowCreditCard2 = false;
            }
            else
            {
                tmpCCAccCode2 = MasterHelper.masterName2CodeIfExist(CreditCard2AccName, MasterConstants.ACC_MAST);
                if (tmpCCAccCode2 == 0)
                {
                    PopupService.Instance.FieldInvalidMsg("Please specify a valid Account Name for Credit Card 2 Settlement mode.", "Validation Error");
                    return false;
                }
                else
                {
                    _settlementConfig.CCAccCode2 = (int)tmpCCAccCode2;
                    _settlementConfig.AllowCreditCard2 = true;
                    _settlementConfig.CCCaption2 = CreditCard2Caption?.Trim() ?? "";
                    _settlementConfig.EnforceCCNarr2 = CreditCard2EnforceNarr;
                    _settlementConfig.tmpCCAccName2 = CreditCard2AccName;
                    _settlementConfig.CanChangeCC2Acc = CreditCard2CanChangeAcc;
                }
            }

            if (!CreditCard3Allow)
            {
                _settlementConfig.AllowCreditCard3 = false;
            }
            else
            {
                tmpCCAccCode3 = MasterHelper.masterName2CodeIfExist(CreditCard3AccName, MasterConstants.ACC_MAST);
                if (tmpCCAccCode3 == 0)
                {
                    PopupService.Instance.FieldInvalidMsg("Please specify a valid Account Name for Credit Card 3 Settlement mode.", "Validation Error");
                    return false;
                }
                else
                {
                    _settlementConfig.CCAccCode3 = (int)tmpCCAccCode3;
                    _settlementConfig.tmpCCAccName3 = CreditCard3AccName;
                    _settlementConfig.CCCaption3 = CreditCard3Caption?.Trim() ?? "";
                    _settlementConfig.EnforceCCNarr3 = CreditCard3EnforceNarr;
                    _settlementConfig.AllowCreditCard3 = true;
                    _settlementConfig.CanChangeCC3Acc = CreditCard3CanChangeAcc;
                }
            }

            if (!ChequeAllow)
            {
                _settlementConfig.AllowCheque = false;
            }
            else
            {
                tmpChequeAccCode = MasterHelper.masterName2CodeIfExist(ChequeAccName, MasterConstants.ACC_MAST);
                if (tmpChequeAccCode == 0)
                {
                    PopupService.Instance.FieldInvalidMsg("Please specify a valid Account Name for Cheque Settlement mode.", "Validation Error");
                    return false;
                }
                else
                {
                    _settlementConfig.ChequeAccCode = (int)tmpChequeAccCode;
                    _settlementConfig.tmpChequeAccName = ChequeAccName;
                    _settlementConfig.ChequeCaption = ChequeCaption?.Trim() ?? "";
                    _settlementConfig.EnforceChequeNarr = ChequeEnforceNarr;
                    _settlementConfig.AllowCheque = true;
                    _settlementConfig.CanChangeChequeAcc = ChequeCanChangeAcc;
                }
            }

            // Checked after all the modes, so an invalid account name is reported first. Full
            // adjustment needs at least one allowed mode; with every mode off and full adjustment
            // on, the save is rejected.
            if (!CashAllow && !CreditCard1Allow && !CreditCard2Allow && !CreditCard3Allow && !ChequeAllow && EnforceFullAdjustment)
            {
                PopupService.Instance.FieldInvalidMsg("Settlement Account has not been specified. Can't enforce completed amount adjustment.", "Validation Error");
                return false;
            }

            _settlementConfig.EnforceCompleteAmountAdjustment = EnforceFullAdjustment;

            // With full adjustment on, IsDefaultSettlementModeVisible is false, and the user's
            // DefaultSettlementMode is replaced by Automatic.
            if (EnforceFullAdjustment)
            {
                _settlementConfig.DefaultSettlementMode = CommonFnc.posDefaultSettlementStr2Mode("Automatic");
            }
            else
            {
                _settlementConfig.DefaultSettlementMode = CommonFnc.posDefaultSettlementStr2Mode(DefaultSettlementMode);
            }

            _settlementConfig.PostSettlementWithParty = PostSettlementWithParty;
            
            _settlementConfig.AddSettlementDetailsFromUtilityOnly = SpecifySettlementDetails;
            _settlementConfig.TagPrintFormat = PrintInvoiceAfterSaving;
            
            // FormatNo is written only when printing is on; otherwise the FormatNo already in the
            // DTO is kept.
            if (_settlementConfig.TagPrintFormat)
            {
                // Takes the text after the first six characters of "Format N": for "Format 2" that
                // is " 2", which is passed to text2Int. An empty or shorter PrintFormat passes
                // "0".
                int formatNo = CommonFnc.text2Int(PrintFormat?.Length > 6 ? PrintFormat.Substring(6) : "0");
                // A result of 0 or below rejects the save. By then every other setting has already
                // been written to the DTO.
                if (formatNo > 0)
                {
                    _settlementConfig.FormatNo = formatNo;
                }
                else
                {
                    PopupService.Instance.FieldInvalidMsg("Blank or Invalid Format Name.", "Validation Error");
                    return false;
                }
            }

            return true;
        }
    }
}
