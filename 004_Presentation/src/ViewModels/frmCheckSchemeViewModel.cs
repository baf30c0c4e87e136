/*
 * Builds the data behind a scheme-check window from a voucher's items, BS entries and candidate
 * voucher schemes. It lists each item with its applied scheme, quantity, unit, price and discount,
 * then tries the voucher-level schemes and shows the bill amount before and after them.
 * Construction with data runs InitializeFromData in a fixed order: it copies the BS entries into a
 * working list, builds the item grid, evaluates the voucher schemes (bill scheme, item-wise
 * discount, free item), then sets the other-amount and final-amount labels. BS amounts and running
 * totals live in shared fields and in the working lists _newItemCol and _newBSCol, which the
 * calculation helpers read, so the call order matters. The Apply command runs only while
 * HasBenefit is true; it copies the working lists back into the input DTO and marks the entry
 * done, while Quit only clears that flag, and both then raise RequestClose.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Linq;
using System.Windows.Input;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    public class frmCheckSchemeViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The caller's data object, read throughout and written back by SaveRec and QuitRec;
        /// several branches also change its VchSchemeInfo, BS entries and items in place while the
        /// window is being built.
        /// </summary>
        private CheckSchemeDataDTO _inputData;
        private SchemeApplicationService _schemeService;
        private OtherServices _otherServices = new OtherServices();

        // Total Quantity Variables
        private double m_TotalMainQty;
        /// <summary>
        /// The main and alt. quantity totals are filled by UpdateTotalQty from the kept items and
        /// read by UpdateBSAmt for the quantity bases of a BS amount.
        /// </summary>
        private double m_TotalAltQty;
        private double m_TotalQty;
        /// <summary>
        /// The free-quantity totals are reset and summed only while free quantity is enabled;
        /// otherwise they keep their previous values.
        /// </summary>
        private double m_TotalFreeMainQty;
        private double m_TotalFreeAltQty;
        private double m_TotalFreeQty;

        // Money Variables
        private double m_TotalItemAmt;           // Gross amt .: Sum of item amount before applying discount
        /// <summary>
        /// Filled from each row's own Amt by UpdateTotalItemAmt and used as the starting value for
        /// both m_TotalAmt and m_PartyAmt.
        /// </summary>
        private double m_TotalItemAmtForVchSM;   // Total Amt.: Sum of item amount after applying discounts
        private double m_TotalDiscAmt;           // (-)SMCharges : Total Discounts
        private double m_TotalMarkupAmt;         // Total MarkupAmt
        private double m_TotalTaxAmt;            // Sum of Tax Amounts.
        private double m_TotalItemMRP;
        private double m_TotalItemMRPWithFreeQty;

        // VchSM Money Variables
        private double m_TotalAmt;               // Total amt on which VchSM has to be applied
        /// <summary>
        /// Moves only with BS entries whose master allows party adjustment for the voucher type; it
        /// becomes the before-scheme amount when voucher scheme data exists.
        /// </summary>
        private double m_PartyAmt;               // Party amount

        /// <summary>
        /// Both amount labels read m_TotalNewAmt and m_FinalAmt as they stand, so these are set
        /// before each UpdateTotalAmtLabel call.
        /// </summary>
        private double m_TotalNewAmt;            // Amount displayed before applying BS
        private double m_BSAmt;                   // Amount of Bill scheme data
        private double m_FinalAmt;               // Final money amount after applying all BS.
        /// <summary>
        /// Set only when an applied bill scheme is already present in the BS entries; it then holds
        /// the bill amount made up of the entries above that row.
        /// </summary>
        private double m_tmpBillAmt;             // Temp var to update BS
        /// <summary>
        /// Holds references to the caller's item objects, so discount and scheme changes made here
        /// show on them too; the free item of an IncreaseFreeQty scheme is appended to it.
        /// </summary>
        private readonly List<ItemDetail> _newItemCol = new List<ItemDetail>();  // Contains all data of item grid

        /// <summary>
        /// The 1-based position of the BS row being placed. UpdateBSPercentVals uses it, for a
        /// fixed-amount BS, to total the bill up to that row, so callers set it before calling.
        /// </summary>
        private int m_BSRow;                     // BS Processing var
        private int m_VchType;
        private STPTMastDTO m_StPtMast;

        /// <summary>
        /// The working copy of the BS entries that CalculateBillAmtWithBS and CalculateFinalBillAmt
        /// total; several branches refill it from the input BS entries and share their objects.
        /// </summary>
        private readonly List<BSDetail> _newBSCol = new List<BSDetail>();        // Contains all data of BS grid
        private bool m_BillAmtChanged;

        // Display Properties
        private bool _showSchemeLabels;
        /// <summary>
        /// Defaults to visible; InitializeFromData hides it when the voucher configuration is
        /// absent, item-wise discount is off, or the item-wise discount type is 3.
        /// </summary>
        public bool ShowDiscountColumn { get => _showDiscountColumn; set { _showDiscountColumn = value; OnPropertyChanged(nameof(ShowDiscountColumn)); } }
        private bool _showDiscountColumn = true;
        private string _schemeInfoText = "";
        private string _schemeAmountText = "";
        private string _schemeApplicableText = "";
        private string _amountBeforeSchemeLabel = "";
        private string _amountBeforeSchemeText = "";
        private string _amountAfterSchemeLabel = "";
        private string _amountAfterSchemeText = "";
        private string _finalBillAmountLabel = "";
        private string _finalBillAmountText = "";
        private bool _hasBenefit;

        /// <summary>
        /// Without data the view model only builds its commands and menu; SaveRec and QuitRec then
        /// do nothing and GetData returns null.
        /// </summary>
        public frmCheckSchemeViewModel() : this(null) { }
        public frmCheckSchemeViewModel(CheckSchemeDataDTO data)
        {
            _inputData = data;
            _schemeService = new SchemeApplicationService();
            SchemeRows = new List<SchemeRow>();

            // Created before InitializeFromData, so HasBenefit changes made during initialization
            // already reach this command; Apply can run only while HasBenefit is true.
            ApplySchemeCommand = new RelayCommand(applyScheme, _ => HasBenefit);
            QuitCommand = new RelayCommand(quit);
            // The top bar's back action runs the same quit path as QuitCommand.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Scheme Info",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(quit),
                }
            };

            // InitializeFromData is called only here, so the grid and the amounts are worked out
            // once per instance.
            if (_inputData != null)
                InitializeFromData();
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>
        /// Raised after Apply or Quit has recorded its outcome on the input data.
        /// </summary>
        public event EventHandler RequestClose;

        /// <summary>
        /// "Item , Scheme Applied, Qty, UOM, List Price, Disc %" displayed in window
        /// </summary>
        public List<SchemeRow> SchemeRows { get; private set; }

        /// <summary>
        /// These setters raise PropertyChanged on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public string SchemeInfoText { get => _schemeInfoText; set { _schemeInfoText = value; OnPropertyChanged(nameof(SchemeInfoText)); } }
        public string SchemeAmountText { get => _schemeAmountText; set { _schemeAmountText = value; OnPropertyChanged(nameof(SchemeAmountText)); } }
        public string SchemeApplicableText { get => _schemeApplicableText; set { _schemeApplicableText = value; OnPropertyChanged(nameof(SchemeApplicableText)); } }
        public string AmountBeforeSchemeLabel { get => _amountBeforeSchemeLabel; set { _amountBeforeSchemeLabel = value; OnPropertyChanged(nameof(AmountBeforeSchemeLabel)); } }
        public string AmountBeforeSchemeText { get => _amountBeforeSchemeText; set { _amountBeforeSchemeText = value; OnPropertyChanged(nameof(AmountBeforeSchemeText)); } }
        public string AmountAfterSchemeLabel { get => _amountAfterSchemeLabel; set { _amountAfterSchemeLabel = value; OnPropertyChanged(nameof(AmountAfterSchemeLabel)); } }
        public string AmountAfterSchemeText { get => _amountAfterSchemeText; set { _amountAfterSchemeText = value; OnPropertyChanged(nameof(AmountAfterSchemeText)); } }
        public string FinalBillAmountLabel { get => _finalBillAmountLabel; set { _finalBillAmountLabel = value; OnPropertyChanged(nameof(FinalBillAmountLabel)); } }
        public string FinalBillAmountText { get => _finalBillAmountText; set { _finalBillAmountText = value; OnPropertyChanged(nameof(FinalBillAmountText)); } }

        /// <summary>
        /// Show the AmountBeforeScheme, TotalAmount, AmountAfterScheme, Apply Scheme button only after all the calculations are done
        /// </summary>
        public bool ShowSchemeLabels { get => _showSchemeLabels; set { _showSchemeLabels = value; OnPropertyChanged(nameof(ShowSchemeLabels)); } }

        /// <summary>
        /// To control the visibility of the Apply Scheme button only when scheme rows are available in the grid.
        /// </summary>
        public bool HasApplicableScheme => SchemeRows.Any(r => !string.IsNullOrWhiteSpace(r.SchemeApplied));

        /// <summary>
        /// A change raises only the command's CanExecuteChanged, not PropertyChanged, and assigning
        /// the same value again does nothing; within this class it is only ever set to true.
        /// </summary>
        public bool HasBenefit
        {
            get => _hasBenefit;
            private set
            {
                if (_hasBenefit == value) return;
                _hasBenefit = value;
                (ApplySchemeCommand as RelayCommand)?.RaiseCanExecuteChanged();
            }
        }

        public ICommand ApplySchemeCommand { get; }
        public ICommand QuitCommand { get; }

        /// <summary>
        /// Writes a voucher scheme's item-wise discount onto one item and keeps its simple and
        /// compound discount fields in step. For a simple structure (DSType 0) it stores the simple
        /// value and rebuilds the compound string from it. Otherwise it stores the compound string
        /// and derives the simple value from it. validDiscBasis decides which simple field gets the
        /// value: nonzero means DiscountPercent and zero means Discount, and the other field is
        /// zeroed.
        /// </summary>
        private void UpdateItemWiseDiscount(Controller.DTOs.ItemDetail item, double discount, string compDisc, int discEffect)
        {
            var discStructureDTO = MasterHelper.GetDiscountStructDetails(item.DiscountStructure);
            int validDiscBasis = _otherServices.getValidDiscBasis(discStructureDTO?.Name, out var discRowsAdded);

            if (discStructureDTO != null && discStructureDTO.DSType == 0)
            {
                double discVal = discount;
                // A zero simple discount that comes with a compound string falls back to the
                // simple equivalent of that string, but only for item-wise discount types 1 and 2;
                // for any other type the zero is kept.
                if (discount == 0 && !String.IsNullOrEmpty(compDisc))
                {
                    if (CompSettings.ItemWiseDiscountType == 1 || CompSettings.ItemWiseDiscountType == 2)
                        discVal = CommonFnc.GetSimpleDiscFromCompoundDiscWithSameNature(1, compDisc, validDiscBasis);
                }
                if (validDiscBasis != 0)
                {
                    item.DiscountPercent = discVal;
                    item.Discount = 0;
                }
                else
                {
                    item.Discount = discVal;
                    item.DiscountPercent = 0;
                }
                // The compound string is rebuilt after both simple fields are set, so it reflects
                // whichever of the two now holds the value.
                item.CompoundDiscount = _otherServices.getCompoundDiscFromSimpleDisc(discStructureDTO, item.DiscountPercent, item.Discount);
            }
            else
            {
                // With no compound string, the simple value becomes one. It is written in
                // invariant culture, so the decimal separator is always a period; for example, 2.5
                // gives "2.5" rather than "2,5".
                string compoundStr = compDisc;
                if (String.IsNullOrEmpty(compoundStr))
                {
                    compoundStr = discount.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }

                // Discount effect 1 merges the scheme discount into the item's existing compound
                // discount instead of replacing it.
                if (discEffect == 1)
                    compoundStr = SchemeApplicationService.AppendSMDiscInCompDisc(item.CompoundDiscount, compoundStr);

                // Mixed natures are stored without their notation, yet the simple value below is
                // still derived from the full string with notation.
                if (CommonFnc.CheckIfCompoundDiscDiffNature(compoundStr))
                    item.CompoundDiscount = CommonFnc.GetCompoundDiscStrWithoutNotation(compoundStr);
                else
                    item.CompoundDiscount = compoundStr;

                double simpleDisc = CommonFnc.GetSimpleDiscFromCompoundDiscWithSameNature(1, compoundStr, validDiscBasis);
                if (validDiscBasis != 0)
                {
                    item.DiscountPercent = simpleDisc;
                    item.Discount = 0;
                }
                else
                {
                    item.Discount = simpleDisc;
                    item.DiscountPercent = 0;
                }
            }
        }

        /// <summary>
        /// Records the working lists as the outcome and then asks the window to close.
        /// </summary>
        private void applyScheme(object parameter)
        {
            SaveRec();
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void quit(object parameter)
        {
            QuitRec();
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Copies into new lists, so later changes to the working lists don't reach the DTO; the
        /// item and BS objects inside are still shared.
        /// </summary>
        public void SaveRec()
        {
            if (_inputData == null)
                return;

            _inputData.EntryDone = true;
            _inputData.ItemEntries = new List<ItemDetail>(_newItemCol);
            _inputData.BsEntries = new List<BSDetail>(_newBSCol);
        }

        /// <summary>
        /// Only the flag is cleared; changes already made during initialization to the shared
        /// items, the BS entries and VchSchemeInfo stay on the input data.
        /// </summary>
        public void QuitRec()
        {
            if (_inputData == null)
                return;

            _inputData.EntryDone = false;
        }

        public CheckSchemeDataDTO GetData() => _inputData;

        /// <summary>
        /// The order matters. _newBSCol must mirror the input BS entries before the voucher-scheme
        /// pass, because CalculateBillAmtWithBS totals that list using positions from the input
        /// list. The item grid is built first so that the voucher pass can re-discount those items
        /// and total them.
        /// </summary>
        private void InitializeFromData()
        {
            m_VchType = _inputData.VchType;
            m_StPtMast = new Controller.DTOs.STPTMastDTO { TaxInclusive = _inputData.TaxInclusive };
            if (!(_inputData?.VchConfig != null && _inputData.VchConfig.ItemwiseDiscount) || (CompSettings.ItemWiseDiscountType == 3))
            {
                ShowDiscountColumn = false;
            }

            _newBSCol.Clear();
            if (_inputData.BsEntries != null)
                _newBSCol.AddRange(_inputData.BsEntries);

            m_BillAmtChanged = false;

            Col2GridUDTItem();
            Col2GridUDTForVchScheme();

            double otherAmt = 0;
            // otherAmt collects only the BS entries after the first scheme-linked one. When it is
            // nonzero, it replaces the AFTER-scheme label and text set during the voucher pass,
            // and the final amount over all entries is shown. Example: taxable 1000 with entries
            // Less 50 (scheme), Add 20 and Less 10 gives an other amount of 10 and a final amount
            // of 960.
            double finalBillAmt = CalculateFinalBillAmt(ref otherAmt);
            if (otherAmt != 0)
            {
                AmountAfterSchemeLabel = "Other Amount";
                AmountAfterSchemeText = CommonFnc.formatNum(otherAmt, CompSettings.CurDecimal);
                FinalBillAmountLabel = "Final Bill Amount";
                FinalBillAmountText = CommonFnc.formatNum(finalBillAmt, CompSettings.CurDecimal);
            }
        }

        /// <summary>
        /// Builds one grid row per kept item and collects the kept items in _newItemCol; when there
        /// are no input items, both stay empty.
        /// </summary>
        private void Col2GridUDTItem()
        {
            if (_inputData == null || _inputData.ItemEntries == null)
                return;

            // When SchemeConsideredAt is 1, items are filtered against SchemeDataCol by position;
            // otherwise every item is kept.
            if (((_inputData.VchConfig?.SchemeConsideredAt) ?? 0) == 1)
            {
                // Positions are matched only when both lists have the same length; otherwise every
                // item counts as having scheme code 0 and is kept.
                bool schemeDataParallel = _inputData.SchemeDataCol != null &&
                                          _inputData.ItemEntries.Count == _inputData.SchemeDataCol.Count;

                for (int i = 0; i < _inputData.ItemEntries.Count; i++)
                {
                    var item = _inputData.ItemEntries[i];

                    long tmpSchemeCode = schemeDataParallel && _inputData.SchemeDataCol[i] != null
                        ? _inputData.SchemeDataCol[i].tmpCode
                        : 0;

                    // An item is kept when it carries its own nonzero scheme code or when its
                    // matching scheme data has code 0. Example: an item with no scheme info whose
                    // SchemeDataCol entry has code 12 is dropped, while the same item with entry
                    // code 0 is kept.
                    if ((item.tmpSchemeInfo != null && item.tmpSchemeInfo.tmpSMCode != 0) || tmpSchemeCode == 0)
                    {
                        ShowDataInGrid(item);
                        _newItemCol.Add(item);
                    }
                }
            }
            else
            {
                m_BillAmtChanged = false;
                foreach (var item in _inputData.ItemEntries)
                {
                    ShowDataInGrid(item);
                    _newItemCol.Add(item);
                }
            }
        }

        /// <summary>
        /// Adds one display row for an item and chooses the quantity text, price and discount
        /// column by the item's scheme type; an item without scheme info, or with code 0, takes the
        /// default branch.
        /// </summary>
        private void ShowDataInGrid(ItemDetail item)
        {
            var schemeInfo = item.tmpSchemeInfo;

            string schemeName = "";
            int smType = 0;
            if (schemeInfo != null)
            {
                schemeName = MasterHelper.masterCode2NameIfExist(schemeInfo.tmpSMCode);
                // A zero scheme code forces type 0, so the stored SMType is ignored and the row
                // falls to the default branch.
                smType = schemeInfo.tmpSMCode == 0 ? 0 : schemeInfo.SMType;
            }

            var row = new SchemeRow
            {
                Item = item.ItemName ?? "",
                SchemeApplied = schemeName
            };

            int qtyDec = CompSettings.QtyDecimal;
            int curDec = CompSettings.CurDecimal;
            // With item-wise discount on, rows show ListPrice; otherwise they show Price.
            bool itemWiseDiscountApplied = _inputData?.VchConfig?.ItemwiseDiscount == true;

            switch (smType)
            {
                // Types 4, 3 and 5 show the free-quantity string only for a zero-price item; the
                // other types show it whenever one is present.
                case 4: // Simple: Change Free Qty ratio (FreeQty > 0 & Price = 0 matter)
                    if (CompSettings.EnableFreeQty && item.Price == 0 && !string.IsNullOrEmpty(item.tmpQtyFreeStr))
                        row.Qty = item.tmpQtyFreeStr;
                    else
                        row.Qty = CommonFnc.formatNum(item.Qty, qtyDec);
                    row.Unit = item.UnitName ?? "";
                    row.ListPrice = CommonFnc.formatNum(!itemWiseDiscountApplied ? item.Price : item.ListPrice, curDec);
                    row.Discount = CommonFnc.formatNum(getSchemeDiscount(item), curDec);
                    row.IsSchemeRow = true;
                    break;

                case 3: // Vch. Discount or Markup or Marginal: Only Value of Discount Changed
                case 5:
                    if (CompSettings.EnableFreeQty && item.Price == 0 && !string.IsNullOrEmpty(item.tmpQtyFreeStr))
                        row.Qty = item.tmpQtyFreeStr;
                    else
                        row.Qty = CommonFnc.formatNum(item.Qty, qtyDec);
                    row.Unit = item.UnitName ?? "";
                    row.ListPrice = CommonFnc.formatNum(!itemWiseDiscountApplied ? item.Price : item.ListPrice, curDec);

                    var discStructureDTO3 = MasterHelper.GetDiscountStructDetails(item.DiscountStructure ?? "");
                    // A compound structure shows the stored compound string, since
                    // getSchemeDiscount would give 0 for it.
                    if (discStructureDTO3 != null && discStructureDTO3.DSType != 0)
                        row.Discount = item.CompoundDiscount ?? "";
                    else
                        row.Discount = CommonFnc.formatNum(getSchemeDiscount(item), curDec);
                    row.IsSchemeRow = true;
                    break;

                case 1: // Purc/Sale: Discount Change
                case 2:
                case 7: // Approx Adjustment
                    if (CompSettings.EnableFreeQty && !string.IsNullOrEmpty(item.tmpQtyFreeStr))
                        row.Qty = item.tmpQtyFreeStr;
                    else
                        row.Qty = CommonFnc.formatNum(item.Qty, qtyDec);
                    row.Unit = item.UnitName ?? "";
                    row.ListPrice = CommonFnc.formatNum(!itemWiseDiscountApplied ? item.Price : item.ListPrice, curDec);
                    row.Discount = CommonFnc.formatNum(getSchemeDiscount(item), curDec);
                    row.IsSchemeRow = true;
                    break;

                case 6: // Retail Scheme
                case 8: // Free Goods
                    if (CompSettings.EnableFreeQty && !string.IsNullOrEmpty(item.tmpQtyFreeStr))
                        row.Qty = item.tmpQtyFreeStr;
                    else
                        row.Qty = CommonFnc.formatNum(item.Qty, qtyDec);
                    row.Unit = item.UnitName ?? "";
                    row.ListPrice = CommonFnc.formatNum(!itemWiseDiscountApplied ? item.Price : item.ListPrice, curDec);
                    row.Discount = CommonFnc.formatNum(getSchemeDiscount(item), curDec);
                    row.IsSchemeRow = true;
                    break;

                default:
                    // Rows with no scheme show "--" and keep IsSchemeRow false.
                    row.SchemeApplied = "--";
                    if (CompSettings.EnableFreeQty && !string.IsNullOrEmpty(item.tmpQtyFreeStr))
                        row.Qty = item.tmpQtyFreeStr;
                    else
                        row.Qty = CommonFnc.formatNum(item.Qty, qtyDec);
                    row.Unit = item.UnitName ?? "";
                    row.ListPrice = CommonFnc.formatNum(!itemWiseDiscountApplied ? item.Price : item.ListPrice, curDec);
                    row.Discount = CommonFnc.formatNum(getSchemeDiscount(item), curDec);
                    break;
            }

            SchemeRows.Add(row);
        }

        /// <summary>
        /// Used after an item-wise discount scheme has re-discounted every item. Each row takes the
        /// voucher scheme's name and a discount text already formatted by the caller, and is always
        /// marked as a scheme row.
        /// </summary>
        private void ShowVchItemWiseDiscInGrid(ItemDetail item, string smDisc)
        {
            var row = new SchemeRow()
            {
                Item = item.ItemName ?? "",
                SchemeApplied = _inputData?.VchSchemeInfo?.SMName ?? "",
                IsSchemeRow = true
            };

            bool itemWiseDiscountApplied = _inputData?.VchConfig != null && _inputData.VchConfig.ItemwiseDiscount;
            int qtyDec = CompSettings.QtyDecimal;
            int curDec = CompSettings.CurDecimal;

            // As in ShowDataInGrid's types 3 to 5, the free-quantity string is used only for
            // zero-price items.
            if (CompSettings.EnableFreeQty && item.Price == 0 && !string.IsNullOrEmpty(item.tmpQtyFreeStr))
                row.Qty = item.tmpQtyFreeStr;
            else
                row.Qty = CommonFnc.formatNum(item.Qty, qtyDec);

            row.Unit = item.UnitName ?? "";
            row.ListPrice = CommonFnc.formatNum(!itemWiseDiscountApplied ? item.Price : item.ListPrice, curDec);
            row.Discount = smDisc;

            SchemeRows.Add(row);
        }

        /// <summary>
        /// Returns the simple discount that matches the structure's first nature: DiscountPercent
        /// for a nonzero basis and Discount for basis 0. A structure without natures counts as
        /// basis 1, and a compound or unknown structure yields 0.
        /// </summary>
        private double getSchemeDiscount(ItemDetail item)
        {
            var discStructureDTO = MasterHelper.GetDiscountStructDetails(item.DiscountStructure ?? "");
            if (discStructureDTO != null && discStructureDTO.DSType == 0)
            {
                int discBasis = 1;
                if (discStructureDTO.DSNatures != null && discStructureDTO.DSNatures.Count > 0)
                {
                    discBasis = discStructureDTO.DSNatures[0].DiscountBasis;
                    var discPerBasis = discStructureDTO.DSNatures[0].DiscountPerBasis;
                }

                if (discBasis != 0)
                    return item.DiscountPercent;
                else
                    return item.Discount;
            }
            return 0;
        }

        /// <summary>
        /// Evaluates the voucher-level schemes. An applied bill scheme already present in the BS
        /// entries takes precedence, and only its figures are shown. Otherwise each voucher
        /// scheme's best-matching detail is checked against the taxable amount and applied by type:
        /// 9 adds or links a BS entry, 10 re-discounts every item, and 8 adds a free item. Any BS
        /// success ends with renumbering and the final amount labels.
        /// </summary>
        private void Col2GridUDTForVchScheme()
        {
            if (_inputData == null)
                return;

            bool bsSchemeBenefit = false;   // Whether BS is applied
            bool bsApplicableSuccess = false;  // Whether BS is applied
            bool vchSMRelatedToItem = false;  // Whether scheme has item wise data
            BSDetail schemeAppliedBSMast = null; // BS Scheme related to any item
            int appliedRow = 0;   // Row where applied scheme exists

            // Case 9: BillScheme — check whether eligible BS already exists in BsEntries
            if (_inputData.BsEntries != null)
            {
                // Only the first entry with a nonzero code and type 9 is taken; its 1-based row
                // position limits the bill amount to the entries above it.
                for (int i = 0; i < _inputData.BsEntries.Count; i++)
                {
                    var bs = _inputData.BsEntries[i];
                    if (bs.tmpSchemeInfo != null && bs.tmpSchemeInfo.tmpSMCode != 0
                        && bs.tmpSchemeInfo.SMType == 9) // OPTypes.SchemeType.BillScheme
                    {
                        bsSchemeBenefit = true;
                        bsApplicableSuccess = true;
                        schemeAppliedBSMast = bs;
                        appliedRow = i + 1;
                        // Reads _newBSCol, which InitializeFromData already filled from these same
                        // entries, so position i + 1 matches.
                        m_tmpBillAmt = CalculateBillAmtWithBS((appliedRow));
                        break;
                    }
                }
            }

            // Check intrinsic scheme (Case 8: Increase Free Qty with NO item)
            if (_inputData.ItemEntries != null && _inputData.VchSchemeInfo != null
                && _inputData.VchSchemeInfo.tmpSMCode != 0
                && _inputData.VchSchemeInfo.SMType == 8) // OPTypes.SchemeType.IncreaseFreeQty
            {
                // Marks a type-8 voucher scheme that is already recorded; the type-8 branch below
                // is then skipped for this pass, so no further free item is generated.
                vchSMRelatedToItem = true;
            }

            int curDec = CompSettings.CurDecimal;

            // An applied bill scheme that already exists stops all further scheme evaluation in
            // this pass.
            if (bsSchemeBenefit && schemeAppliedBSMast != null)
            {
                SchemeInfoText = FormatBSSchemeLabel(schemeAppliedBSMast);
                SchemeAmountText = CommonFnc.formatNum(schemeAppliedBSMast.Amt, curDec);
                SchemeApplicableText = "(Scheme Applicable: " + MasterHelper.masterCode2NameIfExist(schemeAppliedBSMast.tmpSchemeInfo.tmpSMCode) + ")";

                m_BSAmt = schemeAppliedBSMast.Amt;
                // The before-scheme amount is the bill up to the scheme row; the after-scheme
                // amount is refreshed at the end of the method.
                m_TotalNewAmt = m_tmpBillAmt;
                UpdateTotalAmtLabel();

                _newBSCol.Clear();
                _newBSCol.AddRange(_inputData.BsEntries);
            }
            else
            {
                // With voucher scheme data, the totals are computed first, so quantity-based BS
                // amounts in the loop read current totals and the before-scheme amount starts at
                // the party amount.
                if (_inputData.VchSchemeDataCol != null && _inputData.VchSchemeDataCol.Count > 0)
                {
                    _newBSCol.Clear();
                    if (_inputData.BsEntries != null)
                        _newBSCol.AddRange(_inputData.BsEntries);
                    UpdateTotalQty();
                    UpdateTotalAmt();
                    m_TotalNewAmt = m_PartyAmt;
                }
                else
                {
                    // With no voucher scheme data the working BS list is emptied, and SaveRec
                    // would then write an empty BS list.
                    _newBSCol.Clear();
                }

                if (_inputData.VchSchemeDataCol != null)
                {
                    foreach (var schemeMast in _inputData.VchSchemeDataCol)
                    {
                        SchemeDetailDTO schemeDet;
                        // Every detail is tested against the voucher's taxable amount, not against
                        // a bill amount that includes the BS entries.
                        var amt = _inputData.TaxableAmt;

                        var details = schemeMast.Details;
                        if (details == null || details.Count == 0)
                            continue;

                        // A negative position means no detail fits, and this scheme is skipped.
                        int bestMatch = _schemeService.GetVchSMBestMatchPos(amt, details);
                        if (bestMatch < 0)
                            continue;

                        // The chosen detail passes for basis 1 when its amount is at least the
                        // taxable amount, and for basis 2 when its amount is below it; other bases
                        // never pass. Example: taxable 5000 passes basis 2 with amount 4000 and
                        // basis 1 with amount 6000.
                        schemeDet = details[bestMatch];

                        // Check scheme condition
                        bool schemeConditionOK = (schemeDet.Basis == 1 && schemeDet.Amount >= amt) ||
                                                 (schemeDet.Basis == 2 && schemeDet.Amount < amt);

                        // Type 9 places a BS entry named by the detail. Without a BS name nothing
                        // is placed and VchSchemeInfo stays as it was, although HasBenefit and the
                        // success flag are still set.
                        if (schemeDet.SchemeType == 9) // BillScheme
                        {
                            if (schemeConditionOK)
                            {
                                HasBenefit = true;
                                m_BillAmtChanged = true;
                                bsApplicableSuccess = true;

                                // SMType comes from the scheme master, while the name and code
                                // come from the detail.
                                var bsSchemeInfo = new SchemeInfoDTO
                                {
                                    SMName = schemeDet.SchemeName,
                                    tmpSMCode = schemeDet.tmpSchemeCode,
                                    SMType = (short)schemeMast.SchemeType
                                };

                                if (!string.IsNullOrEmpty(schemeDet.BSName))
                                {
                                    if (_inputData.BsEntries == null || _inputData.BsEntries.Count == 0)
                                    {
                                        // No BS entries at all — create a new BSDetail from scheme
                                        var newBSData = GetBSData(schemeDet.BSName, schemeDet, amt);
                                        newBSData.tmpSchemeInfo = bsSchemeInfo;

                                        // Add or replace in col
                                        if (_newBSCol.Count >= 6)
                                            _newBSCol[5] = newBSData;
                                        else
                                            _newBSCol.Add(newBSData);

                                        // m_BSRow is set to the list length, which is the new
                                        // entry's position when it was appended.
                                        m_BSRow = _newBSCol.Count;
                                        // Called again now that m_BSRow is set, because
                                        // GetBSData's own call ran before the entry had a
                                        // position.
                                        UpdateBSPercentVals(newBSData, schemeDet, amt);

                                        SchemeInfoText = FormatBSSchemeLabel(newBSData);
                                        SchemeAmountText = CommonFnc.formatNum(newBSData.Amt, curDec);
                                        SchemeApplicableText = "(Scheme Applicable: " + schemeDet.SchemeName + ")";

                                        // The before-scheme amount here is still the party amount
                                        // computed before the loop.
                                        UpdateTotalAmtLabel();
                                        UpdateTotalQty();
                                        UpdateTotalAmt();
                                    }
                                    else
                                    {
                                        // Search existing BS by name
                                        var existingBS = _inputData.BsEntries.FirstOrDefault(b =>
                                            string.Equals((b.BSName ?? "").Trim(), schemeDet.BSName.Trim(),
                                                          StringComparison.OrdinalIgnoreCase));

                                        // Names are matched trimmed and case-insensitively, and
                                        // the first match wins.
                                        if (existingBS != null)
                                        {
                                            // IndexOf finds the entry by reference, and _newBSCol
                                            // mirrors the input list here, so existingIdx + 1 is
                                            // its row in both lists.
                                            int existingIdx = _inputData.BsEntries.IndexOf(existingBS);
                                            double billAmtExcl = CalculateBillAmtWithBS(existingIdx + 1); // bills amt without the BS amt

                                            // Only an unlinked entry is recalculated and linked;
                                            // an entry already linked to a scheme keeps its amount
                                            // and is only described.
                                            if (existingBS.tmpSchemeInfo == null || existingBS.tmpSchemeInfo.tmpSMCode == 0)
                                            {
                                                // BS exists but has no scheme linked yet — link it now
                                                existingBS.Amt = schemeDet.Value;
                                                // Amt is set to the scheme value first.
                                                // UpdateBSPercentVals then keeps it for a
                                                // fixed-amount master, or for bases 1, 2, 3 and 5
                                                // replaces it with an amount derived from the rate,
                                                // where the percentage basis works on the bill above
                                                // this row. Example: 2000 above the row at 5% gives
                                                // 100.
                                                m_BSRow = existingIdx + 1;
                                                UpdateBSPercentVals(existingBS, schemeDet, billAmtExcl);

                                                SchemeInfoText = FormatBSSchemeLabel(existingBS);
                                                SchemeAmountText = CommonFnc.formatNum(existingBS.Amt, curDec);
                                                SchemeApplicableText = "(Scheme Applicable: " + schemeDet.SchemeName + ")";

                                                m_BSAmt = existingBS.Amt;
                                                m_TotalNewAmt = billAmtExcl;
                                                UpdateTotalAmtLabel();

                                                existingBS.tmpSchemeInfo = bsSchemeInfo;
                                                _newBSCol.Clear();
                                                _newBSCol.AddRange(_inputData.BsEntries);
                                            }
                                            else
                                            {
                                                SchemeInfoText = FormatBSSchemeLabel(existingBS);
                                                SchemeAmountText = CommonFnc.formatNum(existingBS.Amt, curDec);
                                                SchemeApplicableText = "(Scheme Applicable: " + schemeDet.SchemeName + ")";

                                                m_BSAmt = existingBS.Amt;
                                            }
                                        }
                                        else
                                        {
                                            // BS not in entries — look up master
                                            double billAmt = CalculateBillAmtWithBS(0);
                                            // billAmt covers every entry in the working list
                                            // before the refill, and a percentage BS is computed
                                            // on it.
                                            _newBSCol.Clear();
                                            _newBSCol.AddRange(_inputData.BsEntries);

                                            var newBSData = GetBSData(schemeDet.BSName, schemeDet, billAmt);
                                            newBSData.tmpSchemeInfo = bsSchemeInfo;

                                            // With six or more entries, the new entry takes the
                                            // first nameless slot, or the sixth slot when none is
                                            // nameless. Example: names A, blank, C, D, E, F put it
                                            // in slot 2.
                                            if (_newBSCol.Count >= 6)
                                            {
                                                int blankPos = FindBSBlankPos();
                                                m_BSRow = blankPos;
                                                if (blankPos > 0 && blankPos <= _newBSCol.Count)
                                                    _newBSCol[blankPos - 1] = newBSData;
                                            }
                                            else
                                            {
                                                _newBSCol.Add(newBSData);
                                                m_BSRow = _newBSCol.Count;
                                            }

                                            // Recomputed with m_BSRow now set for the placed
                                            // entry.
                                            UpdateBSPercentVals(newBSData, schemeDet, billAmt);

                                            SchemeInfoText = FormatBSSchemeLabel(newBSData);
                                            m_BSAmt = newBSData.Amt;
                                            UpdateTotalAmtLabel();

                                            SchemeAmountText = CommonFnc.formatNum(newBSData.Amt, curDec);
                                            SchemeApplicableText = "(Scheme Applicable: " + schemeDet.SchemeName + ")";

                                            UpdateTotalQty();
                                            UpdateTotalAmt();
                                        }
                                    }

                                    // Recorded only when the detail names a BS; when this code is
                                    // nonzero, later type-8 details find a recorded voucher scheme
                                    // and add no free item.
                                    _inputData.VchSchemeInfo = bsSchemeInfo;
                                }
                            }
                        }
                        else if (schemeDet.SchemeType == 10) // Markup
                        {
                            // Every kept item, including a free item added earlier in this loop,
                            // takes the detail's discount and is tagged with the master's scheme,
                            // and the whole grid is then rebuilt from those items.
                            if (schemeConditionOK)
                            {
                                HasBenefit = true;

                                SchemeApplicableText = "(Scheme Applicable: " + schemeMast.Name + ")";
                                // The percentage text uses the simple Discount with two decimals,
                                // even when the detail also supplies a compound discount.
                                SchemeInfoText = "Item-wise Discount: " + schemeDet.Discount.ToString("F2") + "%";

                                var newSchemeInfo = new SchemeInfoDTO
                                {
                                    SMName = schemeMast.Name,
                                    tmpSMCode = schemeMast.tmpCode,
                                    SMType = (short)schemeMast.SchemeType
                                };

                                foreach (var itemData in _newItemCol)
                                {
                                    UpdateItemWiseDiscount(itemData, schemeDet.Discount, schemeDet.CompoundDiscount, schemeDet.DiscEffect);
                                    itemData.tmpSchemeInfo = newSchemeInfo;
                                }

                                _inputData.VchSchemeInfo = newSchemeInfo;
                                // Rows built earlier are discarded so that each item appears once
                                // with its new discount. This branch leaves bsApplicableSuccess
                                // unchanged, so on its own it does not reveal the amount labels.
                                SchemeRows.Clear();
                                foreach (var item in _newItemCol)
                                {
                                    var discStructureDTO = MasterHelper.GetDiscountStructDetails(item.DiscountStructure ?? "");
                                    int discBasis = 1;
                                    if (discStructureDTO != null && discStructureDTO.DSNatures != null && discStructureDTO.DSNatures.Count > 0)
                                        discBasis = discStructureDTO.DSNatures[0].DiscountBasis;
                                    // Simple structures show DiscountPercent or Discount according
                                    // to the first nature's basis, which defaults to 1; compound
                                    // or unknown structures show the compound string.
                                    if (discStructureDTO != null && discStructureDTO.DSType == 0)
                                    {
                                        if (discBasis != 0)
                                            ShowVchItemWiseDiscInGrid(item, CommonFnc.formatNum(item.DiscountPercent ,CompSettings.CurDecimal));
                                        else
                                            ShowVchItemWiseDiscInGrid(item, CommonFnc.formatNum(item.Discount ,CompSettings.CurDecimal));
                                        
                                    }
                                    else
                                        ShowVchItemWiseDiscInGrid(item, item.CompoundDiscount ?? "");
                                }
                            }
                        }
                        else if (schemeDet.SchemeType == 8 && !vchSMRelatedToItem) // IncreaseFreeQty (Inc. Sch Free)
                        {
                            HasBenefit = true;
                            m_BillAmtChanged = true;

                            // The free item is generated only when the condition passes, no
                            // voucher scheme with a nonzero code is recorded yet, and the detail
                            // names an item.
                            if (schemeConditionOK)
                            {
                                SchemeApplicableText = "(Scheme Applicable: " + schemeMast.Name + ")";

                                if (_inputData.VchSchemeInfo == null || _inputData.VchSchemeInfo.tmpSMCode == 0)
                                {
                                    if (!string.IsNullOrEmpty(schemeDet.SchemeItem))
                                    {
                                        // Built from the detail alone; GetItemDataFromSchemeInfo
                                        // sets its quantity, price and unit.
                                        var freeItem = GetItemDataFromSchemeInfo(schemeDet);

                                        var newSchemeInfo = new SchemeInfoDTO
                                        {
                                            SMName = schemeDet.SchemeName,
                                            tmpSMCode = schemeDet.tmpSchemeCode,
                                            SMType = (short)schemeDet.SchemeType,
                                            IsFreeItem = false
                                        };
                                        // When the detail code is nonzero, recording it here
                                        // blocks further free items for the rest of this pass.
                                        _inputData.VchSchemeInfo = newSchemeInfo;

                                        // IsFreeItem = True for the generated free item
                                        freeItem.tmpSchemeInfo = new SchemeInfoDTO
                                        {
                                            SMName = schemeDet.SchemeName,
                                            tmpSMCode = schemeDet.tmpSchemeCode,
                                            SMType = (short)schemeDet.SchemeType,
                                            IsFreeItem = true
                                        };
                                        // Appended after the grid was built, so its row is added
                                        // by hand below; it is also included in SaveRec's item
                                        // list.
                                        _newItemCol.Add(freeItem);

                                        var discStructureDTO2 = MasterHelper.GetDiscountStructDetails(freeItem.DiscountStructure ?? "");

                                        double discVal2 = 0;
                                        // A discount is shown only for a simple structure;
                                        // otherwise it is 0.
                                        if (discStructureDTO2 != null && discStructureDTO2.DSType == 0)
                                        {
                                            int discBasis2 = 1;
                                            if (discStructureDTO2.DSNatures != null && discStructureDTO2.DSNatures.Count > 0)
                                                discBasis2 = discStructureDTO2.DSNatures[0].DiscountBasis;
                                            discVal2 = discBasis2 != 0 ? freeItem.DiscountPercent : freeItem.Discount;
                                        }

                                        // The quantity uses the free-quantity string under the
                                        // same condition GetItemDataFromSchemeInfo uses to build
                                        // it, so the string is always set when it is shown.
                                        var row = new SchemeRow()
                                        {
                                            Item = freeItem.ItemName,
                                            SchemeApplied = schemeDet.SchemeName,
                                            Qty = CompSettings.EnableFreeQty && schemeDet.Price == 0
                                            ? freeItem.tmpQtyFreeStr
                                            : CommonFnc.formatNum(freeItem.Qty, CompSettings.QtyDecimal),
                                            Unit = freeItem.UnitName ?? "",
                                            ListPrice = CommonFnc.formatNum(freeItem.ListPrice, CompSettings.CurDecimal),
                                            Discount = CommonFnc.formatNum(discVal2, CompSettings.CurDecimal),
                                            IsSchemeRow = true
                                        };

                                        SchemeRows.Add(row);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Runs whenever a BS scheme was found or applied. The final amount is recomputed over
            // the whole working list, which overrides the value a fixed-amount BS left in
            // m_FinalAmt when it totalled only the rows above it.
            if (bsApplicableSuccess)
            {
                UpdateBSDataSrNo();
                m_FinalAmt = CalculateBillAmtWithBS(0);
                UpdateTotalAmtLabel();
                ShowSchemeLabels = true;
            }
        }

        /// <summary>
        /// Type 0 reads as Less; every other type reads as Add.
        /// </summary>
        private static string BSType2Nature(int bsType) => bsType == 0 ? "Less" : "Add";

        /// <summary>
        /// Describes a BS entry as sign, nature, name and rate with its basis unit, or as the plain
        /// amount for basis 0 and any other unlisted basis. Example: type 0, basis 1, name Freight
        /// and rate 5 give "(-) Less  Freight  @ 5%". The numbers use default current-culture
        /// formatting, and an entry without a master gives an empty string.
        /// </summary>
        private string FormatBSSchemeLabel(BSDetail bsData)
        {
            if (bsData == null || bsData.tmpBSMast == null)
                return "";

            string sign = bsData.tmpBSMast.Type == 0 ? "(-) " : "(+) ";
            string nature = BSType2Nature(bsData.tmpBSMast.Type);
            string bsName = bsData.BSName ?? "";
            double pctVal = bsData.PercentVal;

            switch (bsData.tmpBSMast.AmountBasis)
            {
                case 1: return sign + nature + "  " + bsName + "  @ " + pctVal.ToString() + "%";
                case 2: return sign + nature + "  " + bsName + "  @ " + pctVal.ToString() + " / Main Qty";
                case 3: return sign + nature + "  " + bsName + "  @ " + pctVal.ToString() + " / Alt. Qty";
                case 5: return sign + nature + "  " + bsName + "  @ " + pctVal.ToString() + " / Pckg. Qty";
                default: return sign + nature + "  " + bsName + "  @ " + bsData.Amt.ToString();
            }
        }

        /// <summary>
        /// Creates a BS entry for the name. The master is attached and the amount computed only
        /// when the name resolves to a master code and the service returns that master; otherwise
        /// tmpBSMast stays null, so later amount updates skip the entry and its label is empty.
        /// </summary>
        private BSDetail GetBSData(string bsName, SchemeDetailDTO schemeDet, double totalAmt)
        {
            var bsData = new BSDetail();
            bsData.BSName = bsName;

            int bsMastCode = MasterHelper.MasterName2CodeIfExist(bsName, MasterConstants.BS_MAST);
            if (bsMastCode != 0)
            {
                var bsMastService = new BSMastService();
                var bsMastDTO = bsMastService.getBsMastByName(bsName);

                if (bsMastDTO != null)
                {
                    bsData.tmpBSMast = bsMastDTO;
                    UpdateBSPercentVals(bsData, schemeDet, totalAmt);
                }
            }

            return bsData;
        }

        /// <summary>
        /// AmountBasis 0 is a fixed amount, where the scheme value becomes the amount itself. For
        /// every other basis the value is a rate and UpdateBSAmt derives the amount from it.
        /// </summary>
        private void UpdateBSPercentVals(BSDetail bsData, SchemeDetailDTO schemeDet, double totalAmt)
        {
            // An entry without a master keeps whatever Amt it already has.
            if (bsData.tmpBSMast == null)
                return;

            if (bsData.tmpBSMast.AmountBasis == 0)
            {
                bsData.Amt = schemeDet.Value;
                m_BSAmt = bsData.Amt;
                // For a fixed amount, the final amount covers only the rows above m_BSRow; with
                // m_BSRow at 0 it covers every row.
                m_FinalAmt = CalculateBillAmtWithBS(m_BSRow);
            }
            else
            {
                bsData.PercentVal = schemeDet.Value;
                UpdateBSAmt(bsData, totalAmt);
            }
        }

        /// <summary>
        /// Derives a BS amount from its rate and stores the base it operated on in the entry. A
        /// basis other than 1, 2, 3 or 5 leaves Amt unchanged, but m_BSAmt and m_FinalAmt are still
        /// refreshed.
        /// </summary>
        private void UpdateBSAmt(BSDetail bsData, double totalAmt)
        {
            if (bsData.tmpBSMast == null) 
                return;

            double amt = 0;
            // Main and alt. quantity bases operate on the bill's quantity totals (UpdateTotalQty);
            // the others, packaging quantity included, on totalAmt, as the rows carry no packaging
            // quantity.
            double percentOperatedOn = bsData.tmpBSMast.AmountBasis == 2 ? m_TotalMainQty
                : bsData.tmpBSMast.AmountBasis == 3 ? m_TotalAltQty : totalAmt;
            bsData.PercentOperatedOn = percentOperatedOn;

            switch (bsData.tmpBSMast.AmountBasis)
            {
                // Quantity bases multiply the rate by the quantity operated on.
                case 2: // Main Qty
                case 3: // Alt. Qty
                case 5: // Packaging Qty
                    // Example: a rate of 2.5 on a main quantity of 40 gives 100, before rounding
                    // by the master's round-off type and nearest value.
                    amt = CommonFnc.GetRoundedOffBSAmt(
                        bsData.PercentVal * bsData.PercentOperatedOn,
                        bsData.tmpBSMast.RoundOffType,
                        bsData.tmpBSMast.RoundOffNearestVal);
                    bsData.Amt = amt;
                    break;

                case 1: // Percentage amt
                    // Example: 5% on 2000 gives 2000 times 5 divided by 100, which is 100;
                    // divideNum is given CurDecimal, and the master's round-off settings are then
                    // applied.
                    amt = CommonFnc.GetRoundedOffBSAmt(
                        CommonFnc.divideNum(bsData.PercentOperatedOn * bsData.PercentVal, 100,
                                            CompSettings.CurDecimal),
                        bsData.tmpBSMast.RoundOffType,
                        bsData.tmpBSMast.RoundOffNearestVal);
                    bsData.Amt = amt;
                    break;
            }

            m_BSAmt = bsData.Amt;
            // The final amount includes every entry in the working list, this one included once it
            // has been placed there.
            m_FinalAmt = CalculateBillAmtWithBS(0);
        }

        /// <summary>
        /// Starts from the taxable amount and applies the working BS list in order: type 1 adds,
        /// while any other type or a missing master subtracts. A bsPos of 0 applies every entry,
        /// and a positive bsPos applies only the entries above that 1-based row. Example: taxable
        /// 1000 with Less 50, Add 20 and Less 10 gives 960 for bsPos 0 and 970 for bsPos 3.
        /// </summary>
        private double CalculateBillAmtWithBS(int bsPos)
        {
            double amt = _inputData?.TaxableAmt ?? 0;

            var bsList = _newBSCol;
            if (bsList == null || bsList.Count == 0)
                return amt;

            for (int i = 0; i < bsList.Count; i++)
            {
                if (bsPos == 0)
                {
                    var bs = bsList[i];
                    if (bs.tmpBSMast != null && bs.tmpBSMast.Type == 1)
                        amt = amt + bs.Amt;
                    else
                        amt = amt - bs.Amt;
                }
                else
                {
                    if (i >= bsPos - 1)
                        break;

                    var bs = bsList[i];
                    if (bs.tmpBSMast != null && bs.tmpBSMast.Type == 1)
                        amt = amt + bs.Amt;
                    else
                        amt = amt - bs.Amt;
                }
            }

            return amt;
        }

        /// <summary>
        /// Totals the taxable amount with every working BS entry, using the same signs as
        /// CalculateBillAmtWithBS. It also adds to otherBSAmt the entries that follow the first
        /// scheme-linked entry; the flag is set after the current entry is handled, so the scheme
        /// entry itself is left out. otherBSAmt is added to rather than reset, so the caller passes
        /// 0.
        /// </summary>
        private double CalculateFinalBillAmt(ref double otherBSAmt)
        {
            double billAmt = _inputData?.TaxableAmt ?? 0;
            bool hasScheme = false;

            for (int i = 0; i < _newBSCol.Count; i++)
            {
                var bsData = _newBSCol[i];

                if (hasScheme)
                {
                    if (bsData.tmpBSMast != null && bsData.tmpBSMast.Type == 1)
                        otherBSAmt = otherBSAmt + bsData.Amt;
                    else
                        otherBSAmt = otherBSAmt - bsData.Amt;
                }

                if (bsData.tmpSchemeInfo != null && bsData.tmpSchemeInfo.tmpSMCode != 0)
                    hasScheme = true;

                if (bsData.tmpBSMast != null && bsData.tmpBSMast.Type == 1)
                    billAmt = billAmt + bsData.Amt;
                else
                    billAmt = billAmt - bsData.Amt;
            }

            return billAmt;
        }

        /// <summary>
        /// Returns the 1-based position of the first entry with a blank name, or 6 when there is
        /// none. Example: names A, blank and C give 2.
        /// </summary>
        private int FindBSBlankPos()
        {
            for (int i = 0; i < _newBSCol.Count; i++)
            {
                var bs = _newBSCol[i];
                if (string.IsNullOrWhiteSpace(bs.BSName))
                    return i + 1;
            }
            return 6;
        }

        /// <summary>
        /// Numbers the entries 1, 2, 3 in list order, matching the positions used by the amount
        /// calculations.
        /// </summary>
        private void UpdateBSDataSrNo()
        {
            for (int i = 0; i < _newBSCol.Count; i++)
                _newBSCol[i].SrNo = i + 1;
        }

        /// <summary>
        /// Shows both amounts as they are currently held and makes the labels visible, so callers
        /// set m_TotalNewAmt and m_FinalAmt first.
        /// </summary>
        private void UpdateTotalAmtLabel()
        {
            int curDec = CompSettings.CurDecimal;

            AmountBeforeSchemeLabel = "Amount BEFORE Scheme";
            AmountBeforeSchemeText = CommonFnc.formatNum(m_TotalNewAmt, curDec);

            AmountAfterSchemeLabel = "Amount AFTER Scheme";
            AmountAfterSchemeText = CommonFnc.formatNum(m_FinalAmt, CompSettings.CurDecimal);

            ShowSchemeLabels = true;
        }

        /// <summary>
        /// Sums quantities over the kept items. With free quantity enabled, each item's free part
        /// is taken out of the totals and added to the free totals, or for a return subtracted from
        /// them as an absolute value. Example: Qty 10 with FreeQty 2 adds 8 to m_TotalQty and 2 to
        /// m_TotalFreeQty, or takes 2 off m_TotalFreeQty for a return.
        /// </summary>
        private void UpdateTotalQty()
        {
            bool freeQtyEnabled = CompSettings.EnableFreeQty;

            if (freeQtyEnabled)
            {
                m_TotalFreeMainQty = 0;
                m_TotalFreeAltQty = 0;
                m_TotalFreeQty = 0;
            }
            m_TotalMainQty = 0;
            m_TotalAltQty = 0;
            m_TotalQty = 0;

            foreach (var itemData in _newItemCol)
            {
                m_TotalQty = m_TotalQty + itemData.Qty;
                m_TotalAltQty = m_TotalAltQty + itemData.QtyAltUnit;
                m_TotalMainQty = m_TotalMainQty + itemData.QtyMainUnit;

                if (freeQtyEnabled && itemData.ItemDescInfo != null)
                {
                    m_TotalQty = m_TotalQty - itemData.ItemDescInfo.FreeQty;
                    m_TotalAltQty = m_TotalAltQty - itemData.ItemDescInfo.FreeQtyAltUnit;
                    m_TotalMainQty = m_TotalMainQty - itemData.ItemDescInfo.FreeQtyMainUnit;

                    if (itemData.IsReturnQty)
                    {
                        m_TotalFreeQty = m_TotalFreeQty - Math.Abs(itemData.ItemDescInfo.FreeQty);
                        m_TotalFreeAltQty = m_TotalFreeAltQty - Math.Abs(itemData.ItemDescInfo.FreeQtyAltUnit);
                        m_TotalFreeMainQty = m_TotalFreeMainQty - Math.Abs(itemData.ItemDescInfo.FreeQtyMainUnit);
                    }
                    else
                    {
                        m_TotalFreeQty = m_TotalFreeQty + itemData.ItemDescInfo.FreeQty;
                        m_TotalFreeAltQty = m_TotalFreeAltQty + itemData.ItemDescInfo.FreeQtyAltUnit;
                        m_TotalFreeMainQty = m_TotalFreeMainQty + itemData.ItemDescInfo.FreeQtyMainUnit;
                    }
                }
            }
        }

        /// <summary>
        /// Starts m_TotalAmt and m_PartyAmt from the sum of item amounts, then applies every input
        /// BS entry that has a master to m_TotalAmt, with Less subtracting and any other type
        /// adding. The party amount changes only for purchase or purchase return when both purchase
        /// flags are set, and for sale or sale return when both sale flags are set. Example for a
        /// sale: items 1000, Less 50 with both sale flags and Add 20 without them give 970 and 950.
        /// </summary>
        private void UpdateTotalAmt()
        {
            double taxableAmt = m_tmpBillAmt == 0
                ? (_inputData?.TaxableAmt ?? 0)
                : m_tmpBillAmt;

            UpdateTotalItemAmt();

            m_TotalAmt = m_TotalItemAmtForVchSM;
            m_PartyAmt = m_TotalItemAmtForVchSM;

            // Reads the input BS entries, not the working list.
            if (_inputData?.BsEntries != null)
            {
                for (int i = 0; i < _inputData.BsEntries.Count; i++)
                {
                    var bsData = _inputData.BsEntries[i];

                    if (bsData.tmpBSMast != null)
                    {
                        if (bsData.tmpBSMast.Type == 0)
                            m_TotalAmt = m_TotalAmt - bsData.Amt;
                        else
                            m_TotalAmt = m_TotalAmt + bsData.Amt;

                        bool modifyParty = false;
                        if (m_VchType == VoucherConstants.PURCHASE || m_VchType == VoucherConstants.PURCHASE_RETURN)
                        {
                            if (bsData.tmpBSMast.AdjustPurcInPartyAmt && bsData.tmpBSMast.AffectAccountingInPurc)
                                modifyParty = true;
                        }
                        if (m_VchType == VoucherConstants.SALE || m_VchType == VoucherConstants.SALE_RETURN)
                        {
                            if (bsData.tmpBSMast.AdjustSaleInPartyAmt && bsData.tmpBSMast.AffectAccountingInSale)
                                modifyParty = true;
                        }

                        if (modifyParty)
                        {
                            if (bsData.tmpBSMast.Type == 0)
                                m_PartyAmt = m_PartyAmt - bsData.Amt;
                            else
                                m_PartyAmt = m_PartyAmt + bsData.Amt;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes the item totals from scratch and falls back to the input items when no item
        /// has been kept yet. The voucher-scheme total is the sum of each item's stored Amt,
        /// independent of the price and quantity arithmetic used for the other totals.
        /// </summary>
        private void UpdateTotalItemAmt()
        {
            m_TotalItemAmt = 0;
            m_TotalDiscAmt = 0;
            m_TotalMarkupAmt = 0;
            m_TotalTaxAmt = 0;
            m_TotalItemMRP = 0;
            m_TotalItemMRPWithFreeQty = 0;
            m_TotalItemAmtForVchSM = 0;

            bool itemWiseDiscounted = _inputData?.VchConfig != null && _inputData.VchConfig.ItemwiseDiscount;

            var items = _newItemCol.Count > 0
                ? _newItemCol
                : (_inputData?.ItemEntries ?? new List<ItemDetail>());

            foreach (var itemData in items)
            {
                double amt = !itemWiseDiscounted ? itemData.Price : itemData.ListPrice;
                double freeQty = itemData.ItemDescInfo?.FreeQty ?? 0;
                // The chargeable quantity excludes free quantity and is floored at 0. Example: Qty
                // 12, FreeQty 2, rate 10 and Discount 1 give a discount of 10 and an amount of
                // 100, or 120 when tax applies to free quantity.
                double itemQty = itemData.Qty - freeQty;
                if (itemQty < 0)
                    itemQty = 0;

                double discAmt = itemData.Discount * itemQty;
                m_TotalDiscAmt = m_TotalDiscAmt + discAmt;

                double amtOnFreeQty;
                if (!CompSettings.TaxOnFreeQty)
                    amtOnFreeQty = amt * itemQty;
                else
                    amtOnFreeQty = amt * itemData.Qty;

                m_TotalItemAmt = m_TotalItemAmt + amtOnFreeQty;

                m_TotalItemAmtForVchSM = m_TotalItemAmtForVchSM + itemData.Amt;
            }
        }

        /// <summary>
        /// Builds the free item of an IncreaseFreeQty scheme from the detail. Any exception from
        /// the item lookup is caught and ignored, which leaves the master unset and the unit empty
        /// unless the detail names one.
        /// </summary>
        private ItemDetail GetItemDataFromSchemeInfo(SchemeDetailDTO schemeDet)
        {
            ItemDetail freeItem = new ItemDetail();
            freeItem.tmpQtyFreeStr = "";
            freeItem.ItemName = schemeDet.SchemeItem;

            ItemDTO itemCol = null;
            try
            {
                var invoiceService = new Controller.Services.InvoiceService();
                itemCol = invoiceService.getItemDetails(schemeDet.SchemeItem);
                if (itemCol != null)
                    freeItem.tmpItemMast = itemCol;
            }
            catch { }

            double fQty = schemeDet.SchemeQty;
            // With free quantity enabled and a zero scheme price, the whole scheme quantity
            // becomes free: Qty is 0 and the text joins zero and the quantity with a plus sign,
            // both formatted with QtyDecimal. Otherwise the scheme quantity is ordinary quantity
            // and FreeQty is 0.
            if (CompSettings.EnableFreeQty && schemeDet.Price == 0)
            {
                freeItem.Qty = 0;
                if (freeItem.ItemDescInfo == null)
                    freeItem.ItemDescInfo = new ItemDescInfoDTO();

                freeItem.ItemDescInfo.FreeQty = fQty;
                freeItem.tmpQtyFreeStr = CommonFnc.formatNum(0, CompSettings.QtyDecimal) + "+" +
                          CommonFnc.formatNum(fQty, CompSettings.QtyDecimal);
            }
            else
            {
                freeItem.Qty = fQty;
                if (freeItem.ItemDescInfo == null)
                    freeItem.ItemDescInfo = new ItemDescInfoDTO();
                freeItem.ItemDescInfo.FreeQty = 0;
            }

            // Both price fields take the scheme price, so the free item's row shows the same value
            // whatever the item-wise discount setting.
            if (schemeDet.Price != 0)
            {
                freeItem.Price = schemeDet.Price;
                freeItem.ListPrice = schemeDet.Price;
            }
            else
            {
                freeItem.Price = 0;
                freeItem.ListPrice = 0;
            }

            // A named scheme unit wins; otherwise unit type 0 takes the master's main unit and any
            // other value takes its alt. unit.
            if (string.IsNullOrWhiteSpace(schemeDet.SchemeUnit))
            {
                if (itemCol != null)
                    freeItem.UnitName = schemeDet.SchemeUnitType == 0 ? (itemCol.MainUnitName ?? "") : (itemCol.AltUnitName ?? "");
                else
                    freeItem.UnitName = "";
            }
            else
            {
                freeItem.UnitName = schemeDet.SchemeUnit;
            }

            return freeItem;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The setters pass their names explicitly; CallerMemberName fills in the name only when
        /// none is given.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
