/*
 * Exports the report grid's visible columns, in grid order, either as a CSV file on disk or as a
 * Google Sheets spreadsheet in the user's Google Drive. Both exports read the view model's
 * ReportData view, its header lines and the company settings. Each writes a block of title lines,
 * a column-header row, one line per data row and a totals line. The CSV path streams text straight
 * to a file. The sheet path first checks connectivity, refreshes an access token and resolves or
 * creates the Drive folders and the target sheet. It then builds JSON batch requests for merges
 * and formats, plus a separate array of row values, sending formats before values and auto-fitting
 * columns only after both succeed.
 */
using Controller;
using Controller.Constants;
using Constants = Controller.Constants;
using Controller.Helpers;
using Controller.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Presentation.Interfaces;
using Presentation.Services;
using Presentation.ViewModels;
using Presentation.ViewModels.Reports;
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.Versioning;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Threading;


namespace Presentation.Views.Reports
{
    public partial class ReportGridView : Page, IExportable
    {
        /// <summary>
        /// Reads one cell as a double for the sheet total row. It returns 0 for a null row, a blank
        /// name, a missing column, null or DBNull, unparsable text or any exception. Boxed numeric
        /// types are converted directly; anything else goes through double.TryParse on its string
        /// form, so the text "12.5" yields 12.5 and "abc" yields 0.
        /// </summary>
        private double GetNumericValue(DataRowView row, string columnName)
        {
            if (row == null || string.IsNullOrEmpty(columnName)) return 0;
            try
            {
                // Checked before indexing, because the row indexer throws on an unknown column
                // name; the catch would also turn that into 0.
                if (!row.DataView.Table.Columns.Contains(columnName)) return 0;
                object val = row[columnName];
                if (val == null || val == DBNull.Value) return 0;
                if (val is double d) return d;
                if (val is decimal dec) return (double)dec;
                if (val is float f) return f;
                if (val is int i) return i;
                if (val is long l) return l;
                if (double.TryParse(val.ToString(), out double parsed)) return parsed;
                return 0;
            }
            catch { return 0; }
        }

