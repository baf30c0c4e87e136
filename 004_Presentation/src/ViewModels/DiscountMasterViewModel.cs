/*
 * Drives a form that creates or modifies a discount structure, or a markup structure when the
 * master type equals MasterConstants.MS_MAST, with one to five discount rows. The constructor
 * fills the option lists, then either loads a saved record by name (mode 2) or sets simple-type
 * defaults; the SelectedDiscountType and NoOfDiscount setters rebuild Rows from those values.
 * Saving runs permission checks, the view's SyncGridData callback and a fixed chain of
 * validations. It then maps the form and its rows into a DSMastDTO through string-to-code tables,
 * and loading uses the reverse tables. The IKeyHandler members add delete, copy and previous/next
 * navigation for an existing record, each keyed by _oldName, and _isShowingMessage stops
 * asynchronous popups from stacking.
 */
using Controller;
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
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Presentation.ViewModels
{
    public class DiscountMasterViewModel : ViewModelBase, IKeyHandler
    {
        private readonly DSMastService _service;
        private readonly MasterValidatorService _validator;
        private readonly IPopupService _popupService;
        /// <summary>
        /// Name of the record being modified, and empty when creating. Validation, saving, delete,
        /// copy and navigation all find the record by this name, and prevRec/nextRec move it to the
        /// newly loaded record.
        /// </summary>
        private string _oldName;
        /// <summary>
        /// The title, InputMode and the save branch all test only for 2 (modify), so any other
        /// value behaves as create.
        /// </summary>
        private int _mode;
        private short _masterType;
        /// <summary>
        /// Set while a popup raised here is open and cleared by that popup's close callback.
        /// Repeated triggers therefore show one message instead of a stack of them.
        /// </summary>
        private bool _isShowingMessage;
        /// <summary>
        /// While true, validateName passes without checks. It starts true so that building the form
        /// raises no popups. A ContextIdle dispatcher callback queued at the end of the constructor
        /// clears it. save sets it again before the modify-success popup.
        /// </summary>
        private bool _suppressValidation;

        public event EventHandler? RequestClose;
        public event EventHandler? FocusNameRequested;

        /// <summary>
        /// Supplied by the view and invoked by save before validation, so whatever it writes into
        /// Rows is what gets validated and saved.
        /// </summary>
        public Action SyncGridData { get; set; }

        /// <summary>
        /// Every label, caption and type string in the form switches between markup and discount
        /// wording on this flag.
        /// </summary>
        public bool IsMarkupMode => _masterType == MasterConstants.MS_MAST;
        /// <summary>
        /// Reads the company setting for the current mode. When that setting is not 1,
        /// DiscountTypes offers only the simple type.
        /// </summary>
        public bool IsCompoundDiscountAllowed
        {
            get
            {
                if (IsMarkupMode)
                    return CompSettings.ItemWiseMarkupType == 1;
                return CompSettings.ItemWiseDiscountType == 1;
            }
        }

        private string? _titleText;
        public string? TitleText
        {
            get => _titleText;
            // TopMenu is still null when the constructor first sets TitleText, so the menu item
            // copies the title in its own initializer. Later title changes are pushed to it
            // through this setter.
            set
            {
                if (SetProperty(ref _titleText, value) && TopMenu != null && TopMenu.Count > 0)
                    TopMenu[0].TitleText = value;
            }
        }

        private string? _captionLabel;
        public string? CaptionLabel
        {
            get => _captionLabel;
            set => SetProperty(ref _captionLabel, value);
        }

        #region Properties

        private string _name;
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        private string? _selectedDiscountType;
        public string? SelectedDiscountType
        {
            get => _selectedDiscountType;
            // Switching type also resets the count and the percentage-base list. Simple forces one
            // row and drops "Item List Price", same-nature compound asks for five rows, and
            // different-nature compound asks for one. Example: the constructor sets "Simple
            // Discount" while _noOfDiscount is null, so the count becomes "1" and one empty row is
            // built.
            set
            {
                if (SetProperty(ref _selectedDiscountType, value))
                {
                    OnPropertyChanged(nameof(IsNoOfDiscountEnabled));
                    OnPropertyChanged(nameof(IsSimpleDiscount));
                    OnPropertyChanged(nameof(IsCompoundSameNature));
                    OnPropertyChanged(nameof(IsCompoundDiffNature));
                    OnPropertyChanged(nameof(IsBasisVisible));
                    OnPropertyChanged(nameof(IsCalculateDiscountOnAmountVisible));
                    OnPropertyChanged(nameof(IsTotalsVisible));

                    if (IsSimpleDiscount)
                    {
                        // The count is written to the backing field directly, skipping the
                        // NoOfDiscount setter's range check and data-loss prompt. Any extra rows
                        // are discarded without asking.
                        if (_noOfDiscount != "1")
                        {
                            _noOfDiscount = "1";
                            OnPropertyChanged(nameof(NoOfDiscount));
                            updateRowsBasedOnCount();
                        }
                        // A simple type cannot use the list price as its percentage base. The
                        // option is added back when a compound type is chosen.
                        if (PercentageCalcOnList != null && PercentageCalcOnList.Contains("Item List Price"))
                        {
                            PercentageCalcOnList.Remove("Item List Price");
                        }
                    }
                    else if (IsCompoundSameNature)
                    {
                        NoOfDiscount = "5";
                        if (PercentageCalcOnList != null && !PercentageCalcOnList.Contains("Item List Price"))
                            PercentageCalcOnList.Add("Item List Price");
                    }
                    else if (IsCompoundDiffNature)
                    {
                        // This goes through the setter. If rows 2 to 5 hold captions, natures or
                        // account heads, the user is asked before they are dropped, and on No the
                        // count stays as it was.
                        NoOfDiscount = "1";
                        if (PercentageCalcOnList != null && !PercentageCalcOnList.Contains("Item List Price"))
                            PercentageCalcOnList.Add("Item List Price");
                    }
                }
            }
        }

        /// <summary>
        /// These compare against the exact strings placed in DiscountTypes. Any other value,
        /// including the empty string set by clearFields, makes all three false, which leaves the
        /// basis section and totals visible.
        /// </summary>
        public bool IsSimpleDiscount => SelectedDiscountType == "Simple Discount" || SelectedDiscountType == "Simple Markup";
        public bool IsCompoundSameNature => SelectedDiscountType == "Compound Discount with Same Nature" || SelectedDiscountType == "Compound Markup with Same Nature";
        public bool IsCompoundDiffNature => SelectedDiscountType == "Compound Discount with Different Nature" || SelectedDiscountType == "Compound Markup with Different Nature";

        /// <summary>
        /// Only the different-nature compound type lets the user edit the count, hides the
        /// form-level basis and offers calculation on amount.
        /// </summary>
        public bool IsNoOfDiscountEnabled => IsCompoundDiffNature;
        public bool IsBasisVisible => !IsCompoundDiffNature;
        public bool IsCalculateDiscountOnAmountVisible => IsCompoundDiffNature;

        private bool _calculateDiscountOnAmount;
        public bool CalculateDiscountOnAmount
        {
            get => _calculateDiscountOnAmount;
            set => SetProperty(ref _calculateDiscountOnAmount, value);
        }

        public ObservableCollection<string> DiscountTypes { get; }

        private string? _noOfDiscount;
        public string? NoOfDiscount
        {
            get => _noOfDiscount;
            // The steps run in order: a smaller count that would drop rows holding data is
            // confirmed first, then the 1 to 5 range is enforced, then the value is stored and
            // Rows rebuilt. Text that does not parse as a number is stored without rebuilding
            // rows. Example: with 5 rows and value "2", rows at index 2 to 4 are scanned; if one
            // has a caption the warning appears and the setter returns at once.
            set
            {
                // With no rows yet, as during loading, there is nothing to lose, so the prompt is
                // skipped.
                if (int.TryParse(value, out int newCount) && Rows.Count > 0)
                {
                    int oldCount = Rows.Count;
                    if (newCount < oldCount && newCount >= 1)
                    {
                        bool hasData = false;
                        // Only the rows that would disappear are checked, and an account head of
                        // "---" counts as empty.
                        for (int i = newCount; i < oldCount; i++)
                        {
                            var r = Rows[i];
                            if (!string.IsNullOrEmpty(r.DiscountCaption) ||
                                !string.IsNullOrEmpty(r.NatureOfDiscount) ||
                                (!string.IsNullOrEmpty(r.AccountHeadSale) && r.AccountHeadSale != "---") ||
                                (!string.IsNullOrEmpty(r.AccountHeadParty) && r.AccountHeadParty != "---"))
                            {
                                hasData = true;
                                break;
                            }
                        }

                        if (hasData)
                        {
                            string disType = IsMarkupMode ? "Markups" : "Discounts";
                            // The value is captured for the callback, which runs after the user
                            // answers. Until then _noOfDiscount keeps its old value.
                            var pendingValue = value;
                            _popupService.ShowMessageWithResult(
                                MessageBoxType.Warning,
                                "Warning",
                                $"Reducing No. of {disType} may result in loss of grid data. Do you want to continue?",
                                "Yes", "No",
                                result =>
                                {
                                    if (result == 1) // Yes
                                    {
                                        // On Yes, updateRowsBasedOnCount rebuilds every row as new
                                        // and empty, not only the removed ones.
                                        if (SetProperty(ref _noOfDiscount, pendingValue))
                                            updateRowsBasedOnCount();
                                    }
                                }
                            );
                            return;
                        }
                    }
                }

                if (int.TryParse(value, out int res))
                {
                    // Example: "0" or "6" shows the message and leaves the count unchanged.
                    if (res < 1 || res > 5)
                    {
                        string disType = IsMarkupMode ? "Markups" : "Discounts";
                        showValidationMessage($"No. of {disType} can not be less than 1 and greater than 5.");
                        return;
                    }
                }

                // SetProperty returns false for an unchanged value, so entering the same count
                // again does not rebuild (and blank) the rows.
                if (SetProperty(ref _noOfDiscount, value))
                {
                    updateRowsBasedOnCount();
                }
            }
        }
        
        private string? _selectedBasis;
        public string? SelectedBasis
        {
            get => _selectedBasis;
            set
            {
                if (SetProperty(ref _selectedBasis, value))
                {
                    OnPropertyChanged(nameof(IsPercentageCalcOnVisible));
                }
            }
        }
        /// <summary>
        /// The percentage-base choice is shown only when the form-level basis is "Percentage".
        /// </summary>
        public bool IsPercentageCalcOnVisible => SelectedBasis == "Percentage";

        public ObservableCollection<string> BasisList { get; }

        private string? _selectedPercentageCalcOn;
        public string? SelectedPercentageCalcOn
        {
            get => _selectedPercentageCalcOn;
            set => SetProperty(ref _selectedPercentageCalcOn, value);
        }

        public ObservableCollection<string> PercentageCalcOnList { get; }

        public ObservableCollection<string> NatureOfDiscountList { get; }
        public ObservableCollection<string> ValueCalculatedOnList { get; }

        private string? _discountCaption;
        public string? DiscountCaption
        {
            get => _discountCaption;
            set => SetProperty(ref _discountCaption, value);
        }

        public ObservableCollection<DiscountRowViewModel> Rows { get; }

        private bool _affectAcinMi;
        public bool AffectAcinMI
        {
            get => _affectAcinMi;
            set => SetProperty(ref _affectAcinMi, value);
        }

        private bool _affectAcinMr;
        public bool AffectAcinMR
        {
            get => _affectAcinMr;
            set => SetProperty(ref _affectAcinMr, value);
        }

        private bool _affectAcinSt;
        public bool AffectAcinST
        {
            get => _affectAcinSt;
            set => SetProperty(ref _affectAcinSt, value);
        }

        /// <summary>
        /// Both sums follow the row values. Row_PropertyChanged raises change notifications for
        /// them when a row's PostingSale or PostingParty changes, and initializeRows raises them
        /// after a rebuild.
        /// </summary>
        public decimal TotalPostingSale => Rows.Sum(r => r.PostingSaleValue);
        public decimal TotalPostingParty => Rows.Sum(r => r.PostingPartyValue);
        /// <summary>
        /// Totals apply only to compound types, which may have several rows.
        /// </summary>
        public bool IsTotalsVisible => !IsSimpleDiscount;

        #endregion

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        /// <summary>
        /// Set by a field initializer, so it is captured when the view model is built. After a
        /// successful create, save passes it the new name and goes back to the previous screen if
        /// it reports that it handled the name.
        /// </summary>
        private readonly Action<string?>? _masterReturn = MasterFormHelper.CaptureReturnCallback();

        public bool IsMatIssueVisible => CompSettings.AccountingInMatIssue;
        public bool IsMatRcptVisible => CompSettings.AccountingInMatRcpt;
        public bool IsStkTransferVisible => CompSettings.AccountingInStkTransfer;

        public string NoOfDiscountLabel => IsMarkupMode ? "No. of Markups" : "No. of Discounts";
        public string CalcOnAmountLabel => IsMarkupMode ? "Calc. Markup on Amount" : "Calc. Discount on Amount";

        public ICommand SaveCommand { get; }

        public DiscountMasterViewModel(short masterType, int mode = 1, string oldName = "")
        {
            _service = new DSMastService();
            _validator = new MasterValidatorService();
            _popupService = PopupService.Instance;
            _masterType = masterType;
            _mode = mode;
            _oldName = oldName;
            _suppressValidation = true;

            // Mode 2 titles the form "Modify" and any other mode "Create".
            string actionText = _mode == 2 ? "Modify" : "Create";
            TitleText = IsMarkupMode ? $"{actionText} Markup Structure" : $"{actionText} Discount Structure";
            CaptionLabel = IsMarkupMode ? "Markup Caption" : "Discount Caption";
            DiscountCaption = IsMarkupMode ? "Markup" : "Discount";

            Rows = new ObservableCollection<DiscountRowViewModel>();
            DiscountTypes = new ObservableCollection<string>();

            // Compound types are listed first, and the simple type is always last.
            if (IsCompoundDiscountAllowed)
            {
                if (IsMarkupMode)
                {
                    DiscountTypes.Add("Compound Markup with Different Nature");
                    DiscountTypes.Add("Compound Markup with Same Nature");
                }
                else
                {
                    DiscountTypes.Add("Compound Discount with Different Nature");
                    DiscountTypes.Add("Compound Discount with Same Nature");
                }
            }

            if (IsMarkupMode)
                DiscountTypes.Add("Simple Markup");
            else
                DiscountTypes.Add("Simple Discount");

            BasisList = new ObservableCollection<string>
            {
                "Absolute Amount", "Per Alt. Qty.", "Per Main Qty.", "Per Packaging Qty.", "Percentage"
            };

            PercentageCalcOnList = new ObservableCollection<string>
            {
                "Item Price", "Item MRP", "Item Amount", "Item List Price"
            };

            NatureOfDiscountList = new ObservableCollection<string>
            {
                "Percentage", "Absolute Amt", "Per Main Qty", "Per Alt. Qty", "Per Packaging Qty"
            };

            ValueCalculatedOnList = new ObservableCollection<string>
            {
                "Item Price", "Item MRP", "Item List Price"
            };

            SaveCommand = new RelayCommand(save);

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = TitleText ?? "",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCmdExectute),
                }
            };

            updateCaptionLabel();

            // A modify form without a name falls through to the create defaults.
            if (_mode == 2 && !string.IsNullOrEmpty(_oldName))
            {
                loadData(_oldName);
            }
            else
            {
                // These defaults fire the setters, which set the count to "1" and build the first
                // row.
                SelectedDiscountType = IsMarkupMode ? "Simple Markup" : "Simple Discount";
                SelectedBasis = "Percentage";
                SelectedPercentageCalcOn = "Item Price";
            }

            // Queued at ContextIdle so validation stays off until the dispatcher has finished the
            // bindings and rendering of the new form.
            Application.Current!.Dispatcher.BeginInvoke(new Action(() =>
            {
                _suppressValidation = false;
            }), System.Windows.Threading.DispatcherPriority.ContextIdle);
        }

        /// <summary>
        /// Queued at Background priority so the navigation runs after the current handler or popup
        /// callback returns. Nothing happens when there is no page to go back to.
        /// </summary>
        private void backCmdExectute(object obj)
        {
            Application.Current!.Dispatcher.InvokeAsync(new Action(() =>
                {
                    if (NavigationService.Instance.CanGoBack)
                        NavigationService.Instance.GoBack();
                }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void updateCaptionLabel()
        {
            CaptionLabel = IsMarkupMode ? "Markup Caption" : "Discount Caption";
        }

        /// <summary>
        /// Old rows are unsubscribed before clearing so they no longer raise total updates. Every
        /// row is recreated blank and numbered from 1, and a count of 0 leaves the grid empty.
        /// </summary>
        private void initializeRows(int count)
        {
            foreach (var row in Rows)
            {
                row.PropertyChanged -= Row_PropertyChanged;
            }

            Rows.Clear();
            for (int i = 1; i <= count; i++)
            {
                var row = new DiscountRowViewModel { RowNumber = i };
                row.PropertyChanged += Row_PropertyChanged;
                Rows.Add(row);
            }

            OnPropertyChanged(nameof(TotalPostingSale));
            OnPropertyChanged(nameof(TotalPostingParty));
        }

        /// <summary>
        /// Rebuilds the grid to the parsed count. Non-numeric or non-positive values do nothing,
        /// and values above 5 are clamped, so "7" would build 5 rows.
        /// </summary>
        private void updateRowsBasedOnCount()
        {
            if (int.TryParse(NoOfDiscount, out int count))
            {
                if (count > 0)
                {
                    if (count > 5) count = 5;
                    initializeRows(count);
                }
            }
        }

        private void Row_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only changes to the posting amounts affect the totals, so other row edits raise no
            // total notifications.
            if (e.PropertyName == nameof(DiscountRowViewModel.PostingSale) ||
                e.PropertyName == nameof(DiscountRowViewModel.PostingParty))
            {
                OnPropertyChanged(nameof(TotalPostingSale));
                OnPropertyChanged(nameof(TotalPostingParty));
            }
        }

        /// <summary>
        /// Public so the view can call it directly. It returns true without checks while
        /// _suppressValidation is set. Beyond the blank check, the name rules are left to
        /// MasterValidatorService, which receives the master type, the new and old names and the
        /// mode.
        /// </summary>
        public bool validateName()
        {
            if (_suppressValidation) return true;
            if (string.IsNullOrWhiteSpace(Name))
            {
                showValidationMessage("Master name is blank");
                return false;
            }

            string err;
            if (!_validator.validateMasterName(_masterType, Name, _oldName, _mode, 0, out err, "Name"))
            {
                showValidationMessage(err);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks run in this order and stop at the first failure, so the user sees one message per
        /// save attempt.
        /// </summary>
        private bool validateInputs()
        {
            if (!validateName()) return false;
            if (!validateNoOfDiscount()) return false;
            if (!validateGridData()) return false;
            if (!validateProcessAtSaving()) return false;
            return true;
        }

        private bool validateNoOfDiscount()
        {
            string disType = IsMarkupMode ? "Markups" : "Discounts";
            if (!int.TryParse(NoOfDiscount, out int count) || count < 1 || count > 5)
            {
                showValidationMessage($"No. of {disType} can not be less than 1 and greater than 5.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// For the different-nature compound type, every row needs a nature, a caption, explicit
        /// posting choices, and a percentage base when its nature is Percentage. Other types only
        /// need an account head on rows that post. In both branches "Yes" or "Y" turns posting on
        /// and a head of "---" counts as not chosen. Row numbers in messages start at 1.
        /// </summary>
        private bool validateGridData()
        {
            string disType = IsMarkupMode ? "Markup" : "Discount";
            if (IsCompoundDiffNature)
            {
                for (int i = 0; i < Rows.Count; i++)
                {
                    var row = Rows[i];
                    int rowNo = i + 1;

                    if (string.IsNullOrWhiteSpace(row.NatureOfDiscount))
                    {
                        showValidationMessage($"Please specify the {disType} Nature at Row No. {rowNo}");
                        return false;
                    }

                    if (string.IsNullOrWhiteSpace(row.DiscountCaption))
                    {
                        showValidationMessage($"Please specify the {disType} Caption at Row No. {rowNo}");
                        return false;
                    }

                    // The nature is compared case-insensitively, and natures other than Percentage
                    // do not need ValueCalculatedOn.
                    if (row.NatureOfDiscount.Equals("Percentage", StringComparison.OrdinalIgnoreCase))
                    {
                        if (string.IsNullOrEmpty(row.ValueCalculatedOn) || row.ValueCalculatedOn == "---")
                        {
                            showValidationMessage($"Specify Percentage Basis in Entry at SNo. {rowNo}.");
                            return false;
                        }
                    }

                    if (string.IsNullOrWhiteSpace(row.PostInSaleAccount))
                    {
                        showValidationMessage($"Specify Post in Account(Y/N) in Entry at S.N. {rowNo}.");
                        return false;
                    }
                    if (row.PostInSaleAccount == "Yes" || row.PostInSaleAccount == "Y")
                    {
                        if (string.IsNullOrWhiteSpace(row.AccountHeadSale) || row.AccountHeadSale == "---")
                        {
                            showValidationMessage($"Specify Account Head To Post in Entry at S.N. {rowNo}.");
                            return false;
                        }
                    }

                    if (string.IsNullOrWhiteSpace(row.PostInPartyAccount))
                    {
                        showValidationMessage($"Specify Post in Party Account(Y/N) in Entry at S.N. {rowNo}.");
                        return false;
                    }
                    if (row.PostInPartyAccount == "Yes" || row.PostInPartyAccount == "Y")
                    {
                        if (string.IsNullOrWhiteSpace(row.AccountHeadParty) || row.AccountHeadParty == "---")
                        {
                            showValidationMessage($"Specify Party Account Head To Post in Entry at S.N. {rowNo}.");
                            return false;
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < Rows.Count; i++)
                {
                    var row = Rows[i];
                    int rowNo = i + 1;

                    if (row.PostInSaleAccount == "Yes" || row.PostInSaleAccount == "Y")
                    {
                        if (string.IsNullOrWhiteSpace(row.AccountHeadSale) || row.AccountHeadSale == "---")
                        {
                            showValidationMessage($"Specify Account Head To Post in Entry at S.N. {rowNo}.");
                            return false;
                        }
                    }

                    if (row.PostInPartyAccount == "Yes" || row.PostInPartyAccount == "Y")
                    {
                        if (string.IsNullOrWhiteSpace(row.AccountHeadParty) || row.AccountHeadParty == "---")
                        {
                            showValidationMessage($"Specify Party Account Head To Post in Entry at S.N. {rowNo}.");
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        private bool validateAgainstDataSource()
        {
            return true;
        }

        /// <summary>
        /// When any of the three stock accounting options is ticked, at least one row must post to
        /// a sale account head. Example: with issue and stock transfer ticked and visible, the
        /// message reads "There is no Account specified for Accounting in Material Issue/ Stock
        /// Transfer."
        /// </summary>
        private bool validateProcessAtSaving()
        {
            if (AffectAcinMI || AffectAcinMR || AffectAcinST)
            {
                bool hasSaleAccount = Rows.Any(r =>
                    (r.PostInSaleAccount == "Yes" || r.PostInSaleAccount == "Y") &&
                    !string.IsNullOrWhiteSpace(r.AccountHeadSale) &&
                    r.AccountHeadSale != "---");

                if (!hasSaleAccount)
                {
                    string message = "There is no Account specified for Accounting in";
                    // Becomes true once a name has been appended, so later names are joined with a
                    // slash. A name appears only for an option that is both ticked and visible.
                    bool first = false;

                    if (AffectAcinMI && IsMatIssueVisible) { message += " Material Issue"; first = true; }
                    if (AffectAcinMR && IsMatRcptVisible)
                    {
                        if (first) message += "/";
                        message += " Material Receipt"; first = true;
                    }
                    if (AffectAcinST && IsStkTransferVisible)
                    {
                        if (first) message += "/";
                        message += " Stock Transfer";
                    }
                    message += ".";

                    showValidationMessage(message);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Only one validation popup is shown at a time, and calls made while one is open are
        /// dropped.
        /// </summary>
        private void showValidationMessage(string message)
        {
            if (!_isShowingMessage)
            {
                _isShowingMessage = true;
                _popupService.ShowWarning("Validation Error", message, () => _isShowingMessage = false);
            }
        }

        #region CRUD ACTIONS

        /// <summary>
        /// DSType is 0 for simple, 1 for same-nature compound and 2 for different-nature compound.
        /// For the other types, every nature copies the form-level basis, percentage base and
        /// caption, so rows differ only in their posting settings. NoOfDisc is written only when
        /// the count parses. CalculateDiscOnAmt is written only for the different-nature type.
        /// </summary>
        private void populateDTO(DSMastDTO dto)
        {
            dto.Name = this.Name;

            if (IsSimpleDiscount) dto.DSType = 0;
            else if (IsCompoundSameNature) dto.DSType = 1;
            else if (IsCompoundDiffNature) dto.DSType = 2;

            if (int.TryParse(NoOfDiscount, out int nod))
                dto.NoOfDisc = nod;

            if (IsCompoundDiffNature)
                dto.CalculateDiscOnAmt = CalculateDiscountOnAmount;

            dto.DSNatures = new List<DSMastDTO.DSNature>();

            foreach (var row in Rows)
            {
                var nature = new DSMastDTO.DSNature();

                if (IsCompoundDiffNature)
                {
                    nature.DiscountBasis = str2DiscountBasis(row.NatureOfDiscount);

                    nature.DiscountPerBasis = str2PercentageBasis(row.ValueCalculatedOn);
                    nature.DiscountCaption = row.DiscountCaption;
                }
                else
                {
                    nature.DiscountBasis = str2DiscountBasis(SelectedBasis);

                    nature.DiscountPerBasis = str2PercentageBasis(SelectedPercentageCalcOn);
                    nature.DiscountCaption = DiscountCaption;
                }

                nature.PostInAccount = (row.PostInSaleAccount == "Yes" || row.PostInSaleAccount == "Y");
                // A missing account head is stored as "---", the marker the grid uses for none.
                nature.AccHeadToPost = row.AccountHeadSale ?? "---";

                nature.PostInPartyAccount = (row.PostInPartyAccount == "Yes" || row.PostInPartyAccount == "Y");
                nature.PartyAccHeadToPost = row.AccountHeadParty ?? "---";

                nature.AffectCostOfGoods = (row.AffectsCost == "Yes" || row.AffectsCost == "Y");

                dto.DSNatures.Add(nature);
            }

            // A stock accounting flag is saved only when its option is visible and ticked and some
            // nature has a sale account head. Unlike validateProcessAtSaving, this test looks only
            // at the head, not at whether the row posts.
            bool anyAccHead = dto.DSNatures.Any(n => !string.IsNullOrEmpty(n.AccHeadToPost) && n.AccHeadToPost != "---");
            dto.AccinMatIssue = IsMatIssueVisible && AffectAcinMI && anyAccHead;
            dto.AccInMatRcpt = IsMatRcptVisible && AffectAcinMR && anyAccHead;
            dto.AccInStkTransfer = IsStkTransferVisible && AffectAcinST && anyAccHead;
        }

        /// <summary>
        /// Accepts both label sets: the BasisList entries with trailing periods and the
        /// NatureOfDiscountList entries without. Unknown text, including null, maps to 0, the same
        /// code as absolute amount. Example: "Per Packaging Qty." and "Per Packaging Qty" both give
        /// 5, and 4 is never produced.
        /// </summary>
        private int str2DiscountBasis(string basis)
        {
            switch (basis)
            {
                case "Absolute Amount":
                case "Absolute Amt": return 0;
                case "Percentage": return 1;
                case "Per Main Qty":
                case "Per Main Qty.": return 2;
                case "Per Alt. Qty":
                case "Per Alt. Qty.": return 3;
                case "Per Packaging Qty":
                case "Per Packaging Qty.": return 5;
                default: return 0;
            }
        }

        /// <summary>
        /// Unknown or empty text, including "---", gives 0, which percentageBasis2Str reads back as
        /// "Item Price".
        /// </summary>
        private int str2PercentageBasis(string percBasis)
        {
            switch (percBasis)
            {
                case "Item MRP": return 1;
                case "Item Price": return 2;
                case "Item Amount": return 5; // as per below logic, Item Amount is 5
                case "Item List Price": return 7; // as per below logic, Item List Price is 7
                default: return 0;
            }
        }

        /// <summary>
        /// Produces the grid labels from NatureOfDiscountList. Codes 4 and 5 both read as packaging
        /// quantity, and any unknown code reads as "Percentage".
        /// </summary>
        private string discountBasis2Str(int basis)
        {
            switch (basis)
            {
                case 0: return "Absolute Amt";
                case 1: return "Percentage";
                case 2: return "Per Main Qty";
                case 3: return "Per Alt. Qty";
                case 4:
                case 5: return "Per Packaging Qty";
                default: return "Percentage";
            }
        }

        /// <summary>
        /// Reverses str2PercentageBasis and also reads 3 as item amount and 4 as list price. A 0 or
        /// any unknown code comes back as "Item Price".
        /// </summary>
        private string percentageBasis2Str(int percBasis)
        {
            switch (percBasis)
            {
                case 1: return "Item MRP";
                case 2: return "Item Price";
                case 3:
                case 5: return "Item Amount";
                case 4:
                case 7: return "Item List Price";
                default: return "Item Price";
            }
        }

        /// <summary>
        /// Uses the same codes as discountBasis2Str but returns the BasisList labels with trailing
        /// periods, so the loaded value matches an entry of the form-level list.
        /// </summary>
        private string discountBasis2StrForForm(int basis)
        {
            switch (basis)
            {
                case 0: return "Absolute Amount";
                case 1: return "Percentage";
                case 2: return "Per Main Qty.";
                case 3: return "Per Alt. Qty.";
                case 4:
                case 5: return "Per Packaging Qty.";
                default: return "Percentage";
            }
        }

        /// <summary>
        /// Used both to load a saved record and to fill a copy. The type is set before the count
        /// because the type setter changes the count and rows itself. The saved natures then
        /// rebuild the grid, so the final row count follows the number of natures rather than
        /// NoOfDisc.
        /// </summary>
        public void loadFieldsFromDTO(DSMastDTO dto)
        {
            Name = dto.Name;
            // Emptying the grid first means the count change made by the type setter finds no
            // rows, so it cannot prompt about the previous record's row data.
            initializeRows(0);
            if (IsMarkupMode)
            {
                if (dto.DSType == 0) SelectedDiscountType = "Simple Markup";
                else if (dto.DSType == 1) SelectedDiscountType = "Compound Markup with Same Nature";
                else if (dto.DSType == 2) SelectedDiscountType = "Compound Markup with Different Nature";
            }
            else
            {
                if (dto.DSType == 0) SelectedDiscountType = "Simple Discount";
                else if (dto.DSType == 1) SelectedDiscountType = "Compound Discount with Same Nature";
                else if (dto.DSType == 2) SelectedDiscountType = "Compound Discount with Different Nature";
            }

            int NoOfDisc = dto.NoOfDisc;
            // An out-of-range saved count falls back to the current count if that is valid, and
            // otherwise to 1. Example: a saved 0 with the form showing "5" gives 5. If the current
            // text does not parse, TryParse yields 0 and the result is 1.
            if (NoOfDisc < 1 || NoOfDisc > 5)
            {
                int.TryParse(NoOfDiscount, out NoOfDisc);
                if (NoOfDisc < 1 || NoOfDisc > 5)
                    NoOfDisc = 1;
            }
            NoOfDiscount = NoOfDisc.ToString();
            // Setting an unchanged count does not rebuild rows, so this makes sure the counted
            // rows exist.
            if (Rows.Count == 0)
                updateRowsBasedOnCount();

            AffectAcinMI = dto.AccinMatIssue;
            AffectAcinMR = dto.AccInMatRcpt;
            AffectAcinST = dto.AccInStkTransfer;

            if (dto.DSType == 2)
                CalculateDiscountOnAmount = dto.CalculateDiscOnAmt;

            if (dto.DSNatures != null && dto.DSNatures.Count > 0)
            {
                var firstNature = dto.DSNatures.First();

                // For types other than different-nature, every nature carries the same form-level
                // values, so the first nature supplies them.
                if (dto.DSType != 2)
                {
                    SelectedBasis = discountBasis2StrForForm(firstNature.DiscountBasis);
                
                    SelectedPercentageCalcOn = percentageBasis2Str(firstNature.DiscountPerBasis);
                
                    DiscountCaption = firstNature.DiscountCaption;
                }

                initializeRows(dto.DSNatures.Count);
                for (int i = 0; i < dto.DSNatures.Count; i++)
                {
                    var nature = dto.DSNatures[i];
                    if (dto.DSType == 2)
                    {
                        Rows[i].DiscountCaption = nature.DiscountCaption;
                        Rows[i].NatureOfDiscount = discountBasis2Str(nature.DiscountBasis);
                        Rows[i].ValueCalculatedOn = percentageBasis2Str(nature.DiscountPerBasis);
                    }
                    Rows[i].PostInSaleAccount = nature.PostInAccount ? "Yes" : "No";
                    Rows[i].AccountHeadSale = nature.AccHeadToPost;

                    Rows[i].PostInPartyAccount = nature.PostInPartyAccount ? "Yes" : "No";
                    Rows[i].AccountHeadParty = nature.PartyAccHeadToPost;

                    Rows[i].AffectsCost = nature.AffectCostOfGoods ? "Yes" : "No";

                    // Copies the account heads into the posting columns. Resetting the posting
                    // amounts to "0" also fires total updates through Row_PropertyChanged.
                    Rows[i].AccountPosting = nature.AccHeadToPost;
                    Rows[i].AccountParty = nature.PartyAccHeadToPost;
                    Rows[i].PostingSale = "0";
                    Rows[i].PostingParty = "0";
                }
            }
        }

        /// <summary>
        /// When no record is found under the name, the form keeps its current contents.
        /// </summary>
        private void loadData(string name)
        {
            DSMastDTO? dto = _service.getDSMastByName(_masterType, name);
            if (dto != null)
            {
                loadFieldsFromDTO(dto);
            }
        }

        /// <summary>
        /// Checks run in this order: create or modify permission for the master type,
        /// HoBoMasterRights when modifying, then the grid sync, validation and saving. Any refusal
        /// stops the save before the DTO is built.
        /// </summary>
        private void save(object obj)
        {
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
            // When HoBoMasterRights refuses, this method returns without a message of its own.
            if (_mode == 2 && !Presentation.Services.HoBoMasterRights.canSaveModify(_masterType, _oldName))
                return;

            SyncGridData?.Invoke();

            if (!validateInputs()) return;
            if (!validateAgainstDataSource()) return;

            string errorMsg = "";
            var dto = new DSMastDTO();
            populateDTO(dto);

            bool success = false;
            short mType = _masterType;
            // Mode 1 inserts a new record. Otherwise the record stored under _oldName is modified,
            // so a renamed record is still found by its old name.
            if (_mode == 1)
            {
                success = _service.saveDSMast(mType, dto, ref errorMsg);
            }
            else
            {
                success = _service.modifyDSMast(mType, _oldName, dto, ref errorMsg);
            }

            if (success)
            {
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;

                    if (_mode == 2)
                    {
                        string disType = IsMarkupMode ? "Markup" : "Discount Master";
                        // Validation is turned off so that leaving the form after the popup
                        // triggers no name checks.
                        _suppressValidation = true;
                        _popupService.ShowSuccess("Success", $"{disType} modified successfully!",
                            () => { _isShowingMessage = false; backCmdExectute(obj); });
                    }
                    else
                    {
                        // The flag is cleared at once, so this branch's success popup does not
                        // block later messages.
                        _isShowingMessage = false;
                        // If the captured return callback accepts the new name, the form goes back
                        // without a success popup. Otherwise the popup's close clears the form for
                        // the next entry and asks the view to focus the name.
                        if (MasterFormHelper.InvokeMasterCreatedCallback(_masterReturn, Name))
                        {
                            backCmdExectute(obj);
                            return;
                        }
                        string disType = IsMarkupMode ? "Markup" : "Discount Master";
                        _popupService.ShowSuccess("Success", $"{disType} saved successfully!",
                    () =>
                    {
                        clearFields();
                        FocusNameRequested?.Invoke(this, EventArgs.Empty);
                    });
                    }
                }
            }
            else
            {
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    _popupService.ShowError("Error", $"Error saving: {errorMsg}", () => _isShowingMessage = false);
                }
            }
        }

        /// <summary>
        /// Resets only the form-level fields. The empty type matches none of the type branches, so
        /// NoOfDiscount and the rows keep their current values.
        /// </summary>
        private void clearFields()
        {
            Name = string.Empty;
            CalculateDiscountOnAmount = false;
            AffectAcinMI = false;
            AffectAcinMR = false;
            AffectAcinST = false;

            SelectedDiscountType = "";
            SelectedBasis = "";
            SelectedPercentageCalcOn = "";
            DiscountCaption = IsMarkupMode ? "Markup" : "Discount";
        }
        #endregion

        #region IKeyHandler

        public string FormTag => "MASTER";
        public int FormState => 0;
        /// <summary>
        /// Any mode other than 2 is reported as add.
        /// </summary>
        int IKeyHandler.InputMode => _mode == 2 ? 2 : 1; // Add = 1, Modify = 2
        private bool _keyPressed;
        public bool KeyPressed { get => _keyPressed; set => _keyPressed = value; }
        /// <summary>
        /// Copy, previous and next need an existing record, so they are enabled only while
        /// modifying.
        /// </summary>
        public bool AllowCopyRec => _mode == 2;
        public bool AllowPrevRec => _mode == 2;
        public bool AllowNextRec => _mode == 2;
        public bool AllowPrintRec => false;
        public bool IsPopupOpen => false;

        public void saveRec()
        {
            save(null);
        }

        /// <summary>
        /// The delete permission and HoBoMasterRights are checked before the mode. Only a record
        /// being modified can be deleted, so in create mode the method returns after the rights
        /// checks without a message.
        /// </summary>
        public void deleteRec()
        {
            if (!MasterPolicy.canDelete(_masterType)())
            {
                PopupService.Instance.ShowError("Can't Proceed !!", "You are not allowed to delete this master.");
                return;
            }

            if (!Presentation.Services.HoBoMasterRights.canDelete(_masterType, _oldName))
                return;

            if (_mode != 2)
                return;

            DSMastDTO? dsMast = _service.getDSMastByName(_masterType, _oldName);
            if (dsMast == null)
                return;

            // The stored TmpCode is used when positive, and otherwise the code is looked up from
            // the name. A code of 0 or less ends the delete without a message.
            int code = dsMast.TmpCode > 0
                        ? dsMast.TmpCode
                        : CommonFnc.masterName2Code(_oldName, _masterType);

            if (code <= 0)
                return;

            // Check transaction exist
            string msg = "";
            var masterService = new MasterService();

            // A master that still has transactions is refused, with the service's message when it
            // supplies one.
            if (masterService.isTranExistForMaster(code, _masterType, ref msg))
            {
                _popupService.ShowError(
                    "Cannot Delete",
                    string.IsNullOrEmpty(msg) ? "Transactions exist for this master." : msg);
                return;
            }

            PopupService.Instance.ShowMessageWithResult(
                Presentation.ViewModels.MessageBoxType.Attention,
                "Delete ?",
                "Delete this master ?",
                "Yes",
                "No",
                result =>
                {
                    // Deletion is by code. On success the view is asked to close through
                    // RequestClose once the popup is dismissed, and on failure the service's error
                    // text is shown.
                    if (result == 1)
                    {
                        string errMsg = "";

                        if (new MasterService().deleteMasterByCode(code, ref errMsg))
                        {
                            _popupService.ShowSuccess(
                                "Deleted",
                                "Deleted successfully.",
                                () =>
                                {
                                    RequestClose?.Invoke(this, EventArgs.Empty);
                                });
                        }
                        else
                        {
                            _popupService.ShowError("Delete Failed", errMsg);
                        }
                    }
                });
        }

        public void quitRec()
        {
        }

        /// <summary>
        /// Only an existing record can be copied, and codes from 1 to 999 are refused as
        /// pre-defined masters. The copy is a new create-mode form with no old name, filled from
        /// the saved record including its name, so saving it inserts a new record. The current form
        /// is popped before the copy is pushed, so the copy takes its place in the navigation
        /// history.
        /// </summary>
        public void copyRec()
        {
            if (_mode != 2 || string.IsNullOrEmpty(_oldName)) return;

            long tmpCode = MasterHelper.masterName2CodeIfExist(_oldName, _masterType);
            if (tmpCode > 0 && tmpCode < 1000)
            {
                PopupService.Instance.ShowError("Can't Duplicate !", "Pre-defined masters can not be copied.");
                return;
            }

            DSMastDTO? nature = _service.getDSMastByName(_masterType, _oldName);
            if (nature == null) return;

            var newView = new DiscountMaster(_masterType, 1, "");
            ((DiscountMasterViewModel)newView.DataContext).loadFieldsFromDTO(nature);

            NavigationService.Instance.GoBack();
            NavigationService.Instance.NavigateTo(newView);
        }

        /// <summary>
        /// Asks the service for the neighbouring code, where 0 means there is none, then turns the
        /// code into a name and loads it. _oldName then takes the loaded Name, so later saves,
        /// deletes and navigation refer to the record now shown. If loading finds nothing, the form
        /// keeps its contents and _oldName takes the current Name.
        /// </summary>
        public void prevRec()
        {
            if (_mode != 2 || string.IsNullOrEmpty(_oldName)) return;

            var masterService = new MasterService();
            long tmpCode = masterService.getPrevMaster(_oldName, _masterType);

            if (tmpCode != 0)
            {
                string prevName = CommonFnc.masterCode2Name((int)tmpCode);
                if (!string.IsNullOrEmpty(prevName))
                {
                    loadData(prevName);
                    _oldName = Name;
                }
            }
            else
            {
                _popupService.ShowWarning("Navigation", "No more previous records.");
            }
        }

        /// <summary>
        /// Works like prevRec in the other direction, with 0 meaning no record and the same update
        /// of _oldName.
        /// </summary>
        public void nextRec()
        {
            if (_mode != 2 || string.IsNullOrEmpty(_oldName)) return;

            var masterService = new MasterService();
            long tmpCode = masterService.getNextMaster(_oldName, _masterType);

            if (tmpCode != 0)
            {
                string nextName = CommonFnc.masterCode2Name((int)tmpCode);
                if (!string.IsNullOrEmpty(nextName))
                {
                    loadData(nextName);
                    _oldName = Name;
                }
            }
            else
            {
                _popupService.ShowWarning("Navigation", "No more next records.");
            }
        }

        public void printRec()
        {
        }
        #endregion
    }
}
