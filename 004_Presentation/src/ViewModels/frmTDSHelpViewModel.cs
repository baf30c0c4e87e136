/*
 * Backs a WPF dialog that works out a tax deduction (base, surcharge, cess and SHE cess) on a
 * journal, purchase or payment voucher, shows the breakdown and reports whether the user accepted
 * it. The caller constructs it with a mode and then hands the voucher to SetData. SetData loads
 * the payee's category details from the repository, adjusts the rate for a missing PAN or unfiled
 * return, checks the threshold against the payee's earlier transactions and, when deduction
 * applies, calls cmdCalTDSClick to fill the grid. computeTDSAmounts is the arithmetic shared by
 * SetData, calclateTDS, the grid builder and account validation, and updateCaptions and
 * updateTotals turn its results into display strings. Every command ends in quitRec, which raises
 * both close events; the caller then reads Posted, TDSAcc, PartyAmt, NarrStr, NettAmt and
 * ExpenseAmt, whose getters hide their values until Posted is true.
 */
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Domain.Enums;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;


namespace Presentation.ViewModels
{
    public class frmTDSHelpViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Resolved in the constructor and left null if resolution throws, so each use below is
        /// null-checked and falls back to defaults.
        /// </summary>
        private readonly ITDSRepository _tdsRepo;
        private readonly ITDSService    _tdsSvc;

        /// <summary>
        /// Raw values behind TDSAcc, NarrStr and PartyAmt; the public getters gate them on Posted,
        /// so internal code that needs the real value reads these fields directly.
        /// </summary>
        private string _tdsAccBacking     = string.Empty;
        private string _narrStrBacking    = string.Empty;
        private double _partyAmtBacking   = 0;

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Raised together with CloseRequested by quitRec, and alone by the top bar's back button.
        /// </summary>
        public event System.EventHandler? RequestClose;

        public event System.EventHandler? CloseRequested;

        /// <summary>
        /// Set to true only by cmdYesClick after its checks pass; every other exit path leaves it
        /// false.
        /// </summary>
        public bool Posted { get; private set; }

        public double NettAmt { get; private set; }

        public double TDSRate { get; private set; }

        /// <summary>
        /// Result account for the caller. For an advance it returns whatever was stored; otherwise
        /// it stays empty until posted, then falls back to the account mapped from the input's
        /// category code when nothing was stored.
        /// </summary>
        public string TDSAcc
        {
            get
            {
                if (IsAdvance) return _tdsAccBacking ?? string.Empty;
                if (!Posted) return string.Empty;
                if (!string.IsNullOrWhiteSpace(_tdsAccBacking)) return _tdsAccBacking;
                if (_tdsRepo != null && _input != null)
                    return _tdsRepo.getTDSAccountFromTDSCatCode(_input.ExpTDSCatCode) ?? string.Empty;
                return string.Empty;
            }
            private set => _tdsAccBacking = value;
        }

        /// <summary>
        /// Reads 0 until Posted, so a cancelled dialog never reports a party amount even though
        /// updateTotals keeps the backing value current.
        /// </summary>
        public double PartyAmt
        {
            get { return Posted ? _partyAmtBacking : 0; }
            private set => _partyAmtBacking = value;
        }

        /// <summary>
        /// Narration text is released only when the user kept "update narration" on and posted;
        /// otherwise the caller receives an empty string.
        /// </summary>
        public string NarrStr
        {
            get { return (UpdateNarration && Posted) ? (_narrStrBacking ?? string.Empty) : string.Empty; }
            private set => _narrStrBacking = value;
        }

        /// <summary>
        /// Set from TotalExpAmt on posting, so it includes previous vouchers when they were added
        /// to the grid.
        /// </summary>
        public double ExpenseAmt { get; private set; } = 0;

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public ObservableCollection<string> TDSAccountList { get; set; }

        public ObservableCollection<TDSHelpRow> VoucherRows { get; set; }

        private bool _isPopupMode;
        /// <summary>
        /// Pop-up hosting hides the top bar, so ShowTopBar is notified along with this property.
        /// </summary>
        public bool IsPopupMode
        {
            get => _isPopupMode;
            set { _isPopupMode = value; onPropertyChanged(); onPropertyChanged(nameof(ShowTopBar)); }
        }

        public bool ShowTopBar => !IsPopupMode;

        public ICommand OkCommand { get; }

        public ICommand QuitCommand { get; }

        public ICommand CalculateTDSCommand { get; }

        public ICommand DontCalculateCommand { get; }

        private TDSHelpMode _mode;
        public TDSHelpMode Mode
        {
            get => _mode;
            // Most captions and visibility flags are computed from Mode, so each one is announced
            // here for bindings to re-read, and the top-bar title is rewritten because it was
            // copied as plain text.
            set
            {
                _mode = value;
                onPropertyChanged();
                onPropertyChanged(nameof(Title));
                onPropertyChanged(nameof(AccountFieldLabel));
                onPropertyChanged(nameof(SecondPinkInfoLine));
                onPropertyChanged(nameof(IsAccountFieldAtTop));
                onPropertyChanged(nameof(IsCalculateToggleVisible));
                onPropertyChanged(nameof(IsAccountFieldInMiddle));
                onPropertyChanged(nameof(IsIncludePrevVisible));
                onPropertyChanged(nameof(IsGridSectionVisible));
                onPropertyChanged(nameof(IsPaymentCalcSectionVisible));
                onPropertyChanged(nameof(IsBankAcLineVisible));
                onPropertyChanged(nameof(IsTdsDutyAcLineVisible));
                onPropertyChanged(nameof(IsUpdateNarrationVisible));
                onPropertyChanged(nameof(IsJournalMode));
                onPropertyChanged(nameof(IsPaymentMode));
                onPropertyChanged(nameof(UpdateNarrationColumn));
                RefreshTopMenuTitle();
            }
        }

        /// <summary>
        /// Copied from the input in SetData; advance vouchers skip the automatic calculation, are
        /// the only ones validated on account change, and use a grossed-up formula when OverTDS is
        /// on.
        /// </summary>
        public bool IsAdvance { get; private set; }

        /// <summary>
        /// True when the payee's earlier amount plus this voucher exceeds the category threshold;
        /// for non-purchase vouchers SetData uses it as the initial CalculateTDS value.
        /// </summary>
        public bool IsThresholdCrossed { get; private set; }

        public bool IsSHECessEnabled => CompSettings.TDSEnableSHECess;

        /// <summary>
        /// Company-configured caption and currency symbol, with fixed fallbacks when the setting is
        /// empty.
        /// </summary>
        private static string TdsCap => !string.IsNullOrEmpty(CompSettings.TDSCaption) ? CompSettings.TDSCaption! : "TDS";

        private static string CurSym => !string.IsNullOrEmpty(CompSettings.CurSymbol) ? CompSettings.CurSymbol! : "Rs.";

        public string Title =>
            Mode == TDSHelpMode.Purchase
                ? $"{TdsCap} Warning !"
                : $"{TdsCap} Calculation";

        public string AccountFieldLabel =>
            Mode == TDSHelpMode.Purchase
                ? $"{TdsCap} Bill Sundry"
                : $"{TdsCap} Account Name";

        public string PaymentCalcSectionHeader => $"{TdsCap} Calculation";

