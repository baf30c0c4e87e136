using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Constants;

namespace Controller.Services
{
    /// <summary>
    /// Voucher import from a sheet by a saved format: header fields (FldType 2) fill the InvoiceDTO, body fields fill an
    /// ItemDetail (inventory vouchers) or AccDetail (accounting vouchers) per row, bill sundry fields a BSDetail; rows
    /// with the same VCH_NO (or a blank one) belong to one voucher. Each voucher is saved through InvoiceService; an
    /// existing number in the series is overwritten only when the context allows modifying and the user agrees.
    /// Field names are the DTO members in UPPER_SNAKE (see ImportVchFieldCatalog) plus the screen's own names below.
    /// </summary>
    public partial class ImportVchEngine
    {
        private readonly Action<string> _onStatus;
        private readonly IImportVchSourceReader _reader;
        private readonly Func<OverwritePromptContext, OverwriteChoice> _onOverwrite;
        private readonly Func<ErrorPromptContext, ErrorChoice> _onError;

        /// <summary>reader: null for the default (the sheet file through NPOI).</summary>
        public ImportVchEngine(Action<string> onStatus, IImportVchSourceReader reader,
            Func<OverwritePromptContext, OverwriteChoice> onOverwrite, Func<ErrorPromptContext, ErrorChoice> onError)
        {
            _onStatus = onStatus;
            _reader = reader;
            _onOverwrite = onOverwrite;
            _onError = onError;
        }

        // The screen's field names that are not a DTO member's UPPER_SNAKE name.
        private static readonly Dictionary<string, string> HeaderAliases = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        { ["DATE"] = "Date", ["VCH_SERIES"] = "VchSeriesName", ["ACC_NAME"] = "PartyName", ["NARRATION"] = "Remarks" };
        private static readonly Dictionary<string, string> ItemAliases = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        { ["AMOUNT"] = "Amt", ["UNIT"] = "UnitName" };
        private static readonly Dictionary<string, string> AccAliases = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        { ["ACC_NAME"] = "AccountName" };
        private static readonly Dictionary<string, string> BsAliases = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        { ["BS_NAME"] = "BSName", ["BS_PERCENT"] = "PercentVal", ["BS_AMOUNT"] = "Amt" };

