using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The UnreconciledEntryDTO members the program reads and sets.
    /// </summary>
    public partial class UnreconciledEntryDTO
    {
        public double Amount { get { return amount; } set { amount = value; } }
        public string Narration { get { return narration; } set { narration = value; } }
        public string PartyName { get { return partyName; } set { partyName = value; } }
        public string ReferenceNo { get; set; }
        public DateTime VchDate { get { return vchDate; } set { vchDate = value; } }
        public int VchId { get; set; }
        public string VchType { get { return vchType; } set { vchType = value; } }
        public string VchTypeName { get; set; }
        /// <summary>The day the bank cleared the entry; default when it is not cleared.</summary>
        public DateTime ClearingDate { get; set; }
    }
}
