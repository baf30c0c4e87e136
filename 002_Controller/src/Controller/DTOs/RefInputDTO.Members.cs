using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The RefInputDTO members the program reads and sets.
    /// </summary>
    public partial class RefInputDTO
    {
        public bool AltCurUnitReq { get; set; }
        public int AmtType { get; set; }
        public List<BillRefGrpBucket> BillRefGrpBuckets { get; set; }
        public double ConFactor { get; set; }
        public int CreditDays { get; set; }
        public int InputMode { get; set; }
        public int ItemSrNo { get; set; }
        public string MainCurUnitName { get; set; }
        public bool ManageDupRef { get; set; }
        public string MasterName1 { get; set; }
        public int MasterType1 { get; set; }
        public bool NextYearPDCDate { get; set; }
        public int RecType { get; set; }
        public List<ReferenceDTO> References { get; set; }
        public bool SetDefaultValues { get; set; }
        public double Value1 { get; set; }
        public double Value2 { get; set; }
        public DateTime VchDate { get; set; }
        public string VchNo { get; set; }
        public long tmpBranchCode { get; set; }
        public long tmpMasterCode1 { get; set; }
        public long tmpMasterCode2 { get; set; }
        public List<ReferenceDTO> tmpPrevRefArr { get; set; }
        public long tmpVchCode { get; set; }
        public int tmpVchtype { get; set; }
    }
}
