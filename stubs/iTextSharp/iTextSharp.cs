// Stand-in for iTextSharp (the library is not served on NuGet). It holds only the types and members
// that CrossCutting uses; opening a PDF is handed to PDFsharp. Written from the callers in
// 006_CrossCutting (FileValidator, NetCmsExternalContainer, the Firma delegate files).
using System;
using System.Collections.Generic;
using System.IO;

namespace iTextSharp.text
{
    /// <summary>A page rectangle given by its corners (left, bottom, right, top) in points.</summary>
    public class Rectangle
    {
        public Rectangle(float llx, float lly, float urx, float ury)
        {
            Left = llx; Bottom = lly; Right = urx; Top = ury;
        }
        public float Left { get; }
        public float Bottom { get; }
        public float Right { get; }
        public float Top { get; }
        public float Width => Right - Left;
        public float Height => Top - Bottom;
    }

    /// <summary>A font: a base font at a size.</summary>
    public class Font
    {
        public Font(pdf.BaseFont bf, float size)
        {
            BaseFont = bf; Size = size;
        }
        public pdf.BaseFont BaseFont { get; }
        public float Size { get; }
    }
}

namespace iTextSharp.text.exceptions
{
    /// <summary>Thrown when a PDF needs a password that was not given.</summary>
    public class BadPasswordException : IOException
    {
        public BadPasswordException(string message) : base(message) { }
    }
}

namespace iTextSharp.text.pdf
{
    /// <summary>A font program by name.</summary>
    public class BaseFont
    {
        public const string HELVETICA = "Helvetica";
        protected BaseFont(string name) { PostscriptFontName = name; }
        public string PostscriptFontName { get; }
        public static BaseFont CreateFont() => new BaseFont(HELVETICA);
    }

    public abstract class PdfObject { }

    /// <summary>A PDF name object such as /Filter.</summary>
    public class PdfName : PdfObject
    {
        public static readonly PdfName FILTER = new PdfName("Filter");
        public static readonly PdfName SUBFILTER = new PdfName("SubFilter");
        public static readonly PdfName ADOBE_PPKLITE = new PdfName("Adobe.PPKLite");
        public static readonly PdfName ADBE_PKCS7_DETACHED = new PdfName("adbe.pkcs7.detached");

        public PdfName(string name) { Name = name; }
        public string Name { get; }
        public override string ToString() => "/" + Name;
        public override bool Equals(object obj) => obj is PdfName other && other.Name == Name;
        public override int GetHashCode() => Name.GetHashCode();
    }

    /// <summary>A PDF dictionary: names mapped to objects.</summary>
    public class PdfDictionary : PdfObject
    {
        private readonly Dictionary<PdfName, PdfObject> _entries = new Dictionary<PdfName, PdfObject>();
        public void Put(PdfName key, PdfObject value) { _entries[key] = value; }
    }

    /// <summary>Opens a PDF file (through PDFsharp) to read its page count.</summary>
    public class PdfReader : IDisposable
    {
        private PdfSharp.Pdf.PdfDocument _document;

        public PdfReader(string filename)
        {
            bool passwordAsked = false;
            try
            {
                _document = PdfSharp.Pdf.IO.PdfReader.Open(filename, PdfSharp.Pdf.IO.PdfDocumentOpenMode.InformationOnly,
                    new PdfSharp.Pdf.IO.PdfPasswordProvider(args => { passwordAsked = true; args.Abort = true; }));
            }
            catch (Exception ex) when (passwordAsked)
            {
                throw new exceptions.BadPasswordException(ex.Message);
            }
        }

        public int NumberOfPages => _document.PageCount;

        public void Dispose()
        {
            _document?.Dispose();
            _document = null;
        }
    }
}

namespace iTextSharp.text.pdf.security
{
    /// <summary>Makes the signature bytes for a PDF signature field.</summary>
    public interface IExternalSignatureContainer
    {
        byte[] Sign(Stream data);
        void ModifySigningDictionary(PdfDictionary signDic);
    }
}

namespace iTextSharp.text.pdf.parser
{
    /// <summary>A 3x3 transformation matrix (a b 0 / c d 0 / e f 1).</summary>
    public class Matrix
    {
        public Matrix(float a, float b, float c, float d, float e, float f)
        {
            A = a; B = b; C = c; D = d; E = e; F = f;
        }
        public float A { get; } public float B { get; } public float C { get; }
        public float D { get; } public float E { get; } public float F { get; }
    }

    /// <summary>A line segment between two points in text space.</summary>
    public class LineSegment
    {
        public LineSegment(float x1, float y1, float x2, float y2)
        {
            X1 = x1; Y1 = y1; X2 = x2; Y2 = y2;
        }
        public float X1 { get; } public float Y1 { get; } public float X2 { get; } public float Y2 { get; }

        public LineSegment TransformBy(Matrix m) =>
            new LineSegment(X1 * m.A + Y1 * m.C + m.E, X1 * m.B + Y1 * m.D + m.F,
                            X2 * m.A + Y2 * m.C + m.E, X2 * m.B + Y2 * m.D + m.F);
    }
}
