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