        /// <summary>
        /// Writes the report to filePath as comma-separated text, replacing any existing file. The
        /// output is title lines, an optional date line, a blank line, the header row, the data
        /// rows and the totals line. Columns come from the grid's visible columns, so hidden
        /// columns are left out and the order matches the screen.
        /// </summary>
        private void ExportToCsvFile(string filePath)
        {
            DataTable table = _viewModel.ReportData?.Table;
            var visibleColumns = ReportDataGrid.Columns
                .Where(c => c.Visibility == Visibility.Visible)
                .ToList();

            // Encoding.UTF8 makes StreamWriter emit a byte-order mark before the first line; the
            // using block flushes and closes the file even if a later step throws.
            using (var writer = new StreamWriter(filePath, false, Encoding.UTF8))
            {
                // Write header rows first
                string compName = Constants.CompSettings.CompanyPrintName ?? Constants.CompSettings.CompanyName ?? "";
                if (!string.IsNullOrEmpty(compName)) writer.WriteLine(compName);
                
                // The report title is the TitleText of the first top-menu entry; an empty or
                // missing menu writes no title line.
                string reportName = _viewModel?.TopMenu?.FirstOrDefault()?.TitleText ?? "";
                if (!string.IsNullOrEmpty(reportName)) writer.WriteLine(reportName);

                // Each header line is passed through noTdsPeriod with the report id before use,
                // and empty results are skipped, so between zero and five header lines are
                // written.
                string h1 = noTdsPeriod(_viewModel?.ReportHeaderLine1 ?? "", _viewModel?.RepID ?? 0);
                string h2 = noTdsPeriod(_viewModel?.ReportHeaderLine2 ?? "", _viewModel?.RepID ?? 0);
                string h3 = noTdsPeriod(_viewModel?.ReportHeaderLine3 ?? "", _viewModel?.RepID ?? 0);
                string h4 = noTdsPeriod(_viewModel?.ReportHeaderLine4 ?? "", _viewModel?.RepID ?? 0);
                string h5 = noTdsPeriod(_viewModel?.ReportHeaderLine5 ?? "", _viewModel?.RepID ?? 0);
                
                if (!string.IsNullOrEmpty(h1)) writer.WriteLine(h1);
                if (!string.IsNullOrEmpty(h2)) writer.WriteLine(h2);
                if (!string.IsNullOrEmpty(h3)) writer.WriteLine(h3);
                if (!string.IsNullOrEmpty(h4)) writer.WriteLine(h4);
                if (!string.IsNullOrEmpty(h5)) writer.WriteLine(h5);

                // Date range line (e.g. "From 1-4-2025 to 24-3-2026") only if header lines do not already contain it
                bool hasDateInHeaders =
                    (!string.IsNullOrEmpty(h1) && h1.TrimStart().StartsWith("From ")) ||
                    (!string.IsNullOrEmpty(h2) && h2.TrimStart().StartsWith("From ")) ||
                    (!string.IsNullOrEmpty(h3) && h3.TrimStart().StartsWith("From ")) ||
                    (!string.IsNullOrEmpty(h4) && h4.TrimStart().StartsWith("From ")) ||
                    (!string.IsNullOrEmpty(h5) && h5.TrimStart().StartsWith("From "));
                // The date check runs on the processed header lines, and a line starting with
                // spaces before From still counts after TrimStart. The extra range line is written
                // only when no header has one, the report is not single-date and the date filter
                // is not hidden; the d-M-yyyy format writes day and month without leading zeros.
                if (!hasDateInHeaders && _viewModel != null && !_viewModel.IsSingleDateReport && !_viewModel.HideDateFilter)
                {
                    string from = _viewModel.FilterFromDate.ToString("d-M-yyyy");
                    string to = _viewModel.FilterToDate.ToString("d-M-yyyy");
                    writer.WriteLine("From " + from + " to " + to);
                }

                writer.WriteLine(); // Blank line separator

                // Header row
                var headers = visibleColumns.Select(h => {
                    string text = (h.Header ?? "").ToString();
                    // Header text is wrapped in quotes when it contains a comma so it stays one
                    // field; quotes inside header text are left as they are.
                    return text.Contains(",") ? $"\"{text}\"" : text;
                });
                writer.WriteLine(string.Join(",", headers));

                // Data rows
                if (table != null)
                {
                    // Rows are taken from the DataView rather than the table, so the view's
                    // current sort and row filter decide which rows appear and in what order.
                    foreach (DataRowView row in _viewModel.ReportData)
                    {
                        var rowValues = visibleColumns.Select(h =>
                        {
                            // Only bound columns have a binding path; template or other unbound
                            // columns give an empty field. The path is then used as the row's
                            // column name.
                            string path = (h as DataGridBoundColumn)?.Binding is System.Windows.Data.Binding b ? b.Path?.Path : null;
                            if (path == null) return "";

                            var value = row[path];
                            // DateTime values go through CommonFnc.formatDate; other values are
                            // trimmed text, with null written as an empty field.
                            var cell = (value is DateTime dt) ? Controller.Helpers.CommonFnc.formatDate(dt) : (value ?? "").ToString().Trim();

                            // Escape commas and quotes for CSV
                            if (cell.Contains(",") || cell.Contains("\""))
                                cell = "\"" + cell.Replace("\"", "\"\"") + "\"";
                            // Example: the value He said "hi", ok is written as "He said ""hi"",
                            // ok" with the inner quotes doubled and the whole field quoted.
                            return cell;
                        });
                        writer.WriteLine(string.Join(",", rowValues));
                    }
                }

                // Totals row of the columns marked ShowTotal
                string[] totals = _viewModel.TotalRow(visibleColumns.Select(columnName).ToList());
                // TotalRow receives the result of columnName for each visible column and returns
                // one string per field, or null when there is nothing to write; a field containing
                // a comma is quoted.
                if (totals != null) writer.WriteLine(string.Join(",", totals.Select(t => t.Contains(",") ? "\"" + t + "\"" : t)));
            }
        }

