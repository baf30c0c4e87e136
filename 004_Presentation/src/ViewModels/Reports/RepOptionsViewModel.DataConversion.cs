/*
 * Turns a server report result (ReportDataResultDTO) into a DataTable and supplies small value
 * helpers around it. convertToDataTable lays out one column per FieldsInfo entry followed by fixed
 * underscore-prefixed metadata columns. It copies each row's values by position, parsing numeric
 * text, and fills the metadata from OnEnterData and OtherInfo1Data at the same source row index.
 * It consumes the DTO, clearing and nulling its row lists once the table is loaded. cellHasValue
 * and safeDouble decide whether a cell holds a value and read loosely typed cells as doubles, and
 * clearSharedScreenRepTemp empties a recordset-style cursor, but only for names listed in
 * _sharedTempCsrNames.
 */
using System;
using System.Data;
using System.Globalization;
using Controller.DTOs;

namespace Presentation.ViewModels.Reports
{
    public partial class RepOptionsViewModel
    {
        // ─── IsDBNull-equivalent — NULL or whitespace = false ──────────────────
        private static bool cellHasValue(object value)
        {
            // Only strings are checked for content; any other non-null value counts as present, so
            // numeric 0, false and default(DateTime) all return true.
            if (value == null || value is DBNull) return false;
            if (value is string s) return !string.IsNullOrWhiteSpace(s);
            return true;
        }

        // ─── Safe double conversion without VB.NET CDbl() ─────────────────────
        // Use when a ReportDataResultDTO column may be string/int/long for a numeric role.
        private static bool safeDouble(object value, out double result)
        {
            // result is zero on every false return, and also when a string fails to parse, since
            // TryParse writes 0 on failure.
            result = 0;
            if (value == null || value is DBNull) return false;
            if (value is double d) { result = d; return true; }
            if (value is int i)    { result = i; return true; }
            if (value is long l)   { result = l; return true; }
            if (value is float f)  { result = f; return true; }
            // The decimal-to-double cast can round values with more significant digits than a
            // double holds.
            if (value is decimal dec) { result = (double)dec; return true; }
            if (value is string s)
            {
                // Commas are dropped as thousands separators first, so "1,234.50 Dr" becomes
                // "1234.50 Dr" and then, after the suffix strip, parses to 1234.5.
                s = s.Replace(",", "").Trim();
                // A string that is empty after stripping counts as a successful zero, unlike
                // cellHasValue, which treats a blank as no value; a caller that must tell blank
                // from zero has to check first.
                if (s == "") { result = 0; return true; }
                // Balance strings may carry a " Dr" / " Cr" suffix, which
                // would otherwise make double.TryParse fail.
                if (s.EndsWith(" Dr") || s.EndsWith(" Cr"))
                    s = s.Substring(0, s.Length - 3).Trim();
                // NumberStyles.Any with the invariant culture accepts a sign, an exponent and
                // parentheses for negatives, so "(250)" gives -250, and always uses '.' as the
                // decimal point whatever the user's locale.
                return double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out result);
            }
            // Other types such as short, byte or DateTime are rejected rather than converted.
            return false;
        }

        // ─── Clear shared temp table for re-execution ─────────────────────────
        //
        // Only cursors listed in _sharedTempCsrNames are cleared, so that a
        // re-run of the report starts from a clean result set.
        private void clearSharedScreenRepTemp(dynamic rst, string csrName)
        {
            // A null, empty or unlisted cursor name returns before any member of rst is called.
            if (string.IsNullOrEmpty(csrName) || !_sharedTempCsrNames.Contains(csrName)) return;
            try
            {
                // rst is dynamic, so MoveFirst, EOF, Delete and MoveNext are bound at run time; a
                // missing member throws there and lands in the outer catch.
                rst.MoveFirst();
                while (!rst.EOF)
                {
                    // A row that fails to delete is passed over and the walk continues with
                    // MoveNext, so the cursor can end with some rows left.
                    try { rst.Delete(); } catch { }
                    rst.MoveNext();
                }
            }
            catch { /* best-effort: don't break the main flow */ }
        }

