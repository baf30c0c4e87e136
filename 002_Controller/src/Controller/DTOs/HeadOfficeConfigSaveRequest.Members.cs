using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The HeadOfficeConfigSaveRequest members the program reads and sets.
    /// </summary>
    public partial class HeadOfficeConfigSaveRequest
    {
        public bool AccOpBalBO { get; set; }
        public bool AccOpBalHO { get; set; }
        public bool BankRecoBO { get; set; }
        public bool BankRecoHO { get; set; }
        public bool CCOpBalBO { get; set; }
        public bool CCOpBalHO { get; set; }
        public bool EnableDataSync { get; set; }
        public object ExistingBlob { get; set; }
        public bool ItemOpBalBO { get; set; }
        public bool ItemOpBalHO { get; set; }
        public object LoadedConfig { get; set; }
        public long Stamp { get; set; }
        public string VchSeriesGrpCode { get; set; }
        public object VisibleMasters { get; set; }
        public object VisibleVouchers { get; set; }
    }
}
