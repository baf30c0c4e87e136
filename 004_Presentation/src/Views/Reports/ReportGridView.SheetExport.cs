using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using Newtonsoft.Json.Linq;
using Presentation.Interfaces;
using Controller.Constants;

namespace Presentation.Views.Reports
{
    /// <summary>
    /// Helpers of the CSV and Google Sheets exports (ReportGridView.Exports): Sheets batchUpdate requests,
    /// cell text of an exported value, column names (as their callers use them).
    /// </summary>
    public partial class ReportGridView : Page, IExportable
    {
        /// <summary>Merges rows r0..r1-1, columns c0..c1-1 of the sheet into one cell.</summary>
        private static void addMergeRequest(JArray requests, long sheetId, int r0, int r1, int c0, int c1)
        {
            requests.Add(new JObject
            {
                ["mergeCells"] = new JObject
                {
                    ["range"] = new JObject { ["sheetId"] = sheetId, ["startRowIndex"] = r0, ["endRowIndex"] = r1, ["startColumnIndex"] = c0, ["endColumnIndex"] = c1 },
                    ["mergeType"] = "MERGE_ALL"
                }
            });
        }

        /// <summary>
        /// Formats the range: horizontal alignment, bold, font family and size. An empty alignment or font
        /// and a size of 0 leave that property as it is.
        /// </summary>
        private static void addFormatRequest(JArray requests, long sheetId, int r0, int r1, int c0, int c1,
            string hAlign, bool bold, string fontFamily, int fontSize)
        {
            var textFormat = new JObject { ["bold"] = bold };
            var fields = new System.Collections.Generic.List<string> { "userEnteredFormat.textFormat.bold" };
            if (!string.IsNullOrEmpty(fontFamily)) { textFormat["fontFamily"] = fontFamily; fields.Add("userEnteredFormat.textFormat.fontFamily"); }
            if (fontSize > 0) { textFormat["fontSize"] = fontSize; fields.Add("userEnteredFormat.textFormat.fontSize"); }
            var format = new JObject { ["textFormat"] = textFormat };
            if (!string.IsNullOrEmpty(hAlign)) { format["horizontalAlignment"] = hAlign; fields.Add("userEnteredFormat.horizontalAlignment"); }
            requests.Add(new JObject
            {
                ["repeatCell"] = new JObject
                {
                    ["range"] = new JObject { ["sheetId"] = sheetId, ["startRowIndex"] = r0, ["endRowIndex"] = r1, ["startColumnIndex"] = c0, ["endColumnIndex"] = c1 },
                    ["cell"] = new JObject { ["userEnteredFormat"] = format },
                    ["fields"] = string.Join(",", fields)
                }
            });
        }

        /// <summary>The non-blank address lines joined with ", ".</summary>
        private static string buildAddressLine(string line1, string line2)
        {
            return string.Join(", ", new[] { line1, line2 }.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim()));
        }

        /// <summary>Spreadsheet column name of a 1-based column number: 1 A, 26 Z, 27 AA.</summary>
        private static string getExcelColName(int colNo)
        {
            string name = "";
            while (colNo > 0)
            {
                int rem = (colNo - 1) % 26;
                name = (char)('A' + rem) + name;
                colNo = (colNo - 1) / 26;
            }
            return name;
        }

        /// <summary>True when the report data's column (by binding path) holds numbers.</summary>
        private bool isNumericColumn(string path)
        {
            DataTable table = _viewModel?.ReportData?.Table;
            string name = (path ?? "").Trim('[', ']');
            if (table == null || !table.Columns.Contains(name)) return false;
            Type t = table.Columns[name].DataType;
            return t == typeof(double) || t == typeof(decimal) || t == typeof(float) || t == typeof(int)
                || t == typeof(long) || t == typeof(short) || t == typeof(byte);
        }

        /// <summary>
        /// Text of a value as the grid shows it (through the column's converter, else dates by the app's
        /// date format). A numeric zero is written as replaceZeroWith.
        /// </summary>
        private string formatExportCellValue(DataGridColumn col, string path, object rawVal, int replaceZeroWith)
        {
            if (rawVal == null || rawVal == DBNull.Value) return "";
            bool isNum = rawVal is double || rawVal is decimal || rawVal is float || rawVal is int || rawVal is long || rawVal is short;
            if (isNum && Convert.ToDouble(rawVal) == 0) return replaceZeroWith.ToString(CultureInfo.InvariantCulture);
            var binding = (col as DataGridBoundColumn)?.Binding as Binding;
            if (binding?.Converter != null)
                return Convert.ToString(binding.Converter.Convert(rawVal, typeof(string), binding.ConverterParameter, CultureInfo.CurrentCulture)) ?? "";
            if (rawVal is DateTime dt) return Controller.Helpers.CommonFnc.formatDate(dt);
            return Convert.ToString(rawVal).Trim();
        }

        /// <summary>The nearest non-blank value of the column above row rowIdx of the view ("" when none).</summary>
        private static string getPrevNonBlankValue(DataView dv, int rowIdx, string path, int copyPrevVal)
        {
            for (int i = rowIdx - 1; i >= 0; i--)
            {
                object v = dv[i][path];
                string s = v == null || v == DBNull.Value ? "" : (v is DateTime d ? Controller.Helpers.CommonFnc.formatDate(d) : Convert.ToString(v).Trim());
                if (!string.IsNullOrWhiteSpace(s)) return s;
            }
            return "";
        }

        /// <summary>
        /// A header line as exported. The TDS return forms (26Q and its annexure) are filed per quarter, so their
        /// "From ... to ..." date line is left out of the export ("no TDS period"); other lines pass unchanged.
        /// </summary>
        private static string noTdsPeriod(string headerLine, int repID)
        {
            bool tdsForm = repID == RepIDs.RID_TDS_26Q_NEW || repID == RepIDs.RID_TDS_26Q_DET_NEW;
            if (tdsForm && (headerLine ?? "").TrimStart().StartsWith("From ", StringComparison.Ordinal)) return "";
            return headerLine ?? "";
        }
    }
}
