using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Input;
using Controller.Constants;
using Controller.Helpers;
using Presentation.Commands;
using Presentation.Views;

namespace Presentation.ViewModels
{
    /// <summary>
    /// View model of the parameterized stock options page (Config_ParameterOptions), opened as a
    /// popup by the inventory configuration (CompConfigInvViewModel), which seeds it and takes the
    /// result from RequestClose. Configure opens the stock parameter page (Config_StockParam) in
    /// this page's overlay; its parameter details come back with the other options.
    /// Codes of the lists are their positions: adjustment warning 0 Allow, 1 Don't Allow, 2 Allow
    /// with Warning; mode 0 Automatic, 1 Manual; format 0 Alpha-numeric, 1 Numeric.
    /// </summary>
    public class Config_ParameterOptionsViewModel : INotifyPropertyChanged
    {
        private readonly bool _isPopupMode;
        private List<StockParamDetail> _stockParamCol = new List<StockParamDetail>();

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<ParameterOptionsCloseEventArgs> RequestClose;
        /// <summary>Raised when the nested page in the overlay is closed.</summary>
        public event EventHandler NestedPopupDismissed;

        public TopBarMenuMasterViewModel TopMenu { get; }
        public ICommand SaveCommand { get; }
        public ICommand ConfigureCommand { get; }

        public ObservableCollection<string> AdjWarningList { get; } = new ObservableCollection<string>
            { CommonFnc.BCN_NEG_STOCK_ALLOW, CommonFnc.BCN_NEG_STOCK_DONT_ALLOW, CommonFnc.BCN_NEG_STOCK_ALLOW_WITH_WARNING };
        public ObservableCollection<string> ModeList { get; } = new ObservableCollection<string>
            { CommonFnc.BCN_GENERATION_MODE_AUTOMATIC_TEXT, CommonFnc.BCN_GENERATION_MODE_MANUAL_TEXT };
        public ObservableCollection<string> BCNFormatList { get; } = new ObservableCollection<string>
            { CommonFnc.BCN_FORMAT_ALPHANUMERIC_TEXT, CommonFnc.BCN_FORMAT_NUMERIC_TEXT };
        public ObservableCollection<string> BasisList { get; } = new ObservableCollection<string>
            { CommonFnc.BCN_GENERATION_BASIS_CONTINUOUS_TEXT, CommonFnc.BCN_GENERATION_BASIS_ITEM_PARAM_TEXT };
        public ObservableCollection<string> BCNSourceDeletionList { get; } = new ObservableCollection<string>
            { CommonFnc.BCN_NEG_STOCK_ALLOW, CommonFnc.BCN_NEG_STOCK_DONT_ALLOW, CommonFnc.BCN_NEG_STOCK_ALLOW_WITH_WARNING };

        public Config_ParameterOptionsViewModel(bool isPopupMode = false)
        {
            _isPopupMode = isPopupMode;
            TopMenu = new TopBarMenuMasterViewModel
            {
                TitleText = "Parameterized Details",
                UsedForListing = false,
                BackCommand = new RelayCommand(_ => close(false))
            };
            SaveCommand = new RelayCommand(_ => save());
            ConfigureCommand = new RelayCommand(_ => openStockParam());
        }

