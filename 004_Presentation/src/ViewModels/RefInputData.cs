/*
 * Bundles the inputs for a reference-entry step: two master codes and names with their values,
 * currency units and conversion settings, the voucher's identity and the reference list itself. It
 * has no behaviour of its own.
 */
using System;
using System.Collections.Generic;
using Controller.DTOs;

namespace Presentation.ViewModels
{
    public class RefInputData
    {
        public long tmpMasterCode1 { get; set; }
        public long tmpMasterCode2 { get; set; }
        public string MasterName1 { get; set; }
        public string MasterName2 { get; set; }
        public double Value1 { get; set; }
        public double Value2 { get; set; }
        public double TotalAmt { get; set; }
        public string MainCurUnitName { get; set; }
        public string AltCurUnitName { get; set; }
        public bool AltCurUnitReq { get; set; }
        public double ConFactor { get; set; }
        public int CFMode { get; set; }
        public DateTime VchDate { get; set; }
        public string VchNo { get; set; }
        public int RecType { get; set; }
        public int InputMode { get; set; }
        public long tmpVchCode { get; set; }
        public long tmpBranchCode { get; set; }
        /// <summary>
        /// Starts as an empty list so callers can add references straight away, unless a caller
        /// later assigns null.
        /// </summary>
        public List<ReferenceDTO> References { get; set; } = new List<ReferenceDTO>();
    }
}