        /// <summary>
        /// Payment mode shows the amount payable; other modes show the running expense including
        /// prior transactions, e.g. 40,000 earlier plus 15,000 now reads 55,000.
        /// </summary>
        public string SecondPinkInfoLine =>
            Mode == TDSHelpMode.Payment
                ? $"Amt. to be paid to {_input?.PayeeName ?? "xxxxxx"} is {CurSym}  {FormatAmt(_input?.ExpAmt ?? 0)}"
                : $"Expense amount incurred with {_input?.PayeeName ?? "xxxx"} " +
                  $"including this voucher is  {CurSym}  {FormatAmt(_displayExpenseIncludingPrior)}";

        public bool IsAccountFieldAtTop => Mode == TDSHelpMode.Payment;

        public bool IsCalculateToggleVisible => Mode != TDSHelpMode.Payment;

        public bool IsAccountFieldInMiddle => Mode != TDSHelpMode.Payment;

        public bool IsIncludePrevVisible => Mode != TDSHelpMode.Payment;

        /// <summary>
        /// Disabled when no calculation is wanted or when the repository reports the deduction has
        /// already been made, because previous vouchers must not be included then.
        /// </summary>
        public bool IsIncludePrevEnabled => Mode != TDSHelpMode.Payment && CalculateTDS && !_tdsAlreadyDeducted;

        public bool IsGridSectionVisible => Mode != TDSHelpMode.Payment;

        public bool IsPaymentCalcSectionVisible => Mode == TDSHelpMode.Payment;

        public bool IsBankAcLineVisible =>
            Mode != TDSHelpMode.Purchase && CalculateTDS;

        public bool IsTdsDutyAcLineVisible => CalculateTDS;

        public bool IsUpdateNarrationVisible =>
            Mode != TDSHelpMode.Purchase && CalculateTDS;

        public bool IsJournalMode => Mode == TDSHelpMode.Journal;

        public bool IsPaymentMode => Mode == TDSHelpMode.Payment;

        /// <summary>
        /// Grid column index for the update-narration checkbox, which moves because payment mode
        /// lays out a different section.
        /// </summary>
        public int UpdateNarrationColumn => Mode == TDSHelpMode.Payment ? 1 : 2;

        /// <summary>
        /// Placeholder text shown until updateCaptions fills in real payee and rate values.
        /// </summary>
        private string _firstPinkInfoLine = "Threshold Limit for xxxxxx (PAN-XXXXX) is Rs. Xxxx";
        public string FirstPinkInfoLine
        {
            get => _firstPinkInfoLine;
            set { _firstPinkInfoLine = value; onPropertyChanged(); }
        }

        private string _thresholdCrossedLine = "Threshold Limit is being crossed ? Yes / No";
        public string ThresholdCrossedLine
        {
            get => _thresholdCrossedLine;
            set { _thresholdCrossedLine = value; onPropertyChanged(); }
        }

        private string _tdsRateLine = "TDS Rate-xx% (PAN available and return also xxxx)";
        public string TDSRateLine
        {
            get => _tdsRateLine;
            set { _tdsRateLine = value; onPropertyChanged(); }
        }

        private string _bankAcLine = "Bank A/c to be Credited for Rs. Xxxxx";
        public string BankAcLine
        {
            get => _bankAcLine;
            set { _bankAcLine = value; onPropertyChanged(); }
        }

        private string _tdsDutyAcLine = "TDS Duty A/c to be Credited for Rs. Xxxxx";
        public string TDSDutyAcLine
        {
            get => _tdsDutyAcLine;
            set { _tdsDutyAcLine = value; onPropertyChanged(); }
        }

        private bool _calculateTDS = true;
        public bool CalculateTDS
        {
            get => _calculateTDS;
            // Switching calculation on recomputes and rebuilds the grid, and switching it off
            // clears all computed figures. Both are skipped while SetData runs (it decides the
            // final state and calculates once itself) and before any input exists, which covers
            // the constructor's assignment.
            set
            {
                bool wasOn = _calculateTDS;
                _calculateTDS = value;
                onPropertyChanged();
                onPropertyChanged(nameof(IsIncludePrevEnabled));
                onPropertyChanged(nameof(IsBankAcLineVisible));
                onPropertyChanged(nameof(IsTdsDutyAcLineVisible));
                onPropertyChanged(nameof(IsUpdateNarrationVisible));
                // Re-trigger calculation and refresh grid both ways
                if (!wasOn && value && !_inSetData && _input != null)
                    cmdCalTDSClick();
                else if (wasOn && !value && !_inSetData && _input != null)
                    resetCalculatedState();
            }
        }

        private bool _includePreviousVouchers = false;
        public bool IncludePreviousVouchers
        {
            get => _includePreviousVouchers;
            // Every toggle rebuilds the grid from the cached previous vouchers; SetData writes the
            // backing field directly so that no rebuild happens before the data is loaded.
            set
            {
                _includePreviousVouchers = value;
                onPropertyChanged();
                ReloadGridAfterIncludePrevToggle();
            }
        }

        private bool _updateNarration = true;
        public bool UpdateNarration
        {
            get => _updateNarration;
            set
            {
                _updateNarration = value;
                onPropertyChanged();
            }
        }

        private bool _overTDS = false;
        public bool OverTDS
        {
            get => _overTDS;
            // The equality check avoids a redundant recalculation; a real change reruns
            // calclateTDS, which applies the grossed-up advance formula only when OverTDS is on.
            set
            {
                if (_overTDS == value) return;
                _overTDS = value;
                onPropertyChanged();

                if (_input != null)
                    calclateTDS(_input.ExpAmt, 0);
            }
        }

        private string _tdsAccountName;
        public string TDSAccountName
        {
            get => _tdsAccountName;
            // Every assignment runs validateTDSCatName, which does nothing while
            // _suspendValidation is set, so programmatic fills inside cmdCalTDSClick do not
            // trigger prompts.
            set
            {
                _tdsAccountName = value;
                onPropertyChanged();
                validateTDSCatName();
            }
        }

        private double _totalExpAmt;
        /// <summary>
        /// Each total setter also announces its formatted string twin, which is what the grid
        /// footer shows.
        /// </summary>
        public double TotalExpAmt
        {
            get => _totalExpAmt;
            set { _totalExpAmt = value; onPropertyChanged(); onPropertyChanged(nameof(TotalExpAmtStr)); }
        }

        private double _totalTDSAmt;
        public double TotalTDSAmt
        {
            get => _totalTDSAmt;
            set { _totalTDSAmt = value; onPropertyChanged(); onPropertyChanged(nameof(TotalTDSAmtStr)); }
        }

        private double _totalSurcAmt;
        public double TotalSurcAmt
        {
            get => _totalSurcAmt;
            set { _totalSurcAmt = value; onPropertyChanged(); onPropertyChanged(nameof(TotalSurcAmtStr)); }
        }

        private double _totalCessAmt;
        public double TotalCessAmt
        {
            get => _totalCessAmt;
            set { _totalCessAmt = value; onPropertyChanged(); onPropertyChanged(nameof(TotalCessAmtStr)); }
        }

        private double _totalSHECessAmt;
        public double TotalSHECessAmt
        {
            get => _totalSHECessAmt;
            set { _totalSHECessAmt = value; onPropertyChanged(); onPropertyChanged(nameof(TotalSHECessAmtStr)); }
        }

