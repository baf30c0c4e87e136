using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Controller.Constants;
using Controller.Printing.DTOs;
using Domain.Constants;
using Domain.DTOs;
using Domain.Enums;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using ZXing;
using ZXing.Common;

namespace Controller.Printing.Barcode_Printing.Services
{
    // Barcode labels as a PDF (the report options' barcode printing): the saved label format (paper: label size,
    // labels across / down, gaps, margins; label: its text, data-field, barcode, QR code and image controls, placed
    // in inches) is filled once per label for each item (the master list, or the voucher rows) with PDFsharp.
    public partial class BarCodeService
    {
        private const double PointsPerInch = 72d;

        /// <summary>
        /// Writes the labels of the request to request.FilePath (a temporary file when none is given) and gives its
        /// path: each row (the voucher rows of BCDataDtoList when fromVoucher, else the items of ItemList) makes
        /// barcodeQty labels (at least one; the print options have already multiplied it by the copies), after
        /// LabelsToSkip empty places on the first sheet. An encoded control with no map of its own encodes with the
        /// saved number-encoding codes. Null when the format is missing or there is nothing to print.
        /// </summary>
        public string generateLabelPdf(BCPrintRequestDTO request, bool fromVoucher)
        {
            BCPrintFormatDTO format = loadFormat(request?.FormatName);
            if (format == null || format.PaperConfig == null) return null;

            var rows = fromVoucher
                ? (request.BCDataDtoList ?? new List<BCDataDTO>()).OfType<BCDataDTO>().Select(r => (value: (Func<int, string>)(f => dataFieldValue(r, f)), qty: r.barcodeQty, code: r.BarCode))
                : (request.ItemList ?? new List<BCItemDetDTO>()).OfType<BCItemDetDTO>().Select(r => (value: (Func<int, string>)(f => dataFieldValue(r, f)), qty: r.barcodeQty, code: r.BarCode));
            var once = new List<(Func<int, string> value, string code)>();
            foreach (var row in rows)
                for (int i = 0; i < Math.Max(1, row.qty); i++) once.Add((row.value, row.code));
            if (once.Count == 0) return null;

            string path = string.IsNullOrWhiteSpace(request.FilePath)
                ? Path.Combine(Path.GetTempPath(), "labels" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".pdf")
                : request.FilePath;
            List<string> codes = null;
            foreach (BCControlDTO c in format.LabelConfig?.Controls ?? new List<BCControlDTO>())
                if (c.IsEncodingApplied && !isCompleteMap(c.EncodingMap)) c.EncodingMap = codes ?? (codes = loadEncodingCodes());
            writeLabels(format, once, Math.Max(0, request.LabelsToSkip), path);
            return path;
        }

        private static string num(double v) => v == 0 ? "" : v.ToString("0.00", CultureInfo.InvariantCulture);

        /// <summary>The value of a label data field (BCConstants.BC_DF_*) for an item of the master list.</summary>
        private static string dataFieldValue(BCItemDetDTO item, int field)
        {
            switch (field)
            {
                case BCConstants.BC_DF_COMP_HEADER: return companyHeader();
                case BCConstants.BC_DF_ITEM_NAME: return item.Item_Name ?? "";
                case BCConstants.BC_DF_ITEM_ALIAS: return item.Alias ?? "";
                case BCConstants.BC_DF_ITEM_PRINT_NAME: return string.IsNullOrEmpty(item.Print_Name) ? item.Item_Name ?? "" : item.Print_Name;
                case BCConstants.BC_DF_UNIT: case BCConstants.BC_DF_MAIN_UNIT: return item.UOM_Name ?? "";
                case BCConstants.BC_DF_MRP: return num(item.MRP_r);
                case BCConstants.BC_DF_RATE_OF_TAX: return num(item.TaxRate);
                case BCConstants.BC_DF_PARTY_NAME: return item.PartyName ?? "";
                case BCConstants.BC_DF_IGRP_NAME: return item.Category_Name ?? "";
                default: return "";
            }
        }

        /// <summary>The value of a label data field (BCConstants.BC_DF_*) for a voucher row.</summary>
        private static string dataFieldValue(BCDataDTO row, int field)
        {
            switch (field)
            {
                case BCConstants.BC_DF_COMP_HEADER: return companyHeader();
                case BCConstants.BC_DF_ITEM_NAME: case BCConstants.BC_DF_ITEM_PRINT_NAME: return row.ItemName ?? "";
                case BCConstants.BC_DF_UNIT: case BCConstants.BC_DF_MAIN_UNIT: return row.Unit ?? "";
                case BCConstants.BC_DF_MRP: return num(row.MRP);
                case BCConstants.BC_DF_BATCH_NO: return row.BatchName ?? "";
                case BCConstants.BC_DF_SR_NO: return row.SrlNo == 0 ? "" : row.SrlNo.ToString();
                case BCConstants.BC_DF_RATE_OF_TAX: return num(row.P_TaxRate);
                case BCConstants.BC_DF_PARTY_NAME: return row.PartyName ?? "";
                case BCConstants.BC_DF_IGRP_NAME: return row.CategoryName ?? "";
                default: return "";
            }
        }