        // Converts a ReportDataResultDTO to a DataTable.
        // Column types are declared from FieldsInfo.DataType; numeric text is
        // parsed while the rows are built.
        //
        // Data type mapping:
        //   1=Numeric, 5=NumericFn → object (numeric text parsed to double)
        //   4=DateTime             → object (server sends DateTime objects directly — DO NOT convert to double)
        //   3=FormattedNumber      → object (numeric text parsed to long)
        //   2=Date                 → object (server sends DateTime objects directly — DO NOT convert to double)
        //   0=Text                 → string
        private DataTable convertToDataTable(ReportDataResultDTO result)
        {
            // The table is built in two blocks: one column per FieldsInfo entry in order, then the
            // fixed metadata columns after them, so data column i matches FieldsInfo[i] and row
            // value i.
            var dt = new DataTable();

            // Data columns — type determined by DataType.
            foreach (var fi in result.FieldsInfo)
            {
                // A field with no name falls back to Col plus its ColumnID, e.g. ColumnID 7 gives
                // "Col7".
                string name = String.IsNullOrEmpty(fi.Name) ? $"Col{fi.ColumnID}" : fi.Name;
                // A duplicate name gets a numeric suffix so that every field keeps its FieldsInfo
                // index as its column position for the positional copy below.
                string baseName = name;
                // Trace: three fields named Amount become Amount, Amount_1 and Amount_2; dupNo
                // restarts at 1 for each field.
                int dupNo = 1;
                while (dt.Columns.Contains(name)) name = $"{baseName}_{dupNo++}";
                Type colType;
                // Every listed non-text type ends up as object, and any DataType not listed, not
                // only 0, falls to string; object columns let a parsed double or long sit beside
                // an unparsed string from another row.
                switch (fi.DataType)
                {
                    case 2: // Date - server sends DateTime objects, DO NOT convert to double
                    case 4: // DateTime - server sends DateTime objects, DO NOT convert to double
                        colType = typeof(object);
                        break;
                    case 1: // Numeric
                    case 5: // NumericFn
                        colType = typeof(object);
                        break;
                    case 3: // FormattedNumber
                        colType = typeof(object);
                        break;
                    default: // 0=Text
                        colType = typeof(string);
                        break;
                }

                // Always use object type for all numeric columns - store in double directly
                dt.Columns.Add(name, colType);
            }

            // Metadata columns — pre-typed so nulls are clean DBNull.Value
            dt.Columns.Add("_VchCode",             typeof(long));
            dt.Columns.Add("_VchType",             typeof(int));
            dt.Columns.Add("_ControlCode",        typeof(long));
            dt.Columns.Add("_RecordNo",            typeof(long));
            dt.Columns.Add("_IsParent",            typeof(bool));
            dt.Columns.Add("_MasterCode",          typeof(long));
            dt.Columns.Add("_MasterType",          typeof(int));
            dt.Columns.Add("_MasterSrNoFlag",      typeof(bool));
            dt.Columns.Add("_MasterSrNo",          typeof(int));
            dt.Columns.Add("_SeekKey",             typeof(string));
            dt.Columns.Add("_PicID",               typeof(string));
            dt.Columns.Add("_Bool1",               typeof(bool));
            dt.Columns.Add("_Bool2",               typeof(bool));
            dt.Columns.Add("_Bool3",               typeof(bool));
            dt.Columns.Add("_Str1",                typeof(string));
            dt.Columns.Add("_Str2",                typeof(string));
            dt.Columns.Add("_Str3",                typeof(string));
            dt.Columns.Add("_Str4",                typeof(string));
            dt.Columns.Add("_Str5",                typeof(string));
            dt.Columns.Add("_Str6",                typeof(string));
            dt.Columns.Add("_Str7",                typeof(string));
            dt.Columns.Add("_Long1",               typeof(long));
            dt.Columns.Add("_Long2",               typeof(long));
            dt.Columns.Add("_Long3",               typeof(long));
            dt.Columns.Add("_Long4",               typeof(long));
            dt.Columns.Add("_Long5",               typeof(long));
            dt.Columns.Add("_Int1",                typeof(int));
            dt.Columns.Add("_Int2",                typeof(int));
            dt.Columns.Add("_Int3",                typeof(int));
            dt.Columns.Add("_Var1",                typeof(int));
            dt.Columns.Add("_Var2",                typeof(int));
            dt.Columns.Add("_Date1",               typeof(DateTime));
            dt.Columns.Add("_Date2",               typeof(DateTime));
            // _OtherInfo1 is object because it holds the per-row collection from OtherInfo1Data as
            // it is.
            dt.Columns.Add("_OtherInfo1",          typeof(object));
            dt.Columns.Add("_D1", typeof(double));
            dt.Columns.Add("_D2", typeof(double));
            dt.Columns.Add("_D3", typeof(double));
            dt.Columns.Add("_ColorCode",           typeof(long));
            dt.Columns.Add("_SEConst",             typeof(int));
            dt.Columns.Add("_LeftSEConst",         typeof(int));
            dt.Columns.Add("_RightSEConst",        typeof(int));
            dt.Columns.Add("_ExcludeFromTotal",    typeof(bool));
            dt.Columns.Add("_MaintainDoubleDeckerTotals", typeof(bool));
            dt.Columns.Add("_EntryDate",           typeof(DateTime));

            // BeginLoadData suspends notifications, index upkeep and constraint checks, keeping
            // the many LoadDataRow calls below cheap until EndLoadData.
            dt.BeginLoadData();

            // onEnterIdx counts source rows, not table rows, which keeps OnEnterData and
            // OtherInfo1Data aligned with result.Rows.
            int onEnterIdx = 0;
            // colCount includes the metadata columns, so meta spans the whole table width.
            int colCount   = dt.Columns.Count;
            foreach (var row in result.Rows)
            {
                // An empty source row adds no table row but still advances onEnterIdx; with rows
                // [A, empty, B], A takes OnEnterData[0] and B takes OnEnterData[2].
                if (row.Count == 0)
                {
                    onEnterIdx++;
                    continue;
                }

                object[] meta = new object[colCount];

                // Populate ALL columns from server data by position (1:1 mapping with FieldsInfo)
                for (int i = 0; i < colCount; i++)
                {
                    // Every cell starts as DBNull, so metadata cells stay null when the row has no
                    // OnEnterData entry, and data cells stay null where the row is shorter than
                    // FieldsInfo.
                    meta[i] = DBNull.Value;  // Initialize to NULL
                }

                // Copy server data values; numeric text is parsed for numeric columns
                for (int i = 0; i < row.Count && i < colCount; i++)
                {
                    // Copying is positional, value i into column i; the colCount bound stops a
                    // longer row from indexing past the table.
                    var val = row[i];
                    // null and DBNull source values leave the cell as DBNull.
                    if (val != null && val != DBNull.Value)
                    {
                        var dataCol = dt.Columns[i];
                        if (val is string str)
                        {
                            // No data column is created as double or long, so in practice only
                            // object-typed columns reach parsing, and text columns keep their
                            // strings as sent.
                            if (dataCol.DataType == typeof(double) ||
                                dataCol.DataType == typeof(long) ||
                                dataCol.DataType == typeof(object)) // numeric columns are created as object
                            {
                                // Skip empty/whitespace strings - leave as DBNull.Value (empty cell)
                                if (string.IsNullOrWhiteSpace(str)) continue;
                                
                                // Try to parse as double if column is numeric
                                if (i < result.FieldsInfo.Count && 
                                    (result.FieldsInfo[i].DataType == 1 ||  // Numeric
                                     result.FieldsInfo[i].DataType == 5))    // NumericFn
                                {
                                    // Numeric and NumericFn strings lose commas and parse
                                    // invariantly, e.g. "1,234.50" becomes 1234.5; unlike
                                    // safeDouble, a " Dr" or " Cr" suffix is not stripped, so "500
                                    // Dr" fails and is kept as text.
                                    if (double.TryParse(str.Replace(",", ""), NumberStyles.Any, CultureInfo.InvariantCulture, out double dblVal))
                                    {
                                        meta[i] = dblVal;
                                        continue;
                                    }
                                }
                                // Or parse as long if data type is FormattedNumber
                                else if (i < result.FieldsInfo.Count && 
                                         result.FieldsInfo[i].DataType == 3)  // FormattedNumber
                                {
                                    // long.TryParse runs with default integer styles and the
                                    // current culture, so "1,234" becomes 1234, but "12.5" or
                                    // "(5)" fails and the original string is stored.
                                    if (long.TryParse(str.Replace(",", ""), out long longVal))
                                    {
                                        meta[i] = longVal;
                                        continue;
                                    }
                                }
                                // Fall back to original string if parsing fails
                                meta[i] = val;
                            }
                            else
                            {
                                meta[i] = val;
                            }
                        }
                        else
                        {
                            // Non-string values, such as DateTime objects for Date and DateTime
                            // fields or numbers the server already typed, are stored as sent
                            // without conversion.
                            meta[i] = val;
                        }
                    }
                }

                // OnEnterData is optional; when it is null or shorter than the rows, this row's
                // metadata columns stay DBNull.
                if (result.OnEnterData != null && onEnterIdx < result.OnEnterData.Count)
                {
                    var oe = result.OnEnterData[onEnterIdx];
                    meta[dt.Columns["_VchCode"].Ordinal]             = oe.VchCode;
                    // Voucher type is taken from Var1; when that yields 0,
                    // Int1 is used instead.
                    int vidR5 = 0;
                    // Var1 is matched by runtime type: an int as is, a long cast to int, a bool as
                    // 1 or 0, anything else parsed from its ToString, and 0 if none of these
                    // works.
                    var s = oe.Var1;
                    if      (s is int i1)             vidR5 = i1;
                    else if (s is long l1)            vidR5 = (int)l1;
                    else if (s is bool bl1)           vidR5 = bl1 ? 1 : 0;
                    else if (oe.Var1 != null && int.TryParse(oe.Var1.ToString(), out int p1)) vidR5 = p1;
                    
                    // Trace: Var1 "12" gives 12; Var1 null with Int1 7 gives 7; Var1 false with
                    // Int1 7 also gives 7, because false maps to 0. A negative Var1 is kept, since
                    // only 0 triggers the fallback.
                    if (vidR5 == 0 && oe.Int1 > 0)
                        vidR5 = oe.Int1;
                    
                    meta[dt.Columns["_VchType"].Ordinal] = vidR5;
                    meta[dt.Columns["_ControlCode"].Ordinal]    = oe.ControlCode;
                    meta[dt.Columns["_RecordNo"].Ordinal]        = oe.RecordNo;
                    meta[dt.Columns["_IsParent"].Ordinal]        = oe.IsParent;
                    meta[dt.Columns["_MasterCode"].Ordinal]      = oe.MasterCode;
                    meta[dt.Columns["_MasterType"].Ordinal]      = oe.MasterType;
                    meta[dt.Columns["_MasterSrNoFlag"].Ordinal]  = oe.MasterSrNoFlag;
                    meta[dt.Columns["_MasterSrNo"].Ordinal]      = oe.MasterSrNo;
                    // Null strings are stored as empty strings, so these string columns are never
                    // DBNull for a row that has an OnEnterData entry.
                    meta[dt.Columns["_SeekKey"].Ordinal]         = oe.SeekKey     ?? "";
                    meta[dt.Columns["_PicID"].Ordinal]           = oe.PicID       ?? "";
                    meta[dt.Columns["_Bool1"].Ordinal]           = oe.Bool1;
                    meta[dt.Columns["_Bool2"].Ordinal]           = oe.Bool2;
                    meta[dt.Columns["_Bool3"].Ordinal]           = oe.Bool3;
                    meta[dt.Columns["_Str1"].Ordinal]            = oe.Str1        ?? "";
                    meta[dt.Columns["_Str2"].Ordinal]            = oe.Str2        ?? "";
                    meta[dt.Columns["_Str3"].Ordinal]            = oe.Str3        ?? "";
                    meta[dt.Columns["_Str4"].Ordinal]            = oe.Str4        ?? "";
                    meta[dt.Columns["_Str5"].Ordinal]            = oe.Str5        ?? "";
                    meta[dt.Columns["_Str6"].Ordinal]            = oe.Str6        ?? "";
                    meta[dt.Columns["_Str7"].Ordinal]            = oe.Str7        ?? "";
                    meta[dt.Columns["_Long1"].Ordinal]           = oe.Long1;
                    meta[dt.Columns["_Long2"].Ordinal]           = oe.Long2;
                    meta[dt.Columns["_Long3"].Ordinal]           = oe.Long3;
                    meta[dt.Columns["_Long4"].Ordinal]           = oe.Long4;
                    meta[dt.Columns["_Long5"].Ordinal]           = oe.Long5;
                    meta[dt.Columns["_Int1"].Ordinal]            = oe.Int1;
                    meta[dt.Columns["_Int2"].Ordinal]            = oe.Int2;
                    meta[dt.Columns["_Int3"].Ordinal]            = oe.Int3;
                    {
                        // Same conversion as for _VchType but without the Int1 fallback, so _Var1
                        // can be 0 while _VchType holds Int1.
                        var s2 = oe.Var1;
                        int v2 = 0;
                        if      (s2 is int i2)            v2 = i2;
                        else if (s2 is long l2)           v2 = (int)l2;
                        else if (s2 is bool bl2)          v2 = bl2 ? 1 : 0;
                        else if (oe.Var1 != null && int.TryParse(oe.Var1.ToString(), out int p2)) v2 = p2;
                        meta[dt.Columns["_Var1"].Ordinal] = v2;
                    }
                    {
                        // Var2 gets the identical conversion, giving 0 when it can't be read as an
                        // int.
                        var s3 = oe.Var2;
                        int v3 = 0;
                        if      (s3 is int i3)            v3 = i3;
                        else if (s3 is long l3)           v3 = (int)l3;
                        else if (s3 is bool bl3)          v3 = bl3 ? 1 : 0;
                        else if (oe.Var2 != null && int.TryParse(oe.Var2.ToString(), out int p3)) v3 = p3;
                        meta[dt.Columns["_Var2"].Ordinal] = v3;
                    }
                    // default(DateTime) stands for no date and is stored as DBNull, so consumers
                    // test these cells for DBNull rather than for the minimum date.
                    meta[dt.Columns["_Date1"].Ordinal] = oe.Date1 != default(DateTime) ? (object)oe.Date1 : DBNull.Value;
                    meta[dt.Columns["_Date2"].Ordinal] = oe.Date2 != default(DateTime) ? (object)oe.Date2 : DBNull.Value;
                    meta[dt.Columns["_EntryDate"].Ordinal] = oe.EntryDate != default(DateTime) ? (object)oe.EntryDate : DBNull.Value;
                    meta[dt.Columns["_D1"].Ordinal] = oe.D1;
                    meta[dt.Columns["_D2"].Ordinal] = oe.D2;
                    meta[dt.Columns["_D3"].Ordinal] = oe.D3;
                    meta[dt.Columns["_ColorCode"].Ordinal]       = oe.ColorCode;
                    meta[dt.Columns["_SEConst"].Ordinal]         = oe.SEConst;
                    meta[dt.Columns["_LeftSEConst"].Ordinal]     = oe.LeftSEConst;
                    meta[dt.Columns["_RightSEConst"].Ordinal]    = oe.RightSEConst;
                    meta[dt.Columns["_ExcludeFromTotal"].Ordinal] = oe.ExcludeFromTotal;
                    meta[dt.Columns["_MaintainDoubleDeckerTotals"].Ordinal] = oe.MaintainDoubleDeckerTotals;
                }

                // The cell is set only when OtherInfo1Data has a non-null, non-empty entry at this
                // source index; otherwise it stays DBNull.
                if (result.OtherInfo1Data != null && onEnterIdx < result.OtherInfo1Data.Count &&
                    result.OtherInfo1Data[onEnterIdx] != null && result.OtherInfo1Data[onEnterIdx].Count > 0)
                {
                    meta[dt.Columns["_OtherInfo1"].Ordinal] = result.OtherInfo1Data[onEnterIdx];
                }

                // acceptChanges true loads each row in the Unchanged state; this table has no
                // primary key, so every call adds a new row.
                dt.LoadDataRow(meta, true);
                onEnterIdx++;
            }

            // EndLoadData restores notifications, indexes and constraint checks.
            dt.EndLoadData();

            // Free the source data as early as possible
            result.Rows.Clear();
            // Rows is null afterwards, so the same DTO can't be converted again; FieldsInfo and
            // OnEnterData are left in place.
            result.Rows = null;
            // Clearing the outer OtherInfo1Data list does not empty the per-row collections
            // already placed in _OtherInfo1 cells.
            result.OtherInfo1Data?.Clear();
            result.OtherInfo1Data = null;

            return dt;
        }
    }
}
