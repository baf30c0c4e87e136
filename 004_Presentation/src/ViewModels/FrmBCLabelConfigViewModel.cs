/*
 * Backs the bar-code label designer. It turns a print-format DTO into a set of control view models
 * placed on a scaled canvas, and lets the user add, delete, copy, cut, paste and undo those
 * controls. On OK it validates them and writes them back into the same DTO. The constructor reads
 * label size, display unit and barcode type from the DTO, sizes the preview magnification, then
 * loads saved controls in ZOrder. Every control view model is built by createControlVm, which
 * gives it its own Tag value list, filtered by company settings and barcode type, plus the current
 * magnification. Mutating actions push a cloned snapshot onto an undo stack before changing
 * Controls; colour and encoding editors run as overlays whose results go to the selected control.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Domain.DTOs;
using Domain.Enums;
using Presentation.Commands;
using Controller.Printing.Barcode_Printing.Services;
using Presentation.Services;
using Presentation.Views;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Holds all designer state for one format: the label size in inches, the Controls collection
    /// with one SelectedControl, the toolbox kind, an undo stack and a clipboard. Bindings read the
    /// computed canvas sizes and captions from it.
    /// </summary>
    public class FrmBCLabelConfigViewModel : ViewModelBase
    {
        /// <summary>
        /// Pixel area the scaled label should fill; recomputeMagnification divides these by the
        /// label's pixel size to pick the zoom factor.
        /// </summary>
        private const double DesignTargetWidth = 660;
        private const double DesignTargetHeight = 340;
        /// <summary>
        /// Bounds the zoom factor: a large label never drops below 1.5x and a tiny one never grows
        /// past 6x, whatever ratio the target area gives.
        /// </summary>
        private const double MinMagnification = 1.5;
        private const double MaxMagnification = 6;

        private readonly string _formatName;
        private readonly BCUnit _displayUnit;
        /// <summary>
        /// Read once from the paper config and copied into each new control view model, so control
        /// sizes are shown in millimetres rather than inches.
        /// </summary>
        private readonly bool _displayInMm;
        /// <summary>
        /// Selects which optional Tag values and data fields the value lists offer; the list
        /// builders below test the values 2 to 8.
        /// </summary>
        private readonly int _barcodeType;
        private readonly BCPrintFormatDTO _formatDto;

        // Label size in inches; defaults to 2.0in x 1.0in when the format does not carry one.
        private double _labelWidthInches;
        private double _labelHeightInches;

        public const double MinControlSizeInches = 0.05;

        // Tag stored for every Other Image control.
        private const int DEFAULT_IMAGE_TAG = 2;

        /// <summary>
        /// Upper bound checked by validateInputs for Text, Data Field and Bar-Code font sizes; new
        /// controls start at DEFAULT_FONT_SIZE in DEFAULT_FONT_NAME.
        /// </summary>
        public const double MAX_FONT_SIZE = 24;
        public const string DEFAULT_FONT_NAME = "Trebuchet MS";
        public const double DEFAULT_FONT_SIZE = 10;
        /// <summary>
        /// Bar width range, in thousandths of an inch, enforced on save for Barcode controls only;
        /// a value outside 5 to 20 blocks OK.
        /// </summary>
        public const int MIN_BAR_WIDTH = 5;                        // mils
        public const int MAX_BAR_WIDTH = 20;                       // mils
        /// <summary>
        /// Minimum Barcode height checked on save: 0.15 in when the caption is shown, 0.05 in when
        /// it is hidden.
        /// </summary>
        public const double MIN_BAR_HEIGHT_WITH_CAPTION_INCHES = 0.15;
        public const double MIN_BAR_HEIGHT_WITHOUT_CAPTION_INCHES = 0.05;
        /// <summary>
        /// MaxChars defaults handed out by dataFieldDefaultMaxChars and buildDefaultDto: 40 for
        /// ordinary text, 60 for fields BarCodeService flags as 60-char, 16 for numeric fields.
        /// </summary>
        public const int DEFAULT_TEXT_MAX_CHAR = 40;
        public const int DEFAULT_TEXT_MAX_CHAR_60 = 60;
        public const int DEFAULT_NUMERIC_MAX_CHAR = 16;
        public const int DEFAULT_MAX_DECIMAL = 2;
        public const double DEFAULT_DF_MULTIPLIER = 1.0;
        public const BCTextPlacement DEFAULT_PLACEMENT = BCTextPlacement.Transparent;
        public const BCTextAlignment DEFAULT_ALIGNMENT = BCTextAlignment.Left;
        /// <summary>
        /// The single current control; the SelectedControl setter keeps its IsSelected flag in
        /// step, while selectAll can leave other controls flagged as well.
        /// </summary>
        private BCControlViewModel _selectedControl;
        private BCControlKind _selectedToolboxKind;

        // Undo support: each mutating command (add/delete/paste/cut) pushes a snapshot of the
        // current Controls collection so Ctrl+Z can roll the design back.
        private const int MaxUndoDepth = 80;
        /// <summary>
        /// Each entry is a full list of cloned DTOs for the whole design, newest on top.
        /// pushUndoSnapshot trims the stack to MaxUndoDepth entries, and undo pops one entry at a
        /// time with no redo.
        /// </summary>
        private readonly Stack<List<BCControlDTO>> _undoStack = new Stack<List<BCControlDTO>>();

        // Clipboard buffer ( Copy / Cut / Paste ) — keeps a flat copy of the
        // selected controls' DTOs so they can be re-added without disturbing
        // the originals.
        private List<BCControlDTO> _clipboard = new List<BCControlDTO>();

        /// <summary>
        /// Single-entry collection feeding the shared top bar; its title embeds the format name and
        /// its back arrow runs the same onBack path as Quit.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>
        /// Order matters here. The DTO parts are null-patched first and fields are read from them.
        /// Then the Controls collection is created, magnification is computed, and saved controls
        /// are loaded last, so every loaded control picks up the final magnification.
        /// </summary>
        public FrmBCLabelConfigViewModel(BCPrintFormatDTO formatDto)
        {
            // A null format, paper config or label config is replaced by a fresh instance, so the
            // rest of the class reads properties without null checks. A fresh BCPrintFormatDTO
            // made here is then the object applyDesignToDto writes into.
            _formatDto = formatDto ?? new BCPrintFormatDTO();
            BCPaperConfigDTO paperDto = _formatDto.PaperConfig ?? new BCPaperConfigDTO();
            BCLabelConfigDTO labelDto = _formatDto.LabelConfig ?? new BCLabelConfigDTO();

            _formatName = _formatDto.FormatName ?? "";
            _displayUnit = paperDto.DisplayUnit;
            _displayInMm = (paperDto.DisplayUnit == BCUnit.Millimetre);
            _barcodeType = paperDto.BarcodeType;
            // Non-positive sizes fall back to 2.0 x 1.0 in. For example, a label config with width
            // 0 and height 1.5 yields a 2.0 x 1.5 in label, which keeps the canvas and default
            // control sizes positive.
            _labelWidthInches = (labelDto.LabelWidthInches > 0) ? labelDto.LabelWidthInches : 2.0;
            _labelHeightInches = (labelDto.LabelHeightInches > 0) ? labelDto.LabelHeightInches : 1.0;

            // Top-bar master ( matches other form popups ).
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText        = $"Bar-Code Label Configuration for Format - '{_formatName}'",
                    ShowStarButton   = false,
                    UsedForListing   = false,
                    StarSource       = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource= ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource    = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand      = new RelayCommand(_ => onBack())
                }
            };

            // Created before recomputeMagnification runs below: the DesignMagnification setter
            // walks this collection, and loadDesignFromDto adds into it.
            this.Controls = new ObservableCollection<BCControlViewModel>();

            // Commands
            // AddControlCommand adds a control of the current SelectedToolboxKind.
            AddControlCommand          = new RelayCommand(_ => addControl(_selectedToolboxKind));
            AddTextCommand             = new RelayCommand(_ => addControl(BCControlKind.Text));
            AddDataFieldCommand        = new RelayCommand(_ => addControl(BCControlKind.DataField));
            AddBarcodeCommand          = new RelayCommand(_ => addControl(BCControlKind.Barcode));
            AddQrCommand               = new RelayCommand(_ => addControl(BCControlKind.QR));
            AddImageCommand            = new RelayCommand(_ => addControl(BCControlKind.OtherImage));
            DeleteControlCommand       = new RelayCommand(_ => deleteSelectedControl());
            OpenColorPickerCommand     = new RelayCommand(_ => openColorPicker());
            // Enabled only while a control is selected and has encoding turned on;
            // openEncodingConfig also checks the control kind and the flag itself before opening
            // the overlay.
            ConfigureEncodingCommand   = new RelayCommand(_ => openEncodingConfig(),
                                            _ => SelectedControl != null && SelectedControl.IsEncodingApplied);
            OkCommand                  = new RelayCommand(_ => onOk());
            QuitCommand                = new RelayCommand(_ => onBack());
            CloseOverlayCommand        = new RelayCommand(_ => closeOverlay());

            // Initial preview magnification (1.5x to 6x based on label size).
            recomputeMagnification();

            // Populate the canvas from the temp DTO bound on create / edit.
            loadDesignFromDto();
        }

        /// <summary>
        /// Rebuilds the canvas from the DTO's saved controls, sorted ascending by ZOrder so lower
        /// values are added to Controls first. applyDesignToDto writes ZOrder back as the
        /// collection index, so a save followed by a reload keeps the same order.
        /// </summary>
        private void loadDesignFromDto()
        {
            try
            {
                List<BCControlDTO> src = _formatDto?.LabelConfig?.Controls;
                // A missing or empty saved list leaves the canvas empty; the undo stack is not
                // touched while loading.
                if (src == null || src.Count == 0) return;
                // Sorting a copy leaves the DTO's own list in its stored order.
                List<BCControlDTO> ordered = new List<BCControlDTO>(src);
                ordered.Sort((a, b) => a.ZOrder.CompareTo(b.ZOrder));
                foreach (var dto in ordered)
                {
                    // Null entries in the saved list are skipped rather than turned into default
                    // controls.
                    if (dto != null) Controls.Add(createControlVm(dto));
                }
            }
            catch (Exception ex)
            {
                // An exception stops loading midway; controls added before the failure stay on the
                // canvas and the error is only logged.
                Controller.Helpers.CommonFnc.logErrorToFile("FrmBCLabelConfigViewModel.loadDesignFromDto", "error : " + ex.Message, ex, "", "", 0);
            }
        }

        // ------------------------------------------------------------------
        // Label geometry & live preview
        // ------------------------------------------------------------------

        public double LabelWidthInches
        {
            get => _labelWidthInches;
            private set
            {
                // Only a real change raises the notifications: the raw and scaled canvas widths
                // are announced and the magnification is recalculated, which in turn rescales
                // every control.
                if (SetProperty(ref _labelWidthInches, value))
                {
                    OnPropertyChanged(nameof(CanvasPixelWidth));
                    OnPropertyChanged(nameof(DesignerCanvasPixelWidth));
                    recomputeMagnification();
                }
            }
        }

        public double LabelHeightInches
        {
            get => _labelHeightInches;
            private set
            {
                // Mirrors the width setter for the vertical dimension.
                if (SetProperty(ref _labelHeightInches, value))
                {
                    OnPropertyChanged(nameof(CanvasPixelHeight));
                    OnPropertyChanged(nameof(DesignerCanvasPixelHeight));
                    recomputeMagnification();
                }
            }
        }

        /// <summary>
        /// Converts inches to WPF device-independent pixels at 96 per inch; a 2.0 x 1.0 in label
        /// gives 192 x 96.
        /// </summary>
        public double CanvasPixelWidth => _labelWidthInches * 96.0;
        public double CanvasPixelHeight => _labelHeightInches * 96.0;

        // Canvas size is scaled by the designer magnification so the
        // label shrinks/grows together with each control.
        public double DesignerCanvasPixelWidth  => CanvasPixelWidth  * _designMagnification;
        /// <summary>
        /// With the default 2.0 x 1.0 in label and a magnification of 3.4, the designer canvas is
        /// 652.8 x 326.4 pixels.
        /// </summary>
        public double DesignerCanvasPixelHeight => CanvasPixelHeight * _designMagnification;

        /// <summary>
        /// Starting value only; the constructor's recomputeMagnification call replaces it before
        /// any control is created.
        /// </summary>
        private double _designMagnification = 2.0;
        public double DesignMagnification
        {
            get => _designMagnification;
            private set
            {
                // On a change, the new factor is pushed to every existing control so the controls
                // rescale with the canvas; controls created later read it in createControlVm.
                if (SetProperty(ref _designMagnification, value))
                {
                    OnPropertyChanged(nameof(MagnificationCaption));
                    OnPropertyChanged(nameof(DesignerCanvasPixelWidth));
                    OnPropertyChanged(nameof(DesignerCanvasPixelHeight));
                    if (Controls != null)
                    {
                        for (int i = 0; i < Controls.Count; i++)
                        {
                            Controls[i].DesignMagnification = value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Default max char per data field — numeric DFs ( isDataFieldNumeric ) default to 16,
        /// 60-char DFs ( isDataFieldMaxchar60 ) default to 60, else 40.
        /// </summary>
        public static int dataFieldDefaultMaxChars(int dfConstant)
        {
            // The numeric test runs first, so a constant that BarCodeService treats as both
            // numeric and 60-char gets 16.
            if (BarCodeService.isDataFieldNumeric(dfConstant))
                return DEFAULT_NUMERIC_MAX_CHAR;
            if (BarCodeService.isDataFieldMaxchar60(dfConstant))
                return DEFAULT_TEXT_MAX_CHAR_60;
            return DEFAULT_TEXT_MAX_CHAR;
        }

        /// <summary>
        /// Maps a data-field constant to its default caption.
        /// For SN description DFs, consults CompSettings.ItemSNDesc; returns empty string otherwise.
        /// </summary>
        public static string getCaptionForDF(int dfValue)
        {
            // Constants not listed here get an empty caption unless they fall in the 16 to 25
            // range handled under default.
            switch (dfValue)
            {
                case 7: return "MRP:";
                case 8: return "Sales Price:";
                case 128: return "Sales Price Alt:";
                case 9: return "Tran Price:";
                case 121: return "Tran Price Alt Cur.:";
                case 74: return "Price Main.";
                case 75: return "Price Alt.";
                case 10: return "Batch No.:";
                case 12: return "Exp. Date:";
                case 11: return "Mfg. Date:";
                case 14: return "Serial no.:";
                case 116: return "Exp. Date:";
                case 115: return "Mfg. Date:";
                case 119: return "System Date:";
                case 120: return "System Date:";
                case 126: return "Batch Narration:";
                case 163: return "Sales Price Pkg.:";
                case 170: return "Mfg. Date:";
                case 171: return "Mfg. Date:";
                case 172: return "Exp. Date:";
                case 173: return "Exp. Date:";
                default:
                    // The range 16 to 25 maps to description slots 1 to 10 through n = dfValue -
                    // 15; for example, dfValue 18 gives n = 3 and returns ItemSNDesc[3].
                    if (dfValue >= DEFAULT_NUMERIC_MAX_CHAR && dfValue <= 25)
                    {
                        int n = dfValue - 15;
                        // The slot is used only when the configured line count is positive and at
                        // least n, the array exists and is longer than n, and the entry is
                        // non-null. With ItemSNDescLines = 2, dfValue 18 (n = 3) falls through to
                        // the empty string.
                        if (Controller.Constants.CompSettings.ItemSNDescLines > 0
                            && n <= Controller.Constants.CompSettings.ItemSNDescLines
                            && Controller.Constants.CompSettings.ItemSNDesc != null
                            && n < Controller.Constants.CompSettings.ItemSNDesc.Length
                            && Controller.Constants.CompSettings.ItemSNDesc[n] != null)
                        {
                            return Controller.Constants.CompSettings.ItemSNDesc[n];
                        }
                    }
                    // Reached for every unlisted constant and for description slots that fail the
                    // guard above.
                    return string.Empty;
            }
        }

        /// <summary>Label displayed above the designer canvas.</summary>
        public string MagnificationCaption => "PREVIEW (ACTUAL SIZE)";

        /// <summary>Composed in the active display unit ( in or mm ).</summary>
        public string LabelSizeCaption
        {
            get
            {
                // Height is listed before width. A 2.0 x 1.0 in label shown in millimetres reads
                // "(Label Height : 25.4 mm ;  Label Width : 50.8 mm)", with one decimal for mm and
                // three for inches.
                if (_displayUnit == BCUnit.Millimetre)
                {
                    double w = _labelWidthInches  * 25.4;
                    double h = _labelHeightInches * 25.4;
                    return $"(Label Height : {h:0.0} mm ;  Label Width : {w:0.0} mm)";
                }
                return $"(Label Height : {_labelHeightInches:0.000} in ;  Label Width : {_labelWidthInches:0.000} in)";
            }
        }

        /// <summary>
        /// Any unit other than Millimetre shows inches.
        /// </summary>
        public string UnitLabel => (_displayUnit == BCUnit.Millimetre) ? "mm" : "in";

        /// <summary>
        /// Computes the largest magnification (capped to MaxMagnification) that still
        /// fits within the available designer canvas surface ( 660 x 340 pixel )
        /// while respecting MinMagnification as a floor.
        /// </summary>
        private void recomputeMagnification()
        {
            try
            {
                double w = CanvasPixelWidth;
                double h = CanvasPixelHeight;
                // A non-positive canvas size takes the minimum magnification instead of computing
                // a ratio from it.
                if (w <= 0 || h <= 0) { DesignMagnification = MinMagnification; return; }

                // Worked case: a 2.0 x 1.0 in label is 192 x 96 px, giving 660/192 = 3.44 and
                // 340/96 = 3.54. The smaller ratio, 3.44, is taken so both dimensions fit, and it
                // rounds to 3.4.
                double byWidth  = DesignTargetWidth  / w;
                double byHeight = DesignTargetHeight / h;
                double mag = Math.Min(byWidth, byHeight);
                // A 4 x 6 in label computes 0.59 and is raised to 1.5, so its scaled canvas is
                // then larger than the target area; a 0.5 x 0.5 in label computes 7.08 and is
                // lowered to 6.
                if (mag < MinMagnification) mag = MinMagnification;
                if (mag > MaxMagnification) mag = MaxMagnification;

                // Round off to one decimal so the UI shows clean values ( e.g. 2.0x ).
                DesignMagnification = Math.Round(mag, 1);
            }
            catch (Exception ex)
            {
                Controller.Helpers.CommonFnc.logErrorToFile("FrmBCLabelConfigViewModel.recomputeMagnification", "error : " + ex.Message, ex, "", "", 0);
            }
        }

        // ------------------------------------------------------------------
        // Controls collection & selection
        // ------------------------------------------------------------------

        public ObservableCollection<BCControlViewModel> Controls { get; }

        /// <summary>
        /// When SetProperty reports a change, the setter clears IsSelected on the previous control,
        /// sets it on the new one, and refreshes HasSelection and NoSelection.
        /// </summary>
        public BCControlViewModel SelectedControl
        {
            get => _selectedControl;
            set
            {
                var previous = _selectedControl;
                if (SetProperty(ref _selectedControl, value))
                {
                    if (previous != null) previous.IsSelected = false;
                    if (_selectedControl != null) _selectedControl.IsSelected = true;
                    OnPropertyChanged(nameof(HasSelection));
                    OnPropertyChanged(nameof(NoSelection));
                    // Diagnostic trace only: the count reads -1 when the control has no ValueList,
                    // and the identity hash from RuntimeHelpers.GetHashCode tells separate list
                    // instances apart.
                    BCDesignerDebug.log(
                        "SelectedControl SET -> kind=" +
                        (_selectedControl == null ? "(null)" : _selectedControl.Kind.ToString()) +
                        $" valueListCount={_selectedControl?.ValueList?.Count ?? -1}" +
                        $" valueListHash={(_selectedControl?.ValueList == null ? 0 : System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(_selectedControl.ValueList))}");
                }
            }
        }

        public bool HasSelection => _selectedControl != null;
        public bool NoSelection  => _selectedControl == null;

        public BCControlKind SelectedToolboxKind
        {
            get => _selectedToolboxKind;
            set => SetProperty(ref _selectedToolboxKind, value);
        }

        // Builds a ControlViewModel from a BCControlDTO with the per-kind Tag-value
        // list populated.
        private BCControlViewModel createControlVm(BCControlDTO dto)
        {
            // A null DTO is treated as a Text control when choosing the value list.
            var kind = dto?.Kind ?? BCControlKind.Text;
            // Each call builds a new collection, so no two controls share a value list.
            var list = buildValueListForKind(kind);
            BCDesignerDebug.log($"createControlVm: kind={kind} listCount={list.Count}" +
                $" listHash={System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(list)}");
            // Display unit and current magnification are stamped on at creation; later
            // magnification changes reach the control through the DesignMagnification setter.
            var vm = new BCControlViewModel(dto)
            {
                DisplayInMillimetre   = _displayInMm,
                DesignMagnification   = this.DesignMagnification,
                ValueList             = list
            };
            return vm;
        }

        /// <summary>
        /// Builds the Tag value list per control kind: bar-code values for Barcode / QR,
        /// data fields for Data Field, image values for Other Image. Optional entries are
        /// gated by the company settings and the active barcode type.
        /// </summary>
        private ObservableCollection<string> buildValueListForKind(BCControlKind kind)
        {
            // Text controls, and any kind without a case below, get an empty list.
            var result = new ObservableCollection<string>();
            try
            {
                switch (kind)
                {
                    case BCControlKind.Barcode:
                    case BCControlKind.QR:
                    {
                        foreach (var value in buildBarcodeValueList()) result.Add(value);
                        break;
                    }
                    case BCControlKind.DataField:
                    {
                        foreach (var tag in buildDataFieldValueList()) result.Add(tag);
                        break;
                    }
                    case BCControlKind.OtherImage:
                    {
                        foreach (var value in buildImageValueList()) result.Add(value);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Controller.Helpers.CommonFnc.logErrorToFile("FrmBCLabelConfigViewModel.buildValueListForKind", "error : " + ex.Message, ex, "", "", 0);
            }
            return result;
        }

        private List<string> buildBarcodeValueList()
        {
            // Entries are appended in a fixed order: two base values, ten consecutive values, then
            // each gated value whose setting and barcode type both match.
            List<string> items = new List<string>();
            try
            {
                // Fixed bar-code values.
                items.Add(BarCodeService.BCValue2Str(0));
                items.Add(BarCodeService.BCValue2Str(1));
                // Adds the ten values 7 through 16 in sequence.
                for (int n = 0; n < 10; n++) items.Add(BarCodeService.BCValue2Str(7 + n));

                // Batch-wise value for barcode types 2 and 5.
                if (Controller.Constants.CompSettings.BatchByBatch)
                {
                    // Both the company setting and a matching barcode type are required; with
                    // BatchByBatch on but barcode type 3, this value is left out.
                    if (_barcodeType == 2 || _barcodeType == 5)
                    {
                        items.Add(BarCodeService.BCValue2Str(2));
                    }
                }
                // Serial number value for barcode types 3 and 6.
                if (Controller.Constants.CompSettings.EnableSerialNoTracking)
                {
                    if (_barcodeType == 3 || _barcodeType == 6)
                    {
                        items.Add(BarCodeService.BCValue2Str(3));
                    }
                }
                // Item parameters for barcode type 8.
                if (Controller.Constants.CompSettings.EnableMultiParamStock
                    && _barcodeType == 8)
                {
                    // Barcode type 8 is the only type that receives these two values, and only
                    // when multi-parameter stock is enabled.
                    items.Add(BarCodeService.BCValue2Str(4));
                    items.Add(BarCodeService.BCValue2Str(5));
                }

                // Generated parameter bar-code for barcode types 4 and 7.
                if (Controller.Constants.CompSettings.EnableParamBCNGeneration)
                {
                    if (_barcodeType == 4 || _barcodeType == 7)
                    {
                        items.Add(BarCodeService.BCValue2Str(6));
                    }
                }
            }
            catch (Exception ex)
            {
                Controller.Helpers.CommonFnc.logErrorToFile("FrmBCLabelConfigViewModel.buildBarcodeValueList", "error : " + ex.Message, ex, "", "", 0);
            }
            return items;
        }

        // Data-field list, with the optional blocks gated by company settings and barcode type.
        private List<string> buildDataFieldValueList()
        {
            // Builds the data-field choices in display order by passing each constant through
            // addTag. Constants whose text comes back empty are omitted, so the final count
            // depends on BarCodeService.
            List<string> items = new List<string>();
            try
            {
                // Always available.
                foreach (int dfConstant in new int[] {
                    0, 1, 3, 2, 4, 73, 5, 162, 6, 7, 8, 128, 163, 135, 136, 137, 132, 133, 174, 175,
                    9, 121, 122, 123, 124, 74, 75, 134, 160, 161,
                }) addTag(items, dfConstant);

                // This field depends on the setting alone, not on the barcode type.
                if (Controller.Constants.CompSettings.EnableTrackingSystem)
                    addTag(items, 125);

                // Batch-wise fields for barcode types 2 and 5.
                if (Controller.Constants.CompSettings.BatchByBatch)
                {
                    if (_barcodeType == 2 || _barcodeType == 5)
                    {
                        foreach (int dfConstant in new int[] {
                            10, 11, 12, 115, 116, 126, 170, 171, 172, 173,
                        }) addTag(items, dfConstant);
                    }
                }

                // Serial number + SN descriptions for barcode types 3 and 6.
                if (Controller.Constants.CompSettings.EnableSerialNoTracking)
                {
                    if (_barcodeType == 3 || _barcodeType == 6)
                    {
                        addTag(items, 14);
                        addTag(items, 15);
                        // Adds constants 16 through 25, the same range that getCaptionForDF
                        // resolves to serial-number description captions.
                        for (int n = 0; n < 10; n++) addTag(items, 16 + n);
                    }
                }

                // Multi-parameter stock fields for barcode types 8, 7 and 4.
                if (Controller.Constants.CompSettings.EnableMultiParamStock)
                {
                    if (_barcodeType == 8
                        || _barcodeType == 7
                        || _barcodeType == 4)
                    {
                        foreach (int dfConstant in new int[] {
                            26, 27, 28, 164, 165, 29, 30, 31, 166, 167, 32, 33, 34, 168, 169, 61, 62,
                        }) addTag(items, dfConstant);
                        // Constant 35 needs both multi-parameter stock and parameter bar-code
                        // generation enabled, plus barcode type 4, 7 or 8; 148 needs only the
                        // outer condition.
                        if (Controller.Constants.CompSettings.EnableParamBCNGeneration)
                            addTag(items, 35);

                        addTag(items, 148);
                    }
                }

                // From here on, every entry is offered regardless of settings or barcode type.
                addTag(items, 37);
                addTag(items, 38);
                addTag(items, 39);
                addTag(items, 127);
                addTag(items, 40);

                // Each loop adds a run of consecutive constants: 41 to 50, 51 to 60 and 138 to
                // 147, then the four constants 79 to 82.
                for (int n = 0; n < 10; n++) addTag(items, 41 + n);
                for (int n = 0; n < 10; n++) addTag(items, 51 + n);
                for (int n = 0; n < 10; n++) addTag(items, 138 + n);
                for (int n = 0; n < 4; n++) addTag(items, 79 + n);

                foreach (int dfConstant in new int[] {
                    63, 64, 65, 66, 67, 83, 72, 68, 69, 84, 70, 71, 76, 77, 78, 117, 118, 119, 120,
                }) addTag(items, dfConstant);

                // Three more ten-wide runs, starting at 85, 89 and 93.
                for (int n = 0; n < 10; n++) addTag(items, 85 + n);
                for (int n = 0; n < 10; n++) addTag(items, 89 + n);
                for (int n = 0; n < 10; n++) addTag(items, 93 + n);
            }
            catch (Exception ex)
            {
                Controller.Helpers.CommonFnc.logErrorToFile("FrmBCLabelConfigViewModel.buildDataFieldValueList", "error : " + ex.Message, ex, "", "", 0);
            }
            return items;
        }

        // Adds a data-field tag ( converted via BarCodeService.BCDF2Str ) only when
        // its text is not empty.
        private static void addTag(List<string> list, int dfConstant)
        {
            // Any constant for which BCDF2Str returns null or empty adds nothing, so the list
            // never holds blank entries from this helper.
            string s = BarCodeService.BCDF2Str(dfConstant);
            if (string.IsNullOrEmpty(s)) return;
            list.Add(s);
        }

        // Other Image values: two always, plus serial number and generated parameter bar-code
        // gated by the company settings and barcode type.
        private List<string> buildImageValueList()
        {
            List<string> items = new List<string>();
            try
            {
                // Image values 0 and 2 are always offered, in that order, ahead of the gated ones.
                items.Add(BarCodeService.BCImageValue2Str(0));
                items.Add(BarCodeService.BCImageValue2Str(2));

                // Uses the same gating pairs as the bar-code list: serial tracking with types 3 or
                // 6, and parameter generation with types 4 or 7.
                if (Controller.Constants.CompSettings.EnableSerialNoTracking)
                {
                    if (_barcodeType == 3 || _barcodeType == 6)
                    {
                        items.Add(BarCodeService.BCImageValue2Str(1));
                    }
                }

                if (Controller.Constants.CompSettings.EnableParamBCNGeneration)
                {
                    if (_barcodeType == 4 || _barcodeType == 7)
                    {
                        items.Add(BarCodeService.BCImageValue2Str(5));
                    }
                }
            }
            catch (Exception ex)
            {
                Controller.Helpers.CommonFnc.logErrorToFile("FrmBCLabelConfigViewModel.buildImageValueList", "error : " + ex.Message, ex, "", "", 0);
            }
            return items;
        }

        // ------------------------------------------------------------------
        // Commands — toolbox & selection
        // ------------------------------------------------------------------

        public ICommand AddControlCommand { get; }
        public ICommand AddTextCommand { get; }
        public ICommand AddDataFieldCommand { get; }
        public ICommand AddBarcodeCommand { get; }
        public ICommand AddQrCommand { get; }
        public ICommand AddImageCommand { get; }
        public ICommand DeleteControlCommand { get; }
        public ICommand OpenColorPickerCommand { get; }
        public ICommand ConfigureEncodingCommand { get; }
        public ICommand OkCommand { get; }
        public ICommand QuitCommand { get; }
        public ICommand CloseOverlayCommand { get; }

        public event EventHandler CloseRequested;

        // Every mutating command pushes a snapshot first; the snapshot captures the design
        // BEFORE the change so Ctrl+Z rolls back.
        public void addControl(BCControlKind kind)
        {
            try
            {
                // The snapshot is taken first, so undo after an add removes the new control. If
                // anything below throws, the snapshot stays pushed even though no control was
                // added.
                pushUndoSnapshot();

                // Recording the kind means a later AddControlCommand repeats the last kind used.
                SelectedToolboxKind = kind;
                BCControlDTO dto = buildDefaultDto(kind);
                BCControlViewModel vm = createControlVm(dto);
                Controls.Add(vm);
                // Selecting the new control marks it IsSelected and clears the previous control's
                // flag.
                SelectedControl = vm;
            }
            catch (Exception ex)
            {
                Controller.Helpers.CommonFnc.logErrorToFile("FrmBCLabelConfigViewModel.addControl", "error : " + ex.Message, ex, "", "", 0);
            }
        }

        /// <summary>
        /// Sizes and places a new control from the label dimensions, then fills in kind-specific
        /// defaults; all values are in inches.
        /// </summary>
        private BCControlDTO buildDefaultDto(BCControlKind kind)
        {
            // Default size as a fraction of the label dimensions.
            double width;
            double height;
            switch (kind)
            {
                case BCControlKind.Barcode:
                    // On the default 2.0 x 1.0 in label, a Barcode starts at 1.4 x 0.4 in, while
                    // Text and Data Field, through the default case, start at 1.2 x 0.22 in.
                    width  = _labelWidthInches  * 0.7;
                    height = _labelHeightInches * 0.4;
                    break;
                case BCControlKind.QR:
                case BCControlKind.OtherImage:
                    // QR and Other Image controls are square and sized from the shorter side: on a
                    // 2.0 x 1.0 in label both start at 0.4 x 0.4 in.
                    width  = height = Math.Min(_labelWidthInches, _labelHeightInches) * 0.4;
                    break;
                default:
                    width  = _labelWidthInches  * 0.6;
                    height = _labelHeightInches * 0.22;
                    break;
            }
            // Fallback size when the computed width or height is not positive.
            if (width <= 0)  width  = 0.5;
            if (height <= 0) height = 0.25;

            // Initial position: centre the new control on the label. When controls already
            // exist, place it beside the last one ( or below it ) if it still fits.
            double left = Math.Max(0, (_labelWidthInches  - width)  / 2);
            // Centred default: a 1.2 x 0.22 in Text control on a 2.0 x 1.0 in label sits at left
            // 0.4, top 0.39. Math.Max holds the position at 0 when the control is wider or taller
            // than the label.
            double top  = Math.Max(0, (_labelHeightInches - height) / 2);
            // Placement looks only at the last control in Controls.
            if (Controls.Count > 0)
            {
                BCControlViewModel last = Controls[Controls.Count - 1];
                // The gap is 3% of the label side with a 0.02 in minimum; on a 2.0 x 1.0 in label
                // that is 0.06 in across and 0.03 in down.
                double gapX = Math.Max(_labelWidthInches  * 0.03, 0.02);
                double gapY = Math.Max(_labelHeightInches * 0.03, 0.02);
                double newLeft = last.LeftMarginInches + last.WidthInches  + gapX;
                double newTop  = last.TopMarginInches  + last.HeightInches + gapY;
                // First choice is to the right at the same top, second is below at the same left.
                // On a 2.0 x 1.0 in label with a first Text control at (0.4, 0.39), the right
                // position fails (1.66 + 1.2 > 2.0), but below fits (0.64 + 0.22 <= 1.0), so the
                // second control lands at (0.4, 0.64). A third fails both tests and falls back to
                // the centre.
                if (newLeft + width <= _labelWidthInches && last.TopMarginInches + height <= _labelHeightInches)
                {
                    left = newLeft;
                    top  = last.TopMarginInches;
                }
                else if (newTop + height <= _labelHeightInches && last.LeftMarginInches + width <= _labelWidthInches)
                {
                    left = last.LeftMarginInches;
                    top  = newTop;
                }
            }

            // ZOrder is the current count, which places the new control above all existing ones.
            // Black fore colour and the default font are set for every kind.
            var dto = new BCControlDTO
            {
                Kind             = kind,
                ZOrder           = Controls.Count,
                WidthInches      = width,
                HeightInches     = height,
                LeftMarginInches = left,
                TopMarginInches  = top,
                FontName         = DEFAULT_FONT_NAME,
                FontSize         = DEFAULT_FONT_SIZE,
                ForeColor        = "#000000"
            };
            // Defaults for every control: Placement = transparent, Alignment = left.
            dto.Placement = BCTextPlacement.Transparent;
            dto.Alignment = BCTextAlignment.Left;

            switch (kind)
            {
                case BCControlKind.Text:
                    dto.MaxChars   = DEFAULT_TEXT_MAX_CHAR;
                    dto.MaxDecimals= DEFAULT_MAX_DECIMAL;
                    break;
                // No Tag is assigned in this method, so the max-char default comes from whatever
                // Tag a new BCControlDTO starts with.
                case BCControlKind.DataField:
                    // MaxChars default depends on DF type ( numeric=16 / 60-char=60 / default=40 ).
                    dto.MaxChars      = dataFieldDefaultMaxChars(dto.Tag);
                    dto.MaxDecimals   = DEFAULT_MAX_DECIMAL;
                    dto.MultiplierValue=DEFAULT_DF_MULTIPLIER;
                    break;
                // QR and Other Image have no case here and keep the DTO's own defaults for these
                // fields.
                case BCControlKind.Barcode:
                    // Barcode has no max-char/decimal/multiplier defaults.
                    break;
            }
            return dto;
        }

        /// <summary>
        /// Deletes only SelectedControl, not every control flagged by selectAll.
        /// </summary>
        private void deleteSelectedControl()
        {
            try
            {
                if (_selectedControl == null)
                {
                    PopupService.Instance.ShowWarning("No Selection", "Select a control on the label to delete.");
                    return;
                }
                // The snapshot comes after the selection check, so a delete with nothing selected
                // only warns and leaves the undo stack unchanged.
                pushUndoSnapshot();
                Controls.Remove(_selectedControl);
                // Selection moves to the last remaining control, or is cleared when the canvas is
                // empty.
                SelectedControl = (Controls.Count > 0) ? Controls[Controls.Count - 1] : null;
            }
            catch (Exception ex)
            {
                Controller.Helpers.CommonFnc.logErrorToFile("FrmBCLabelConfigViewModel.deleteSelectedControl", "error : " + ex.Message, ex, "", "", 0);
            }
        }

        // ------------------------------------------------------------------
        // Ctrl+Z undo, Ctrl+C/X/V clipboard support
        // ------------------------------------------------------------------

        /// <summary>
        /// Captures the current state of <see cref="Controls"/> as an immutable snapshot
        /// (a deep clone of every BCControlDTO) and pushes it on the undo stack. Callers
        /// invoke this BEFORE mutating the design so <see cref="undo"/> restores the
        /// pre-change state.
        /// </summary>
        public void pushUndoSnapshot()
        {
            // Stores clones rather than the live DTOs, so later edits to a control cannot alter a
            // saved snapshot.
            try
            {
                _undoStack.Push(cloneSnapshot());
                // Cap the stack so a long editing session doesn't grow unbounded — the oldest
                // entry drops off when we exceed MaxUndoDepth.
                if (_undoStack.Count > MaxUndoDepth)
                {
                    // Stack.ToArray lists entries newest first. With 81 entries, the array runs
                    // from 0 (newest) to 80 (oldest); pushing indices 79 down to 0 rebuilds an
                    // 80-entry stack with the newest back on top and index 80 gone.
                    List<BCControlDTO>[] arr = _undoStack.ToArray();   // oldest at end
                    _undoStack.Clear();
                    for (int i = MaxUndoDepth - 1; i >= 0; i--) _undoStack.Push(arr[i]); // drop oldest
                }
            }
            catch (Exception ex)
            {
                Controller.Helpers.CommonFnc.logErrorToFile("FrmBCLabelConfigViewModel.pushUndoSnapshot", "error : " + ex.Message, ex, "", "", 0);
            }
        }

        /// <summary>
        /// Restores the most recent undo snapshot, discarding the current design.
        /// No-op when the undo stack is empty. Selection is cleared after restore so
        /// the user sees the change without a stale control being highlighted.
        /// </summary>
        public void undo()
        {
            try
            {
                // Popping removes the snapshot, so repeated undos walk back one step each, and an
                // undone change cannot be re-applied.
                if (_undoStack.Count == 0) return;
                List<BCControlDTO> snapshot = _undoStack.Pop();
                // restoreSnapshot builds fresh view models from the snapshot DTOs, so restored
                // controls get newly built value lists and the current magnification.
                restoreSnapshot(snapshot);
            }
            catch (Exception ex)
            {
                Controller.Helpers.CommonFnc.logErrorToFile("FrmBCLabelConfigViewModel.undo", "error : " + ex.Message, ex, "", "", 0);
            }
        }

        /// <summary>Marks every control as selected — useful as a precursor to bulk operations.</summary>
        public void selectAll()
        {
            try
            {
                // Only sets the IsSelected flags and leaves SelectedControl unchanged;
                // copySelected and cutSelected then act on every flagged control.
                for (int i = 0; i < Controls.Count; i++)
                {
                    Controls[i].IsSelected = true;
                }
            }
            catch (Exception ex)
            {
                Controller.Helpers.CommonFnc.logErrorToFile("FrmBCLabelConfigViewModel.selectAll", "error : " + ex.Message, ex, "", "", 0);
            }
        }

        /// <summary>
        /// Copies every selected control's DTO into the clipboard. If nothing is selected
        /// the clipboard is left untouched.
        /// </summary>
        public void copySelected()
        {
            try
            {
                // Copy works from the IsSelected flags through collectSelection, so it covers
                // everything flagged by selectAll, not just SelectedControl.
                var selected = collectSelection();
                if (selected.Count == 0) return;
                // The clipboard is replaced, not appended to, and each DTO is cloned so later
                // edits to the originals do not reach it. Copy does not touch the undo stack.
                _clipboard = new List<BCControlDTO>(selected.Count);
                foreach (var vm in selected) _clipboard.Add(cloneDto(vm.Dto));
            }
            catch (Exception ex)
            {
                Controller.Helpers.CommonFnc.logErrorToFile("FrmBCLabelConfigViewModel.copySelected", "error : " + ex.Message, ex, "", "", 0);
            }
        }

        /// <summary>
        /// Cut = Copy + Delete. Pushes an undo snapshot so Ctrl+Z restores the cut controls.
        /// </summary>
        public void cutSelected()
        {
            try
            {
                // An empty selection returns before the snapshot, so cutting nothing leaves no
                // undo entry.
                var selected = collectSelection();
                if (selected.Count == 0) return;
                pushUndoSnapshot();
                _clipboard = new List<BCControlDTO>(selected.Count);
                foreach (var vm in selected) _clipboard.Add(cloneDto(vm.Dto));
                // The snapshot taken above still holds these controls, so undo brings them back.
                foreach (var vm in selected) Controls.Remove(vm);
                SelectedControl = (Controls.Count > 0) ? Controls[Controls.Count - 1] : null;
            }
            catch (Exception ex)
            {
                Controller.Helpers.CommonFnc.logErrorToFile("FrmBCLabelConfigViewModel.cutSelected", "error : " + ex.Message, ex, "", "", 0);
            }
        }

        /// <summary>
        /// Pastes clipboard contents as new controls appended on top of the existing ones.
        /// No-op when the clipboard is empty.
        /// </summary>
        public void paste()
        {
            try
            {
                // A null or empty clipboard returns before any snapshot is taken.
                if (_clipboard == null || _clipboard.Count == 0) return;
                pushUndoSnapshot();
                BCControlViewModel lastAdded = null;
                foreach (var src in _clipboard)
                {
                    // Cloning again on each paste lets the same clipboard be pasted repeatedly as
                    // independent controls, each keeping the copied left and top.
                    var dto = cloneDto(src);
                    // ZOrder follows the running count, so pasted controls stack above existing
                    // ones in clipboard order: pasting two onto a canvas of three gives ZOrder 3
                    // and 4.
                    dto.ZOrder = Controls.Count;
                    var vm = createControlVm(dto);
                    Controls.Add(vm);
                    lastAdded = vm;
                }
                // Only the last pasted control becomes SelectedControl.
                if (lastAdded != null) SelectedControl = lastAdded;
            }
            catch (Exception ex)
            {
                Controller.Helpers.CommonFnc.logErrorToFile("FrmBCLabelConfigViewModel.paste", "error : " + ex.Message, ex, "", "", 0);
            }
        }

        // ------------------------------------------------------------------
        // Snapshot helpers ( deep-clone, used by Undo / Cut / Paste )
        // ------------------------------------------------------------------

        private List<BCControlViewModel> collectSelection()
        {
            // Walks Controls in order, so the returned list, and with it the clipboard, keeps
            // canvas order.
            var picked = new List<BCControlViewModel>();
            foreach (var vm in Controls)
            {
                if (vm.IsSelected) picked.Add(vm);
            }
            return picked;
        }

        private List<BCControlDTO> cloneSnapshot()
        {
            // Each DTO is deep-cloned through cloneDto, including a new EncodingMap list.
            var snap = new List<BCControlDTO>(Controls.Count);
            foreach (var vm in Controls) snap.Add(cloneDto(vm.Dto));
            return snap;
        }

        private void restoreSnapshot(List<BCControlDTO> snapshot)
        {
            // Every control gets a new view model after the clear; a null snapshot leaves an empty
            // canvas.
            Controls.Clear();
            if (snapshot != null)
            {
                foreach (var dto in snapshot)
                {
                    var vm = createControlVm(dto);
                    Controls.Add(vm);
                }
            }
            // Clearing the selection after the rebuild keeps SelectedControl from pointing at a
            // view model that is no longer in Controls.
            SelectedControl = null;
        }

        // Brand-new BCControlDTO instance carrying every public property of the source.
        private static BCControlDTO cloneDto(BCControlDTO src)
        {
            // A null source gives a default DTO instead of throwing, so the lists built from
            // cloneDto contain no null entries.
            if (src == null) return new BCControlDTO();
            // Copies property by property: value-type and string properties are assigned directly,
            // while EncodingMap gets a new list (empty when the source has none), so edits to one
            // map never affect the other. Any property not listed is left at its default in the
            // clone.
            return new BCControlDTO
            {
                Kind                 = src.Kind,
                ZOrder               = src.ZOrder,
                TopMarginInches      = src.TopMarginInches,
                LeftMarginInches     = src.LeftMarginInches,
                HeightInches         = src.HeightInches,
                WidthInches          = src.WidthInches,
                Value                = src.Value,
                Tag                  = src.Tag,
                SqlQueryName         = src.SqlQueryName,
                PrintInSecondLanguage= src.PrintInSecondLanguage,
                Placement            = src.Placement,
                Alignment            = src.Alignment,
                DrawOuterBox         = src.DrawOuterBox,
                FontName             = src.FontName,
                FontSize             = src.FontSize,
                Bold                 = src.Bold,
                Italic               = src.Italic,
                Underline            = src.Underline,
                StrikeThrough        = src.StrikeThrough,
                MaxChars             = src.MaxChars,
                MaxDecimals          = src.MaxDecimals,
                Symbology            = src.Symbology,
                BarWidthMilliInches  = src.BarWidthMilliInches,
                Caption              = src.Caption,
                BarcodeCaption       = src.BarcodeCaption,
                ShowCaption          = src.ShowCaption,
                ApplyRotation        = src.ApplyRotation,
                RotationDegrees      = src.RotationDegrees,
                ForeColor            = src.ForeColor,
                IsMultiplierApplied  = src.IsMultiplierApplied,
                MultiplierValue      = src.MultiplierValue,
                IsEncodingApplied    = src.IsEncodingApplied,
                EncodingMap          = (src.EncodingMap != null)
                                       ? new List<string>(src.EncodingMap)
                                       : new List<string>(),
                ImageStretch         = src.ImageStretch,
                ImagePath            = src.ImagePath
            };
        }

        /// <summary>
        /// Holds the view currently shown as an overlay; openers set it before IsOverlayOpen
        /// becomes true, and closeOverlay clears the flag before dropping the view.
        /// </summary>
        public object CurrentOverlay
        {
            get => _currentOverlay;
            private set => SetProperty(ref _currentOverlay, value);
        }

        public bool IsOverlayOpen
        {
            get => _isOverlayOpen;
            private set => SetProperty(ref _isOverlayOpen, value);
        }

        private object _currentOverlay;
        private bool _isOverlayOpen;

        private void openColorPicker()
        {
            try
            {
                // ShowForeColor on the control view model decides whether the picker may open.
                if (_selectedControl == null || !_selectedControl.ShowForeColor)
                {
                    PopupService.Instance.ShowWarning("Fore Colour", "Select a Text, Data Field or Bar-Code control first.");
                    return;
                }
                var pickerVm = new FrmBCColorPickerViewModel(_selectedControl.ForeColor);
                // The handler reads _selectedControl when the picker completes, not when it
                // opened, so the colour goes to whichever control is selected at that moment. An
                // empty hex is ignored, but the overlay still closes.
                pickerVm.Completed += (_, hex) =>
                {
                    if (!string.IsNullOrEmpty(hex) && _selectedControl != null)
                    {
                        _selectedControl.ForeColor = hex;
                    }
                    closeOverlay();
                };
                pickerVm.Cancelled += (_, __) => closeOverlay();
                // The picker is hosted as the overlay and is removed by closeOverlay, which both
                // handlers and CloseOverlayCommand call.
                CurrentOverlay = new FrmBCColorPicker(pickerVm);
                IsOverlayOpen = true;
            }
            catch (Exception ex)
            {
                Controller.Helpers.CommonFnc.logErrorToFile("FrmBCLabelConfigViewModel.openColorPicker", "error : " + ex.Message, ex, "", "", 0);
            }
        }

        private void openEncodingConfig()
        {
            try
            {
                if (_selectedControl == null || !_selectedControl.ShowDataFieldTransforms)
                {
                    PopupService.Instance.ShowWarning("Encoding", "Encoding can be configured for a Data Field control only.");
                    return;
                }
                // Kind and flag are checked separately, each with its own warning message.
                if (!_selectedControl.IsEncodingApplied)
                {
                    PopupService.Instance.ShowWarning("Encoding", "Turn on 'Apply Encoding' for this control first.");
                    return;
                }
                // The editor starts from the selected control's current map. The map it returns
                // replaces the DTO's list outright, and a null result leaves the old map in place.
                var vm = new FrmBCEncodingConfigViewModel(_selectedControl.Dto.EncodingMap);
                vm.Completed += (_, map) =>
                {
                    if (map != null && _selectedControl != null)
                    {
                        _selectedControl.Dto.EncodingMap = map;
                    }
                    closeOverlay();
                };
                vm.Cancelled += (_, __) => closeOverlay();
                CurrentOverlay = new FrmBCEncodingConfig(vm);
                IsOverlayOpen = true;
            }
            catch (Exception ex)
            {
                Controller.Helpers.CommonFnc.logErrorToFile("FrmBCLabelConfigViewModel.openEncodingConfig", "error : " + ex.Message, ex, "", "", 0);
            }
        }

        /// <summary>
        /// Shared by both overlays and CloseOverlayCommand; calling it with nothing open just sets
        /// both properties to their empty values again.
        /// </summary>
        private void closeOverlay()
        {
            IsOverlayOpen = false;
            CurrentOverlay = null;
        }

        // ------------------------------------------------------------------
        // Commands — main (Ok / Quit / Back)
        // ------------------------------------------------------------------

        private void onOk()
        {
            // Validation runs first and stops at the first problem; only a design that passes is
            // written into the DTO before CloseRequested fires.
            try
            {
                if (!validateInputs(out string validationError))
                {
                    PopupService.Instance.ShowWarning("Validation Error", validationError);
                    return;
                }
                // applyDesignToDto catches and logs its own errors, so CloseRequested is raised
                // even if the copy fails.
                applyDesignToDto();
                CloseRequested?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Controller.Helpers.CommonFnc.logErrorToFile("FrmBCLabelConfigViewModel.onOk", "error : " + ex.Message, ex, "", "", 0);
            }
        }

        /// <summary>
        /// Raises the same event as OK without writing anything, so the DTO keeps the controls it
        /// was opened with.
        /// </summary>
        private void onBack()
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Copies the rendered canvas controls back into the caller's temp DTO and clears
        /// FormatNotConfigured so the BCPrintFormat grid reflects the new state once the
        /// user returns.
        /// </summary>
        private void applyDesignToDto()
        {
            try
            {
                // A missing LabelConfig is created here so the control list has a place to be
                // stored.
                if (_formatDto.LabelConfig == null) _formatDto.LabelConfig = new BCLabelConfigDTO();
                var list = new List<BCControlDTO>(Controls.Count);
                // ZOrder is rewritten as the collection index from 0 upward: three controls become
                // 0, 1 and 2 whatever their earlier values, which is the order loadDesignFromDto
                // sorts by on the next load.
                int z = 0;
                foreach (var vm in Controls)
                {
                    vm.Dto.ZOrder = z++;
                    // Other Image controls always carry the single permitted Other Image Tag.
                    if (vm.Dto.Kind == BCControlKind.OtherImage)
                    {
                        // Any Tag held by an Other Image control is overwritten with
                        // DEFAULT_IMAGE_TAG here.
                        vm.Dto.Tag = DEFAULT_IMAGE_TAG;
                    }
                    list.Add(vm.Dto);
                }
                _formatDto.LabelConfig.Controls = list;
                // The format is marked configured only on this OK path.
                _formatDto.FormatNotConfigured = false;
            }
            catch (Exception ex)
            {
                Controller.Helpers.CommonFnc.logErrorToFile("FrmBCLabelConfigViewModel.applyDesignToDto", "error : " + ex.Message, ex, "", "", 0);
            }
        }

        // Format a length in inches using the active display unit ( mm or in ).
        private string formatLen(double inches)
        {
            // Invariant culture keeps a dot as the decimal separator; 0.15 in prints as "3.810 mm"
            // or "0.150 in".
            if (_displayUnit == BCUnit.Millimetre)
                return (inches * 25.4).ToString("0.000", System.Globalization.CultureInfo.InvariantCulture) + " mm";
            return inches.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture) + " in";
        }

        /// <summary>
        /// Validates the design before saving.
        /// Per-control Height/Width &gt; 0, ≤ label dimensions, and a non-empty value.
        /// Other Image path checks, font size range, Bar Width range, Bar Height vs caption.
        /// DF Max Char &gt; 0, Max Decimals ≥ 0, Multiplier &gt; 0 when applied, complete encoding map.
        /// </summary>
        private bool validateInputs(out string error)
        {
            // Reports only the first failure found, walking the controls in canvas order and
            // running the checks in the order below.
            error = "";
            try
            {
                // An empty design cannot be saved.
                if (Controls == null || Controls.Count == 0)
                {
                    error = "Please add at least one control to the label configuration.";
                    return false;
                }
                int i = 0;
                foreach (var ctrl in Controls)
                {
                    i++;
                    // The prefix is the control's KindLabel followed by its 1-based position in
                    // Controls, so the second control is reported as "#2".
                    string prefix = $"{ctrl.KindLabel} #{i}";

                    // Height / Width — must lie within the label size and be positive.
                    if (ctrl.HeightInches <= 0)
                    {
                        // The tests use <= 0, so negative sizes also produce the "cannot be zero"
                        // messages.
                        error = prefix + ": Height cannot be zero.";
                        return false;
                    }
                    if (ctrl.WidthInches <= 0)
                    {
                        error = prefix + ": Width cannot be zero.";
                        return false;
                    }
                    // Size is compared with the label's own dimensions in inches, while the
                    // message shows the limit in the display unit.
                    if (ctrl.HeightInches > _labelHeightInches)
                    {
                        error = prefix + ": Height cannot be greater than the label height (" + formatLen(_labelHeightInches) + ").";
                        return false;
                    }
                    if (ctrl.WidthInches > _labelWidthInches)
                    {
                        error = prefix + ": Width cannot be greater than the label width (" + formatLen(_labelWidthInches) + ").";
                        return false;
                    }

                    // Key Value — validates per control kind.
                    if (!validateValueField(ctrl, prefix, out error)) return false;

                    // Image-specific fields.
                    if (ctrl.Kind == BCControlKind.OtherImage && ctrl.ShowImagePathField)
                    {
                        // Path checks run only when the control shows its image path field, in
                        // this order: non-blank, allowed extension, then the file existing on disk
                        // at save time.
                        if (string.IsNullOrWhiteSpace(ctrl.ImagePath))
                        {
                            error = prefix + ": Image Path is required for 'Other Image'.";
                            return false;
                        }
                        // The extension is compared lower-cased, so "Logo.PNG" passes as ".png"; a
                        // path without an extension yields an empty string, which is not in the
                        // list.
                        string ext = System.IO.Path.GetExtension(ctrl.ImagePath)?.ToLowerInvariant() ?? "";
                        if (Array.IndexOf(ValidImageExtensions, ext) < 0)
                        {
                            error = prefix + ": Image Path must be one of: " + string.Join(", ", ValidImageExtensions);
                            return false;
                        }
                        if (!System.IO.File.Exists(ctrl.ImagePath))
                        {
                            error = prefix + ": Image Path does not exist on disk:\n" + ctrl.ImagePath;
                            return false;
                        }
                    }

                    // Font (MAX_FONT_SIZE ceiling) — apply on every font-bearing control kind.
                    if (ctrl.Kind == BCControlKind.Text
                        || ctrl.Kind == BCControlKind.DataField
                        || ctrl.Kind == BCControlKind.Barcode)
                    {
                        // QR and Other Image controls skip the font checks.
                        if (ctrl.FontSize <= 0)
                        {
                            error = prefix + ": Font Size cannot be zero.";
                            return false;
                        }
                        if (ctrl.FontSize > MAX_FONT_SIZE)
                        {
                            error = prefix + ": Font Size cannot exceed " + $"{MAX_FONT_SIZE:0}." ;
                            return false;
                        }
                    }

                    // Barcodes — Bar Width (5-20 mils) + Bar Height vs caption.
                    if (ctrl.Kind == BCControlKind.Barcode)
                    {
                        // Both bounds are inclusive: 5 and 20 pass, while 4 or 21 fails.
                        if (ctrl.BarWidthMilliInches < MIN_BAR_WIDTH || ctrl.BarWidthMilliInches > MAX_BAR_WIDTH)
                        {
                            error = prefix + ": Bar Width must be between " + $"{MIN_BAR_WIDTH} and {MAX_BAR_WIDTH} mils.";
                            return false;
                        }
                        // For example, a 0.1 in tall Barcode passes with the caption hidden but
                        // fails with it shown, since 0.1 < 0.15.
                        double minHeight = ctrl.ShowCaption ? MIN_BAR_HEIGHT_WITH_CAPTION_INCHES : MIN_BAR_HEIGHT_WITHOUT_CAPTION_INCHES;
                        if (ctrl.HeightInches < minHeight)
                        {
                            error = prefix + ": Barcode Height must be at least " + formatLen(minHeight) + (ctrl.ShowCaption ? " (with caption)." : " (without caption).");
                            return false;
                        }
                    }

                    // Data Fields — Max Char / Max Decimal.
                    if (ctrl.Kind == BCControlKind.DataField)
                    {
                        // Zero or negative Max Char fails, while Max Decimals may be 0.
                        if (ctrl.MaxChars <= 0)
                        {
                            error = prefix + ": Max Char cannot be zero.";
                            return false;
                        }
                        if (ctrl.MaxDecimals < 0)
                        {
                            error = prefix + ": Max Decimals cannot be negative.";
                            return false;
                        }
                    }

                    // Multiplier & encoding — only on data fields.
                    if (ctrl.Kind == BCControlKind.DataField)
                    {
                        // The multiplier value is checked only while the multiplier is switched
                        // on; an unused value of 0 is accepted.
                        if (ctrl.IsMultiplierApplied && ctrl.MultiplierValue <= 0)
                        {
                            error = prefix + ": Multiplier value must be greater than zero.";
                            return false;
                        }
                        // When encoding is applied, each of the 11 encoding map entries must be non-empty.
                        if (ctrl.IsEncodingApplied && !isEncodingMapComplete(ctrl.Dto.EncodingMap))
                        {
                            error = prefix + ": Apply Encoding is on but the encoding map is not configured. Open Configure Encoding and fill all 11 entries (digits 0-9 and decimal point).";
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception turns into a failed validation with a generic message, so OK does
                // not save a design whose check threw.
                Controller.Helpers.CommonFnc.logErrorToFile("FrmBCLabelConfigViewModel.validateInputs", "error : " + ex.Message, ex, "", "", 0);
                error = "Could not validate the design. Please try again.";
                return false;
            }
        }

        /// <summary>
        /// Indexes 0 to 10 must all be non-blank; entries past index 10 are ignored, and a 10-entry
        /// list fails even when every entry is filled.
        /// </summary>
        private static bool isEncodingMapComplete(List<string> map)
        {
            // All ten digits plus the decimal-point slot (11 slots total) must be non-empty.
            if (map == null || map.Count < 11) return false;
            for (int i = 0; i < 11; i++)
                if (string.IsNullOrWhiteSpace(map[i])) return false;
            return true;
        }

        /// <summary>
        /// Each kind's value is turned into display text before checking: Text uses its typed
        /// Value, Barcode and QR map their Tag through BCValue2Str, and Data Field maps it through
        /// BCDF2Str. A Tag whose text is empty or whitespace counts as no value.
        /// </summary>
        private static bool validateValueField(BCControlViewModel ctrl, string prefix, out string error)
        {
            error = "";
            // Other Image controls don't use the standard value — their Tag is set on save.
            if (ctrl.Kind == BCControlKind.OtherImage) return true;
            string key;
            switch (ctrl.Kind)
            {
                case BCControlKind.Text:     key = ctrl.Value;  break;
                case BCControlKind.Barcode:
                case BCControlKind.QR:       key = BarCodeService.BCValue2Str(ctrl.Tag); break;
                case BCControlKind.DataField:key = BarCodeService.BCDF2Str(ctrl.Tag);    break;
                // Any other kind gets an empty key and so always fails.
                default:                     key = "";          break;
            }
            if (string.IsNullOrWhiteSpace(key))
            {
                error = prefix + ": Value cannot be empty.";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Allowed Other Image extensions, lower-case with a leading dot to match Path.GetExtension
        /// output after ToLowerInvariant; the same list appears in the error message.
        /// </summary>
        private static readonly string[] ValidImageExtensions = new[] { ".png", ".jpg", ".jpeg", ".bmp", ".gif" };
    }
}