        public ImportVchResultDTO Run(ImportVchContextDTO ctx)
        {
            var result = new ImportVchResultDTO { ErrorLogEntries = new List<string>() };
            if (ctx == null) { result.FatalError = "No import settings."; return result; }
            // A Google sheet (ctx.FilePath is its link) is read into memory first; one that cannot be read ends the run.
            MemoryExcelReader google = null;
            int googleEnd = ctx.EndRow;
            if (ctx.IsGoogleSheet)
            {
                string error = null;
                google = GoogleSheetHelpers.FetchAsMemoryReader(ctx.FilePath, Math.Max(1, ctx.StartRow), ref googleEnd, ref error, null);
                if (google == null) { result.FatalError = error; return result; }
            }
            bool inv = CommonFnc.invVch(ctx.VchType);
            var all = ctx.HeaderFields.Concat(ctx.BodyFields).Concat(ctx.BSFields).ToList();
            int col(FormatFieldMapping m) => ImportExcelProcessor.ExcelColumnNameToNumber(m.ExcelColLetter);
            int maxCol = all.Count == 0 ? 1 : all.Max(col);

            var log = new ImportErrorLogger();
            var svc = new InvoiceService();
            bool overwriteAll = false, skipAllOverwrite = false, skipAllErrors = false;
            using (google)
            using (var npoi = google == null ? new NpoiExcelReader() : null)
            {
                int start = Math.Max(1, ctx.StartRow);
                int end = googleEnd;
                Func<int, int, string> cell;
                if (google != null) cell = google.GetCell;
                else
                {
                    npoi.Open(ctx.FilePath, ctx.SheetNo <= 0 ? 1 : ctx.SheetNo);
                    cell = npoi.GetCell;
                    end = ctx.EndRow > 0 ? ctx.EndRow : npoi.DetectEndRow(start, maxCol);
                }

                // Group the rows into vouchers by VCH_NO.
                var vno = ctx.HeaderFields.FirstOrDefault(f => string.Equals(f.FieldName, "VCH_NO", StringComparison.OrdinalIgnoreCase));
                var groups = new List<List<int>>();
                string lastNo = null;
                for (int r = start; r <= end; r++)
                {
                    result.RowsRead++;
                    string no = vno == null ? null : cell(r, col(vno));
                    if (groups.Count == 0 || (!string.IsNullOrEmpty(no) && no != lastNo)) groups.Add(new List<int>());
                    groups[groups.Count - 1].Add(r);
                    if (!string.IsNullOrEmpty(no)) lastNo = no;
                }

                foreach (var rows in groups)
                {
                    result.ProcessedCount++;
                    _onStatus?.Invoke("Importing voucher " + result.ProcessedCount + " of " + groups.Count);
                    var dto = new InvoiceDTO { VchType = ctx.VchType, VchSeriesName = ctx.VchSeriesName, Date = ctx.DefaultDate, PartyName = ctx.DefaultPartyName };
                    // The screen's defaults stand for a blank column: the sale/purchase account, warehouse and type.
                    if (inv) { dto.MasterName2 = ctx.DefaultSPAccName; dto.ConMCName = ctx.DefaultMCName; dto.STPTName = ctx.DefaultSaleOrPurcTypeName; }
                    try
                    {
                        foreach (var f in ctx.HeaderFields) set(dto, f.FieldName, cell(rows[0], col(f)), HeaderAliases);
                        foreach (int r in rows)
                        {
                            if (ctx.BodyFields.Count > 0 && ctx.BodyFields.Any(f => cell(r, col(f)).Length > 0))
                            {
                                if (inv)
                                {
                                    var it = new ItemDetail { UnitName = ctx.DefaultUnitName };
                                    foreach (var f in ctx.BodyFields) set(it, f.FieldName, cell(r, col(f)), ItemAliases);
                                    if (ctx.SkipItemsWithZeroQty && it.Qty == 0) continue;
                                    if (ctx.AutoCalcItemAmount && it.Amt == 0) it.Amt = it.Qty * it.Price;
                                    dto.ItemDets.Add(it);
                                }
                                else
                                {
                                    var ad = new AccDetail();
                                    foreach (var f in ctx.BodyFields)
                                    {
                                        string text = cell(r, col(f));
                                        // AMOUNT_DR / AMOUNT_CR give the amount and its side (AmountType 1 debit, 2 credit, as the screens use it).
                                        if (string.Equals(f.FieldName, "AMOUNT_DR", StringComparison.OrdinalIgnoreCase) && text.Length > 0) { ad.AmtMainCur = toDouble(text, f.FieldName); ad.AmountType = VoucherConstants.DEBIT; }
                                        else if (string.Equals(f.FieldName, "AMOUNT_CR", StringComparison.OrdinalIgnoreCase) && text.Length > 0) { ad.AmtMainCur = toDouble(text, f.FieldName); ad.AmountType = VoucherConstants.CREDIT; }
                                        else if (!f.FieldName.StartsWith("AMOUNT_", StringComparison.OrdinalIgnoreCase)) set(ad, f.FieldName, text, AccAliases);
                                    }
                                    dto.AccDets.Add(ad);
                                }
                            }
                            if (ctx.BSFields.Any(f => cell(r, col(f)).Length > 0))
                            {
                                var bs = new BSDetail();
                                foreach (var f in ctx.BSFields) set(bs, f.FieldName, cell(r, col(f)), BsAliases);
                                dto.BSDetails.Add(bs);
                            }
                        }

                        DateTime foundDate = default; long code = 0, refCode = 0; int foundType = 0;
                        bool exists = !string.IsNullOrEmpty(dto.VchNo)
                            && svc.vchNoExistInSeries(ctx.SeriesCode, dto.VchNo, ref foundDate, ref code, ref refCode, 0L, 0L, ref foundType);
                        if (exists)
                        {
                            var choice = !ctx.ModifyVouchers || skipAllOverwrite ? OverwriteChoice.Skip
                                : overwriteAll || _onOverwrite == null ? OverwriteChoice.OverwriteAll
                                : _onOverwrite(new OverwritePromptContext { VchSeriesName = dto.VchSeriesName, VchNo = dto.VchNo, VchDate = dto.Date, RowNo = rows[0], ModifiedVchOptions = ctx.ModifiedVchOptions });
                            if (choice == OverwriteChoice.OverwriteAll) overwriteAll = true;
                            if (choice == OverwriteChoice.SkipAllRemaining) skipAllOverwrite = true;
                            if (choice == OverwriteChoice.Skip || choice == OverwriteChoice.SkipAllRemaining) { result.SkipCount++; continue; }
                        }
                        else if (!ctx.AddVouchers) { result.SkipCount++; continue; }

                        string err = null;
                        if (!svc.createInvoice(dto, ref err, exists, ctx.ModifiedVchOptions, ref code))
                            throw new InvalidOperationException(err);
                        result.ImportedCount++;
                        if (exists) { result.ModifyCount++; result.VouchersOverwritten++; }
                        else { result.AddCount++; result.VouchersAdded++; }
                        log.RecordSuccess();
                    }
                    catch (Exception ex)
                    {
                        result.ErrorCount++;
                        result.RowsFailed += rows.Count;
                        string line = "Row " + rows[0] + " (Vch No. " + dto.VchNo + "): " + ex.Message;
                        result.ErrorLogEntries.Add(line);
                        log.WriteLine(line);
                        if (!skipAllErrors && _onError != null && !ctx.SilentImport)
                        {
                            var c = _onError(new ErrorPromptContext { RowNo = rows[0], VchSeriesName = dto.VchSeriesName, VchNo = dto.VchNo, VchDate = dto.Date, ErrorMessage = ex.Message });
                            if (c == ErrorChoice.SkipAll) skipAllErrors = true;
                            if (c == ErrorChoice.AbortImport) break;
                        }
                    }
                }
            }
            bool hasErrors = log.End(true);
            result.ErrorLogPath = hasErrors ? log.FilePath : null;
            result.IsClean = !hasErrors;
            result.Message = result.ImportedCount + " voucher(s) imported, " + result.SkipCount + " skipped, " + result.ErrorCount + " with errors.";
            return result;
        }

