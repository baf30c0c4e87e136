/*
 * Code-behind for a page where the user picks voucher series and a freeze-till date for each, in a
 * 50-row grid with a fixed row-number column, a series catalogue column and a date column. The
 * constructor builds the grid and its editors, wires the text-change and edit-permission events,
 * preloads any existing entries and hands validateGrid to the view model as ValidateBeforeSave.
 * Entering a series fills that row's date, and the edit-permission check cancels with a warning
 * unless the row has a series and a date inside the current financial year. GetSelectedSeriesData
 * turns non-blank rows into DTOs, resolving codes through the view model's name-to-code map, and
 * validateGrid checks those DTOs for unknown series, missing or out-of-year dates and duplicates.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Presentation;
using Presentation.Controls;
using Presentation.Data;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class frmDataFreezeSelected : Page
    {
        /// <summary>
        /// Fixed number of grid rows; SetData and GetSelectedSeriesData never go past it, so
        /// entries beyond the 50th are dropped.
        /// </summary>
        private const int ROW_COUNT = 50;
        private readonly frmDataFreezeSelectedViewModel viewModel;

        // Column indexes inside grid.
        private const int COL_SN = 0;
        private const int COL_SERIES = 1;
        private const int COL_DATE = 2;

        /// <summary>
        /// Shorthand with voucher type 0 and no preloaded entries.
        /// </summary>
        public frmDataFreezeSelected(string voucherTypeName)
            : this(voucherTypeName, 0, null) { }

        public frmDataFreezeSelected(string voucherTypeName, int vchType,
            IList<SeriesWiseFrzeDTO> existing)
        {
            InitializeComponent();
            ThemeManager.Attach(this);

            viewModel = new frmDataFreezeSelectedViewModel(voucherTypeName, vchType);
            DataContext = viewModel;

            setupGrid();
            GrdSeriesData.MyGridTextChanged += GrdSeriesData_MyGridTextChanged;
            GrdSeriesData.MyCanEditCol += GrdSeriesData_MyCanEditCol;

            // Preloading runs after setupGrid has added the rows, because SetData writes into
            // cells that must already exist.
            if (existing != null && existing.Count > 0)
                SetData(existing);

            // The grid belongs to this page, so the view model receives the page's validation as a
            // delegate instead of reading the grid itself.
            viewModel.ValidateBeforeSave = validateGrid;

            // Set focus to first cell when page becomes visible
            this.IsVisibleChanged += (s, e) =>
            {
                // IsVisibleChanged also fires when the page is hidden; focus is moved only on the
                // change to visible.
                if ((bool)e.NewValue)
                {
                    focusFirstCell();
                }
            };
        }

        private void focusFirstCell()
        {
            // Focus is deferred at Background priority so it runs after pending layout and
            // rendering; the inner DataGrid gets keyboard focus last, taking it from the BusyGrid
            // itself.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                GrdSeriesData.Focus();
                Keyboard.Focus(GrdSeriesData);

                // Also focus the grid cells
                var innerDataGrid = findVisualChild<DataGrid>(GrdSeriesData);
                if (innerDataGrid != null)
                {
                    Keyboard.Focus(innerDataGrid);
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void setupGrid()
        {
            // The one fixed column is the row-number column on the left.
            GrdSeriesData.FixedCols = 1;
            GrdSeriesData.GridWidth = 558;
            GrdSeriesData.GridHeight = 298;


            // The first definition only describes the row-number column: LoadColumns receives the
            // definitions from index 1 on (two of the three), and column 0 is set up through
            // SetColumnHeader and SetColumnWidth. A null option list becomes an empty list.
            var colDefs = new List<GridColDef>
            {
                new GridColDef { Name = "#",             Width = 50  },
                new GridColDef { Name = "Voucher Series", Width = 328, EditorType = "QuaraNex",
                                 Hint = "Select Series",             HasList = true,  BoxType = (int)TextBoxCat.Catalogue,
                                 ShowListAtStartup = true,
                                 FixedListItems = viewModel.VoucherSeriesOptions ?? new List<string>() },
                new GridColDef { Name = "Freeze till Date", Width = 180, EditorType = "QuaraNex",
                                 Hint = "DD-MM-YYYY",                HasList = false, BoxType = (int)TextBoxCat.Date },
            };

            GrdSeriesData.AddRows(ROW_COUNT);

            GrdSeriesData.LoadColumns(colDefs.GetRange(1, colDefs.Count - 1));
            GrdSeriesData.SetColumnHeader(0, "#");
            GrdSeriesData.SetColumnWidth(0, 50);

            // Row numbers.
            for (int i = 0; i < ROW_COUNT; i++)
                GrdSeriesData.SetGridText(i, COL_SN, (i + 1).ToString());

            var txtVoucherSeries = new QuaraNex { Hint = "Select Series", BoxType = (int)TextBoxCat.Catalogue };
            // Editor-level knobs that affect popup interaction.
            txtVoucherSeries.MaxElmt = 20;
            txtVoucherSeries.ShowListAtStartup = true;
            // Forward keyboard Enter to show the dropdown when Catalogue
            // editor is empty.
            txtVoucherSeries.PreviewKeyDown += (s, ev) =>
            {
                // Enter on an empty series editor whose list is hidden forces the list open and
                // consumes the key; with text present or the list already showing, Enter goes
                // through to the editor's own handling.
                if (ev.Key != Key.Return && ev.Key != Key.Return) return;
                if (!string.IsNullOrEmpty(txtVoucherSeries.Text)) return;
                var lb = txtVoucherSeries.GetListBox();
                if (lb != null && lb.IsVisible) return;
                txtVoucherSeries.ForceShowList();
                ev.Handled = true;
            };

            var txtFreezeDate = new QuaraNex { Hint = "DD-MM-YYYY", BoxType = (int)TextBoxCat.Date };
            // Ten characters fits the DD-MM-YYYY format exactly.
            txtFreezeDate.MaxChar = 10;
            // Editors are passed in column order, the series editor first and then the date
            // editor.
            GrdSeriesData.AssignEditors(new List<QuaraNex> { txtVoucherSeries, txtFreezeDate });

            // When a Catalogue cell is active but not being edited,
            // Enter opens its dropdown.
            GrdSeriesData.PreviewKeyDown += GrdSeriesData_NavEnterOpensDropdown;
        }

        /// <summary>
        /// When the active cell is on col 1 (Voucher Series, Catalogue)
        /// and no editor is open, Enter raises a synthetic TextComposition
        /// on the inner DataGrid so the grid opens the editor and shows
        /// the list.
        /// </summary>
        private void GrdSeriesData_NavEnterOpensDropdown(object sender, KeyEventArgs ev)
        {
            if (ev.Key != Key.Return && ev.Key != Key.Return) return;
            // CurrentEditCol is negative when no editor is open.
            if (GrdSeriesData.CurrentEditCol >= 0) return; // already editing
            // Display column minus fixed columns gives the data column: with one fixed column,
            // display column 1 maps to 0, the series column.
            if (GrdSeriesData.CurrentDisplayCol - GrdSeriesData.FixedCols != 0) return; // col 1 only

            var dg = findVisualChild<DataGrid>(GrdSeriesData);
            if (dg == null) return;

            // Raising a single space as PreviewTextInput on the DataGrid imitates typing into the
            // cell; marking Enter handled keeps the grid's default Enter handling from running as
            // well.
            var tc = new TextCompositionEventArgs(
                InputManager.Current.PrimaryKeyboardDevice,
                new TextComposition(InputManager.Current, dg, " "))
            {
                RoutedEvent = UIElement.PreviewTextInputEvent,
            };
            dg.RaiseEvent(tc);
            ev.Handled = true;
        }

        /// <summary>
        /// Depth-first search returning the first descendant of type T, testing each child before
        /// its subtree; returns null for a null parent or when nothing matches.
        /// </summary>
        private static T findVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null) return null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T t) return t;
                var found = findVisualChild<T>(child);
                if (found != null) return found;
            }
            return null;
        }

        private void GrdSeriesData_MyGridTextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            // Default the Date column whenever the user enters a voucher
            // series: the date of the last voucher in that series, else the
            // current financial year's date.
            if (e.p_Col != COL_SERIES) return;
            if (string.IsNullOrWhiteSpace(e.p_Contents)) return;

            // The trimmed name is the lookup key; when the map is null or lacks the name,
            // seriesCode stays 0 and no voucher lookup happens.
            string seriesName = e.p_Contents.Trim();
            int seriesCode = 0;
            viewModel.SeriesNameToCode?.TryGetValue(seriesName, out seriesCode);

            DateTime date = CompSettings.CurFY;
            if (seriesCode > 0)
            {
                try
                {
                    // An exception from the lookup, a null result or a result carrying
                    // DateTime.MinValue all leave the CurFY fallback in place.
                    var last = VchHelper.getLastVchInSeries(seriesCode, true, true);
                    if (last != null && last.Date != DateTime.MinValue)
                        date = last.Date;
                }
                catch
                {
                    // Keep the CurFY default.
                }
            }

            // The chosen date always overwrites that row's Date cell, including a date the user
            // had already typed there.
            GrdSeriesData.SetGridText(e.p_Row, COL_DATE, date.ToString("dd-MM-yyyy"));
        }

        private void GrdSeriesData_MyCanEditCol(object sender, BusyGrid.MyCanEditColEventArgs e)
        {
            // RowNo is 1-based.
            if (e.RowNo <= 0) return;

            // The grid is read with the zero-based index while the message shows the 1-based
            // number, so RowNo 3 reads grid row 2 and reports "Row - 3".
            int zeroBasedRow = e.RowNo - 1;
            int row = e.RowNo; // for the dialog
            string seriesText = GrdSeriesData.GetGridText(zeroBasedRow, COL_SERIES)?.Trim();
            if (seriesText == null) seriesText = string.Empty;
            string dateText = GrdSeriesData.GetGridText(zeroBasedRow, COL_DATE)?.Trim() ?? string.Empty;

            bool seriesEmpty = string.IsNullOrEmpty(seriesText);

            string msg = string.Empty;
            bool validDate = false;
            // A date is valid only if it parses exactly as dd-MM-yyyy and FreezingService accepts
            // it; a parse failure leaves msg empty, which leads to the generic message.
            if (!string.IsNullOrEmpty(dateText) &&
                DateTime.TryParseExact(dateText, "dd-MM-yyyy", CultureInfo.InvariantCulture,
                    DateTimeStyles.None, out var parsed))
            {
                validDate = FreezingService.ValidDateInCurFY(parsed, "Freeze Date", out msg);
            }

            // Only a row with a series and a valid, in-FY date passes.
            if (!seriesEmpty && validDate) return;

            // A completely empty row also reaches this point and is rejected, because an empty
            // series fails the check by itself; FreezingService's message, when there is one, goes
            // before the row number.
            string message = string.IsNullOrEmpty(msg)
                ? $"Invalid Data in Row - {row}"
                : $"{msg} In Row - {row}";

            PopupService.Instance.ShowWarning("Invalid Data !", message);
            e.Cancel = true;
        }

        // Fills the grid with existing series-wise freeze entries.
        public void SetData(IList<SeriesWiseFrzeDTO> entries)
        {
            if (entries == null) return;

            // Entries fill rows from the top in list order; row numbers and rows beyond the
            // entries are left as they are.
            int n = Math.Min(entries.Count, ROW_COUNT);
            for (int i = 0; i < n; i++)
            {
                var entry = entries[i];
                GrdSeriesData.SetGridText(i, COL_SERIES, entry.VchSeriesName ?? string.Empty);
                // DateTime.MinValue means no date and is written as an empty cell, the same marker
                // GetSelectedSeriesData produces for a missing date.
                GrdSeriesData.SetGridText(i, COL_DATE,
                    entry.FrzeDate == DateTime.MinValue ? string.Empty : entry.FrzeDate.ToString("dd-MM-yyyy"));
            }
        }

        public IList<SeriesWiseFrzeDTO> GetSelectedSeriesData()
        {
            var result = new List<SeriesWiseFrzeDTO>();
            int srNo = 1;

            // Rows with a blank series are skipped and SrNo counts only kept rows, so series in
            // grid rows 1 and 4 get SrNo 1 and 2.
            for (int i = 0; i < ROW_COUNT; i++)
            {
                string name = GrdSeriesData.GetGridText(i, COL_SERIES);
                if (string.IsNullOrWhiteSpace(name)) continue;

                string trimmedName = name.Trim();
                string freezeText = GrdSeriesData.GetGridText(i, COL_DATE);
                DateTime freezeDate = DateTime.MinValue;
                // A failed TryParseExact sets freezeDate to DateTime.MinValue, so unparsable text
                // and an empty cell look the same to callers.
                if (!string.IsNullOrWhiteSpace(freezeText))
                    DateTime.TryParseExact(freezeText.Trim(), "dd-MM-yyyy",
                        CultureInfo.InvariantCulture, DateTimeStyles.None, out freezeDate);

                int seriesCode = 0;
                // A name missing from the map, or a null map, leaves the code at 0.
                viewModel.SeriesNameToCode?.TryGetValue(trimmedName, out seriesCode);

                result.Add(new SeriesWiseFrzeDTO
                {
                    VchType = viewModel.VchType,
                    VchSeriesName = trimmedName,
                    VchSeriesCode = seriesCode,
                    FrzeDate = freezeDate,
                    SrNo = srNo,
                });
                srNo++;
            }

            return result;
        }

        /// <summary>
        /// Names are de-duplicated by exact, case-sensitive match, keep first-seen order and are
        /// joined with a comma and a space.
        /// </summary>
        public string GetSelectedSeriesSummary()
        {
            var names = new List<string>();
            foreach (var e in GetSelectedSeriesData())
                if (!names.Contains(e.VchSeriesName)) names.Add(e.VchSeriesName);
            return string.Join(", ", names);
        }

        /// <summary>
        /// Returns true for an empty selection. Each entry is checked in turn for an unknown
        /// series, a missing date and an out-of-year date, and validation stops at the first
        /// failure with a warning; after that every pair is checked for duplicates. Row numbers in
        /// the messages are positions among non-blank rows, which match grid rows only when no
        /// blank row comes before them.
        /// </summary>
        private bool validateGrid()
        {
            var entries = GetSelectedSeriesData();
            if (entries.Count == 0) return true;

            for (int i = 0; i < entries.Count; i++)
            {
                var e = entries[i];
                // An unresolved code is an error only when the name-to-code map exists and has
                // entries; with a null or empty map every name passes this check.
                if (viewModel.SeriesNameToCode != null && viewModel.SeriesNameToCode.Count > 0 && e.VchSeriesCode == 0)
                {
                    PopupService.Instance.ShowWarning("Invalid Data !!",
                        $"Invalid Data in Row - {i + 1}");
                    return false;
                }
                if (e.FrzeDate == DateTime.MinValue)
                {
                    PopupService.Instance.ShowWarning("Invalid Data !!",
                        $"Invalid Data in Row - {i + 1}");
                    return false;
                }

                string errMsg;
                if (!FreezingService.ValidDateInCurFY(e.FrzeDate, "Date", out errMsg))
                {
                    PopupService.Instance.ShowWarning("Invalid Data !!",
                        $"{errMsg} In Row - {i + 1}");
                    return false;
                }
            }

            for (int i = 0; i < entries.Count; i++)
            {
                for (int j = i + 1; j < entries.Count; j++)
                {
                    // Two entries count as duplicates if they share a non-zero code or their names
                    // match ignoring case, so an unmapped name typed twice in different letter
                    // case is still caught.
                    if ((entries[i].VchSeriesCode != 0 && entries[i].VchSeriesCode == entries[j].VchSeriesCode) ||
                        string.Equals(entries[i].VchSeriesName, entries[j].VchSeriesName, StringComparison.OrdinalIgnoreCase))
                    {
                        PopupService.Instance.ShowWarning("Validation Error",
                            $"Duplicate entries for Voucher Series on -\n" +
                            $"S. No. - {i + 1} and S. No. - {j + 1}.");
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
