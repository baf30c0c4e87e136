/*
 * Walks an in-memory, field-by-row recordset like a forward cursor, reading the current row by
 * column name through typed getters. The constructor rebuilds the name list from the index map and
 * records itself as Current for the calling thread. Fields is built lazily for the current
 * position and dropped on every move, so it never points at an old row. The getters give null or
 * zero for DBNull, for an unknown name, or when the position is past the end.
 */
using System;
using System.Collections.Generic;

namespace Controller.Reports
{
    public class DaoRowReader
    {
        /// <summary>
        /// ThreadStatic: each thread sees only the reader it constructed last.
        /// </summary>
        [ThreadStatic]
        public static DaoRowReader Current;
        private readonly object[,] data;
        private readonly Dictionary<string, int> columnIndex;
        private readonly string[] columnNames;
        private int position;
        private DaoFieldsProxy fields;
        private readonly int rowCount;

        /// <summary>
        /// data is laid out as a recordset's GetRows result: data[field, row].
        /// </summary>
        public DaoRowReader(object[,] data, Dictionary<string, int> columnIndex)
        {
            this.data = data;
            this.columnIndex = columnIndex;
            // A null array gives zero rows and zero fields, so EOF is true at once.
            rowCount = data == null ? 0 : data.GetLength(1);
            int fieldCount = data == null ? 0 : data.GetLength(0);
            columnNames = new string[fieldCount];
            // When two names map to one index, the name enumerated first keeps the slot; indexes
            // outside the array are skipped.
            foreach (KeyValuePair<string, int> kv in columnIndex)
                if (kv.Value >= 0 && kv.Value < fieldCount && columnNames[kv.Value] == null)
                    columnNames[kv.Value] = kv.Key;
            position = 0;
            Current = this;
        }

        public bool EOF { get { return position >= rowCount; } }
        public int RecordCount { get { return rowCount; } }

        public DaoFieldsProxy Fields
        {
            get
            {
                if (fields == null)
                    fields = new DaoFieldsProxy(data, columnIndex, columnNames, position);
                return fields;
            }
        }

        public void MoveFirst() { Move(0); }
        public void MoveNext() { Move(position + 1); }
        /// <summary>
        /// On an empty set this moves to -1, which GetValue treats as no row.
        /// </summary>
        public void MoveLast() { Move(rowCount - 1); }

        private void Move(int newPos)
        {
            position = newPos;
            fields = null;
        }

        public object GetValue(string name)
        {
            int idx;
            if (EOF || position < 0 || !columnIndex.TryGetValue(name, out idx))
                return null;
            object v = data[idx, position];
            return v is DBNull ? null : v;
        }

        public string GetString(string name)
        {
            object v = GetValue(name);
            return v == null ? null : Convert.ToString(v);
        }

        public int GetInt(string name)
        {
            object v = GetValue(name);
            // Convert throws on text that is not a number; only null and DBNull turn into 0.
            return v == null ? 0 : Convert.ToInt32(v);
        }

        public long GetLong(string name)
        {
            object v = GetValue(name);
            return v == null ? 0L : Convert.ToInt64(v);
        }

        public double GetDouble(string name)
        {
            object v = GetValue(name);
            return v == null ? 0d : Convert.ToDouble(v);
        }
    }
}
