using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Controller.DTOs;
using Controller.Helpers;
using NPOI.SS.UserModel;

namespace Controller.Services
{
    /// <summary>
    /// Master import from a sheet: each row between startRow and endRow becomes an ItemDTO (masterType 6) or an
    /// AccountDTO (masterType 2) filled from the mapped columns (field name -> DTO member through Item/AccountFieldDefinitions),
    /// created when new (addNew) or saved over the existing master of that name (modifyExisting). Failed rows go to the
    /// import error log.
    /// </summary>
    public partial class ImportExcelProcessor
    {
        public ImportResult Run(int masterType, string filePath, int sheetNo, int startRow, int endRow, bool addNew,
            bool modifyExisting, List<Mapping> mappings, string parentGroup, string mainUnit, string altUnit,
            string packagingUnit, string masterSeriesGrp, string conType, ImportOptions options)
        {
            var rows = new List<string[]>();
            using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                IWorkbook wb = WorkbookFactory.Create(fs);
                ISheet sheet = wb.GetSheetAt(Math.Max(0, sheetNo - 1));
                var fmt = new DataFormatter(CultureInfo.InvariantCulture);
                int last = endRow > 0 ? Math.Min(endRow, sheet.LastRowNum + 1) : sheet.LastRowNum + 1;
                for (int r = Math.Max(1, startRow); r <= last; r++)
                {
                    IRow row = sheet.GetRow(r - 1);
                    int width = row == null ? 0 : Math.Max(0, (int)row.LastCellNum);
                    var cells = new string[width];
                    for (int c = 0; c < width; c++) cells[c] = fmt.FormatCellValue(row.GetCell(c));
                    rows.Add(cells);
                }
            }
            return ImportRows(masterType, rows, startRow, addNew, modifyExisting, mappings, parentGroup, mainUnit, altUnit, options);
        }

        /// <summary>
        /// Google Sheets: GoogleDriveService has no call that reads a sheet's cell values (it only creates, writes and
        /// uploads), so a Google sheet cannot be read here; the run reports that as its one failure.
        /// </summary>
        public ImportResult RunFromGoogleSheet(int masterType, string sheetId, int startRow, int endRow, bool addNew,
            bool modifyExisting, List<Mapping> mappings, string parentGroup, string mainUnit, string altUnit,
            string packagingUnit, string masterSeriesGrp, string conType, ImportOptions options, Func<string, string, bool> askYesNo)
        {
            using (var log = new ImportErrorLogger())
            {
                log.Begin();
                log.WriteLine("Google sheet '" + sheetId + "': reading Google sheet values is not available.");
                log.End(true);
                return new ImportResult { Processed = 0, Failed = 1, ErrorLogPath = log.FilePath };
            }
        }

