/*
 * Holds the page geometry, in points, for PDF invoice output through PdfSharp: a fixed A4 size and
 * margins. It also keeps per-instance state for page size, current vertical position, borders,
 * column positions and template references.
 */
using System.Collections.Generic;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using Domain;
using Domain.Enums;
using CrossCutting.Configuration;
using CrossCutting.PrintModule.Models.Document;
using CrossCutting.PrintModule.BarcodePrinting;

namespace CrossCutting.PrintModule.PDF_Printing
{
    public class InvoiceGenerator
    {
        private const double QA4PageAreaTop = 25d;
        private const double QA4PageAreaBottom = 25d;
        private const double QA4PageAreaLeft = 25d;
        /// <summary>
        /// A4 in points at 72 per inch is 595 by 842, rounded from 210 by 297 mm.
        /// </summary>
        private const double A4WidthPt = 595d;
        private const double A4HeightPt = 842d;
        private const double TabColumnWidthPt = 2.0;
        private const double CellPaddingPt = 2d;
        private const double MinColumnBlockWidthPt = 136d;

        private double _pageWidth;
        private double _pageHeight;
        private double _currentY;
        private double _contentWidth;
        private bool _showBorders;
        private bool _isLandscape;
        private bool _printHeaderOnEveryPage;
        private bool _printFooterOnEveryPage;
        private bool _isPreview;
        private XColor _borderColor;
        private double _firstPageOffset;
        private double _nextPageOffset;
        private List<double> _columnPositions;
        /// <summary>
        /// Keyed by an int, with each set holding distinct double positions, so an edge added twice
        /// is stored once.
        /// </summary>
        private Dictionary<int, HashSet<double>> _pageVerticalEdges;
        private int _lastColumn;

        private Dictionary<string, Dictionary<string, string>> _templateReferences;
    }

    /// <summary>
    /// Explicit values 0 to 6 keep each size's number fixed even if the members are reordered.
    /// </summary>
    public enum PaperSizes
    {
        A4 = 0, A5 = 1, Letter = 2, Legal = 3, Inch3 = 4, Inch4 = 5, Custom = 6
    }
}
