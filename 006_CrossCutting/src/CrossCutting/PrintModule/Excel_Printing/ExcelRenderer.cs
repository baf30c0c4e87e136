/*
 * Renders invoice data, passed as a flat key/value dictionary of tag strings, into a one-sheet
 * .xlsx workbook with ClosedXML. RenderToFile first resolves the item column set. That fixes the
 * column count, the description, quantity and amount columns, and the left/right split column that
 * every later writer lays its cells against. Each Write method then receives the next free row,
 * fills its band and returns the row after it, so the bands stack in call order. Borders, the logo
 * picture and page setup are applied only after all rows exist, because they need the final row
 * range and column widths. Parsable amounts are stored as numbers with a matching display format;
 * all other values are stored as text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using Domain.Enums;
using CrossCutting.PrintModule.Models.Document;

namespace CrossCutting.PrintModule.Excel_Printing
{
    /// <summary>
    /// Excel (.xlsx via ClosedXML) renderer for invoice data held in a tag/value dictionary.
    /// Lays out the company header, invoice meta, party blocks, the item table (template
    /// item columns or a default tax-invoice column set), totals, tax summary, amount in
    /// words, terms, e-invoice QR code and signatory block, plus an optional logo.
    /// Values are written as text so codes keep their leading zeros; amounts become numbers.
    /// </summary>
    public class ExcelRenderer
    {
        // ---------------- data ----------------
        private Dictionary<string, string> _data;

        // ---------------- options ----------------
        public string LogoImagePath { get; set; }
        /// <summary>
        /// Logo width in points. Zero or less makes ComputeLogo fall back to 110 px, and any value
        /// is capped at 200 px after the points-to-pixels conversion.
        /// </summary>
        public double LogoWidthPt { get; set; } = 0;
        /// <summary>
        /// Logo height in points. Zero or less falls back to 55 px, and the result is capped at 90
        /// px.
        /// </summary>
        public double LogoHeightPt { get; set; } = 0;
        /// <summary>
        /// PlaceLogo only handles 2 and 3 specially, so 1 and any other value put the logo at the
        /// left edge.
        /// </summary>
        public int LogoPosition { get; set; } = 1; // 1 left, 2 right, 3 center
        /// <summary>
        /// When true and a logo file exists, the header band first reserves blank rows tall enough
        /// for the logo. When false, the logo is drawn over the first header rows.
        /// </summary>
        public bool LogoCreateSpace { get; set; } = true;
        /// <summary>
        /// Setting this has the same layout effect as InlineMetaLayout: party details and meta
        /// share one band instead of separate meta and billed/shipped bands.
        /// </summary>
        public bool IsPurchase { get; set; }
        /// <summary>
        /// When non-blank, this wins over COMPANY_PRINT_NAME / COMPANY_NAME from the data, both in
        /// the header and in the "for ..." signatory line.
        /// </summary>
        public string CompanyName { get; set; }
        /// <summary>
        /// If either address property is non-blank, both header address lines come from these
        /// properties and the data address keys are ignored.
        /// </summary>
        public string CompanyAddress1 { get; set; }
        public string CompanyAddress2 { get; set; }
        /// <summary>
        /// Written as its own centred row, between the PAN/Udyam row and the phone/e-mail row.
        /// </summary>
        public string ConfigHeader { get; set; }
        /// <summary>
        /// Used as the heading unless AutoPrintHeading is "Y" and GST_INVOICE_TYPE has a value.
        /// </summary>
        public string DocumentName { get; set; }
        /// <summary>
        /// Only a trimmed "Y", in any case, counts as on.
        /// </summary>
        public string AutoPrintHeading { get; set; }

        // ---------------- template-driven mode ----------------
        public PaperFormat CurrentPaperFormat { get; set; }
        /// <summary>
        /// Only the page orientation depends on this; the column layout is the same either way.
        /// </summary>
        public bool IsLandscape { get; set; }
        /// <summary>
        /// Blank means the caption "Terms &amp; Conditions".
        /// </summary>
        public string TncCaption { get; set; }
        /// <summary>
        /// Each non-blank entry becomes one row in the left half of the footer. A null list writes
        /// no terms.
        /// </summary>
        public List<string> Terms { get; set; }
        /// <summary>
        /// Print-order columns. A null or empty list selects DefaultColumns. Width is in characters
        /// and drives column widths, the split column and the meta label spans.
        /// </summary>
        public List<ExcelItemColumn> ItemColumns { get; set; }
        /// <summary>
        /// When set, it is appended in parentheses after the voucher date in the "Dated" meta
        /// value.
        /// </summary>
        public string DatedTime { get; set; }

        // Optional explicit label/value pairs for the left and right meta blocks.
        public List<KeyValuePair<string, string>> MetaLeft { get; set; }
        /// <summary>
        /// If either MetaLeft or MetaRight has entries, both replace the built-in meta rows, and a
        /// null side becomes an empty block.
        /// </summary>
        public List<KeyValuePair<string, string>> MetaRight { get; set; }
        /// <summary>
        /// True selects WriteInlinePartyMeta in place of the separate WriteMeta and WriteParties
        /// bands.
        /// </summary>
        public bool InlineMetaLayout { get; set; }
        /// <summary>
        /// Caption of the left party block. Blank gives "Party Details :" in the inline layout and
        /// "Billed to :" in the two-block layout.
        /// </summary>
        public string PartyCaption { get; set; }
        /// <summary>
        /// Caption of the right party block in the two-block layout only. Blank gives "Shipped to
        /// :".
        /// </summary>
        public string ShippedCaption { get; set; }
        /// <summary>
        /// Explicit right-hand rows for the inline layout. Null or empty falls back to Invoice No.
        /// and Dated.
        /// </summary>
        public List<KeyValuePair<string, string>> PartyRightMeta { get; set; }

        // ---------------- model ----------------
        public List<DocumentLine> HeaderLines { get; set; }

        // render state
        private ClosedXML.Excel.IXLWorksheet _ws;
        /// <summary>
        /// The same list as ItemColumns when one is supplied, otherwise a fresh default list.
        /// Writers index it as _cols[c - 1] for a 1-based sheet column c.
        /// </summary>
        private List<ExcelItemColumn> _cols; // columns in PRINT ORDER
        /// <summary>
        /// Set by ResolveColumns. Every full-width merge runs from column 1 to N, so ResolveColumns
        /// must run before any writer.
        /// </summary>
        private int N;          // total columns on the sheet
        private int _descCol;   // print-order column holding the description
        /// <summary>
        /// When this is 0, WriteTotals writes the quantity total together with its unit in a merged
        /// right-aligned range before the amount column.
        /// </summary>
        private int _qtyCol;    // print-order column holding the quantity (0 = none)
        /// <summary>
        /// Falls back to the last column when no non-static column tag contains AMOUNT.
        /// </summary>
        private int _amtCol;    // print-order column holding the amount
        // PRINT-ORDER column index (1..N) where the layout splits into left (bill-to) /
        // right (ship-to) halves: the column after the one where ~45 % of the total
        // character width is reached.
        private int _split;
        // logo
        private int _logoWpx, _logoHpx, _logoRows;
        /// <summary>
        /// Set by ComputeLogo. The header bands use the pixel height and row count to reserve
        /// space; PlaceLogo uses the pixel width and height to position and size the picture.
        /// </summary>
        private bool _hasLogo;

        /// <summary>
        /// Builds the workbook and saves it to outputPath. A null data argument is replaced by an
        /// empty case-insensitive dictionary. All render state lives in fields, so two renders on
        /// one instance must not overlap.
        /// </summary>
        public void RenderToFile(Dictionary<string, string> data, string outputPath)
        {
            // ---------- gather data ----------
            _data = data ?? new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Must run first: N, the key columns and _split are all read by SetColumnWidths and by
            // every writer below.
            ResolveColumns();

            using (var wb = new XLWorkbook())
            {
                // The workbook has a single sheet, named "Invoice".
                _ws = wb.Worksheets.Add("Invoice");
                _ws.ShowGridLines = false;
                // These sheet-wide defaults apply to any cell that a writer does not style itself.
                _ws.Style.Font.FontName = "Calibri";
                _ws.Style.Font.FontSize = 9;
                _ws.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;

                // Column widths must be set before PlaceLogo and the QR sizing run, because both
                // measure the actual sheet column widths through ColPx.
                SetColumnWidths();
                // Must precede WriteHeader, which reserves logo rows based on _hasLogo, _logoHpx
                // and _logoRows.
                ComputeLogo();

                // Worksheet rows are 1-based. Each writer returns the first unused row.
                int r = 1;
                r = WriteHeader(r);
                // The first row after the header band; ApplyBorders draws the header/meta
                // separator just above it.
                int metaStart = r;
                int metaEnd;
                int partiesEnd;
                // In the combined band there is no separate meta block. metaEnd is set equal to
                // metaStart so the meta/party separator is skipped, and partiesEnd marks the last
                // combined row.
                if (InlineMetaLayout || IsPurchase)
                {
                    r = WriteInlinePartyMeta(r);
                    metaEnd = metaStart;
                    partiesEnd = r - 1;
                }
                else
                {
                    // Here metaEnd is the first row of the party block, so ApplyBorders draws its
                    // separator beneath the last meta row.
                    r = WriteMeta(r);
                    metaEnd = r;
                    r = WriteParties(r);
                    partiesEnd = r - 1;
                }
                // The item header row is remembered so the item-table grid can start there.
                int itemHeaderRow = r;
                r = WriteItemHeader(r);
                r = WriteItems(r);
                r = WriteTotals(r);
                // The grand-total row is the last row written by WriteTotals. The item table grid
                // ends on it.
                int totalsRow = r - 1;
                // Single blank rows separate the totals, tax summary, amount in words and footer
                // bands.
                r++; // blank
                r = WriteTaxSummary(r);
                r++;
                r = WriteAmountInWords(r);
                r++;
                r = WriteTermsAndSignatory(r);
                // The last occupied row, including the Authorised Signatory row; the outer frame
                // extends down to it.
                int lastRow = r - 1;

                // metaEnd is passed in the partiesTop position. In the two-block layout that puts
                // a thin line under the last meta row; in the inline layout metaEnd equals
                // metaStart, so that line is skipped.
                ApplyBorders(false, metaStart, metaEnd, partiesEnd, itemHeaderRow, totalsRow, lastRow);
                // The logo is added after all rows are sized. It is anchored to row 1 with pixel
                // offsets computed from the final column widths.
                PlaceLogo();
                ConfigurePageSetup();
                // The workbook is saved inside the using block, before it is disposed.
                wb.SaveAs(outputPath);
            }
        }

        // =====================================================================
        // Layout setup
        // =====================================================================

        /// <summary>Pick the grid columns to render (the template's item columns when provided,
        /// otherwise the standard tax-invoice layout), locate the description, quantity and
        /// amount columns by tag, and derive <c>_split</c> from the column widths.</summary>
        private void ResolveColumns()
        {
            // Template columns take priority. With no template, the nine built-in tax-invoice
            // columns are used.
            _cols = ItemColumns != null && ItemColumns.Count > 0 ? ItemColumns : DefaultColumns();
            N = _cols.Count;

            // All three are reset so that a second render on the same instance does not keep the
            // previous template's positions. Zero means "not found yet".
            _descCol = 0; _qtyCol = 0; _amtCol = 0;
            int widest = 0;
            for (int i = 0; i < N; i++)
            {
                var c = _cols[i];
                // Tags are compared upper-cased, and a null tag is treated as empty, so no tag
                // test throws.
                string t = (c.Tag ?? "").ToUpperInvariant();
                // Only the first tag containing PRINT_NAME or ITEM_NAME, or equal to PARTICULARS,
                // is taken, because of the _descCol == 0 guard.
                if (_descCol == 0 && (t.Contains("PRINT_NAME") || t.Contains("ITEM_NAME") || t == "PARTICULARS"))
                {
                    _descCol = i + 1;
                }

                // The first QUANTITY, QTY or QUANTITY... tag wins; later quantity-like tags are
                // ignored.
                if (_qtyCol == 0 && (t == "QUANTITY" || t == "QTY" || t.StartsWith("QUANTITY")))
                {
                    _qtyCol = i + 1;
                }

                // This has no "not found yet" guard, so the last non-static AMOUNT column wins.
                // With DISCOUNT_AMOUNT in column 7 and AMOUNT in column 9, _amtCol ends at 9.
                if (!c.IsStatic && t.Contains("AMOUNT"))
                {
                    _amtCol = i + 1;
                }

                // Fallback for the description column. _descCol is taken the first time widest
                // rises, which is the first non-static left-aligned column with a positive width
                // seen before any description tag. A wider column met later does not replace it.
                if (!c.IsStatic && c.Align == 'L' && c.Width > widest)
                {
                    widest = c.Width;
                    if (_descCol == 0)
                    {
                        _descCol = i + 1;
                    }
                }
            }
            // Without an AMOUNT column, totals and sundry amounts land in the last column.
            if (_amtCol == 0)
            {
                _amtCol = N;
            }

            // The description defaults to column 2, or to column 1 when there is only one column.
            if (_descCol == 0)
            {
                _descCol = Math.Min(2, N);
            }

            // Split the layout between the bill-to (left) and ship-to (right) halves by width.
            int totalChars = _cols.Sum(c => Math.Max(c.Width, 1));
            // Widths below 1 count as 1, both in the total and in this running sum, so zero-width
            // columns still take a share.
            int runC = 0;
            // N is a safe starting value; the loop overwrites it as soon as the 45 % point is
            // reached.
            _split = N;
            for (int i = 0; i < N; i++)
            {
                runC += Math.Max(_cols[i].Width, 1);
                if (runC >= totalChars * 0.45)
                {
                    // Worked example with the default columns: widths 4, 30, 12, 10, 8, 11, 10,
                    // 11, 14 sum to 110, and 45 % of that is 49.5. The running sum is 4, 34, 46,
                    // 56, reaching the target at the fourth column (i = 3). So _split = 5, the
                    // left half is columns 1–4 and the right half is columns 5–9.
                    _split = Math.Min(i + 2, N);
                    break;
                }
            }
            // Keeps at least one column on the left. With a single column, _split is 1, and the
            // left-half merges 1.._split-1 collapse to column 1 through MergeText's clamping.
            if (_split < 2)
            {
                _split = Math.Min(2, N);
            }
        }

        /// <summary>The standard full GST tax-invoice column set (used when the template
        /// supplies none). Widths in characters, in print order.</summary>
        private static List<ExcelItemColumn> DefaultColumns() => new List<ExcelItemColumn>
        {
            new ExcelItemColumn { Tag = "SR_NO", Caption = "S.N.", Width = 4, Align = 'C' },
            new ExcelItemColumn { Tag = "PRINT_NAME", Caption = "Description of Goods", Width = 30, Align = 'L' },
            new ExcelItemColumn { Tag = "HSN_CODE", Caption = "HSN/SAC Code", Width = 12, Align = 'C' },
            new ExcelItemColumn { Tag = "QUANTITY", Caption = "Qty.", Width = 10, Align = 'R' },
            new ExcelItemColumn { Tag = "UNIT", Caption = "Unit", Width = 8, Align = 'L' },
            new ExcelItemColumn { Tag = "LIST_PRICE", Caption = "List Price", Width = 11, Align = 'R' },
            new ExcelItemColumn { Tag = "DISCOUNT_PERCENT", Caption = "Discount", Width = 10, Align = 'R' },
            new ExcelItemColumn { Tag = "PRICE", Caption = "Price", Width = 11, Align = 'R' },
            new ExcelItemColumn { Tag = "AMOUNT", Caption = "Amount (Rs.)", Width = 14, Align = 'R' }
        };

        /// <summary>The first column in startCol..endCol at which the running character width
        /// reaches targetChars (endCol if it never does).</summary>
        private int SpanEnd(int startCol, int endCol, int targetChars)
        {
            // Widths below 1 count as one character, the same as in ResolveColumns.
            int run = 0;
            for (int c = startCol; c <= endCol; c++)
            {
                run += Math.Max(_cols[c - 1].Width, 1);
                if (run >= targetChars)
                {
                    // Example with the default columns: SpanEnd(1, 4, 15) sums 4, then 34, and
                    // returns 2, so the left meta labels span columns 1–2. SpanEnd(5, 9, 15) sums
                    // 8, then 19, and returns 6.
                    return c;
                }
            }
            // If the range never reaches the target, the end column is returned. When endCol <
            // startCol, that is below startCol, and MetaRow and MergeText clamp it.
            return endCol;
        }

        // =====================================================================
        // Header band
        // =====================================================================

        /// <summary>Header band: logo space, GSTIN / copy type, heading, company name, address,
        /// PAN / Udyam, configured header line and phone / e-mail.</summary>
        private int WriteHeader(int r)
        {
            // Blank rows stand in for the logo area so the text starts below it. 55 px at the 0.75
            // pt-per-pixel ratio is 41.25 pt; split over max(2, ceil(55 / 18)) = 4 rows that is
            // about 10.3 pt, raised to the 12 pt minimum.
            if (_hasLogo && LogoCreateSpace)
            {
                double logoRowH = Math.Max(_logoHpx * 0.75 / _logoRows, 12);
                for (int i = 0; i < _logoRows; i++)
                {
                    _ws.Row(r + i).Height = logoRowH;
                }
                r += _logoRows;
            }

            // The company GSTIN goes in one unmerged cell at column 1; a long value may show
            // across the empty cells to its right.
            Put(r, 1, "GSTIN : " + GetAny("GSTIN", "COMPANY_GST_NO"), bold: true, align: XLAlignmentHorizontalValues.Left);
            // The copy-type text is right-aligned over columns max(_amtCol, N - 1)..N. With the
            // default columns that is max(9, 8) = 9, so only the last column.
            MergeText(r, Math.Max(_amtCol, N - 1), N, GetAny("INVOICE_COPY_TYPE"),
                bold: false, italic: true, align: XLAlignmentHorizontalValues.Right);
            r++;

            // Heading: GST_INVOICE_TYPE when the auto-print heading is on, otherwise the
            // document name, then GST_INVOICE_TYPE, then "TAX INVOICE".
            string headingTitle = null;
            // Heading choice, in order: GST_INVOICE_TYPE when the auto-print heading is "Y", then
            // DocumentName, then GST_INVOICE_TYPE, then the literal "TAX INVOICE". The heading is
            // therefore never blank.
            if (string.Equals((AutoPrintHeading ?? "").Trim(), "Y", StringComparison.OrdinalIgnoreCase))
            {
                headingTitle = GetAny("GST_INVOICE_TYPE");
            }

            if (string.IsNullOrWhiteSpace(headingTitle))
            {
                headingTitle = DocumentName;
            }

            if (string.IsNullOrWhiteSpace(headingTitle))
            {
                headingTitle = GetAny("GST_INVOICE_TYPE");
            }

            if (string.IsNullOrWhiteSpace(headingTitle))
            {
                headingTitle = "TAX INVOICE";
            }

            // The heading is merged across every column. Its font size and row height are set
            // after MergeText, which applies only bold and alignment.
            var hLabel = MergeText(r, 1, N, headingTitle.Trim(), bold: true, align: XLAlignmentHorizontalValues.Center);
            hLabel.Style.Font.FontSize = 15;
            hLabel.Style.Font.Underline = XLFontUnderlineValues.Single;
            _ws.Row(r).Height = 22;
            r++;

            // The company name row is omitted entirely when neither the property nor the data
            // supplies a name.
            var cfgName = CompanyDisplayName();
            if (!string.IsNullOrWhiteSpace(cfgName))
            {
                MergeText(r, 1, N, cfgName, bold: true, align: XLAlignmentHorizontalValues.Center).Style.Font.FontSize = 13;
                _ws.Row(r).Height = 18;
                r++;
            }

            // Both address lines are chosen together: if either property is non-blank, both come
            // from the properties (one may be blank); otherwise both come from the two-line
            // address keys in the data.
            string addr1 = !string.IsNullOrWhiteSpace(CompanyAddress1) || !string.IsNullOrWhiteSpace(CompanyAddress2)
                ? CompanyAddress1
                : GetAny("COMPANY_ADD(2_LINE)_LINE1");
            string addr2 = !string.IsNullOrWhiteSpace(CompanyAddress1) || !string.IsNullOrWhiteSpace(CompanyAddress2)
                ? CompanyAddress2
                : GetAny("COMPANY_ADD(2_LINE)_LINE2");
            if (!string.IsNullOrWhiteSpace(addr1))
            {
                MergeText(r, 1, N, addr1.Trim(), align: XLAlignmentHorizontalValues.Center);
                r++;
            }

            if (!string.IsNullOrWhiteSpace(addr2))
            {
                MergeText(r, 1, N, addr2.Trim(), align: XLAlignmentHorizontalValues.Center);
                r++;
            }

            string pan = GetAny("COMPANY_IT_PAN");
            string udyam = GetAny("COMPANY_UDYAM_NO");
            // JoinNonEmpty drops blank parts, so the separator appears only when both values
            // exist, e.g. "PAN : X  ;  Udyam No. : Y". With only one value, that part is shown
            // alone; with neither, the row is skipped.
            string panUdyam = JoinNonEmpty("  ;  ",
                string.IsNullOrWhiteSpace(pan) ? "" : "PAN : " + pan,
                string.IsNullOrWhiteSpace(udyam) ? "" : "Udyam No. : " + udyam);
            if (!string.IsNullOrWhiteSpace(panUdyam))
            {
                MergeText(r, 1, N, panUdyam, align: XLAlignmentHorizontalValues.Center);
                r++;
            }

            if (!string.IsNullOrWhiteSpace(ConfigHeader))
            {
                MergeText(r, 1, N, ConfigHeader.Trim(), align: XLAlignmentHorizontalValues.Center);
                r++;
            }

            string tel = GetAny("COMPANY_TEL_NO");
            string email = GetAny("COMPANY_EMAIL");
            // Built in the same way as the PAN/Udyam row, with four spaces between the parts.
            string phoneEmail = JoinNonEmpty("    ",
                string.IsNullOrWhiteSpace(tel) ? "" : "Tel. : " + tel,
                string.IsNullOrWhiteSpace(email) ? "" : "email : " + email);
            if (!string.IsNullOrWhiteSpace(phoneEmail))
            {
                MergeText(r, 1, N, phoneEmail, align: XLAlignmentHorizontalValues.Center);
                r++;
            }

            return r;
        }

        /// <summary>Invoice-no / date / transport etc. as label/value rows in the left and right halves.</summary>
        private int WriteMeta(int r)
        {
            // Explicit lists are copied into new lists. The default branch builds fixed rows whose
            // values may be blank; those rows still print, as a label followed by ":  ".
            List<KeyValuePair<string, string>> left, right;
            if ((MetaLeft != null && MetaLeft.Count > 0) || (MetaRight != null && MetaRight.Count > 0))
            {
                left = MetaLeft != null ? new List<KeyValuePair<string, string>>(MetaLeft) : new List<KeyValuePair<string, string>>();
                right = MetaRight != null ? new List<KeyValuePair<string, string>>(MetaRight) : new List<KeyValuePair<string, string>>();
            }
            else
            {
                left = new List<KeyValuePair<string, string>>
                {
                    Kv("Invoice No.", GetAny("VCH/BILL_NO")),
                    Kv("Dated", DatedValue()),
                    Kv("Place of Supply", GetAny("PLACE_OF_SUPPLY")),
                    Kv("Reverse Charge", GetAny("REVERSE_CHARGE_APPLICABLE")),
                };
                right = new List<KeyValuePair<string, string>>
                {
                    Kv("Transport", GetAny("TRANSPORT")),
                    Kv("Vehicle No.", GetAny("VEHICLE_NO")),
                    Kv("Station", GetAny("STATION")),
                    Kv("E-Way Bill No.", GetAny("EWAY_BILL_NO_GST", "E-WAY_BILL_NO")),
                };
                // GR/RR is added only when present, so in that case the left block has five rows
                // against the right block's four.
                string grr = GetAny("GR/RR_NO_AND_DATE", "GR/RR_NO");
                if (!string.IsNullOrWhiteSpace(grr))
                {
                    left.Add(Kv("GR/RR No.", grr));
                }
            }

            // Each half gets a label span of about 15 characters and a value span for the rest of
            // the half. With the default columns: left labels 1–2 and values 3–4; right labels 5–6
            // and values 7–9.
            int labelEndL = SpanEnd(1, _split - 1, 15);
            int labelStartR = _split;
            int labelEndR = SpanEnd(_split, N, 15);
            // The band is as tall as the longer block; the shorter block leaves its remaining rows
            // empty.
            int rows = Math.Max(left.Count, right.Count);
            for (int i = 0; i < rows; i++)
            {
                if (i < left.Count)
                {
                    MetaRow(r, 1, labelEndL, labelEndL + 1, _split - 1, left[i].Key, left[i].Value);
                }

                if (i < right.Count)
                {
                    MetaRow(r, labelStartR, labelEndR, labelEndR + 1, N, right[i].Key, right[i].Value);
                }

                r++;
            }
            return r;
        }

        /// <summary>
        /// Returns the voucher date, followed by three spaces and DatedTime in parentheses when
        /// DatedTime is set.
        /// </summary>
        private string DatedValue()
        {
            string date = GetAny("VCH/BILL_DATE");
            if (!string.IsNullOrWhiteSpace(DatedTime))
            {
                return date + "   ( " + DatedTime + " )";
            }
            return date;
        }

        /// <summary>Bold label in one column group and ":  value" in the next; both left-aligned text.</summary>
        private void MetaRow(int r, int labelC1, int labelC2, int valC1, int valC2, string label, string value)
        {
            // SpanEnd can return a column before labelC1 when the half is empty, so the label
            // range is collapsed to a single column.
            if (labelC2 < labelC1)
            {
                labelC2 = labelC1;
            }
            if (valC1 > valC2)
            {
                // When the label uses up the whole half, the value moves to the single column
                // after the label, capped at N. It may then sit in the other half's first column.
                valC1 = valC2 = Math.Min(labelC2 + 1, N);
            }
            // Only multi-column ranges are merged; a one-column range is written as a plain cell.
            var lb = labelC2 > labelC1 ? _ws.Range(r, labelC1, r, labelC2).Merge().FirstCell() : _ws.Cell(r, labelC1);
            // The text format is set before the value so that values such as invoice or vehicle
            // numbers keep leading zeros and are not converted to numbers or dates.
            lb.Style.NumberFormat.Format = "@";
            lb.Value = label ?? "";
            lb.Style.Font.Bold = true;
            lb.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
            var vb = valC2 > valC1 ? _ws.Range(r, valC1, r, valC2).Merge().FirstCell() : _ws.Cell(r, valC1);
            vb.Style.NumberFormat.Format = "@";
            // A null value leaves just ":  ", because string concatenation treats null as empty.
            vb.Value = ":  " + value;
            vb.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
        }

        /// <summary>
        /// Party block and meta side by side: the caption, party name, address lines, GSTIN
        /// and Udyam number fill the left half; the meta label/value rows fill the right half.
        /// </summary>
        private int WriteInlinePartyMeta(int r)
        {
            // The left lines collect (text, bold, italic) tuples: the caption is bold italic, the
            // party name is bold, and the remaining lines are plain.
            string caption = string.IsNullOrWhiteSpace(PartyCaption) ? "Party Details :" : PartyCaption;
            var leftLines = new List<(string, bool, bool)> { (caption, true, true) };   // (text, bold, italic)
            string partyName = GetAny("PARTY_PRINT_NAME", "PARTY_NAME", "BILLED_PARTY_NAME");
            if (!string.IsNullOrWhiteSpace(partyName))
            {
                leftLines.Add((partyName, true, false));
            }

            // Up to four address lines are read, each from ADD(4_LINE)_LINEi or else
            // BILLED_ADD(4_LINE)_LINEi. Blank lines are skipped, so there are no gaps between
            // lines.
            for (int i = 1; i <= 4; i++)
            {
                string line = GetAny("ADD(4_LINE)_LINE" + i, "BILLED_ADD(4_LINE)_LINE" + i);
                if (!string.IsNullOrWhiteSpace(line))
                {
                    leftLines.Add((line, false, false));
                }
            }

            // Unlike the Udyam line, the GSTIN line is always added, even when the value is blank.
            string gst = GetAny("PARTY_GST_NO", "BILLED_PARTY_GST_NO");
            leftLines.Add(("GSTIN / UIN : " + gst, false, false));
            string udyam = GetAny("PARTY_UDYAM_NO", "BILLED_PARTY_UDYAM_NO");
            if (!string.IsNullOrWhiteSpace(udyam))
            {
                leftLines.Add(("Udyam No. : " + udyam, false, false));
            }
            // Right block = explicit PartyRightMeta, or Invoice-No / Dated.
            List<KeyValuePair<string, string>> rightMeta =
                (PartyRightMeta != null && PartyRightMeta.Count > 0)
                    ? new List<KeyValuePair<string, string>>(PartyRightMeta)
                    : new List<KeyValuePair<string, string>>
                    {
                        Kv("Invoice No.", GetAny("VCH/BILL_NO")),
                        Kv("Dated", DatedValue()),
                    };

            // The right-hand labels span from _split to about 15 characters; the values fill the
            // rest of the row up to N.
            int metaEnd2 = SpanEnd(_split, N, 15);
            int rows = Math.Max(leftLines.Count, rightMeta.Count);
            for (int i = 0; i < rows; i++)
            {
                if (i < leftLines.Count)
                {
                    var ln = leftLines[i];
                    // Left lines span columns 1.._split-1, so the vertical separator drawn at
                    // _split in ApplyBorders falls between the two blocks.
                    MergeText(r, 1, _split - 1, ln.Item1, bold: ln.Item2, italic: ln.Item3, align: XLAlignmentHorizontalValues.Left);
                }

                if (i < rightMeta.Count)
                {
                    MetaRow(r, _split, metaEnd2, metaEnd2 + 1, N, rightMeta[i].Key, rightMeta[i].Value);
                }

                r++;
            }
            return r;
        }
        /// <summary>"Billed to :" and "Shipped to :" blocks side by side over the items-table width.</summary>
        private int WriteParties(int r)
        {
            // The caption row comes first. Both captions can be overridden, and the blocks' lines
            // start on the next row.
            MergeText(r, 1, _split - 1, string.IsNullOrWhiteSpace(PartyCaption) ? "Billed to :" : PartyCaption,
                bold: true, italic: true, align: XLAlignmentHorizontalValues.Left);
            MergeText(r, _split, N, string.IsNullOrWhiteSpace(ShippedCaption) ? "Shipped to :" : ShippedCaption,
                bold: true, italic: true, align: XLAlignmentHorizontalValues.Left);
            r++;

            // The left block reads PARTY_* keys and the right block reads BILLED_* keys, each with
            // fallbacks through PartyLines, so a missing ship-to name can still show a party name.
            var leftLines = PartyLines("PARTY_PRINT_NAME", "ADD(4_LINE)_LINE", "PARTY_GST_NO", "PARTY_UDYAM_NO", true);
            var rightLines = PartyLines("BILLED_PARTY_NAME", "BILLED_ADD(4_LINE)_LINE", "BILLED_PARTY_GST_NO", "BILLED_PARTY_UDYAM_NO", false);
            // Rows are paired by index. The shorter block leaves its remaining cells empty, and
            // each block's first line is written bold.
            int rows = Math.Max(leftLines.Count, rightLines.Count);
            for (int i = 0; i < rows; i++)
            {
                if (i < leftLines.Count)
                {
                    MergeText(r, 1, _split - 1, leftLines[i], bold: i == 0, align: XLAlignmentHorizontalValues.Left);
                }

                if (i < rightLines.Count)
                {
                    MergeText(r, _split, N, rightLines[i], bold: i == 0, align: XLAlignmentHorizontalValues.Left);
                }

                r++;
            }
            return r;
        }

        private List<string> PartyLines(string nameKey, string addrPrefix, string gstKey, string udyamKey, bool billed)
        {
            var lines = new List<string>
            {
                (billed ? GetAny(nameKey, "PARTY_PRINT_NAME", "PARTY_NAME") : GetAny(nameKey, "PARTY_NAME", "BILLED_PARTY_NAME")),
                Get(addrPrefix + "1"), Get(addrPrefix + "2"), Get(addrPrefix + "3"), Get(addrPrefix + "4")
            };
            // Both blocks fall back to PARTY_GST_NO, so a missing BILLED_PARTY_GST_NO shows the
            // party's GSTIN in the right block.
            string gst = GetAny(gstKey, "PARTY_GST_NO");
            if (!string.IsNullOrWhiteSpace(gst))
            {
                lines.Add("GSTIN / UIN : " + gst);
            }

            // Udyam has no fallback key; each block shows only its own.
            string udyam = Get(udyamKey);
            if (!string.IsNullOrWhiteSpace(udyam))
            {
                lines.Add("Udyam No. : " + udyam);
            }

            lines.RemoveAll(string.IsNullOrWhiteSpace);
            return lines;
        }

        /// <summary>The column header row. Each cell uses its column's own caption, so the layout
        /// follows any template's column set.</summary>
        private int WriteItemHeader(int r)
        {
            // Header cells are plain values without the text format. Each cell takes its column's
            // caption and alignment, and text wraps within the fixed 28 pt row height.
            for (int c = 1; c <= N; c++)
            {
                var col = _cols[c - 1];
                var cell = _ws.Cell(r, c);
                cell.Value = col.Caption ?? "";
                cell.Style.Font.Bold = true;
                cell.Style.Alignment.Horizontal = MapAlign(col.Align);
                cell.Style.Alignment.WrapText = true;
            }
            _ws.Row(r).Height = 28;
            r++;
            return r;
        }

        /// <summary>One block per item: a row carrying the column values, then indented item-description rows.</summary>
        private int WriteItems(int r)
        {
            // Items are read as ITEM_1, ITEM_2, ... and the loop stops at the first n that has
            // neither a PRINT_NAME nor an SR_NO key. A gap in numbering therefore ends the item
            // list.
            int n = 1;
            while (_data.ContainsKey($"ITEM_{n}_PRINT_NAME") || _data.ContainsKey($"ITEM_{n}_SR_NO"))
            {
                string p = $"ITEM_{n}_";
                for (int c = 1; c <= N; c++)
                {
                    var col = _cols[c - 1];
                    // Static columns print their literal for every item; other columns look up
                    // ITEM_n_<tag> through GetItemValue.
                    string text = col.IsStatic ? (col.Literal ?? "") : GetItemValue(n, col.Tag);

                    // Each append part has a two-character prefix. "F:" reads an item field; any
                    // other prefix uses the rest of the string as literal text. For example,
                    // quantity "10" with part "F:UNIT" and ITEM_1_UNIT "Nos" gives "10 Nos".
                    // Appended cells are always written as text, never as numbers.
                    if (col.AppendParts != null && col.AppendParts.Count > 0)
                    {
                        foreach (var part in col.AppendParts)
                        {
                            string add = part.StartsWith("F:") ? GetItemValue(n, part.Substring(2)) : part.Substring(2);
                            if (!string.IsNullOrWhiteSpace(add))
                            {
                                text = string.IsNullOrEmpty(text) ? add : text + " " + add;
                            }
                        }
                        Put(r, c, text, align: MapAlign(col.Align));
                        continue;
                    }
                    if (col.IsStatic)
                    {
                        Put(r, c, text, align: MapAlign(col.Align));
                    }
                    else
                    {
                        // Data columns go through PutValue, so numeric text such as "1,250.00"
                        // becomes a number formatted "#,##0.00", while codes with letters stay
                        // text.
                        PutValue(r, c, text, MapAlign(col.Align));
                    }
                }
                r++;

                // Up to 20 ITEM_n_ITEM_DESCi lines follow the item row. Each non-blank line gets
                // its own italic, indented row in the description column only, and blank indexes
                // are skipped without leaving gaps.
                for (int i = 1; i <= 20; i++)
                {
                    string desc = Get(p + "ITEM_DESC" + i);
                    if (!string.IsNullOrWhiteSpace(desc))
                    {
                        var dc = Put(r, _descCol, desc.Trim(), italic: true, align: XLAlignmentHorizontalValues.Left);
                        dc.Style.Alignment.Indent = 1;
                        r++;
                    }
                }
                n++;
                // A hard cap of 500 items ends the loop even if further numbered keys exist.
                if (n > 500)
                {
                    break;
                }
            }
            return r;
        }

        /// <summary>Sub-total, extra bill sundries, and grand total — laid out to the table's columns.</summary>
        private int WriteTotals(int r)
        {
            // The sub-total row appears only when AMOUNT_SUB_TOTAL has a value and the amount
            // column is not the first column, since "Total" needs at least one column to its left.
            string subTotal = GetAny("AMOUNT_SUB_TOTAL");
            if (!string.IsNullOrWhiteSpace(subTotal) && _amtCol > 1)
            {
                MergeText(r, 1, _amtCol - 1, "Total", bold: true, align: XLAlignmentHorizontalValues.Right);
                PutValue(r, _amtCol, subTotal, XLAlignmentHorizontalValues.Right, bold: true);
                r++;
            }

            // Bill sundries are read as BS_1, BS_2, ... until BS_b_PRINT_NAME is missing.
            for (int b = 1; _data.ContainsKey($"BS_{b}_PRINT_NAME"); b++)
            {
                string p = $"BS_{b}_";
                string bName = Get(p + "PRINT_NAME");
                string amt = Get(p + "AMOUNT");
                // An entry whose name and amount are both blank is skipped without using a row.
                if (string.IsNullOrWhiteSpace(bName) && string.IsNullOrWhiteSpace(amt))
                {
                    continue;
                }

                // When the amount column is column 1, there is no room for a label, so sundry rows
                // are not written at all.
                if (_amtCol > 1)
                {
                    string pct = Get(p + "PERCENT");
                    // The label joins type, name and percent with single spaces. For example,
                    // "Add", "Freight" and "5" give "Add Freight @ 5 %"; a blank percent drops the
                    // "@ ... %" part.
                    string label = JoinNonEmpty(" ", Get(p + "TYPE(ADD/LESS)"), bName, string.IsNullOrWhiteSpace(pct) ? "" : "@ " + pct + " %");
                    MergeText(r, 1, _amtCol - 1, label, italic: true, align: XLAlignmentHorizontalValues.Right);
                    PutValue(r, _amtCol, amt, XLAlignmentHorizontalValues.Right);
                    r++;
                }
            }

            string grand = GetAny("AMOUNT_GRAND_TOTAL", "AMOUNT_TOTAL", "TOTAL_AMOUNT");
            string qty = GetAny("QTY_GRAND_TOTAL");
            string unit = GetAny("UNIT_TOTAL");
            // "Grand Total" spans the columns before the quantity column; the quantity total
            // sits in the quantity column (or right-aligned with its unit when there is none)
            // and the grand total amount in the amount column.
            int totalLabelEnd = _qtyCol > 1 ? _qtyCol - 1 : Math.Max(1, _amtCol - 2);
            // The label spans up to the column before quantity, or up to _amtCol - 2 (at least 1)
            // when there is no usable quantity column. With the default columns, "Grand Total"
            // spans columns 1–3.
            var gtLabel = MergeText(r, 1, totalLabelEnd, "Grand Total", bold: true, align: XLAlignmentHorizontalValues.Left);
            gtLabel.Style.Font.FontSize = 11;

            // When quantity sits between the label and the amount, the quantity total goes in its
            // own column. Columns between quantity and amount are merged blank; with the defaults,
            // column 4 holds the quantity and 5–8 are merged. The unit total is not shown in this
            // case.
            if (_qtyCol > totalLabelEnd && _qtyCol < _amtCol)
            {
                if (!string.IsNullOrWhiteSpace(qty))
                {
                    var alignQ = (_qtyCol - 1 < _cols.Count) ? MapAlign(_cols[_qtyCol - 1].Align) : XLAlignmentHorizontalValues.Right;
                    PutValue(r, _qtyCol, qty, alignQ, bold: true);
                }
                if (_amtCol - 1 >= _qtyCol + 1)
                {
                    _ws.Range(r, _qtyCol + 1, r, _amtCol - 1).Merge();
                }
            }
            else
            {
                // Otherwise "qty unit" is merged right-aligned from after the label to just before
                // the amount. With no quantity column and the amount at 9, the label spans 1–7 and
                // the quantity text sits in column 8.
                string qtyText = JoinNonEmpty(" ", qty, unit);
                int qtyEnd = Math.Max(totalLabelEnd + 1, _amtCol - 1);
                if (qtyEnd >= totalLabelEnd + 1)
                {
                    MergeText(r, totalLabelEnd + 1, qtyEnd, qtyText, bold: true, align: XLAlignmentHorizontalValues.Right);
                }
            }

            // Only the grand total gets the rupee-prefixed number format, and it is bold at 11 pt.
            var gtAmt = PutValue(r, _amtCol, grand, XLAlignmentHorizontalValues.Right, bold: true, currency: true);
            gtAmt.Style.Font.FontSize = 11;
            _ws.Row(r).Height = 20;
            r++;
            return r;
        }

        /// <summary>The pre-built tax summary text: one full-width monospace row per non-empty line.</summary>
        private int WriteTaxSummary(int r)
        {
            // The first non-blank of three summary keys is used, in the order shown.
            string summary = GetAny("TAX_SUMMARY_WITHOUT_HSN", "TAX_SUMMARY_WITH_HSN", "TAX_SUMMARY_WITH_MAINQTY");
            if (!string.IsNullOrWhiteSpace(summary))
            {
                // Lines are split on CRLF, CR or LF, so text from any platform breaks correctly.
                string[] lines = summary.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
                foreach (string ln in lines)
                {
                    if (string.IsNullOrWhiteSpace(ln))
                    {
                        continue;
                    }

                    // Only trailing space is trimmed. Leading spaces are kept so that, in the
                    // monospace font, the summary's columns stay aligned.
                    var cell = MergeText(r, 1, N, ln.TrimEnd(), align: XLAlignmentHorizontalValues.Left);
                    cell.Style.Font.FontName = "Consolas";   // monospace keeps the aligned columns aligned
                    cell.Style.Font.FontSize = 8;
                    r++;
                }

                return r;
            }
            return r;
        }

        /// <summary>The "Amount Chargeable (in words)" line.</summary>
        private int WriteAmountInWords(int r)
        {
            // With no words, the band takes no rows, leaving only the blank separator row written
            // by RenderToFile.
            string words = GetAny("AMOUNT_IN_WORDS");
            if (string.IsNullOrWhiteSpace(words))
            {
                return r;
            }

            MergeText(r, 1, N, words, bold: true, align: XLAlignmentHorizontalValues.Left);
            r++;
            return r;
        }

        /// <summary>
        /// Footer block: "Terms & Conditions" in the left half, an optional "E-Invoice QR Code"
        /// panel at the start of the right half, and the authorised-signatory block to its right.
        /// </summary>
        private int WriteTermsAndSignatory(int r)
        {
            // The header row carries three things: the terms caption in the left half, the QR
            // caption, and the "for company" line.
            int headerRow = r;

            string cap = string.IsNullOrWhiteSpace(TncCaption) ? "Terms & Conditions" : TncCaption;
            MergeText(r, 1, _split - 1, cap, bold: true, align: XLAlignmentHorizontalValues.Left).Style.Font.Underline = XLFontUnderlineValues.Single;

            string qrRaw = GetAny("EINVOICE_QRCODE");
            // The QR panel is drawn only when EINVOICE_QRCODE has a value and the right half has
            // at least one column.
            bool hasQr = !string.IsNullOrWhiteSpace(qrRaw) && N >= _split;
            int qrEnd = _split;
            if (hasQr)
            {
                // The QR panel widens from _split until it covers at least 130 px. With the
                // default columns, column 5 (8.4 wide) is 64 px and column 6 (11.55 wide) is 86
                // px, a total of 150, so the panel spans columns 5–6.
                double pxAccum = 0;
                for (int c = _split; c <= N; c++)
                {
                    pxAccum += ColPx(c);
                    qrEnd = c;
                    if (pxAccum >= 130)
                    {
                        break;
                    }
                }

                // If the walk reaches the last column, the panel is pulled back one column so the
                // signatory keeps column N. The exception is when the right half is a single
                // column.
                if (qrEnd >= N)
                {
                    qrEnd = Math.Max(_split, N - 1);
                }
            }
            else
            {
                qrEnd = _split - 1;
            }

            // Without a QR panel, the signatory block starts at _split and takes the whole right
            // half.
            int sigStart = hasQr ? Math.Min(qrEnd + 1, N) : _split;
            if (hasQr)
            {
                MergeText(r, _split, qrEnd, "E-Invoice QR Code", bold: true, align: XLAlignmentHorizontalValues.Center);
            }

            string company = CompanyDisplayName();
            if (!string.IsNullOrWhiteSpace(company) && sigStart <= N)
            {
                // The "for company" line is right-aligned with a one-level indent over
                // sigStart..N, and is omitted when no company name is available.
                MergeText(r, sigStart, N, "for " + company, bold: true, align: XLAlignmentHorizontalValues.Right).Style.Alignment.Indent = 1;
            }
            r++;

            // The QR image starts on the row after the header row. Terms are written on those same
            // rows in the left half.
            int qrRow = r;
            if (hasQr)
            {
                PlaceQr(qrRaw, qrRow, _split, qrEnd);
            }

            if (Terms != null)
            {
                foreach (string term in Terms)
                {
                    if (!string.IsNullOrWhiteSpace(term))
                    {
                        MergeText(r, 1, _split - 1, term, align: XLAlignmentHorizontalValues.Left);
                        r++;
                    }
                }
            }

            // The signatory row sits below all the terms, and at least six rows below the QR start
            // (with a QR) or four rows below the header (without). For example, with a QR and two
            // terms: header h, QR h + 1, terms end at h + 3, so the signatory row is h + 7.
            int sigEnd = hasQr ? Math.Max(r, qrRow + 6) : Math.Max(r, headerRow + 4);
            MergeText(sigEnd, sigStart <= N ? sigStart : _split, N, "Authorised Signatory", bold: false, align: XLAlignmentHorizontalValues.Right).Style.Alignment.Indent = 1;
            // The returned row is one past the signatory row. With a QR it is also at least qrRow
            // + 7, which keeps the rows reserved for the image inside the frame.
            int lastRow = Math.Max(r, sigEnd + 1);
            if (hasQr)
            {
                lastRow = Math.Max(lastRow, qrRow + 7);
            }

            return lastRow;
        }

        /// <summary>Embeds the e-invoice QR image over five rows of the given columns.</summary>
        private void PlaceQr(string raw, int row, int c1, int c2)
        {
            // If the QR value cannot be turned into image bytes, nothing is drawn and only the
            // caption remains.
            byte[] bytes = GenerateQrPng(raw);
            if (bytes == null || bytes.Length == 0)
            {
                return;
            }

            try
            {
                // Five 20 pt rows give the image a fixed height, whatever the row heights the
                // terms would have used.
                for (int rr = row; rr < row + 5 && rr > 0; rr++)
                {
                    _ws.Row(rr).Height = 20;
                }

                using (var ms = new MemoryStream(bytes))
                {
                    var pic = _ws.AddPicture(ms);
                    // The picture runs from the top-left of (row, c1) to the top-left of the
                    // column after c2, five rows down, so it fills columns c1..c2. The end column
                    // is capped at N + 1, the edge just past the sheet's last column.
                    pic.MoveTo(_ws.Cell(row, c1), _ws.Cell(row + 5, Math.Min(c2 + 1, N + 1)));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The raw EINVOICE_QRCODE value may be base64 image bytes (optionally a data URI),
        /// a local image path, or plain text to encode as a QR code. Try them in order.
        /// </summary>
        private static byte[] GenerateQrPng(string raw)
        {
            // Conversion order: base64 image data, then a local file path, then a QR code
            // generated from the text. A null or empty input returns null.
            if (string.IsNullOrEmpty(raw))
            {
                return null;
            }

            string s = raw;
            // Everything up to and including "base64," is dropped, so a data URI and a bare base64
            // string are handled the same way.
            int dataUriIdx = s.IndexOf("base64,", StringComparison.OrdinalIgnoreCase);
            if (dataUriIdx >= 0)
            {
                s = s.Substring(dataUriIdx + 7);
            }

            s = new string(s.Where(ch => !char.IsWhiteSpace(ch)).ToArray());
            // Only strings of at least 100 characters drawn from the standard base64 alphabet are
            // decoded. A decode error, such as bad padding, falls through to the later attempts.
            if (s.Length >= 100 && IsBase64Charset(s))
            {
                try
                {
                    return Convert.FromBase64String(s);
                }
                catch
                {
                }
            }

            // The raw value, not the whitespace-stripped one, is tried as a file path, and only
            // when it is shorter than 255 characters; I/O errors are ignored.
            if (raw.Length < 255)
            {
                try
                {
                    if (File.Exists(raw))
                    {
                        return File.ReadAllBytes(raw);
                    }
                }
                catch
                {
                }
            }

            // Text shorter than 3000 characters is encoded with QRCoder at error-correction level
            // Q and 10 pixels per module. Longer text, or a generation error, yields null.
            if (raw.Length < 3000)
            {
                try
                {
                    using (var gen = new QRCoder.QRCodeGenerator())
                    using (var data = gen.CreateQrCode(raw, QRCoder.QRCodeGenerator.ECCLevel.Q))
                    using (var pngQr = new QRCoder.PngByteQRCode(data))
                    {
                        return pngQr.GetGraphic(10);
                    }
                }
                catch
                {
                }
            }

            return null;
        }

        /// <summary>Approx pixel width of a print-order column (width in chars ≈ pixels via 7px/char + padding).</summary>
        private double ColPx(int c)
        {
            // Reads the actual sheet width, so it is valid only after SetColumnWidths. For
            // example, a width of 8.4 gives round(58.8) + 5 = 64 px.
            return Math.Round(_ws.Column(c).Width * 7.0) + 5;
        }

        /// <summary>
        /// Accepts only A–Z, a–z, 0–9, '+', '/' and '='; URL-safe '-' and '_' fail. An empty string
        /// passes, but the caller requires at least 100 characters.
        /// </summary>
        private static bool IsBase64Charset(string s)
        {
            foreach (char ch in s)
            {
                bool base64Char = (ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9')
                    || ch == '+' || ch == '/' || ch == '=';
                if (!base64Char)
                {
                    return false;
                }
            }
            return true;
        }

        // =====================================================================
        // Borders
        // =====================================================================

        private void ApplyBorders(bool tmplHeader, int metaTop, int partiesTop, int partiesBottom, int headerRow, int tableBottom, int lastRow)
        {
            // Medium outside frame; thin separators and item-table grid.
            _ws.Range(1, 1, lastRow, N).Style.Border.OutsideBorder = XLBorderStyleValues.Medium;

            // With tmplHeader true, the meta/party separators and the split line are not drawn;
            // the medium frame and item grid still are.
            if (!tmplHeader)
            {
                // A thin line under the header band, i.e. along the bottom of the row just above
                // the first meta row.
                if (metaTop > 1)
                {
                    _ws.Range(metaTop - 1, 1, metaTop - 1, N).Style.Border.BottomBorder = XLBorderStyleValues.Thin;
                }

                // Drawn only when the party block starts below the meta start, which is never the
                // case in the inline layout.
                if (partiesTop > metaTop)
                {
                    _ws.Range(partiesTop - 1, 1, partiesTop - 1, N).Style.Border.BottomBorder = XLBorderStyleValues.Thin;
                }

                // draw a vertical separator between the left and right halves spanning that band
                if (partiesBottom >= metaTop && _split >= 2 && _split <= N)
                {
                    // The left border of the _split column runs from the meta start to the last
                    // party row, separating the left and right halves.
                    _ws.Range(metaTop, _split, partiesBottom, _split).Style.Border.LeftBorder = XLBorderStyleValues.Thin;
                }
            }

            if (headerRow > 1)
            {
                _ws.Range(headerRow - 1, 1, headerRow - 1, N).Style.Border.BottomBorder = XLBorderStyleValues.Thin;
            }

            // the item table: grid inside + outside (items, bill-sundry rows & totals row)
            if (tableBottom >= headerRow)
            {
                // The grid covers the item header, the item and description rows, the sub-total,
                // the sundries and the grand-total row; the bands below have no grid.
                var rng = _ws.Range(headerRow, 1, tableBottom, N);
                rng.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                rng.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
            }
        }

        /// <summary>True when template header lines exist and the columns carry a character grid.</summary>
        private bool UseTemplateHeader()
            => HeaderLines != null && HeaderLines.Count > 0 && N > 0 && _cols[N - 1].CharEnd > _cols[0].CharStart;

        /// <summary>
        /// Template-driven header: renders every document line as its own worksheet row, each
        /// text element merged over the columns covering its character span, formatted from
        /// the element's own formatting. Blank spaces advance the position; underscore-only runs
        /// and horizontal-line segments are skipped. Full horizontal lines and vertical lines
        /// become borders.
        /// </summary>
        private int RenderTemplateHeader(int r)
        {
            // The same logo-row reservation as WriteHeader, so text starts below the logo when
            // LogoCreateSpace is set.
            if (_hasLogo && LogoCreateSpace)
            {
                double logoRowH = Math.Max(_logoHpx * 0.75 / _logoRows, 12);
                for (int i = 0; i < _logoRows; i++)
                {
                    _ws.Row(r + i).Height = logoRowH;
                }
                r += _logoRows;
            }

            foreach (var line in HeaderLines)
            {
                // Null lines, and any line holding a MarkerLine element, produce no row at all.
                if (line == null || (line.Elements != null && line.Elements.Any(e => e.ElementType == DocumentElementType.MarkerLine)))
                {
                    continue;
                }

                int pos = 0;
                // The row height is the larger of 15 pt times the line-height multiplier (a
                // multiplier of 0 or less counts as 1), 13 pt, and 1.35 times the largest font
                // drawn. For example, with multiplier 1 and a 15 pt element: max(15, 13, 20.25) =
                // 20.25. A full horizontal line with no text gets a 6 pt row.
                double maxFont = 9;
                bool drewContent = false;
                if (line.Elements != null)
                {
                    foreach (var el in line.Elements)
                    {
                        switch (el.ElementType)
                        {
                            case DocumentElementType.Text:
                                int width = el.WidthInCharacters;
                                // Skipped text still advances pos by its width, so later elements
                                // keep their character positions.
                                if (width > 0 && !string.IsNullOrEmpty(el.Text) && !el.IsHorLineSegment && !IsUnderscoreOnly(el.Text))
                                {
                                    // The element covers character positions pos..pos + width - 1.
                                    // Each end is mapped to the column containing it, and the
                                    // cells between are merged.
                                    int c1 = CharToCol(pos);
                                    int c2 = CharToCol(pos + width - 1);
                                    if (c2 < c1)
                                    {
                                        c2 = c1;
                                    }

                                    if (c1 >= 1 && c1 <= N)
                                    {
                                        c2 = Math.Min(c2, N);
                                        if (c2 > c1)
                                        {
                                            // The value and formatting go on the first cell of the
                                            // merged range.
                                            _ws.Range(r, c1, r, c2).Merge();
                                        }

                                        var cell = _ws.Cell(r, c1);
                                        cell.Style.NumberFormat.Format = "@";
                                        cell.Value = el.Text;
                                        double fs = ApplyHeaderFormatting(cell, el);
                                        if (fs > maxFont)
                                        {
                                            maxFont = fs;
                                        }

                                        drewContent = true;
                                    }
                                }
                                pos += width;
                                break;

                            case DocumentElementType.BlankSpace:
                                // Blank space only moves the position; nothing is written for it.
                                pos += el.WidthInCharacters;
                                break;
                        }
                    }
                }

                // Row height follows the line-height multiplier, raised for larger fonts; a
                // horizontal-rule line without text stays a thin row.
                _ws.Row(r).Height = line.IsFullHorizontalLine && !drewContent
                    ? 6
                    : Math.Max(Math.Max(15.0 * (line.LineHeightMultiplier > 0 ? line.LineHeightMultiplier : 1.0), 13), maxFont * 1.35);

                // Full horizontal lines become a thin bottom border across every column of this
                // row.
                if (line.IsFullHorizontalLine)
                {
                    _ws.Range(r, 1, r, N).Style.Border.BottomBorder = XLBorderStyleValues.Thin;
                }

                if (line.VerticalLines != null)
                {
                    foreach (var v in line.VerticalLines)
                    {
                        // Each vertical line becomes the left border of the column holding its
                        // character position, on this row only.
                        int vc = CharToCol(v.CharacterPosition);
                        if (vc >= 1 && vc <= N)
                        {
                            _ws.Cell(r, vc).Style.Border.LeftBorder = XLBorderStyleValues.Thin;
                        }
                    }
                }

                r++;
            }
            return r;
        }

        /// <summary>Character position → the print-order column containing it.</summary>
        private int CharToCol(int pos)
        {
            // Column ranges are half-open [CharStart, CharEnd). With columns 0–4 and 4–34,
            // position 4 maps to column 2.
            for (int i = 0; i < N; i++)
            {
                if (pos >= _cols[i].CharStart && pos < _cols[i].CharEnd)
                {
                    return i + 1;
                }
            }
            // positions before the first column land in the first column, all others in the last
            if (N > 0 && pos < _cols[0].CharStart)
            {
                // Positions before the first column map to column 1. Positions in gaps between
                // columns, or past the last column, map to column N.
                return 1;
            }

            return N;
        }

        /// <summary>
        /// Applies the element formatting to one text cell: bold/italic/underline, font size
        /// (Font18/Font15/double width enlarge, condensed shrinks), font colour and alignment.
        /// Returns the point size used.
        /// </summary>
        private double ApplyHeaderFormatting(IXLCell cell, DocumentElement el)
        {
            // Null formatting is replaced by a default instance, so every property read below has
            // a value.
            var f = el.Formatting ?? new ElementFormatting();
            cell.Style.Font.Bold = f.IsBold;
            cell.Style.Font.Italic = f.IsItalic;
            // Thick underline is rendered as a single underline.
            if (f.IsUnderline || f.IsUnderlineThick)
            {
                cell.Style.Font.Underline = XLFontUnderlineValues.Single;
            }

            // Sizes outside 6–28 pt are treated as 9 pt. Font18 then sets 15, Font15 sets 12, and
            // double width scales by 1.4 up to 16: 9 gives 12.6, while 12 gives 16.8, capped to
            // 16.
            double size = f.FontSize >= 6 && f.FontSize <= 28 ? f.FontSize : 9;
            if (f.IsFont18)
            {
                size = 15;
            }
            else if (f.IsFont15)
            {
                size = 12;
            }
            else if (f.IsDoubleWidth)
            {
                size = Math.Min(size * 1.4, 16);
            }

            // Applied after the other size rules, so condensed text is held at 8 pt even when
            // Font18 or double width was set.
            if (f.IsCondensed || f.IsCpi12)
            {
                size = Math.Min(size, 8);                              // condensed printing → smaller point size
            }

            cell.Style.Font.FontSize = size;

            // Colour 0,0,0 leaves the sheet's default font colour; any other value is applied.
            if (f.ColorR != 0 || f.ColorG != 0 || f.ColorB != 0)
            {
                cell.Style.Font.FontColor = XLColor.FromArgb(f.ColorR, f.ColorG, f.ColorB);
            }

            cell.Style.Alignment.Horizontal = MapTextAlign(el.Alignment);
            cell.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
            return size;
        }

        /// <summary>
        /// Only runs of three or more underscores count, so "_" and "__" are still drawn as text.
        /// </summary>
        private static bool IsUnderscoreOnly(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            foreach (char ch in text)
            {
                if (ch != '_')
                {
                    return false;
                }
            }
            return text.Length >= 3;
        }

        /// <summary>
        /// Alignments other than Center and Right fall back to Left.
        /// </summary>
        private static XLAlignmentHorizontalValues MapTextAlign(TextAlignment a)
        {
            switch (a)
            {
                case TextAlignment.Center:
                    return XLAlignmentHorizontalValues.Center;
                case TextAlignment.Right:
                    return XLAlignmentHorizontalValues.Right;
                default:
                    return XLAlignmentHorizontalValues.Left;
            }
        }
        // =====================================================================
        // Cell helpers
        // =====================================================================

        private IXLCell Put(int r, int c, string value, bool bold = false, bool italic = false, XLAlignmentHorizontalValues align = XLAlignmentHorizontalValues.Left)
        {
            // A single unmerged cell. The text format is set before the value so the value is
            // stored as text exactly as given.
            var cell = _ws.Cell(r, c);
            cell.Style.NumberFormat.Format = "@";              // text
            cell.Value = value ?? "";
            cell.Style.Font.Bold = bold;
            cell.Style.Font.Italic = italic;
            cell.Style.Alignment.Horizontal = align;
            return cell;
        }

        /// <summary>
        /// A reversed range collapses to column c1. Only a range wider than one column is merged;
        /// the first cell receives the value and style and is returned for further styling.
        /// </summary>
        private IXLCell MergeText(int r, int c1, int c2, string value, bool bold = false, bool italic = false, XLAlignmentHorizontalValues align = XLAlignmentHorizontalValues.Left)
        {
            if (c2 < c1)
            {
                c2 = c1;
            }

            var rng = c2 > c1 ? _ws.Range(r, c1, r, c2).Merge() : (IXLRange)_ws.Range(r, c1, r, c2);
            var cell = rng.FirstCell();
            cell.Style.NumberFormat.Format = "@";
            cell.Value = value ?? "";
            cell.Style.Font.Bold = bold;
            cell.Style.Font.Italic = italic;
            cell.Style.Alignment.Horizontal = align;
            return cell;
        }

        /// <summary>Amount-style cell: a number with a format matching the text's grouping and decimals
        /// when parseable (optionally with a rupee prefix), else raw text.</summary>
        private IXLCell PutValue(int r, int c, string text, XLAlignmentHorizontalValues align, bool bold = false, bool currency = false)
        {
            var cell = _ws.Cell(r, c);
            cell.Style.Font.Bold = bold;
            cell.Style.Alignment.Horizontal = align;
            double d;
            string fmt;
            // Example: "75,60,390.65" parses to 7560390.65 with the format "#,##0.00". "12" gives
            // "0". Text such as "12 Nos" fails the parse and is stored as text.
            if (TryParseNumber(text, out d, out fmt))
            {
                cell.Value = d;
                // The currency prefix is a quoted literal in front of the same number format, so
                // the cell stays numeric.
                cell.Style.NumberFormat.Format = currency ? "\"₹ \"" + fmt : fmt;
            }
            else
            {
                cell.Style.NumberFormat.Format = "@";
                cell.Value = text ?? "";
            }
            return cell;
        }

        // =====================================================================
        // Sheet config
        // =====================================================================

        private void ComputeLogo()
        {
            // No path, or a path that does not exist, disables both the logo rows and the picture.
            _hasLogo = !string.IsNullOrEmpty(LogoImagePath) && File.Exists(LogoImagePath);
            if (!_hasLogo)
            {
                return;
            }

            // Points are converted to pixels at 96/72. For example, 72 pt becomes 96 px. A width
            // of 0 falls back to 110 px, and the width is capped at 200 px.
            _logoWpx = Math.Min(LogoWidthPt > 0 ? (int)Math.Round(LogoWidthPt * 96.0 / 72.0) : 110, 200);
            _logoHpx = Math.Min(LogoHeightPt > 0 ? (int)Math.Round(LogoHeightPt * 96.0 / 72.0) : 55, 90);
            // At least two rows, one per 18 px of height. The 90 px cap gives ceil(90 / 18) = 5
            // rows.
            _logoRows = Math.Max(2, (int)Math.Ceiling(_logoHpx / 18.0));
        }
        /// <summary>
        /// Character widths are scaled by 1.05, capped at 60 and raised to at least 3.5. For
        /// example, 30 gives 31.5, and 2 gives 2.1, which is raised to 3.5.
        /// </summary>
        private void SetColumnWidths()
        {
            for (int c = 1; c <= N; c++)
            {
                double w = Math.Min(_cols[c - 1].Width * 1.05, 60);
                _ws.Column(c).Width = Math.Max(w, 3.5);
            }
        }

        /// <summary>
        /// Places the logo picture at row 1 and positions it horizontally by LogoPosition; any
        /// failure is swallowed, so the sheet is saved without a logo.
        /// </summary>
        private void PlaceLogo()
        {
            if (!_hasLogo)
            {
                return;
            }

            try
            {
                int col1 = 1;
                int offX = 0;
                // Right placement walks left from the last column until the columns cover the logo
                // width, then offsets within the first covered column so the logo ends at the
                // sheet's right edge. With the default columns and a 110 px logo: column 9 is 108
                // px and column 8 is 86 px, so the logo starts in column 8 with an 84 px offset.
                if (LogoPosition == 2)
                {
                    // right: start from last column and walk left while width fits
                    double pxAccum = 0;
                    col1 = N;
                    for (int c = N; c >= 1; c--)
                    {
                        pxAccum += ColPx(c);
                        col1 = c;
                        if (pxAccum >= _logoWpx)
                        {
                            break;
                        }
                    }

                    offX = Math.Max(0, (int)(pxAccum - _logoWpx));
                }
                else if (LogoPosition == 3)
                {
                    // Centre placement finds the column holding the left edge (total width minus
                    // logo width, halved) and offsets into it. When the logo is wider than the
                    // sheet, the target is negative: column 1 is chosen and the offset is clamped
                    // to 0.
                    double totalPx = 0;
                    for (int c = 1; c <= N; c++)
                    {
                        totalPx += ColPx(c);
                    }

                    double target = (totalPx - _logoWpx) / 2.0;
                    double run = 0;
                    for (int c = 1; c <= N; c++)
                    {
                        if (run + ColPx(c) > target)
                        {
                            col1 = c;
                            offX = (int)(target - run);
                            break;
                        }

                        run += ColPx(c);
                    }
                }

                var pic = _ws.AddPicture(LogoImagePath);
                // The logo is anchored 2 px below the top of row 1, and its size is set in pixels.
                pic.MoveTo(_ws.Cell(1, col1), Math.Max(offX, 0), 2);
                pic.WithSize(_logoWpx, _logoHpx);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Paper formats other than A5, Letter and Legal print on A4. The sheet is scaled to one
        /// page wide with no limit on page count in height.
        /// </summary>
        private void ConfigurePageSetup()
        {
            switch (CurrentPaperFormat)
            {
                case PaperFormat.A5:
                    _ws.PageSetup.PaperSize = XLPaperSize.A5Paper;
                    break;
                case PaperFormat.Letter:
                    _ws.PageSetup.PaperSize = XLPaperSize.LetterPaper;
                    break;
                case PaperFormat.Legal:
                    _ws.PageSetup.PaperSize = XLPaperSize.LegalPaper;
                    break;
                default:
                    _ws.PageSetup.PaperSize = XLPaperSize.A4Paper;
                    break;
            }
            _ws.PageSetup.PageOrientation = IsLandscape ? XLPageOrientation.Landscape : XLPageOrientation.Portrait;
            _ws.PageSetup.Margins.Left = 0.3;
            _ws.PageSetup.Margins.Right = 0.3;
            _ws.PageSetup.Margins.Top = 0.4;
            _ws.PageSetup.Margins.Bottom = 0.4;
            _ws.PageSetup.FitToPages(1, 0);    // fit to one page wide
        }

        // =====================================================================
        // Utilities
        // =====================================================================

        private static KeyValuePair<string, string> Kv(string k, string v)
        {
            return new KeyValuePair<string, string>(k, v);
        }

        /// <summary>
        /// A non-blank CompanyName property is trimmed and wins over the data keys.
        /// </summary>
        private string CompanyDisplayName()
        {
            return !string.IsNullOrWhiteSpace(CompanyName)
                ? CompanyName.Trim()
                : GetAny("COMPANY_PRINT_NAME", "COMPANY_NAME");
        }

        /// <summary>
        /// Missing keys and null values both give "", and found values are trimmed. Key case
        /// matching follows the dictionary's own comparer.
        /// </summary>
        private string Get(string key)
        {
            string v;
            return _data != null && _data.TryGetValue(key, out v) && v != null ? v.Trim() : "";
        }
        /// <summary>
        /// A null or empty tag yields "", so columns without a tag print blank.
        /// </summary>
        private string GetItemValue(int n, string tag)
        {
            if (string.IsNullOrEmpty(tag))
            {
                return "";
            }

            // Strip any "(...)" payload and whitespace before composing the key.
            string stripped = tag;
            // Everything from the first '(' onward is dropped, so a tag such as "PRICE(2)" reads
            // ITEM_n_PRICE.
            int parenIdx = stripped.IndexOf('(');
            if (parenIdx >= 0)
            {
                stripped = stripped.Substring(0, parenIdx);
            }

            stripped = stripped.Trim();

            string val = Get("ITEM_" + n + "_" + stripped);
            // A tag starting with ITEM_ is retried without that prefix. For example,
            // "ITEM_PRINT_NAME" tries ITEM_3_ITEM_PRINT_NAME first and then ITEM_3_PRINT_NAME.
            if (string.IsNullOrEmpty(val) && stripped.StartsWith("ITEM_", StringComparison.OrdinalIgnoreCase))
            {
                val = Get("ITEM_" + n + "_" + stripped.Substring(5));
            }

            return val;
        }

        /// <summary>
        /// Returns the first non-blank value among the keys in order, or "" when all are missing or
        /// blank.
        /// </summary>
        private string GetAny(params string[] keys)
        {
            foreach (string k in keys)
            {
                string v = Get(k);
                if (!string.IsNullOrWhiteSpace(v))
                {
                    return v;
                }
            }
            return "";
        }

        /// <summary>
        /// Parts are trimmed and blank parts are dropped before joining, so the separator never
        /// appears doubled or at an end.
        /// </summary>
        private static string JoinNonEmpty(string sep, params string[] parts)
        {
            var list = new List<string>();
            foreach (string part in parts)
            {
                if (!string.IsNullOrWhiteSpace(part))
                {
                    list.Add(part.Trim());
                }
            }
            return string.Join(sep, list);
        }

        /// <summary>
        /// Upper-casing makes 'c' and 'r' work as well; any other character gives left alignment.
        /// </summary>
        private static XLAlignmentHorizontalValues MapAlign(char a)
        {
            switch (char.ToUpperInvariant(a))
            {
                case 'C':
                    return XLAlignmentHorizontalValues.Center;
                case 'R':
                    return XLAlignmentHorizontalValues.Right;
                default:
                    return XLAlignmentHorizontalValues.Left;
            }
        }

        /// <summary>
        /// Parses amounts like "75,60,390.65" and returns a number format matching the text's
        /// thousands grouping and decimal places (up to 6).
        /// </summary>
        private static bool TryParseNumber(string text, out double value, out string format)
        {
            // Only digits, commas, dots and '-' are accepted, so text with spaces, letters,
            // currency signs or brackets stays text.
            value = 0;
            format = "General";
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }

            string t = text.Trim();
            foreach (char ch in t)
            {
                if (!char.IsDigit(ch) && ch != ',' && ch != '.' && ch != '-')
                {
                    return false;
                }
            }

            // All commas are removed before parsing, wherever they appear, so "1,2,3" parses as
            // 123.
            string clean = t.Replace(",", "");
            if (!double.TryParse(clean, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out value))
            {
                return false;
            }

            bool grouped = t.IndexOf(',') >= 0;
            int dot = clean.IndexOf('.');
            // Decimals are counted after the first dot. For example, "12.500" gives 3, producing
            // the format "0.000"; more than six decimals are shown as six.
            int decimals = dot >= 0 ? clean.Length - dot - 1 : 0;
            if (decimals > 6)
            {
                decimals = 6;
            }

            format = (grouped ? "#,##0" : "0") + (decimals > 0 ? "." + new string('0', decimals) : "");
            return true;
        }
    }
}