        private string _noOfParameters = "1";
        public string NoOfParameters { get => _noOfParameters; set => set(ref _noOfParameters, value); }
        private bool _isAlternateUnitsEnabled;
        public bool IsAlternateUnitsEnabled { get => _isAlternateUnitsEnabled; set => set(ref _isAlternateUnitsEnabled, value); }
        private bool _isParameterAdjDropdown;
        public bool IsParameterAdjDropdown { get => _isParameterAdjDropdown; set => set(ref _isParameterAdjDropdown, value); }
        private bool _isPickParameterDropdown;
        public bool IsPickParameterDropdown { get => _isPickParameterDropdown; set => set(ref _isPickParameterDropdown, value); }
        private bool _isMRP;
        public bool IsMRP { get => _isMRP; set => set(ref _isMRP, value); }
        private bool _isSalesPrice;
        public bool IsSalesPrice { get => _isSalesPrice; set => set(ref _isSalesPrice, value); }
        private bool _isGroupStockBySalesPrice;
        public bool IsGroupStockBySalesPrice { get => _isGroupStockBySalesPrice; set => set(ref _isGroupStockBySalesPrice, value); }
        private bool _isTranPrice;
        public bool IsTranPrice { get => _isTranPrice; set => set(ref _isTranPrice, value); }
        private bool _isDiscount;
        public bool IsDiscount { get => _isDiscount; set => set(ref _isDiscount, value); }
        private bool _isMarkup;
        public bool IsMarkup { get => _isMarkup; set => set(ref _isMarkup, value); }
        private bool _isAllocateFullQty;
        public bool IsAllocateFullQty { get => _isAllocateFullQty; set => set(ref _isAllocateFullQty, value); }
        private bool _isGroupStockByAltQty;
        public bool IsGroupStockByAltQty { get => _isGroupStockByAltQty; set => set(ref _isGroupStockByAltQty, value); }
        private bool _isDisallowNegativeParams;
        public bool IsDisallowNegativeParams { get => _isDisallowNegativeParams; set => set(ref _isDisallowNegativeParams, value); }
        private string _selectedAdjWarning;
        public string SelectedAdjWarning { get => _selectedAdjWarning; set => set(ref _selectedAdjWarning, value); }
        private string _selectedBCNSourceDeletion;
        public string SelectedBCNSourceDeletion { get => _selectedBCNSourceDeletion; set => set(ref _selectedBCNSourceDeletion, value); }
        private bool _isBarcodeEnabled;
        public bool IsBarcodeEnabled { get => _isBarcodeEnabled; set { if (set(ref _isBarcodeEnabled, value)) updateBarcodeVisibility(); } }
        private bool _isUniqueBCN;
        public bool IsUniqueBCN { get => _isUniqueBCN; set => set(ref _isUniqueBCN, value); }
        private bool _isDuplicateBCN;
        public bool IsDuplicateBCN { get => _isDuplicateBCN; set => set(ref _isDuplicateBCN, value); }
        private bool _isMultipleMRP;
        public bool IsMultipleMRP { get => _isMultipleMRP; set => set(ref _isMultipleMRP, value); }
        private bool _isBCNImage;
        public bool IsBCNImage { get => _isBCNImage; set => set(ref _isBCNImage, value); }
        private string _selectedMode;
        public string SelectedMode { get => _selectedMode; set { if (set(ref _selectedMode, value)) updateBarcodeVisibility(); } }
        private string _prefix = "";
        public string Prefix { get => _prefix; set => set(ref _prefix, value); }
        private string _bcnLength = "";
        public string BcnLength { get => _bcnLength; set => set(ref _bcnLength, value); }
        private string _selectedBCNFormat;
        public string SelectedBCNFormat { get => _selectedBCNFormat; set => set(ref _selectedBCNFormat, value); }
        private string _selectedStructure = "";
        public string SelectedStructure { get => _selectedStructure; set => set(ref _selectedStructure, value); }
        private string _selectedBasis;
        public string SelectedBasis { get => _selectedBasis; set { if (set(ref _selectedBasis, value)) updateBarcodeVisibility(); } }

        private bool _isBarcodeSectionVisible;
        /// <summary>The barcode fields show only with barcode generation on.</summary>
        public bool IsBarcodeSectionVisible { get => _isBarcodeSectionVisible; private set => set(ref _isBarcodeSectionVisible, value); }
        private bool _isAutoFieldsVisible;
        /// <summary>Prefix, length and format apply to automatic generation only.</summary>
        public bool IsAutoFieldsVisible { get => _isAutoFieldsVisible; private set => set(ref _isAutoFieldsVisible, value); }
        private bool _isStructureVisible;
        /// <summary>The structure applies to generation on the item parameter values.</summary>
        public bool IsStructureVisible { get => _isStructureVisible; private set => set(ref _isStructureVisible, value); }

        private bool _isPopupOverlayOpen;
        public bool IsPopupOverlayOpen { get => _isPopupOverlayOpen; set => set(ref _isPopupOverlayOpen, value); }
        private Page _currentPopupPage;
        public Page CurrentPopupPage { get => _currentPopupPage; set => set(ref _currentPopupPage, value); }

        public string GetAdjWarningName(int code) => nameAt(AdjWarningList, code);
        public string GetBCNSourceDeletionName(int code) => nameAt(BCNSourceDeletionList, code);
        public string GetModeName(int code) => nameAt(ModeList, code);
        public string GetBCNFormatName(int code) => nameAt(BCNFormatList, code);

