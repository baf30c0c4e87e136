using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The VoucherSyncGridRow members the program reads and sets.
    /// </summary>
    public partial class VoucherSyncGridRow
    {
        public bool AllowCreateInBO { get; set; }
        public bool AllowModifyInBO { get; set; }
        public bool SendHoCreationToBO { get; set; }
        public bool SendHoModificationToBO { get; set; }
        public long SeriesCode { get; set; }
        public string SeriesName { get; set; }
        public int VMType { get; set; }
        public string VoucherTypeName { get; set; }
    }
}
