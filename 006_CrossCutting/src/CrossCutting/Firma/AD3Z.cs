/*
 * Declares delegate types for ZXing barcode encoding, regular expression matching, XmlDocument
 * building, and reading or writing the Domain barcode DTOs and their enum-valued properties. A
 * leading object parameter is the receiver, such as the writer, regex, document or control.
 */
namespace CrossCutting.Firma
{
    /// <summary>
    /// The result is a ZXing BitMatrix sized to the given width and height. The hints dictionary
    /// carries EncodeHintType options, such as a margin or an error correction level.
    /// </summary>
    internal delegate ZXing.Common.BitMatrix BarcodeEncoder(object writer, string contents, ZXing.BarcodeFormat format, int width, int height, System.Collections.Generic.IDictionary<ZXing.EncodeHintType, object> hints);
    /// <summary>
    /// In a Regex GroupCollection, index 0 is the whole match and numbered capture groups start at
    /// 1.
    /// </summary>
    internal delegate System.Text.RegularExpressions.Group GroupByIndexGetter(object groups, int index);
    internal delegate System.Text.RegularExpressions.Regex RegexFactory(string pattern, System.Text.RegularExpressions.RegexOptions options);
    internal delegate System.Text.RegularExpressions.Match RegexMatcher(object regex, string input);

    internal delegate System.Xml.XmlDocument XmlDocumentFactory();
    /// <summary>
    /// With XmlDocument.CreateXmlDeclaration, the standalone argument must be "yes", "no" or null,
    /// and the version must be "1.0".
    /// </summary>
    internal delegate System.Xml.XmlDeclaration XmlDeclarationFactory(object document, string version, string encoding, string standalone);
    /// <summary>
    /// XmlNode.AppendChild returns the appended node. It throws if the child was created by a
    /// different XmlDocument.
    /// </summary>
    internal delegate System.Xml.XmlNode NodeAppender(object parent, System.Xml.XmlNode child);
    internal delegate System.Xml.XmlElement ElementFactory(object document, string name);

    /// <summary>
    /// These delegates read and write BCPaperConfigDTO, BCResponseDTO and BCControlDTO data,
    /// including alignment, placement, kind, stretch and symbology enum values, on objects passed
    /// as object.
    /// </summary>
    internal delegate Domain.DTOs.BCPaperConfigDTO PaperConfigGetter(object instance);
    internal delegate Domain.DTOs.BCResponseDTO ResponseFactory();
    internal delegate System.Collections.Generic.List<Domain.DTOs.BCControlDTO> ControlListGetter(object instance);
    internal delegate Domain.Enums.BCTextAlignment TextAlignmentGetter(object control);
    internal delegate void TextAlignmentSetter(object control, Domain.Enums.BCTextAlignment alignment);
    internal delegate Domain.Enums.BCTextPlacement TextPlacementGetter(object control);
    internal delegate void TextPlacementSetter(object control, Domain.Enums.BCTextPlacement placement);
    internal delegate Domain.Enums.BCControlKind ControlKindGetter(object control);
    internal delegate Domain.Enums.BCImageStretch ImageStretchGetter(object control);
    internal delegate void SymbologySetter(object control, Domain.Enums.BCSymbology symbology);
    internal delegate System.Collections.Generic.List<string> StringListGetter(object instance);
}
