/*
 * Backs the create and modify form for a tax category master. In create mode (1) the fields start
 * from defaults, and in modify mode (2) a record is loaded by name through TaxCategoryService.
 * Saving runs in this order: the create or modify right check, then validation, then populateDTO
 * builds a TaxCategoryMastDTO, then the service saves it. The DTO has one "MAIN" branch. Its first
 * date-wise entry has no date and carries the header fields, and each filled grid row adds a dated
 * entry after it. loadFieldsFromDTO reads the same layout back. IKeyHandler routes record keys
 * (save, delete, copy, previous, next) into the methods at the end. The _isShowingMessage flag is
 * shared by every popup.
 */
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Domain.Users.Policies;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Key handling for the master form comes through IKeyHandler. The derived Is* properties are
    /// recomputed from the text fields and raised from the setters those fields depend on.
    /// </summary>
    public class CreateTaxCategoryViewModel : ViewModelBase, IKeyHandler
    {
        /// <summary>
        /// Set to true just before a popup opens and cleared in that popup's close callback. While
        /// it is true, further validation, error and success messages are dropped instead of
        /// stacking on top of each other.
        /// </summary>
        private bool _isShowingMessage;
        /// <summary>
        /// Only the successful-modify path sets this, and nothing here clears it. Once it is set,
        /// validateName, validateType and validateStockAccount return true without checking
        /// anything.
        /// </summary>
        private bool _suppressValidation;
        private readonly TaxCategoryService _taxService;
        private readonly MasterValidatorService _validator;
        private readonly IPopupService _popupService;
        /// <summary>
        /// Fixed to TAX_CATEGORY_MAST by the constructor and passed to every service, validator and
        /// policy call in this class.
        /// </summary>
        private readonly short _masterType;
        /// <summary>
        /// Selects saveTaxCategory or modifyTaxCategory in save. It also gates copy, previous and
        /// next, and feeds IKeyHandler.InputMode. The parameterless constructor leaves it at 0.
        /// </summary>
        private int _mode; // 1=Create, 2=Modify
        /// <summary>
        /// The name the record was loaded under. It is the key for modify, delete, copy and
        /// previous/next. It is also passed to the name validator so that, in modify mode, a record
        /// keeping its own name is not flagged as a duplicate.
        /// </summary>
        private string _oldName;

        /// <summary>
        /// RequestClose is raised only after a successful delete. FocusNameRequested is raised
        /// after a create succeeds and the fields have been cleared.
        /// </summary>
        public event EventHandler RequestClose;
        public event EventHandler FocusNameRequested;

        // --- UI Properties ---
        private string _name;
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        private string _type;
        public string Type
        {
            get => _type;
            set => SetProperty(ref _type, value);
        }

        private string _stockAccount;
        public string StockAccount
        {
            get => _stockAccount;
            set => SetProperty(ref _stockAccount, value);
        }

        private string _gstRate;
        /// <summary>
        /// IsZeroTaxEnabled and both cess-row flags are computed from this text. Their change
        /// notifications must be raised here, or bound controls would keep stale enabled and
        /// visible states.
        /// </summary>
        public string GSTRate
        {
            get => _gstRate;
            set
            {
                if (SetProperty(ref _gstRate, value))
                {
                    OnPropertyChanged(nameof(IsZeroTaxEnabled));
                    OnPropertyChanged(nameof(IsCessRowVisible));
                    OnPropertyChanged(nameof(IsACessRowVisible));
                }
            }
        }

        private string _zeroTax;
        public string ZeroTax
        {
            get => _zeroTax;
            set => SetProperty(ref _zeroTax, value);
        }

        private string _zeroTax1;
        public string ZeroTax1
        {
            get => _zeroTax1;
            set => SetProperty(ref _zeroTax1, value);
        }

        /// <summary>
        /// True when the rate is blank, cannot be parsed, or parses to zero. For example, "" gives
        /// true, "0.00" gives true, "abc" gives true and "18" gives false. It therefore enables the
        /// zero-tax type choice only when no nonzero rate has been entered.
        /// </summary>
        public bool IsZeroTaxEnabled
        {
            get
            {
                if (string.IsNullOrWhiteSpace(GSTRate)) return true;
                string val = GSTRate.Trim();
                // The rate is parsed with the invariant culture first. The current culture is
                // tried only when that parse fails. NumberStyles.Any allows signs, thousands
                // separators and currency symbols.
                bool parseSuccess = double.TryParse(val, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double rate) ||
                                    double.TryParse(val, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CurrentCulture, out rate);
                return !parseSuccess || rate == 0;
            }
        }

        private string _mrpMode;
        public string MrpMode
        {
            get => _mrpMode;
            set => SetProperty(ref _mrpMode, value);
        }

        private string _nettPrice;
        public string NettPrice
        {
            get => _nettPrice;
            set => SetProperty(ref _nettPrice, value);
        }

        private string _operator;
        public string OperatorValue
        {
            get => _operator;
            set => SetProperty(ref _operator, value);
        }

        private string _price;
        public string Price
        {
            get => _price;
            set => SetProperty(ref _price, value);
        }

        private string _priceBasis;
        public string PriceBasis
        {
            get => _priceBasis;
            set => SetProperty(ref _priceBasis, value);
        }

        private string _cessPercent;
        public string CessPercent
        {
            get => _cessPercent;
            set => SetProperty(ref _cessPercent, value);
        }
        private bool _specifyCess;
        /// <summary>
        /// The additional cess row depends on cess being specified, so its visibility is re-raised
        /// whenever this flag changes.
        /// </summary>
        public bool SpecifyCess
        {
            get => _specifyCess;
            set
            {
                if (SetProperty(ref _specifyCess, value))
                {
                    OnPropertyChanged(nameof(IsACessRowVisible));
                }
            }
        }

        private string _cessRate;
        public string CessRate
        {
            get => _cessRate;
            set => SetProperty(ref _cessRate, value);
        }
        private string _cessBasis;
        public string CessBasis
        {
            get => _cessBasis;
            set => SetProperty(ref _cessBasis, value);
        }
        private bool _specifyACess;
        public bool SpecifyACess
        {
            get => _specifyACess;
            set => SetProperty(ref _specifyACess, value);
        }
        private string _aCessRate;
        public string ACessRate
        {
            get => _aCessRate;
            set => SetProperty(ref _aCessRate, value);
        }

        private string _aCessBasis;
        public string ACessBasis
        {
            get => _aCessBasis;
            set => SetProperty(ref _aCessBasis, value);
        }

        /// <summary>
        /// Builds the label text from the company surcharge caption, falling back to "Cess" when
        /// the setting is empty or null. An empty setting therefore yields "Specify Cess".
        /// ACessCaption does the same with "Add. Cess".
        /// </summary>
        public string CessCaption => "Specify " + (string.IsNullOrEmpty(Controller.Constants.CompSettings.SurchargeCaption) ? "Cess" : Controller.Constants.CompSettings.SurchargeCaption);
        public string ACessCaption => "Specify " + (string.IsNullOrEmpty(Controller.Constants.CompSettings.SurchargeAddCessCaption) ? "Add. Cess" : Controller.Constants.CompSettings.SurchargeAddCessCaption);

        /// <summary>
        /// The cess row shows only when a nonzero GST rate has been entered and the company
        /// STSurcharge setting is on. The additional cess row also requires SurchargeEnableAddCess
        /// and a ticked SpecifyCess.
        /// </summary>
        public bool IsCessRowVisible => !IsZeroTaxEnabled && Controller.Constants.CompSettings.STSurcharge;
        public bool IsACessRowVisible => !IsZeroTaxEnabled && Controller.Constants.CompSettings.STSurcharge && Controller.Constants.CompSettings.SurchargeEnableAddCess && SpecifyCess;
        public ICommand SaveCommand { get; set; }

        // --- Lists ---
        public ObservableCollection<string> MrpModeList { get; set; }
        /// <summary>
        /// The choice lists are filled once in the constructor with display strings from CommonFnc.
        /// Saving maps the selected strings back to codes through the matching CommonFnc Str2
        /// functions.
        /// </summary>
        public ObservableCollection<string> TypeList { get; set; }
        public ObservableCollection<string> StockAccountList { get; set; }
        public ObservableCollection<string> NettPriceList { get; set; }
        public ObservableCollection<string> OperatorList { get; set; }
        public ObservableCollection<string> ZeroTaxList { get; set; }
        public ObservableCollection<string> CessBasisList { get; set; }

        // --- Grid Data ---
        public ObservableCollection<TaxRateRow> TaxRates { get; set; }

        /// <summary>
        /// One line of the date-wise rate grid. Each setter raises PropertyChanged even when the
        /// value is unchanged. Numeric cells are doubles, so a blank cell reads as 0. A row counts
        /// as filled only when it has a WEFDate or a nonzero GSTRate, and both validateTaxRates and
        /// populateDTO apply that test.
        /// </summary>
        public class TaxRateRow : INotifyPropertyChanged
        {
            private DateTime? _wefDate;
            public DateTime? WEFDate { get => _wefDate; set { _wefDate = value; OnPropertyChanged(nameof(WEFDate)); } }

            private double _gstRate;
            public double GSTRate { get => _gstRate; set { _gstRate = value; OnPropertyChanged(nameof(GSTRate)); } }

            private string _taxType;
            public string TaxType { get => _taxType; set { _taxType = value; OnPropertyChanged(nameof(TaxType)); } }

            private bool _cessReq;
            public bool CessReq { get => _cessReq; set { _cessReq = value; OnPropertyChanged(nameof(CessReq)); } }

            private double _cessPercent;
            public double CessPercent { get => _cessPercent; set { _cessPercent = value; OnPropertyChanged(nameof(CessPercent)); } }

            private string _cessBasis;
            public string CessBasis { get => _cessBasis; set { _cessBasis = value; OnPropertyChanged(nameof(CessBasis)); } }

            private bool _aCessReq;
            public bool ACessReq { get => _aCessReq; set { _aCessReq = value; OnPropertyChanged(nameof(ACessReq)); } }

            private double _aCessPercent;
            public double ACessPercent { get => _aCessPercent; set { _aCessPercent = value; OnPropertyChanged(nameof(ACessPercent)); } }

            private string _aCessBasis;
            public string ACessBasis { get => _aCessBasis; set { _aCessBasis = value; OnPropertyChanged(nameof(ACessBasis)); } }

            private bool _priceBased;
            public bool PriceBased { get => _priceBased; set { _priceBased = value; OnPropertyChanged(nameof(PriceBased)); } }

            private string _basis;
            public string Basis { get => _basis; set { _basis = value; OnPropertyChanged(nameof(Basis)); } }

            private string _operator;
            public string Operator { get => _operator; set { _operator = value; OnPropertyChanged(nameof(Operator)); } }

            private double _price;
            public double Price { get => _price; set { _price = value; OnPropertyChanged(nameof(Price)); } }

            /// <summary>
            /// GSTRate1, TaxType1 and the Basis/Operator/Price columns are read from and written to
            /// the DTO only when PriceBased is true.
            /// </summary>
            private double _gstRate1;
            public double GSTRate1 { get => _gstRate1; set { _gstRate1 = value; OnPropertyChanged(nameof(GSTRate1)); } }

            private string _taxType1;
            public string TaxType1 { get => _taxType1; set { _taxType1 = value; OnPropertyChanged(nameof(TaxType1)); } }

            /// <summary>
            /// Loaded from StateCessPercent when the entry is price based, and 0 otherwise. On save
            /// it is written to StateCessPercent and, for price-based rows, also to both
            /// PriceWiseDetSchgRate fields.
            /// </summary>
            private double _cessPercentEnd;
            public double CessPercentEnd { get => _cessPercentEnd; set { _cessPercentEnd = value; OnPropertyChanged(nameof(CessPercentEnd)); } }

            public event PropertyChangedEventHandler PropertyChanged;
            protected void OnPropertyChanged([CallerMemberName] string name = null) =>
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        // --- Options ---
        private bool _taxOnMRP;
        /// <summary>
        /// Both the MRP field group and the MRP mode picker depend on this flag, so both are
        /// re-raised.
        /// </summary>
        public bool TaxOnMRP
        {
            get => _taxOnMRP;
            set
            {
                if (SetProperty(ref _taxOnMRP, value))
                {
                    OnPropertyChanged(nameof(IsTaxOnMRPFieldsVisible));
                    OnPropertyChanged(nameof(IsMrpModeVisible));
                }
            }
        }

        private string _calculateOn;
        public string CalculateOn
        {
            get => _calculateOn;
            set
            {
                if (SetProperty(ref _calculateOn, value))
                {
                    OnPropertyChanged(nameof(IsMrpModeVisible));
                }
            }
        }
        /// <summary>
        /// Hidden unless TaxOnMRP is set. After that it is shown when CalculateOn parses (current
        /// culture) to 100 or more, or does not parse at all. For example, "100" gives true, "60"
        /// gives false and "" gives true.
        /// </summary>
        public bool IsMrpModeVisible
        {
            get
            {
                if (!TaxOnMRP) return false;
                if (double.TryParse(_calculateOn, out double val)) return val >= 100;
                return true;
            }
        }
        private bool _changeTaxRateOnBasisOfPrice;
        public bool ChangeTaxRateOnBasisOfPrice
        {
            get => _changeTaxRateOnBasisOfPrice;
            set
            {
                if (SetProperty(ref _changeTaxRateOnBasisOfPrice, value))
                {
                    OnPropertyChanged(nameof(IsChangeTaxRateFieldsVisible));
                }
            }
        }

        public bool IsTaxOnMRPFieldsVisible => TaxOnMRP;
        public bool IsChangeTaxRateFieldsVisible => ChangeTaxRateOnBasisOfPrice;
        /// <summary>
        /// The stock account is editable only when the company StockAccWith setting is 2. Otherwise
        /// validateStockAccount does not require it.
        /// </summary>
        public bool IsStockAccountEnabled => Controller.Constants.CompSettings.StockAccWith == 2;

        // Right side properties
        private string _gstRate1;
        /// <summary>
        /// Right-side rate that applies on the price-based side. It drives IsZeroTax1Enabled and
        /// IsCessPercentVisible in the same way GSTRate drives the left-side flags.
        /// </summary>
        public string GSTRate1
        {
            get => _gstRate1;
            set
            {
                if (SetProperty(ref _gstRate1, value))
                {
                    OnPropertyChanged(nameof(IsZeroTax1Enabled));
                    OnPropertyChanged(nameof(IsCessPercentVisible));
                }
            }
        }
        public bool IsCessPercentVisible => !IsZeroTax1Enabled && Controller.Constants.CompSettings.STSurcharge;

        /// <summary>
        /// Uses the same blank, unparseable or zero rule and the same two-culture parse as
        /// IsZeroTaxEnabled, applied to GSTRate1.
        /// </summary>
        public bool IsZeroTax1Enabled
        {
            get
            {
                if (string.IsNullOrWhiteSpace(GSTRate1)) return true;
                string val = GSTRate1.Trim();
                bool parseSuccess = double.TryParse(val, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double rate) ||
                                    double.TryParse(val, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CurrentCulture, out rate);
                return !parseSuccess || rate == 0;
            }
        }

        // --- Menu ---
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // --- Commands ---
        public Action ClearGrid { get; set; }
        private string _titleText;
        public string TitleText
        {
            get => _titleText;
            set => SetProperty(ref _titleText, value);
        }

        /// <summary>
        /// Captured once, when the view model is built. After a successful create it is handed to
        /// InvokeMasterCreatedCallback with the new Name. If that call returns true, the form
        /// navigates back instead of clearing for another entry.
        /// </summary>
        private readonly Action<string> _masterReturn = MasterFormHelper.CaptureReturnCallback();

        /// <summary>
        /// Builds the choice lists, default selections, a grid of 50 empty rows, the save command
        /// and the top menu. It does not set _mode or _oldName, so those stay 0 and null unless the
        /// mode constructor runs.
        /// </summary>
        public CreateTaxCategoryViewModel()
        {
            _masterType = MasterConstants.TAX_CATEGORY_MAST;
            _taxService = new TaxCategoryService();
            _validator = new MasterValidatorService();
            _popupService = PopupService.Instance;

            // Init Lists
            MrpModeList = new ObservableCollection<string>
            {
                CommonFnc.getMRPConfigNum2Str(1),
                CommonFnc.getMRPConfigNum2Str(2)
            };

            // Option 1 is the default MRP mode. clearFields later sets it to null rather than back
            // to this value.
            MrpMode = CommonFnc.getMRPConfigNum2Str(1);

            TypeList = new ObservableCollection<string>
            {
                CommonFnc.getTaxCatTypeStr(0),
                CommonFnc.getTaxCatTypeStr(1)
            };

            // Price-wise basis codes 0 and 4 are always offered. AlternateUnit inserts code 1
            // between them, giving the order 0, 1, 4.
            NettPriceList = new ObservableCollection<string>
            {
                CommonFnc.getTaxCatPriceWiseBasisStr(0),
                CommonFnc.getTaxCatPriceWiseBasisStr(4)
            };

            if (Controller.Constants.CompSettings.AlternateUnit)
            {
                NettPriceList.Insert(1, CommonFnc.getTaxCatPriceWiseBasisStr(1));
            }
            OperatorList = new ObservableCollection<string>
            {
                CommonFnc.operandType2Str(3),
                CommonFnc.operandType2Str(5)
            };
            // Zero-tax types are listed in the fixed order 1, 6, 13, 2. Saving converts the
            // selected text back with taxStr2Type.
            ZeroTaxList = new ObservableCollection<string>
            {
                CommonFnc.taxType2Str(1),
                CommonFnc.taxType2Str(6),
                CommonFnc.taxType2Str(13),
                CommonFnc.taxType2Str(2)
            };

            CessBasisList = new ObservableCollection<string>
            {
                CommonFnc.cessBasis2Str(0),
                CommonFnc.cessBasis2Str(2)
            };
            // Cess basis codes 3 and 4 are appended when the company uses alternate and packaging
            // units, so the full order is 0, 2, 3, 4.
            if (Controller.Constants.CompSettings.AlternateUnit) CessBasisList.Add(CommonFnc.cessBasis2Str(3));
            if (Controller.Constants.CompSettings.PackagingUnit) CessBasisList.Add(CommonFnc.cessBasis2Str(4));

            // Default Calculate On
            CalculateOn = "100";

            // The grid always starts with 50 blank rows so there are fixed editable slots.
            // loadFieldsFromDTO and clearFields both return the grid to at least 50 rows.
            TaxRates = new ObservableCollection<TaxRateRow>();
            for (int i = 0; i < 50; i++) TaxRates.Add(new TaxRateRow());

            // Commands
            SaveCommand = new RelayCommand(save);

            // A single menu entry whose back button runs backCmdExectute. The mode constructor
            // later overwrites its title.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {new TopBarMenuMasterViewModel {
              TitleText = "Create Tax Category",
              UsedForListing = false,
              StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png") ,
              BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
              SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"), BackCommand = new RelayCommand(backCmdExectute) }
            };

        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the lists and the 50 grid rows exist
        /// before a modify-mode load fills them.
        /// </summary>
        public CreateTaxCategoryViewModel(int mode, string oldName = "") : this()
        {
            _mode = mode;
            _oldName = oldName;

            TitleText = _mode == 1 ? "Create Tax Category" : "Modify Tax Category";

            // Guards the title copy against a missing or empty menu collection.
            if (TopMenu != null && TopMenu.Count > 0)
            {
                TopMenu[0].TitleText = TitleText;
            }

            if (_mode == 2) loadFieldsFromDTO(_oldName);
        }

        /// <summary>
        /// Looks up the record by name. When nothing is found, the form keeps its current values.
        /// </summary>
        private void loadFieldsFromDTO(string name)
        {
            var dto = _taxService.getTaxCategoryByName(_masterType, name);
            if (dto != null) loadFieldsFromDTO(dto);
        }

        /// <summary>
        /// Uses only the first branch entry. The grid is rebuilt from the date-wise entries that
        /// carry a WEFDate, and the header fields come from entry 0, which populateDTO writes as
        /// the dateless header. The grid is then padded back to 50 rows. copyRec also calls this on
        /// a fresh create-mode form, and there _oldName stays "".
        /// </summary>
        public void loadFieldsFromDTO(TaxCategoryMastDTO dto)
        {
            if (dto == null) return;

            Name = dto.Name;
            StockAccount = dto.StockAccName;
            Type = CommonFnc.getTaxCatTypeStr(dto.GSType);

            // With no branch entries, neither the grid nor the header is touched. Existing rows
            // are kept and only padded.
            if (dto.BranchEntries.Any())
            {
                var branch = dto.BranchEntries[0];
                // Drops the blank placeholder rows, so loaded rows start at S.No. 1.
                TaxRates.Clear();
                foreach (var info in branch.DateWiseInfo)
                {
                    // Entries without a date are skipped here. The dateless header entry is read
                    // separately below from index 0.
                    if (info.WEFDate != null)
                    {
                        // The zero-tax text is shown only when the stored rate is 0 or less. This
                        // mirrors populateDTO, which stores TaxationType 0 whenever a row has a
                        // nonzero rate.
                        var row = new TaxRateRow
                        {
                            WEFDate = info.WEFDate,
                            GSTRate = info.TaxRateCentral,
                            TaxType = info.TaxRateCentral > 0 ? "" : CommonFnc.taxType2Str(info.TaxationType),
                            CessReq = info.CessRequired,
                            CessPercent = info.SchgRateCentral,
                            CessBasis = CommonFnc.cessBasis2Str(info.CessBasis),
                            ACessReq = info.AddCessRequired,
                            ACessPercent = info.AdditionalCess,
                            ACessBasis = CommonFnc.cessBasis2Str(info.AdditionalCessBasis),
                            PriceBased = info.PriceWiseDetApplicable,
                            CessPercentEnd = info.PriceWiseDetApplicable ? info.StateCessPercent : 0
                        };
                        if (info.PriceWiseDetApplicable)
                        {
                            row.Basis = CommonFnc.getTaxCatPriceWiseBasisStr(info.PriceWiseDetBasisMode);
                            row.Operator = CommonFnc.operandType2Str(info.PriceWiseDetBasisOperator);
                            row.Price = info.PriceWiseDetBasisPrice;
                            row.GSTRate1 = info.PriceWiseDetTaxRateCentral;
                            // The right-side tax type text comes from the same TaxationType field,
                            // because each entry stores only one.
                            row.TaxType1 = info.PriceWiseDetTaxRateCentral > 0 ? "" : CommonFnc.taxType2Str(info.TaxationType);
                        }
                        TaxRates.Add(row);
                    }
                }
                // Header text fields are formatted to two decimals, so a stored rate of 18 shows
                // as "18.00". Setting GSTRate and GSTRate1 here also refreshes their dependent
                // visibility flags.
                if (branch.DateWiseInfo.Any())
                {
                    var dInfo = branch.DateWiseInfo[0];
                    GSTRate = dInfo.TaxRateCentral.ToString("F2");
                    GSTRate1 = dInfo.PriceWiseDetTaxRateCentral.ToString("F2");
                    TaxOnMRP = dInfo.TaxOnMRP;
                    MrpMode = CommonFnc.getMRPConfigNum2Str(dInfo.MRPOverNAbove ? 2 : 1);
                    // Formatted with the current culture. A stored 100 becomes "100", which keeps
                    // the MRP mode picker visible when TaxOnMRP is set.
                    CalculateOn = dInfo.PercentOfAmount.ToString();
                    ChangeTaxRateOnBasisOfPrice = dInfo.PriceWiseDetApplicable;
                    ZeroTax = CommonFnc.taxType2Str(dInfo.TaxationType);

                    SpecifyCess = dInfo.CessRequired;
                    CessRate = dInfo.SchgRateCentral.ToString("F2");
                    CessBasis = CommonFnc.cessBasis2Str(dInfo.CessBasis);

                    SpecifyACess = dInfo.AddCessRequired;
                    ACessRate = dInfo.AdditionalCess.ToString("F2");
                    ACessBasis = CommonFnc.cessBasis2Str(dInfo.AdditionalCessBasis);

                    // The price-wise header fields are assigned only when the entry is price
                    // based. Otherwise any values already in those fields stay as they are.
                    if (dInfo.PriceWiseDetApplicable)
                    {
                        Price = dInfo.PriceWiseDetBasisPrice.ToString();
                        OperatorValue = CommonFnc.operandType2Str(dInfo.PriceWiseDetBasisOperator);
                        PriceBasis = CommonFnc.getTaxCatPriceWiseBasisStr(dInfo.PriceWiseDetBasisMode);
                        CessPercent = dInfo.PriceWiseDetSchgRateCentral.ToString("F2");
                    }
                }
            }
            while (TaxRates.Count < 50) TaxRates.Add(new TaxRateRow());
        }

        // --- Validation Methods ---
        public bool validateName()
        {
            // Returns true without checking while validation is suppressed. A blank name and a
            // name rejected by the master validator each show one warning and return false.
            if (_suppressValidation) return true;
            if (string.IsNullOrWhiteSpace(Name))
            {
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    _popupService.ShowWarning("Validation", "Master name is blank.", () => { _isShowingMessage = false; });
                }
                return false;
            }

            // Passing _oldName and _mode lets the validator accept, in modify mode, a record that
            // keeps its own name. The out value is discarded.
            if (!_validator.validateMasterName(_masterType, Name, _oldName, _mode, 0, out _, "Name"))
            {
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    _popupService.ShowWarning("Validation", "Master already exists.", () => { _isShowingMessage = false; });
                }
                return false;
            }
            return true;
        }

        public bool validateType()
        {
            // Returns false without showing a popup. validateInputs shows the "Type is required."
            // message itself.
            if (_suppressValidation) return true;
            // Skip validation if Name is empty (user hasn't started entering data yet)
            if (string.IsNullOrWhiteSpace(Name)) return true;

            if (string.IsNullOrWhiteSpace(Type)) return false;
            return true;
        }

        public bool validateStockAccount()
        {
            // Like validateType, this shows no popup of its own. It passes whenever the stock
            // account field is disabled by company settings.
            if (_suppressValidation) return true;
            // Skip if not enabled
            if (!IsStockAccountEnabled) return true;
            // Skip validation if Name is empty (user hasn't started entering data yet)
            if (string.IsNullOrWhiteSpace(Name)) return true;

            if (string.IsNullOrWhiteSpace(StockAccount)) return false;
            return true;
        }

        /// <summary>
        /// Checks run in a fixed order, and the first failure shows one popup and stops. Numeric
        /// text checks use a current-culture double.TryParse and accept blanks, because populateDTO
        /// maps a blank to 0 (or 100 for CalculateOn). Price and GSTRate1 are checked only when
        /// price-based rates are on, which matches when populateDTO reads them.
        /// </summary>
        private bool validateInputs()
        {
            if (!validateName()) return false;
            if (!validateType()) { showValidationMessage("Type is required."); return false; }
            if (!validateStockAccount()) { showValidationMessage("Stock Account is required."); return false; }
            if (!string.IsNullOrEmpty(GSTRate) && !double.TryParse(GSTRate, out _)) { showValidationMessage("GST Rate must be numeric."); return false; }
            if (!string.IsNullOrEmpty(CessRate) && !double.TryParse(CessRate, out _)) { showValidationMessage("Cess Rate must be numeric."); return false; }
            if (!string.IsNullOrEmpty(CalculateOn) && !double.TryParse(CalculateOn, out _)) { showValidationMessage("Calculate On must be numeric."); return false; }
            if (!string.IsNullOrEmpty(ACessRate) && !double.TryParse(ACessRate, out _)) { showValidationMessage("Addl. Cess Rate must be numeric."); return false; }
            if (ChangeTaxRateOnBasisOfPrice && !string.IsNullOrEmpty(Price) && !double.TryParse(Price, out _)) { showValidationMessage("Price must be numeric."); return false; }
            if (ChangeTaxRateOnBasisOfPrice && !string.IsNullOrEmpty(GSTRate1) && !double.TryParse(GSTRate1, out _)) { showValidationMessage("GST Rate above Price must be numeric."); return false; }

            if (!validateTaxRates()) return false;

            return true;
        }

        /// <summary>
        /// A row is checked only when it has a date or a nonzero rate. Such a row must have a date,
        /// and that date must pass ValidDateInCurFY. Its calendar date must also differ from every
        /// later dated row. Messages use 1-based positions, so equal dates in the second and fifth
        /// rows report "Duplicate Entry at S.No. 2 &amp; 5."
        /// </summary>
        private bool validateTaxRates()
        {
            for (int i = 0; i < TaxRates.Count; i++)
            {
                var row = TaxRates[i];
                if (row.WEFDate.HasValue || row.GSTRate != 0)
                {
                    if (!row.WEFDate.HasValue)
                    {
                        showValidationMessage($"Invalid Date at S.No. {i + 1}.");
                        return false;
                    }
                    if (!CommonFunctions.ValidDateInCurFY(row.WEFDate.Value, $"w.e.f Date at S.No. {i + 1}", out string msg))
                    {
                        showValidationMessage(msg); return false;
                    }
                    for (int j = i + 1; j < TaxRates.Count; j++)
                    {
                        var other = TaxRates[j];
                        if (other.WEFDate.HasValue)
                        {
                            if (row.WEFDate.Value.Date == other.WEFDate.Value.Date)
                            {
                                showValidationMessage($"Duplicate Entry at S.No. {i + 1} & {j + 1}.");
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true unconditionally, so the matching step in save does not stop a save.
        /// </summary>
        private bool validateAgainstDataSource()
        {
            return true;
        }

        /// <summary>
        /// The message is dropped if another popup is already open.
        /// </summary>
        private void showValidationMessage(string message)
        {
            if (!_isShowingMessage)
            {
                _isShowingMessage = true;
                _popupService.ShowWarning("Validation Error", message, () => { _isShowingMessage = false; });
            }
        }

        /// <summary>
        /// Builds one "MAIN" branch. Entry 0 has no date and holds the header fields, and one dated
        /// entry follows for each filled grid row. For every entry the central rate is split evenly
        /// into the two local rates, so 18 becomes 9 and 9. TaxationType carries the zero-tax code
        /// only when the rate is 0.
        /// </summary>
        private Controller.DTOs.TaxCategoryMastDTO populateDTO()
        {
            var dto = new Controller.DTOs.TaxCategoryMastDTO
            {
                MasterType = _masterType,
                Name = Name,
                StockAccName = StockAccount,
                GSType = CommonFnc.getTaxCatType(Type)
            };

            var branchDetail = new Controller.DTOs.TaxCategoryMastDTO.BranchTaxDetail { BranchName = "MAIN" };

            double gstRate = string.IsNullOrEmpty(GSTRate) ? 0 : Convert.ToDouble(GSTRate);
            double cessRate = string.IsNullOrEmpty(CessRate) ? 0 : Convert.ToDouble(CessRate);
            // The CessPercent field is used only for the price-wise cess rates of the header
            // entry.
            double scemRate = string.IsNullOrEmpty(CessPercent) ? 0 : Convert.ToDouble(CessPercent);

            var mainInfo = new Controller.DTOs.TaxCategoryMastDTO.DateWiseTaxInfo
            {
                WEFDate = null,
                TaxationType = gstRate == 0 ? CommonFnc.taxStr2Type(ZeroTax) : 0,

                VATGSTType = 1,
                TaxRateCentral = gstRate,
                TaxRateLocal = gstRate / 2,
                TaxRateLocal1 = gstRate / 2,
                
                TaxOnMRP = TaxOnMRP,
                MRPOverNAbove = CommonFnc.getMRPConfigStr2Num(MrpMode) == 2,
                PercentOfAmount = string.IsNullOrEmpty(CalculateOn) ? 100 : Convert.ToDouble(CalculateOn),

                PriceWiseDetApplicable = ChangeTaxRateOnBasisOfPrice,

                // Cess Rules
                CessRequired = SpecifyCess,
                SchgRateCentral = cessRate,
                SchgRateLocal = cessRate,
                CessBasis = CommonFnc.cessStr2Basis(CessBasis),

                AddCessRequired = SpecifyACess,
                AdditionalCess = string.IsNullOrEmpty(ACessRate) ? 0 : Convert.ToDouble(ACessRate),
                AdditionalCessBasis = CommonFnc.cessStr2Basis(ACessBasis)
            };

            // The right-side values are written only when price-based rates are switched on, and
            // their rates are split in half the same way. The PriceWiseTaxInfo fields copy the
            // base rates of the same entry.
            if (mainInfo.PriceWiseDetApplicable)
            {
                // Right Side (Price Wise)
                double gstRate1 = string.IsNullOrEmpty(GSTRate1) ? 0 : Convert.ToDouble(GSTRate1);
                mainInfo.PriceWiseDetBasisPrice = string.IsNullOrEmpty(Price) ? 0 : Convert.ToDouble(Price);
                mainInfo.PriceWiseDetBasisOperator = CommonFnc.operandStr2Type(OperatorValue);
                mainInfo.PriceWiseDetBasisMode = CommonFnc.getTaxCatPriceWiseBasis(PriceBasis);
                
                mainInfo.PriceWiseDetTaxRateCentral = gstRate1;
                mainInfo.PriceWiseDetTaxRateLocal = gstRate1 / 2;
                mainInfo.PriceWiseDetTaxRateLocal1 = gstRate1 / 2;
                
                mainInfo.PriceWiseDetSchgRateLocal = scemRate;
                mainInfo.PriceWiseDetSchgRateCentral = scemRate;

                mainInfo.PriceWiseTaxInfoTaxRateLocal = mainInfo.TaxRateLocal;
                mainInfo.PriceWiseTaxInfoTaxRateLocal1 = mainInfo.TaxRateLocal1;
                mainInfo.PriceWiseTaxInfoTaxRateCentral = mainInfo.TaxRateCentral;
                mainInfo.PriceWiseTaxInfoSchgRateLocal = mainInfo.SchgRateLocal;
                mainInfo.PriceWiseTaxInfoSchgRateCentral = mainInfo.SchgRateCentral;
            }

            // The header entry is added before any grid rows. loadFieldsFromDTO relies on finding
            // it at index 0.
            branchDetail.DateWiseInfo.Add(mainInfo);

            // Grid Rows
            foreach (var row in TaxRates)
            {
                // Uses the same filled-row test as validateTaxRates. After validation every row
                // written here has a date, so the DateTime.Now fallback applies only if this
                // method runs without validation.
                if (row.WEFDate.HasValue || row.GSTRate != 0)
                {
                    // The MRP settings and CalculateOn come from the header fields, not from the
                    // row, so every dated entry carries the same values.
                    var dInfo = new Controller.DTOs.TaxCategoryMastDTO.DateWiseTaxInfo
                    {
                        WEFDate = row.WEFDate ?? DateTime.Now,
                        TaxationType = row.GSTRate != 0 ? 0 : CommonFnc.taxStr2Type(row.TaxType),

                        VATGSTType = 1,
                        TaxRateCentral = row.GSTRate,
                        TaxRateLocal = row.GSTRate / 2,
                        TaxRateLocal1 = row.GSTRate / 2,
                        
                        TaxOnMRP = TaxOnMRP,
                        MRPOverNAbove = CommonFnc.getMRPConfigStr2Num(MrpMode) == 2,
                        PercentOfAmount = string.IsNullOrEmpty(CalculateOn) ? 100 : Convert.ToDouble(CalculateOn),

                        PriceWiseDetApplicable = row.PriceBased,
                        CessRequired = row.CessReq,
                        SchgRateCentral = row.CessPercent,
                        SchgRateLocal = row.CessPercent,
                        CessBasis = CommonFnc.cessStr2Basis(row.CessBasis),

                        AddCessRequired = row.ACessReq,
                        AdditionalCess = row.ACessPercent,
                        AdditionalCessBasis = CommonFnc.cessStr2Basis(row.ACessBasis),

                        StateCessPercent = row.CessPercentEnd
                    };

                    // The price-wise columns are copied only for rows marked PriceBased. The row's
                    // CessPercentEnd serves as both price-wise cess rates.
                    if (dInfo.PriceWiseDetApplicable)
                    {
                        dInfo.PriceWiseDetBasisPrice = row.Price;
                        dInfo.PriceWiseDetBasisOperator = CommonFnc.operandStr2Type(row.Operator);
                        dInfo.PriceWiseDetBasisMode = CommonFnc.getTaxCatPriceWiseBasis(row.Basis);
                        
                        dInfo.PriceWiseDetTaxRateCentral = row.GSTRate1;
                        dInfo.PriceWiseDetTaxRateLocal = row.GSTRate1 / 2;
                        dInfo.PriceWiseDetTaxRateLocal1 = row.GSTRate1 / 2;
                        
                        dInfo.PriceWiseDetSchgRateLocal = row.CessPercentEnd;
                        dInfo.PriceWiseDetSchgRateCentral = row.CessPercentEnd;

                        dInfo.PriceWiseTaxInfoTaxRateLocal = dInfo.TaxRateLocal;
                        dInfo.PriceWiseTaxInfoTaxRateLocal1 = dInfo.TaxRateLocal1;
                        dInfo.PriceWiseTaxInfoTaxRateCentral = dInfo.TaxRateCentral;
                        dInfo.PriceWiseTaxInfoSchgRateLocal = dInfo.SchgRateLocal;
                        dInfo.PriceWiseTaxInfoSchgRateCentral = dInfo.SchgRateCentral;
                    }

                    branchDetail.DateWiseInfo.Add(dInfo);
                }
            }

            // The DTO carries exactly one branch entry.
            dto.BranchEntries.Add(branchDetail);
            return dto;
        }

        // --- Actions ---

        private void save(object obj)
        {
            // The MasterPolicy functions return delegates that are invoked immediately. Create and
            // modify rights are checked by mode before the HO/BO ownership check, validation and
            // DTO building.
            if (_mode == 1 && !MasterPolicy.canCreate(_masterType)())
            {
                PopupService.Instance.ShowError("Can't Proceed !!", "You are not allowed to create this master.");
                return;
            }
            if (_mode == 2 && !MasterPolicy.canModify(_masterType)())
            {
                PopupService.Instance.ShowError("Can't Proceed !!", "You are not allowed to modify this master.");
                return;
            }

            // Gatekeeper: HO/BO check — block save for records owned by another branch
            if (_mode == 2 && !HoBoMasterRights.canSaveModify(_masterType, _oldName))
                return;

            if (!validateInputs()) return;
            if (!validateAgainstDataSource()) return; 

            var dto = populateDTO();
            string msg = "";
            bool result = false;

            // Create and modify both report failure text through msg, which the error popup below
            // shows.
            if (_mode == 1)
            {
                result = _taxService.saveTaxCategory(dto, ref msg);
            }
            else
            {
                result = _taxService.modifyTaxCategory(_oldName, dto, ref msg);
            }

            if (result)
            {
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    if (_mode == 2)
                    {
                        // Sets validation suppression before the success popup. Any validateName,
                        // validateType or validateStockAccount calls while the popup shows and the
                        // form navigates back then return true without warnings.
                        _suppressValidation = true;
                        _popupService.ShowSuccess("Success", "Tax Category modified successfully!", () =>
                        {
                            _isShowingMessage = false;
                            backCmdExectute(obj);
                        });
                    }
                    else
                    {
                        // The flag is cleared at once on the create path. If the captured return
                        // callback handles the new name, the form goes back without a popup.
                        // Otherwise the success popup clears the form and asks the view to focus
                        // Name.
                        _isShowingMessage = false;
                        if (MasterFormHelper.InvokeMasterCreatedCallback(_masterReturn, Name)) { backCmdExectute(obj); return; }
                        _popupService.ShowSuccess("Success", "Tax Category saved successfully!", () =>
                        {
                            clearFields();
                            FocusNameRequested?.Invoke(this, EventArgs.Empty);
                        });
                    }
                }
            }
            else
            {
                 // Shows the service's msg text together with the failure notice.
                 if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    _popupService.ShowError("Error", $"Failed to save Tax Category: {msg}", () => { _isShowingMessage = false; });
                }
            }
        }

        /// <summary>
        /// Resets the header fields to empty or null, rebuilds 50 blank grid rows, then invokes
        /// ClearGrid. CalculateOn becomes "" rather than "100". A blank CalculateOn is saved as 100
        /// by populateDTO and leaves the MRP mode picker visible.
        /// </summary>
        private void clearFields()
        {
            Name = string.Empty; StockAccount = null; Type = null;
            GSTRate = string.Empty; ZeroTax = null; ZeroTax1 = null;
            MrpMode = null; NettPrice = null; OperatorValue = null; Price = string.Empty;
             TaxOnMRP = false; CalculateOn = string.Empty; 
             ChangeTaxRateOnBasisOfPrice = false; GSTRate1 = string.Empty;
             SpecifyCess = false; CessRate = string.Empty; CessBasis = null;
             SpecifyACess = false; ACessRate = string.Empty; ACessBasis = null;
             CessPercent = string.Empty;
             
            TaxRates.Clear();
            for (int i = 0; i < 50; i++) TaxRates.Add(new TaxRateRow());
            ClearGrid?.Invoke();
        }

        /// <summary>
        /// Navigation is queued on the UI dispatcher at Background priority, so it runs after
        /// pending higher-priority work such as the current popup callback. It goes back only when
        /// the navigation stack allows it.
        /// </summary>
        private void backCmdExectute(object obj)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                var nav = NavigationService.Instance;
                if (nav.CanGoBack)
                {
                    nav.GoBack();
                }
            }, DispatcherPriority.Background);
        }

        /// <summary>
        /// IKeyHandler values: InputMode reports 2 for modify and 1 for any other mode, including
        /// the 0 left by the parameterless constructor.
        /// </summary>
        public string FormTag => "MASTER";
        public int FormState => 0;
        int IKeyHandler.InputMode => _mode == 2 ? 2 : 1;

        private bool _keyPressed;
        /// <summary>
        /// A plain flag that raises no change notification.
        /// </summary>
        public bool KeyPressed
        {
            get => _keyPressed;
            set => _keyPressed = value;
        }

        /// <summary>
        /// Copy, previous and next record are offered only in modify mode. Print is always off.
        /// </summary>
        public bool AllowCopyRec => _mode == 2;
        public bool AllowPrevRec => _mode == 2;
        public bool AllowNextRec => _mode == 2;
        public bool AllowPrintRec => false;
        public bool IsPopupOpen => false;

        /// <summary>
        /// The save key takes the same path as SaveCommand, with a null command argument.
        /// </summary>
        public void saveRec()
        {
            save(null);
        }

        /// <summary>
        /// The delete and HO/BO rights are checked before the mode check, so the HO/BO check runs
        /// even in create mode. The record is re-read by _oldName to get its tmpCode, and nothing
        /// happens if that code is 0 or less. The delete runs only when the confirmation returns 1,
        /// and success closes the form through RequestClose.
        /// </summary>
        public void deleteRec()
        {
            if (!MasterPolicy.canDelete(_masterType)()) { PopupService.Instance.ShowError("Can't Proceed !!", "You are not allowed to delete this master."); return; }
            if (!HoBoMasterRights.canDelete(_masterType, _oldName)) return;
            if (_mode != 2) return;

            var dto = _taxService.getTaxCategoryByName(_masterType, _oldName);
            if (dto == null || dto.tmpCode <= 0) return;

            PopupService.Instance.ShowMessageWithResult(MessageBoxType.Attention, "Delete Master", "Are you sure you want to delete this master?", "Yes", "No", (result) =>
            {
                if (result == 1)
                {
                    string msg = "";
                    if (new MasterService().deleteMasterByCode(dto.tmpCode, ref msg))
                    {
                        PopupService.Instance.ShowSuccess("Deleted", "Tax Category deleted successfully.", () => RequestClose?.Invoke(this, EventArgs.Empty));
                    }
                    else PopupService.Instance.ShowError("Delete Failed", msg);
                }
            });
        }

        public void quitRec()
        {
        }

        /// <summary>
        /// Only works in modify mode with a loaded name. Records whose tmpCode is between 1 and 999
        /// are refused as pre-defined. Otherwise a new create-mode form is filled from the stored
        /// DTO, including its name, and replaces the current form: this form is popped, then the
        /// new one is pushed.
        /// </summary>
        public void copyRec()
        {
            if (_mode != 2) return;
            if (string.IsNullOrEmpty(_oldName)) return;

            var dto = _taxService.getTaxCategoryByName(_masterType, _oldName);
            if (dto == null) return;

            if (dto.tmpCode > 0 && dto.tmpCode < 1000)
            {
                PopupService.Instance.ShowError("Can't Copy !", "Pre-defined masters can not be copied.");
                return;
            }

            // The cast assumes the new view's DataContext is this view model type.
            var view = new CreateTaxCategory(1, "");
            ((CreateTaxCategoryViewModel)view.DataContext).loadFieldsFromDTO(dto);
            NavigationService.Instance.GoBack();
            NavigationService.Instance.NavigateTo(view);
        }

        /// <summary>
        /// Asks MasterService for the code before _oldName, where 0 means there is none. It then
        /// resolves the code to a name and loads that record. _oldName is set from the loaded Name,
        /// so the next step, save and delete all target the record now shown.
        /// </summary>
        public void prevRec()
        {
            if (_mode != 2 || string.IsNullOrEmpty(_oldName)) return;

            long prevCode = new MasterService().getPrevMaster(_oldName, _masterType);
            if (prevCode != 0)
            {
                var prevName = CommonFnc.masterCode2Name((int)prevCode);
                if (!string.IsNullOrEmpty(prevName))
                {
                    loadFieldsFromDTO(prevName);
                    _oldName = Name;
                }
            }
            else
            {
                PopupService.Instance.ShowWarning("Navigation", "No more previous records.");
            }
        }

        /// <summary>
        /// Mirrors prevRec, moving forward. A code of 0 shows the "No more next records." warning.
        /// </summary>
        public void nextRec()
        {
            if (_mode != 2 || string.IsNullOrEmpty(_oldName)) return;

            long nextCode = new MasterService().getNextMaster(_oldName, _masterType);
            if (nextCode != 0)
            {
                var nextName = CommonFnc.masterCode2Name((int)nextCode);
                if (!string.IsNullOrEmpty(nextName))
                {
                    loadFieldsFromDTO(nextName);
                    _oldName = Name;
                }
            }
            else
            {
                PopupService.Instance.ShowWarning("Navigation", "No more next records.");
            }
        }

        public void printRec()
        {
        }
    }
}