        public string TotalExpAmtStr => FormatAmt(TotalExpAmt);

        public string TotalTDSAmtStr => FormatAmt(TotalTDSAmt);

        public string TotalSurcAmtStr => FormatAmt(TotalSurcAmt);

        public string TotalCessAmtStr => FormatAmt(TotalCessAmt);

        public string TotalSHECessAmtStr => FormatAmt(TotalSHECessAmt);

        /// <summary>
        /// Payment-section amounts are kept as formatted strings and written only by
        /// updateCaptions.
        /// </summary>
        private string _advanceAmt = "0.00";
        public string AdvanceAmt
        {
            get => _advanceAmt;
            set { _advanceAmt = value; onPropertyChanged(); }
        }

        private string _paymentTDSAmt = "0.00";
        public string PaymentTDSAmt
        {
            get => _paymentTDSAmt;
            set { _paymentTDSAmt = value; onPropertyChanged(); }
        }

        private string _paymentSurAmt = "0.00";
        public string PaymentSurAmt
        {
            get => _paymentSurAmt;
            set { _paymentSurAmt = value; onPropertyChanged(); }
        }

        private string _paymentCessAmt = "0.00";
        public string PaymentCessAmt
        {
            get => _paymentCessAmt;
            set { _paymentCessAmt = value; onPropertyChanged(); }
        }

        private string _paymentSHECessAmt = "0.00";
        public string PaymentSHECessAmt
        {
            get => _paymentSHECessAmt;
            set { _paymentSHECessAmt = value; onPropertyChanged(); }
        }

        private string _totalTaxAmt = "0.00";
        public string TotalTaxAmt
        {
            get => _totalTaxAmt;
            set { _totalTaxAmt = value; onPropertyChanged(); }
        }

        /// <summary>
        /// Column headers that embed the applied rate, rewritten by updateCaptions once category
        /// details are known.
        /// </summary>
        private string _paymentTDSHeader = "TDS Amt. @ 0%";
        public string PaymentTDSHeader
        {
            get => _paymentTDSHeader;
            set { _paymentTDSHeader = value; onPropertyChanged(); }
        }

        private string _paymentSurHeader = "Sur. Amt. @ 0%";
        public string PaymentSurHeader
        {
            get => _paymentSurHeader;
            set { _paymentSurHeader = value; onPropertyChanged(); }
        }

        private string _paymentCessHeader = "Edu. Cess Amt @ 0%";
        public string PaymentCessHeader
        {
            get => _paymentCessHeader;
            set { _paymentCessHeader = value; onPropertyChanged(); }
        }

        private string _paymentSHECessHeader = "SHE Cess Amt @ 0%";
        public string PaymentSHECessHeader
        {
            get => _paymentSHECessHeader;
            set { _paymentSHECessHeader = value; onPropertyChanged(); }
        }

        /// <summary>
        /// Voucher data from SetData; a null value makes every calculation and command handler
        /// return early, so SetData must run first.
        /// </summary>
        private TDSHelpInputDTO? _input;
        /// <summary>
        /// Category details for the payee, whose TDSNormalRate is overwritten with the adjusted
        /// rate right after loading; the unadjusted value is kept in _origTDSNormalRate for the
        /// rate caption.
        /// </summary>
        private TDSCatDetDTO? _tdsDet;
        private double _origTDSNormalRate;
        private double _displayExpenseIncludingPrior;
        /// <summary>
        /// Reported by the repository while fetching previous vouchers; when true, previous
        /// vouchers are kept out of the grid and the include option is disabled.
        /// </summary>
        private bool _tdsAlreadyDeducted;

        /// <summary>
        /// Previous vouchers fetched by cmdCalTDSClick, reused on every include toggle so the
        /// database is not queried again.
        /// </summary>
        private List<TDSHelpRow> _previousVchCol = new List<TDSHelpRow>();

        private bool _suspendValidation = false;

        private List<GeneralDTO> _prevVchGeneralCol = new List<GeneralDTO>();

        /// <summary>
        /// Last account name checked by validateTDSCatName, so retyping the same name
        /// (case-insensitively) does not repeat the lookup or the prompt.
        /// </summary>
        private string? _lastValidatedTDSAccount;

        /// <summary>
        /// Prior payee transaction total, fetched once per SetData and reset there.
        /// </summary>
        private double? _payeeTranAmtCache;

        /// <summary>
        /// Set for the duration of SetData so the CalculateTDS setter does not start a calculation
        /// or reset halfway through loading.
        /// </summary>
        private bool _inSetData;

        /// <summary>
        /// Only validateTDSCatName clears it; while false, OK on an advance voucher leaves the
        /// dialog open.
        /// </summary>
        private bool _isTDSAccountValid = true;

        public frmTDSHelpViewModel()
            : this(TDSHelpMode.Journal) { }

