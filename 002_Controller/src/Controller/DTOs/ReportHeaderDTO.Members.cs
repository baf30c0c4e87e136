using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The ReportHeaderDTO members the program reads and sets.
    /// </summary>
    public partial class ReportHeaderDTO
    {
        public string Alignment { get; set; }
        public string BindingPath { get; set; }
        public bool CanUserSort { get; set; }
        public string Caption { get; set; }
        public string CellStyleKey { get; set; }
        public string ColumnType { get; set; }
        public string DataType { get; set; }
        public int DisplayOrder { get; set; }
        public string HeaderStyleKey { get; set; }
        public string Visibility { get; set; }
        public double Width { get; set; }
    }
}