        /// <summary>Imports the given sheet rows (row i is sheet row firstRowNo + i).</summary>
        public ImportResult ImportRows(int masterType, IList<string[]> rows, int firstRowNo, bool addNew, bool modifyExisting,
            List<Mapping> mappings, string parentGroup, string mainUnit, string altUnit, ImportOptions options)
        {
            var result = new ImportResult();
            bool isItem = masterType == 6;
            if (!isItem && masterType != 2)
                throw new NotSupportedException("Master type " + masterType + " has no importable field list.");
            var itemSvc = isItem ? new ItemService() : null;
            var accSvc = isItem ? null : new AccountService();
            string nameField = isItem ? "ITEM_NAME" : "ACC_NAME";

            using (var log = new ImportErrorLogger())
            {
                log.Begin();
                for (int i = 0; i < rows.Count; i++)
                {
                    if (options?.IsProcessing != null && !options.IsProcessing()) break;
                    string[] cells = rows[i];
                    int rowNo = firstRowNo + i;
                    if (cells.All(string.IsNullOrWhiteSpace)) continue;
                    result.Processed++;
                    options?.OnProgress?.Invoke("Importing row " + rowNo, rows.Count == 0 ? 100 : (i + 1) * 100 / rows.Count);
                    try
                    {
                        string name = cellOf(cells, mappings.FirstOrDefault(m => string.Equals(m.FieldName, nameField, StringComparison.OrdinalIgnoreCase)));
                        if (string.IsNullOrWhiteSpace(name)) throw new InvalidOperationException("Name is blank.");
                        object existing = isItem ? (object)itemSvc.getItemByName(name.Trim()) : accSvc.getAccountByName(name.Trim());
                        if (existing != null && !modifyExisting) throw new InvalidOperationException("'" + name.Trim() + "' already exists.");
                        if (existing == null && !addNew) throw new InvalidOperationException("'" + name.Trim() + "' does not exist.");
                        object dto = existing ?? (isItem ? (object)new ItemDTO() : new AccountDTO());
                        // Group and units picked on the screen apply to new masters; mapped columns override them.
                        if (existing == null)
                        {
                            setIfEmpty(dto, "ParentGroup", parentGroup);
                            if (isItem) { setIfEmpty(dto, "MainUnit", mainUnit); setIfEmpty(dto, "AltUnit", altUnit); }
                        }
                        foreach (var m in mappings)
                        {
                            PropertyInfo p = isItem ? ItemFieldDefinitions.MemberOf(m.FieldName) : AccountFieldDefinitions.MemberOf(m.FieldName);
                            if (p == null) throw new InvalidOperationException("Unknown field '" + m.FieldName + "'.");
                            string text = cellOf(cells, m);
                            if (string.IsNullOrWhiteSpace(text)) continue;
                            p.SetValue(dto, convert(text.Trim(), p.PropertyType, m.FieldName));
                        }
                        string err = null;
                        bool ok = isItem
                            ? (existing == null ? itemSvc.createItem((ItemDTO)dto, ref err) : itemSvc.modifyItem(name.Trim(), (ItemDTO)dto, ref err))
                            : (existing == null ? accSvc.createAccount((AccountDTO)dto, ref err) : accSvc.modifyAccount(name.Trim(), (AccountDTO)dto, ref err));
                        if (!ok) throw new InvalidOperationException(err ?? "Not saved.");
                        result.Succeeded++;
                        log.RecordSuccess();
                    }
                    catch (Exception ex)
                    {
                        result.Failed++;
                        log.WriteLine("Row " + rowNo + ": " + ex.Message);
                    }
                }
                bool hasErrors = log.End(true);
                result.ErrorLogPath = hasErrors ? log.FilePath : null;
            }
            return result;
        }

        private static string cellOf(string[] cells, Mapping m)
        {
            if (m == null || m.ExcelColumn < 1 || m.ExcelColumn > cells.Length) return null;
            return cells[m.ExcelColumn - 1];
        }

        private static void setIfEmpty(object dto, string member, string value)
        {
            var p = dto.GetType().GetProperty(member);
            if (p != null && p.PropertyType == typeof(string) && !string.IsNullOrWhiteSpace(value) && string.IsNullOrWhiteSpace((string)p.GetValue(dto)))
                p.SetValue(dto, value);
        }

        private static object convert(string text, Type type, string field)
        {
            var t = Nullable.GetUnderlyingType(type) ?? type;
            if (t == typeof(string)) return text;
            if (t == typeof(bool))
            {
                string u = text.ToUpperInvariant();
                return u == "Y" || u == "YES" || u == "TRUE" || u == "1";
            }
            if (t == typeof(DateTime))
            {
                if (DateTime.TryParseExact(text, new[] { "dd-MM-yyyy", "dd/MM/yyyy", "yyyy-MM-dd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)) return d;
                throw new FormatException("'" + text + "' is not a date for " + field + ".");
            }
            if (t.IsEnum) return System.Enum.Parse(t, text, true);
            try { return Convert.ChangeType(text, t, CultureInfo.InvariantCulture); }
            catch (Exception) { throw new FormatException("'" + text + "' is not valid for " + field + "."); }
        }
    }
}
