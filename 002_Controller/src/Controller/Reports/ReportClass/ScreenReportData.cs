using System;
using System.Collections.Generic;
using System.Data;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// What the screen reports share: reading a field of the current recordset row (a DaoRowReader,
    /// a DataRow or DataRowView, or the engine's recordset with Fields[name].Value), describing an
    /// output field, and wrapping one output row.
    /// </summary>
    public static class ScreenReportData
    {
        public const int ALIGN_LEFT = 1;
        public const int ALIGN_RIGHT = 2;
        public const int TYPE_TEXT = 0;
        public const int TYPE_DOUBLE = 1;
        public const int TYPE_DATE = 2;
        public const int TYPE_LONG = 3;

        public static object Value(object recordset, string field)
        {
            object v;
            if (recordset == null) return null;
            if (recordset is DaoRowReader reader) v = reader.GetValue(field);
            else if (recordset is DataRowView rowView) v = rowView.Row.Table.Columns.Contains(field) ? rowView[field] : null;
            else if (recordset is DataRow row) v = row.Table.Columns.Contains(field) ? row[field] : null;
            else
            {
                dynamic rs = recordset;
                v = rs.Fields[field].Value;
            }
            return v is DBNull ? null : v;
        }

        public static string Text(object recordset, string field)
        {
            object v = Value(recordset, field);
            return v == null ? "" : Convert.ToString(v);
        }

        public static double Dbl(object recordset, string field)
        {
            object v = Value(recordset, field);
            return v == null || (v is string s && s.Trim() == "") ? 0d : Convert.ToDouble(v);
        }

        public static long Lng(object recordset, string field)
        {
            object v = Value(recordset, field);
            return v == null ? 0L : Convert.ToInt64(v);
        }

        public static DateTime? Date(object recordset, string field)
        {
            object v = Value(recordset, field);
            if (v == null) return null;
            return v is DateTime d ? d : Convert.ToDateTime(v);
        }

        /// <summary>
        /// An amount column that stays empty (null) when the recordset has no value for it.
        /// </summary>
        public static object OptDbl(object recordset, string field)
        {
            return Value(recordset, field) == null ? null : (object)Dbl(recordset, field);
        }

        /// <summary>
        /// A code as entered (PAN, registration number, action), trimmed and in capitals.
        /// </summary>
        public static string Code(object recordset, string field)
        {
            return Text(recordset, field).Trim().ToUpperInvariant();
        }

        /// <summary>
        /// part as a percentage of whole, to 2 places; 0 when whole is 0.
        /// </summary>
        public static double Percent(double part, double whole)
        {
            return whole == 0 ? 0d : Math.Round(part * 100 / whole, 2);
        }

        /// <summary>
        /// "Cr" for a negative (credit) balance, else "Dr".
        /// </summary>
        public static string DrCr(double bal)
        {
            return bal < 0 ? "Cr" : "Dr";
        }

        /// <summary>
        /// A balance as its amount to 2 places followed by Dr or Cr, e.g. "12.50 Cr".
        /// </summary>
        public static string BalanceText(double bal)
        {
            return Math.Abs(bal).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " " + DrCr(bal);
        }

        /// <summary>
        /// Total GST of a line: IGST, CGST, SGST and cess added, to 2 places.
        /// </summary>
        public static double TaxTotal(double igst, double cgst, double sgst, double cess)
        {
            return Math.Round(igst + cgst + sgst + cess, 2);
        }

        /// <summary>
        /// The four columns of a two-sided statement line (balance sheet, profit and loss): left
        /// particulars and amount, right particulars and amount; an amount with no value stays empty.
        /// </summary>
        public static List<object> Sides(object recordset, string left, string leftAmt, string right, string rightAmt)
        {
            return new List<object> { Text(recordset, left), OptDbl(recordset, leftAmt), Text(recordset, right), OptDbl(recordset, rightAmt) };
        }

        /// <summary>
        /// A two-sided line whose particulars read "Total" on either side.
        /// </summary>
        public static bool IsTotalLine(string left, string right)
        {
            return left.Trim() == "Total" || right.Trim() == "Total";
        }

        public static SRFieldInfoDTO Field(int id, string heading, int width, int align, int dataType, bool showTotal = false)
        {
            return new SRFieldInfoDTO
            {
                Name = "F" + id,
                ColumnID = id,
                Heading = heading,
                Width = width,
                Alignment = align,
                DataType = dataType,
                ShowTotal = showTotal
            };
        }

        /// <summary>
        /// A right-aligned amount column whose total is shown.
        /// </summary>
        public static SRFieldInfoDTO Amount(int id, string heading, int width)
        {
            return Field(id, heading, width, ALIGN_RIGHT, TYPE_DOUBLE, true);
        }

        /// <summary>
        /// The Date, Vch. Type and Vch. No. columns (1 to 3) that voucher-wise reports start with.
        /// </summary>
        public static List<SRFieldInfoDTO> VoucherFields()
        {
            return new List<SRFieldInfoDTO>
            {
                Field(1, "Date", 1100, ALIGN_LEFT, TYPE_DATE),
                Field(2, "Vch. Type", 1200, ALIGN_LEFT, TYPE_TEXT),
                Field(3, "Vch. No.", 1100, ALIGN_LEFT, TYPE_TEXT),
            };
        }

        public static SRRepDataDTO Row(List<object> values, int specialEffects = 0)
        {
            return new SRRepDataDTO { RepFields = values, SpecialEffects = specialEffects };
        }

        /// <summary>
        /// An output row that opens its voucher (the code in vchCodeField) on Enter.
        /// </summary>
        public static SRRepDataDTO VchRow(object recordset, string vchCodeField, List<object> values, int specialEffects = 0)
        {
            SRRepDataDTO row = Row(values, specialEffects);
            row.OnEnterInfo = new SROnEnterInfoDTO { VchCode = Lng(recordset, vchCodeField) };
            return row;
        }

        /// <summary>
        /// Slab set the engine keeps for bill-wise ageing (the one the dashboard reads too).
        /// </summary>
        private const int AGEING_SLABS_BILLWISE = 9;
        public static readonly int[] DEFAULT_AGEING_SLABS = { 30, 60, 90, 120, 150 };

        /// <summary>
        /// Upper limits in days of the ageing slabs from the engine's settings (slots 1..10 are
        /// from/to pairs, slot 11 the number of slabs); five 30-day slabs when the engine gives none.
        /// </summary>
        public static int[] AgeingSlabs()
        {
            try
            {
                object res = Controller.BusyObjects.BusyObj.os.GetAgeingSlabs(AGEING_SLABS_BILLWISE, 0);
                Array a = res as Array;
                if (a == null) return DEFAULT_AGEING_SLABS;
                int lb = a.GetLowerBound(0);
                int count = Convert.ToInt32(a.GetValue(lb + 10));
                if (count < 1 || count > 5) return DEFAULT_AGEING_SLABS;
                int[] limits = new int[count];
                for (int i = 0; i < count; i++) limits[i] = Convert.ToInt32(a.GetValue(lb + 1 + i * 2));
                return limits;
            }
            catch (Exception)
            {
                return DEFAULT_AGEING_SLABS;
            }
        }

        /// <summary>
        /// One amount column per ageing slab ("0-30 Days", "31-60 Days", ...) and one for the age
        /// above the last limit, numbered from firstId on.
        /// </summary>
        public static List<SRFieldInfoDTO> AgeingSlabFields(int firstId, int[] limits)
        {
            List<SRFieldInfoDTO> fields = new List<SRFieldInfoDTO>();
            int from = 0;
            for (int i = 0; i < limits.Length; i++)
            {
                fields.Add(Amount(firstId + i, from + "-" + limits[i] + " Days", 1300));
                from = limits[i] + 1;
            }
            fields.Add(Amount(firstId + limits.Length, "Above " + limits[limits.Length - 1] + " Days", 1300));
            return fields;
        }

        /// <summary>
        /// A recordset field read in the type of the output column showing it: text, amount, date
        /// or number.
        /// </summary>
        public static object Read(object recordset, string field, int dataType)
        {
            switch (dataType)
            {
                case TYPE_DOUBLE: return Dbl(recordset, field);
                case TYPE_DATE: return Date(recordset, field);
                case TYPE_LONG: return Lng(recordset, field);
                default: return Text(recordset, field);
            }
        }

        /// <summary>
        /// The values of a row whose columns show recordset fields as they are: sources[i] feeds
        /// fields[i]; a column with no source (null) stays empty.
        /// </summary>
        public static List<object> Values(object recordset, List<SRFieldInfoDTO> fields, string[] sources)
        {
            List<object> vals = new List<object>(fields.Count);
            for (int i = 0; i < fields.Count; i++)
                vals.Add(i < sources.Length && sources[i] != null ? Read(recordset, sources[i], fields[i].DataType) : null);
            return vals;
        }

        public static SRFieldInfoDTO TextCol(int id, string heading, int width)
        {
            return Field(id, heading, width, ALIGN_LEFT, TYPE_TEXT);
        }

        public static SRFieldInfoDTO DateCol(int id, string heading)
        {
            return Field(id, heading, 1100, ALIGN_LEFT, TYPE_DATE);
        }

        public static SRFieldInfoDTO NumCol(int id, string heading, int width)
        {
            return Field(id, heading, width, ALIGN_RIGHT, TYPE_LONG);
        }

        /// <summary>
        /// An amount column whose total is not shown (rates, balances, percentages).
        /// </summary>
        public static SRFieldInfoDTO RateCol(int id, string heading, int width)
        {
            return Field(id, heading, width, ALIGN_RIGHT, TYPE_DOUBLE);
        }

        /// <summary>
        /// Columns from headings: "#" starts an amount column whose total is shown, "%" an amount
        /// column without total, "@" a date column, "!" a number column; any other heading is a
        /// text column. Columns are numbered from 1 and sized by kind.
        /// </summary>
        public static List<SRFieldInfoDTO> Layout(params string[] headings)
        {
            List<SRFieldInfoDTO> fields = new List<SRFieldInfoDTO>(headings.Length);
            for (int i = 0; i < headings.Length; i++)
            {
                string h = headings[i];
                char k = h.Length > 1 ? h[0] : ' ';
                string name = "#%@!".IndexOf(k) >= 0 ? h.Substring(1) : h;
                fields.Add(k == '#' ? Amount(i + 1, name, 1400) : k == '%' ? RateCol(i + 1, name, 1200)
                    : k == '@' ? DateCol(i + 1, name) : k == '!' ? NumCol(i + 1, name, 900) : TextCol(i + 1, name, 2200));
            }
            return fields;
        }

        /// <summary>
        /// Adds each amount of values (from index first on) to the same slot of totals.
        /// </summary>
        public static void AddTo(double[] totals, List<object> values, int first)
        {
            for (int i = first; i < values.Count && i - first < totals.Length; i++)
                if (values[i] is double d) totals[i - first] += d;
        }

        /// <summary>
        /// The date a report ages or counts to: the report date when set, else the period's end.
        /// </summary>
        public static DateTime AsOn(RepOptionsDTO opt)
        {
            return opt.RepDate != DateTime.MinValue ? opt.RepDate : opt.EndDate;
        }

        /// <summary>
        /// Whole days from date to asOn; 0 when there is no date.
        /// </summary>
        public static long Days(DateTime asOn, DateTime? date)
        {
            return date.HasValue ? (long)(asOn.Date - date.Value.Date).TotalDays : 0;
        }

        /// <summary>
        /// The ageing slab (0-based) that an age in days falls in; limits.Length for ages above the
        /// last limit.
        /// </summary>
        public static int Slab(int[] limits, long days)
        {
            int slab = 0;
            while (slab < limits.Length && days > limits[slab]) slab++;
            return slab;
        }

        /// <summary>
        /// Headings of the GST amount columns that GstAmounts fills.
        /// </summary>
        public static readonly string[] GST_HEADINGS = { "#Taxable Value", "#IGST", "#CGST", "#SGST/UTGST", "#Cess", "#Total Tax" };

        /// <summary>
        /// Field names of the GST amounts of a line starting at D(first): taxable value, IGST,
        /// CGST, SGST/UTGST, cess; the total tax (no source) is worked out by GstAmounts.
        /// </summary>
        public static string[] GstSources(int first)
        {
            return new[] { "D" + first, "D" + (first + 1), "D" + (first + 2), "D" + (first + 3), "D" + (first + 4), null };
        }

        /// <summary>
        /// Puts the total tax (IGST + CGST + SGST + cess) into the slot after the four taxes of
        /// the GST amounts that start at index at.
        /// </summary>
        public static void GstTotal(List<object> values, int at)
        {
            values[at + 5] = TaxTotal(Convert.ToDouble(values[at + 1] ?? 0d), Convert.ToDouble(values[at + 2] ?? 0d),
                Convert.ToDouble(values[at + 3] ?? 0d), Convert.ToDouble(values[at + 4] ?? 0d));
        }

        /// <summary>
        /// Row kinds of a sectioned report line (field I2 by default): a section heading, a detail
        /// and the section's total.
        /// </summary>
        public const int LINE_HEADING = 0, LINE_DETAIL = 1, LINE_TOTAL = 2;

        /// <summary>
        /// A line of a sectioned report read through sources: a detail adds its amounts (from index
        /// firstAmount on) to totals; a total line shows the totals summed since the last total
        /// line and starts them again; a heading is styled as such. gstAt, when not -1, is where
        /// GST amounts (GstSources) start, so their total tax is worked out.
        /// </summary>
        public static SRRepDataDTO SectionLine(object recordset, List<SRFieldInfoDTO> fields, string[] sources, int firstAmount, double[] totals, int gstAt = -1, string kindField = "I2")
        {
            List<object> vals = Values(recordset, fields, sources);
            if (gstAt >= 0) GstTotal(vals, gstAt);
            switch ((int)Lng(recordset, kindField))
            {
                case LINE_HEADING:
                    return Row(vals, SpecialEffectsConstants.SPECIAL_EFFECTS_HEADING);
                case LINE_TOTAL:
                    for (int i = 0; i < totals.Length && firstAmount + i < vals.Count; i++)
                        if (fields[firstAmount + i].DataType == TYPE_DOUBLE) vals[firstAmount + i] = Math.Round(totals[i], 2);
                    Array.Clear(totals, 0, totals.Length);
                    return Row(vals, SpecialEffectsConstants.SPECIAL_EFFECTS_TOTALS);
                default:
                    AddTo(totals, vals, firstAmount);
                    return Row(vals);
            }
        }

        /// <summary>
        /// The given lists of headings or field names one after another.
        /// </summary>
        public static string[] Join(params string[][] parts)
        {
            List<string> all = new List<string>();
            foreach (string[] p in parts) all.AddRange(p);
            return all.ToArray();
        }

        public static List<ReportColumnInfo> Columns(List<SRFieldInfoDTO> fields)
        {
            List<ReportColumnInfo> cols = new List<ReportColumnInfo>();
            foreach (SRFieldInfoDTO f in fields)
            {
                Type t = f.DataType == TYPE_DOUBLE ? typeof(double) : f.DataType == TYPE_DATE ? typeof(DateTime)
                    : f.DataType == TYPE_LONG ? typeof(long) : typeof(string);
                cols.Add(new ReportColumnInfo(f.Heading, f.Name, t, f.Width, f.ShowTotal));
            }
            return cols;
        }
    }
}
