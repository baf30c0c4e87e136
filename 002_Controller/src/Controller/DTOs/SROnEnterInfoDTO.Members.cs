using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The SROnEnterInfoDTO members the program reads and sets.
    /// </summary>
    public partial class SROnEnterInfoDTO
    {
        public bool Bool1 { get; set; }
        public double D1 { get; set; }
        public DateTime Date1 { get; set; }
        public int Int1 { get; set; }
        public int Int2 { get; set; }
        public int Int3 { get; set; }
        public long Long1 { get; set; }
        public long Long2 { get; set; }
        public long Long3 { get; set; }
        public long Long4 { get; set; }
        public string Str1 { get; set; }
        public string Str2 { get; set; }
        public string Str3 { get; set; }
        public string Str4 { get; set; }
        public string Str5 { get; set; }
        public string Str6 { get; set; }
        public string Str7 { get; set; }
        public object Var1 { get; set; }
        public object Var2 { get; set; }
        public bool Bool2 { get; set; }
        public bool Bool3 { get; set; }
        public double D2 { get; set; }
        public double D3 { get; set; }
        public DateTime Date2 { get; set; }
        public DateTime EntryDate { get; set; }
        public long Long5 { get; set; }
        public long ControlCode { get; set; }
        public long RecordNo { get; set; }
        public bool IsParent { get; set; }
        public long MasterCode { get; set; }
        public int MasterType { get; set; }
        public bool MasterSrNoFlag { get; set; }
        public int MasterSrNo { get; set; }
        public string SeekKey { get; set; }
        public string PicID { get; set; }
        public long ColorCode { get; set; }
        public int SEConst { get; set; }
        public int LeftSEConst { get; set; }
        public int RightSEConst { get; set; }
        public bool ExcludeFromTotal { get; set; }
        public bool MaintainDoubleDeckerTotals { get; set; }
    }
}