        /// <summary>Writes the text to the member the field name stands for; unknown field names are an error of the row.</summary>
        private static void set(object dto, string field, string text, Dictionary<string, string> aliases)
        {
            if (string.IsNullOrEmpty(text)) return;
            string member = aliases.TryGetValue(field, out var a) ? a : null;
            PropertyInfo p = member != null ? dto.GetType().GetProperty(member)
                : dto.GetType().GetProperties().FirstOrDefault(x => x.CanWrite && ImportVchFieldCatalog.ToUpperSnake(x.Name) == field.ToUpperInvariant());
            if (p == null || !p.CanWrite) throw new InvalidOperationException("Field '" + field + "' cannot be imported into this voucher.");
            var t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
            object v;
            if (t == typeof(string)) v = text;
            else if (t == typeof(DateTime)) v = ImportVchDateParser.Parse(text) ?? throw new FormatException("'" + text + "' is not a date for " + field + ".");
            else if (t == typeof(bool)) v = text.Equals("Y", StringComparison.OrdinalIgnoreCase) || text.Equals("YES", StringComparison.OrdinalIgnoreCase) || text == "1" || text.Equals("TRUE", StringComparison.OrdinalIgnoreCase);
            else if (t.IsPrimitive || t == typeof(decimal))
            {
                try { v = Convert.ChangeType(text, t, CultureInfo.InvariantCulture); }
                catch (Exception) { throw new FormatException("'" + text + "' is not valid for " + field + "."); }
            }
            else throw new InvalidOperationException("Field '" + field + "' cannot be imported into this voucher.");
            p.SetValue(dto, v);
        }

        private static double toDouble(string text, string field)
        {
            if (double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out double d)) return d;
            throw new FormatException("'" + text + "' is not valid for " + field + ".");
        }
    }
}
