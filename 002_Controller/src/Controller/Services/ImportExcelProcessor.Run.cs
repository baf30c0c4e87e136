using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Controller.DTOs;
using Controller.Helpers;
using NPOI.SS.UserModel;
using Controller.Constants;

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
            return ImportRows(masterType, rows, startRow, addNew, modifyExisting, mappings, parentGroup, mainUnit, altUnit, options,
                packagingUnit, masterSeriesGrp, conType);
        }

        /// <summary>
        /// Google Sheets: the sheet of the link (sheetId) is read through GoogleSheetHelpers.FetchAsMemoryReader (askYesNo
        /// offers a retry when it cannot be reached) and its rows imported as a workbook's; a sheet that cannot be read
        /// is the run's one failure, with the reason in the log.
        /// </summary>
        public ImportResult RunFromGoogleSheet(int masterType, string sheetId, int startRow, int endRow, bool addNew,
            bool modifyExisting, List<Mapping> mappings, string parentGroup, string mainUnit, string altUnit,
            string packagingUnit, string masterSeriesGrp, string conType, ImportOptions options, Func<string, string, bool> askYesNo)
        {
            string error = null;
            startRow = Math.Max(1, startRow);
            using (MemoryExcelReader sheet = GoogleSheetHelpers.FetchAsMemoryReader(sheetId, startRow, ref endRow, ref error, askYesNo))
            {
                if (sheet == null)
                {
                    using (var log = new ImportErrorLogger())
                    {
                        log.Begin();
                        log.WriteLine("Google sheet '" + sheetId + "': " + error);
                        log.End(true);
                        return new ImportResult { Processed = 0, Failed = 1, ErrorLogPath = log.FilePath };
                    }
                }
                int width = mappings.Count == 0 ? 0 : mappings.Max(m => m.ExcelColumn);
                var rows = new List<string[]>();
                for (int r = startRow; r <= endRow; r++)
                    rows.Add(Enumerable.Range(1, width).Select(c => sheet.GetCell(r, c)).ToArray());
                return ImportRows(masterType, rows, startRow, addNew, modifyExisting, mappings, parentGroup, mainUnit, altUnit, options,
                    packagingUnit, masterSeriesGrp, conType);
            }
        }

        /// <summary>
        /// Imports the given sheet rows (row i is sheet row firstRowNo + i). Existing masters are found by the options'
        /// KeyField ("Alias" / "Code": the alias column, else the name); a new master takes the group, units, packaging
        /// unit, master series group and conversion type picked on the screen unless its columns give them; an existing
        /// one keeps its master series group with RetainMSGCode. With a date-wise pricing date an item's prices are also
        /// kept as its price row from that date, and with SaveHSNOnDate the HSN code as the one in force from its date.
        /// </summary>
        public ImportResult ImportRows(int masterType, IList<string[]> rows, int firstRowNo, bool addNew, bool modifyExisting,
            List<Mapping> mappings, string parentGroup, string mainUnit, string altUnit, ImportOptions options,
            string packagingUnit = null, string masterSeriesGrp = null, string conType = null)
        {
            var result = new ImportResult();
            bool isItem = masterType == MasterConstants.ITEM_MAST;
            if (!isItem && masterType != MasterConstants.ACC_MAST)
                throw new NotSupportedException("Master type " + masterType + " has no importable field list.");
            var itemSvc = isItem ? new ItemService() : null;
            var accSvc = isItem ? null : new AccountService();
            string nameField = isItem ? "ITEM_NAME" : "ACC_NAME";
            bool byAlias = options?.KeyField == "Alias" || options?.KeyField == "Code";
            string keyField = byAlias ? (isItem ? "ITEM_ALIAS" : "ACC_ALIAS") : nameField;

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
                        string key = cellOf(cells, mappings.FirstOrDefault(m => string.Equals(m.FieldName, keyField, StringComparison.OrdinalIgnoreCase)));
                        if (string.IsNullOrWhiteSpace(key)) throw new InvalidOperationException(byAlias ? "Alias is blank." : "Name is blank.");
                        string name = byAlias ? MasterHelper.masterCode2NameIfExist(MasterHelper.masterAlias2Code(key.Trim(), masterType)) : key;
                        object existing = string.IsNullOrEmpty(name) ? null : isItem ? (object)itemSvc.getItemByName(name.Trim()) : accSvc.getAccountByName(name.Trim());
                        if (string.IsNullOrEmpty(name)) name = key;
                        if (existing != null && !modifyExisting) throw new InvalidOperationException("'" + name.Trim() + "' already exists.");
                        if (existing == null && !addNew) throw new InvalidOperationException("'" + name.Trim() + "' does not exist.");
                        object dto = existing ?? (isItem ? (object)new ItemDTO() : new AccountDTO());
                        // Group and units picked on the screen apply to new masters; mapped columns override them.
                        if (existing == null)
                        {
                            setIfEmpty(dto, "ParentGroup", parentGroup);
                            if (isItem) { setIfEmpty(dto, "MainUnit", mainUnit); setIfEmpty(dto, "AltUnit", altUnit); }
                            if (isItem) setIfEmpty(dto, "PackingUnitName", packagingUnit);
                            setIfEmpty(dto, "MasterSeriesGroup", masterSeriesGrp);
                            if (isItem && ImportFieldMapper.ConversionTypeStr2Num(conType) >= 0) ((ItemDTO)dto).ConFactorType = (short)ImportFieldMapper.ConversionTypeStr2Num(conType);
                        }
                        foreach (var m in mappings)
                        {
                            PropertyInfo p = isItem ? ItemFieldDefinitions.MemberOf(m.FieldName) : AccountFieldDefinitions.MemberOf(m.FieldName);
                            if (p == null) throw new InvalidOperationException("Unknown field '" + m.FieldName + "'.");
                            string text = cellOf(cells, m);
                            if (string.IsNullOrWhiteSpace(text)) continue;
                            if (existing != null && options?.RetainMSGCode == true && p.Name == "MasterSeriesGroup") continue;
                            p.SetValue(dto, convert(text.Trim(), p.PropertyType, m.FieldName));
                        }
                        applyDateWise(dto, options);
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

        // The date-wise options: the item's prices as its head-office price row from the pricing date, the HSN code as
        // the one in force from the HSN date (an entry of the same date is replaced).
        private static void applyDateWise(object dto, ImportOptions options)
        {
            if (options == null) return;
            if (dto is ItemDTO item && options.DateWisePricingDate != DateTime.MinValue)
            {
                BranchWisePriceInfo row = new MasterService().buildPriceInfoFromItemDTO(item, 0);
                row.WEFDate = options.DateWisePricingDate;
                item.MaintainMultiBranchDet = (item.MaintainMultiBranchDet ?? new List<BranchWisePriceInfo>())
                    .Where(r => r.tmpBranchCode != 0 || r.WEFDate != row.WEFDate).Concat(new[] { row }).ToList();
            }
            string hsn = (dto as ItemDTO)?.HSNCode ?? (dto as AccountDTO)?.HSNCode;
            if (!options.SaveHSNOnDate || options.DateWiseHSNDate == DateTime.MinValue || string.IsNullOrWhiteSpace(hsn)) return;
            var list = (dto as ItemDTO)?.DateWiseHSNInfo ?? (dto as AccountDTO)?.DateWiseHSNInfo ?? new List<DateWiseHSN>();
            list.RemoveAll(h => h.wef == options.DateWiseHSNDate);
            list.Add(new DateWiseHSN { HSN = hsn.Trim(), wef = options.DateWiseHSNDate, SrNo = (list.Count + 1).ToString() });
            if (dto is ItemDTO i2) i2.DateWiseHSNInfo = list; else ((AccountDTO)dto).DateWiseHSNInfo = list;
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
