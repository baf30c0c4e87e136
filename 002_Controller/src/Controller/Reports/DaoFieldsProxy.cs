using System.Collections.Generic;

namespace Controller.Reports
{
    /// <summary>
    /// Exposes one row of a two-dimensional data grid, looking up columns by name through
    /// columnIndex.
    /// </summary>
    public class DaoFieldsProxy
    {
        private readonly object[,] data;
        private readonly Dictionary<string, int> columnIndex;
        private readonly string[] columnNames;
        private readonly int row;
    }
}