        /// <summary>
        /// Uploads the same report to Google Sheets. replaceZeroWith is passed to
        /// formatExportCellValue for every data and total cell, and a positive copyPrevVal fills
        /// blank data cells from earlier rows through getPrevNonBlankValue. Every failure shows a
        /// popup and returns without throwing, while a cancelled overwrite prompt returns silently.
        /// </summary>
        public void ExportToGoogleSheet(string fileName, int replaceZeroWith = 0, int copyPrevVal = 0)
        {
            DataView dv = _viewModel?.ReportData;
            DataTable table = dv?.Table;
            var visibleColumns = ReportDataGrid.Columns.Where(c => c.Visibility == Visibility.Visible).ToList();

            GoogleDriveService googleSvc = GoogleDriveService.Instance;

            bool internetAvail = false;
            try
            {
                // The async connectivity check runs on the thread pool and is waited on
                // synchronously, which keeps its continuation off the UI dispatcher and avoids a
                // deadlock while this thread blocks; any exception counts as no connection.
                internetAvail = System.Threading.Tasks.Task.Run(async () => await BWSService.Instance.isInternetAvailable()).GetAwaiter().GetResult();
            }
            catch { }

            if (!internetAvail)
            {
                PopupService.Instance.ShowError("Internet Connection Error !", "Internet Connection is not available. Please connect your machine to the internet.");
                return;
            }

            // Without a stored refresh token no access token can be obtained, so the user is asked
            // to authorize first.
            if (CommonFnc.BlankStr(Constants.CompSettings.RefreshAccessTokenForGoogleDrive))
            {
                PopupService.Instance.ShowError("Export Data !!", "Authorize E-Mail ID to Export Data in Google Drive !!");
                return;
            }

            string accessTok = null;
            // The refreshed token returned here is the one used for every later Drive and Sheets
            // call; a blank result stops the export.
            string accessTokRefreshed = googleSvc.refreshAccessToken(Constants.CompSettings.RefreshAccessTokenForGoogleDrive, out accessTok);
            if (CommonFnc.BlankStr(accessTokRefreshed))
            {
                PopupService.Instance.ShowError("Export Data !!", "Unable to Authorize !!");
                return;
            }

            // Build filename
            string shortCompName = "";
            if (!CommonFnc.BlankStr(Constants.CompSettings.CompanyShortName))
                shortCompName = Constants.CompSettings.CompanyShortName.Trim() + "_";
            shortCompName += Constants.GlobalVars.compCode;
            shortCompName = shortCompName.ToUpper();
            // The prefix is the trimmed short company name plus an underscore, then the company
            // code, all upper-cased. Example: short name " xy " and code c1 give XY_C1, so the
            // file Sales becomes XY_C1_Sales; a name already starting with XY_C1_ in any case is
            // left unchanged.
            if (!string.IsNullOrEmpty(shortCompName) && !fileName.StartsWith(shortCompName + "_", StringComparison.OrdinalIgnoreCase))
                fileName = shortCompName + "_" + fileName;

            string folderName = "BUSY Export Files";
            string folderId = "";
            string busyFolderId = "";
            bool folderExist = false;
            bool sheetExist = false;
            // sheetId is the spreadsheet's string id used in API paths, while sheetId_ is the
            // numeric id of one tab inside it, which every batch request range needs; the ref
            // calls below fill both.
            string sheetId = "";
            string sheetName = "Sheet1";
            long sheetId_ = 0, gridCol = 0;
            int adjDec = 10;
            string sheetType = "";
            bool sheetReady = false;
            bool sheetCreate = false;

            // The lookup fills folderId, folderExist, busyFolderId, sheetExist and sheetId through
            // ref. When it returns false, the top export folder is created first, then a subfolder
            // named after the upper-cased company prefix inside it, and a new spreadsheet is
            // always needed.
            if (!googleSvc.chkIfBusyExportFolderExistInGoogleDrive(accessTokRefreshed, folderName, ref folderId, shortCompName, ref folderExist, ref busyFolderId, fileName, ref sheetExist, ref sheetId))
            {
                folderId = googleSvc.createBusyFolderInDrive(accessTokRefreshed, folderName);
                if (string.IsNullOrEmpty(folderId))
                {
                    PopupService.Instance.ShowError("Export Data !!", "Could not create Sheet in Google Drive.");
                    return;
                }
                if (!folderExist)
                {
                    busyFolderId = googleSvc.createBusyFolderInDrive(accessTokRefreshed, shortCompName, true, folderId);
                    folderExist = !string.IsNullOrEmpty(busyFolderId);
                }
                sheetCreate = true;
            }
            else
            {
                // When the lookup succeeds but the company subfolder is missing, it is created
                // under the top folder; if that fails, folderExist stays false, no sheet is
                // prepared and the error below is shown.
                if (!folderExist)
                {
                    busyFolderId = googleSvc.createBusyFolderInDrive(accessTokRefreshed, shortCompName, true, folderId);
                    folderExist = !string.IsNullOrEmpty(busyFolderId);
                }

                if (folderExist)
                {
                    if (sheetExist)
                    {
                        googleSvc.getSpreadSheetDetFromDrive(accessTokRefreshed, sheetId, ref sheetName, ref sheetId_, ref gridCol, ref adjDec, ref sheetType);
                        // The existing file's tab details are loaded first, then the user picks: 1
                        // overwrites, 2 adds a new tab, any other answer cancels the whole export.
                        // For both choices sheetName is cleared so the service can return, through
                        // ref, the tab name that the data will go to.
                        var exportChoice = PopupService.Instance.GetOption3("The file '" + fileName + "' already exist in Google Drive.", "Overwrite", "Append", "Cancel", "File Exist !", 1);
                        if (exportChoice == 1)
                        {
                            // Overwrite
                            sheetName = "";
                            sheetReady = googleSvc.overWriteSheetInDrive(accessTokRefreshed, sheetType, sheetId, ref sheetName, ref sheetId_);
                        }
                        else if (exportChoice == 2)
                        {
                            // Append as a new sheet
                            sheetName = "";
                            sheetReady = googleSvc.appendNewSheetInSpreadSheetOnDrive(accessTokRefreshed, ref sheetName, sheetId, ref sheetId_);
                        }
                        else { return; }
                    }
                    else { sheetCreate = true; }
                }
            }

            // New file branch
            if (sheetCreate)
            {
                // A new spreadsheet goes into the company subfolder; its first tab is taken as
                // Sheet1 and its numeric tab id and type are then read back.
                sheetReady = googleSvc.createSpreadSheetInDriveFolder(accessTokRefreshed, fileName, busyFolderId, ref sheetId);
                if (sheetReady)
                {
                    sheetName = "Sheet1";
                    googleSvc.getSpreadSheetDetFromDrive(accessTokRefreshed, sheetId, ref sheetName, ref sheetId_, ref gridCol, ref adjDec, ref sheetType);
                }
            }

            if (!sheetReady)
            {
                PopupService.Instance.ShowError("Export Data !!", "Could not create Sheet in Google Drive.");
                return;
            }

            // A new sheet grid starts with 26 columns, A to Z, so wider reports add the difference
            // before any request spans those columns; for example, 30 visible columns add 4.
            if (visibleColumns.Count > 26)
                googleSvc.appendBlankColsInSheetOnDrive(accessTokRefreshed, sheetId, sheetId_, visibleColumns.Count - 26);

            // Build formatting + data requests
            JObject obj = new JObject();
            // allReq collects batchUpdate requests for merges, formats and number formats, while
            // allRowReq collects one JSON array per sheet row, written later in a single values
            // update starting at A1.
            JArray allReq = new JArray();
            JArray allRowReq = new JArray();
            // currRow is the zero-based index of the next row; it must advance after every row
            // added to allRowReq so that format ranges and the final A1 range stay aligned with
            // the values.
            int currRow = 0;
            int totColNo = visibleColumns.Count;

            string companyName = Constants.CompSettings.CompanyPrintName ?? Constants.CompSettings.CompanyName ?? "Company Name";
            // Each title line fills every cell of its row with the same text and merges the row
            // across all columns. Ranges are zero-based with an exclusive end, so currRow to
            // currRow + 1 covers exactly one row.
            addMergeRequest(allReq, sheetId_, currRow, currRow + 1, 0, totColNo);
            addFormatRequest(allReq, sheetId_, currRow, currRow + 1, 0, totColNo, "CENTER", true, "Times New Roman", 18);
            JArray row0 = new JArray();
            for (int ci = 0; ci < totColNo; ci++) row0.Add(companyName);
            allRowReq.Add(row0);
            currRow++;

            string addrLine = buildAddressLine(Constants.CompSettings.Address1, Constants.CompSettings.Address2);
            string addrLine2 = buildAddressLine(Constants.CompSettings.Address3, Constants.CompSettings.Address4);
            if (!string.IsNullOrWhiteSpace(addrLine))
            {
                addMergeRequest(allReq, sheetId_, currRow, currRow + 1, 0, totColNo);
                addFormatRequest(allReq, sheetId_, currRow, currRow + 1, 0, totColNo, "CENTER", false, "Times New Roman", 12);
                JArray rAddr = new JArray();
                for (int ci = 0; ci < totColNo; ci++) rAddr.Add(addrLine);
                allRowReq.Add(rAddr);
                currRow++;
            }
            if (!string.IsNullOrWhiteSpace(addrLine2))
            {
                addMergeRequest(allReq, sheetId_, currRow, currRow + 1, 0, totColNo);
                addFormatRequest(allReq, sheetId_, currRow, currRow + 1, 0, totColNo, "CENTER", false, "Times New Roman", 12);
                JArray rAddr2 = new JArray();
                for (int ci = 0; ci < totColNo; ci++) rAddr2.Add(addrLine2);
                allRowReq.Add(rAddr2);
                currRow++;
            }

            string reportTitle = _viewModel?.TopMenu?.FirstOrDefault()?.TitleText ?? "Report";
            addMergeRequest(allReq, sheetId_, currRow, currRow + 1, 0, totColNo);
            addFormatRequest(allReq, sheetId_, currRow, currRow + 1, 0, totColNo, "CENTER", true, "Times New Roman", 14);
            JArray rTitle = new JArray();
            for (int ci = 0; ci < totColNo; ci++) rTitle.Add(reportTitle);
            allRowReq.Add(rTitle);
            currRow++;

            // Date range line
            string h1 = _viewModel?.ReportHeaderLine1 ?? "";
            // Unlike the CSV export, this check uses the raw header lines before noTdsPeriod. The
            // date line here depends on ShowDateRangeFilter or ShowSingleDateFilter, and a
            // single-date report gets an As on line built from FilterToDate.
            string h2 = _viewModel?.ReportHeaderLine2 ?? "";
            string h3 = _viewModel?.ReportHeaderLine3 ?? "";
            string h4 = _viewModel?.ReportHeaderLine4 ?? "";
            string h5 = _viewModel?.ReportHeaderLine5 ?? "";
            bool hasDateInHeaders =
                (!string.IsNullOrEmpty(h1) && h1.TrimStart().StartsWith("From ")) ||
                (!string.IsNullOrEmpty(h2) && h2.TrimStart().StartsWith("From ")) ||
                (!string.IsNullOrEmpty(h3) && h3.TrimStart().StartsWith("From ")) ||
                (!string.IsNullOrEmpty(h4) && h4.TrimStart().StartsWith("From ")) ||
                (!string.IsNullOrEmpty(h5) && h5.TrimStart().StartsWith("From "));

            if (!hasDateInHeaders && _viewModel != null && _viewModel.ShowDateRangeFilter)
            {
                string from = _viewModel.FilterFromDate.ToString("d-M-yyyy");
                string to = _viewModel.FilterToDate.ToString("d-M-yyyy");
                string dateRangeLine = "From " + from + " to " + to;
                addMergeRequest(allReq, sheetId_, currRow, currRow + 1, 0, totColNo);
                addFormatRequest(allReq, sheetId_, currRow, currRow + 1, 0, totColNo, "CENTER", false, "Times New Roman", 11);
                JArray r = new JArray();
                for (int ci = 0; ci < totColNo; ci++) r.Add(dateRangeLine);
                allRowReq.Add(r);
                currRow++;
            }
            else if (!hasDateInHeaders && _viewModel != null && _viewModel.ShowSingleDateFilter)
            {
                string asOn = _viewModel.FilterToDate.ToString("d-M-yyyy");
                string asOnLine = "As on " + asOn;
                addMergeRequest(allReq, sheetId_, currRow, currRow + 1, 0, totColNo);
                addFormatRequest(allReq, sheetId_, currRow, currRow + 1, 0, totColNo, "CENTER", false, "Times New Roman", 11);
                JArray r = new JArray();
                for (int ci = 0; ci < totColNo; ci++) r.Add(asOnLine);
                allRowReq.Add(r);
                currRow++;
            }

            string displayH1 = noTdsPeriod(_viewModel?.ReportHeaderLine1 ?? "", _viewModel?.RepID ?? 0);
            string displayH2 = noTdsPeriod(_viewModel?.ReportHeaderLine2 ?? "", _viewModel?.RepID ?? 0);
            string displayH3 = noTdsPeriod(_viewModel?.ReportHeaderLine3 ?? "", _viewModel?.RepID ?? 0);
            string displayH4 = noTdsPeriod(_viewModel?.ReportHeaderLine4 ?? "", _viewModel?.RepID ?? 0);
            string displayH5 = noTdsPeriod(_viewModel?.ReportHeaderLine5 ?? "", _viewModel?.RepID ?? 0);

            if (!string.IsNullOrEmpty(displayH1))
            {
                addMergeRequest(allReq, sheetId_, currRow, currRow + 1, 0, totColNo);
                addFormatRequest(allReq, sheetId_, currRow, currRow + 1, 0, totColNo, "CENTER", true, "Times New Roman", 12);
                JArray r = new JArray();
                for (int ci = 0; ci < totColNo; ci++) r.Add(displayH1);
                allRowReq.Add(r);
                currRow++;
            }
            if (!string.IsNullOrEmpty(displayH2))
            {
                addMergeRequest(allReq, sheetId_, currRow, currRow + 1, 0, totColNo);
                addFormatRequest(allReq, sheetId_, currRow, currRow + 1, 0, totColNo, "CENTER", false, "Times New Roman", 10);
                JArray r = new JArray();
                for (int ci = 0; ci < totColNo; ci++) r.Add(displayH2);
                allRowReq.Add(r);
                currRow++;
            }
            if (!string.IsNullOrEmpty(displayH3))
            {
                addMergeRequest(allReq, sheetId_, currRow, currRow + 1, 0, totColNo);
                addFormatRequest(allReq, sheetId_, currRow, currRow + 1, 0, totColNo, "CENTER", false, "Times New Roman", 9);
                JArray r = new JArray();
                for (int ci = 0; ci < totColNo; ci++) r.Add(displayH3);
                allRowReq.Add(r);
                currRow++;
            }
            if (!string.IsNullOrEmpty(displayH4))
            {
                addMergeRequest(allReq, sheetId_, currRow, currRow + 1, 0, totColNo);
                addFormatRequest(allReq, sheetId_, currRow, currRow + 1, 0, totColNo, "CENTER", false, "Times New Roman", 9);
                JArray r = new JArray();
                for (int ci = 0; ci < totColNo; ci++) r.Add(displayH4);
                allRowReq.Add(r);
                currRow++;
            }
            if (!string.IsNullOrEmpty(displayH5))
            {
                addMergeRequest(allReq, sheetId_, currRow, currRow + 1, 0, totColNo);
                addFormatRequest(allReq, sheetId_, currRow, currRow + 1, 0, totColNo, "CENTER", false, "Times New Roman", 9);
                JArray r = new JArray();
                for (int ci = 0; ci < totColNo; ci++) r.Add(displayH5);
                allRowReq.Add(r);
                currRow++;
            }
            // SubTitle fallback
            if (string.IsNullOrEmpty(displayH1) && string.IsNullOrEmpty(displayH2) && string.IsNullOrEmpty(displayH3))
            {
                // The subtitle is used only when the first three processed header lines are all
                // empty.
                string subTitle = _viewModel?.ReportSubTitle ?? "";
                if (!string.IsNullOrEmpty(subTitle))
                {
                    addMergeRequest(allReq, sheetId_, currRow, currRow + 1, 0, totColNo);
                    addFormatRequest(allReq, sheetId_, currRow, currRow + 1, 0, totColNo, "CENTER", false, "Times New Roman", 10);
                    JArray r = new JArray();
                    for (int ci = 0; ci < totColNo; ci++) r.Add(subTitle);
                    allRowReq.Add(r);
                    currRow++;
                }
            }

            // The column-header row is bold and centred. Its index is kept so that number formats
            // later start on the row right below it.
            addFormatRequest(allReq, sheetId_, currRow, currRow + 1, 0, totColNo, "CENTER", true, "Times New Roman", 10);
            JArray headerRow = new JArray();
            foreach (var col in visibleColumns)
                headerRow.Add(col.Header?.ToString() ?? "");
            allRowReq.Add(headerRow);
            int firstColHeaderRow = currRow;
            currRow++;

            if (dv != null && dv.Count > 0)
            {
                for (int i = 0; i < dv.Count; i++)
                {
                    JArray dataRow = new JArray();
                    for (int ci = 0; ci < visibleColumns.Count; ci++)
                    {
                        // The data path comes from a bound column's binding and otherwise from
                        // SortMemberPath. Cells whose path is missing or not a table column stay
                        // empty strings, so every row keeps totColNo entries.
                        string path = ((visibleColumns[ci] as DataGridBoundColumn)?.Binding is Binding b1 ? b1.Path?.Path : null) ?? visibleColumns[ci].SortMemberPath;
                        string cellVal = "";
                        if (!string.IsNullOrEmpty(path) && table != null && table.Columns.Contains(path))
                        {
                            object rawVal = dv[i][path];
                            cellVal = formatExportCellValue(visibleColumns[ci], path, rawVal, replaceZeroWith);
                            // A blank formatted cell is filled from an earlier row only when
                            // copyPrevVal is positive and this is not the first row.
                            if (string.IsNullOrWhiteSpace(cellVal) && copyPrevVal > 0 && i > 0)
                                cellVal = getPrevNonBlankValue(dv, i, path, copyPrevVal);
                        }
                        dataRow.Add(cellVal);
                    }
                    allRowReq.Add(dataRow);
                    currRow++;
                }
            }

            // Blank row before the total row
            JArray blankRow = new JArray();
            // One empty row separates the data from the totals, and it is counted in currRow like
            // any other row.
            for (int ci = 0; ci < totColNo; ci++) blankRow.Add("");
            allRowReq.Add(blankRow);
            currRow++;

            // Total row
            var sheetTotalValues = visibleColumns.Select(c => {
                // One data path per visible column, chosen the same way as for the data cells.
                string p = ((c as DataGridBoundColumn)?.Binding is Binding bb ? bb.Path?.Path : null) ?? c.SortMemberPath;
                return p;
            }).ToList();
            JArray totalRow = new JArray();
            bool anyTotal = false;
            for (int ci = 0; ci < visibleColumns.Count; ci++)
            {
                string path = sheetTotalValues[ci];
                // A column is totalled when isNumericColumn accepts its path and the path does not
                // contain Balance, matched case-sensitively here. The sum adds GetNumericValue
                // over every row of the view, so unreadable cells count as 0. The first column
                // shows Total when it is not totalled itself.
                if (!string.IsNullOrEmpty(path) && isNumericColumn(path) && !path.Contains("Balance") && dv != null)
                {
                    double total = 0;
                    for (int ri = 0; ri < dv.Count; ri++) total += GetNumericValue(dv[ri], path);
                    totalRow.Add(formatExportCellValue(visibleColumns[ci], path, total, replaceZeroWith));
                    anyTotal = true;
                }
                else if (ci == 0) { totalRow.Add("Total"); anyTotal = true; }
                else { totalRow.Add(""); }
            }
            // anyTotal is false only when there are no visible columns, since column 0 always sets
            // it; the total row is made bold.
            if (anyTotal) { addFormatRequest(allReq, sheetId_, currRow, currRow + 1, 0, totColNo, "", true, "", 0); allRowReq.Add(totalRow); currRow++; }

            // Resize sheet if needed
            int maxRows = (1000);
            // A new sheet grid starts with 1000 rows, so longer exports add the extra rows before
            // the requests that reference them; for example, 1250 rows add 250.
            if (currRow > maxRows)
                googleSvc.appendBlankRowsInSheetOnDrive(accessTokRefreshed, sheetId, sheetId_, currRow - maxRows);

            // Apply explicit decimal number format; decimals default to 2 if not set.
            if (currRow > firstColHeaderRow + 1)
            {
                // A CurDecimal of 0 or less falls back to 2, so the pattern is #,##0.00 by default
                // and #,##0.000 for 3 decimals. The format covers rows from just below the header
                // to the last written row, including the blank and total rows.
                int curDecimal = Constants.CompSettings.CurDecimal > 0 ? Constants.CompSettings.CurDecimal : 2;
                string numPattern = curDecimal > 0 ? "#,##0." + new string('0', curDecimal) : "#,##0";
                for (int ci = 0; ci < visibleColumns.Count; ci++)
                {
                    var boundCol = visibleColumns[ci] as DataGridBoundColumn;
                    var binding = boundCol?.Binding as Binding;
                    string path = binding?.Path?.Path ?? visibleColumns[ci].SortMemberPath;
                    var conv = binding?.Converter;
                    bool isFmt;
                    // The converter type decides first: NumberFormatConverter columns are
                    // formatted, while BalanceFormatConverter and DateFormatConverter columns are
                    // not. Other columns use the numeric test, with Balance matched without regard
                    // to case.
                    if (conv is NumberFormatConverter) isFmt = true;
                    else if (conv is BalanceFormatConverter || conv is DateFormatConverter) isFmt = false;
                    else isFmt = !string.IsNullOrEmpty(path) && isNumericColumn(path) && path.IndexOf("Balance", StringComparison.OrdinalIgnoreCase) < 0;

                    if (isFmt)
                    {
                        // repeatCell sets only userEnteredFormat.numberFormat, so the fonts and
                        // alignment set by earlier requests in this batch are kept.
                        allReq.Add(new JObject
                        {
                            ["repeatCell"] = new JObject
                            {
                                ["range"] = new JObject { ["sheetId"] = sheetId_, ["startRowIndex"] = firstColHeaderRow + 1, ["endRowIndex"] = currRow, ["startColumnIndex"] = ci, ["endColumnIndex"] = ci + 1 },
                                ["cell"] = new JObject { ["userEnteredFormat"] = new JObject { ["numberFormat"] = new JObject { ["type"] = "NUMBER", ["pattern"] = numPattern } } },
                                ["fields"] = "userEnteredFormat.numberFormat"
                            }
                        });
                    }
                }
            }

            obj["requests"] = allReq;

            // Update format first, then data into the exact sheetName that was created/resolved above (Sheet1, Sheet2, ...).
            bool attempt = googleSvc.updateSheetFormatInDrive(accessTokRefreshed, obj, sheetId).Item1;
            // Formats go first, in one batch whose ranges refer to the rows and columns added
            // above. A failed batch skips the data write and ends in the error popup.
            if (attempt)
            {
                // The values go into the resolved tab name, and currRow equals the number of rows
                // in allRowReq. Example: tab Sheet2 with 28 columns and 40 rows gives Sheet2!A1:
                // followed by the getExcelColName result for 28 and then 40.
                string range = sheetName + "!A1:" + getExcelColName(totColNo) + currRow.ToString();
                JObject arr = new JObject { ["values"] = allRowReq };
                attempt = googleSvc.updateSheetDataInDrive(accessTokRefreshed, arr, sheetId, range);
            }

            // Auto-fit columns; give the first column extra width so a long company name is not cropped.
            if (attempt)
            {
                JArray autoDimReq = new JArray();
                autoDimReq.Add(new JObject
                {
                    ["autoResizeDimensions"] = new JObject
                    {
                        ["dimensions"] = new JObject { ["sheetId"] = sheetId_, ["dimension"] = "COLUMNS", ["startIndex"] = 0, ["endIndex"] = totColNo }
                    }
                });
                // Auto-resize runs after the values exist so widths fit the real content. The
                // first column is then set to the company name length times 10 divided by the
                // column count, but only when that exceeds 100 pixels. A 60-character name over 4
                // columns gives 150, while 30 characters over 6 columns gives 50 and keeps the
                // auto width.
                int cw = Math.Max(50, (int)((companyName.Length * 10.0) / totColNo));
                if (cw > 100)
                {
                    autoDimReq.Add(new JObject
                    {
                        ["updateDimensionProperties"] = new JObject
                        {
                            ["range"] = new JObject { ["sheetId"] = sheetId_, ["dimension"] = "COLUMNS", ["startIndex"] = 0, ["endIndex"] = 1 },
                            ["properties"] = new JObject { ["pixelSize"] = cw },
                            ["fields"] = "pixelSize"
                        }
                    });
                }
                // The result of this resize call is not checked, so attempt still reflects the
                // data write when choosing the final popup.
                googleSvc.updateSheetFormatInDrive(accessTokRefreshed, new JObject { ["requests"] = autoDimReq }, sheetId);
            }

            if (attempt)
            {
                // UseShellExecute is needed so that a web address opens in the default browser
                // rather than being started as an executable.
                if (PopupService.Instance.AskYesNo("Data exported successfully to the file '" + fileName + "' in Google Drive. Would you like to open the file now ?", "Open File Now ?"))
                    Process.Start(new ProcessStartInfo("https://docs.google.com/spreadsheets/d/" + sheetId) { UseShellExecute = true });
            }
            else
            {
                PopupService.Instance.ShowError("Export Data !!", "Data can not be exported in Google Drive.");
            }
        }
    }
}