        private static string companyHeader()
            => string.IsNullOrEmpty(CompSettings.CompanyPrintName) ? CompSettings.CompanyName ?? "" : CompSettings.CompanyPrintName;

        /// <summary>Lays the labels out on the format's pages (a continuous roll: one label per page) and saves the PDF.</summary>
        public static void writeLabels(BCPrintFormatDTO format, List<(Func<int, string> value, string code)> labels, int skip, string path)
        {
            Controller.Printing.Services.PrintingService.ensureFonts();
            BCPaperConfigDTO paper = format.PaperConfig;
            // The sheet screen keeps every size in inches, whichever unit (paper.Unit) it shows them in.
            double labelW = (paper.LabelWidth > 0 ? paper.LabelWidth : format.LabelConfig?.LabelWidthInches ?? 0) * PointsPerInch;
            double labelH = (paper.LabelHeight > 0 ? paper.LabelHeight : format.LabelConfig?.LabelHeightInches ?? 0) * PointsPerInch;
            if (labelW <= 0 || labelH <= 0) throw new InvalidOperationException("The label format '" + format.FormatName + "' has no label size.");
            bool roll = paper.PaperType == BCPaperType.ContinuousRoll;
            int across = roll ? 1 : Math.Max(1, paper.LabelsAcross);
            int down = roll ? 1 : Math.Max(1, paper.LabelsDown);
            double gapX = paper.HorizontalGap * PointsPerInch, gapY = paper.VerticalGap * PointsPerInch;
            double left = roll ? 0 : paper.LeftMarginInches * PointsPerInch, top = roll ? 0 : paper.TopMarginInches * PointsPerInch;
            double pageW = !roll && paper.PageWidth > 0 ? paper.PageWidth * PointsPerInch : left + across * labelW + (across - 1) * gapX;
            double pageH = !roll && paper.PageHeight > 0 ? paper.PageHeight * PointsPerInch : top + down * labelH + (down - 1) * gapY;
            int perPage = across * down;
            List<BCControlDTO> controls = format.LabelConfig?.Controls ?? new List<BCControlDTO>();

            using (var doc = new PdfDocument())
            {
                XGraphics g = null;
                int place = roll ? 0 : skip % perPage;
                foreach (var label in labels)
                {
                    if (g == null || place == perPage)
                    {
                        g?.Dispose();
                        PdfPage page = doc.AddPage();
                        page.Width = XUnit.FromPoint(pageW);
                        page.Height = XUnit.FromPoint(pageH);
                        g = XGraphics.FromPdfPage(page);
                        if (place == perPage) place = 0;
                    }
                    double x = left + (place % across) * (labelW + gapX);
                    double y = top + (place / across) * (labelH + gapY);
                    foreach (BCControlDTO c in controls.OrderBy(c => c.ZOrder))
                        drawControl(g, c, label.value, label.code, x, y);
                    place++;
                }
                g?.Dispose();
                doc.Save(path);
            }
        }

        /// <summary>
        /// Draws one control of the saved design in its box: turned by its placement (rotated right 90) and its
        /// rotation, in its colour, with its outer box; a barcode in its symbology, an image by its stretch, text
        /// cut to its max chars, underlined or struck through, and its digits encoded by its map when encoded.
        /// </summary>
        private static void drawControl(XGraphics g, BCControlDTO c, Func<int, string> value, string code, double labelX, double labelY)
        {
            var box = new XRect(labelX + c.LeftMarginInches * PointsPerInch, labelY + c.TopMarginInches * PointsPerInch,
                Math.Max(1, c.WidthInches * PointsPerInch), Math.Max(1, c.HeightInches * PointsPerInch));
            XColor colour = foreColour(c.ForeColor);
            var brush = new XSolidBrush(colour);
            if (c.DrawOuterBox) g.DrawRectangle(new XPen(colour, 1), box);
            XGraphicsState state = g.Save();
            double turn = ((c.Placement == BCTextPlacement.RotatedRight90 ? 90 : 0) + (c.ApplyRotation ? c.RotationDegrees : 0)) % 360;
            if (turn != 0)
            {
                g.RotateAtTransform(turn, box.Center);
                if (turn % 180 != 0) box = new XRect(box.Center.X - box.Height / 2, box.Center.Y - box.Width / 2, box.Height, box.Width);
            }
            drawContent(g, c, value, code, box, brush);
            g.Restore(state);
        }

