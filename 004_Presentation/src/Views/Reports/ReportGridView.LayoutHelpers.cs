/*
 * Holds the report grid's layout, PDF-drawing and row drill-down helpers, along with the static
 * tables and preference classes the grid uses. CalculateColumnWidths measures each column in one
 * of two ways. With PDF fonts it measures the header and up to 300 data rows; otherwise it uses
 * on-screen widths. It then scales the widths so they add up to the target width. The static Draw*
 * methods share a PdfRenderContext passed by ref, and each advances its yPosition so the header,
 * data and balance rows stack down the page. drillDownRow sends the selected row to the on-enter
 * service and then opens a voucher screen or a master form based on the result.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Controller.Constants;
using Controller.Helpers;
using Controller.Interfaces.Reports;
using Controller.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Presentation.Helpers;
using Presentation.Interfaces;
using Presentation.ViewModels.Reports;

using Controller.DTOs;
using Controller.Interfaces;
using Domain.Constants;
using Domain.Enums;
using Presentation.Views.Reports;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Fonts;
using Presentation.Views.Reports;
using Forms = System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.Content.Objects;
using ClosedXML.Excel;
using System.Data.SqlClient;
using Presentation.Controls;
using Button = System.Windows.Controls.Button;
using Control = System.Windows.Controls.Control;
using DataGrid = System.Windows.Controls.DataGrid;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MessageBox = System.Windows.MessageBox;
using Page = System.Windows.Controls.Page;
using Panel = System.Windows.Controls.Panel;
using MenuItem = System.Windows.Controls.MenuItem;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
using ComboBox = System.Windows.Controls.ComboBox;
using System.Reflection.Emit;
using JsonSerializer = Newtonsoft.Json.JsonSerializer;
using System.Linq.Expressions;
using Task = System.Threading.Tasks.Task;
using System.Windows.Input;
using System.Windows.Data;
using Controller.Reports.OnEnterHandlers;
using Presentation.Services;


namespace Presentation.Views.Reports;

public partial class ReportGridView : IExportable
{
    /// <summary>
    /// Calculates column widths scaled to the given total width.
    /// When the DataView, graphics or fonts are missing, falls back to the column definition width
    /// or the DataGrid ActualWidth (on-screen proportions).
    /// When fonts are provided, measures actual text widths from the DataView data.
    /// </summary>
    private double[] CalculateColumnWidths(List<DataGridColumn> headers, double totalWidth,
                                            IList<ReportColumn>? columnDefs = null,
                                            DataView? dataView = null,
                                            XGraphics? gfx = null,
                                            XFont? headerFont = null,
                                            XFont? dataFont = null)
    {
        // Returns the column's binding path when it is a bound column with a Binding, falling back
        // to SortMemberPath when there is no binding or the path is null; used only for the
        // group-mode lookup below.
        string colName(int idx) =>
            (headers[idx] as DataGridBoundColumn)?.Binding is System.Windows.Data.Binding b
                ? b.Path?.Path ?? headers[idx].SortMemberPath
                : headers[idx].SortMemberPath;

        // One entry per header, in header order, so index i always matches headers[i];
        // measuredTotal is their running sum, used later for proportional scaling.
        var measuredWidths = new List<double>();
        double measuredTotal = 0;

        // Build visible column def list for group column detection
        var visibleDefs = new List<ReportColumn>();
        // Only visible definitions are kept, and the fallback pairs visibleDefs[i] with headers[i]
        // by position, so this relies on the headers following the visible definitions in the same
        // order.
        if (columnDefs != null)
        {
            foreach (var cd in columnDefs)
                if (cd.IsVisible) visibleDefs.Add(cd);
        }

        // Determine if we should use PDF font measurements
        bool useFontMeasurement = dataView != null && gfx != null
                                  && headerFont != null && dataFont != null;
        // dt stays null when no DataView is given; the font branch then measures header text only.
        var dt = dataView?.Table;

        for (int i = 0; i < headers.Count; i++)
        {
            double measuredWidth;

            // Font branch: the width is the wider of the header text and the widest sampled cell,
            // plus 8 points of padding.
            if (useFontMeasurement)
            {
                var headerText = headers[i].Header?.ToString() ?? "";
                double headerTextWidth = gfx!.MeasureString(headerText, headerFont!).Width;

                // Measure actual data content from the DataView
                double maxDataWidth = 0;
                // Same name resolution as colName, repeated inline for the font measurement.
                string name = (headers[i] as DataGridBoundColumn)?.Binding is System.Windows.Data.Binding b2
                    ? b2.Path?.Path ?? headers[i].SortMemberPath
                    : headers[i].SortMemberPath;

                // An empty name or a name missing from the table leaves maxDataWidth at 0, so the
                // header text alone sets the width.
                if (!string.IsNullOrEmpty(name) && dt != null && dt.Columns.Contains(name))
                {
                    // Measures at most the first 300 rows in view order; a wider value further
                    // down is not seen.
                    int sampleCount = Math.Min(dataView!.Count, 300);
                    for (int rowIdx = 0; rowIdx < sampleCount; rowIdx++)
                    {
                        var val = dataView[rowIdx][name];
                        // Null, DBNull and empty strings add nothing to the width.
                        if (val == null || val == DBNull.Value) continue;
                        string str = val.ToString()!;
                        if (string.IsNullOrEmpty(str)) continue;

                        double w = gfx.MeasureString(str, dataFont!).Width;
                        if (w > maxDataWidth) maxDataWidth = w;
                    }
                }

                // Example: header text 40 wide, widest sampled cell 62, so the measured width is
                // 62 + 8 = 70.
                measuredWidth = Math.Max(headerTextWidth, maxDataWidth) + 8;
            }
            else
            {
                // On-screen fallback: use ReportColumn.Width or DataGrid ActualWidth
                if (i < visibleDefs.Count && visibleDefs[i].Width > 0)
                    measuredWidth = visibleDefs[i].Width;
                else
                {
                    // With no positive definition width, the column's ActualWidth is used, and 100
                    // is used when that is 0.
                    double actual = headers[i].ActualWidth;
                    measuredWidth = actual > 0 ? actual : 100;
                }
            }

            // The 28 floor applies before scaling, so after the scale step a column keeps at least
            // its 28/measuredTotal share, not 28 absolute units.
            if (measuredWidth < 28) measuredWidth = 28;

            measuredWidths.Add(measuredWidth);
            measuredTotal += measuredWidth;
        }

        // Group mode: ensure debit/credit sub-columns have equal width
        if (_viewModel?.RepID == 1)
        {
            // Report 1 only: finds the DebitSub and CreditSub columns by name; if a name occurs
            // twice, the last match wins.
            int debitSubIdx = -1, creditSubIdx = -1;
            for (int i = 0; i < headers.Count; i++)
            {
                string n = colName(i);
                if (n == "DebitSub") debitSubIdx = i;
                else if (n == "CreditSub") creditSubIdx = i;
            }
            if (debitSubIdx >= 0 && creditSubIdx >= 0)
            {
                // Both sub-columns take the larger width, and the total grows by the difference.
                // Example: 50 and 64 become 64 and 64, so the total rises by 14.
                double equalW = Math.Max(measuredWidths[debitSubIdx], measuredWidths[creditSubIdx]);
                measuredTotal += (equalW - measuredWidths[debitSubIdx]) + (equalW - measuredWidths[creditSubIdx]);
                measuredWidths[debitSubIdx] = equalW;
                measuredWidths[creditSubIdx] = equalW;
            }
        }

        // Scale to fit totalWidth proportionally
        if (measuredTotal > 0)
        {
            // Proportional scaling. Example: 100, 50 and 50 (total 200) with totalWidth 500 give
            // 250, 125 and 125. Every measured width is at least 28, so the total is positive
            // unless headers is empty, in which case an empty array comes back.
            for (int i = 0; i < measuredWidths.Count; i++)
                measuredWidths[i] = (measuredWidths[i] / measuredTotal) * totalWidth;
        }

        return measuredWidths.ToArray();
    }

    #region Search Panel

    /// <summary>
    /// Search-type choices in the order they are listed.
    /// </summary>
    private static readonly string[] _searchTypeItems = new[]
    {
        "Exact Match",
        "Having (As it is)",
        "Having (All Word)",
        "Having (Any Word)"
    };
    /// <summary>
    /// Static, so saved search preferences are shared by every ReportGridView instance and outlive
    /// any single view; entries are looked up by a string key.
    /// </summary>
    private static readonly Dictionary<string, SearchPreferences> _searchPrefsCache = new();
    /// <summary>
    /// Snapshot of one search panel's inputs; SearchType is kept as an int, not as the item text.
    /// </summary>
    private class SearchPreferences
    {
        public string SearchText;
        public string SearchField;
        public int SearchType;
        public bool MatchCase;
    }

    #endregion
    #region Filter Panel

    /// <summary>
    /// Operator choices for the filter panel, in listed order; "In Between" is the one that pairs
    /// with a second value (Value2 in FilterPreferences).
    /// </summary>
    private static readonly string[] _filterOperatorItems = new[]
    {
        "Equal To",
        "Not Equal To",
        "Greater Than",
        "Greater Than or Equal",
        "Less Than",
        "Less Than or Equal",
        "In Between",
        "Having",
        "Not Having"
    };

    /// <summary>
    /// Match modes for the Having-style filters; the same three texts appear in the search type
    /// list.
    /// </summary>
    private static readonly string[] _filterTypeItems = new[]
    {
        "Having (As it is)",
        "Having (All Word)",
        "Having (Any Word)"
    };

    /// <summary>
    /// Static cache of filter panel settings shared across instances, keyed by string.
    /// </summary>
    private static readonly Dictionary<string, FilterPreferences> _filterPrefsCache = new();
    /// <summary>
    /// Snapshot of one filter panel's inputs; unlike search, the type is stored as its text in
    /// FilterType.
    /// </summary>
    private class FilterPreferences
    {

        public string Field;
        public string Operator;
        public string Value1;
        public string Value2;
        public string FilterType;
        public bool MatchCase;
        public bool AutoFilter;
        public bool FilterRowWise;
        public bool CheckSubDet;
    }

    #endregion

    #region Summary Panel

    /// <summary>
    /// Static cache of summary panel settings shared across instances, keyed by string.
    /// </summary>
    private static readonly Dictionary<string, SummaryPreferences> _summaryPrefsCache = new();
    /// <summary>
    /// Field2 is stored next to a DoubleMode flag; both are saved together with Field1.
    /// </summary>
    private class SummaryPreferences
    {
        public string Field1;
        public string Field2;
        public bool DoubleMode;
        public bool ShowSubDetails;
    }

    #endregion
    #region Column Width Management

    /// <summary>
    /// Set of report IDs; it starts empty and is shared by every instance.
    /// </summary>
    private static readonly HashSet<int> _noRowNumberReports = new();

    /// <summary>
    /// Per-report panel and focus state; FocusedRowIndex -1 means no focused row, and a null
    /// ExpandedGroupKeys means no group keys were captured.
    /// </summary>
    private class ReportViewState
    {
        public bool FilterActive;
        public bool SummaryActive;
        public bool SearchPanelOpen;
        public bool FilterPanelOpen;
        public bool SummaryPanelOpen;
        public int FocusedRowIndex = -1;
        public HashSet<string>? ExpandedGroupKeys;
    }

    #endregion
    #region OnEnterRow (Direct Report Navigation)

    /// <summary>
    /// Enter or double-click on a report row: the row and its on-enter info (OnEnterData, same index as FullData's rows)
    /// go to the report's OnEnter handler. Choices it offers are listed and the chosen one runs; a sub-report opens in
    /// ProcessResult, a voucher in its modify screen, a master in its modify form (the choice list opens those of a known type).
    /// </summary>
    private void drillDownRow()
    {
        // Prefers the selected item over the current one; anything that is not a DataRowView ends
        // the drill-down.
        var row = (ReportDataGrid.SelectedItem ?? ReportDataGrid.CurrentItem) as DataRowView;
        if (row == null) return;
        // The row's position in FullData picks its OnEnterData entry; a row missing from FullData
        // or outside the OnEnterData range gives a null info, and the handler is still called with
        // it.
        int index = _viewModel.FullData?.Rows.IndexOf(row.Row) ?? -1;
        SROnEnterInfoDTO? info = index >= 0 && index < _viewModel.OnEnterData.Count ? _viewModel.OnEnterData[index] : null;
        var service = OnEnterActionService.Instance;
        // The current column's display index is passed, or 0 when there is no current column.
        var result = service.HandleRowEnter(_viewModel.RepID, _viewModel.RepOpt, info, row, ReportDataGrid.CurrentColumn?.DisplayIndex ?? 0);
        // A non-empty choice list shows the popup; a choice of 0 or less cancels, otherwise the
        // handler runs again with that choice and replaces result.
        bool chosen = result.Choices != null && result.Choices.Count > 0;
        if (chosen)
        {
            int choice = PopupService.Instance.ShowOnEnterChs(result.Choices, _viewModel.RepID, info, _viewModel.RepOpt).choice;
            if (choice <= 0) return;
            result = service.HandleRowEnterWithChoice(_viewModel.RepID, _viewModel.RepOpt, info, row, choice);
        }
        // The action is chosen in order: a sub-report when SubReportOptions is set, else voucher
        // edit when VchCode is positive, else master entry; a result with both set is treated as a
        // sub-report.
        var action = result.SubReportOptions != null ? OnEnterActionType.SubReport
            : result.VchCode > 0 ? OnEnterActionType.VoucherEdit : OnEnterActionType.MasterEntry;
        // Stops here when ProcessResult reports false.
        if (!service.ProcessResult(result, action)) return;
        // The master form opens here unless the user made a choice and the result carries a
        // positive MasterType; otherwise the type comes from MasterType, or from the master code
        // when MasterType is not positive.
        if (action == OnEnterActionType.VoucherEdit)
            openRowVoucher(result.VchCode);
        else if (action == OnEnterActionType.MasterEntry && !(chosen && result.MasterType > 0))
            MasterFormHelper.OpenModifyMasterForm(result.MasterType > 0 ? result.MasterType : MasterHelper.getMasterTypeFromCode(result.MasterCode),
                MasterHelper.masterCode2NameIfExist(result.MasterCode));
    }

    /// <summary>Opens voucher vchCode in its modify screen (as the party search does); back on the grid it is LastModifiedVchCode.</summary>
    private void openRowVoucher(long vchCode)
    {
        int vchType = 0;
        string vchNo = "";
        DateTime vchDate = DateTime.MinValue;
        // Fills type, number and date by ref; a failed lookup or a type of 0 returns without
        // opening anything.
        if (!VchHelper.getVchTypeNoDateFromVchCode(vchCode, ref vchType, ref vchNo, ref vchDate) || vchType == 0) return;
        // Payment, receipt, journal, contra and debit/credit notes open the double-entry voucher
        // screen, except that payment and receipt use the single-entry screen when
        // CompSettings.DoubleEntry is off. Stock journal has its own form, and every other type
        // opens CreateInvoice.
        Page page = vchType == VoucherConstants.PAYMENT || vchType == VoucherConstants.RECEIPT || vchType == VoucherConstants.JOURNAL || vchType == VoucherConstants.CONTRA || vchType == VoucherConstants.DR_NOTE || vchType == VoucherConstants.CR_NOTE
            ? (!CompSettings.DoubleEntry && (vchType == VoucherConstants.PAYMENT || vchType == VoucherConstants.RECEIPT) ? new CreateAccVchSingleEntry((short)vchType, 2, vchCode) : new CreateAccVchDoubleEntry((short)vchType, 2, vchCode))
            : vchType == VoucherConstants.STOCK_JOURNAL ? new frmStockJournalVch(2, vchCode) : new CreateInvoice((short)vchType, 2, vchCode);
        // The callback runs on return from the voucher page and records vchCode as
        // LastModifiedVchCode.
        Presentation.Services.NavigationService.Instance.NavigateToAndOnReturn(page, () => _viewModel.LastModifiedVchCode = vchCode);
    }

    /// <summary>
    /// Brush for summary sub-detail rows on the light theme.
    /// </summary>
    private static readonly System.Windows.Media.SolidColorBrush _summarySubDetailBrush
    = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(139, 69, 19));  // SaddleBrown

    /// <summary>
    /// Dark-theme counterpart of the sub-detail brush.
    /// </summary>
    private static readonly System.Windows.Media.SolidColorBrush _summarySubDetailBrushDark
        = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(234, 154, 98));

    /// <summary>
    /// Property bag of row values; it holds data only and has no behaviour.
    /// </summary>
    private class OnEnterRowInfo
    {
        public long VchCode { get; set; }
        public int VchType { get; set; }
        public long ControlCode { get; set; }
        public long RecordNo { get; set; }
        public long MasterCode { get; set; }
        public bool IsParent { get; set; }
        public int Int1 { get; set; }
        public int Int2 { get; set; }
        public int Int3 { get; set; }
        public long Long1 { get; set; }
        public long Long2 { get; set; }
        public int Var1 { get; set; }
        public int Var2 { get; set; }
        public bool Bool1 { get; set; }
        public DateTime Date1 { get; set; }
    }

    #endregion

    private void RefreshRowHeaderNumbers()
    {
        refreshRowHeaders();
    }

    /// <summary>
    /// UpdateLayout runs first so ScrollIntoView works against the refreshed layout; focus returns
    /// to the grid only when a row is selected.
    /// </summary>
    private void RefreshRowHeadersAndSelection()
    {
        refreshRowHeaders();
        ReportDataGrid.UpdateLayout();
        if (ReportDataGrid.SelectedIndex >= 0)
        {
            ReportDataGrid.ScrollIntoView(ReportDataGrid.Items[ReportDataGrid.SelectedIndex]);
            restoreFocusToGrid();
        }
    }

    private void ApplyColumnWidths()
    {
        // The report ID comes from RepOptionsVM first, then from the view model, and is 0 when
        // neither is available.
        int repID = _viewModel?.RepOptionsVM?.RepID ?? _viewModel?.RepID ?? 0;
        // Report 1208 gets uniform widths. Every other report auto-fits, then applies widths saved
        // in the database, and only then subscribes to width changes, so the auto-fit and restore
        // resizes happen before the handler is attached.
        if (repID == 1208)
            applyUniformColumnWidths();
        else
        {
            autoFitColumnWidths();
            restoreReportColumnWidthsFromDb();
            subscribeColumnWidthChanges();
        }
    }

    // ─── DrawText accepting pre-computed wrapped lines ─────────────────────────
    // Pre-measures the wrapped lines of every cell, sizes the row to the tallest
    // cell, draws the cell borders (filled when a brush is given) and black text.
    private static double DrawPdfRow(string[] texts, XFont[] fonts, double[] pads, XStringFormat[] aligns,
        XBrush? fill, double minHeight, bool borderEmpty, ref PdfRenderContext p)
    {
        // One line height, measured on "Ag" with the first font, is used for every column even
        // when the column fonts differ.
        double lineH = p.gfx.MeasureString("Ag", fonts[0]).Height;
        var allLines = new List<string>[p.headers.Count];
        int maxLines = 1;
        for (int i = 0; i < p.headers.Count; i++)
        {
            // An empty text gives a null line list, which means no text and, unless borderEmpty is
            // set, no border; the wrap width is the column width minus the pad minus 3.
            allLines[i] = string.IsNullOrEmpty(texts[i])
                ? null!
                : PdfExportHelpers.WrapTextToLines(p.gfx, texts[i], fonts[i], p.columnWidths[i] - pads[i] - 3);
            if (allLines[i] != null && allLines[i].Count > maxLines) maxLines = allLines[i].Count;
        }
        // Example: the tallest cell wraps to 3 lines with lineH 10, so the height is max(minHeight
        // 18, 34) = 34.
        double rowHeight = Math.Max(minHeight, maxLines * lineH + 4);

        double x = p.xStart;
        for (int i = 0; i < p.headers.Count; i++)
        {
            // When a fill brush is given it paints the cell background inside the bordered
            // rectangle.
            if (allLines[i] != null || borderEmpty)
            {
                if (fill is not null)
                    p.gfx.DrawRectangle(p.pen, fill, x, p.yPosition, p.columnWidths[i], rowHeight);
                else
                    p.gfx.DrawRectangle(p.pen, x, p.yPosition, p.columnWidths[i], rowHeight);
            }
            // Each wrapped line is drawn in black at yPosition + 2 + li × lineH, clipped to the
            // same width used for wrapping.
            if (allLines[i] != null)
                for (int li = 0; li < allLines[i].Count; li++)
                    p.gfx.DrawString(allLines[i][li], fonts[i], XBrushes.Black,
                        new XRect(x + pads[i], p.yPosition + 2 + li * lineH,
                            p.columnWidths[i] - pads[i] - 3, lineH), aligns[i]);
            x += p.columnWidths[i];
        }
        // Advancing yPosition through the ref context is what lets the next row start below this
        // one; the height is also returned to the caller.
        p.yPosition += rowHeight;
        return rowHeight;
    }

    // ─── Header row — drawn with the header brush ─────────────────────────────
    private static void DrawPdfHeaderRow(ref PdfRenderContext p)
    {
        // A null header becomes "Column" plus its 1-based index (for example "Column3"), so header
        // cells always have text.
        var cols = new string[p.headers.Count];
        for (int i = 0; i < p.headers.Count; i++)
            cols[i] = p.headers[i].Header?.ToString() ?? $"Column{i + 1}";
        // Draws the header with the header font in every column, a pad of 3, the column
        // alignments, the header brush, a minimum height of 18, and borders on every cell.
        DrawPdfRow(cols, Enumerable.Repeat(p.headerFont, p.headers.Count).ToArray(),
            Enumerable.Repeat(3.0, p.headers.Count).ToArray(),
            p.colAlignments, p.headerBrush, 18, true, ref p);
    }

    // ─── Balance row ───────────────────────────────────────────────────────────
    // lastRenderedBalance is the running bal value set during row rendering.
    // The balance sign (Dr/Cr) is derived using the same bal < -0.001 / > 0.001
    // convention used in the DataRow formatter, not the debitBal/creditBal switch.
    private static void DrawPdfBalanceRow(XGraphics g, string label, ref PdfRenderContext p)
    {
        double x = p.xStart;

        // Falls back to 2 decimals when CurDecimal is not positive.
        int dec = CompSettings.CurDecimal > 0 ? CompSettings.CurDecimal : 2;

        // Determine Dr/Cr from running balance — matches the > 0.001 / < -0.001 convention
        string balSuffix = p.lastRenderedBalance < -0.001 ? " Dr"
                         : p.lastRenderedBalance > 0.001 ? " Cr" : "";
        // A balance of exactly 0 prints nothing; otherwise the absolute value is formatted and the
        // suffix appended, so -1500.5 prints as 1500.5 formatted plus " Dr". A value between
        // -0.001 and 0.001 that is not zero prints with no suffix.
        string balStr = p.lastRenderedBalance == 0.0
            ? ""
            : CommonFnc.formatNum(Math.Abs(p.lastRenderedBalance), 15, dec, isCur: true) + balSuffix;

        // Totals that are exactly 0 print as blank cells.
        string totDrStr = p.totalDebit == 0.0 ? "" : CommonFnc.formatNum(p.totalDebit, 15, dec, isCur: true);
        string totCrStr = p.totalCredit == 0.0 ? "" : CommonFnc.formatNum(p.totalCredit, 15, dec, isCur: true);

        for (int i = 0; i < p.headers.Count; i++)
        {
            // Every cell gets a 14-high border, whether or not it has a value.
            g.DrawRectangle(p.pen, x, p.yPosition, p.columnWidths[i], 14);
            string val = "";
            // The label goes in the account column, or in column 0 when there is no account index;
            // the debit, credit and balance indexes are checked after that, in that order.
            if (i == p.bdCfAccountIdx || (p.bdCfAccountIdx < 0 && i == 0)) val = label;
            else if (i == p.bdCfDebitIdx) val = totDrStr;
            else if (i == p.bdCfCreditIdx) val = totCrStr;
            else if (i == p.bdCfBalanceIdx) val = balStr;
            if (!string.IsNullOrEmpty(val))
            {
                var fmt = p.colAlignments[i];
                // Right or center aligned cells get a padding of 3, all others 5
                double padX = fmt == XStringFormats.TopRight || fmt == XStringFormats.TopCenter ? 3 : 5;
                // The text box is the column width minus 6, and 12 high, starting 2 below the row
                // top.
                var r = new XRect(x + padX, p.yPosition + 2, p.columnWidths[i] - 6, 12);
                g.DrawString(val, p.dataBoldFont, XBrushes.Black, r, fmt);
            }
            x += p.columnWidths[i];
        }
        // The balance row always advances by a fixed 14, with no text wrapping.
        p.yPosition += 14;
    }

    /// <summary>
    /// Maps long colour keys to replacement colours for dark-theme rows; the trailing comment on
    /// each entry gives its key as RGB, and several keys share the same replacement.
    /// </summary>
    private static readonly Dictionary<long, System.Windows.Media.Color> _darkRowColors = new()
    {
        // ── Black → near-white ────────────────────────────────────────────────
        { 0x000002L, System.Windows.Media.Color.FromRgb(232, 232, 232) },  // RGB(2,0,0)
        { 0x272727L, System.Windows.Media.Color.FromRgb(232, 232, 232) },  // RGB(39,39,39)

        // ── Red → soft red ────────────────────────────────────────────────────
        { 0x0000FFL, System.Windows.Media.Color.FromRgb(255, 107, 107) },  // RGB(255,0,0) pure red
        { 0x000040L, System.Windows.Media.Color.FromRgb(217, 140, 140) },  // RGB(64,0,0) dark red
        { 0x5555C3L, System.Windows.Media.Color.FromRgb(232, 148, 148) },  // RGB(195,85,85)
        { 0x7575FFL, System.Windows.Media.Color.FromRgb(255, 160, 160) },  // RGB(255,117,117)

        // ── Blue → bright blue ────────────────────────────────────────────────
        { 0xFF0000L, System.Windows.Media.Color.FromRgb(123, 158, 255) },  // RGB(0,0,255) pure blue

        // ── Green → bright green ──────────────────────────────────────────────
        { 0x008000L, System.Windows.Media.Color.FromRgb(76, 217, 100) },  // RGB(0,128,0) dark green
        { 0x2F5E00L, System.Windows.Media.Color.FromRgb(76, 217, 139) },  // RGB(0,94,47)
        { 0x3F007DL, System.Windows.Media.Color.FromRgb(255, 77, 166) },  // RGB(125,0,63)

        // ── Orange ────────────────────────────────────────────────────────────
        { 0x0080FFL, System.Windows.Media.Color.FromRgb(255, 170, 85) },  // RGB(255,128,0)
        { 0x006BD7L, System.Windows.Media.Color.FromRgb(255, 170, 85) },  // RGB(215,107,0)
        { 0x0937A6L, System.Windows.Media.Color.FromRgb(240, 128, 80) },  // RGB(166,55,9)

        // ── Brown ─────────────────────────────────────────────────────────────
        { 0x13458BL, System.Windows.Media.Color.FromRgb(224, 160, 112) },  // RGB(139,69,19)
        { 0x134889L, System.Windows.Media.Color.FromRgb(224, 160, 112) },  // RGB(137,72,19)
    };

}
