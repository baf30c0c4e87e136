/*
 * Drives a WPF form where quantity slabs of price, MRP, discount and markup are entered for one
 * master under a sale or purchase voucher type. The user picks a master in the top section.
 * moveDown resolves its code, shows the WEF date and last entry date when date-wise pricing is on,
 * and loads stored slabs through OtherServices into Slabs. It then raises RequestLoadGrid so the
 * View can fill its grid. The View owns the editable grid and must push a snapshot back with
 * ApplySlabsFromGrid before SaveCommand runs, because save and validateSlabs read only Slabs. A
 * successful save resets the form through reInitForm.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Input;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Holds the state the commands share. _masterCode is the master open in the bottom section,
    /// _oldMasterCode lets moveDown skip a reload when the code has not changed, and _processing is
    /// raised while a save runs.
    /// </summary>
    public class frmQtySlabDiscountViewModel : INotifyPropertyChanged
    {
        // ---------------------------------------------------------------
        // Constants / fields
        // ---------------------------------------------------------------

        private const int SLAB_ROW_COUNT = 128;

        /// <summary>
        /// One OtherServices instance serves the last-date lookup, loadIQD and saveIQD.
        /// </summary>
        private OtherServices _otherServices;

        /// <summary>
        /// Lets the View see whether a save is in progress; quit checks the same flag and ignores
        /// close requests until the save finishes.
        /// </summary>
        public bool IsProcessing => _processing;
        private long _masterCode = 0L;
        private long _oldMasterCode = 0L;

        /// <summary>0 = Sale, 2 = Purchase</summary>
        private int _vchType;

        private bool _processing = false;

        // ---------------------------------------------------------------
        // Constructor
        // ---------------------------------------------------------------

        public frmQtySlabDiscountViewModel(int vchType)
        {
            // _vchType is compared only with VoucherConstants.PURCHASE to pick labels, so any
            // other value is labelled Sale. It is passed unchanged to every service call.
            _vchType = vchType;
            _otherServices = new OtherServices();

            Slabs = new List<SlabRow>();

            // The date row is shown only when company settings enable date-wise pricing. The WEF
            // date starts as today, and moveDown resets it to today each time.
            _showDateField = CompSettings.EnableDatewisePricing;
            _wefDate = DateTime.Today;

            // The form opens with only the selection section editable; moveDown and moveUp swap
            // these two flags.
            _isTopSectionEnabled = true;
            _isBottomSectionEnabled = false;

            MoveDownCommand = new RelayCommand(moveDown);
            MoveUpCommand = new RelayCommand(moveUp);
            SaveCommand = new RelayCommand(save);
            QuitCommand = new RelayCommand(quit);

            // ---- Title bar ----
            string vchLabel = (_vchType == VoucherConstants.PURCHASE) ? "Purchase" : "Sale";
            // A markup type of 3 is the same setting that makes save store no markup. In that case
            // the title drops MarkUp and names the voucher kind instead.
            string titleText = CompSettings.ItemWiseMarkupType == 3
                ? $"Item Quantity-wise Price / Discount Structure for {vchLabel} Voucher"
                : "Item Quantity-wise Price/Discount/MarkUp Structure";

            // The back arrow also runs quit, so it has the same in-progress guard and Yes/No
            // confirmation.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = titleText,
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(quit)
                }
            };

            string rateStr = (_vchType == VoucherConstants.PURCHASE) ? "Purchase Price" : "Sale Price";
            // The label is used twice so the hint names the same price column as the voucher type.
            _noteText = $"( To pick default {rateStr} from Item Master, leave {rateStr} blank. )";
        }

        // Top menu for View binding
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // Closes the window via the View code-behind.
        public event EventHandler RequestClose;

        // View-side focus signals.
        // These are raised by moveDown/moveUp and consumed by the View
        // to programmatically move WPF keyboard focus.
        public event EventHandler RequestFocusDate;
        public event EventHandler RequestFocusGrid;
        public event EventHandler RequestFocusItemName;
        /// <summary>
        /// RequestLoadGrid is raised only after Slabs has been refilled, and RequestClearGrid only
        /// after Slabs has been emptied, so handlers can read Slabs directly.
        /// </summary>
        public event EventHandler RequestLoadGrid;
        public event EventHandler RequestClearGrid;

        // ---------------------------------------------------------------
        // Bindable properties
        // ---------------------------------------------------------------

        private bool _isTopSectionEnabled;
        public bool IsTopSectionEnabled
        {
            get => _isTopSectionEnabled;
            set { _isTopSectionEnabled = value; OnPropertyChanged(nameof(IsTopSectionEnabled)); }
        }

        private bool _isBottomSectionEnabled;
        public bool IsBottomSectionEnabled
        {
            get => _isBottomSectionEnabled;
            set { _isBottomSectionEnabled = value; OnPropertyChanged(nameof(IsBottomSectionEnabled)); }
        }

        /// <summary>
        /// _recType starts at 5 and no shown code changes it. It is the master type sent to the
        /// last-date lookup, loadIQD and saveIQD.
        /// </summary>
        private int _recType = 5;

        private bool _isItemName = true;
        public bool IsItemName
        {
            get => _isItemName;
            set
            {
                _isItemName = value;
                OnPropertyChanged(nameof(IsItemName));
                // Setting this to true empties ItemValue; setting it false leaves the text alone.
                // IsItemGroup below behaves the same way.
                if (_isItemName)
                {
                    ItemValue = "";
                }
            }
        }

        private bool _isItemGroup;
        public bool IsItemGroup
        {
            get => _isItemGroup;
            set
            {
                _isItemGroup = value;
                OnPropertyChanged(nameof(IsItemGroup));
                if (_isItemGroup)
                {
                    ItemValue = "";
                }
            }
        }

        private string _itemValue = "";
        public string ItemValue
        {
            get => _itemValue;
            set { _itemValue = value; OnPropertyChanged(nameof(ItemValue)); }
        }

        // Date-wise pricing — controls visibility of the WEF date row
        private bool _showDateField;
        public bool ShowDateField
        {
            get => _showDateField;
            set { _showDateField = value; OnPropertyChanged(nameof(ShowDateField)); }
        }

        // The WEF date for date-wise pricing
        private DateTime _wefDate;
        public DateTime WEFDate
        {
            get => _wefDate;
            // Also notifies WEFDateText, because that string is computed from the same field.
            set { _wefDate = value; OnPropertyChanged(nameof(WEFDate)); OnPropertyChanged(nameof(WEFDateText)); }
        }

        // String-backed property for the WEF date textbox.
        // Accepts dd-MM-yyyy, dd-MM, or single-number day input (expands to current month/year).
        public string WEFDateText
        {
            get => _wefDate.ToString("dd-MM-yyyy");
            set
            {
                string s = value?.Trim() ?? "";
                // Null or blank input returns early and leaves the previous date in place.
                if (string.IsNullOrEmpty(s)) return;

                DateTime? result = null;

                // Formats are tried in order: full dd-MM-yyyy, then a bare day number, then dd-MM.
                // Example: on a day in March, "7" becomes 07-03 of this year and "15-08" becomes
                // 15 August of this year.
                if (DateTime.TryParseExact(s, "dd-MM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime full))
                    result = full;
                else if (int.TryParse(s, out int dayOnly) && dayOnly >= 1 && dayOnly <= 31)
                {
                    // A day past the end of the current month, such as 31 in a 30-day month, makes
                    // the constructor throw. The empty catch leaves result null, so the date stays
                    // unchanged.
                    try { result = new DateTime(DateTime.Today.Year, DateTime.Today.Month, dayOnly); }
                    catch { }
                }
                else if (DateTime.TryParseExact(s, "dd-MM", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dayMonth))
                {
                    try { result = new DateTime(DateTime.Today.Year, dayMonth.Month, dayMonth.Day); }
                    catch { }
                }

                // Input that matches no format changes nothing and raises no notification.
                if (result.HasValue)
                {
                    _wefDate = result.Value;
                    OnPropertyChanged(nameof(WEFDateText));
                    OnPropertyChanged(nameof(WEFDate));
                }
            }
        }

        // Last entry date (date-wise pricing)
        private string _lastEntryDateText = "";
        public string LastEntryDateText
        {
            get => _lastEntryDateText;
            set { _lastEntryDateText = value; OnPropertyChanged(nameof(LastEntryDateText)); }
        }

        // Note on Price (row below header)
        private string _noteText;
        public string NoteText
        {
            get => _noteText;
            set
            {
                _noteText = value;
                OnPropertyChanged(nameof(NoteText));
            }
        }

        // Slab rows (blank ones ignored on save)
        public List<SlabRow> Slabs { get; set; }

        // Called by the View to push grid snapshot into the ViewModel before saving.
        public void ApplySlabsFromGrid(List<SlabRow> snapshot)
        {
            // Slabs is cleared and refilled with the same row objects from the snapshot.
            // validateSlabs and save read nothing else, so this must run before SaveCommand.
            Slabs.Clear();
            foreach (SlabRow r in snapshot) Slabs.Add(r);
        }

        // ---------------------------------------------------------------
        // Commands
        // ---------------------------------------------------------------

        public ICommand MoveDownCommand { get; }
        public ICommand MoveUpCommand { get; }
        public ICommand SaveCommand { get; }
        public ICommand QuitCommand { get; }

        // ---------------------------------------------------------------
        // moveDown
        // ---------------------------------------------------------------

        private void moveDown(object parameter)
        {
            // The grid section is enabled first; the end of the method reverts this if the name
            // did not resolve to a code.
            IsTopSectionEnabled = false;
            IsBottomSectionEnabled = true;

            // Resolution uses record type 6 when IsItemName is set and 5 otherwise. A blank
            // ItemValue gives code 0 without any lookup.
            int resolvedRecType = IsItemName ? 6 : 5;

            _masterCode = CommonFunctions.BlankStr(ItemValue) ? 0 : MasterHelper.MasterName2CodeIfExist(ItemValue.Trim(), resolvedRecType);

            // ---- Date-wise pricing: set WEF date and show last entry date ----
            if (CompSettings.EnableDatewisePricing)
            {
                // The last-date lookup runs even when the code is 0; its result only fills
                // LastEntryDateText.
                DateTime? lastDt = _otherServices.GetLastDateForIQDAndPIR(
                    _recType, _masterCode, _vchType, 0);

                WEFDate = DateTime.Today;

                LastEntryDateText = lastDt.HasValue
                    ? $"( Last Entry Date : {lastDt.Value:dd-MM-yyyy} )"
                    : "";

                // Focus goes to the date box only when the date row is visible; without date-wise
                // pricing, focus goes to the grid further down.
                if (ShowDateField && IsBottomSectionEnabled)
                    RequestFocusDate?.Invoke(this, EventArgs.Empty);
            }

            // Slabs are loaded only when the code differs from the one last loaded, so moving up
            // and back down on the same master does not reload the grid. After reInitForm both
            // codes are 0, so an unresolved name loads nothing.
            if (_masterCode != _oldMasterCode)
            {
                _oldMasterCode = _masterCode;
                loadSlabsFromDB();
            }

            if (!CompSettings.EnableDatewisePricing)
                RequestFocusGrid?.Invoke(this, EventArgs.Empty);

            // In date-wise mode the focus-date event may already have fired. RequestFocusItemName
            // is raised after it, so focus returns to the name box.
            if (_masterCode == 0)
            {
                // Invalid item — revert
                IsBottomSectionEnabled = false;
                IsTopSectionEnabled = true;
                RequestFocusItemName?.Invoke(this, EventArgs.Empty);
            }
        }

        // Called by the View after a WEF-date change to reload grid values.
        public void ReloadSlabs()
        {
            // With no master open there is nothing to reload, so a date change before a valid
            // moveDown is ignored.
            if (_masterCode == 0) return;
            loadSlabsFromDB();
        }

        // Load slabs for current master + WEF date and push to the grid via RequestLoadGrid.
        private void loadSlabsFromDB()
        {
            DateTime? iqdWef;

            // Without date-wise pricing no WEF date is sent, and loadIQD receives null.
            if (!CompSettings.EnableDatewisePricing)
                iqdWef = null;
            else
                iqdWef = _wefDate;

            List<IQDData> iqdList = _otherServices.loadIQD(_recType, _masterCode, _vchType, iqdWef);

            Slabs.Clear();
            // Serial numbers are rebuilt from 1 in the order loadIQD returns the records, not read
            // from the stored SrNo.
            int sr = 1;
            foreach (IQDData iqd in iqdList)
            {
                // Each record becomes a row of display strings. Basis 1 and 2 map to Upto and
                // Above, and numbers are formatted with the company's quantity, currency and
                // item-wise discount decimal settings. A blank compound string becomes empty.
                Slabs.Add(new SlabRow
                {
                    SNo = sr.ToString(),
                    Basis = ChoiceInt2Str(iqd.DiscBasis),
                    Quantity = CommonFnc.FormatNum(iqd.Qty, 16, CompSettings.QtyDecimal, true, false),
                    SalePrice = CommonFnc.FormatNum(iqd.Price, 16, CompSettings.CurDecimal, true, false),
                    MRP = CommonFnc.FormatNum(iqd.MRP, 16, CompSettings.CurDecimal, true, false),
                    Discount = CommonFnc.FormatNum(iqd.DiscPerc, 4 + CompSettings.ItemwiseDiscDecimal, CompSettings.ItemwiseDiscDecimal, false, false),
                    CompoundDisc = CommonFunctions.BlankStr(iqd.CompoundDiscount) ? "" : iqd.CompoundDiscount,
                    MarkUp = CommonFnc.FormatNum(iqd.MarkUpPerc, 8 + CompSettings.ItemwiseDiscDecimal, CompSettings.ItemwiseDiscDecimal, false, false),
                    CompoundMarkUp = CommonFunctions.BlankStr(iqd.CompoundMarkup) ? "" : iqd.CompoundMarkup
                });
                sr++;
            }

            // Notify grid that new data is ready
            RequestLoadGrid?.Invoke(this, EventArgs.Empty);
        }

        // ---------------------------------------------------------------
        // moveUp
        // ---------------------------------------------------------------

        private void moveUp(object parameter)
        {
            // Returns editing to the selection section without touching Slabs or _oldMasterCode.
            IsTopSectionEnabled = true;
            IsBottomSectionEnabled = false;
            RequestFocusItemName?.Invoke(this, EventArgs.Empty);
        }

        // ---------------------------------------------------------------
        // save
        // ---------------------------------------------------------------

        private void save(object parameter)
        {
            // The flag is set before validation so quit is ignored while error popups are open.
            // Every exit path below clears it.
            _processing = true;
            if (!validateSlabs())
            {
                _processing = false;
                return;
            }

            // The pricing mode decides which columns are stored. In mode 1, price and MRP are
            // stored as 0. In mode 2, discount and markup are stored as 0 and both compound
            // strings as empty.
            int pdPrice = CommonFunctions.GetPricingModeApplicableToVal(_vchType, 0);

            bool useSince = pdPrice != 1;
            bool notMode2 = pdPrice != 2;
            // Example: with pricing mode 0, discount type 1 and markup type 3, discount and
            // compound discount are kept, while markup is stored as 0 and compound markup as
            // empty.
            bool useDiscount = notMode2 && CompSettings.ItemWiseDiscountType != 3;
            bool useCompoundDisc = notMode2 && CompSettings.ItemWiseDiscountType == 1;
            bool useMarkUp = notMode2 && CompSettings.ItemWiseMarkupType != 3;
            bool useCompoundMarkUp = notMode2 && CompSettings.ItemWiseMarkupType == 1;

            List<IQDData> iqdList = new List<IQDData>();
            int srNo = 1;

            foreach (SlabRow row in Slabs)
            {
                // Validation has already rejected blank rows before the last filled one, so only
                // trailing blanks are skipped here and SrNo runs 1..n in grid order.
                if (isBlank(row)) continue;

                // Without date-wise pricing, CompSettings.CurFY is stored as the WEF. Absolute
                // discount and markup amounts are always saved as 0 from this form.
                iqdList.Add(new IQDData
                {
                    SrNo = srNo,
                    MasterCode = _masterCode,
                    MasterType = _recType,
                    VchType = _vchType,
                    IQDWEF = CompSettings.EnableDatewisePricing ? _wefDate : CompSettings.CurFY,
                    DiscBasis = ChoiceStr2Int(row.Basis),
                    Qty = toDouble(row.Quantity),
                    Price = useSince ? toDouble(row.SalePrice) : 0,
                    MRP = useSince ? toDouble(row.MRP) : 0,
                    DiscPerc = useDiscount ? toDouble(row.Discount) : 0,
                    AbsDiscAmt = 0,
                    MarkUpPerc = useMarkUp ? toDouble(row.MarkUp) : 0,
                    AbsMarkUpAmt = 0,
                    CompoundDiscount = useCompoundDisc ? (row.CompoundDisc ?? "") : "",
                    CompoundMarkup = useCompoundMarkUp ? (row.CompoundMarkUp ?? "") : ""
                });
                srNo++;
            }

            try
            {
                DateTime iqdWEF = CompSettings.EnableDatewisePricing ? _wefDate : CompSettings.CurFY;
                // The master, voucher type, record type and WEF are passed alongside the list, so
                // an all-blank grid still reaches saveIQD with an empty list.
                _otherServices.saveIQD(iqdList, _masterCode, _vchType, _recType, iqdWEF);
                // The form is reset only from the success popup's callback. On an exception only
                // the message is shown and the grid keeps its rows.
                PopupService.Instance.ShowSuccess("Saved", "Quantity-wise price / discount structure saved successfully.", () => reInitForm());
            }
            catch (Exception ex)
            {
                showError(ex.Message);
            }
            finally
            {
                _processing = false;
            }
        }

        private void reInitForm()
        {
            // Clearing both codes means the next moveDown on any valid master differs from
            // _oldMasterCode and loads from the database.
            _masterCode = 0;
            _oldMasterCode = 0;
            LastEntryDateText = "";

            // Slabs is emptied before RequestClearGrid is raised, so a View handler that reads it
            // sees no rows.
            Slabs.Clear();

            // Tell the View to clear and rebuild its grid rows.
            RequestClearGrid?.Invoke(this, EventArgs.Empty);

            IsTopSectionEnabled = true;
            IsBottomSectionEnabled = false;

            RequestFocusItemName?.Invoke(this, EventArgs.Empty);
        }

        // ---------------------------------------------------------------
        // validateSlabs
        // ---------------------------------------------------------------

        private bool validateSlabs()
        {
            // Validate item name if IsItemName is selected
            if (IsItemName)
            {
                string itemVal = ItemValue?.Trim() ?? "";
                // The item check resolves ItemValue with MasterConstants.ITEM_MAST, and a result
                // of 0 stops the save. No name check is made when IsItemName is false.
                if (MasterHelper.MasterName2CodeIfExist(itemVal, MasterConstants.ITEM_MAST) == 0)
                {
                    showError("Invalid Item Name");
                    return false;
                }
            }

            // Find last non-blank row
            int lastNonBlank = -1;
            // lastNonBlank marks the end of the filled region. Rows after it are trailing blanks:
            // they are not checked here and save skips them.
            for (int i = 0; i < Slabs.Count; i++)
                if (!isBlank(Slabs[i])) lastNonBlank = i;

            // An all-blank grid passes, and the Upper Limit check at the end is skipped.
            if (lastNonBlank < 0)
                return true; // All rows are blank — nothing to validate

            // Tracks whether an "Above" basis has been seen.
            bool iqD_aboveFound = false;

            for (int i = 0; i <= lastNonBlank; i++)
            {
                SlabRow row = Slabs[i];

                // A blank row inside the filled region is rejected, so a gap between filled rows
                // cannot be saved.
                if (isBlank(row))
                {
                    showError($"Row No. - {row.SNo} is blank.");
                    return false;
                }

                if (CommonFunctions.BlankStr(row.Basis))
                {
                    showError($"Invalid Discount Basis (S.No. - {row.SNo})");
                    return false;
                }

                if (toDouble(row.Quantity) == 0)
                {
                    showError($"Invalid Quantity ( S.No. - {row.SNo} )");
                    return false;
                }

                // Only the upper bound of 100 is tested; negative discounts are not checked here.
                if (toDouble(row.Discount) > 100)
                {
                    showError($"Discount Percentage can not be greater than 100 ( S.No. - {row.SNo} )");
                    return false;
                }

                if (!CommonFunctions.BlankStr(row.CompoundDisc))
                {
                    string compErr = "";
                    // ValidateCompoundDiscount may set the message through ref, and a generic
                    // message is used when it stays blank. Compound markup goes through the same
                    // validator below.
                    if (!CommonFunctions.ValidateCompoundDiscount(row.CompoundDisc, ref compErr))
                    {
                        if (CommonFunctions.BlankStr(compErr))
                            compErr = "Compound Discount is Invalid.";
                        showError(compErr);
                        return false;
                    }
                }

                if (!CommonFunctions.BlankStr(row.CompoundMarkUp))
                {
                    string compErr2 = "";
                    if (!CommonFunctions.ValidateCompoundDiscount(row.CompoundMarkUp, ref compErr2))
                    {
                        if (CommonFunctions.BlankStr(compErr2))
                            compErr2 = "Compound Discount is Invalid.";
                        showError(compErr2);
                        return false;
                    }
                }

                if (row.Basis == "Above")
                    iqD_aboveFound = true;

                // Every comparison below looks only at the directly preceding row.
                if (i > 0)
                {
                    SlabRow prev = Slabs[i - 1];

                    // Rows count as duplicates when basis, sale price, quantity and discount all
                    // match; MRP, markup and compound fields are not compared.
                    if (row.Basis == prev.Basis &&
                        toDouble(row.SalePrice) == toDouble(prev.SalePrice) &&
                        toDouble(row.Quantity) == toDouble(prev.Quantity) &&
                        toDouble(row.Discount) == toDouble(prev.Discount))
                    {
                        showError($"Duplicate Entries\n  S.No. - {prev.SNo} & {row.SNo}");
                        return false;
                    }

                    // Only two adjacent Above rows are rejected here.
                    if (row.Basis == "Above" && prev.Basis == "Above")
                    {
                        showError($"Two Upper Limits can not be set\n  S.No. - {prev.SNo} & {row.SNo}");
                        return false;
                    }

                    double actualQty = toDouble(row.Quantity);
                    double previousQty = toDouble(prev.Quantity);

                    // Example: Upto 10, Upto 20, Above 20 passes, because Upto needs a strictly
                    // larger quantity while Above only needs one that is not smaller. Upto 10
                    // followed by Upto 10 with a different price fails here.
                    if (row.Basis == "Upto" && actualQty <= previousQty)
                    {
                        showError($"Quantity in Row {row.SNo} cannot be less than or equal to Row {prev.SNo} quantity");
                        return false;
                    }

                    if ((row.Basis == "Above" && actualQty < previousQty) || actualQty == 0)
                    {
                        showError($"Quantity in Row {row.SNo} cannot be less than Row {prev.SNo} quantity or equal to zero");
                        return false;
                    }
                }
            }

            // Once any row is filled, at least one row must have basis Above.
            if (!iqD_aboveFound)
            {
                showError("Upper Limit Not Set");
                return false;
            }

            return true;
        }

        // ---------------------------------------------------------------
        // Quit
        // ---------------------------------------------------------------

        private void quit(object parameter)
        {
            // Quit does nothing during a save. Otherwise it raises RequestClose only after a Yes
            // from the popup.
            if (_processing)
                return;
            if (PopupService.Instance.AskYesNo("Do you want to quit ?", "Quit ?"))
                RequestClose?.Invoke(this, EventArgs.Empty);
        }

        // ---------------------------------------------------------------
        // Static discount basis conversion helpers
        // ---------------------------------------------------------------

        /// <summary>Converts a dropdown display string ("", "Upto", "Above") to the integer used by the DB layer.</summary>
        private static int ChoiceStr2Int(string basis)
        {
            // Any other text, including empty, maps to 0. ChoiceInt2Str below is the reverse
            // mapping and turns unknown numbers into empty text.
            if (basis == "Upto") return 1;
            if (basis == "Above") return 2;
            return 0;
        }

        /// <summary>Converts the integer from the DB layer to a dropdown display string.</summary>
        private static string ChoiceInt2Str(int basis)
        {
            if (basis == 1) return "Upto";
            if (basis == 2) return "Above";
            return "";
        }

        // ---------------------------------------------------------------
        // Utility helpers
        // ---------------------------------------------------------------

        private static bool isBlank(SlabRow r)
            => CommonFunctions.BlankStr(r.Basis) && toDouble(r.Quantity) == 0;

        /// <summary>
        /// Null strings reach Text2Dbl as empty. isBlank above treats a row as blank when its basis
        /// is empty and its quantity is zero, even if the price or discount cells hold values.
        /// </summary>
        private static double toDouble(string s)
            => CommonFnc.Text2Dbl(s ?? "");

        /// <summary>
        /// Every validation and save error uses this same popup title.
        /// </summary>
        private void showError(string message)
            => PopupService.Instance.ShowError("Invalid Data !", message);

        // ---------------------------------------------------------------
        // INotifyPropertyChanged boilerplate
        // ---------------------------------------------------------------

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every setter in this class passes nameof explicitly, so the caller-member default is not
        /// relied on.
        /// </summary>
        private void OnPropertyChanged(
            [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this,
                new PropertyChangedEventArgs(propertyName));
        }
    }

    // -------------------------------------------------------------------
    // SlabRow  –  one row of the slab grid
    //   SNo            (read-only display)
    //   Basis          ("", "Upto", "Above")
    //   Quantity       (Qty decimal)
    //   SalePrice      (Currency decimal)
    //   MRP            (Currency decimal)
    //   Discount       (ItemwiseDiscDecimal)
    //   CompoundDisc
    //   MarkUp
    //   CompoundMarkUp
    // -------------------------------------------------------------------
    public class SlabRow
    {
        /// <summary>
        /// All cells are strings as edited in the grid. SNo is regenerated on load, and Basis must
        /// be Upto or Above for ChoiceStr2Int to map it to a nonzero value.
        /// </summary>
        public string SNo { get; set; }
        public string Basis { get; set; }
        public string Quantity { get; set; }
        public string SalePrice { get; set; }
        public string MRP { get; set; }
        public string Discount { get; set; }
        public string CompoundDisc { get; set; }
        public string MarkUp { get; set; }
        public string CompoundMarkUp { get; set; }
    }
}