        private static void drawContent(XGraphics g, BCControlDTO c, Func<int, string> value, string code, XRect box, XBrush brush)
        {
            switch (c.Kind)
            {
                case BCControlKind.Barcode:
                case BCControlKind.QrCode:
                    if (string.IsNullOrWhiteSpace(code)) return;
                    BarcodeFormat symbology = c.Kind == BCControlKind.QrCode ? BarcodeFormat.QR_CODE
                        : (BarcodeFormat)System.Enum.Parse(typeof(BarcodeFormat), c.Symbology.ToString().Replace("Code", "CODE_"), true);
                    BitMatrix m = new MultiFormatWriter().encode(code, symbology, 0, 0, new Dictionary<EncodeHintType, object> { [EncodeHintType.MARGIN] = 0 });
                    bool oneD = c.Kind == BCControlKind.Barcode;
                    double mw = box.Width / m.Width, mh = oneD ? box.Height : box.Height / m.Height;
                    for (int row = 0; row < (oneD ? 1 : m.Height); row++)
                        for (int col = 0; col < m.Width; col++)
                            if (m[col, row]) g.DrawRectangle(brush, box.X + col * mw, box.Y + row * mh, mw, mh);
                    return;
                case BCControlKind.Image:
                    string file = c.ImagePath;
                    if (string.IsNullOrWhiteSpace(file) || !File.Exists(file)) return;
                    using (XImage img = XImage.FromFile(file))
                    {
                        double sx = box.Width / img.PointWidth, sy = box.Height / img.PointHeight;
                        double scale = c.ImageStretch == BCImageStretch.Uniform ? Math.Min(sx, sy)
                            : c.ImageStretch == BCImageStretch.UniformToFill ? Math.Max(sx, sy) : 1;
                        double w = c.ImageStretch == BCImageStretch.Fill ? box.Width : img.PointWidth * scale;
                        double h = c.ImageStretch == BCImageStretch.Fill ? box.Height : img.PointHeight * scale;
                        g.IntersectClip(box);
                        g.DrawImage(img, box.X + (box.Width - w) / 2, box.Y + (box.Height - h) / 2, w, h);
                    }
                    return;
                default:
                    string text = c.Kind == BCControlKind.DataField ? value(c.Tag) : c.Value ?? c.Caption ?? "";
                    if (c.MaxChars > 0 && text.Length > c.MaxChars) text = text.Substring(0, c.MaxChars);
                    if (c.Kind == BCControlKind.DataField && c.IsEncodingApplied) text = encodeDigits(text, c.EncodingMap);
                    if (c.Kind == BCControlKind.DataField && c.ShowCaption && !string.IsNullOrEmpty(c.Caption)) text = c.Caption + " " + text;
                    if (string.IsNullOrEmpty(text)) return;
                    var style = (c.Bold ? XFontStyleEx.Bold : XFontStyleEx.Regular) | (c.Italic ? XFontStyleEx.Italic : XFontStyleEx.Regular)
                        | (c.Underline ? XFontStyleEx.Underline : XFontStyleEx.Regular) | (c.StrikeThrough ? XFontStyleEx.Strikeout : XFontStyleEx.Regular);
                    var font = new XFont(string.IsNullOrEmpty(c.FontName) ? "Arial" : c.FontName, c.FontSize > 0 ? c.FontSize : 8, style);
                    XStringFormat align = c.Alignment == BCTextAlignment.Center ? XStringFormats.TopCenter
                        : c.Alignment == BCTextAlignment.Right ? XStringFormats.TopRight : XStringFormats.TopLeft;
                    g.DrawString(text, font, brush, box, align);
                    return;
            }
        }

        /// <summary>The designer's colour ("#RRGGBB" or "#AARRGGBB"); black when none or unreadable.</summary>
        private static XColor foreColour(string hex)
        {
            string digits = (hex ?? "").Trim().TrimStart('#');
            if (!uint.TryParse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint argb) || (digits.Length != 6 && digits.Length != 8))
                return XColors.Black;
            return XColor.FromArgb((int)(digits.Length == 6 ? 0xFF000000 | argb : argb));
        }

        /// <summary>True when the map holds a code for each digit 0-9 and for the decimal point (slot 10).</summary>
        private static bool isCompleteMap(List<string> map) => map != null && map.Count >= 11 && map.Take(11).All(e => !string.IsNullOrEmpty(e));

        /// <summary>Each digit (and the decimal point) replaced by its code in the map; other characters, and any without a code, stay.</summary>
        private static string encodeDigits(string text, List<string> map)
        {
            var sb = new System.Text.StringBuilder();
            foreach (char ch in text)
            {
                int slot = ch >= '0' && ch <= '9' ? ch - '0' : ch == '.' ? 10 : -1;
                sb.Append(slot >= 0 && map != null && slot < map.Count && !string.IsNullOrEmpty(map[slot]) ? map[slot] : ch.ToString());
            }
            return sb.ToString();
        }
    }
}
