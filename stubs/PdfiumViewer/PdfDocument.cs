// Stand-in for PdfiumViewer's PdfDocument (the library is not served on NuGet), with the members the program
// calls: Load, PageCount, PageSizes (points), Render. Pages and their sizes are read with PDFsharp; this
// stand-in is no PDF renderer: Render gives a white bitmap of the asked size and resolution.
using System;
using System.Collections.Generic;
using System.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace PdfiumViewer
{
    public sealed class PdfDocument : IDisposable
    {
        private readonly List<SizeF> pageSizes = new List<SizeF>();

        private PdfDocument(string path)
        {
            using (PdfSharp.Pdf.PdfDocument doc = PdfReader.Open(path, PdfDocumentOpenMode.Import))
            {
                foreach (PdfPage page in doc.Pages)
                    pageSizes.Add(new SizeF((float)page.Width.Point, (float)page.Height.Point));
            }
        }

        public static PdfDocument Load(string path) => new PdfDocument(path);

        public int PageCount => pageSizes.Count;

        /// <summary>Each page's size in points (1/72 inch).</summary>
        public IList<SizeF> PageSizes => pageSizes.AsReadOnly();

        /// <summary>A white width x height bitmap at the given resolution (this stand-in draws no PDF content).</summary>
        public Image Render(int page, int width, int height, float dpiX, float dpiY, bool forPrinting)
        {
            if (page < 0 || page >= pageSizes.Count) throw new ArgumentOutOfRangeException(nameof(page));
            var bitmap = new Bitmap(Math.Max(1, width), Math.Max(1, height));
            bitmap.SetResolution(dpiX, dpiY);
            using (Graphics g = Graphics.FromImage(bitmap))
                g.Clear(Color.White);
            return bitmap;
        }

        public void Dispose()
        {
        }
    }
}
