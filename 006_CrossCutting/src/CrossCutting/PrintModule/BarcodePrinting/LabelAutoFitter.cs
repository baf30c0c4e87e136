using ZXing;
using ZXing.Common;
using ZXing.Rendering;

namespace CrossCutting.PrintModule.BarcodePrinting
{
    /// <summary>
    /// Result of FitAll: target dimensions the renderer should fit-to-label with.
    /// </summary>
    public class FitResult
    {
        /// <summary>
        /// W-SIZE
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// H-SIZE
        /// </summary>
        public double Height { get; set; }

        /// <summary>
        /// P-SIZE font size
        /// </summary>
        public double FontSize { get; set; }

        /// <summary>
        /// BARCODE-W
        /// </summary>
        public double BarcodeWidth { get; set; }

        /// <summary>
        /// BARCODE-H
        /// </summary>
        public double BarcodeHeight { get; set; }

        /// <summary>
        /// This is the width of one barcode module, in the same units as BarcodeWidth.
        /// </summary>
        public double ModuleWidth { get; set; }

        /// <summary>
        /// True when some element would not fit even at minimum
        /// (font reached its floor, barcode could not meet min module)
        /// </summary>
        public bool MinimumReached { get; set; }
        /// <summary>
        /// This holds the reason text that goes with MinimumReached.
        /// </summary>
        public string Reason { get; set; }
    }

    public static class LabelAutoFitter
    {
        /// <summary>
        /// Minimum font size in points.
        /// </summary>
        public const double MinFontPt = 5d;
        /// <summary>
        /// Minimum barcode bar height in inches (6 mm).
        /// </summary>
        public const double MinBarHeightInches = 0.2362204724409449;
        /// <summary>
        /// Quiet zone count (clear modules before + after barcode).
        /// </summary>
        public const int QuietModules = 10;
        /// <summary>
        /// Minimum X-dimension in printer dots.
        /// </summary>
        public const int XFloorDots = 2;
        /// <summary>
        /// Quiet zone modules for 1D barcodes.
        /// </summary>
        public const int OneDQuietModules = 10;

        private const double FallbackCharWidthInches = 0.5;
        /// <summary>
        /// Sizes that go over the limit by no more than this amount are still treated as fitting,
        /// so rounding alone does not trigger a shrink.
        /// </summary>
        private const double FitTolerance = 0.01;
        private const double PointsPerInch = 72d;

        private struct SizeInches
        {
            public double Width;
            public double Height;
        }
    }
}
