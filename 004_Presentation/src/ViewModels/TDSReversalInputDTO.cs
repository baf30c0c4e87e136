/*
 * Mutable data holder grouping the inputs for a TDS reversal; it has no logic of its own.
 */
using System.Collections.Generic;
using Controller.DTOs;

namespace Presentation.ViewModels
{
    public class TDSReversalInputDTO
    {
        public short VchType { get; set; }
        public long TmpVchCode { get; set; }
        public bool TDSApplicable { get; set; }
        /// <summary>
        /// Both lists and VchNo start empty rather than null, so new instances can be read or
        /// appended to without null checks.
        /// </summary>
        public List<TDSNewRefAccEntry> AccEntries { get; set; } = new List<TDSNewRefAccEntry>();
        public List<TDSInfoDTO> TDSDets { get; set; } = new List<TDSInfoDTO>();
        public double M194QAmt { get; set; } = 0;
        public string VchNo { get; set; } = string.Empty;
    }
}
