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

        public static SRRepDataDTO Row(List<object> values, int specialEffects = 0)
        {
            return new SRRepDataDTO { RepFields = values, SpecialEffects = specialEffects };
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
