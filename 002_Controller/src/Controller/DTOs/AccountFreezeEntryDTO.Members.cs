using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The AccountFreezeEntryDTO members the program reads and sets.
    /// </summary>
    public partial class AccountFreezeEntryDTO
    {
        public DateTime FrzeDate { get; set; }
        public int MasterCode { get; set; }
        public string MasterName { get; set; }
        public int MasterType { get; set; }
    }
}
