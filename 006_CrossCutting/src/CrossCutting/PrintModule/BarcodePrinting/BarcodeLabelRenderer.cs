using System.Collections.Generic;
using System.Drawing.Imaging;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using ZXing;
using ZXing.Common;

namespace CrossCutting.PrintModule.BarcodePrinting
{
    public class BarcodeLabelRenderer
    {
        /// <summary>
        /// There are 72 points per inch; for example, a 2 inch barcode is 144 points wide on the
        /// PDF page.
        /// </summary>
        private const double DpiPointFactor = 72d;
        /// <summary>
        /// This is the same number of quiet-zone modules that LabelAutoFitter uses, so the rendered
        /// width matches the fitted width.
        /// </summary>
        private const int QuietModulesByAutoFit = 10;
        private readonly Dictionary<string, string> _fieldValues;
        /// <summary>
        /// Temporary file paths created during PDF rendering (for barcode PNGs).
        /// </summary>
        private readonly List<string> _tempFiles;
        /// <summary>
        /// XImage objects that must stay alive until the document is saved/printed.
        /// </summary>
        private readonly List<XImage> _images;
    }
}
