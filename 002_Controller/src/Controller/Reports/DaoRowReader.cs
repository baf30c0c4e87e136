using System;
using System.Collections.Generic;

namespace Controller.Reports
{
    /// <summary>
    /// Walks row by row through a two-dimensional data grid.
    /// </summary>
    public class DaoRowReader
    {
        /// <summary>
        /// ThreadStatic gives each thread its own Current, so readers on different threads do not
        /// overwrite each other.
        /// </summary>
        [ThreadStatic]
        public static DaoRowReader Current;
        private readonly object[,] data;
        private readonly Dictionary<string, int> columnIndex;
        private readonly string[] columnNames;
        /// <summary>
        /// Index of the current row; it ranges from 0 up to rowCount.
        /// </summary>
        private int position;
        private DaoFieldsProxy fields;
        private readonly int rowCount;
    }
}
