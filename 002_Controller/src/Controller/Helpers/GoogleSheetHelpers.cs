using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace Controller.Helpers
{
    /// <summary>
    /// Reads the import screens' data from a Google Sheet link instead of an Excel file: the sheet
    /// (shared as "anyone with the link can view") is fetched in its CSV export form and held in a
    /// MemoryExcelReader, whose rows and columns are 1-based like the Excel reader's.
    /// </summary>
    public static class GoogleSheetHelpers
    {
        private static readonly Regex IdPattern = new Regex(@"/spreadsheets/d/([a-zA-Z0-9_-]+)", RegexOptions.Compiled);
        private static readonly Regex GidPattern = new Regex(@"[#&?]gid=([0-9]+)", RegexOptions.Compiled);

        /// <summary>The spreadsheet id in a Google Sheets link; "" when the link holds none.</summary>
        public static string GetSpreadSheetIdFromLink(string link)
        {
            if (string.IsNullOrWhiteSpace(link)) return string.Empty;
            Match m = IdPattern.Match(link.Trim());
            return m.Success ? m.Groups[1].Value : string.Empty;
        }

        /// <summary>
        /// Fetches the sheet of the link (its gid, else the first sheet) into memory. endRow 0 (or
        /// past the data) becomes the last row fetched. On failure returns null with the reason in
        /// error; when the sheet cannot be reached the user is asked (askYesNo) whether to retry.
        /// </summary>
        public static MemoryExcelReader FetchAsMemoryReader(string link, int startRow, ref int endRow, ref string error,
            Func<string, string, bool> askYesNo)
        {
            string id = GetSpreadSheetIdFromLink(link);
            if (string.IsNullOrEmpty(id))
            {
                error = "Please provide a valid Google Sheet URL.";
                return null;
            }
            Match gid = GidPattern.Match(link);
            string url = "https://docs.google.com/spreadsheets/d/" + id + "/export?format=csv" + (gid.Success ? "&gid=" + gid.Groups[1].Value : "");

            string csv = null;
            while (csv == null)
            {
                try
                {
                    using (var client = new WebClient { Encoding = Encoding.UTF8 })
                        csv = client.DownloadString(url);
                    // A sheet that is not shared answers with the sign-in page instead of CSV.
                    if (csv.TrimStart().StartsWith("<", StringComparison.Ordinal))
                        throw new WebException("The Google Sheet is not shared for viewing by anyone with the link.");
                }
                catch (Exception ex)
                {
                    csv = null;
                    error = ex.Message;
                    if (askYesNo == null || !askYesNo("Unable to read the Google Sheet (" + ex.Message + ").\nMake sure the machine is connected to the Internet and the sheet is shared for viewing by anyone with the link.\n\nRetry?", "Google Sheet"))
                        return null;
                }
            }

            var reader = new MemoryExcelReader();
            List<List<string>> rows = parseCsv(csv);
            for (int r = 0; r < rows.Count; r++)
                for (int c = 0; c < rows[r].Count; c++)
                    reader.SetCell(r + 1, c + 1, rows[r][c]);
            int lastRow = rows.Count;
            while (lastRow > 0 && rows[lastRow - 1].TrueForAll(string.IsNullOrWhiteSpace)) lastRow--;
            if (endRow <= 0 || endRow > lastRow) endRow = lastRow;
            error = null;
            return reader;
        }

        /// <summary>RFC 4180 CSV: fields split by commas, quoted fields may hold commas, quotes ("") and line breaks.</summary>
        private static List<List<string>> parseCsv(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                if (quoted)
                {
                    if (ch == '"' && i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                    else if (ch == '"') quoted = false;
                    else field.Append(ch);
                }
                else if (ch == '"') quoted = true;
                else if (ch == ',') { row.Add(field.ToString()); field.Clear(); }
                else if (ch == '\r' || ch == '\n')
                {
                    if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    row.Add(field.ToString()); field.Clear();
                    rows.Add(row); row = new List<string>();
                }
                else field.Append(ch);
            }
            if (field.Length > 0 || row.Count > 0) { row.Add(field.ToString()); rows.Add(row); }
            return rows;
        }
    }
}
