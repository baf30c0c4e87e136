/*
 * Carries the settings of one control on a barcode or label layout: position and size in inches,
 * text, font and colour, barcode symbology, image, rotation and value formatting. Every public
 * member is an auto-property with no checks, so any value, including negative sizes or null
 * strings, is stored as given. A new instance holds C# defaults: strings and EncodingMap are null,
 * numbers 0, bools false and each enum its zero value.
 */
using System.Collections.Generic;
using Domain.Constants;
using Domain.Enums;

namespace Domain.DTOs
{
    public class BCControlDTO
    {
        BCControlKind m_Type;
        int m_PageNo;
        double m_X, m_Y;
        double m_Width, m_Height;
        string m_BarcodeField;
        int m_BarcodeDataField;
        string m_BarcodePrintFrom;
        bool m_BarcodeShowSeparateLinePrinting;
        BCTextPlacement m_BarcodeTextPlacement;
        BCTextAlignment m_BarcodeTextAlign;
        bool m_BarcodeShowAccCodeUrSP;
        string m_BarcodeAccCode;
        double m_BarcodeSpaceToItemName;
        bool m_BarcodeWriteAccUrSP;
        bool m_BarcodeCurHeader;
        bool m_BarcodeWriteSep;
        bool m_BarcodeDataFieldSupplier;
        int m_BarcodeCurColumnCount;
        int m_BarcodeColumnCount;
        BCSymbology m_BarcodeSymbology;
        int m_BarcodeFontSize;
        string m_BarcodeFontName;
        string m_BarcodeTemplateName;
        bool m_BarcodeEnableESI;
        bool m_BarcodeESIParseDateField;
        int m_BarcodePageID;
        string m_BarcodeCaption;
        bool m_BarcodeResetBatchNoAftAnyRef;
        double m_BarcodeInterItemGap;
        bool m_BarcodeSameTypeSameLine;
        List<string> m_BarcodeSameType;
        BCImageStretch m_ImageStretch;
        string m_ImagePathField;

        // Members the screens read and write by these names.
        public BCTextAlignment Alignment { get; set; }
        public bool ApplyRotation { get; set; }
        /// <summary>
        /// Unlike the double inch sizes, this is an int, so it holds no fractional part.
        /// </summary>
        public int BarWidthMilliInches { get; set; }
        public string BarcodeCaption { get; set; }
        public bool Bold { get; set; }
        public string Caption { get; set; }
        public bool DrawOuterBox { get; set; }
        public System.Collections.Generic.List<string> EncodingMap { get; set; }
        public string FontName { get; set; }
        public double FontSize { get; set; }
        public string ForeColor { get; set; }
        /// <summary>
        /// Nothing in this class converts these inch values; with BC_SCALE_UNIT_MM a WidthInches of
        /// 2 is 2 × 25.4 = 50.8 mm.
        /// </summary>
        public double HeightInches { get; set; }
        public string ImagePath { get; set; }
        public BCImageStretch ImageStretch { get; set; }
        public bool IsEncodingApplied { get; set; }
        public bool IsMultiplierApplied { get; set; }
        public bool Italic { get; set; }
        public BCControlKind Kind { get; set; }
        public double LeftMarginInches { get; set; }
        /// <summary>
        /// MaxChars and MaxDecimals are only stored; nothing in this class trims or rounds Value to
        /// them.
        /// </summary>
        public int MaxChars { get; set; }
        public int MaxDecimals { get; set; }
        public double MultiplierValue { get; set; }
        public BCTextPlacement Placement { get; set; }
        public bool PrintInSecondLanguage { get; set; }
        public int RotationDegrees { get; set; }
        public bool ShowCaption { get; set; }
        public string SqlQueryName { get; set; }
        public bool StrikeThrough { get; set; }
        public BCSymbology Symbology { get; set; }
        public int Tag { get; set; }
        public double TopMarginInches { get; set; }
        public bool Underline { get; set; }
        public string Value { get; set; }
        public double WidthInches { get; set; }
        public int ZOrder { get; set; }
    }
}
