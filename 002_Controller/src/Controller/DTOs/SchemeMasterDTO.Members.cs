using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The SchemeMasterDTO members the program reads and sets.
    /// </summary>
    public partial class SchemeMasterDTO
    {
        public string Alias { get; set; }
        public int ApplyScheme { get; set; }
        public int Basis { get; set; }
        public bool ChangeNameInOtherFY { get; set; }
        public int ClubbedOn { get; set; }
        public List<SchemeDetailDTO> Details { get; set; }
        public bool IGRPWise { get; set; }
        public bool InclusiveOfVAT { get; set; }
        public bool ItemWise { get; set; }
        public string MasterSeriesGroup { get; set; }
        public string Name { get; set; }
        public int OFNo { get; set; }
        public string PartyGrpName { get; set; }
        public string PartyName { get; set; }
        public int PartyRange { get; set; }
        public string PrintName { get; set; }
        public int SchemeType { get; set; }
        public int VchAmtType { get; set; }
        public List<VchDetDTO> VchDetails { get; set; }
        public long tmpCode { get; set; }
        public string tmpOFName { get; set; }
        public int tmpPartyCode { get; set; }
        public int tmpPartyGrpCode { get; set; }
    }
}
