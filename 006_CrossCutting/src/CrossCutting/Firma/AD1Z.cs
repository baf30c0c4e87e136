/*
 * Declares delegate types whose signatures match PdfSharp calls for drawing, fonts, images, pages,
 * security settings and opening or creating documents. When a delegate's first parameter is typed
 * object, the caller passes the receiver of the call, such as a graphics, format or document
 * object, as that first argument. Numbered pairs such as SolidBrushGetter1 and SolidBrushGetter2
 * have identical signatures but are distinct types, and C# does not convert one to the other
 * implicitly.
 */
namespace CrossCutting.Firma
{
    /// <summary>
    /// The format object comes first and the alignment second, so the receiver is supplied on each
    /// call instead of being fixed in the delegate.
    /// </summary>
    internal delegate void StringAlignmentSetter(object format, PdfSharp.Drawing.XStringAlignment alignment);
    internal delegate void PenShapeDrawer1(object graphics, PdfSharp.Drawing.XPen pen, double x, double y, double width, double height);
    internal delegate void PenShapeDrawer2(object graphics, PdfSharp.Drawing.XPen pen, double x, double y, double width, double height);
    internal delegate PdfSharp.Drawing.XGraphicsState GraphicsStateSaver(object graphics);
    internal delegate PdfSharp.Drawing.XSolidBrush SolidBrushGetter1();
    internal delegate PdfSharp.Drawing.XSolidBrush SolidBrushGetter2();
    internal delegate PdfSharp.Drawing.XColor ColorFromRgb(int red, int green, int blue);
    internal delegate PdfSharp.Drawing.XPen PenGetter();
    internal delegate PdfSharp.Drawing.XColor XColorGetter1();
    internal delegate PdfSharp.Drawing.XColor XColorGetter2();
    internal delegate PdfSharp.Drawing.XColor XColorGetter3();
    internal delegate void XImageDrawer(object graphics, PdfSharp.Drawing.XImage image, double x, double y, double width, double height);
    internal delegate PdfSharp.Drawing.XImage XImageLoader(string path);
    /// <summary>
    /// FontWithOptionsFactory takes the same family, size and style as FontFactory, plus
    /// XPdfFontOptions, which control how the font is encoded or embedded in the PDF.
    /// </summary>
    internal delegate PdfSharp.Drawing.XFont FontFactory(string family, double size, PdfSharp.Drawing.XFontStyleEx style);
    internal delegate PdfSharp.Drawing.XFont FontWithOptionsFactory(string family, double size, PdfSharp.Drawing.XFontStyleEx style, PdfSharp.Drawing.XPdfFontOptions options);
    internal delegate PdfSharp.Pdf.Security.PdfSecuritySettings SecuritySettingsGetter(object document);
    internal delegate PdfSharp.Pdf.PdfDocument PdfDocumentFactory();
    internal delegate void RotateAtAction(object graphics, double angle, PdfSharp.Drawing.XPoint point);
    /// <summary>
    /// The path and the PdfReaderOptions are passed together in one call.
    /// </summary>
    internal delegate PdfSharp.Pdf.PdfDocument PdfDocumentOpener(string path, PdfSharp.Pdf.IO.PdfReaderOptions options);
    internal delegate PdfSharp.Drawing.XStringFormat StringFormatGetter1();
    internal delegate PdfSharp.Drawing.XStringFormat StringFormatGetter2();
    internal delegate void XSmoothingModeSetter(object graphics, PdfSharp.Drawing.XSmoothingMode mode);
    internal delegate PdfSharp.Pdf.PdfPage PageAdder(object document);
    internal delegate void StringDrawer(object graphics, string text, PdfSharp.Drawing.XFont font, PdfSharp.Drawing.XBrush brush, PdfSharp.Drawing.XRect layout, PdfSharp.Drawing.XStringFormat format);
    internal delegate PdfSharp.Pdf.PdfPages PagesGetter(object document);
    /// <summary>
    /// A face name plus bold and italic flags map to a FontResolverInfo, the lookup shape PdfSharp
    /// font resolvers use.
    /// </summary>
    internal delegate PdfSharp.Fonts.FontResolverInfo FontResolverInfoFactory(string faceName, bool bold, bool italic);
}
