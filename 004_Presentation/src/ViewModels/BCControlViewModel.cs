/*
 * Wraps one BCControlDTO and exposes its fields as bindable properties for a label designer.
 * Geometry is stored in inches and rendered two ways: at 96 device-independent pixels per inch,
 * and at that size multiplied by a designer magnification. It is edited through text properties
 * that can show inches or millimetres. Each setter writes straight into the shared DTO, then
 * raises change notifications for every derived property that reads that field, so pixel sizes,
 * formatted text and visibility flags stay in step. Text setters parse invariant-culture numbers,
 * ignore input that will not parse, and clamp some out-of-range values after showing a warning
 * popup. The control's Kind decides which editor sections show and how SelectedValue maps between
 * a display string and the integer Tag through BarCodeService.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Media;
using Controller;
using Controller.Helpers;
using Domain.DTOs;
using Domain.Enums;
using Domain.Models;
using Controller.Printing.Barcode_Printing.Services;
using TextAlignment = System.Windows.TextAlignment;

namespace Presentation.ViewModels
{
	public class BCControlViewModel : ViewModelBase
	{
		// Every stored value is in inches. Layout code converts inches to WPF device-independent
		// pixels once, at this fixed base density (96 px/inch).
		public const double BaseDpi = 96.0;

		/// <summary>
		/// Held by reference and exposed through Dto. Every property reads and writes this instance
		/// directly, so anything else holding the same DTO sees each edit at once.
		/// </summary>
		private readonly BCControlDTO _dto;

		/// <summary>
		/// Display string last assigned through SelectedValue for a non-Text kind. While it is
		/// non-null, the SelectedValue getter returns it instead of deriving text from Tag. The Tag
		/// setter clears it whenever Tag actually changes.
		/// </summary>
		private string _selectedValueText;

		public BCControlViewModel(BCControlDTO dto)
		{
			// A null argument is replaced with a default DTO, so _dto is never null and no getter
			// needs a null check.
			_dto = dto ?? new BCControlDTO();
		}

		public BCControlDTO Dto { get { return _dto; } }

		// MM display toggle — ViewModel is the single source of truth for the unit label strings.

		private bool _displayInMm;

		public bool DisplayInMillimetre
		{
			get { return _displayInMm; }
			set
			{
				// Switching units changes only how the four geometry texts are formatted and
				// parsed. The stored inches stay the same, so 1.0 in simply reads back as "25.400"
				// in millimetre mode.
				if (_displayInMm != value)
				{
					_displayInMm = value;
					OnPropertyChanged("DisplayInMillimetre");
					OnPropertyChanged("UnitLabel");
					// Only the text properties need refreshing here. Pixel and designer pixel
					// values depend on inches alone, which this toggle leaves untouched.
					raiseGeometryText();
				}
			}
		}

		public string UnitLabel { get { return _displayInMm ? "mm" : "in"; } }

		private double _designMagnification = 2.0;

		public double DesignMagnification
		{
			get { return _designMagnification; }
			set
			{
				// Zero or negative input is coerced to 1.0, because HandleSize and
				// SelectionThickness divide by this value and the designer geometry multiplies by
				// it. Setting -2 therefore stores 1.0.
				double v = (value <= 0) ? 1.0 : value;
				if (_designMagnification != v)
				{
					_designMagnification = v;
					// Every property below is either multiplied or divided by the magnification,
					// so each one must be refreshed together with it.
					OnPropertyChanged("DesignMagnification");
					OnPropertyChanged("HandleSize");
					OnPropertyChanged("SelectionThickness");
					OnPropertyChanged("SelectionOutlineThickness");
					OnPropertyChanged("DesignerPixelLeft");
					OnPropertyChanged("DesignerPixelTop");
					OnPropertyChanged("DesignerPixelWidth");
					OnPropertyChanged("DesignerPixelHeight");
					OnPropertyChanged("DesignerFontSize");
					OnPropertyChanged("DesignerBarcodeCaptionFontSize");
					OnPropertyChanged("DesignerImageLabelFontSize");
					OnPropertyChanged("DesignerTextBlockPixelWidth");
					OnPropertyChanged("DesignerTextBlockPixelHeight");
				}
			}
		}

		private ObservableCollection<string> _valueList = new ObservableCollection<string>();

		public ObservableCollection<string> ValueList
		{
			get { return _valueList; }
			set { SetProperty(ref _valueList, value, "ValueList"); }
		}

		/// <summary>
		/// Inversely proportional to the magnification: 10 / 2.0 = 5.0 at the default, and 10 / 0.5
		/// = 20.0.
		/// </summary>
		public double HandleSize { get { return 10.0 / _designMagnification; } }

		/// <summary>
		/// Read by SelectionOutlineThickness. At the default magnification of 2.0 this gives 0.7.
		/// </summary>
		public double SelectionThickness { get { return 1.4 / _designMagnification; } }

		public BCControlKind Kind
		{
			get { return _dto.Kind; }
			set
			{
				if (_dto.Kind != value)
				{
					// Raising the kind flags afterwards matters because visibility, SelectedValue,
					// DisplayText and KindLabel all switch on Kind.
					_dto.Kind = value;
					OnPropertyChanged("Kind");
					raiseKindVisibility();
				}
			}
		}

		public int ZOrder
		{
			get { return _dto.ZOrder; }
			set { if (_dto.ZOrder != value) { _dto.ZOrder = value; OnPropertyChanged("ZOrder"); } }
		}

		// Geometry, in inches. Canvas multiplies by BaseDpi to get on-screen pixels — never a remap
		// by overall output width.
		public double TopMarginInches
		{
			get { return _dto.TopMarginInches; }
			set
			{
				if (_dto.TopMarginInches != value)
				{
					// A margin change moves the control but leaves its size alone. Only the
					// position-derived properties are raised, with no clamp, so negative margins
					// pass through.
					_dto.TopMarginInches = value;
					OnPropertyChanged("TopMarginInches");
					OnPropertyChanged("PixelTop");
					OnPropertyChanged("DesignerPixelTop");
					OnPropertyChanged("TopText");
				}
			}
		}

		public double LeftMarginInches
		{
			get { return _dto.LeftMarginInches; }
			set
			{
				if (_dto.LeftMarginInches != value)
				{
					_dto.LeftMarginInches = value;
					OnPropertyChanged("LeftMarginInches");
					OnPropertyChanged("PixelLeft");
					OnPropertyChanged("DesignerPixelLeft");
					OnPropertyChanged("LeftText");
				}
			}
		}

		public double HeightInches
		{
			get { return _dto.HeightInches; }
			set
			{
				if (_dto.HeightInches != value)
				{
					// Height feeds both the plain size and the text-block size, because the text
					// block swaps width and height when the placement is RotatedRight90.
					_dto.HeightInches = value;
					OnPropertyChanged("HeightInches");
					OnPropertyChanged("PixelHeight");
					OnPropertyChanged("DesignerPixelHeight");
					OnPropertyChanged("HeightText");
					OnPropertyChanged("TextBlockPixelWidth");
					OnPropertyChanged("TextBlockPixelHeight");
					OnPropertyChanged("DesignerTextBlockPixelWidth");
					OnPropertyChanged("DesignerTextBlockPixelHeight");
				}
			}
		}

		public double WidthInches
		{
			get { return _dto.WidthInches; }
			set
			{
				if (_dto.WidthInches != value)
				{
					// Mirrors the HeightInches setter. Width also feeds the swapped text-block
					// dimensions.
					_dto.WidthInches = value;
					OnPropertyChanged("WidthInches");
					OnPropertyChanged("PixelWidth");
					OnPropertyChanged("DesignerPixelWidth");
					OnPropertyChanged("WidthText");
					OnPropertyChanged("TextBlockPixelWidth");
					OnPropertyChanged("TextBlockPixelHeight");
					OnPropertyChanged("DesignerTextBlockPixelWidth");
					OnPropertyChanged("DesignerTextBlockPixelHeight");
				}
			}
		}

		// Display pixels = inches × 96 (WPF device-independent px) — linear, never normalised against the
		// output size, so changing Width/Height or the overall size never moves any control.
		public double PixelLeft { get { return _dto.LeftMarginInches * BaseDpi; } }
		public double PixelTop { get { return _dto.TopMarginInches * BaseDpi; } }
		/// <summary>
		/// Size is floored at one pixel: a 0.005 in width gives 0.48 px, which becomes 1.0.
		/// Positions are not floored.
		/// </summary>
		public double PixelWidth { get { return Math.Max(1.0, _dto.WidthInches * BaseDpi); } }
		public double PixelHeight { get { return Math.Max(1.0, _dto.HeightInches * BaseDpi); } }

		/// <summary>
		/// Same scale with the magnification applied. For example, 0.5 in left margin × 96 × 2.0 =
		/// 96 designer pixels.
		/// </summary>
		public double DesignerPixelLeft { get { return _dto.LeftMarginInches * BaseDpi * _designMagnification; } }
		public double DesignerPixelTop { get { return _dto.TopMarginInches * BaseDpi * _designMagnification; } }
		public double DesignerPixelWidth { get { return Math.Max(1.0, _dto.WidthInches * BaseDpi * _designMagnification); } }
		public double DesignerPixelHeight { get { return Math.Max(1.0, _dto.HeightInches * BaseDpi * _designMagnification); } }

		// Font sizes scaled by the designer magnification.
		public double DesignerFontSize { get { return _dto.FontSize * _designMagnification; } }

		/// <summary>
		/// Computed from FontSize exactly like DesignerFontSize but raised as a separate property,
		/// so the barcode caption binding refreshes too.
		/// </summary>
		public double DesignerBarcodeCaptionFontSize { get { return _dto.FontSize * _designMagnification; } }

		/// <summary>
		/// Uses a fixed base of 9 that ignores FontSize, giving 18 at the default magnification.
		/// </summary>
		public double DesignerImageLabelFontSize { get { return 9.0 * _designMagnification; } }

		public string TopText
		{
			get { return formatMeasure(_dto.TopMarginInches); }
			// Unparseable text leaves the stored margin unchanged. Parsed values go through the
			// inch setter, which raises all the derived notifications.
			set { double v; if (tryParseMeasure(value, out v)) TopMarginInches = v; }
		}

		public string LeftText
		{
			get { return formatMeasure(_dto.LeftMarginInches); }
			set { double v; if (tryParseMeasure(value, out v)) LeftMarginInches = v; }
		}

		public string HeightText
		{
			get { return formatMeasure(_dto.HeightInches); }
			set
			{
				// Parsing converts to inches first, so the minimum is compared in inches whatever
				// unit the user sees.
				double v; if (!tryParseMeasure(value, out v)) return;
				// Barcode minimum height in inches: with caption = 0.15, without = 0.05.
				if (_dto.Kind == BCControlKind.Barcode)
				{
					// Example in millimetre mode with a caption: typing "2" gives 0.0787 in, which
					// is below 0.15. The warning then shows "2.000 mm" clamped to "3.810 mm", and
					// 0.15 in is stored. This check runs only in this text setter, not in
					// HeightInches or when ShowCaption changes.
					double minInches = _dto.ShowCaption ? 0.15 : 0.05;
					if (v < minInches)
					{
						string unit = _displayInMm ? " mm" : " in";
						string before = formatMeasure(v) + unit;
						string after = formatMeasure(minInches) + unit;
						string reason = _dto.ShowCaption ? "with caption" : "without caption";
						warnAndClamp("Barcode Height", before, after, "Barcode Height must be at least " + after + " (" + reason + ").");
						v = minInches;
					}
				}
				HeightInches = v;
			}
		}

		public string WidthText
		{
			get { return formatMeasure(_dto.WidthInches); }
			set { double v; if (tryParseMeasure(value, out v)) WidthInches = v; }
		}

		private string formatMeasure(double inches)
		{
			// Always three decimals with a '.' separator, whatever the machine culture. For
			// example, 0.15 in formats as "0.150", or as "3.810" in millimetre mode.
			return (_displayInMm ? inches * 25.4 : inches).ToString("0.000", System.Globalization.CultureInfo.InvariantCulture);
		}

		private bool tryParseMeasure(string text, out double inches)
		{
			inches = 0.0;
			// Empty or blank input is rejected and leaves the output at 0. NumberStyles.Any with
			// the invariant culture reads ',' as a group separator, so "1,5" parses as 15 rather
			// than 1.5.
			if (string.IsNullOrWhiteSpace(text)) return false;
			double asTyped;
			if (!double.TryParse(text, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out asTyped)) return false;
			// Millimetre input is divided back to inches, so 25.4 becomes 1.0.
			inches = _displayInMm ? asTyped / 25.4 : asTyped;
			return true;
		}

		private void raiseGeometryText()
		{
			OnPropertyChanged("TopText");
			OnPropertyChanged("LeftText");
			OnPropertyChanged("HeightText");
			OnPropertyChanged("WidthText");
		}

		public string Value
		{
			get { return _dto.Value; }
			// A null value is stored as an empty string. SelectedValue is raised too because, for
			// Text controls, it returns Value.
			set { if (_dto.Value != value) { _dto.Value = value ?? ""; OnPropertyChanged("Value"); OnPropertyChanged("DisplayText"); OnPropertyChanged("SelectedValue"); } }
		}

		public int Tag
		{
			get { return _dto.Tag; }
			set
			{
				if (_dto.Tag != value)
				{
					_dto.Tag = value;
					// Clearing the cache makes SelectedValue derive its text from the new Tag on
					// the next read.
					_selectedValueText = null; // drop the cached selection text

					// Resetting MaxChars & Pre-defined Caption to datafield related to specific Tag Selected
					if (_dto.Kind == BCControlKind.DataField)
					{
						// For data fields, choosing a tag overwrites MaxChars, the multiplier
						// (numeric fields only) and Caption with the tag's defaults, replacing any
						// user edits. The DTO is written directly, bypassing the setters, which is
						// why each notification is raised by hand.
						_dto.MaxChars = FrmBCLabelConfigViewModel.dataFieldDefaultMaxChars(value);
						OnPropertyChanged("MaxChars");
						OnPropertyChanged("MaxCharsText");

						// Non-numeric fields keep whatever multiplier they already had.
						if (BarCodeService.isDataFieldNumeric(value))
						{
							//reset the default value of Multiplier
							_dto.MultiplierValue = 1;
							OnPropertyChanged("MultiplierValue");
							OnPropertyChanged("MultiplierText");
						}

						// A null default caption is stored as an empty string.
						_dto.Caption = FrmBCLabelConfigViewModel.getCaptionForDF(value) ?? "";
						OnPropertyChanged("Caption");
					}

					OnPropertyChanged("Tag");
					OnPropertyChanged("DisplayText");
					OnPropertyChanged("SelectedValue");

					// These flags depend on Tag through BarCodeService.isDataFieldNumeric, so they
					// must be raised whenever Tag changes.
					OnPropertyChanged("ShowImagePathField");
					OnPropertyChanged("IsNumericDataField");
					OnPropertyChanged("IsDecimalFieldEnabled");
				}
			}
		}

		// Enable/disable UI cues
		public bool IsNumericDataField
		{
			get
			{
				return _dto.Kind == BCControlKind.DataField
					   && BarCodeService.isDataFieldNumeric(_dto.Tag);
			}
		}

		// Whether the Max Decimals editor should be enabled in the UI.
		public bool IsDecimalFieldEnabled
		{
			get
			{
				// Literal-text decimals are always editable; data-field decimals only for numeric fields.
				return _dto.Kind == BCControlKind.Text || this.IsNumericDataField;
			}
		}

		public string SelectedValue
		{
			get
			{
				// Cached text wins. Otherwise the text comes from Value for Text controls, or from
				// the tag through BarCodeService for the other kinds, and is empty for unknown
				// kinds.
				if (_selectedValueText != null) return _selectedValueText;
				switch (_dto.Kind)
				{
					case BCControlKind.Text: return _dto.Value;
					case BCControlKind.Image: return BarCodeService.BCImageValue2Str(_dto.Tag);
					case BCControlKind.DataField: return BarCodeService.BCDF2Str(_dto.Tag);
					case BCControlKind.Barcode:
					case BCControlKind.Qrcode: return BarCodeService.BCValue2Str(_dto.Tag);
					default: return "";
				}
			}
			set
			{
				string text = value ?? "";
				// Text controls have no tag lookup, so the string becomes the literal Value and no
				// cache is kept.
				if (_dto.Kind == BCControlKind.Text)
				{
					_selectedValueText = null;
					Value = text;
					return;
				}
				// The text is cached before the lookup. If the lookup finds a different tag, the
				// Tag setter clears the cache again. It survives only when the tag stays the same
				// or the lookup fails, and then this text keeps being returned even though Tag has
				// not changed.
				_selectedValueText = text;
				int v = -1;
				switch (_dto.Kind)
				{
					case BCControlKind.Image: v = BarCodeService.Str2BCImageValue(text, out _); break;
					case BCControlKind.DataField: v = BarCodeService.Str2BCDF(text, out _); break;
					case BCControlKind.Barcode:
					case BCControlKind.Qrcode: v = BarCodeService.Str2BCValue(text, out _); break;
				}
				// A negative result, including the initial -1 for kinds with no mapping, leaves
				// Tag as it is.
				if (v >= 0) Tag = v;
			}
		}

		public string Caption
		{
			get { return _dto.Caption; }
			set { if (_dto.Caption != value) { _dto.Caption = value ?? ""; OnPropertyChanged("Caption"); OnPropertyChanged("DisplayText"); } }
		}

		public string BarcodeCaption
		{
			get { return _dto.BarcodeCaption; }
			set { if (_dto.BarcodeCaption != value) { _dto.BarcodeCaption = value ?? ""; OnPropertyChanged("BarcodeCaption"); } }
		}

		public bool PrintInSecondLanguage
		{
			get { return _dto.PrintInSecondLanguage; }
			set { if (_dto.PrintInSecondLanguage != value) { _dto.PrintInSecondLanguage = value; OnPropertyChanged("PrintInSecondLanguage"); } }
		}

		public BCTextPlacement Placement
		{
			get { return _dto.Placement; }
			set
			{
				if (_dto.Placement != value)
				{
					// Swap width/height only when crossing the RotatedRight90 boundary; every other placement
					// shares the same dimensions, so nothing needs swapping. Swapping blindly on every change
					// would compound on each round-trip.
					BCTextPlacement oldV = _dto.Placement;
					// The new placement is stored before swapping, and the old one is kept only to
					// detect a crossing. Example: W=2, H=0.5 in going to RotatedRight90 becomes
					// W=0.5, H=2, and switching back restores 2 and 0.5.
					_dto.Placement = value;
					bool wasRotated = oldV == BCTextPlacement.RotatedRight90;
					bool nowRotated = value == BCTextPlacement.RotatedRight90;
					if (wasRotated != nowRotated)
					{
						// The swap writes the DTO directly, so no height minimum is applied and
						// every dependent notification is raised by hand.
						double oldW = _dto.WidthInches; _dto.WidthInches = _dto.HeightInches; _dto.HeightInches = oldW;
						OnPropertyChanged("WidthInches"); OnPropertyChanged("HeightInches");
						OnPropertyChanged("PixelWidth"); OnPropertyChanged("PixelHeight");
						OnPropertyChanged("DesignerPixelWidth"); OnPropertyChanged("DesignerPixelHeight");
						OnPropertyChanged("WidthText"); OnPropertyChanged("HeightText");
					}
					OnPropertyChanged("Placement");
					// Always notify, even when no dimension swap happened, so the angle preview re-evaluates.
					OnPropertyChanged("TextPlacementAngleValue");
					// RotatedRight90 swaps the text block's width and height.
					OnPropertyChanged("TextBlockPixelWidth");
					OnPropertyChanged("TextBlockPixelHeight");
					OnPropertyChanged("DesignerTextBlockPixelWidth");
					OnPropertyChanged("DesignerTextBlockPixelHeight");
				}
			}
		}

		public double TextPlacementAngleValue
		{
			// The preview rotation is 90 only for RotatedRight90. Every other placement renders at
			// 0.
			get { return (_dto.Placement == BCTextPlacement.RotatedRight90) ? 90.0 : 0.0; }
		}

		public double TextBlockPixelWidth
		{
			// When rotated, the text block uses the swapped-back dimensions, so it is laid out at
			// its unrotated size. Example: with the stored W=0.5 and H=2 in, the text block is 192
			// px wide and 48 px high.
			get { return (_dto.Placement == BCTextPlacement.RotatedRight90) ? PixelHeight : PixelWidth; }
		}

		public double TextBlockPixelHeight
		{
			get { return (_dto.Placement == BCTextPlacement.RotatedRight90) ? PixelWidth : PixelHeight; }
		}

		public double DesignerTextBlockPixelWidth
		{
			// Same swap as TextBlockPixelWidth, built from the magnified designer sizes.
			get { return (_dto.Placement == BCTextPlacement.RotatedRight90) ? DesignerPixelHeight : DesignerPixelWidth; }
		}

		public double DesignerTextBlockPixelHeight
		{
			get { return (_dto.Placement == BCTextPlacement.RotatedRight90) ? DesignerPixelWidth : DesignerPixelHeight; }
		}

		public BCTextAlignment Alignment
		{
			get { return _dto.Alignment; }
			set { if (_dto.Alignment != value) { _dto.Alignment = value; OnPropertyChanged("Alignment"); OnPropertyChanged("TextAlignmentValue"); } }
		}

		public bool DrawOuterBox
		{
			get { return _dto.DrawOuterBox; }
			set { if (_dto.DrawOuterBox != value) { _dto.DrawOuterBox = value; OnPropertyChanged("DrawOuterBox"); OnPropertyChanged("BoxThickness"); } }
		}

		/// <summary>
		/// A uniform one-unit border when the box is on, and zero otherwise.
		/// </summary>
		public Thickness BoxThickness { get { return new Thickness(_dto.DrawOuterBox ? 1 : 0); } }

		public string FontName
		{
			get { return _dto.FontName; }
			// A null name becomes "Arial". Other strings are stored as given, and FontFamilyValue
			// falls back to Arial if building the family throws.
			set { if (_dto.FontName != value) { _dto.FontName = value ?? "Arial"; OnPropertyChanged("FontName"); OnPropertyChanged("FontFamilyValue"); } }
		}

		public double FontSize
		{
			get { return _dto.FontSize; }
			// The FontSize setter itself does not clamp. Only FontSizeText enforces the 0 to 24
			// range.
			set { if (_dto.FontSize != value) { _dto.FontSize = value; OnPropertyChanged("FontSize"); OnPropertyChanged("DesignerFontSize"); OnPropertyChanged("DesignerBarcodeCaptionFontSize"); OnPropertyChanged("FontSizeText"); } }
		}

		// Font size as text; out-of-range entries are clamped with a warning (values <= 0 → 1, values > 24 → 24).
		public string FontSizeText
		{
			// Shows up to three decimals with trailing zeros dropped, so 10.5 reads "10.5".
			get { return _dto.FontSize.ToString("0.###", CultureInfo.InvariantCulture); }
			set
			{
				double v;
				// Unparseable text is ignored. For example, "30" warns "30 → 24" and stores 24,
				// while "0" or "-3" warns and stores 1.
				if (!double.TryParse(value, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out v)) return;
				if (v <= 0)
				{
					warnAndClamp("Font Size", v.ToString("0.#", CultureInfo.InvariantCulture), "1", "Font Size must be greater than 0.");
					v = 1;
				}
				else if (v > 24)
				{
					warnAndClamp("Font Size", v.ToString("0.#", CultureInfo.InvariantCulture), (24.0).ToString("0", CultureInfo.InvariantCulture), "Font Size cannot exceed " + 24 + ".");
					v = 24;
				}
				FontSize = v;
			}
		}

		public bool Bold
		{
			get { return _dto.Bold; }
			set { if (_dto.Bold != value) { _dto.Bold = value; OnPropertyChanged("Bold"); OnPropertyChanged("FontWeightValue"); } }
		}

		public bool Italic
		{
			get { return _dto.Italic; }
			set { if (_dto.Italic != value) { _dto.Italic = value; OnPropertyChanged("Italic"); OnPropertyChanged("FontStyleValue"); } }
		}

		public bool Underline
		{
			get { return _dto.Underline; }
			set { if (_dto.Underline != value) { _dto.Underline = value; OnPropertyChanged("Underline"); OnPropertyChanged("TextDecorationsValue"); } }
		}

		public bool StrikeThrough
		{
			get { return _dto.StrikeThrough; }
			set { if (_dto.StrikeThrough != value) { _dto.StrikeThrough = value; OnPropertyChanged("StrikeThrough"); OnPropertyChanged("TextDecorationsValue"); } }
		}

		public int MaxChars
		{
			get { return _dto.MaxChars; }
			set { if (_dto.MaxChars != value) { _dto.MaxChars = value; OnPropertyChanged("MaxChars"); OnPropertyChanged("MaxCharsText"); } }
		}

		public string MaxCharsText
		{
			get { return _dto.MaxChars.ToString(CultureInfo.InvariantCulture); }
			// Any parsed integer is accepted with no range check, including zero and negatives.
			set { int v; if (int.TryParse(value, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out v)) MaxChars = v; }
		}

		public int MaxDecimals
		{
			get { return _dto.MaxDecimals; }
			set { if (_dto.MaxDecimals != value) { _dto.MaxDecimals = value; OnPropertyChanged("MaxDecimals"); OnPropertyChanged("MaxDecimalsText"); } }
		}

		public string MaxDecimalsText
		{
			get { return _dto.MaxDecimals.ToString(CultureInfo.InvariantCulture); }
			set { int v; if (int.TryParse(value, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out v)) MaxDecimals = v; }
		}

		public BCSymbology Symbology
		{
			get { return _dto.Symbology; }
			set { if (_dto.Symbology != value) { _dto.Symbology = value; OnPropertyChanged("Symbology"); } }
		}

		public int BarWidthMilliInches
		{
			get { return _dto.BarWidthMilliInches; }
			set { if (_dto.BarWidthMilliInches != value) { _dto.BarWidthMilliInches = value; OnPropertyChanged("BarWidthMilliInches"); OnPropertyChanged("BarWidthText"); } }
		}

		public string BarWidthText
		{
			get { return _dto.BarWidthMilliInches.ToString(CultureInfo.InvariantCulture); }
			// Bar width is kept within 5 to 20 mils. For example, "3" warns and stores 5, while
			// "25" warns and stores 20. Unparseable text leaves the value unchanged.
			set { int v; if (int.TryParse(value, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out v)) { int lo = 5, hi = 20; if (v < lo || v > hi) { int cv = Math.Max(lo, Math.Min(hi, v)); warnAndClamp("Bar Width", v.ToString(CultureInfo.InvariantCulture), cv.ToString(CultureInfo.InvariantCulture), "Bar Width must be between " + lo + " and " + hi + " mils."); v = cv; } BarWidthMilliInches = v; } }
		}

		public bool ShowCaption
		{
			get { return _dto.ShowCaption; }
			set
			{
				if (_dto.ShowCaption != value)
				{
					// Only the flag is raised. The stored height is not re-checked against the
					// barcode minimum that depends on this flag.
					_dto.ShowCaption = value;
					OnPropertyChanged("ShowCaption");
				}
			}
		}

		public bool ApplyRotation
		{
			get { return _dto.ApplyRotation; }
			set { if (_dto.ApplyRotation != value) { _dto.ApplyRotation = value; OnPropertyChanged("ApplyRotation"); OnPropertyChanged("EffectiveRotation"); } }
		}

		public int RotationDegrees
		{
			get { return _dto.RotationDegrees; }
			// EffectiveRotation is raised alongside, because it returns these degrees only while
			// ApplyRotation is set, and 0 otherwise.
			set { if (_dto.RotationDegrees != value) { _dto.RotationDegrees = value; OnPropertyChanged("RotationDegrees"); OnPropertyChanged("EffectiveRotation"); } }
		}

		// Effective rotation, 0 when "Apply" hasn't been checked.
		public double EffectiveRotation { get { return _dto.ApplyRotation ? _dto.RotationDegrees : 0.0; } }

		public string ForeColor
		{
			get { return _dto.ForeColor; }
			set
			{
				// Blank or null input becomes black, "#000000". ForeColorBrush is raised because
				// it is rebuilt from this string.
				string color = string.IsNullOrWhiteSpace(value) ? "#000000" : value;
				if (_dto.ForeColor != color) { _dto.ForeColor = color; OnPropertyChanged("ForeColor"); OnPropertyChanged("ForeColorBrush"); }
			}
		}

		// Converts hex web-strings to valid brushes
		public Brush ForeColorBrush
		{
			get
			{
				// Builds a new brush on each read from any string ColorConverter accepts, such as
				// "#RRGGBB" or a named color. A parse failure is logged and falls back to black.
				try { return new SolidColorBrush((Color)ColorConverter.ConvertFromString(_dto.ForeColor)); }
				catch (Exception ex) { CommonFnc.logErrorToFile("BCControlViewModel.ForeColorBrush", "error : " + ex.Message, ex); return Brushes.Black; }
			}
		}

		public bool IsMultiplierApplied
		{
			get { return _dto.IsMultiplierApplied; }
			set
			{
				if (_dto.IsMultiplierApplied != value)
				{
					// Clear Multiplier on disable
					if (value == false) this.MultiplierValue = 0;
					_dto.IsMultiplierApplied = value; OnPropertyChanged("IsMultiplierApplied");
				}
			}
		}

		public double MultiplierValue
		{
			get { return _dto.MultiplierValue; }
			set { if (_dto.MultiplierValue != value) { _dto.MultiplierValue = value; OnPropertyChanged("MultiplierValue"); OnPropertyChanged("MultiplierText"); } }
		}

		public string MultiplierText
		{
			// Always three decimals, so a multiplier of 1 reads "1.000".
			get { return _dto.MultiplierValue.ToString("0.000", CultureInfo.InvariantCulture); }
			set { double v; if (double.TryParse(value, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out v)) MultiplierValue = v; }
		}

		public bool IsEncodingApplied
		{
			get { return _dto.IsEncodingApplied; }
			set { if (_dto.IsEncodingApplied != value) { _dto.IsEncodingApplied = value; OnPropertyChanged("IsEncodingApplied"); } }
		}

		public BCImageStretch ImageStretch
		{
			get { return _dto.ImageStretch; }
			set { if (_dto.ImageStretch != value) { _dto.ImageStretch = value; OnPropertyChanged("ImageStretch"); OnPropertyChanged("ImageStretchValue"); } }
		}

		public string ImagePath
		{
			get { return _dto.ImagePath; }
			set { if (_dto.ImagePath != value) { _dto.ImagePath = value ?? ""; OnPropertyChanged("ImagePath"); } }
		}

		public bool ShowImagePathField
		{
			get { return _dto.Kind == BCControlKind.Image; }
		}

		private bool _isSelected;
		public bool IsSelected
		{
			get { return _isSelected; }
			// The outline thickness is refreshed only when the selection state actually changed.
			set { if (SetProperty(ref _isSelected, value)) OnPropertyChanged("SelectionOutlineThickness"); }
		}

		/// <summary>
		/// Zero when unselected. Otherwise SelectionThickness, for example 0.7 at magnification
		/// 2.0.
		/// </summary>
		public Thickness SelectionOutlineThickness { get { return new Thickness(_isSelected ? SelectionThickness : 0); } }

		// Text shown on the designer canvas, with a placeholder when no value is set.
		public string DisplayText
		{
			get
			{
				string value;
				switch (_dto.Kind)
				{
					case BCControlKind.Text:
						// Example: Caption "Price:" with an empty Value shows "Price: Text". With
						// no caption, only the value or the placeholder is shown.
						string literal = string.IsNullOrEmpty(_dto.Caption) ? "" : (_dto.Caption + " ");
						string v = string.IsNullOrEmpty(_dto.Value) ? "Text" : _dto.Value;
						return literal + v;
					case BCControlKind.DataField:
						string pre = string.IsNullOrEmpty(_dto.Caption) ? "" : (_dto.Caption + " ");
						value = BarCodeService.BCDF2Str(_dto.Tag);
						// Data fields prefix the caption the same way and fall back to "DATA" when
						// the tag maps to no text.
						return pre + (string.IsNullOrEmpty(value) ? "DATA" : value);
					case BCControlKind.Barcode:
						string bv = BarCodeService.BCValue2Str(_dto.Tag);
						// Barcode and QR previews ignore Caption and show only the tag's text, or
						// their placeholder.
						return !string.IsNullOrEmpty(bv) ? bv : "BARCODE";
					case BCControlKind.Qrcode:
						string qv = BarCodeService.BCValue2Str(_dto.Tag);
						return !string.IsNullOrEmpty(qv) ? qv : "QR";
					case BCControlKind.Image: return "Image";
					default: return "";
				}
			}
		}

		/// <summary>
		/// Falls back to Arial if constructing the family from the stored name throws.
		/// </summary>
		public FontFamily FontFamilyValue { get { try { return new FontFamily(_dto.FontName); } catch { return new FontFamily("Arial"); } } }
		public FontWeight FontWeightValue { get { return _dto.Bold ? FontWeights.Bold : FontWeights.Normal; } }
		public FontStyle FontStyleValue { get { return _dto.Italic ? FontStyles.Italic : FontStyles.Normal; } }

		public TextDecorationCollection TextDecorationsValue
		{
			get
			{
				// A new collection is built on each read, so underline and strikethrough can both
				// apply at once.
				var tds = new TextDecorationCollection();
				if (_dto.Underline) tds.Add(TextDecorations.Underline);
				if (_dto.StrikeThrough) tds.Add(TextDecorations.Strikethrough);
				return tds;
			}
		}

		public TextAlignment TextAlignmentValue
		{
			get
			{
				// Any alignment other than Center or Right maps to Left.
				switch (_dto.Alignment)
				{
					case BCTextAlignment.Center: return TextAlignment.Center;
					case BCTextAlignment.Right: return TextAlignment.Right;
					default: return TextAlignment.Left;
				}
			}
		}

		public Stretch ImageStretchValue
		{
			get
			{
				// NoDistortion maps to UniformToFill, which keeps the aspect ratio and may crop.
				// Original shows the image at its natural size, and anything else scales uniformly
				// to fit.
				switch (_dto.ImageStretch)
				{
					case BCImageStretch.Fill: return Stretch.Fill;
					case BCImageStretch.NoDistortion: return Stretch.UniformToFill;
					case BCImageStretch.Original: return Stretch.None;
					default: return Stretch.Uniform;
				}
			}
		}

		public bool IsText { get { return _dto.Kind == BCControlKind.Text; } }
		public bool IsDataField { get { return _dto.Kind == BCControlKind.DataField; } }
		public bool IsBarcode { get { return _dto.Kind == BCControlKind.Barcode; } }
		public bool IsQrCode { get { return _dto.Kind == BCControlKind.Qrcode; } }
		public bool IsImage { get { return _dto.Kind == BCControlKind.Image; } }

		/// <summary>
		/// These flags combine the kind checks above. ShowImagePath and ShowImagePathField give the
		/// same result.
		/// </summary>
		public bool ShowLiteralValue { get { return IsText; } }
		public bool ShowValueList { get { return IsBarcode || IsQrCode || IsDataField; } }
		public bool ShowValueRow { get { return ShowLiteralValue || ShowValueList; } }
		public bool ShowTagField { get { return IsDataField || IsBarcode || IsQrCode; } }
		public bool ShowImagePath { get { return IsImage; } }
		public bool ShowCaptionField { get { return IsText || IsDataField; } }
		public bool ShowTextFormatting { get { return IsText || IsDataField; } }
		public bool ShowForeColor { get { return IsText || IsDataField || IsBarcode; } }
		public bool ShowBarcodeProps { get { return IsBarcode; } }
		public bool ShowDataFieldTransforms { get { return IsDataField; } }
		public bool ShowImageProps { get { return IsImage; } }
		public string KindLabel
		{
			get
			{
				switch (_dto.Kind)
				{
					case BCControlKind.Text: return "Plain Text";
					case BCControlKind.DataField: return "Data Field";
					case BCControlKind.Barcode: return "Bar-Code";
					case BCControlKind.Qrcode: return "QR Code";
					case BCControlKind.Image: return "Image";
					default: return "";
				}
			}
		}

		private void raiseKindVisibility()
		{
			// SelectedValue and DisplayText are raised here too, because both switch on Kind to
			// choose their source.
			OnPropertyChanged("IsText");
			OnPropertyChanged("IsDataField");
			OnPropertyChanged("IsBarcode");
			OnPropertyChanged("IsQrCode");
			OnPropertyChanged("IsImage");
			OnPropertyChanged("ShowLiteralValue");
			OnPropertyChanged("ShowValueList");
			OnPropertyChanged("ShowValueRow");
			OnPropertyChanged("ShowTagField");
			OnPropertyChanged("ShowImagePath");
			OnPropertyChanged("SelectedValue");
			OnPropertyChanged("ShowCaptionField");
			OnPropertyChanged("ShowTextFormatting");
			OnPropertyChanged("ShowForeColor");
			OnPropertyChanged("ShowBarcodeProps");
			OnPropertyChanged("ShowDataFieldTransforms");
			OnPropertyChanged("ShowImageProps");
			OnPropertyChanged("ShowImagePathField");
			OnPropertyChanged("IsNumericDataField");
			OnPropertyChanged("IsDecimalFieldEnabled");
			OnPropertyChanged("KindLabel");
			OnPropertyChanged("DisplayText");
		}

		private static void warnAndClamp(string fieldName, string entered, string clampedTo, string rule)
		{
			// A failing popup is logged and swallowed, so the caller still applies the clamped
			// value. The message reads, for example: Bar Width: '3' is out of range — clamped to
			// 5.
			try { Presentation.Services.PopupService.Instance.ShowWarning("Out of Range", fieldName + ": '" + entered + "' is out of range — clamped to " + clampedTo + ".\n\n" + rule); }
			catch (Exception ex) { CommonFnc.logErrorToFile("BCControlViewModel.warnAndClamp", "error : " + ex.Message, ex); }
		}
	}
}
