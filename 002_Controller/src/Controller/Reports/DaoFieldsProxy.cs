/*
 * Gives access to the fields of one row of a field-by-row array, by position or by name, and
 * builds a new DaoFieldProxy on each lookup. The row number is fixed at construction, so the proxy
 * keeps pointing at that row even after a reader moves on.
 */
using System.Collections.Generic;

namespace Controller.Reports
{
    public class DaoFieldsProxy
    {
        private readonly object[,] data;
        private readonly Dictionary<string, int> columnIndex;
        private readonly string[] columnNames;
        private readonly int row;

        public DaoFieldsProxy(object[,] data, Dictionary<string, int> columnIndex, string[] columnNames, int row)
        {
            this.data = data;
            this.columnIndex = columnIndex;
            this.columnNames = columnNames;
            this.row = row;
        }

        public int Count { get { return columnNames.Length; } }

        public DaoFieldProxy this[int index]
        {
            get { return new DaoFieldProxy(columnNames[index], data[index, row]); }
        }

        public DaoFieldProxy this[string name]
        {
            get
            {
                int idx;
                if (!columnIndex.TryGetValue(name, out idx))
                    throw new KeyNotFoundException("Field '" + name + "' is not in the recordset.");
                return new DaoFieldProxy(columnNames[idx], data[idx, row]);
            }
        }
    }
}
