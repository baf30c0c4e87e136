using System;

namespace Controller.Services
{
    /// <summary>
    /// What the voucher import shows when a voucher it reads already exists: the voucher (type, series,
    /// number, date), the sheet row it came from, and which of those identify a voucher (ModifiedVchOptions:
    /// 1 number, 2 number and date, 3 number and series, else all three).
    /// </summary>
    public partial class OverwritePromptContext
    {
        public string VchTypeName { get; set; }
        public string VchSeriesName { get => seriesName; set => seriesName = value; }
        public string VchNo { get => vchNo; set => vchNo = value; }
        public DateTime VchDate { get => vchDate; set => vchDate = value; }
        public int RowNo { get; set; }
        public int ModifiedVchOptions { get; set; }
    }
}
