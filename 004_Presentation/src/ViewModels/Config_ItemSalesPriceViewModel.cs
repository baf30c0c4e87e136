/*
 * Drives a modal dialog that edits how an item's sales price is derived from its purchase price:
 * the level, the markup mode and value, the round-off rule and the purchase price basis. The host
 * calls setData with an ItemDTO and two flags. That builds the level choices and turns the DTO's
 * integer codes into display strings through paired name/code switch functions. Property setters
 * keep the panels in sync: a level change shows or hides the detail panels, a round-off change
 * shows or hides the nearest-value box, and a mode change updates the value caption except while
 * loading. Save validates, writes the display strings back into the same DTO as codes, sets
 * EntryDone and raises RequestClose; quit raises RequestClose with EntryDone false, and getData
 * returns the DTO.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using CrossCutting;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Constants;
using Presentation.Commands;
using Presentation.Services;

namespace Presentation.ViewModels
{
    public class Config_ItemSalesPriceViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised by both save and quit; the host tells them apart by reading EntryDone.
        /// </summary>
        public event Action RequestClose;

        private void onPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        // level options (may be conditional even in view)
        public ObservableCollection<string> levelOptions { get; } = new ObservableCollection<string>();
        /// <summary>
        /// Set true only by a saveRec that passes validation, and false by quitRec.
        /// </summary>
        public bool EntryDone { get; private set; }

        /// <summary>
        /// EnableMrpLevel and EnableParamLevel are set by setData and read only in
        /// buildLevelOptions, so changing them afterwards does not rebuild levelOptions.
        /// </summary>
        public bool EnableMrpLevel { get; set; }
        public bool EnableParamLevel { get; set; }

        // others
        public ObservableCollection<string> modeOptions { get; } = new ObservableCollection<string>();
        public ObservableCollection<string> roundOffOptions { get; } = new ObservableCollection<string>();
        public ObservableCollection<string> ppBasisOptions { get; } = new ObservableCollection<string>();

        // buffred properties
        private ItemDTO m_ItemMast = new ItemDTO();
        /// <summary>
        /// These display strings also serve as keys: the name-to-code switches compare against them
        /// exactly. Any text that matches none of them, including null, maps to that switch's
        /// default code.
        /// </summary>
        private const string LEVEL_NOT_REQUIRED = "Not Required";
        private const string LEVEL_ITEM = "Item level";
        private const string LEVEL_PARAMETER = "Parameter Level";
        private const string LEVEL_MRP = "MRP level";
        private const string MODE_PERCENTAGE = "Add Percentage";
        private const string MODE_PERCENTAGE_INCLUSIVE = "Add Percentage Inclusive";
        private const string MODE_ABSOLUTE = "Add Absolute Amount";
        private const string ROUNDOFF_UPPER = "Always Upper";
        private const string ROUNDOFF_LOWER = "Always Lower";
        private const string ROUNDOFF_AUTO = "Automatic";
        private const string ROUNDOFF_NONE = "None";
        private const string BASIS_LISTPRICE = "List Price";
        private const string BASIS_DISCOUNTED = "Discounted Price";
        private const string BASIS_EFFECTIVE = "Effective Price";
        private const string BASIS_ALL_INCLUSIVE = "All Incl. Price";
        /// <summary>
        /// Captions for the value box. The load-time and interactive captions differ for the
        /// inclusive and absolute modes; see updateValueCaption.
        /// </summary>
        private const string CAPTION_SPECIFY_PERCENTAGE = "Specify Percentage";
        private const string CAPTION_SPECIFY_PERCENTAGE_INCLUSIVE = "Specify Percentage Inclusive";
        private const string CAPTION_SPECIFY_ABSOLUTE_AMOUNT = "Specify Absolute Amount";
        private const string CAPTION_SPECIFY_AMOUNT = "Specify Amount";
        private string _selectedLevel;
        private string _selectedMode;
        private string _value;
        private string _selectedRoundOffMode;
        /// <summary>
        /// Default shown before data is loaded and used again whenever a stored nearest value is
        /// zero or the level is Not Required.
        /// </summary>
        private string _nearestRounding = "1";
        private string _selectedPPBasis;
        /// <summary>
        /// The defaults here match the Add Percentage mode: percentage caption and percent info
        /// visible.
        /// </summary>
        private string _valueCaption = CAPTION_SPECIFY_PERCENTAGE;
        private bool _isPercentInfoVisible = true;
        private bool _isDetailVisible = true;
        private bool _isNearestVisible = true;
        /// <summary>
        /// The basis picker starts hidden and is shown only by enableForm at Item level.
        /// </summary>
        private bool _isPPBasisVisible = false;
        /// <summary>
        /// While true, the selectedMode setter skips updateValueCaption so that setMarkupMode can
        /// apply the load-time caption itself.
        /// </summary>
        private bool _loadingMode = false; // changed-event needs suppression, like VB

        // string SPFromPPLevels as displayed in UI
        public string selectedLevel
        {
            get { return _selectedLevel; }
            // Every assignment, including the one made while loading, re-applies panel visibility.
            // A null or unknown name maps to LevelNotRequired and hides the details.
            set
            {
                _selectedLevel = value;
                onPropertyChanged(nameof(selectedLevel));
                if (spFromPPName2Level(value) == NVConstant.SalePrice_Level.LevelNotRequired)
                    disableForm();
                else
                    enableForm();
            }
        }

        public string selectedMode
        {
            get { return _selectedMode; }
            // During user edits, this picks the interactive caption; during load, _loadingMode
            // defers the caption to setMarkupMode.
            set
            {
                _selectedMode = value;
                onPropertyChanged(nameof(selectedMode));
                if (_loadingMode == false)
                    updateValueCaption(p_Loading: false);
            }
        }

        /// <summary>
        /// Markup value kept as text. It is formatted with CurDecimal digits on load and parsed
        /// with Text2Dbl on save and in validation.
        /// </summary>
        public string value
        {
            get { return _value; }
            set { _value = value; onPropertyChanged(nameof(value)); }
        }

        /// <summary>
        /// The nearest-value visibility also depends on isDetailVisible, so a change here cannot
        /// show the box while the level is Not Required.
        /// </summary>
        public string selectedRoundOffMode
        {
            get { return _selectedRoundOffMode; }
            set
            {
                _selectedRoundOffMode = value;
                onPropertyChanged(nameof(selectedRoundOffMode));
                updateNearestVisible();
            }
        }

        /// <summary>
        /// Text of the nearest-to value. When the box is visible, zero and values above 100 are
        /// rejected and reset to "1".
        /// </summary>
        public string nearestRounding
        {
            get { return _nearestRounding; }
            set { _nearestRounding = value; onPropertyChanged(nameof(nearestRounding)); }
        }

        public string selectedPPBasis
        {
            get { return _selectedPPBasis; }
            set { _selectedPPBasis = value; onPropertyChanged(nameof(selectedPPBasis)); }
        }

        public string valueCaption
        {
            get { return _valueCaption; }
            set { _valueCaption = value; onPropertyChanged(nameof(valueCaption)); }
        }

        public bool isPercentInfoVisible
        {
            get { return _isPercentInfoVisible; }
            set
            {
                _isPercentInfoVisible = value;
                onPropertyChanged(nameof(isPercentInfoVisible));
            }
        }

        public bool isDetailVisible
        {
            get { return _isDetailVisible; }
            set
            {
                _isDetailVisible = value;
                onPropertyChanged(nameof(isDetailVisible));
            }
        }

        public bool isNearestVisible
        {
            get { return _isNearestVisible; }
            set
            {
                _isNearestVisible = value;
                onPropertyChanged(nameof(isNearestVisible));
            }
        }

        public bool isPPBasisVisible
        {
            get { return _isPPBasisVisible; }
            set
            {
                _isPPBasisVisible = value;
                onPropertyChanged(nameof(isPPBasisVisible));
            }
        }

        /// <summary>
        /// Read from CompSettings on each get, with no change notification.
        /// </summary>
        public string currencySymbol => CompSettings.CurSymbol;

        public ICommand saveCommand { get; }
        public ICommand quitCommand { get; }

        /// <summary>
        /// Only the mode, round-off and basis lists are filled here; levelOptions stays empty until
        /// setData runs.
        /// </summary>
        public Config_ItemSalesPriceViewModel()
        {
            setInputControl();

            // Save button equivalent to VB cmdSave_Click  calls saveRec
            saveCommand = new RelayCommand(_ => saveRec());

            // Quit / Cancel button equivalent to VB cmdQuit_Click and arrow button with (Me.Close + DialogResult.Cancel)
            quitCommand = new RelayCommand(_ => quitRec());
        } // Config_ItemSalesPriceViewModel

        /// <summary>
        /// Each list is cleared first, so calling this again does not duplicate entries. The basis
        /// names come from purcPriceBasis2Name so they match what purcPriceName2Basis parses back.
        /// </summary>
        private void setInputControl()
        {
            // SP From PP modes
            modeOptions.Clear();
            modeOptions.Add(MODE_PERCENTAGE);           //  Percentage
            modeOptions.Add(MODE_PERCENTAGE_INCLUSIVE); //  Percentage Inclusive
            modeOptions.Add(MODE_ABSOLUTE);             //  Absolute Amount

            // SP From PP round off limit
            roundOffOptions.Clear();
            roundOffOptions.Add(ROUNDOFF_UPPER); //  Always Upper  (ROUND_OFF_CEILING)
            roundOffOptions.Add(ROUNDOFF_LOWER);  //  Always Lower  (ROUND_OFF_FLOOR)
            roundOffOptions.Add(ROUNDOFF_AUTO);  //  Automatic     (ROUND_OFF_AUTO)
            roundOffOptions.Add(ROUNDOFF_NONE);  //  None          (ROUND_OFF_NONE)

            // SP From PP Purchase Price basis
            ppBasisOptions.Clear();
            ppBasisOptions.Add(purcPriceBasis2Name(NVConstant.PurchasePriceBasis.ListPrice));
            ppBasisOptions.Add(purcPriceBasis2Name(NVConstant.PurchasePriceBasis.DiscountedPrice));
            ppBasisOptions.Add(purcPriceBasis2Name(NVConstant.PurchasePriceBasis.EffectivePrice));
            ppBasisOptions.Add(purcPriceBasis2Name(NVConstant.PurchasePriceBasis.AllInclusivePrice));
        } // setInputControl

        /// <summary>
        /// Not Required and Item level are always offered. Parameter level needs all four flags to
        /// be true. MRP level needs three flags, or the item to be already saved at LevelMRP, so
        /// that a stored MRP choice still has a matching entry. For example, with
        /// EnableMRPWiseStock false but SPFromPPLevel equal to LevelMRP, "MRP level" is still
        /// added.
        /// </summary>
        private void buildLevelOptions()
        {
            levelOptions.Clear();
            levelOptions.Add(LEVEL_NOT_REQUIRED);
            levelOptions.Add(LEVEL_ITEM);

            // parameter level allowed only when settings + config flags enabled
            bool enableParam = CompSettings.EnableMultiParamStock
                                && EnableParamLevel
                                && CompSettings.MaintainSalesPricewithParam
                                && CompSettings.InputPriceValueForParam;
            if (enableParam)
                levelOptions.Add(LEVEL_PARAMETER);

            // MRP level allowed only when settings flags enabled OR already saved at MRP level
            bool enableMrp = (CompSettings.EnableMRPWiseStock
                              && EnableMrpLevel
                              && CompSettings.MaintainSalesPriceAlso)
                          || (m_ItemMast.SPFromPPLevel == NVConstant.SalePrice_Level.LevelMRP);
            if (enableMrp)
                levelOptions.Add(LEVEL_MRP);
        } // buildLevelOptions

        // ---------------------------------------------------------------
        // Data transfer APIs -- used by modal host
        // ---------------------------------------------------------------
        public void setData(ItemDTO p_udtData, bool p_EnableMrp, bool p_EnableParam)
        {
            // A null DTO is replaced by an empty one. Otherwise the caller's object is the one
            // edited, so a save changes it in place. The flags are set before buildLevelOptions
            // reads them, and the options are built before loadData selects a level from them.
            m_ItemMast = p_udtData ?? new ItemDTO();
            EnableMrpLevel = p_EnableMrp;
            EnableParamLevel = p_EnableParam;
            buildLevelOptions();
            loadData();
        } // setData

        public ItemDTO getData()
        {
            // Returns the instance held since setData; its fields change only in saveRec, so after
            // a quit it still holds the values it was loaded with.
            return m_ItemMast;
        } // getData

        // buffred
        private void loadData()
        {
            // The level is loaded first so that isDetailVisible is settled before
            // setMarkupRoundOff's round-off setter runs updateNearestVisible. For example, at
            // LevelNotRequired, disableForm hides the details, and the Automatic round-off set
            // next then leaves the nearest box hidden as well.
            setMarkupLevel();
            setMarkupMode();
            setMarkupRoundOff();
            // For example, with CurDecimal 2 and a stored 12.5, the format is "F2" and the box
            // shows "12.50".
            value = m_ItemMast.SPFromPPValue.ToString("F" + CompSettings.CurDecimal);
            // Loaded whatever the level is; an unknown basis code shows as List Price.
            selectedPPBasis = purcPriceBasis2Name(m_ItemMast.SPFromPPBasis);
        } // loadData

        private void setMarkupLevel()
        {
            selectedLevel = spFromPPLevel2Name(m_ItemMast.SPFromPPLevel);
        } // setMarkupLevel

        private void setMarkupMode()
        {
            // LostFocus caption logic disabled while loading, like VB
            _loadingMode = true;
            // The finally block resets the flag even if a setter throws, so later user mode
            // changes still update the caption.
            try
            {
                selectedMode = spFromPPMode2Name(m_ItemMast.SPFromPPMode);
            }
            finally
            {
                _loadingMode = false;
            } // try-finally

            // Applies the load-time caption: a stored inclusive mode shows "Specify Percentage",
            // while choosing that mode interactively shows "Specify Percentage Inclusive".
            updateValueCaption(p_Loading: true);
        } // setMarkupMode

        private void setMarkupRoundOff()
        {
            // At Not Required, the stored round-off settings are ignored and the form shows
            // Automatic with "1".
            if (m_ItemMast.SPFromPPLevel == NVConstant.SalePrice_Level.LevelNotRequired)
            {
                nearestRounding = "1";
                selectedRoundOffMode = ROUNDOFF_AUTO;
                return;
            } // if (m_ItemMast.SPFromPPLevel = LevelNotRequired)

            selectedRoundOffMode = roundOffMode2Name(m_ItemMast.SPFromPPRoundOffLimit);
            // A stored zero is shown as "1", so the nearest box never starts at a value the
            // validation would reject.
            nearestRounding = m_ItemMast.SPFromPPRoundOffNearestTo == 0
                ? "1"
                : m_ItemMast.SPFromPPRoundOffNearestTo.ToString();
        } // setMarkupRoundOff

        private void getMarkupLevel()
        {
            // Writes the level code and re-applies visibility to match it.
            m_ItemMast.SPFromPPLevel = spFromPPName2Level(selectedLevel);
            if (m_ItemMast.SPFromPPLevel == NVConstant.SalePrice_Level.LevelNotRequired) disableForm();
            else enableForm();
        } // getMarkupLevel

        private void getMarkupMode()
        {
            m_ItemMast.SPFromPPMode = spFromPPName2Mode(selectedMode);
        } // getMarkupMode

        private void getMarkupRoundOff()
        {
            // The nearest value is written only when the mode is not None; with None, the DTO
            // keeps whatever nearest value it already had.
            int v_Mode = roundOffName2Mode(selectedRoundOffMode);
            m_ItemMast.SPFromPPRoundOffLimit = v_Mode;
            if (v_Mode != NVConstant.RoundOffLimit.RoundOffNone)
                m_ItemMast.SPFromPPRoundOffNearestTo = Controller.Helpers.CommonFnc.Text2Int(nearestRounding);
        } // getMarkupRoundOff

        /// <summary>
        /// If validation fails, nothing is written to the DTO and the dialog stays open.
        /// </summary>
        private void saveRec()
        {
            if (processAtSaving() == false) return;

            // The level must be written first, because the basis choice below reads
            // m_ItemMast.SPFromPPLevel.
            getMarkupLevel();
            getMarkupMode();
            getMarkupRoundOff();
            m_ItemMast.SPFromPPValue = Controller.Helpers.CommonFnc.Text2Dbl(value);
            // A basis is kept only at Item level; every other level stores ListPrice, whatever the
            // hidden picker shows.
            m_ItemMast.SPFromPPBasis = m_ItemMast.SPFromPPLevel == NVConstant.SalePrice_Level.LevelItem
                ? purcPriceName2Basis(selectedPPBasis)
                : NVConstant.PurchasePriceBasis.ListPrice;

            // EntryDone is set before RequestClose so that a host reading it inside the close
            // handler sees true.
            EntryDone = true;
            // Close modal -- host dialog handles DialogResult
            RequestClose?.Invoke();
        } // saveRec

        private void quitRec()
        {
            // Nothing is written to the DTO on quit.
            EntryDone = false;
            RequestClose?.Invoke();
        } // quitRec

        // ---------------------------------------------------------------
        // Event methods -- called directly from code-behind (close modal)
        // ---------------------------------------------------------------
        public void txtSpecifyMarkup_LostFocus()
        {
            // Only the Add Percentage Inclusive mode is checked. A value of exactly 100 passes;
            // "120" shows an error and is reset to "0.00" when CurDecimal is 2.
            if (spFromPPName2Mode(selectedMode) != NVConstant.SalePrice_Mode.AddPercentageInclusive)
                return;

            if (Controller.Helpers.CommonFnc.Text2Dbl(value) > 100.0)
            {
                PopupService.Instance.ShowError("Invalid Data!", "Percentage inclusive value cannot be greater than 100.");
                value = 0.0.ToString("F" + CompSettings.CurDecimal);
            }
        } // txtSpecifyMarkup_LostFocus

        public void txtRoundOffNearestVal_LostFocus()
        {
            // When the box is hidden, its text is left unchecked, matching processAtSaving.
            if (isNearestVisible == false) return;

            int v_Val = Controller.Helpers.CommonFnc.Text2Int(nearestRounding);
            // Zero is rejected first and reset to "1".
            if (v_Val == 0)
            {
                PopupService.Instance.ShowError("Invalid Data!", "Round off nearest to value cannot be Zero.");
                nearestRounding = "1";
                return;
            }
            // For example, 150 shows this error and resets the box to "1".
            if (v_Val > 100)
            {
                PopupService.Instance.ShowError("Invalid Data!", "Round off nearest to value cannot be greater than 100.");
                nearestRounding = "1";
            }
        } // txtRoundOffNearestVal_LostFocus

        // ---------------------------------------------------------------
        // validation (cannot sit in view only ? lives in viewmodel)
        // ---------------------------------------------------------------
        private bool processAtSaving()
        {
            // Repeats both focus checks, so a save is refused even if the LostFocus handlers never
            // ran. The round-off check runs only if the percentage check passed, so one save shows
            // at most one error, and the offending box is reset before returning false.
            bool v_Continue = true;

            if (spFromPPName2Mode(selectedMode) == NVConstant.SalePrice_Mode.AddPercentageInclusive
                && Controller.Helpers.CommonFnc.Text2Dbl(value) > 100.0)
            {
                PopupService.Instance.ShowError("Invalid Data!", "Percentage inclusive value cannot be greater than 100.");
                value = 0.0.ToString("F" + CompSettings.CurDecimal);
                v_Continue = false;
            } // if (spFromPPName2Mode(selectedMode) == NVConstant.SalePrice_Mode.AddPercentageInclusive...

            // As in the focus handler, a hidden nearest box is skipped.
            if (v_Continue && isNearestVisible)
            {
                int v_Val = Controller.Helpers.CommonFnc.Text2Int(nearestRounding);
                if (v_Val == 0)
                {
                    PopupService.Instance.ShowError("Invalid Data!", "Round off nearest to value cannot be Zero.");
                    nearestRounding = "1";
                    v_Continue = false;
                }
                else if (v_Val > 100)
                {
                    PopupService.Instance.ShowError("Invalid Data!", "Round off nearest to value cannot be greater than 100.");
                    nearestRounding = "1";
                    v_Continue = false;
                }
            } // if (v_Continue == true && isNearestVisible == true)

            return v_Continue;
        } // processAtSaving

        /// <summary>
        /// Hiding the details also hides the nearest box and basis picker, whatever round-off mode
        /// and level are selected.
        /// </summary>
        private void disableForm()
        {
            isDetailVisible = false;
            isNearestVisible = false;
            isPPBasisVisible = false;
        } // disableForm

        /// <summary>
        /// The detail panel is shown first, because updateNearestVisible reads isDetailVisible. The
        /// basis picker appears only at Item level, so Parameter and MRP levels show details
        /// without it.
        /// </summary>
        private void enableForm()
        {
            isDetailVisible = true;
            updateNearestVisible();
            isPPBasisVisible = spFromPPName2Level(selectedLevel) == NVConstant.SalePrice_Level.LevelItem;
        } // enableForm

        private void updateNearestVisible()
        {
            // For example, with details visible and round-off "None", the nearest box is hidden;
            // with Automatic it is shown.
            isNearestVisible = isDetailVisible
                && roundOffName2Mode(selectedRoundOffMode) != NVConstant.RoundOffLimit.RoundOffNone;
        } // updateNearestVisible

        private void updateValueCaption(bool p_Loading)
        {
            // A null or unknown mode name falls to the default branch, which treats it as an
            // absolute amount and hides the percent info.
            switch (spFromPPName2Mode(selectedMode))
            {
                case NVConstant.SalePrice_Mode.AddPercentage:
                    valueCaption = CAPTION_SPECIFY_PERCENTAGE;
                    isPercentInfoVisible = true;
                    break;
                case NVConstant.SalePrice_Mode.AddPercentageInclusive:
                    valueCaption = p_Loading ? CAPTION_SPECIFY_PERCENTAGE : CAPTION_SPECIFY_PERCENTAGE_INCLUSIVE;
                    isPercentInfoVisible = true;
                    break;
                default:
                    valueCaption = p_Loading ? CAPTION_SPECIFY_ABSOLUTE_AMOUNT : CAPTION_SPECIFY_AMOUNT;
                    isPercentInfoVisible = false;
                    break;
            } // switch
        } // updateValueCaption

        // SPFromPPLevels as displayed in UI
        private string spFromPPLevel2Name(int p_Level)
        {
            // Codes not listed, including LevelNotRequired itself, display as Not Required.
            switch (p_Level)
            {
                case NVConstant.SalePrice_Level.LevelParameters: return LEVEL_PARAMETER;
                case NVConstant.SalePrice_Level.LevelMRP: return LEVEL_MRP;
                case NVConstant.SalePrice_Level.LevelItem: return LEVEL_ITEM;
                default: return LEVEL_NOT_REQUIRED;
            } // switch
        } // spFromPPLevel2Name

        private int spFromPPName2Level(string p_Name)
        {
            // The inverse of spFromPPLevel2Name for the four listed names; any other string gives
            // LevelNotRequired.
            switch (p_Name)
            {
                case LEVEL_PARAMETER: return NVConstant.SalePrice_Level.LevelParameters;
                case LEVEL_MRP: return NVConstant.SalePrice_Level.LevelMRP;
                case LEVEL_ITEM: return NVConstant.SalePrice_Level.LevelItem;
                default: return NVConstant.SalePrice_Level.LevelNotRequired;
            } // switch
        } // spFromPPName2Level

        private string spFromPPMode2Name(int p_Mode)
        {
            // Any code other than the two percentage modes is shown as Add Absolute Amount.
            switch (p_Mode)
            {
                case NVConstant.SalePrice_Mode.AddPercentage: return MODE_PERCENTAGE;
                case NVConstant.SalePrice_Mode.AddPercentageInclusive: return MODE_PERCENTAGE_INCLUSIVE;
                default: return MODE_ABSOLUTE;
            } // switch
        } // spFromPPMode2Name

        private int spFromPPName2Mode(string p_Name)
        {
            // The inverse of spFromPPMode2Name. An unlisted stored mode loads as "Add Absolute
            // Amount" and saves back as AddAbsolute.
            switch (p_Name)
            {
                case MODE_PERCENTAGE: return NVConstant.SalePrice_Mode.AddPercentage;
                case MODE_PERCENTAGE_INCLUSIVE: return NVConstant.SalePrice_Mode.AddPercentageInclusive;
                default: return NVConstant.SalePrice_Mode.AddAbsolute;
            } // switch
        } // spFromPPName2Mode

        private string roundOffMode2Name(int p_Mode)
        {
            // Unlisted codes, including RoundOffAuto, show as Automatic.
            switch (p_Mode)
            {
                case NVConstant.RoundOffLimit.RoundOffCeiling: return ROUNDOFF_UPPER;
                case NVConstant.RoundOffLimit.RoundOffFloor: return ROUNDOFF_LOWER;
                case NVConstant.RoundOffLimit.RoundOffNone: return ROUNDOFF_NONE;
                default: return ROUNDOFF_AUTO;
            } // switch
        } // roundOffMode2Name

        private int roundOffName2Mode(string p_Name)
        {
            // The inverse of roundOffMode2Name; unmatched text gives RoundOffAuto.
            switch (p_Name)
            {
                case ROUNDOFF_UPPER: return NVConstant.RoundOffLimit.RoundOffCeiling;
                case ROUNDOFF_LOWER: return NVConstant.RoundOffLimit.RoundOffFloor;
                case ROUNDOFF_NONE: return NVConstant.RoundOffLimit.RoundOffNone;
                default: return NVConstant.RoundOffLimit.RoundOffAuto;
            } // switch
        } // roundOffName2Mode

        private string purcPriceBasis2Name(int p_Basis)
        {
            // Unlisted codes, including ListPrice, show as List Price.
            switch (p_Basis)
            {
                case NVConstant.PurchasePriceBasis.DiscountedPrice: return BASIS_DISCOUNTED;
                case NVConstant.PurchasePriceBasis.EffectivePrice: return BASIS_EFFECTIVE;
                case NVConstant.PurchasePriceBasis.AllInclusivePrice: return BASIS_ALL_INCLUSIVE;
                default: return BASIS_LISTPRICE;
            } // switch
        } // purcPriceBasis2Name

        private int purcPriceName2Basis(string p_Name)
        {
            // The inverse of purcPriceBasis2Name; unmatched text gives ListPrice.
            switch (p_Name)
            {
                case BASIS_DISCOUNTED: return NVConstant.PurchasePriceBasis.DiscountedPrice;
                case BASIS_EFFECTIVE: return NVConstant.PurchasePriceBasis.EffectivePrice;
                case BASIS_ALL_INCLUSIVE: return NVConstant.PurchasePriceBasis.AllInclusivePrice;
                default: return NVConstant.PurchasePriceBasis.ListPrice;
            } // switch
        } // purcPriceName2Basis
    } // class
}
