using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Presentation.Controls;
using Presentation.Interfaces;
using Presentation.Services;
using Presentation.ViewModels;
using Presentation.ViewModels.Reports;
using Microsoft.Win32;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace Presentation.Views.Reports
{
    /// <summary>
    /// The report grid page (the main piece, beside its other pieces and
    /// the .xaml). Shows the rows of a ReportGridViewModel, one column per column
    /// definition, and goes back when the view model asks to close.
    /// </summary>
    public partial class ReportGridView : Page, IExportable
    {
        private readonly ReportGridViewModel _viewModel;
        private int _lastFocusedRowIndex = -1;
        /// <summary>Set when this grid changed data shown by the report it was opened from; that report reloads when shown again.</summary>
        private bool _pendingParentRefresh;

        /// <summary>The date filter the next opened report starts on (set by the dashboard).</summary>
        private static DateFilterKey? s_savedDateFilterKey;
        /// <summary>Set when an IMS upload opened its error list; the grid shown again next (the IMS report) then reloads.</summary>
        private static bool s_pendingIMSRefresh;
        private bool _shownBefore;

        public ReportGridView(ReportGridViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = viewModel;
            buildColumns();
            if (viewModel != null)
            {
                viewModel.PropertyChanged += viewModel_PropertyChanged;
                viewModel.RequestClose += (s, e) => { if (Presentation.Services.NavigationService.Instance.CanGoBack) Presentation.Services.NavigationService.Instance.GoBack(); };
                btnUploadIMS.Visibility = shownIf(viewModel.OnUploadIMS);
                btnDownloadIMS.Visibility = shownIf(viewModel.OnDownloadIMS);
                btnGenerateGSTR2B.Visibility = shownIf(viewModel.OnGenerateGSTR2B);
                btnIMSSummary.Visibility = shownIf(viewModel.OnIMSSummary);
            }
            PreviewKeyDown += reportGridView_PreviewKeyDown;
            // Esc goes back: the caller's OnBackNavigation runs, then RequestClose and PostCloseAction.
            KeyDown += (s, e) => { if (e.Key == Key.Escape && _viewModel != null) { e.Handled = true; _viewModel.Close(true); } };
            ReportDataGrid.SelectionChanged += (s, e) =>
            {
                if (_viewModel == null) return;
                _viewModel.SelectedItem = ReportDataGrid.SelectedItem;
                _viewModel.SelectedItems = ReportDataGrid.SelectedItems.Cast<object>().ToList();
            };
            Unloaded += (s, e) =>
            {
                if (!_pendingParentRefresh) return;
                _pendingParentRefresh = false;
                var parent = Presentation.Services.NavigationService.Instance.CurrentContent as ReportGridView;
                if (parent != null && parent != this && parent._viewModel?.RepOptionsVM != null && !parent._viewModel.DataSuppliedByCaller)
                    _ = parent._viewModel.LoadDataAsync(parent._viewModel.RepOptionsVM);
            };
            Loaded += (s, e) =>
            {
                if (s_pendingIMSRefresh && _shownBefore && _viewModel?.RepOptionsVM != null && !_viewModel.DataSuppliedByCaller)
                {
                    s_pendingIMSRefresh = false;
                    _ = _viewModel.LoadDataAsync(_viewModel.RepOptionsVM);
                }
                _shownBefore = true;
                restoreFocusToGrid();
            };
        }

        private static Visibility shownIf(Action callback) => callback != null ? Visibility.Visible : Visibility.Collapsed;

        private void uploadIMS_Click(object sender, RoutedEventArgs e) => _viewModel?.OnUploadIMS?.Invoke();
        private void downloadIMS_Click(object sender, RoutedEventArgs e) => _viewModel?.OnDownloadIMS?.Invoke();
        private void generateGSTR2B_Click(object sender, RoutedEventArgs e) => _viewModel?.OnGenerateGSTR2B?.Invoke();
        private void imsSummary_Click(object sender, RoutedEventArgs e) => _viewModel?.OnIMSSummary?.Invoke();

        /// <summary>
        /// F4 updates the IMS status of the selected rows, else reconciles a ledger entry, sets a bank entry's clearing date or
        /// clears a pending reference (each only on its own reports); Enter on a row of an error list modifies its voucher,
        /// on a row of another report hands the row to the report's OnEnter handler (enterRow).
        /// </summary>
        private void reportGridView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (_viewModel == null || Keyboard.Modifiers != ModifierKeys.None) return;
            if (e.Key == Key.F4 && _viewModel.OnUpdateIMSStatus != null)
            {
                e.Handled = true;
                _viewModel.OnUpdateIMSStatus();
            }
            else if (e.Key == Key.F4)
                e.Handled = actionOnKeyDownLedgerReconcile() || actionOnKeyDownBankRecoClearEntry() || actionOnKeyDownClearPendingRef();
            else if (e.Key == Key.Enter && ReportDataGrid.IsKeyboardFocusWithin)
            {
                e.Handled = true;
                enterRow();
            }
        }

        private void enterRow()
        {
            if (_viewModel.OnModifyReturnCallback != null) modifyRowVoucher();
            else drillDownRow();
        }

        /// <summary>A double-click on a row does what Enter on it does.</summary>
        private void reportDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (_viewModel != null && ItemsControl.ContainerFromElement(ReportDataGrid, e.OriginalSource as DependencyObject) is DataGridRow)
                enterRow();
        }

        /// <summary>
        /// A row with a voucher code opens that voucher for modification; back on the grid the code is kept as
        /// LastModifiedVchCode and the caller's OnModifyReturnCallback rechecks it. A row without one (an error
        /// list of the voucher being entered) leaves the modification to OnModifyReturnCallback.
        /// </summary>
        private void modifyRowVoucher()
        {
            var row = (ReportDataGrid.SelectedItem ?? ReportDataGrid.CurrentItem) as DataRowView;
            if (row == null) return;
            long vchCode = getHiddenLong(row, row.Row.Table, "_VchCode");
            if (vchCode <= 0)
            {
                _viewModel.OnModifyReturnCallback();
                return;
            }
            int vchType = 0;
            string vchNo = "";
            DateTime vchDate = DateTime.MinValue;
            if (!Controller.Helpers.VchHelper.getVchTypeNoDateFromVchCode(vchCode, ref vchType, ref vchNo, ref vchDate) || !Controller.Helpers.CommonFnc.invVch(vchType))
                return;
            Presentation.Services.NavigationService.Instance.NavigateToAndOnReturn(new CreateInvoice((short)vchType, 2, vchCode), () =>
            {
                _viewModel.LastModifiedVchCode = vchCode;
                _viewModel.OnModifyReturnCallback?.Invoke();
            });
        }

        public static void SaveDateFilterKey(DateFilterKey key)
        {
            s_savedDateFilterKey = key;
        }

        public static void SetPendingIMSRefresh()
        {
            s_pendingIMSRefresh = true;
        }

        /// <summary>Closes the popups this grid opened (PopupForms of the page).</summary>
        public void CloseAllPopups()
        {
            foreach (Window w in Application.Current.Windows.OfType<Window>().Where(w => w.Owner != null && w.IsVisible && !(w is MainWindow)).ToList())
                w.Close();
        }

        private void viewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ReportGridViewModel.ReportData)) buildColumns();
        }

        /// <summary>One column per column definition; hidden metadata columns (names starting with _) are not shown.</summary>
        private void buildColumns()
        {
            ReportDataGrid.Columns.Clear();
            DataTable table = _viewModel?.FullData;
            if (table == null) return;
            var defs = _viewModel.ColumnDefinitions;
            if (defs != null && defs.Count > 0)
            {
                foreach (var d in defs)
                {
                    if (!table.Columns.Contains(d.ColumnName)) continue;
                    ReportDataGrid.Columns.Add(new DataGridTextColumn
                    {
                        Header = d.Header ?? d.ColumnName,
                        Binding = new Binding(bindingPath(d.ColumnName)),
                        Width = d.Width > 0 ? new DataGridLength(d.Width) : DataGridLength.Auto
                    });
                }
                ApplyColumnWidths();
                return;
            }
            foreach (DataColumn c in table.Columns)
            {
                if (c.ColumnName.StartsWith("_")) continue;
                ReportDataGrid.Columns.Add(new DataGridTextColumn { Header = c.Caption, Binding = new Binding(bindingPath(c.ColumnName)) });
            }
            ApplyColumnWidths();
        }

        /// <summary>
        /// Binding path of a data column: the plain column name (the exports read the cell by it), or
        /// the indexer form for names a property path cannot hold.
        /// </summary>
        private static string bindingPath(string columnName) =>
            System.Text.RegularExpressions.Regex.IsMatch(columnName, "^[A-Za-z_][A-Za-z0-9_]*$") ? columnName : "[" + columnName + "]";

        private string reportTitle()
        {
            string t = _viewModel?.TopMenu?.FirstOrDefault()?.TitleText;
            if (string.IsNullOrEmpty(t)) t = _viewModel?.ReportHeaderLine1;
            return string.IsNullOrEmpty(t) ? "Report" : t;
        }

        private static string safeFileName(string name)
        {
            foreach (char c in System.IO.Path.GetInvalidFileNameChars()) name = name.Replace(c, '_');
            return name;
        }

        /// <summary>The shown columns with the cell text of every shown row, in grid order.</summary>
        private List<DataGridColumn> shownColumns()
        {
            return ReportDataGrid.Columns.Where(c => c.Visibility == Visibility.Visible).OrderBy(c => c.DisplayIndex).ToList();
        }

        /// <summary>The data column a grid column shows ("" for one bound to none).</summary>
        private static string columnName(DataGridColumn col) => ((col as DataGridBoundColumn)?.Binding as Binding)?.Path?.Path?.Trim('[', ']') ?? "";

        private static string cellText(DataRowView row, DataGridColumn col)
        {
            var bound = col as DataGridBoundColumn;
            var path = (bound?.Binding as Binding)?.Path?.Path;
            if (string.IsNullOrEmpty(path)) return "";
            string name = path.Trim('[', ']');
            if (!row.Row.Table.Columns.Contains(name)) return "";
            object v = row[name];
            if (v == null || v is DBNull) return "";
            if (v is DateTime d) return d.ToString("dd-MM-yyyy");
            return Convert.ToString(v);
        }

        /// <summary>Exports the shown rows with the report's header lines as a CSV file that Excel opens (ExportToCsvFile).</summary>
        public void ExportToExcel()
        {
            var dlg = new SaveFileDialog { Filter = "CSV for Excel (*.csv)|*.csv", FileName = safeFileName(reportTitle()) + ".csv" };
            if (dlg.ShowDialog() != true) return;
            ExportToCsvFile(dlg.FileName);
            PopupService.Instance.ShowInfo("Export", "Report exported to " + dlg.FileName);
        }

        public void ExportToPdf()
        {
            var dlg = new SaveFileDialog { Filter = "PDF (*.pdf)|*.pdf", FileName = safeFileName(reportTitle()) + ".pdf" };
            if (dlg.ShowDialog() != true) return;
            writePdf(dlg.FileName);
            PopupService.Instance.ShowInfo("Export", "Report exported to " + dlg.FileName);
        }

        /// <summary>
        /// Writes the shown rows as a PDF table (landscape A4): the title lines, then a header row on
        /// every page and one row per grid row, then the totals row (TotalRow) in bold, columns scaled to the page width.
        /// </summary>
        private void writePdf(string filePath)
        {
            List<DataGridColumn> cols = shownColumns();
            if (cols.Count == 0) return;
            Controller.Printing.Services.PrintingService.ensureFonts();
            var reportHeader = new Controller.Printing.Services.PrintingService();
            var doc = new PdfDocument();
            doc.Info.Title = reportTitle();
            var titleFont = new XFont("Arial", 12, XFontStyleEx.Bold);
            var p = new PdfRenderContext
            {
                headers = cols,
                headerFont = new XFont("Arial", 8, XFontStyleEx.Bold),
                dataFont = new XFont("Arial", 8, XFontStyleEx.Regular),
                dataBoldFont = new XFont("Arial", 8, XFontStyleEx.Bold),
                headerBrush = XBrushes.LightGray,
                pen = new XPen(XColors.Gray, 0.5),
                xStart = 20,
                bdCfAccountIdx = -1, bdCfDebitIdx = -1, bdCfCreditIdx = -1, bdCfBalanceIdx = -1
            };
            p.colAlignments = cols.Select(c => XStringFormats.TopLeft).ToArray();
            var rows = ReportDataGrid.Items.OfType<DataRowView>().ToList();
            string[] totals = _viewModel?.TotalRow(cols.Select(columnName).ToList());
            int rowIdx = 0;
            do
            {
                PdfPage page = doc.AddPage();
                page.Size = PdfSharp.PageSize.A4;
                page.Orientation = PdfSharp.PageOrientation.Landscape;
                using (XGraphics gfx = XGraphics.FromPdfPage(page))
                {
                    p.gfx = gfx;
                    if (p.columnWidths == null)
                        p.columnWidths = CalculateColumnWidths(cols, page.Width.Point - 40, null, null, gfx, p.headerFont, p.dataFont);
                    // The report header saved for the reports (first or continued page) stands above the title.
                    p.yPosition = reportHeader.drawReportHeader(gfx, p.dataFont, 20, 20, page.Width.Point - 40, doc.PageCount == 1, true);
                    gfx.DrawString(reportTitle(), titleFont, XBrushes.Black, new XRect(20, p.yPosition, page.Width.Point - 40, 16), XStringFormats.TopCenter);
                    p.yPosition += 18;
                    foreach (string line in new[] { _viewModel?.ReportHeaderLine2, _viewModel?.ReportHeaderLine3 }.Where(l => !string.IsNullOrEmpty(l)))
                    {
                        gfx.DrawString(line, p.dataFont, XBrushes.Black, new XRect(20, p.yPosition, page.Width.Point - 40, 12), XStringFormats.TopCenter);
                        p.yPosition += 12;
                    }
                    p.yPosition += 4;
                    DrawPdfHeaderRow(ref p);
                    while (rowIdx < rows.Count && p.yPosition < page.Height.Point - 40)
                    {
                        string[] texts = cols.Select(c => cellText(rows[rowIdx], c)).ToArray();
                        DrawPdfRow(texts, Enumerable.Repeat(p.dataFont, cols.Count).ToArray(), Enumerable.Repeat(3.0, cols.Count).ToArray(),
                            p.colAlignments, null, 14, false, ref p);
                        rowIdx++;
                    }
                    if (rowIdx == rows.Count && totals != null && p.yPosition < page.Height.Point - 40)
                    {
                        DrawPdfRow(totals, Enumerable.Repeat(p.dataBoldFont, cols.Count).ToArray(), Enumerable.Repeat(3.0, cols.Count).ToArray(),
                            p.colAlignments, null, 14, false, ref p);
                        totals = null;
                    }
                }
            } while (rowIdx < rows.Count || totals != null);
            doc.Save(filePath);
        }

        public void PrintReport()
        {
            var dlg = new PrintDialog();
            if (dlg.ShowDialog() != true) return;
            // The saved report header's lines in its colour, then the grid as shown.
            // The saved report header's lines in its colour, then every row of the report (not only those on screen)
            // in the shown columns, over as many pages as they take.
            var header = new Controller.Printing.Services.PrintingService().reportHeaderLines(true, dlg.PrintableAreaWidth > dlg.PrintableAreaHeight, out int colour);
            var (r, g, b) = frmConfigPrintReportsViewModel.ColorCodes.colorParts(colour);
            var printed = new System.Windows.Documents.FlowDocument { PageWidth = dlg.PrintableAreaWidth, PageHeight = dlg.PrintableAreaHeight, ColumnWidth = dlg.PrintableAreaWidth, FontSize = 10, PagePadding = new Thickness(30) };
            foreach (string line in header)
                printed.Blocks.Add(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run(line)) { TextAlignment = TextAlignment.Center, Margin = new Thickness(0), Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(r, g, b)) });
            List<DataGridColumn> cols = shownColumns();
            var table = new System.Windows.Documents.Table { CellSpacing = 0 };
            var group = new System.Windows.Documents.TableRowGroup();
            void addRow(IEnumerable<string> texts, bool bold)
            {
                var row = new System.Windows.Documents.TableRow();
                foreach (string text in texts)
                    row.Cells.Add(new System.Windows.Documents.TableCell(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run(text ?? "")) { Margin = new Thickness(2) }) { FontWeight = bold ? FontWeights.Bold : FontWeights.Normal });
                group.Rows.Add(row);
            }
            addRow(cols.Select(c => Convert.ToString(c.Header)), true);
            foreach (DataRowView row in ReportDataGrid.Items.OfType<DataRowView>()) addRow(cols.Select(c => cellText(row, c)), false);
            string[] totals = _viewModel?.TotalRow(cols.Select(columnName).ToList());
            if (totals != null) addRow(totals, true);
            table.RowGroups.Add(group);
            printed.Blocks.Add(table);
            dlg.PrintDocument(((System.Windows.Documents.IDocumentPaginatorSource)printed).DocumentPaginator, reportTitle());
        }

        /// <summary>Writes the report as a PDF in the temp folder and opens the mail page with it attached.</summary>
        public void ExportAndEmail()
        {
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), safeFileName(reportTitle()) + ".pdf");
            writePdf(file);
            if (_viewModel != null) _viewModel.IsEmailed = true;
            var mail = new frmDirectMail();
            if (mail.DataContext is frmDirectMailViewModel mvm)
            {
                mvm.ExternalAttachment = file;
                mvm.AttachmentFileName = System.IO.Path.GetFileName(file);
            }
            Presentation.Services.NavigationService.Instance.NavigateTo(mail);
        }

        /// <summary>Numbers the rows in the row headers (1, 2, ...) in their shown order.</summary>
        private void refreshRowHeaders()
        {
            for (int i = 0; i < ReportDataGrid.Items.Count; i++)
            {
                var row = ReportDataGrid.ItemContainerGenerator.ContainerFromIndex(i) as DataGridRow;
                if (row != null) row.Header = (i + 1).ToString();
            }
        }

        // Hidden metadata columns (_VchCode, _Long1, ...) of a report row; a missing column or DBNull gives the default.
        private static object getHiddenValue(DataRowView row, DataTable table, string column)
        {
            if (row == null || table == null || !table.Columns.Contains(column)) return null;
            object v = row.Row[column];
            return v is DBNull ? null : v;
        }

        private static long getHiddenLong(DataRowView row, DataTable table, string column)
        {
            object v = getHiddenValue(row, table, column);
            return v == null ? 0L : Convert.ToInt64(v);
        }

        private static int getHiddenInt(DataRowView row, DataTable table, string column)
        {
            object v = getHiddenValue(row, table, column);
            return v == null ? 0 : Convert.ToInt32(v);
        }

        private static double getHiddenDouble(DataRowView row, DataTable table, string column)
        {
            object v = getHiddenValue(row, table, column);
            return v == null ? 0d : Convert.ToDouble(v);
        }

        private static bool getHiddenBool(DataRowView row, DataTable table, string column)
        {
            object v = getHiddenValue(row, table, column);
            return v != null && Convert.ToBoolean(v);
        }

        private static DateTime getHiddenDate(DataRowView row, DataTable table, string column)
        {
            object v = getHiddenValue(row, table, column);
            return v == null ? DateTime.MinValue : Convert.ToDateTime(v);
        }

        private static string getHiddenString(DataRowView row, DataTable table, string column)
        {
            object v = getHiddenValue(row, table, column);
            return v == null ? "" : Convert.ToString(v);
        }

        private int getCurrentRowIndex()
        {
            return ReportDataGrid.SelectedIndex;
        }

        private void restoreFocusToGrid()
        {
            if (ReportDataGrid.Items.Count == 0) return;
            int idx = _lastFocusedRowIndex >= 0 ? Math.Min(_lastFocusedRowIndex, ReportDataGrid.Items.Count - 1) : 0;
            ReportDataGrid.SelectedIndex = idx;
            ReportDataGrid.ScrollIntoView(ReportDataGrid.Items[idx]);
            ReportDataGrid.Focus();
        }
    }

    /// <summary>The state the PDF row painters of ReportGridView share while one PDF is written.</summary>
    internal struct PdfRenderContext
    {
        public XGraphics gfx;
        public List<DataGridColumn> headers;
        public double[] columnWidths;
        public XStringFormat[] colAlignments;
        public XFont headerFont;
        public XFont dataFont;
        public XFont dataBoldFont;
        public XBrush headerBrush;
        public XPen pen;
        public double xStart;
        public double yPosition;
        public double totalDebit;
        public double totalCredit;
        public double lastRenderedBalance;
        public int bdCfAccountIdx;
        public int bdCfDebitIdx;
        public int bdCfCreditIdx;
        public int bdCfBalanceIdx;
    }

    internal static class PdfExportHelpers
    {
        /// <summary>Splits text into lines no wider than maxWidth in the given font, breaking at spaces (or inside a word too long for a line).</summary>
        public static List<string> WrapTextToLines(XGraphics gfx, string text, XFont font, double maxWidth)
        {
            var lines = new List<string>();
            foreach (string para in text.Replace("\r", "").Split('\n'))
            {
                string line = "";
                foreach (string word in para.Split(' '))
                {
                    string candidate = line.Length == 0 ? word : line + " " + word;
                    if (gfx.MeasureString(candidate, font).Width <= maxWidth || line.Length == 0 && word.Length <= 1)
                    {
                        line = candidate;
                        continue;
                    }
                    if (line.Length > 0) lines.Add(line);
                    line = word;
                    while (line.Length > 1 && gfx.MeasureString(line, font).Width > maxWidth)
                    {
                        int cut = line.Length - 1;
                        while (cut > 1 && gfx.MeasureString(line.Substring(0, cut), font).Width > maxWidth) cut--;
                        lines.Add(line.Substring(0, cut));
                        line = line.Substring(cut);
                    }
                }
                lines.Add(line);
            }
            return lines;
        }
    }
}