        /// <summary>
        /// Services are resolved before loadTDSAccountList, which depends on the repository.
        /// CalculateTDS starts off only for purchase mode, and Mode is assigned last so its change
        /// notifications and title refresh find TopMenu already built.
        /// </summary>
        public frmTDSHelpViewModel(TDSHelpMode mode)
        {
            try { _tdsRepo = ServiceRegistry.Resolve<ITDSRepository>(); }
            catch (Exception) { _tdsRepo = null!; }

            try { _tdsSvc = ServiceRegistry.Resolve<ITDSService>(); }
            catch (Exception) { _tdsSvc = null!; }


            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    // Copies the title as text at construction; RefreshTopMenuTitle updates it
                    // whenever Mode changes.
                    TitleText        = Title,
                    UsedForListing   = false,
                    StarSource       = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource= ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource    = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand      = new RelayCommand(_ =>
                                           RequestClose?.Invoke(this, EventArgs.Empty)),
                }
            };

            TDSAccountList = new ObservableCollection<string>(
                loadTDSAccountList(mode));

            VoucherRows = new ObservableCollection<TDSHelpRow>();

            OkCommand            = new RelayCommand(_ => cmdYesClick());
            QuitCommand          = new RelayCommand(_ => cmdNoClick());
            CalculateTDSCommand  = new RelayCommand(_ => cmdCalTDSClick());
            DontCalculateCommand = new RelayCommand(_ => cmdDntCalTDSClick());

            CalculateTDS = mode != TDSHelpMode.Purchase;

            UpdateNarration = CompSettings.TDSUpdateNarration;

            Mode = mode;
        }

        /// <summary>
        /// Loads one voucher into the dialog and can be called again for another. It clears results
        /// from any previous call, works out the category, adjusted rate, amounts, threshold and
        /// captions, and decides whether to calculate. A null input is ignored and leaves the
        /// previous state untouched.
        /// </summary>
        public void SetData(TDSHelpInputDTO input)
        {
            if (input == null) return;

            _inSetData = true;
            try
            {
            _input = input;

            // Resets every per-voucher result and cache so values from an earlier SetData call
            // cannot leak into this voucher.
            Posted = false;
            _tdsAlreadyDeducted = false;
            _tdsAccBacking = string.Empty;
            _narrStrBacking = string.Empty;
            _partyAmtBacking = 0;
            ExpenseAmt = 0;
            _previousVchCol = new List<TDSHelpRow>();
            _payeeTranAmtCache = null;
            _lastValidatedTDSAccount = null;
            _isTDSAccountValid = true;

            UpdateNarration = CompSettings.TDSUpdateNarration;
            IsAdvance = input.IsAdvance;
            onPropertyChanged(nameof(IsAdvance));
            onPropertyChanged(nameof(SecondPinkInfoLine));
            onPropertyChanged(nameof(IsTDSAlreadyDeductedVisible));
            onPropertyChanged(nameof(IsIncludePrevEnabled));

            // Prefers the category mapped to the expense account and falls back to the input's own
            // category code when the mapping returns 0 or the repository is missing.
            long expCatCode = _tdsRepo?.getExpTDSCategoryCode(input.ExpAccountCode) ?? 0;
            if (expCatCode == 0) expCatCode = input.ExpTDSCatCode;

            _tdsDet = _tdsRepo?.getPayeeTDSCategroyDetails(input.PayeeCode, expCatCode, input.VchDate)
                      ?? new TDSCatDetDTO();

            // Keeps the raw rate before adjustment. For example, a normal rate of 1 with a PAN and
            // an unfiled return becomes 5 in _tdsDet, while the caption still starts from 1.
            _origTDSNormalRate = _tdsDet.TDSNormalRate;
            _tdsDet.TDSNormalRate = manipulateTDSRateIfReturnNotFiled(
                input.PayeeITPAN,
                input.PayeeITReturnNotFiled,
                _tdsDet.TDSNormalRate,
                _tdsDet.TDSNormalRateWithoutPAN);

            var (tdsOnly, surOnly, cessOnly, sheOnly) = computeTDSAmounts(input.ExpAmt);
            double expAmt = tdsOnly;
            double surcAmt = surOnly;
            double cessAmt = cessOnly;
            double sheAmt = sheOnly;

            double netAmt = expAmt + surcAmt + cessAmt + sheAmt;

            // Prior transactions plus this voucher decide the threshold; with a limit of 50,000,
            // 40,000 earlier plus 15,000 now is 55,000, so the threshold is crossed.
            double payeeTranAmt = getPayeeTranAmtCached(expCatCode);
            _displayExpenseIncludingPrior = payeeTranAmt + input.ExpAmt;
            IsThresholdCrossed = _displayExpenseIncludingPrior > _tdsDet.ThresholdLimit;

            PartyAmt = input.ExpAmt;

            NettAmt = netAmt;
            TDSRate = string.IsNullOrEmpty(input.PayeeITPAN)
                ? _tdsDet.TDSNormalRateWithoutPAN
                : _tdsDet.TDSNormalRate;

            buildNarrationString(input.ExpAmt, netAmt);
            updateCaptions(input, expAmt, surcAmt, cessAmt, sheAmt, netAmt, payeeTranAmt);

            // Non-purchase vouchers calculate only when the threshold is crossed; purchase
            // vouchers never start calculated. These assignments go through the setter but cause
            // no calculation because _inSetData is set.
            if (input.VchType != VoucherConstants.PURCHASE)
                CalculateTDS = IsThresholdCrossed;

            if (input.VchType == VoucherConstants.PURCHASE)
                CalculateTDS = false;

            if (input.IncludePreviousInitial.HasValue)
                _includePreviousVouchers = input.IncludePreviousInitial.Value;

            // Advance vouchers wait for the user to pick an account or press calculate; others get
            // the grid filled immediately.
            if (CalculateTDS && !IsAdvance)
                cmdCalTDSClick();
            }
            finally { _inSetData = false; }
        }

        /// <summary>
        /// Recomputes the figures for the current input, with a gross-up for advances when OverTDS
        /// is on. Without SHE cess, the advance is treated as gross plus deduction: an amount of
        /// 10,200 at 2% gives 1,020,000 over 102, i.e. 10,000 gross, and the deduction becomes the
        /// 200 difference. With SHE cess enabled, the base amount itself is grossed up through the
        /// combined surcharge and cess rates, and the ordinary formula is then applied to it.
        /// </summary>
        private void calclateTDS(double totalAmt, double prevAmt = 0)
        {
            if (_input == null || _tdsDet == null) return;

            var payeeITPAN = _input.PayeeITPAN;

            double advGross = 0;
            if (IsAdvance && OverTDS)
            {
                bool noPAN = string.IsNullOrEmpty(payeeITPAN);
                if (!CompSettings.TDSEnableSHECess)
                {
                    double rate = noPAN ? _tdsDet.TDSNormalRateWithoutPAN : _tdsDet.TDSNormalRate;
                    advGross = CommonFnc.DivideNum(_input.ExpAmt * 100, 100 + rate, CompSettings.TDSRoundOffType);
                }
                else
                {
                    double multiplyInput = _input.ExpAmt * 10000;
                    double addon =
                        _tdsDet.TDSNormalRateWithoutPAN * 100 +
                        _tdsDet.TDSNormalRateWithoutPAN * _tdsDet.TDSRateofSurcharg;
                    double cessPart = (addon * _tdsDet.TDSRateofCess) / 100;
                    double shePart = (addon * _tdsDet.TDSRateofSHECess) / 100;
                    totalAmt = CommonFnc.DivideNum(multiplyInput, 10000 - (addon + cessPart + shePart));
                }
            }

            var (tdsOnly, surOnly, cessOnly, sheOnly) = computeTDSAmounts(totalAmt);
            double expAmt = tdsOnly;
            // The override applies only when the non-SHE gross-up produced a value; in the SHE
            // branch advGross stays 0 and the amount computed on the grossed-up base is used.
            if (OverTDS && Math.Abs(advGross) > 1e-9)
                expAmt = _input.ExpAmt - advGross;
            double surcAmt = surOnly;
            double cessAmt = cessOnly;
            double sheAmt = sheOnly;

            double netAmt = expAmt + surcAmt + cessAmt + sheAmt;

            computeTDSAmounts(prevAmt);

            NettAmt = netAmt;
            PartyAmt = _input.ExpAmt;

            // Returns the cached value from SetData, so the category code passed here matters only
            // if nothing has been cached yet.
            double payeeTranAmt = getPayeeTranAmtCached(_input.ExpTDSCatCode);
            _displayExpenseIncludingPrior = payeeTranAmt + _input.ExpAmt;
            IsThresholdCrossed = _displayExpenseIncludingPrior > _tdsDet.ThresholdLimit;

            buildNarrationString(_input.ExpAmt, netAmt);
            updateCaptions(_input, expAmt, surcAmt, cessAmt, sheAmt, netAmt, payeeTranAmt);
            updateTotals(_input.ExpAmt, expAmt, surcAmt, cessAmt, sheAmt);
        }

        /// <summary>
        /// The first call after SetData queries the repository and stores the result; later calls
        /// return it whatever category code they pass. Without a repository or input the cached
        /// value is 0.
        /// </summary>
        private double getPayeeTranAmtCached(long expCatCode)
        {
            if (_payeeTranAmtCache.HasValue) return _payeeTranAmtCache.Value;
            if (_tdsRepo == null || _input == null) { _payeeTranAmtCache = 0.0; return 0.0; }
            double amt = _tdsRepo.checkPayeeTansactions(
                expCatCode,
                _input.ExpAccountCode,
                _input.VchDate,
                _input.VchCode,
                _input.PayeeCode);
            _payeeTranAmtCache = amt;
            return amt;
        }

        /// <summary>
        /// Returns base deduction, surcharge, cess and SHE cess for an amount, with a zero tuple
        /// when there are no details or the amount is effectively zero. The rate depends on whether
        /// the payee has a PAN. With the service present every part passes through
        /// getTDSAmtRoundedOff; without it the surcharge is only rounded and the two cess parts are
        /// 0.
        /// </summary>
        private (double tds, double surc, double cess, double she) computeTDSAmounts(double baseAmt)
        {
            if (_tdsDet == null || Math.Abs(baseAmt) <= 1e-9)
                return (0, 0, 0, 0);

            int roundOffType = CompSettings.TDSRoundOffType;
            int decimals     = CompSettings.CurDecimal;
            double rate      = string.IsNullOrEmpty(_input?.PayeeITPAN)
                               ? _tdsDet.TDSNormalRateWithoutPAN
                               : _tdsDet.TDSNormalRate;

            double tdsOnly;
            // Round-off types 1 and 2 hand the unrounded product to the service; any other type
            // first rounds to the currency's decimals. For example, 10,000 at 2% is 200 before
            // service rounding.
            if (roundOffType == 1 || roundOffType == 2)
                tdsOnly = _tdsSvc?.getTDSAmtRoundedOff(baseAmt * rate / 100, 1) ?? Math.Round(baseAmt * rate / 100, decimals);
            else
            {
                tdsOnly = Math.Round(baseAmt * rate / 100, decimals);
                tdsOnly = _tdsSvc?.getTDSAmtRoundedOff(tdsOnly, 1) ?? tdsOnly;
            }

            // The surcharge is a percentage of the rounded base deduction; for example, 10% of 200
            // gives 20.
            double surcAmt = _tdsSvc?.getTDSAmtRoundedOff(
                                Math.Round(tdsOnly * _tdsDet.TDSRateofSurcharg / 100, decimals), 2)
                          ?? Math.Round(tdsOnly * _tdsDet.TDSRateofSurcharg / 100, decimals);

            double cessAmt = 0, sheAmt = 0;
            // Both cess parts are percentages of deduction plus surcharge, and stay 0 unless the
            // company enables SHE cess.
            if (CompSettings.TDSEnableSHECess)
            {
                cessAmt = _tdsSvc?.getTDSAmtRoundedOff(
                    Math.Round((tdsOnly + surcAmt) * _tdsDet.TDSRateofCess / 100, decimals), 3) ?? 0;
                sheAmt  = _tdsSvc?.getTDSAmtRoundedOff(
                    Math.Round((tdsOnly + surcAmt) * _tdsDet.TDSRateofSHECess / 100, decimals), 4) ?? 0;
            }

            return (tdsOnly, surcAmt, cessAmt, sheAmt);
        }

        /// <summary>
        /// With a PAN and an unfiled return the rate doubles, with a floor of 5: 1 becomes 5 and 4
        /// becomes 8. With a PAN and a filed return the normal rate is kept, and with no PAN the
        /// without-PAN rate is used.
        /// </summary>
        public static double manipulateTDSRateIfReturnNotFiled(
            string itpan, bool ifReturnNotFiled, double normalRate, double withoutPANRate)
        {
            if (!CommonFnc.BlankStr(itpan) && ifReturnNotFiled)
                return normalRate * 2 > 5 ? normalRate * 2 : 5;
            if (!CommonFnc.BlankStr(itpan))
                return normalRate;
            return withoutPANRate;
        }

        /// <summary>
        /// Rebuilds the grid: the current voucher as row 1, then each given previous voucher from
        /// row 2 on. Amounts are shown as absolute values and every row's deduction is recomputed
        /// at the current rate. Totals and narration are then taken from the grid, so the narration
        /// covers previous vouchers as well.
        /// </summary>
        private void col2GridUDT(List<TDSHelpRow> prevRows)
        {
            if (_input == null || _tdsDet == null) return;

            VoucherRows.Clear();

            string vType = vchTypeShort(_input.VchType);
            var currRow = new TDSHelpRow
            {
                SrNo     = 1,
                VchNo    = (_input.VchNo ?? "").Trim(),
                ExpDate  = CommonFnc.formatDate(_input.VchDate, true),
                VchType  = vType,
                ExpAmt   = Math.Abs(_input.ExpAmt),
            };

            var (tdsOnly, surOnly, cessOnly, sheOnly) = computeTDSAmounts(_input.ExpAmt);
            double tdsAmt     = tdsOnly;
            double surAmt     = surOnly;
            double cessAmt    = cessOnly;
            double sheCessAmt = sheOnly;

            currRow.TDSAmt     = tdsAmt;
            currRow.SurcAmt    = surAmt;
            currRow.CessAmt    = cessAmt;
            currRow.SHECessAmt = sheCessAmt;
            VoucherRows.Add(currRow);

            double totalExp = currRow.ExpAmt;
            double totalTDS = currRow.TDSAmt;
            double totalSur = currRow.SurcAmt;
            double totalCess = currRow.CessAmt;
            double totalShe = currRow.SHECessAmt;

            if (prevRows != null)
            {
                short srNo = 2;
                foreach (var prev in prevRows)
                {
                    var row = new TDSHelpRow
                    {
                        SrNo    = srNo++,
                        VchNo   = (prev.VchNo ?? "").Trim(),
                        ExpDate = prev.ExpDate,
                        VchType = prev.VchType,
                        ExpAmt  = Math.Abs(prev.ExpAmt),
                    };

                    var (d1, d2, d3, d4) = computeTDSAmounts(prev.ExpAmt);
                    row.TDSAmt     = Math.Abs(d1);
                    row.SurcAmt    = Math.Abs(d2);
                    row.CessAmt    = Math.Abs(d3);
                    row.SHECessAmt = Math.Abs(d4);
                    VoucherRows.Add(row);

                    totalExp  += row.ExpAmt;
                    totalTDS  += row.TDSAmt;
                    totalSur  += row.SurcAmt;
                    totalCess += row.CessAmt;
                    totalShe  += row.SHECessAmt;
                }
            }

            updateTotals(totalExp, totalTDS, totalSur, totalCess, totalShe);

            // Overwrites the narration from buildNarrationString with grid totals; unlike that
            // method it does not add OtherAmt to the credited amount.
            NarrStr = $"Total Amt. - {FormatAmt(totalExp)} ; Amt. Credited - {FormatAmt(totalExp - totalTDS)}" +
                      $"  ; {TdsCap} Deducted - {FormatAmt(totalTDS)}";
        }

        /// <summary>
        /// Publishes totals and derives the net deduction and party amount. NettAmt is the sum of
        /// the four tax parts, and PartyAmt is the voucher amount less that sum. The bank caption
        /// names the payee and adds OtherAmt for non-advance vouchers, e.g. 10,000 + 500 other −
        /// 200 net reads 10,300.
        /// </summary>
        private void updateTotals(double vchAmt, double tdsAmt, double surAmt, double cessAmt, double sheAmt)
        {
            TotalExpAmt     = vchAmt;
            TotalTDSAmt     = tdsAmt;
            TotalSurcAmt    = surAmt;
            TotalCessAmt    = cessAmt;
            TotalSHECessAmt = sheAmt;

            NettAmt = tdsAmt + surAmt + cessAmt + sheAmt;

            if (_input != null)
            {
                PartyAmt = _input.ExpAmt - NettAmt;

                TDSDutyAcLine = $"{TdsCap} Duty A/c to be Credited for Rs. {FormatAmt(NettAmt)}";

                if (IsAdvance)
                {
                    BankAcLine = $"Bank A/c to be Credited for Rs. {FormatAmt(_input.ExpAmt - NettAmt)}";
                }
                else
                {
                    double bankOnlyAmt = _input.OtherAmt + _input.ExpAmt - NettAmt;
                    BankAcLine = $"{_input.PayeeName} A/c to be Credited for Rs. {FormatAmt(bankOnlyAmt)}";
                }
            }
        }

        /// <summary>
        /// Re-sums the grid after the user edits or deletes rows. Every column is added as an
        /// absolute value, and the same figures as col2GridUDT pass to updateTotals.
        /// </summary>
        public void updateTotalsFromGrid()
        {
            double totalExp = 0, totalTDS = 0, totalSur = 0, totalCess = 0, totalShe = 0;

            foreach (var r in VoucherRows)
            {
                totalExp  += Math.Abs(r.ExpAmt);
                totalTDS  += Math.Abs(r.TDSAmt);
                totalSur  += Math.Abs(r.SurcAmt);
                totalCess += Math.Abs(r.CessAmt);
                totalShe  += Math.Abs(r.SHECessAmt);
            }

            updateTotals(totalExp, totalTDS, totalSur, totalCess, totalShe);
        }

        /// <summary>
        /// Resolves an account name to its category code and returns the section code for advances
        /// or the category name otherwise. An empty string comes back for a blank name, a missing
        /// repository or any lookup that yields code 0.
        /// </summary>
        public string getSectionOrCatName(string tdsCatName)
        {
            if (CommonFnc.BlankStr(tdsCatName) || _tdsRepo == null) return "";

            long tdsCatCode = MasterHelper.MasterName2CodeIfExist(tdsCatName, MasterConstants.ACC_MAST);
            if (tdsCatCode == 0) return "";

            long payeeCatCode = _tdsRepo.getExpTDSCategoryCode(tdsCatCode);
            if (payeeCatCode == 0) return "";

            return IsAdvance
                ? _tdsRepo.getTDSSectionCode(payeeCatCode)
                : MasterHelper.masterCode2NameIfExist(payeeCatCode);
        }

        /// <summary>
        /// OK handler. Non-advance vouchers with calculation off leave through the don't-calculate
        /// path, advances with an invalid account keep the dialog open, and a deduction larger than
        /// the expense shows a warning without posting.
        /// </summary>
        private void cmdYesClick()
        {
            if (!IsAdvance && !CalculateTDS)
            {
                cmdDntCalTDSClick();
                return;
            }

            if (IsAdvance && !_isTDSAccountValid)
                return;

            if (!IsAdvance && _input != null && NettAmt > _input.ExpAmt)
            {
                PopupService.Instance.ShowWarning(Title,
                    "This seems to be an invalid entry as Total TDS Amount is greater than Expense Account.");
                Posted = false;
                return;
            }

            // Posted must be true before the result getters are read, since TDSAcc, PartyAmt and
            // NarrStr return empty values until then.
            Posted = true;
            TDSAcc = TDSAccountName;
            if (_input != null)
                ExpenseAmt = TotalExpAmt;
            quitRec();
        }

        /// <summary>
        /// Clears every computed figure and the grid when calculation is switched off, restoring
        /// PartyAmt to the full voucher amount. Clearing TDSAccountName also runs validation, which
        /// marks a blank advance account as valid.
        /// </summary>
        private void resetCalculatedState()
        {
            _previousVchCol   = new List<TDSHelpRow>();
            _tdsAlreadyDeducted = false;
            TDSAccountName    = string.Empty;
            VoucherRows.Clear();
            TotalExpAmt       = 0;
            TotalTDSAmt       = 0;
            TotalSurcAmt      = 0;
            TotalCessAmt      = 0;
            TotalSHECessAmt   = 0;
            NettAmt           = 0;
            NarrStr           = string.Empty;
            if (_input != null)
                PartyAmt = _input.ExpAmt;
            onPropertyChanged(nameof(TDSAlreadyDeductedLine));
            onPropertyChanged(nameof(IsTDSAlreadyDeductedVisible));
            onPropertyChanged(nameof(IsIncludePrevVisible));
            onPropertyChanged(nameof(IsIncludePrevEnabled));
        }
        /// <summary>
        /// Quit zeroes the party amount before quitRec, so no narration setting is saved on this
        /// path.
        /// </summary>
        private void cmdNoClick()
        {
            PartyAmt = 0;
            Posted   = false;
            quitRec();
        }

        /// <summary>
        /// Fetches previous vouchers, fills in the account name and rebuilds the grid. Validation
        /// is suspended while the name is filled so that automatic values raise no prompt.
        /// Non-purchase vouchers keep a name the user already typed; purchase vouchers take the
        /// repository's bill sundry, replaced by the input preset when one is given.
        /// </summary>
        private void cmdCalTDSClick()
        {
            if (_input == null) return;

            _tdsAlreadyDeducted = false;

            if (_tdsRepo != null)
            {
                _previousVchCol = fetchPreviousVouchers(out _tdsAlreadyDeducted);
                onPropertyChanged(nameof(TDSAlreadyDeductedLine));
                onPropertyChanged(nameof(IsTDSAlreadyDeductedVisible));
                onPropertyChanged(nameof(IsIncludePrevVisible));
                onPropertyChanged(nameof(IsIncludePrevEnabled));
            }

            _suspendValidation = true;
            try
            {
            if (_input.VchType != VoucherConstants.PURCHASE)
            {
                if (CommonFnc.BlankStr(TDSAccountName) && _tdsRepo != null)
                    TDSAccountName = _tdsRepo.getTDSAccountFromTDSCatCode(_input.ExpTDSCatCode);
            }
            else
            {
                if (_tdsRepo != null)
                    TDSAccountName = _tdsRepo.selectTDSBS();
                if (!CommonFnc.BlankStr(_input.TDSAccountPreset))
                    TDSAccountName = _input.TDSAccountPreset!;
            }
            } finally { _suspendValidation = false; }

            // Previous vouchers are added only when the user asked for them and the repository did
            // not report an existing deduction.
            var gridRows = (IncludePreviousVouchers && !_tdsAlreadyDeducted)
                ? _previousVchCol
                : new List<TDSHelpRow>();

            col2GridUDT(gridRows);
        }

        /// <summary>
        /// Asks the repository for earlier payment vouchers of the same category and payee and maps
        /// them to grid rows numbered from 2. It also keeps the raw records for
        /// PreviousVouchersForRef. Any exception leaves an empty list.
        /// </summary>
        private List<TDSHelpRow> fetchPreviousVouchers(out bool alreadyDeducted)
        {
            alreadyDeducted = false;
            var result = new List<TDSHelpRow>();
            if (_tdsRepo == null || _input == null) return result;

            try
            {
                long expCatCode = _tdsRepo.getExpTDSCategoryCode(_input.ExpAccountCode);
                if (expCatCode == 0) expCatCode = _input.ExpTDSCatCode;

                double payeeTranAmt = 0;
                var cols = _tdsRepo.getAllPrevPaymentVchToCalTDS(
                    expCatCode,
                    _input.PayeeCode,
                    _input.VchDate,
                    _input.VchCode,
                    _input.PayeeITPAN ?? string.Empty,
                    out alreadyDeducted,
                    out payeeTranAmt);
                _prevVchGeneralCol = cols ?? new List<GeneralDTO>();

                short srNo = 2;
                foreach (var col in cols)
                {
                    result.Add(new TDSHelpRow
                    {
                        SrNo    = srNo++,
                        VchNo   = col.S1 ?? string.Empty,
                        ExpDate = CommonFnc.formatDate(col.Date1, true),
                        VchType = col.S2 ?? string.Empty,
                        ExpAmt  = col.D1,
                    });
                }
            }
            catch (Exception)
            {
                // DB error fetching previous vouchers: leave result as empty list
            }

            return result;
        }

        /// <summary>
        /// Shown only while IsTDSAlreadyDeductedVisible is true.
        /// </summary>
        public string TDSAlreadyDeductedLine =>
            "( TDS already been deducted, hence you cannot include Previous vouchers. )";

        public bool IsTDSAlreadyDeductedVisible => _tdsAlreadyDeducted;

        /// <summary>
        /// Raw previous-voucher records for the caller, under the same include rule the grid uses.
        /// </summary>
        public List<GeneralDTO> PreviousVouchersForRef =>
            (IncludePreviousVouchers && !_tdsAlreadyDeducted) ? _prevVchGeneralCol : new List<GeneralDTO>();

        /// <summary>
        /// Don't-calculate handler: closes without posting, so every result getter returns empty
        /// values.
        /// </summary>
        private void cmdDntCalTDSClick()
        {
            Posted = false;
            quitRec();
        }

        /// <summary>
        /// Shared exit. When the party amount is nonzero and the user changed the narration
        /// checkbox, the new choice becomes the company default and is saved, with failures
        /// swallowed. Both close events are then raised.
        /// </summary>
        private void quitRec()
        {
            if (_partyAmtBacking != 0 && UpdateNarration != CompSettings.TDSUpdateNarration)
            {
                CompSettings.TDSUpdateNarration = UpdateNarration;
                string outMessage = "";
                try
                {
                    var compSvc = new Controller.Services.CompanyService();
                    compSvc.saveCompSettings(ref outMessage); // error ignored
                }
                catch (Exception)
                {
                }
            }

            RequestClose?.Invoke(this, EventArgs.Empty);
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Unlike cmdCalTDSClick this does not check _tdsAlreadyDeducted; the toggle is kept out of
        /// reach by IsIncludePrevEnabled instead.
        /// </summary>
        private void ReloadGridAfterIncludePrevToggle()
        {
            if (_input == null) return;
            var gridRows = IncludePreviousVouchers ? _previousVchCol : new List<TDSHelpRow>();
            col2GridUDT(gridRows);
        }

        /// <summary>
        /// Narration for the current voucher only. For non-advance vouchers the credited amount is
        /// the voucher less the deduction plus OtherAmt: 10,000 with 200 deducted and no other
        /// amount reads "Amt. Credited - 9,800.00". For advances it reads "Advance Paid".
        /// </summary>
        private void buildNarrationString(double expAmt, double netAmt)
        {
            if (_input == null)
            {
                NarrStr = "";
                return;
            }

            string creditLabel = IsAdvance ? "Advance Paid" : "Amt. Credited";
            double creditAmt = IsAdvance ? expAmt - netAmt : _input.ExpAmt - netAmt + _input.OtherAmt;

            NarrStr = $"Total Amt. - {FormatAmt(expAmt)} ; {creditLabel} - {FormatAmt(creditAmt)}" +
                      $"  ; {TdsCap} Deducted - {FormatAmt(netAmt)}";
        }

        /// <summary>
        /// Fills every informational caption and payment-section string from computed amounts.
        /// Requires _tdsDet to be loaded. The payeeTranAmt parameter is not read here, since the
        /// threshold flag is already set by the caller.
        /// </summary>
        private void updateCaptions(TDSHelpInputDTO input,
            double tdsAmt, double surAmt, double cessAmt, double sheAmt,
            double netAmt, double payeeTranAmt)
        {
            // The ID label depends on the company's country setting.
            string panLabel = CompSettings.Country == 2 ? "NTN" : "PAN";

            FirstPinkInfoLine =
                $"Threshold Limit for {input.PayeeName} ( {panLabel} - {input.PayeeITPAN} ) is {CurSym} {FormatAmt(_tdsDet!.ThresholdLimit)}";

            ThresholdCrossedLine =
                $"Threshold Limit is being crossed? {(IsThresholdCrossed ? "YES" : "NO")}";

            // Uses the unadjusted rate so the caption can explain any doubling, while the header
            // below shows the adjusted rate.
            TDSRateLine = manipulateTDSRateLine(
                input.PayeeITPAN,
                input.PayeeITReturnNotFiled,
                _origTDSNormalRate,
                _tdsDet.TDSNormalRateWithoutPAN);

            TDSDutyAcLine = $"{TdsCap} Duty A/c to be Credited for Rs. {FormatAmt(netAmt)}";

            if (IsAdvance)
                BankAcLine = $"Bank A/c to be Credited for Rs. {FormatAmt(input.ExpAmt - netAmt)}";
            else
            {
                // The caption shows the voucher amount, with OtherAmt appended as "+ x" when it is
                // nonzero.
                double bankOnlyAmt = input.ExpAmt;
                BankAcLine = input.OtherAmt != 0
                    ? $"{input.PayeeName} A/c to be Credited for Rs. {FormatAmt(bankOnlyAmt)} + {FormatAmt(input.OtherAmt)}"
                    : $"{input.PayeeName} A/c to be Credited for Rs. {FormatAmt(bankOnlyAmt)}";
            }

            AdvanceAmt     = FormatAmt(input.ExpAmt);
            PaymentTDSAmt  = FormatAmt(tdsAmt);
            PaymentSurAmt  = FormatAmt(surAmt);
            PaymentCessAmt = FormatAmt(cessAmt);
            PaymentSHECessAmt = FormatAmt(sheAmt);
            TotalTaxAmt    = FormatAmt(netAmt);

            double tdsRate = string.IsNullOrEmpty(input.PayeeITPAN)
                ? _tdsDet.TDSNormalRateWithoutPAN
                : _tdsDet.TDSNormalRate;
            PaymentTDSHeader    = $"{TdsCap} Amt @ {tdsRate}%";
            PaymentSurHeader    = $"Sur. Amt @ {_tdsDet.TDSRateofSurcharg}%";
            PaymentCessHeader   = $"Edu. Cess Amt @ {_tdsDet.TDSRateofCess}%";
            PaymentSHECessHeader= $"SHE Cess Amt @ {_tdsDet.TDSRateofSHECess}%";

            onPropertyChanged(nameof(SecondPinkInfoLine));
        }

        /// <summary>
        /// Caption version of manipulateTDSRateIfReturnNotFiled, with the same branches: a normal
        /// rate of 3 with an unfiled return shows "6 % (Double the rate…)", while 2 shows the 5 %
        /// floor.
        /// </summary>
        private string manipulateTDSRateLine(string itpan, bool ifReturnNotFiled,
            double normalRate, double withoutPANRate)
        {
            if (!CommonFnc.BlankStr(itpan) && ifReturnNotFiled)
            {
                return normalRate * 2 > 5
                    ? $"{TdsCap} Rate - {normalRate * 2} % (Double the rate as IT Return not filed)"
                    : $"{TdsCap} Rate - 5 % (IT Return Not Filed) ";
            }

            return CommonFnc.BlankStr(itpan)
                ? $"{TdsCap} Rate - {withoutPANRate} % (PAN not available)"
                : $"{TdsCap} Rate - {normalRate} %  (PAN available and Return also Filed)";
        }

        /// <summary>
        /// Falls back to the numeric voucher type when the short-name lookup throws.
        /// </summary>
        private string vchTypeShort(short vchType)
        {
            try
            {
                return MasterHelper.VchType2ShortName(vchType) ?? "";
            }
            catch
            {
                return vchType.ToString();
            }
        }

        /// <summary>
        /// Purchase mode lists bill sundries and other modes list non-salary accounts. A missing
        /// repository, a null or empty result, or a database error gives an empty list.
        /// </summary>
        private List<string> loadTDSAccountList(TDSHelpMode mode)
        {
            try
            {
                if (_tdsRepo != null)
                {
                    var result = mode == TDSHelpMode.Purchase
                        ? _tdsRepo.getTDSApplicableBSList()
                        : _tdsRepo.getTDSNonSalaryAccounts();

                    if (result != null && result.Count > 0)
                        return result;
                }
            }
            catch (Exception)
            {
                // DB error loading TDS account list: return empty list as fallback
            }
            return new List<string>();
        }

        /// <summary>
        /// Runs only for advance vouchers, outside automatic fills and when data is present. A
        /// blank name counts as valid, and a name already checked is skipped. An account with no
        /// category is marked invalid and the user is prompted; otherwise details and the rate are
        /// reloaded and the figures recomputed.
        /// </summary>
        private void validateTDSCatName()
        {
            if (_suspendValidation) return;
            if (!IsAdvance) return;

            if (_input == null || _tdsRepo == null) return;

            if (CommonFnc.BlankStr(TDSAccountName))
            {
                _isTDSAccountValid = true;
                _lastValidatedTDSAccount = null;
                return;
            }

            if (string.Equals(TDSAccountName, _lastValidatedTDSAccount, StringComparison.OrdinalIgnoreCase))
                return;
            _lastValidatedTDSAccount = TDSAccountName;

            long tdsCatCode = MasterHelper.MasterName2CodeIfExist(TDSAccountName, MasterConstants.ACC_MAST);
            long expCatCode = _tdsRepo.getExpTDSCategoryCode(tdsCatCode);

            if (expCatCode == 0)
            {
                _isTDSAccountValid = false;

                PopupService.Instance.AskYesNo(
                    $"{TdsCap} Category is not defined in this {TdsCap} Account. Would you like to do it now?",
                    $"Invalid {TdsCap} Category");
                return;
            }

            _isTDSAccountValid = true;

            _tdsDet = _tdsRepo.getPayeeTDSCategroyDetails(_input.PayeeCode, expCatCode, _input.VchDate);

            _origTDSNormalRate = _tdsDet.TDSNormalRate;

            _tdsDet.TDSNormalRate = manipulateTDSRateIfReturnNotFiled(
                _input.PayeeITPAN,
                _input.PayeeITReturnNotFiled,
                _tdsDet.TDSNormalRate,
                _tdsDet.TDSNormalRateWithoutPAN);

            // OverTDS needs the gross-up formula, so calclateTDS handles the rest and this method
            // stops.
            if (OverTDS)
            {
                calclateTDS(_input.ExpAmt, 0);
                return;
            }

            var (expAmt, surcAmt, cessAmt, sheAmt) = computeTDSAmounts(_input.ExpAmt);
            double netAmt = expAmt + surcAmt + cessAmt + sheAmt;

            NettAmt = netAmt;
            // Here the threshold is compared with the stored party amount alone, not with prior
            // transactions plus the voucher.
            IsThresholdCrossed = _partyAmtBacking > _tdsDet.ThresholdLimit;
            updateCaptions(_input, expAmt, surcAmt, cessAmt, sheAmt, netAmt, 0);
            buildNarrationString(_input.ExpAmt, netAmt);
        }

        private void RefreshTopMenuTitle()
        {
            // The guard covers calls before TopMenu is built.
            if (TopMenu != null && TopMenu.Count > 0)
                TopMenu[0].TitleText = Title;
        }

        public void recomputeTotals() => updateTotalsFromGrid();

        /// <summary>
        /// Out-of-range indexes are ignored; otherwise the row is removed and totals are recomputed
        /// from the remaining rows.
        /// </summary>
        public void onGridRowDeleted(int rowNo)
        {
            if (rowNo < 0 || rowNo >= VoucherRows.Count) return;
            VoucherRows.RemoveAt(rowNo);
            updateTotalsFromGrid();
        }

        /// <summary>
        /// Formats with the currency's decimal count, e.g. 2 decimals give 1234.5 as "1,234.50" in
        /// an English culture, and falls back to two decimals if reading the setting throws.
        /// </summary>
        private static string FormatAmt(double amt)
        {
            try
            {
                int dec = CompSettings.CurDecimal;
                return amt.ToString("N" + dec);
            }
            catch { return amt.ToString("N2"); }
        }

        /// <summary>
        /// Both IDataErrorInfo members return null, so bindings see no error for the object or any
        /// column.
        /// </summary>
        public string Error => null!;

        public string this[string columnName] => null!;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters can call this without
        /// arguments.
        /// </summary>
        protected void onPropertyChanged([CallerMemberName] string propertyName = null!)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// One grid line; each setter raises change notification so edits show at once, and the
        /// view model re-reads totals through updateTotalsFromGrid.
        /// </summary>
        public class TDSHelpRow : INotifyPropertyChanged
        {
            private short _srNo;
            private string _vchNo, _expDate, _vchType;
            private double _expAmt, _tdsAmt, _surcAmt, _cessAmt, _sheCessAmt;

            public event PropertyChangedEventHandler? PropertyChanged;

            public short  SrNo      { get => _srNo;       set { _srNo = value;       onPropertyChanged(); } }
            public string VchNo     { get => _vchNo;      set { _vchNo = value;      onPropertyChanged(); } }
            public string ExpDate   { get => _expDate;    set { _expDate = value;    onPropertyChanged(); } }
            public string VchType   { get => _vchType;    set { _vchType = value;    onPropertyChanged(); } }
            public double ExpAmt    { get => _expAmt;     set { _expAmt = value;     onPropertyChanged(); } }
            public double TDSAmt    { get => _tdsAmt;     set { _tdsAmt = value;     onPropertyChanged(); } }
            public double SurcAmt   { get => _surcAmt;    set { _surcAmt = value;    onPropertyChanged(); } }
            public double CessAmt   { get => _cessAmt;    set { _cessAmt = value;    onPropertyChanged(); } }
            public double SHECessAmt{ get => _sheCessAmt; set { _sheCessAmt = value; onPropertyChanged(); } }

            protected void onPropertyChanged([CallerMemberName] string? name = null)
                => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
