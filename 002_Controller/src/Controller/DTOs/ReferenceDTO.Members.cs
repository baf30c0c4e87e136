using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The ReferenceDTO members the program reads and sets.
    /// </summary>
    public partial class ReferenceDTO
    {
        public double AltTranPrice { get; set; }
        public DateTime Date { get; set; }
        public DateTime DueDate { get; set; }
        public int ItemSrNo { get; set; }
        public double MainTranPrice { get; set; }
        public int Method { get; set; }
        public double NewRefAmount { get; set; }
        public double NewRefPrice { get; set; }
        public string No { get; set; }
        public string RefGrpName { get; set; }
        public string RefNarration { get; set; }
        public int SrNo { get; set; }
        public double Value1 { get; set; }
        public double Value2 { get; set; }
        public int VchType { get; set; }
        public double tmpBalance1 { get; set; }
        public double tmpBalance2 { get; set; }
        public int tmpMCCode { get; set; }
        public long tmpMasterCode1 { get; set; }
        public long tmpMasterCode2 { get; set; }
        public string tmpMasterName1 { get; set; }
        public int tmpRecType { get; set; }
        public long tmpRefCode { get; set; }
        public long tmpRefGrpCode { get; set; }
        public long tmpVchCode { get; set; }
    }
}
