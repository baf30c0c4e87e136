/*
 * Backs a barcode sheet configuration form for one named print format. The constructor fills the
 * option lists and the sheet presets, applies default values, then overwrites them with the saved
 * format returned by BarCodeService. Property setters chain into one another: the sheet type
 * governs the sheet-for-printing and paper-type choices, picking a preset sheet fills every layout
 * field, and changing the scale mode rescales the measurements in place. Measurements are shown as
 * strings in the chosen unit but are stored in inches. Save and Configure Label both validate
 * first, then build the DTO from the form; Save persists it and Configure Label passes it on.
 */
using Controller.Constants;
using Controller.Helpers;
using Controller.Printing.Barcode_Printing.Services;
using Domain.DTOs;
using Domain.Enums;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// View-model behind the barcode sheet configuration page.
    /// Constructed with the format name; loads the existing format settings from the database,
    /// binds the form, and persists changes back through BarCodeService.
    /// </summary>
    public class FrmBCSheetViewModel : ViewModelBase
    {
        #region Constants

        private const string DEFAULT_FORMAT = "XXXX XXXXX";

        // Scale mode option texts.
        private const string UNIT_MILLIMETER = "Millimeter";
        private const string UNIT_INCHES = "Inches";

        // The "Sheet for Printing" combo is enabled only for this value.
        private const string SHEET_TYPE_PREDEFINED = "Pre-Defined";

        #endregion

        #region Form fields

        /// <summary>
        /// Layout values are kept as raw strings so half-typed or non-numeric input stays in the
        /// box; they are parsed only when the DTO is built or a range check runs.
        /// </summary>
        private string _pickBarCodeValuesFrom;
        private string _barCodeType;
        private string _selectSheetType;
        private string _selectSheetForPrinting;
        private string _selectScaleMode;
        private bool _setPrinterConfiguration;
        private string _printerDriver;
        private string _printerStyle;
        private string _dosEmulation;
        private string _selectPaperType;
        private string _noOfLabelsInOneRow;
        private string _noOfRowsInOnePage;
        private string _topMarginPage;
        private string _leftMarginPage;
        private string _labelHeight;
        private string _labelWidth;

        #endregion

        #region Properties

        /// <summary>
        /// Holds a single header entry built in the constructor; setFormatName rewrites the title
        /// of entry 0.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public string PickBarCodeValuesFrom
        {
            get => _pickBarCodeValuesFrom;
            set => SetProperty(ref _pickBarCodeValuesFrom, value);
        }

        public string BarCodeType
        {
            get => _barCodeType;
            set => SetProperty(ref _barCodeType, value);
        }

        public string SelectSheetType
        {
            get => _selectSheetType;
            set
            {
                // Dependent work runs only when SetProperty reports a change, so assigning the
                // same sheet type again neither clears the sheet choice nor rebuilds the paper
                // types.
                if (SetProperty(ref _selectSheetType, value))
                {
                    // Drives the "Sheet for Printing" combo enablement and clears it when disabled.
                    OnPropertyChanged(nameof(IsSheetForPrintingEnabled));

                    // Switching to Custom empties the sheet choice; applySheetConfig treats the
                    // empty name as a no-op, so the layout fields keep their current values.
                    if (!IsSheetForPrintingEnabled)
                    {
                        SelectSheetForPrinting = string.Empty;
                    }

                    // Continuous Roll is only offered for Custom sheets,
                    // so flipping the sheet type may add or remove it from the Paper Type list.
                    updatePaperTypeList();
                }
            }
        }

        public string SelectSheetForPrinting
        {
            get => _selectSheetForPrinting;
            set
            {
                // Runs for any change of the sheet name; names with no preset, and the empty
                // string, leave the fields as they are.
                if (SetProperty(ref _selectSheetForPrinting, value))
                {
                    // A pre-defined sheet dictates layout, so snap every parameter field to the selected sheet's configuration.
                    applySheetConfig(value);
                }
            }
        }

        public string SelectScaleMode
        {
            get => _selectScaleMode;
            set
            {
                // The old unit must be read before SetProperty overwrites the field, because the
                // conversion needs both units. For example, going from Inches to Millimeter turns
                // "2.000" into "50.800".
                string previousUnit = _selectScaleMode;

                if (SetProperty(ref _selectScaleMode, value))
                {
                    convertMeasurementFields(previousUnit, value);
                }
            }
        }

        /// <summary>True only while the Sheet Type is "Pre-Defined" (the only state that enables the Sheet for Printing combo).</summary>
        public bool IsSheetForPrintingEnabled => string.Equals(SelectSheetType, SHEET_TYPE_PREDEFINED, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Reads IsContinuousRoll, so it only updates in the view when the SelectPaperType setter
        /// raises its change notification.
        /// </summary>
        public bool IsRowsInOnePageEnabled => !IsContinuousRoll; // Should be enabled if the selected paper type is not Continuous Roll, as this setting is not applicable for continuous roll printing.

        public bool SetPrinterConfiguration
        {
            get => _setPrinterConfiguration;
            set
            {
                if (SetProperty(ref _setPrinterConfiguration, value))
                {
                    // Drives the Printer Driver combo (see IsPrinterDriverEnabled) and clears it when disabled.
                    OnPropertyChanged(nameof(IsPrinterDriverEnabled));

                    // Unchecking clears the driver so no stale driver is saved while the combo is
                    // disabled.
                    if (!value)
                    {
                        PrinterDriver = string.Empty;
                    }
                }
            }
        }

        /// <summary>True only while "Set Printer Configuration" is checked.</summary>
        public bool IsPrinterDriverEnabled => _setPrinterConfiguration;

        public string PrinterDriver
        {
            get => _printerDriver;
            set => SetProperty(ref _printerDriver, value);
        }

        public string PrinterStyle
        {
            get => _printerStyle;
            set => SetProperty(ref _printerStyle, value);
        }

        public string DosEmulation
        {
            get => _dosEmulation;
            set => SetProperty(ref _dosEmulation, value);
        }

        public string SelectPaperType
        {
            get => _selectPaperType;
            set
            {
                if (SetProperty(ref _selectPaperType, value))
                {
                    // Rows in One Page is forced before IsRowsInOnePageEnabled is raised, so the
                    // box already shows "0" when it becomes disabled. Leaving Continuous Roll does
                    // not restore the earlier row count.
                    OnPropertyChanged(nameof(IsContinuousRoll));

                    // A continuous roll has no cut-sheet row limit, so force "Rows in One Page" to 0 (= all rows) when Continuous Roll is chosen.
                    if (IsContinuousRoll)
                    {
                        NoOfRowsInOnePage = "0";
                    }
                    OnPropertyChanged(nameof(IsRowsInOnePageEnabled));
                }
            }
        }

        /// <summary>True when the selected Paper Type is "Continuous Roll" (drives the forced 0 rows in one page and disabled row count).</summary>
        public bool IsContinuousRoll => string.Equals(_selectPaperType, "Continuous Roll", StringComparison.OrdinalIgnoreCase);

        public string NoOfLabelsInOneRow
        {
            get => _noOfLabelsInOneRow;
            set => SetProperty(ref _noOfLabelsInOneRow, value);
        }

        public string NoOfRowsInOnePage
        {
            get => _noOfRowsInOnePage;
            set => SetProperty(ref _noOfRowsInOnePage, value);
        }

        public string TopMarginPage
        {
            get => _topMarginPage;
            set => SetProperty(ref _topMarginPage, value);
        }

        public string LeftMarginPage
        {
            get => _leftMarginPage;
            set => SetProperty(ref _leftMarginPage, value);
        }

        public string LabelHeight
        {
            get => _labelHeight;
            // enforceLabelMax runs before storage, so an over-cap entry is replaced by the cap
            // text in the field. The range check uses whatever unit SelectScaleMode holds at that
            // moment.
            set => SetProperty(ref _labelHeight, enforceLabelMax(value, "Label Height"));
        }

        public string LabelWidth
        {
            get => _labelWidth;
            set => SetProperty(ref _labelWidth, enforceLabelMax(value, "Label Width"));
        }

        /// <summary>
        /// Enforces the 1 m ceiling for label dimensions. Values above the cap are clamped
        /// back to the cap with a warning popup so the user always sees what changed. Empty / non-numeric
        /// input is returned untouched so the user can keep typing.
        /// </summary>
        private string enforceLabelMax(string input, string fieldName)
        {
            // Any exception is logged and the input is returned unchanged.
            try
            {
                if (string.IsNullOrWhiteSpace(input))
                {
                    return input;
                }

                if (!double.TryParse(input, NumberStyles.Any, CultureInfo.InvariantCulture, out double value))
                {
                    // Non-numeric input is left as-is.
                    return input;
                }

                // The cap depends on the current scale mode. During a unit change SelectScaleMode
                // already holds the new unit, so a converted value is checked against the new
                // unit's cap.
                bool isMillimeter = isMillimeterUnit(SelectScaleMode);
                double maxValue = isMillimeter ? MaxLabelMillimetres : MaxLabelInches;

                // Worked example: in Millimeter mode, "1200" warns and becomes "1000"; in Inches
                // mode, "45" warns and becomes "39.370". A value exactly at the cap passes.
                if (value > maxValue)
                {
                    string unitText = isMillimeter ? "mm" : "inches";
                    PopupService.Instance.ShowWarning(
                        "Out of range",
                        $"{fieldName} cannot exceed 1 m ({maxValue:0.###} {unitText}). It has been clamped.",
                        null);

                    // Millimetres drop trailing zeros ("1000"), while inches keep three decimals
                    // to match formatMeasure ("39.370").
                    return maxValue.ToString(isMillimeter ? "0.###" : "0.000", CultureInfo.InvariantCulture);
                }
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("FrmBCSheetViewModel.enforceLabelMax", $"error : {ex.Message}", ex);
            }

            return input;
        }

        /// <summary>True when both label dimensions are within the 1 m cap; otherwise false + which field failed.</summary>
        private bool isLabelSizeWithinMax(out string failingField)
        {
            // Stays null when the method returns true.
            failingField = null;

            try
            {
                double max = isMillimeterUnit(SelectScaleMode) ? MaxLabelMillimetres : MaxLabelInches;

                // Height is tested first, so when both dimensions are too large only "Label
                // Height" is reported. Text that does not parse is skipped rather than failed.
                if (double.TryParse(LabelHeight, NumberStyles.Any, CultureInfo.InvariantCulture, out double height) && height > max)
                {
                    failingField = "Label Height";
                    return false;
                }

                if (double.TryParse(LabelWidth, NumberStyles.Any, CultureInfo.InvariantCulture, out double width) && width > max)
                {
                    failingField = "Label Width";
                    return false;
                }
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("FrmBCSheetViewModel.isLabelSizeWithinMax", $"error : {ex.Message}", ex);
            }

            // Unparseable values and caught exceptions both end here and count as within range.
            return true;
        }

        /// <summary>
        /// Validates Label Height against the minimum height (6.35 mm / 0.25 in).
        /// Returns true when valid and shows a warning + returns false when the value is below the limit.
        /// Empty or non-numeric input is not treated as an error here.
        /// </summary>
        public bool validateLabelHeight()
        {
            return validateLabelMin(LabelHeight, MinLabelHeightMillimetres, "Label Height");
        }

        /// <summary>
        /// Validates Label Width against the minimum width (12.7 mm / 0.5 in).
        /// Returns true when valid and shows a warning + returns false when the value is below the limit.
        /// Empty or non-numeric input is not treated as an error here.
        /// </summary>
        public bool validateLabelWidth()
        {
            return validateLabelMin(LabelWidth, MinLabelWidthMillimetres, "Label Width");
        }

        /// <summary>
        /// Shared minimum check. The limit is given in millimetres and converted to inches when the
        /// form is in Inches mode. It returns false only for a parsed number below the limit, after
        /// showing a warning.
        /// </summary>
        private bool validateLabelMin(string value, double minMillimetres, string fieldName)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    return true;
                }

                if (!double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out double parsed))
                {
                    return true;
                }

                bool isMillimeter = isMillimeterUnit(SelectScaleMode);
                // Example: the 6.35 mm height limit becomes 6.35 / 25.4 = 0.25 in, and the 12.7 mm
                // width limit becomes 0.5 in.
                double min = isMillimeter ? minMillimetres : minMillimetres / 25.4;

                // The 0.000001 tolerance lets a value typed exactly at the limit (such as "0.250")
                // pass despite the floating-point error in the division.
                if (parsed < min - 0.000001)
                {
                    // Millimetres show the configured limit with up to three decimals; inches show
                    // the converted limit with exactly three.
                    string unitText = isMillimeter ? $"{fieldName} cannot be less than {minMillimetres:0.###} mm." : $"{fieldName} cannot be less than {min:0.000} inches.";
                    PopupService.Instance.ShowWarning("Out of range", unitText, null);
                    return false;
                }
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("FrmBCSheetViewModel.validateLabelMin", $"error : {ex.Message}", ex);
            }

            return true;
        }

        /// <summary>
        /// Gap values are not range-checked here; convertMeasurementFields and applySheetConfig
        /// scale and overwrite them together with the margins.
        /// </summary>
        public string HorizontalGapBetweenLabels
        {
            get => _horizontalGapBetweenLabels;
            set => SetProperty(ref _horizontalGapBetweenLabels, value);
        }

        public string VerticalGapBetweenLabels
        {
            get => _verticalGapBetweenLabels;
            set => SetProperty(ref _verticalGapBetweenLabels, value);
        }

        /// <summary>
        /// Copied into the DTO's FormatName on every build and passed to saveFormat as the format
        /// key.
        /// </summary>
        public string FormatName
        {
            get => _formatName;
            set => SetProperty(ref _formatName, value);
        }

        public ObservableCollection<string> ScaleModeList
        {
            get => _scaleModeList;
            set => SetProperty(ref _scaleModeList, value);
        }

        public ObservableCollection<string> PaperTypeList
        {
            get => _paperTypeList;
            set => SetProperty(ref _paperTypeList, value);
        }

        /// <summary>
        /// Each list setter replaces the whole collection. updatePaperTypeList relies on this to
        /// swap the Paper Type options.
        /// </summary>
        public ObservableCollection<string> SheetTypeList
        {
            get => _sheetTypeList;
            set => SetProperty(ref _sheetTypeList, value);
        }

        public ObservableCollection<string> BarCodeTypeList
        {
            get => _barCodeTypeList;
            set => SetProperty(ref _barCodeTypeList, value);
        }

        public ObservableCollection<string> SheetForPrintingList
        {
            get => _sheetForPrintingList;
            set => SetProperty(ref _sheetForPrintingList, value);
        }

        #endregion

        #region Commands

        public ICommand BrowseStructureCommand { get; }
        public ICommand ConfigureLabelCommand { get; }
        public ICommand SaveCommand { get; }

        // Raised when an action asks to close / navigate back (the top-bar back arrow).
        public event EventHandler CloseRequested;

        // Raised when the View should move keyboard focus to the named input (used after a range-validation fail).
        public event Action<string> FocusFieldRequested;

        #endregion

        #region Fields

        /// <summary>
        /// Each view-model creates its own service instance, used for loading in the constructor
        /// and for saving in onSave.
        /// </summary>
        private readonly BarCodeService _barCodeService = new BarCodeService();
        /// <summary>
        /// Maps combo text to the integer stored in BarcodeType. Keys are compared
        /// case-insensitively, so casing differences in the stored or selected text still match.
        /// </summary>
        private static readonly Dictionary<string, int> BarcodeTypeToConst = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            { "Item Only", 1 },
            { "Batch Only", 2 },
            { "Serial No. Only", 3 },
            { "BCN Only", 4 },
            { "Item + Batch No.", 5 },
            { "Item + Serial No.", 6 },
            { "Item + BCN", 7 },
            { "Item + Parameter", 8 }
        };

        #endregion

        #region Ctor

        /// <summary>
        /// Order matters: _sheetConfigs and the lists exist before any setter can call
        /// applySheetConfig. Defaults are applied first, so the form is fully filled even when the
        /// load returns early, finds nothing or throws.
        /// </summary>
        public FrmBCSheetViewModel(string formatName)
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    // Same title format that setFormatName writes when the name changes later.
                    TitleText = $"Bar-Code Configuration - Format '{formatName}'",
                    ShowStarButton = false,
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };

            FormatName = formatName;

            BrowseStructureCommand = new RelayCommand(_ => onBrowseStructure());
            ConfigureLabelCommand = new RelayCommand(_ => onConfigureLabel());
            SaveCommand = new RelayCommand(_ => onSave());

            // Must be assigned before loadFormatIntoForm, which can set SelectSheetForPrinting and
            // trigger a preset lookup.
            _sheetConfigs = buildSheetConfigs();
            ScaleModeList = new ObservableCollection<string> { UNIT_MILLIMETER, UNIT_INCHES };
            SheetTypeList = new ObservableCollection<string> { "Custom", SHEET_TYPE_PREDEFINED };
            PaperTypeList = new ObservableCollection<string> { "Cut Sheet", "Continuous Roll" };
            BarCodeTypeList = buildBarcodeTypeList();
            SheetForPrintingList = buildSheetForPrintingList();

            // initializeDefaults goes first; loadFormatIntoForm then overwrites the fields from
            // the saved format, if one exists.
            initializeDefaults();
            loadFormatIntoForm(formatName);
        }

        /// <summary>
        /// The view-model only raises CloseRequested; closing or navigating back is left to whoever
        /// subscribes.
        /// </summary>
        private void backCommandExecute(object obj)
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Defaults & load

        /// <summary>
        /// Set the form to its default values (1 x 2 inch label), overwriting any prior
        /// check/selection state.
        /// </summary>
        private void initializeDefaults()
        {
            // Sheet type is set before the scale mode, which rebuilds the Paper Type list.
            // SelectPaperType itself stays null here, which buildDtoFromForm treats as Cut Sheet.
            BarCodeType = $"Item Only";
            SelectSheetType = $"Custom";
            // Set before the measurements. This first assignment goes from null, so
            // convertMeasurementFields returns early, and the values below are read as inches and
            // checked against the inch cap.
            SelectScaleMode = UNIT_INCHES;

            // Checked by default, which enables the Printer Driver combo; PrinterDriver itself
            // stays null until loaded or chosen.
            SetPrinterConfiguration = true;

            NoOfLabelsInOneRow = $"4";
            NoOfRowsInOnePage = $"10";
            TopMarginPage = $"0.500";
            LeftMarginPage = $"0.000";
            LabelHeight = $"1.000";
            LabelWidth = $"2.000";
            HorizontalGapBetweenLabels = $"0.000";
            VerticalGapBetweenLabels = "0.000";
        }

        /// <summary>
        /// Loads the saved format from the database and binds it to the form.
        /// </summary>
        private void loadFormatIntoForm(string formatName)
        {
            try
            {
                // With no name, nothing is loaded and _formatDto stays null, so buildDtoFromForm
                // later starts from a new DTO.
                if (string.IsNullOrWhiteSpace(formatName))
                {
                    return;
                }

                BCPrintFormatDTO dto = _barCodeService.loadFormat(formatName);

                // A missing format keeps the defaults; the shell DTO has FormatNotConfigured at
                // its type default.
                if (dto == null)
                {
                    // Nothing loaded; keep a shell carrying the format name.
                    _formatDto = new BCPrintFormatDTO
                    {
                        FormatName = formatName
                    };
                    return;
                }

                // The loaded DTO is kept and later mutated by buildDtoFromForm, so fields this
                // form never edits survive a save.
                _formatDto = dto;
                populateFormFromDto(dto);
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("FrmBCSheetViewModel.loadFormatIntoForm", $"error : {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Copies every persisted property of the format DTO onto the form
        /// fields so they render as soon as the page is shown.
        /// </summary>
        private void populateFormFromDto(BCPrintFormatDTO dto)
        {
            try
            {
                // Missing sub-configurations are replaced by fresh DTOs, so their default values
                // fill the form instead of raising a null reference.
                BCPaperConfigDTO paper = dto.PaperConfig ?? new BCPaperConfigDTO();
                BCLabelConfigDTO label = dto.LabelConfig ?? new BCLabelConfigDTO();

                // A stored constant with no matching entry shows as "Item Only".
                BarCodeType = barcodeConstToString(paper.BarcodeType);
                // Setting Custom clears the sheet choice, and both values rebuild the Paper Type
                // list, so this must come before the paper type is applied.
                SelectSheetType = (paper.SheetStatus == BCSheetStatus.Predefined) ? SHEET_TYPE_PREDEFINED : "Custom";
                // Applied after the sheet type so the value loaded here is not later overwritten
                // by updatePaperTypeList. Continuous Roll also forces the row count to "0", which
                // the next lines then replace with the stored count.
                SelectPaperType = (paper.PaperType == BCPaperType.Continuous) ? "Continuous Roll" : "Cut Sheet";

                SetPrinterConfiguration = paper.SetPrinterConfig;

                PrinterDriver = paper.PrinterDriver ?? string.Empty;

                // Switching from the default Inches to Millimeter first rescales the default
                // fields; those values are then overwritten below. Setting the unit before the
                // sheet name means any preset is converted into the right unit.
                SelectScaleMode = (paper.DisplayUnit == BCUnit.Millimeters) ? UNIT_MILLIMETER : UNIT_INCHES;
                // A stored preset name fills the fields from the preset table, and the stored
                // measurements below then overwrite them, so saved values win.
                SelectSheetForPrinting = paper.SheetName ?? string.Empty;
                NoOfLabelsInOneRow = paper.StickersPerRow.ToString(CultureInfo.InvariantCulture);
                NoOfRowsInOnePage = paper.RowsOfStickers.ToString(CultureInfo.InvariantCulture);

                // All measurements are stored in inches; convert to the display unit.
                double unitToDisplay = isMillimeterUnit(SelectScaleMode) ? 25.4 : 1;
                // Example: a stored 0.5 in top margin shows as "12.700" in Millimeter mode and as
                // "0.500" in Inches mode.
                TopMarginPage = formatMeasure(paper.TopMarginInches * unitToDisplay);
                LeftMarginPage = formatMeasure(paper.LeftMarginInches * unitToDisplay);
                HorizontalGapBetweenLabels = formatMeasure(paper.HorizontalGapInches * unitToDisplay);
                VerticalGapBetweenLabels = formatMeasure(paper.VerticalGapInches * unitToDisplay);

                // These pass through enforceLabelMax, so a stored size above 1 m is clamped on
                // load with a warning.
                LabelHeight = formatMeasure(label.LabelHeightInches * unitToDisplay);
                LabelWidth = formatMeasure(label.LabelWidthInches * unitToDisplay);
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("FrmBCSheetViewModel.populateFormFromDto", $"error : {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Builds the save payload from the current form values. The existing DTO is kept
        /// and refreshed so properties this view doesn't manage (e.g.
        /// FormatNotConfigured) aren't wiped out.
        /// </summary>
        private BCPrintFormatDTO buildDtoFromForm()
        {
            // When a format was loaded this is the same object as _formatDto, so each build
            // updates it in place and the label designer receives that object.
            BCPrintFormatDTO dto = _formatDto ?? new BCPrintFormatDTO();

            try
            {
                // Always carry the format name of this form.
                dto.FormatName = FormatName;

                if (dto.PaperConfig == null)
                {
                    dto.PaperConfig = new BCPaperConfigDTO();
                }

                if (dto.LabelConfig == null)
                {
                    dto.LabelConfig = new BCLabelConfigDTO();
                }

                BCPaperConfigDTO paper = dto.PaperConfig;

                // Measurements are stored in inches; reverse the display-unit conversion.
                bool isMillimeter = isMillimeterUnit(SelectScaleMode);
                // Example: a 50.8 mm label height is stored as 50.8 × (1 / 25.4) = 2.0 in.
                double unitToInches = isMillimeter ? 1 / 25.4 : 1;

                paper.DisplayUnit = isMillimeter ? BCUnit.Millimeters : BCUnit.Inches;
                // Text missing from BarcodeTypeToConst is saved as 1.
                paper.BarcodeType = barcodeStringToConst(BarCodeType);
                paper.SheetStatus = string.Equals(SelectSheetType, SHEET_TYPE_PREDEFINED, StringComparison.OrdinalIgnoreCase) ? BCSheetStatus.Predefined : BCSheetStatus.Custom;
                paper.SheetName = SelectSheetForPrinting ?? string.Empty;
                paper.PaperType = string.Equals(SelectPaperType, "Continuous Roll", StringComparison.OrdinalIgnoreCase) ? BCPaperType.Continuous : BCPaperType.CutSheet;

                paper.SetPrinterConfig = SetPrinterConfiguration;
                paper.PrinterDriver = PrinterDriver ?? string.Empty;

                // Blank or invalid counts are saved as 0; validate only requires that they are
                // non-blank.
                paper.StickersPerRow = parseIntField(NoOfLabelsInOneRow);
                paper.RowsOfStickers = parseIntField(NoOfRowsInOnePage);

                // Blank or non-numeric measurements are saved as 0 in.
                paper.TopMarginInches = parseDoubleField(TopMarginPage) * unitToInches;
                paper.LeftMarginInches = parseDoubleField(LeftMarginPage) * unitToInches;
                paper.HorizontalGapInches = parseDoubleField(HorizontalGapBetweenLabels) * unitToInches;
                paper.VerticalGapInches = parseDoubleField(VerticalGapBetweenLabels) * unitToInches;

                dto.LabelConfig.LabelHeightInches = parseDoubleField(LabelHeight) * unitToInches;
                dto.LabelConfig.LabelWidthInches = parseDoubleField(LabelWidth) * unitToInches;

                // Continuous roll: paper width 0, paper height covers every row plus both vertical margins and the gaps between rows.
                if (paper.PaperType == BCPaperType.Continuous)
                {
                    // RowsOfStickers is 0 whenever Continuous Roll was chosen through the setter,
                    // so this becomes 1. Example: top margin 0.5 and label height 1.0 give a paper
                    // height of 0.5 × 2 + 1 × 1.0 + 0 × gap = 2.0 in.
                    int stickersPerRow = Math.Max(1, paper.RowsOfStickers);
                    double labelHeight = dto.LabelConfig.LabelHeightInches;

                    // The width is set to 0 rather than computed from labels per row.
                    paper.PaperWidthInches = 0;
                    paper.PaperHeightInches = paper.TopMarginInches * 2
                        + stickersPerRow * labelHeight
                        + Math.Max(0, stickersPerRow - 1) * paper.VerticalGapInches;
                }
                else
                {
                    // Cut-sheet default (A4, in inches).
                    paper.PaperWidthInches = 210 / 25.4;
                    // Height 297 / 25.4 ≈ 11.693 in, and the width above is 210 / 25.4 ≈ 8.268 in.
                    // Cut-sheet paper size does not depend on the form values.
                    paper.PaperHeightInches = 297 / 25.4;
                }
            }
            catch (Exception ex)
            {
                // A failure partway through still returns the DTO with whatever fields were
                // assigned before the exception.
                CommonFnc.logErrorToFile("FrmBCSheetViewModel.buildDtoFromForm", $"error : {ex.Message}", ex);
            }

            return dto;
        }

        // BarcodeType is persisted as an integer constant; these two lookups map it to and from the
        // combo-box option texts through BarcodeTypeToConst.
        private static string barcodeConstToString(int barcodeConst)
        {
            // Reverse lookup by value; with values 1 to 8 unique, at most one key matches.
            foreach (var pair in BarcodeTypeToConst)
            {
                if (pair.Value == barcodeConst)
                {
                    return pair.Key;
                }
            }

            // Any constant outside 1 to 8 falls back to the first option.
            return "Item Only";
        }

        private static int barcodeStringToConst(string barcodeType)
        {
            // The text is trimmed before lookup, so " Item + BCN " matches. Null, blank or unknown
            // text becomes 1.
            if (!string.IsNullOrWhiteSpace(barcodeType) && BarcodeTypeToConst.TryGetValue(barcodeType.Trim(), out int value))
            {
                return value;
            }

            return 1;
        }

        private static int parseIntField(string value)
        {
            // Parsed as a double and then rounded, so "4.5" gives 5, "-2.5" gives -3 and "1,000"
            // gives 1000. Text that does not parse gives 0.
            if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out double parsed))
            {
                return (int)Math.Round(parsed, MidpointRounding.AwayFromZero);
            }

            return 0;
        }

        private static double parseDoubleField(string value)
        {
            // Non-numeric or blank text becomes 0 rather than failing the save.
            if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out double parsed))
            {
                return parsed;
            }

            return 0;
        }

        #endregion

        /// <summary>
        /// Preset layouts keyed by sheet name; read only by applySheetConfig.
        /// </summary>
        private readonly Dictionary<string, BCSheetConfig> _sheetConfigs;

        #region Building Lists

        /// <summary>
        /// Options appear in the same order as their constants. Only "Item Only" is always offered;
        /// the rest depend on company settings. A loaded type missing from this list is still kept
        /// in BarCodeType and saved back.
        /// </summary>
        private ObservableCollection<string> buildBarcodeTypeList()
        {
            ObservableCollection<string> list = new ObservableCollection<string>();

            try
            {
                list.Add("Item Only");

                if (CompSettings.BatchByBatch)
                {
                    list.Add("Batch Only");
                }

                if (CompSettings.EnableSerialNoTracking)
                {
                    list.Add("Serial No. Only");
                }

                // BCN options need both multi-parameter stock and BCN generation, while "Item +
                // Parameter" needs only multi-parameter stock.
                if (CompSettings.EnableMultiParamStock && CompSettings.EnableParamBCNGeneration)
                {
                    list.Add("BCN Only");
                }

                if (CompSettings.BatchByBatch)
                {
                    list.Add("Item + Batch No.");
                }

                if (CompSettings.EnableSerialNoTracking)
                {
                    list.Add("Item + Serial No.");
                }

                if (CompSettings.EnableMultiParamStock && CompSettings.EnableParamBCNGeneration)
                {
                    list.Add("Item + BCN");
                }

                if (CompSettings.EnableMultiParamStock)
                {
                    list.Add("Item + Parameter");
                }
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("FrmBCSheetViewModel.buildBarcodeTypeList", $"error : {ex.Message}", ex);
            }

            return list;
        }

        /// <summary>
        /// Every name offered here has an entry in buildSheetConfigs, so selecting any of them
        /// fills the layout fields.
        /// </summary>
        private ObservableCollection<string> buildSheetForPrintingList()
        {
            try
            {
                return new ObservableCollection<string>
                {
                    "A4ST 18 100S",
                    "A4ST 24 100S",
                    "A4ST 36 100S",
                    "A4ST 40 100S",
                    "A4ST 56 R48204",
                    "A4ST 8 100S",
                    "A4ST 12 100S",
                    "A4ST 65 100S",
                    "A4ST 84 100S"
                };
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("FrmBCSheetViewModel.buildSheetForPrintingList", $"error : {ex.Message}", ex);
                return new ObservableCollection<string>();
            }
        }

        #endregion

        #region Sheet Configs

        /// <summary>
        /// Hardcoded label-layout presets for each pre-defined sheet, used to populate the parameter fields when a sheet is picked.
        /// Keys are matched against the Sheet for Printing selection, and every dimension below is in millimetres,
        /// so applySheetConfig converts to inches only when needed.
        /// Any unknown selection is ignored, leaving the fields untouched.
        /// </summary>
        private Dictionary<string, BCSheetConfig> buildSheetConfigs()
        {
            // Uses the default ordinal, case-sensitive comparer, unlike BarcodeTypeToConst, so a
            // stored sheet name must match a key exactly to apply its preset.
            Dictionary<string, BCSheetConfig> configs = new Dictionary<string, BCSheetConfig>();

            try
            {
                // Arguments are in millimetres: label height and width, horizontal and vertical
                // gap, top and left margin, then labels per row and rows per page.
                configs["A4ST 16-R48674 100S"] = new BCSheetConfig(labelHeight: 67.0, labelWidth: 48.0, hGap: 1.0, vGap: 0.0, topMargin: 14.50, leftMargin: 7.50, labelsInRow: 4, rowsPerPage: 4);
                configs["A4ST 16-S105352 100S"] = new BCSheetConfig(labelHeight: 35.0, labelWidth: 104.775, hGap: 0.0, vGap: 0.0, topMargin: 0, leftMargin: 0, labelsInRow: 2, rowsPerPage: 8);
                configs["A4ST 18 100S"] = new BCSheetConfig(labelHeight: 46.6, labelWidth: 63.5, hGap: 1.0, vGap: 0.0, topMargin: 8.75, leftMargin: 8.75, labelsInRow: 3, rowsPerPage: 6);
                configs["A4ST 24 100S"] = new BCSheetConfig(labelHeight: 34.0, labelWidth: 64.0, hGap: 1.0, vGap: 0.0, topMargin: 13.0, leftMargin: 7.50, labelsInRow: 3, rowsPerPage: 8);
                configs["A4ST 36 100S"] = new BCSheetConfig(labelHeight: 24.7, labelWidth: 70.0, hGap: 0.0, vGap: 0.0, topMargin: 0, leftMargin: 0, labelsInRow: 3, rowsPerPage: 12);
                configs["A4ST 40 100S"] = new BCSheetConfig(labelHeight: 29.7, labelWidth: 52.5, hGap: 0.0, vGap: 0.0, topMargin: 0, leftMargin: 0, labelsInRow: 4, rowsPerPage: 10);
                configs["A4ST 56 R48204"] = new BCSheetConfig(labelHeight: 21.0, labelWidth: 52.0, hGap: 0.0, vGap: 0.0, topMargin: 0, leftMargin: 0, labelsInRow: 4, rowsPerPage: 14);
                configs["A4ST 8 100S"] = new BCSheetConfig(labelHeight: 67.7, labelWidth: 99.1, hGap: 1.0, vGap: 0.0, topMargin: 14.0, leftMargin: 5.0, labelsInRow: 2, rowsPerPage: 4);
                configs["A48 - R481404"] = new BCSheetConfig(labelHeight: 140.0, labelWidth: 48.0, hGap: 2.0, vGap: 0.0, topMargin: 8.5, leftMargin: 8.0, labelsInRow: 4, rowsPerPage: 2);
                configs["A4ST 10 100S"] = new BCSheetConfig(labelHeight: 57.0, labelWidth: 99.1, hGap: 0.5, vGap: 0.0, topMargin: 6.0, leftMargin: 6.0, labelsInRow: 2, rowsPerPage: 5);
                configs["A4ST 12 100S"] = new BCSheetConfig(labelHeight: 44.4, labelWidth: 100.01, hGap: 2.0, vGap: 3.5, topMargin: 5.3, leftMargin: 4.0, labelsInRow: 2, rowsPerPage: 6);
                configs["A4ST 12-S70703"] = new BCSheetConfig(labelHeight: 70.0, labelWidth: 69.8, hGap: 0.0, vGap: 0.0, topMargin: 8.9, leftMargin: 0, labelsInRow: 3, rowsPerPage: 4);
                configs["A4ST 12-105492"] = new BCSheetConfig(labelHeight: 49.0, labelWidth: 104.7, hGap: 0.0, vGap: 0.0, topMargin: 0, leftMargin: 0, labelsInRow: 2, rowsPerPage: 6);
                configs["A4ST 65 100S"] = new BCSheetConfig(labelHeight: 21.2, labelWidth: 38.1, hGap: 2.5, vGap: 0.0, topMargin: 9.0, leftMargin: 4.5, labelsInRow: 5, rowsPerPage: 13);
                configs["A4ST 84 100S"] = new BCSheetConfig(labelHeight: 11.11, labelWidth: 46.0, hGap: 2.0, vGap: 1.6, topMargin: 13.5, leftMargin: 10.0, labelsInRow: 4, rowsPerPage: 21);
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("FrmBCSheetViewModel.buildSheetConfigs", $"error : {ex.Message}", ex);
            }

            return configs;
        }

        /// <summary>
        /// Snaps every measurement parameter field to the pre-defined sheet's configuration when a named sheet is chosen.
        /// Configs are stored in millimetres; the values are rescaled to inches when the active display unit is Inches, otherwise left as-is.
        /// Unknown / unmatched sheet names (and the empty entry) are a silent no op.
        /// </summary>
        private void applySheetConfig(string sheetName)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(sheetName))
                {
                    return;
                }

                // A missing table or an unmatched name returns without touching any field.
                if (_sheetConfigs == null || !_sheetConfigs.TryGetValue(sheetName, out BCSheetConfig config))
                {
                    return;
                }

                // Configs are in millimetres; convert to inches only when the display unit is Inches.
                double displayFactor = isInchesUnit(SelectScaleMode) ? 1 / 25.4 : 1;

                LabelHeight = formatMeasure(config.LabelHeight * displayFactor);
                LabelWidth = formatMeasure(config.LabelWidth * displayFactor);
                HorizontalGapBetweenLabels = formatMeasure(config.HGap * displayFactor);
                VerticalGapBetweenLabels = formatMeasure(config.VGap * displayFactor);
                TopMarginPage = formatMeasure(config.TopMargin * displayFactor);
                LeftMarginPage = formatMeasure(config.LeftMargin * displayFactor);
                // Counts are copied without unit conversion.
                NoOfLabelsInOneRow = config.NoOfLabelsInARow.ToString(CultureInfo.InvariantCulture);
                NoOfRowsInOnePage = config.NoOfRowsPerPage.ToString(CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("FrmBCSheetViewModel.applySheetConfig", $"error : {ex.Message}", ex);
            }
        }

        #endregion

        #region Conversions

        /// <summary>
        /// Rescales the six length fields when the display unit flips, so the same physical size is
        /// kept. Label counts are never scaled.
        /// </summary>
        private void convertMeasurementFields(string fromUnit, string toUnit)
        {
            try
            {
                // Covers the first assignment from null in initializeDefaults, where no conversion
                // should happen.
                if (string.IsNullOrEmpty(fromUnit) || string.IsNullOrEmpty(toUnit))
                {
                    return;
                }

                if (string.Equals(fromUnit, toUnit, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                double factor;

                // Only an Inches-to-Millimeter or Millimeter-to-Inches change converts; any other
                // unit text leaves the fields unchanged.
                if (isMillimeterUnit(fromUnit) && isInchesUnit(toUnit))
                {
                    factor = 1 / 25.4;
                }
                else if (isInchesUnit(fromUnit) && isMillimeterUnit(toUnit))
                {
                    factor = 25.4;
                }
                else
                {
                    return;
                }

                // Each value is rounded to three decimals, so repeated flips can drift. For
                // example, 39.370 in becomes 999.998 mm, which stays under the 1000 mm cap in
                // enforceLabelMax.
                TopMarginPage = scaleValue(TopMarginPage, factor);
                LeftMarginPage = scaleValue(LeftMarginPage, factor);
                LabelHeight = scaleValue(LabelHeight, factor);
                LabelWidth = scaleValue(LabelWidth, factor);
                HorizontalGapBetweenLabels = scaleValue(HorizontalGapBetweenLabels, factor);
                VerticalGapBetweenLabels = scaleValue(VerticalGapBetweenLabels, factor);
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("FrmBCSheetViewModel.convertMeasurementFields", $"error : {ex.Message}", ex);
            }
        }

        #endregion

        #region Paper Type

        /// <summary>
        /// Refreshes the Paper Type options to match the selected Sheet Type: Continuous Roll is only offered for Custom sheets,
        /// and Cut Sheet is forced back when Pre-Defined is selected while Continuous Roll was the current value.
        /// </summary>
        private void updatePaperTypeList()
        {
            try
            {
                // Presets are cut sheets, so Continuous Roll is left out of the list for
                // Pre-Defined.
                bool isPredefined = string.Equals(SelectSheetType, SHEET_TYPE_PREDEFINED, StringComparison.OrdinalIgnoreCase);

                ObservableCollection<string> paperTypes = new ObservableCollection<string> { "Cut Sheet" };

                if (!isPredefined)
                {
                    paperTypes.Add("Continuous Roll");
                }

                // A new collection is assigned rather than the old one edited, so the combo is
                // rebound through the list's property notification.
                PaperTypeList = paperTypes;

                // Forcing Cut Sheet goes through the SelectPaperType setter, which re-enables Rows
                // in One Page but keeps the "0" that Continuous Roll set.
                if (isPredefined && string.Equals(SelectPaperType, "Continuous Roll", StringComparison.OrdinalIgnoreCase))
                {
                    SelectPaperType = "Cut Sheet";
                }
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("FrmBCSheetViewModel.updatePaperTypeList", $"error : {ex.Message}", ex);
            }
        }

        #endregion

        #region Unit Helpers

        /// <summary>
        /// Caps are in each display unit, so a clamp needs no conversion.
        /// </summary>
        private const double MaxLabelMillimetres = 1000; // 1 metre cap
        private const double MaxLabelInches = 39.37007874015748; // 1 metre == 39.37 inches

        // Minimum label size: LABEL WIDTH at least 0.5 inch (12.7 mm); LABEL HEIGHT at least 0.25 inch (6.35 mm).
        private const double MinLabelWidthMillimetres = 12.7;
        /// <summary>
        /// Checked through validateLabelMin, which divides by 25.4 when the form is in inches.
        /// </summary>
        private const double MinLabelHeightMillimetres = 6.35;
        /// <summary>
        /// Backing fields for the gap, name and list properties declared earlier.
        /// </summary>
        private string _horizontalGapBetweenLabels;
        private string _verticalGapBetweenLabels;
        private string _formatName;
        private ObservableCollection<string> _scaleModeList;
        private ObservableCollection<string> _paperTypeList;
        private ObservableCollection<string> _sheetTypeList;
        private ObservableCollection<string> _barCodeTypeList;
        private ObservableCollection<string> _sheetForPrintingList;

        // Loaded with the format in the constructor; buildDtoFromForm falls back
        // to a fresh DTO while it is null.
        private BCPrintFormatDTO _formatDto;

        /// <summary>
        /// Case-insensitive; null or any other text gives false.
        /// </summary>
        private static bool isInchesUnit(string unit)
        {
            return string.Equals(unit, UNIT_INCHES, StringComparison.OrdinalIgnoreCase);
        }

        private static bool isMillimeterUnit(string unit)
        {
            return string.Equals(unit, UNIT_MILLIMETER, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Example: scaleValue("2.000", 25.4) returns "50.800"; "abc" is returned unchanged.
        /// </summary>
        private static string scaleValue(string value, double factor)
        {
            if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out double parsed))
            {
                return formatMeasure(parsed * factor);
            }

            // Leave non-numeric entries untouched so the user can finish typing/repair them.
            return value;
        }

        /// <summary>
        /// Always three decimals with a period separator, whatever the user's culture, so the
        /// invariant parsing elsewhere reads the text back.
        /// </summary>
        private static string formatMeasure(double value)
        {
            return value.ToString("0.000", CultureInfo.InvariantCulture);
        }

        #endregion

        #region Actions

        // The barcode structure screen, where the structure the labels print is set.
        private void onBrowseStructure()
        {
            // Opens a fresh structure screen; nothing from this form is passed to it.
            NavigationService.Instance.NavigateTo(new ZALSAZOBarcodeStructure());
        }

        /// <summary>
        /// Hands the unsaved form values to the label designer.
        /// </summary>
        private void onConfigureLabel()
        {
            try
            {
                // Same requirement the Save button enforces: no label design without complete, in-range sheet parameters.
                if (!validate())
                {
                    return;
                }

                // If a format was loaded, this mutates _formatDto itself before navigation, so the
                // form state is shared with the designer.
                BCPrintFormatDTO configuredFormat = buildDtoFromForm();
                FrmBCLabelConfigViewModel labelViewModel = new FrmBCLabelConfigViewModel(configuredFormat);
                NavigationService.Instance.NavigateTo(new FrmBCLabelConfig(labelViewModel));
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("FrmBCSheetViewModel.onConfigureLabel", $"error : {ex.Message}", ex);
                // Failures are logged and reported, and no navigation happens.
                PopupService.Instance.ShowError("Error", "Could not open the label designer.");
            }
        }

        /// <summary>
        /// Validates, stops for formats whose label is not configured yet, persists, then returns
        /// to the previous screen on success.
        /// </summary>
        private void onSave()
        {
            try
            {
                if (!validate())
                {
                    return;
                }

                // A format marked not configured is never saved here. Answering Yes only opens the
                // label designer, and either answer returns without saving.
                if (_formatDto != null && _formatDto.FormatNotConfigured)
                {
                    if (PopupService.Instance.AskYesNo(
                        $"It is mandatory to configure label to save configurations for this format - '{FormatName}'. Would you like to configure it now?",
                        "Format Not Configured"))
                    {
                        onConfigureLabel();
                    }

                    return;
                }

                BCPrintFormatDTO dto = buildDtoFromForm();

                // On failure the service's message is shown, or a generic text when it is blank,
                // and the page stays open.
                if (!_barCodeService.saveFormat(dto, 2, FormatName, out string message))
                {
                    PopupService.Instance.ShowWarning("Save Failed", string.IsNullOrWhiteSpace(message) ? "Could not save the configuration. Please try again." : message);
                    return;
                }

                // Going back happens in the popup's callback, after the success message.
                PopupService.Instance.ShowSuccess("Success", "Bar-Code Sheet configuration saved successfully!", () => NavigationService.Instance.GoBack());
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("FrmBCSheetViewModel.onSave", $"error : {ex.Message}", ex);
                PopupService.Instance.ShowError("Error", "An unexpected error occurred while saving.");
            }
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, so the user sees one warning at a
        /// time. Row and label counts are only checked for being non-blank.
        /// </summary>
        private bool validate()
        {
            if (string.IsNullOrWhiteSpace(NoOfLabelsInOneRow))
            {
                PopupService.Instance.ShowWarning("Validation Error", "No. of labels in one Row is required.");
                return false;
            }

            if (string.IsNullOrWhiteSpace(NoOfRowsInOnePage))
            {
                PopupService.Instance.ShowWarning("Validation Error", "No. of Rows in one Page is required.");
                return false;
            }

            if (string.IsNullOrWhiteSpace(LabelHeight))
            {
                PopupService.Instance.ShowWarning("Validation Error", "Label Height is required.");
                return false;
            }

            if (string.IsNullOrWhiteSpace(LabelWidth))
            {
                PopupService.Instance.ShowWarning("Validation Error", "Label Width is required.");
                return false;
            }

            // The cap is checked before the minimum, and a cap failure does not ask the view to
            // move focus.
            if (!isLabelSizeWithinMax(out string failingFieldMax))
            {
                bool isMm = isMillimeterUnit(SelectScaleMode);
                double maxValue = isMm ? MaxLabelMillimetres : MaxLabelInches;
                string unitText = isMm ? "mm" : "inches";
                PopupService.Instance.ShowWarning("Out of range", $"{failingFieldMax} cannot exceed 1 m ({maxValue:0.###} {unitText}).");
                return false;
            }

            // Below-minimum sizes raise FocusFieldRequested with the property name, after
            // validateLabelMin has already shown its warning.
            if (!validateLabelHeight())
            {
                FocusFieldRequested?.Invoke("LabelHeight");
                return false;
            }
            if (!validateLabelWidth())
            {
                FocusFieldRequested?.Invoke("LabelWidth");
                return false;
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Renames the format on the form and in the header title only. Nothing is reloaded, but
        /// the next DTO build and save use the new name.
        /// </summary>
        public void setFormatName(string format)
        {
            FormatName = format;

            if (TopMenu != null && TopMenu.Count > 0)
            {
                TopMenu[0].TitleText = $"Bar-Code Configuration - Format '{format}'";
            }
        }

        /// <summary>
        /// Immutable-by-use preset record in millimetres for one pre-defined sheet; filled only
        /// from buildSheetConfigs and read by applySheetConfig.
        /// </summary>
        private sealed class BCSheetConfig
        {
            public double LabelHeight;
            public double LabelWidth;
            public double HGap;
            public double VGap;
            public double TopMargin;
            public double LeftMargin;
            public int NoOfLabelsInARow;
            public int NoOfRowsPerPage;

            public BCSheetConfig(double labelHeight, double labelWidth, double hGap, double vGap, double topMargin, double leftMargin, int labelsInRow, int rowsPerPage)
            {
                LabelHeight = labelHeight;
                LabelWidth = labelWidth;
                HGap = hGap;
                VGap = vGap;
                TopMargin = topMargin;
                LeftMargin = leftMargin;
                NoOfLabelsInARow = labelsInRow;
                NoOfRowsPerPage = rowsPerPage;
            }
        }
    }
}
