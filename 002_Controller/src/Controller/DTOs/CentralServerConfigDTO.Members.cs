using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The CentralServerConfigDTO members the program reads and sets.
    /// </summary>
    public partial class CentralServerConfigDTO
    {
        public Domain.Enums.AskForSyncMode AskForSyncHOData { get; set; }
        public string BranchCode { get; set; }
        public string CentralSvrIP { get; set; }
        public string CompanyCode { get; set; }
        public bool DataSyncAtCompClose { get; set; }
        public bool DataSyncAtCompLogin { get; set; }
        public bool DataSyncPeriodic { get; set; }
        public bool ReadSvrInfoFromFile { get; set; }
        public string SvrFileName { get; set; }
        public string SvrPassword { get; set; }
        public string SvrUserName { get; set; }
        public int SyncTimer { get; set; }
        public string UserName { get; set; }
    }
}