        /// <summary>The parameter details the stock parameter page edits (kept as given; null is empty).</summary>
        public void SetStockParamCol(List<StockParamDetail> stockParamCol)
        {
            _stockParamCol = stockParamCol ?? new List<StockParamDetail>();
        }

        public void updateBarcodeVisibility()
        {
            IsBarcodeSectionVisible = IsBarcodeEnabled;
            IsAutoFieldsVisible = IsBarcodeEnabled && codeOf(ModeList, SelectedMode) == 0;
            IsStructureVisible = IsBarcodeEnabled && SelectedBasis == CommonFnc.BCN_GENERATION_BASIS_ITEM_PARAM_TEXT;
        }

        public void ClosePopup()
        {
            IsPopupOverlayOpen = false;
            CurrentPopupPage = null;
            NestedPopupDismissed?.Invoke(this, EventArgs.Empty);
        }

        private void openStockParam()
        {
            int count = parseInt(NoOfParameters);
            if (count < 1) count = 1;
            var page = new Config_StockParam(count, true);
            if (page.DataContext is Config_StockParamViewModel vm)
            {
                vm.loadFromStockParamCol(_stockParamCol);
                vm.RequestClose += (s, e) =>
                {
                    if (e.Saved) _stockParamCol = e.StockParamCol ?? new List<StockParamDetail>();
                    ClosePopup();
                };
            }
            CurrentPopupPage = page;
            IsPopupOverlayOpen = true;
        }

        private void save()
        {
            int noOfParams = parseInt(NoOfParameters);
            if (noOfParams < 1)
            {
                Services.PopupService.Instance.ShowWarning("Validation", "Number of Parameters can not be zero.");
                return;
            }
            if (IsBarcodeEnabled && codeOf(ModeList, SelectedMode) == 0)
            {
                int len = parseInt(BcnLength);
                if (len < 5)
                {
                    Services.PopupService.Instance.ShowWarning("Validation", "Minimum no. of characters for Barcode No. field is 5.");
                    return;
                }
            }
            close(true);
        }

        private void close(bool saved)
        {
            if (!saved)
            {
                RequestClose?.Invoke(this, new ParameterOptionsCloseEventArgs { Saved = false });
                return;
            }
            RequestClose?.Invoke(this, new ParameterOptionsCloseEventArgs
            {
                Saved = true,
                NoOfParameters = parseInt(NoOfParameters),
                IsParameterAdjDropdown = IsParameterAdjDropdown,
                IsPickParameterDropdown = IsPickParameterDropdown,
                IsMRP = IsMRP,
                IsSalesPrice = IsSalesPrice,
                IsGroupStockBySalesPrice = IsGroupStockBySalesPrice,
                IsTranPrice = IsTranPrice,
                IsDiscount = IsDiscount,
                IsMarkup = IsMarkup,
                IsAllocateFullQty = IsAllocateFullQty,
                IsGroupStockByAltQty = IsGroupStockByAltQty,
                IsDisallowNegativeParam = IsDisallowNegativeParams,
                SelectedAdjWarningCode = Math.Max(0, codeOf(AdjWarningList, SelectedAdjWarning)),
                SelectedBCNSourceDeletionCode = Math.Max(0, codeOf(BCNSourceDeletionList, SelectedBCNSourceDeletion)),
                IsBarcodeEnabled = IsBarcodeEnabled,
                IsUniqueBCN = IsUniqueBCN,
                IsDuplicateBCN = IsDuplicateBCN,
                IsMultipleMRP = IsMultipleMRP,
                IsBCNImage = IsBCNImage,
                SelectedModeCode = Math.Max(0, codeOf(ModeList, SelectedMode)),
                Prefix = Prefix ?? "",
                BcnLength = parseInt(BcnLength),
                SelectedBCNFormatCode = Math.Max(0, codeOf(BCNFormatList, SelectedBCNFormat)),
                SelectedStructure = SelectedStructure ?? "",
                SelectedBasis = SelectedBasis ?? "",
                StockParamCol = _stockParamCol
            });
        }

        private static string nameAt(IList<string> list, int code) => code >= 0 && code < list.Count ? list[code] : list[0];
        private static int codeOf(IList<string> list, string name) => list.IndexOf(name ?? "");
        private static int parseInt(string s) => int.TryParse((s ?? "").Trim(), out int v) ? v : 0;

        private bool set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            return true;
        }
    }
}
