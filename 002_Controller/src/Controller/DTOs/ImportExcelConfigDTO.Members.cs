using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The ImportExcelConfigDTO members the program reads and sets.
    /// </summary>
    public partial class ImportExcelConfigDTO
    {
        public bool AddMasters { get; set; }
        public bool ModifyMasters { get; set; }
        public int AltUnit { get; set; }
        public short CFMode { get; set; }
        public List<string> ConnectedStrings { get; set; }
        public string DocName { get; set; }
        public int EmpSalaryMode { get; set; }
        public double EndingRow { get; set; }
        public string ExcelFilePath { get; set; }
        public short ExcelSheetNo { get; set; }
        public short ImportType { get; set; }
        public int KeyField { get; set; }
        public int MCCode { get; set; }
        public int MSGroup { get; set; }
        public int MasterType { get; set; }
        public int PackingUnit { get; set; }
        public int ParentGroup { get; set; }
        public double StartingRow { get; set; }
        public int Unit { get; set; }
    }
}
